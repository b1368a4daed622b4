/*
 * Reads a list of text-output entries; the entries sit in a nested TFineObjectStream between the
 * FLocation integer and the FChecked flag.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Items
{
    class TATTextVystupList : TFineObject
    {
        public UInt32 Version;
        int FLocation;
        TFineObjectStream FCol;
        bool FChecked;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            // Version 0 records carry an extra long string before FLocation; it is read only to
            // move the reader past it and is then discarded.
            if (Version < 1)
            {
                ar.ReadLongString();
            }

            FLocation = ar.ReadInt32();

            FCol = new TFineObjectStream();
            FCol.Read(ar, true);

            FChecked = ar.ReadBoolean();

            return true;
        }
    }
}
