/*
 * Reads the TAT_TV_Base part, its own version and the UzlyPrvku flag, the same byte layout as
 * TAT_TV_VyslMNQ.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.TV
{
    class TAT_TV_VyslMNQKrok : TAT_TV_Base
    {
        public UInt32 Version;
        bool UzlyPrvku;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            UzlyPrvku = ar.ReadBoolean();

            return true;
        }
    }
}
