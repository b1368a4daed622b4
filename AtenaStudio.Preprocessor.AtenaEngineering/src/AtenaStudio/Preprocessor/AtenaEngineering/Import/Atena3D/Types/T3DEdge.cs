/*
 * Reads one edge record: two vertex numbers, two half-edge numbers, a list of virtual half-edge
 * references and, from version 2, a virtual binding. The fields are read in a fixed order that
 * must match the stream.
 */
using System;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DEdge : T3DBase
    {
        /// <summary>
        /// Values are cast straight from a 32-bit int, so the member order sets the stored codes:
        /// evbNone 0, evbFace 1, evbObject 2.
        /// </summary>
        private enum TEdgeVirtualBinding
        {
            evbNone,
            evbFace,
            evbObject
        }
        protected uint ver_T3DEdge;
        public int FVertex1;
        public int FVertex2;
        private int FHalfEdge1;
        private int FHalfEdge2;
        private TEdgeVirtualBinding FVirtualBinding;
        private int FBindingNumber;
        /// <summary>
        /// Created at construction so Read can fill it in place.
        /// </summary>
        private TBsFastObjectList FVirtualHalfEdges = new TBsFastObjectList();
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            ver_T3DEdge = ar.ReadVLI();
            FVertex1 = ar.ReadInt32();
            FVertex2 = ar.ReadInt32();
            FHalfEdge1 = ar.ReadInt32();
            FHalfEdge2 = ar.ReadInt32();
            FVirtualHalfEdges.Read(ar, TBsObject.TATDataAttrKind.dk_A3HalfEdges, ReferencesFrom: true, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
            // Older records have no binding data; they get evbNone with binding number -1 as a "no
            // binding" marker.
            if (ver_T3DEdge < 2u)
            {
                FVirtualBinding = TEdgeVirtualBinding.evbNone;
                FBindingNumber = -1;
            }
            else
            {
                FVirtualBinding = (TEdgeVirtualBinding)ar.ReadInt32();
                FBindingNumber = ar.ReadInt32();
            }

            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATBase :\n" + "Version = " + ver_T3DEdge + "\n";
        }
    }
}
