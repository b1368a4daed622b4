/*
 * Reads a container record that, after the TAT_TV_Base part and its own version, holds a series of
 * nested TFineObjectStream blocks. Twelve are always read, in fixed order. Three more follow only
 * when Version is above zero. The order matters, because each stream begins where the previous one
 * ended.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.TV
{
    class TAT_TV_Vstupy : TAT_TV_Base
    {
        public UInt32 Version;

        /// <summary>
        /// One field per nested stream; FRezy, FMNQ and FOsaRovnovahy stay null for version 0
        /// records.
        /// </summary>
        TFineObjectStream FObecnaData, FMaterialy, FStycniky, FLinie,
                            FMakroprvky, FRozpVyztuze, FOtvory, FPrutVyztuze,
                            FZatStavy, FVypKroky, FMonitory, FParametryVypoctu,
                            FRezy, FMNQ, FOsaRovnovahy;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            // The order below is the order in the data; swapping two reads would misread every
            // stream after them.
            FObecnaData = new TFineObjectStream();
            FObecnaData.Read(ar, true);
            FMaterialy = new TFineObjectStream();
            FMaterialy.Read(ar, true);
            FStycniky = new TFineObjectStream();
            FStycniky.Read(ar, true);
            FLinie = new TFineObjectStream();
            FLinie.Read(ar, true);
            FMakroprvky = new TFineObjectStream();
            FMakroprvky.Read(ar, true);
            FRozpVyztuze = new TFineObjectStream();
            FRozpVyztuze.Read(ar, true);
            FOtvory = new TFineObjectStream();
            FOtvory.Read(ar, true);
            FPrutVyztuze = new TFineObjectStream();
            FPrutVyztuze.Read(ar, true);
            FZatStavy = new TFineObjectStream();
            FZatStavy.Read(ar, true);
            FVypKroky = new TFineObjectStream();
            FVypKroky.Read(ar, true);
            FMonitory = new TFineObjectStream();
            FMonitory.Read(ar, true);
            FParametryVypoctu = new TFineObjectStream();
            FParametryVypoctu.Read(ar, true);

            // Version 0 records end after FParametryVypoctu; with Version 1 all 15 streams are
            // read.
            if (Version > 0)
            {
                FRezy = new TFineObjectStream();
                FRezy.Read(ar, true);
                FMNQ = new TFineObjectStream();
                FMNQ.Read(ar, true);
                FOsaRovnovahy = new TFineObjectStream();
                FOsaRovnovahy.Read(ar, true);
            }

            return true;
        }
    }
}
