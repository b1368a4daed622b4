/*
 * Reads a vector or tensor quantity: after the TATVelicinaBase header and its own version it reads
 * the double FMax, the long string FJednotka and the integer FPolozek.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Items
{
    class TATVelicinaVektorTenzor : TATVelicinaBase
    {
        public UInt32 Version;
        double FMax;
        string FJednotka;
        int FPolozek;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            FMax = ar.ReadDouble();
            FJednotka = ar.ReadLongString();
            FPolozek = ar.ReadInt32();

            return true;
        }
    }
}
