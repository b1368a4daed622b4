/*
 * Reads one macro-element load record whose layout grows with its version: the element index and
 * deltaT value are always present, then a boolean flag, then a distribution type with K, KX and
 * KY. Fields absent from older versions get defaults, so every instance holds the same set of
 * values. For example, a version 1 record reads the flag from the file but defaults the
 * distribution.
 */
using System;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Properties;
using Settings = AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Loads
{
    internal class TATMakroprvekTeplota : TATZatizeni
    {
        public uint Version;
        private int prvek;
        private double ch_deltaT;
        private bool ch_navyztuze;

        private TATTypTeplotaSmrsteni ch_typ;
        private double ch_K;
        private double ch_KX;
        private double ch_KY;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            // The two version checks below are independent, so version 2 or higher reads both the
            // flag and the distribution block.
            Version = ar.ReadUInt32();
            prvek = ar.ReadInt32();
            ch_deltaT = ar.ReadDouble();
            // The reinforcement flag appears from version 1 and defaults to true before it.
            if (Version > 0)
            {
                ch_navyztuze = ar.ReadBoolean();
            }
            else
            {
                ch_navyztuze = true;
            }

            // Distribution data appears only from version 2; older files get constant with K 1 and
            // zero gradients.
            if (Version > 1)
            {
                // The stored integer is cast without a range check, so an unknown code is kept as
                // an unnamed enum value.
                ch_typ = (TATTypTeplotaSmrsteni)ar.ReadInt32();
                ch_K = ar.ReadDouble();
                ch_KX = ar.ReadDouble();
                ch_KY = ar.ReadDouble();
            }
            else
            {
                ch_typ = TATTypTeplotaSmrsteni.tts_Konstantni;
                ch_K = 1;
                ch_KX = 0;
                ch_KY = 0;
            }
            return true;
        }
    }
}
