/*
 * Reads a text-output entry: TFineObject part, version, then visible label before internal label
 * (the reverse of TATPolozkaSkalar), then the FChecked flag.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Items
{
  class TATTextVystupItem : TFineObject
    {
        public UInt32 Version;
        string FVisibleLabel, FInternalLabel;
        bool FChecked;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            FVisibleLabel = ar.ReadLongString();
            FInternalLabel = ar.ReadLongString();

            FChecked = ar.ReadBoolean();

            return true;
        }
    }
}
