/*
 * Reads the top-level record of a 2D model from a binary stream. It first reads a header (version,
 * load-system flag, description, note, reinforcement layer count, task type, unit system, decimal
 * length), skipping a length-prefixed block on the way. It then reads a fixed sequence of
 * TFineObjectStream collections, flags and length-prefixed integer arrays, followed by
 * version-gated tails. Every read depends on the stream position left by the previous one, so the
 * order of calls in Read must match the stored layout exactly. After the joint collection is read,
 * each joint item is stamped with its own index before the remaining collections are read.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Lists;
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data
{
    /// <summary>
    /// Holds the whole model after Read. The collections exposed publicly (macro elements,
    /// reinforcements, calculation steps) are filled by Read and are null until it succeeds far
    /// enough.
    /// </summary>
    class TATData : TFineObject
    {
        //TKategorieDat
        private enum TKategorieDat { kdtPlosneBeton, kdtPlosneRozpVyztuz, kdtPrutovaVyztuz, kdtPruzinyStycniku, kdtPruzinyLinii, kdtGAPy };//Typ byl int, ale sedelo to jen take s enumem

        //TATTypUlohy
        public enum TATTypUlohy { tu_2D, tu_OsovaSymetrie };
        public enum TATSystemJednotek { sj_Metric, sj_Imperial };
        public enum TATStatus { sgNetrideny, sgTrideny, sgGenerovany};

        public uint Version;
        /// <summary>
        /// True for versions below 5 without consuming any bytes; from version 5 it is read from
        /// the stream.
        /// </summary>
        protected bool OldLoadSystem;
        /// <summary>
        /// Byte length of a block that Read skips unread. Zero means there is nothing to skip.
        /// </summary>
        protected uint lsize;
        protected string ch_popis;
        protected string ch_poznamka;
        protected uint ch_pocetvrstevvyztuze;
        private TATTypUlohy ch_typulohy;
        private TATSystemJednotek ch_systemjednotek;
        protected int ch_delkades;
        private TATStatus st_status;
        TFineObjectStream tp_stycniky;
        TFineObjectStream tp_linie;
        public TFineObjectStream tp_makroprvky;
        TFineObjectStream tp_otvory;
        public TFineObjectStream tp_vyztuze;
        TFineObjectStream tp_trhliny;
        TFineObjectStream list; //(pouziva se pro nacitani GAPu);
        TFineObjectStream ch_materialy;
        TFineObjectStream pr_stycnik;
        TFineObjectStream pr_linie;
        TFineObjectStream pr_makroprvek;
        TFineObjectStream pr_prutovavyztuz;
        TFineObjectStream pr_trhlina;
        TFineObjectStream vyp_parametry;
        bool pr_stycnik_zadan;
        bool pr_linie_zadan;
        bool pr_makroprvek_zadan;
        bool pr_prutovavyztuz_zadan;
        TFineObjectStream zat_stavy;
        int zat_aktzs;
        TXYPt[] so_uzly_prim;
        int[] so_uzly_index;
        int[] so_uzly_first;
        int[] so_uzly_primfirst;
        int[] so_uzly_count;
        public TFineObjectStream vyp_kroky;
        int so_lastgroupnr;
        TFineErrorList fineErrorList;
        int[] so_group_first;
        int[] so_group_count;
        int so_lastgeomnr;
        int[] so_geom_first;
        int[] so_geom_count;
        TFineObjectStream vyp_monitory;
        int[] vys_master;
        TFineObjectStream FVstupy;
        TFineObjectStream FVystupy;
        TFineObjectStream vyp_rezy;
        TFineObjectStream vyp_mnq;       

        /// <summary>
        /// Reads a GUID and, only when it equals the error-list GUID, creates a TFineErrorList and
        /// returns that list's Read result. For any other GUID it returns false after consuming
        /// only the GUID. Each successful call replaces fineErrorList, so after the three calls in
        /// Read only the last matching list is kept.
        /// </summary>
        private bool ILoad(FineBinaryReader ar)
        {
            TGUID tg = new TGUID("");
            tg.Read(ar);
            TGUID FineErrorList = new TGUID("28E19803-E6A7-11D2-A3D0-00104BE4A3F1");
            if (tg == FineErrorList)
            {
                fineErrorList = new TFineErrorList();
                return fineErrorList.Read(ar);
            }
            return false;
        }

        /// <summary>
        /// Returns false as soon as one of the checked collection reads fails, leaving every later
        /// field at its default. From vyp_kroky onward the results of the reads are not checked,
        /// and the method returns true.
        /// </summary>
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            if (Version < 5)
            {
                OldLoadSystem = true;
            }
            else
            {
                OldLoadSystem = ar.ReadBoolean();
            }
            // delka velkych dat, data pro verzi 0 ?
            lsize = ar.ReadUInt32();
            if (lsize > 0)
            {
                // Moves to an absolute position equal to the current position plus lsize. For
                // example, position 120 with lsize 40 moves to 160, so the description is read
                // right after the skipped block.
                ar.BaseStream.Seek(ar.BaseStream.Position + lsize, System.IO.SeekOrigin.Begin);
            }

            ch_popis = ar.ReadLongString();
            ch_poznamka = ar.ReadLongString();
            ch_pocetvrstevvyztuze = ar.ReadUInt32();


            


            //Version 3+ obsahuje info o ulohe
            if (Version > 2)
            {
                // Versions 3 and above store the task type. Older records default to plain 2D.
                ch_typulohy = (TATTypUlohy)ar.ReadUInt32();
            }
            else
            {
                ch_typulohy = TATTypUlohy.tu_2D;
            }

            if (Version > 6)
            {
                // Version 7 implicitne obsahuje jednotky (verze 6 neobsahuje)
                ch_systemjednotek = (TATSystemJednotek)ar.ReadUInt32();
            }
            else
            {
                ch_systemjednotek = TATSystemJednotek.sj_Metric;
            }

            if (Version > 7)
            {
                // From version 8 the decimal length is stored. Older records derive it from the
                // unit system, so imperial gives 3, and metric or any out-of-range unit value
                // gives 4.
                ch_delkades = ar.ReadInt32();
            }
            else
            {
                switch (ch_systemjednotek)
                {
                    case TATSystemJednotek.sj_Imperial:
                        ch_delkades = 3;
                        break;
                    case TATSystemJednotek.sj_Metric:
                    default:
                        ch_delkades = 4;
                        break;
                }
            }

            // pokud je chyba pri nacitani, dale nepokracuje
            st_status = (TATStatus)ar.ReadUInt32();
            tp_stycniky = new TFineObjectStream();
            if (!tp_stycniky.Read(ar, true))
            {
                return false;
            }

            // Each joint item records its own position in the joint collection, for example the
            // third joint gets 2. A null item array is skipped. This happens before the line
            // collection is read.
            TFineObjectStream[] items = tp_stycniky.PDCollection.FItems;
            for (int i = 0; items != null && i < items.Length; i++)
            {
                items[i].ATStycnik.Add(i);
            }

            tp_linie = new TFineObjectStream();
            if (!tp_linie.Read(ar, true))
            {
                return false;
            }
            tp_makroprvky = new TFineObjectStream();
            if (!tp_makroprvky.Read(ar, true))
            {
                return false;
            }
            tp_otvory = new TFineObjectStream();
            if (!tp_otvory.Read(ar, true))
            {
                return false;
            }
            tp_vyztuze = new TFineObjectStream();
            if (!tp_vyztuze.Read(ar, true))
            {
                return false;
            }
            tp_trhliny = new TFineObjectStream();
            if (!tp_trhliny.Read(ar, true))
            {
                return false;
            }
            list = new TFineObjectStream();
            if (!list.Read(ar, true))
            {
                return false;
            }
            ch_materialy = new TFineObjectStream();
            if (!ch_materialy.Read(ar, true))
            {
                return false;
            }
            pr_stycnik = new TFineObjectStream();
            // pr_stycnik and pr_linie are read with false as the second argument, while every
            // other collection here passes true. Each flag must stay as it is for the stream to
            // line up.
            if (!pr_stycnik.Read(ar, false))
            {
                return false;
            }
            pr_linie = new TFineObjectStream();
            if (!pr_linie.Read(ar, false))
            {
                return false;
            }
            pr_makroprvek = new TFineObjectStream();
            if (!pr_makroprvek.Read(ar, true))
            {
                return false;
            }
            pr_prutovavyztuz = new TFineObjectStream();
            if (!pr_prutovavyztuz.Read(ar, true))
            {
                return false;
            }
            pr_trhlina = new TFineObjectStream();
            if (!pr_trhlina.Read(ar, true))
            {
                return false;
            }
            vyp_parametry = new TFineObjectStream();
            if (!vyp_parametry.Read(ar, true))
            {
                return false;
            }
            // The four flags follow the prototype and parameter collections immediately, in this
            // fixed order.
            pr_stycnik_zadan = ar.ReadBoolean();
            pr_linie_zadan = ar.ReadBoolean();
            pr_makroprvek_zadan = ar.ReadBoolean();
            pr_prutovavyztuz_zadan = ar.ReadBoolean();
            zat_stavy = new TFineObjectStream();
            if (!zat_stavy.Read(ar, true))
            {
                return false;
            }
            zat_aktzs = ar.ReadInt32();

            int l = 0;

            // Each index array is stored as an Int32 count followed by that many entries. A count
            // of zero gives an empty array, and a negative count makes the array allocation throw.
            l = ar.ReadInt32();
            // Each point is created with zero coordinates and then filled by its own Read.
            so_uzly_prim = new TXYPt[l];
            for (int i = 0; i < l; i++)
            {
                so_uzly_prim[i] = new TXYPt(0, 0, 0);
                so_uzly_prim[i].Read(ar);
            }

            l = ar.ReadInt32();
            so_uzly_index = new int[l];
            for (int i = 0; i < l; i++)
            {
                so_uzly_index[i] = 0;
                so_uzly_index[i] = ar.ReadInt32();
            }

            l = ar.ReadInt32();
            so_uzly_first = new int[l];
            for (int i = 0; i < l; i++)
            {
                so_uzly_first[i] = 0;
                so_uzly_first[i] = ar.ReadInt32();
            }

            l = ar.ReadInt32();
            so_uzly_primfirst = new int[l];
            for (int i = 0; i < l; i++)
            {
                so_uzly_primfirst[i] = 0;
                so_uzly_primfirst[i] = ar.ReadInt32();
            }

            l = ar.ReadInt32();
            so_uzly_count = new int[l];
            for (int i = 0; i < l; i++)
            {
                so_uzly_count[i] = 0;
                so_uzly_count[i] = ar.ReadInt32();
            }

            //HODNOTY VYPOCTU
            vyp_kroky = new TFineObjectStream();
            // From here on, a failed read does not stop Read.
            vyp_kroky.Read(ar, true);
            // Three GUID-prefixed slots follow the calculation steps. All three are consumed in
            // sequence whatever each call returns.
            ILoad(ar);
            ILoad(ar);
            ILoad(ar);

            //SKUPINY
            so_lastgroupnr = ar.ReadInt32();

            l = ar.ReadInt32();
            so_group_first = new int[l];
            for (int i = 0; i < l; i++)
            {
                so_group_first[i] = 0;
                so_group_first[i] = ar.ReadInt32();
            }

            l = ar.ReadInt32();
            so_group_count = new int[l];
            for (int i = 0; i < l; i++)
            {
                so_group_count[i] = 0;
                so_group_count[i] = ar.ReadInt32();
            }

            //GEOMETRIE
            so_lastgeomnr = ar.ReadInt32();

            l = ar.ReadInt32();
            so_geom_first = new int[l];
            for (int i = 0; i < l; i++)
            {
                so_geom_first[i] = 0;
                so_geom_first[i] = ar.ReadInt32();
            }

            l = ar.ReadInt32();
            so_geom_count = new int[l];
            for (int i = 0; i < l; i++)
            {
                so_geom_count[i] = 0;
                so_geom_count[i] = ar.ReadInt32();
            }

            //MONITORY
            vyp_monitory = new TFineObjectStream();
            vyp_monitory.Read(ar, true);

            //MASTER
            if (Version > 0)
            {
                l = ar.ReadInt32();
                vys_master = new int[l];
                for (int i = 0; i < l; i++)
                {
                    vys_master[i] = 0;
                    vys_master[i] = ar.ReadInt32();
                }
            }

            // Input and output collections exist only from version 2, and section and MNQ
            // collections only from version 4. For older versions these fields stay null.
            if (Version > 1)
            {
                FVstupy = new TFineObjectStream();
                FVstupy.Read(ar, true);
                FVystupy = new TFineObjectStream();
                FVystupy.Read(ar, true);
            }
            if (Version > 3)
            {
                vyp_rezy = new TFineObjectStream();
                vyp_rezy.Read(ar, true);
                vyp_mnq = new TFineObjectStream();
                vyp_mnq.Read(ar, true);
            }


            return true;
        }
    }
}
