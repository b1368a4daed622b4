/*
 * Reads one fixed-layout record: the TFineObject part first, then a version number, two 32-bit
 * integers and a double, in that order.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data
{
    class TArcLengthLocationItem : TFineObject
    {
        public UInt32 Version;
        enum TSmerLocation { slX, slY };
        int vy_stycnik;
        TSmerLocation vy_smer;
        double vy_koef;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            vy_stycnik = ar.ReadInt32();
            // The stored integer is cast directly, so 0 gives slX and 1 gives slY.
            vy_smer = (TSmerLocation)ar.ReadInt32();
            vy_koef = ar.ReadDouble();

            return true;
        }
    }
}
