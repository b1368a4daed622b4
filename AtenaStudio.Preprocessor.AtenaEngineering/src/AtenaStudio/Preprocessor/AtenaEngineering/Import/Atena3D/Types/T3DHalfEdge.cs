/*
 * Reads one half-edge record: edge type, two vertices, two edges, the next edge, the owning edge
 * when the version is 2 or higher, and a surface number, all in stream order.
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
    internal class T3DHalfEdge : T3DBase
    {
        /// <summary>
        /// Cast from a stored int: etShape 0, etHidden 1, etNontopology 2.
        /// </summary>
        private enum TEdgeType
        {
            etShape,
            etHidden,
            etNontopology
        }
        protected uint ver_T3DHalfEdge;
        private TEdgeType EdgeType;
        private int Vertex1;
        private int Vertex2;
        private int Edge1;
        private int Edge2;
        private int NextEdge;
        private int OwnerEdge;
        private int Surface;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            ver_T3DHalfEdge = ar.ReadVLI();
            EdgeType = (TEdgeType)ar.ReadInt32();
            Vertex1 = ar.ReadInt32();
            Vertex2 = ar.ReadInt32();
            Edge1 = ar.ReadInt32();
            Edge2 = ar.ReadInt32();
            NextEdge = ar.ReadInt32();
            // Version 1 has no owning edge; it is set to 0, and Surface is then read straight
            // after NextEdge.
            OwnerEdge = ((ver_T3DHalfEdge >= 2u) ? ar.ReadInt32() : 0);
            Surface = ar.ReadInt32();
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATBase :\n" + "Version = " + ver_T3DHalfEdge + "\n";
        }
    }
}
