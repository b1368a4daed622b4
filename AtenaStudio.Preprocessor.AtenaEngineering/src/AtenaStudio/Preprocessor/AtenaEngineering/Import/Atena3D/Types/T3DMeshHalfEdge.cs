/*
 * Adds a mesh layer to a half-edge record; only version 3 and later keep the finite-element
 * half-edge numbers.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DMeshHalfEdge : T3DHalfEdge
    {
        protected uint LVersion;
        protected int[] FFEHalfEdges;
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            // Version 1 holds two integer arrays and version 2 holds three; they are read only to
            // advance the stream and are discarded.
            if (LVersion <= 2u)
            {
                if (LVersion > 1u)
                {
                    ar.ReadIntegerDynArray();
                }
                ar.ReadIntegerDynArray();
                ar.ReadIntegerDynArray();
            }
            else
            {
                FFEHalfEdges = ar.ReadIntegerDynArray();
            }
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATBase :\n" + "Version = " + LVersion + "\n";
        }
    }
}
