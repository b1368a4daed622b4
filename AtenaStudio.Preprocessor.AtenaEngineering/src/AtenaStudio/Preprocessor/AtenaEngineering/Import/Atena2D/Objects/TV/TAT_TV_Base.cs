/*
 * Reads the common start of the TAT_TV_ records: the TFineObject part, a version number and the
 * FChecked flag.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.TV
{
    class TAT_TV_Base : TFineObject
    {
        public UInt32 Version;
        bool FChecked;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            FChecked = ar.ReadBoolean();

            return true;
        }
    }
}
