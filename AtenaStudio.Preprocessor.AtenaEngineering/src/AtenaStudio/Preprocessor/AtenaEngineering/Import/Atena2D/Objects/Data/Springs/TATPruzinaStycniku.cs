/*
 * Reads one spring record with the same layout as TATPruzinaLinie, except that ch_plocha is the
 * second double and a single so_uzel replaces the so_uzly_first and so_uzly_count pair. That makes
 * this record one 32-bit integer shorter. As in TATPruzinaLinie, the ch_nelinearni flag is read
 * only when Version is above 0.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Properties;
using AtenaStudio.Preprocessor.Tools;
using Settings = AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Springs
{
    class TATPruzinaStycniku : TFineObject
    {
        public uint Version;
        int ch_material;
        double ch_delka;
        double ch_plocha;
        /// <summary>
        /// Read casts the integer without a range check, so a code above 5 is kept as an unnamed
        /// enum value.
        /// </summary>
        enum TSmerPruzinyStycniku
        {
            srlGlobalniPoX = 0,
            srlGlobalniPoY = 1,
            srlGlobalniProtiX = 2,
            srlGlobalniProtiY = 3,
            srlGlobalniNatoceny = 4,
            srlRuzne = 5
        }

        TSmerPruzinyStycniku ch_smer;

        TXYPt ch_natoceni;

        /// <summary>
        /// Like the other so_ fields, it is read as a 32-bit integer and widened to double.
        /// </summary>
        double so_uzel;
        double so_groupnr;
        double so_geomnr;

        int makroprvek;
        bool ch_nelinearni;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            ch_material = ar.ReadInt32();
            ch_delka = ar.ReadDouble();
            ch_plocha = ar.ReadDouble();
            ch_smer = (TSmerPruzinyStycniku)ar.ReadInt32();
            ch_natoceni = new TXYPt(0, 0, 0);
            ch_natoceni.Read(ar);
            so_uzel = ar.ReadInt32();
            so_groupnr = ar.ReadInt32();
            so_geomnr = ar.ReadInt32();
            makroprvek = ar.ReadInt32(); 
            // Version 0 has no flag in the stream, so ch_nelinearni defaults to true instead of
            // reading a byte that belongs to the next record.
            if (Version > 0)
            {
                ch_nelinearni = ar.ReadBoolean();
            }
            else
            {
                ch_nelinearni = true;
            }
            return true;
        }
    }
}
