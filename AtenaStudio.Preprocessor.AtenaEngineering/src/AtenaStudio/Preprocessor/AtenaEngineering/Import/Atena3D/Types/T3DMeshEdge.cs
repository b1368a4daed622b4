/*
 * Adds mesh data to an edge record: after the base edge fields come a version, the edge's
 * finite-element node numbers and its 3D element numbers.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DMeshEdge : T3DEdge
    {
        protected uint ver_T3DMeshEdge;
        private int[] FFENodes;
        private int[] FElements3D;
        /// <summary>
        /// The base edge must be read first, since these fields follow it in the stream.
        /// </summary>
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            ver_T3DMeshEdge = ar.ReadVLI();
            FFENodes = ar.ReadIntegerDynArray();
            FElements3D = ar.ReadIntegerDynArray();
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATBase :\n" + "Version = " + ver_T3DMeshEdge + "\n";
        }
    }
}
