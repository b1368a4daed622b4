/*
 * Reads a container whose TAT_TV_Base part and version are followed by nested TFineObjectStream
 * blocks: two always, then two more when Version is above zero. Fields for the later pair stay
 * null for version 0 records.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.TV
{
    class TAT_TV_Vystupy : TAT_TV_Base
    {
        public UInt32 Version;

        TFineObjectStream FVyslMonitoryPoIteraci, FVyslMonitoryPoKroku, FVyslMNQUzly, FVyslMNQUzlyPrvku;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            FVyslMonitoryPoIteraci = new TFineObjectStream();
            FVyslMonitoryPoIteraci.Read(ar, true);
            FVyslMonitoryPoKroku = new TFineObjectStream();
            FVyslMonitoryPoKroku.Read(ar, true);

            // Version 0 reads two streams and Version 1 reads four, so the condition must sit
            // after the first pair.
            if (Version > 0)
            {
                FVyslMNQUzly = new TFineObjectStream();
                FVyslMNQUzly.Read(ar, true);
                FVyslMNQUzlyPrvku = new TFineObjectStream();
                FVyslMNQUzlyPrvku.Read(ar, true);
            }

            return true;
        }
    }
}
