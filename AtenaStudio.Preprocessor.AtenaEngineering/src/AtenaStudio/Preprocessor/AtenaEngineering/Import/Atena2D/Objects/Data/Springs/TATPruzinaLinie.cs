/*
 * Reads one spring record from the Atena 2D binary stream into fields. The fields are a material
 * index, two doubles, a direction code, a rotation point, four integers, makroprvek, and the
 * ch_nelinearni flag. The reads follow the stream layout strictly. The flag exists in the stream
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
    class TATPruzinaLinie : TFineObject
    {
        public uint Version;
        int ch_material;
        double ch_delka;
        double ch_sirka;
        enum TSmerPruzinyLinie
        {
            srlGlobalniPoX = 0,
            srlGlobalniPoY = 1,
            srlGlobalniProtiX = 2,
            srlGlobalniProtiY = 3,
            srlGlobalniNatoceny = 4,
            srlLokalniPoX = 5,
            srlLokalniPoY = 6,
            srlLokalniProtiX = 7,
            srlLokalniProtiY = 8,
            srlLokalniNatoceny = 9,
            srlRuzne = 10
        }

        TSmerPruzinyLinie ch_smer;

        TXYPt ch_natoceni;

        /// <summary>
        /// Declared as double, but the stream holds 32-bit integers; each ReadInt32 result is
        /// widened on assignment.
        /// </summary>
        double so_uzly_first, so_uzly_count, so_groupnr, so_geomnr;

        int makroprvek;
        bool ch_nelinearni;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            ch_material = ar.ReadInt32();
            ch_delka = ar.ReadDouble();
            ch_sirka = ar.ReadDouble();
            ch_smer = (TSmerPruzinyLinie)ar.ReadInt32();
            ch_natoceni = new TXYPt(0, 0, 0);
            ch_natoceni.Read(ar);
            so_uzly_first = ar.ReadInt32();
            so_uzly_count = ar.ReadInt32();
            so_groupnr = ar.ReadInt32();
            so_geomnr = ar.ReadInt32();
            makroprvek = ar.ReadInt32();
            // Version 0 records carry no flag byte, so nothing is read and ch_nelinearni defaults
            // to true. Reading a byte there would consume the start of the next record.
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
