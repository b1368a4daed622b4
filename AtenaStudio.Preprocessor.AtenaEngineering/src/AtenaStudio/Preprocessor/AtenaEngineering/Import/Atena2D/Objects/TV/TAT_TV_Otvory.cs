/*
 * Reads the TAT_TV_VstupyBase data and then a single version number of its own.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.TV
{
    class TAT_TV_Otvory : TAT_TV_VstupyBase
    {
        public UInt32 Version;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            return true;
        }
    }
}
