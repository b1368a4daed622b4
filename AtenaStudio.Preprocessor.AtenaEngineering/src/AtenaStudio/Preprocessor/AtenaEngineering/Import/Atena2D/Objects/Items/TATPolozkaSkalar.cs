/*
 * Reads a labelled scalar entry: after the TFineObject part and a version number come three long
 * strings (internal label, visible label, FJednotka) and then two doubles, FMin before FMax.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Items
{
   class TATPolozkaSkalar : TFineObject
    {
        public UInt32 Version;
        string FInternalLabel, FVisibleLabel, FJednotka;
        double FMin, FMax;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            FInternalLabel = ar.ReadLongString();
            FVisibleLabel = ar.ReadLongString();
            FJednotka = ar.ReadLongString();

            FMin = ar.ReadDouble();
            FMax = ar.ReadDouble();

            return true;
        }
    }
}
