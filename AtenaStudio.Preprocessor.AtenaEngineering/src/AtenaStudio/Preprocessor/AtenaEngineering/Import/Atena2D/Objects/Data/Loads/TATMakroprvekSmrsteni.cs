/*
 * Reads one macro-element load record from a binary stream into private fields: first the base
 * record fields, then a version, an element index and a factor, then a distribution type with
 * coefficients K, KX and KY. Which of these come from the file and which are filled in depends on
 * the version.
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
    internal class TATMakroprvekSmrsteni : TATZatizeni
    {
        public uint Version;

        private int prvek;
        /// <summary>
        /// Read for every version, right after the element index.
        /// </summary>
        private double ch_faktor;

        private TATTypTeplotaSmrsteni ch_typ;
        private double ch_K;
        private double ch_KX;
        private double ch_KY;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            prvek = ar.ReadInt32();
            ch_faktor = ar.ReadDouble();
            // Version 0 stores only the factor, so the distribution defaults to constant with K 1
            // and zero gradients.
            if (Version > 0)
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
