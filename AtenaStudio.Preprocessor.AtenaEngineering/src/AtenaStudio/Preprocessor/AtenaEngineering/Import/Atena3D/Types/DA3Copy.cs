/*
 * Reads a copy record from the stream: a 32-bit copy count, then one-byte flags for copying loads
 * and springs, in that fixed order.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class DA3Copy
    {

        public bool Read(FineBinaryReader ar) {
            NumberOfCopies = ar.ReadInt32();
            CopyLoads = ar.ReadBoolean();
            CopySprings = ar.ReadBoolean();
            return true;
        }
        private Int32 NumberOfCopies;
        private bool CopyLoads;
        private bool CopySprings;
    }
}
