/*
 * Reads a vertex record: after T3DBase's fields come a version, the coordinates into FXYZPt, then
 * version-dependent edge and binding data. Subclasses that read on afterwards rely on this exact
 * layout.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DVertex : T3DBase
    {
        protected UInt32 VertexVersion;
        private TVertexVirtualBinding FVirtualBinding;
        private int FBindingNumber;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            VertexVersion = ar.ReadVLI();
            FXYZPt.Read(ar);

            // Versions 0 and 1 store one integer here, which is discarded; later versions store
            // the vertex-edge list instead.
            if (VertexVersion < 2)
            {
                ar.ReadInt32();
            }
            else
            {
                FVertexEdges.Read(ar, TATDataAttrKind.dk_A3Edges, true, TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
            }
            if (VertexVersion < 3)
            {
                // Without stored binding data, the vertex is unbound and the binding number is -1.
                FVirtualBinding = TVertexVirtualBinding.vvbNone;
                FBindingNumber = -1;
            }
            else
            {
                FVirtualBinding = (TVertexVirtualBinding)(ar.ReadInt32());
                FBindingNumber = ar.ReadInt32();
            }
            return (true);
        }

        public override string ToString()
        {
            string res = base.ToString();
            res += "TATBase :\n" +
                "Version = " + VertexVersion.ToString() + "\n";
            return (res);
        }

        public TXYZPt FXYZPt = new TXYZPt(0, 0, 0);
        public TBsFastObjectList FVertexEdges = new TBsFastObjectList();
        enum TVertexVirtualBinding { vvbNone, vvbEdge, vvbFace, vvbObject }
    }
}
