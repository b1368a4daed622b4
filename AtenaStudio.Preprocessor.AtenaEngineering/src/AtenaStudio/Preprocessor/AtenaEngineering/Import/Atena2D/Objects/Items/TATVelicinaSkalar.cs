/*
 * Reads a scalar quantity: the TATVelicinaBase header with its version, then this class's own
 * Version, which hides the base field, then a nested TFineObjectStream held in FPolozky.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Items
{
    class TATVelicinaSkalar : TATVelicinaBase
    {
        public UInt32 Version;
        TFineObjectStream FPolozky;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            FPolozky = new TFineObjectStream();
            FPolozky.Read(ar, true);

            return true;
        }
    }
}
