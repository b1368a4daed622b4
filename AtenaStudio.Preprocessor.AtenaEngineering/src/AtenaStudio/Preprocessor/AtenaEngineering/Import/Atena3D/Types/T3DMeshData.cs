/*
 * Reads a mesh-data record on top of T3DData, discarding integers that older format versions
 * stored before the gap-face list.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DMeshData : T3DData
    {
        protected UInt32 MeshDataVersion;
        private TBsFastObjectList FGapFaces = new TBsFastObjectList();


        public override bool Add()
        {
            base.Add();
            return (true);
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            MeshDataVersion = ar.ReadVLI();

            // Versions 0 and 1 carry six integers here, which are read and discarded.
            if (MeshDataVersion <= 1)
            {
                ar.ReadInt32();
                ar.ReadInt32();
                ar.ReadInt32();
                ar.ReadInt32();
                ar.ReadInt32();
                ar.ReadInt32();
            }

            // Versions below 3 carry two more discarded integers. Version 1 skips eight integers
            // in all, version 2 skips two, and version 3 or later skips none.
            if (MeshDataVersion < 3)
            {
                ar.ReadInt32();
                ar.ReadInt32();
            }

            FGapFaces.Read(ar, TATDataAttrKind.dk_GapFaces, false, TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
            return (true);
        }

        public override string ToString()
        {
            string res = base.ToString();
            res += "T3DMeshData :\n" +
                "LVersion = " + MeshDataVersion.ToString() +
                "\n";
            return (res);
        }

    }

}
