/*
 * Adds mesh data to a face record: after the base face fields come a version, node numbers from
 * version 2 on, then face and 3D element numbers.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DMeshFace : T3DFace
    {
        protected uint ver_T3DMeshFace;

        private int[] FFENodes;

        private int[] FFEFaces;

        private int[] FElements3D;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            ver_T3DMeshFace = ar.ReadVLI();
            // Version 1 streams have no node array, and FFENodes stays null.
            if (ver_T3DMeshFace > 1)
            {
                FFENodes = ar.ReadIntegerDynArray();
            }
            FFEFaces = ar.ReadIntegerDynArray();
            FElements3D = ar.ReadIntegerDynArray();
            return true;
        }

        public override string ToString()
        {
            // This prints the base face version ver_T3DFace, not ver_T3DMeshFace.
            return base.ToString() + "TATBase :\n" + "Version = " + ver_T3DFace + "\n";
        }
    }
}
