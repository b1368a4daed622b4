/*
 * Reads the shared part of a 3D data record. After the TBsObject fields come a version number, a
 * list of geometric property objects, a list of mesh contact faces and a bounding box, in that
 * order. The constructor creates all three containers, so Read and Add never meet null.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DData : TBsObject
    {
        protected UInt32 DataVersion;
        private TBsFastObjectList FObjects;
        private TBsFastObjectList FContactFaces;
        private TXYZBox FBoundingBox;

        public T3DData()
        {
            FObjects = new TBsFastObjectList();
            FContactFaces = new TBsFastObjectList();
            FBoundingBox = new TXYZBox();
        }

        public override bool Add()
        {
            base.Add();
            // Returns false only when the contact-face list refuses the entry; base.Add's result
            // is not checked.
            if (!FContactFaces.Add(2))
                return (false);

            return (true);
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            DataVersion = ar.ReadVLI();
            // The stream order is fixed: objects, then contact faces, then the box. Swapping two
            // reads would misalign every later field.
            FObjects.Read(ar, TATDataAttrKind.dk_A3PropertyGeomObject, false, TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
            FContactFaces.Read(ar, TATDataAttrKind.dk_3DMeshContactFace, false, TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
            FBoundingBox.Read(ar);
            return (true);
        }

        public override string ToString()
        {
            string res = base.ToString();
            res += "T3DMeshData :\n" +
                "LVersion = " + DataVersion.ToString() +
                "\n";

            return res;
        }
    }


}
