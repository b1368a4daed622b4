/*
 * Holds two vectors and a flag: the one-vector constructor zeroes V3 and sets DefinedByTop, and
 * the two-vector constructor keeps V3 and clears DefinedByTop.
 */
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data
{
    public class Shell3DParams
    {
        public CcVector3d V1;

        public CcVector3d V3;

        public bool DefinedByTop;

        public Shell3DParams(CcVector3d v1)
        {
            this.V1 = v1;
            this.V3 = CcVector3d.Zero;
            this.DefinedByTop = true;
        }

        public Shell3DParams(CcVector3d v1, CcVector3d v3)
        {
            this.V1 = v1;
            this.V3 = v3;
            this.DefinedByTop = false;
        }
    }
}
