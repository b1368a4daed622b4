/*
 * Converts the binary task format into in-memory objects and registers imported nodes and lines as
 * model geometry. TATData.Read walks the stream in a fixed order: a versioned header, a sequence
 * of TFineObjectStream sections, count-prefixed integer arrays, then sections that only newer
 * versions contain. Each record class reads its base-class fields first and then its own, so field
 * order must match the writer exactly. Right after the node list is read, every node item becomes
 * a GmPoint in DataCenter.Instance.GmPoints, with its list position as ImportedId. Line records
 * read with active true look those points up by ImportedId and add a GmLineCurve to
 * DataCenter.Instance.GmCurves. CheckCount guards each array allocation against counts larger than
 * the bytes left in the stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Collections;

namespace WelmeTec
{
    // This class provides conversion from the binary .ATE file format into
    // AtenaStudio Preprocessor classes and structures
    partial class Program
    {
        /// <summary>
        /// Rejects a count when count items of itemSize bytes cannot fit in the bytes left after
        /// the current position. Example: Length 140, Position 100, itemSize 4: a count of 10 needs
        /// 40 bytes and passes, while 11 needs 44 and throws. A count of zero or less, or a stream
        /// that cannot seek, skips the check. Because count is a long, the product is computed in
        /// 64 bits, so no Int32 count can overflow it.
        /// </summary>
        private static void CheckCount(FineBinaryReader ar, long count, int itemSize)
        {
            Stream s = ar.BaseStream;
            // CanSeek is tested before Length and Position because a non-seekable Stream throws
            // NotSupportedException from them.
            if (count > 0 && s.CanSeek && count * itemSize > s.Length - s.Position)
            {
                throw new InvalidDataException("Item count exceeds the remaining file data.");
            }
        }

        #region TATData Class
        private partial class TATData : TFineObject
        {
            /// <summary>
            /// Consumes the whole record in one sequential pass; no field can be skipped or
            /// reordered without shifting every later read. It returns false as soon as one of the
            /// main section streams up to zat_stavy fails, leaving later fields unset. Otherwise it
            /// returns true after the version-dependent trailing sections.
            /// </summary>
            override public Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);
                // This header version decides which optional fields exist. Below 5, OldLoadSystem
                // is forced true. Above 2 the task type is read, above 6 the units, above 7 the
                // decimal count. Versions above 0, 1 and 3 add the trailing sections. A version 6
                // file therefore reads the load-system flag and task type, but gets metric units
                // and 4 decimals by default.
                Version = ar.ReadUInt32();
                if (Version < 5)
                {	// For old files load only the basic system (basic load case)
                    OldLoadSystem = true;
                }
                else
                {
                    OldLoadSystem = ar.ReadBoolean();
                }
                // lsize is a byte length, and the block it covers is skipped unread; seeking from
                // Begin to Position + lsize is a relative skip.
                lsize = ar.ReadUInt32(); // Skipping some list of strings (old version)
                if (lsize > 0)
                {
                    // This seek needs a seekable stream; with lsize 0 nothing moves.
                    ar.BaseStream.Seek(ar.BaseStream.Position + lsize, SeekOrigin.Begin);
                }

                ch_popis = ar.ReadLongString(); // Task name
                ch_poznamka = ar.ReadLongString(); // Task note
                ch_pocetvrstevvyztuze = ar.ReadUInt32(); // Number of reinforcement layers
                if (Version > 2)
                { // Task type: 2D or with axial symmetry 
                    ch_typulohy = (TATTypUlohy)ar.ReadUInt32();
                }
                else
                {
                    ch_typulohy = TATTypUlohy.tu_2D;
                }
                if (Version > 6)
                { // System of units
                    ch_systemjednotek = (TATSystemJednotek)ar.ReadUInt32();
                }
                else
                { // Compatibility
                    ch_systemjednotek = TATSystemJednotek.sj_Metric;
                }
                if (Version > 7)
                {
                    ch_delkades = ar.ReadInt32(); // Number of decimels for displaying the coordinates
                }
                else
                {
                    // Older files carry no decimal count, so it is derived from the units: metric
                    // gives 4, imperial 3, anything else 4. Since files at version 6 or below are
                    // already forced to metric, every file at version 6 or below ends up with 4.
                    switch (ch_systemjednotek)
                    {
                        case TATSystemJednotek.sj_Metric:
                            ch_delkades = 4;
                            break;
                        case TATSystemJednotek.sj_Imperial:
                            ch_delkades = 3;
                            break;
                        default:
                            ch_delkades = 4;
                            break;
                    }
                }
                st_status = (TATStatus)ar.ReadUInt32();

                // List of connections / connecting points. TFineObjectStream contains a collection
                tp_stycniky = new TFineObjectStream();
                if (!tp_stycniky.Read(ar))
                {
                    return false;
                }
                // The null check covers a node collection that allocated no item array, so an
                // empty node list registers no points.
                TFineObjectStream[] stycnikyItems = tp_stycniky.PDCollection.FItems;
                for (int a = 0; stycnikyItems != null && a < stycnikyItems.Length; a++)
                {
                    // Each node becomes a GmPoint whose ImportedId is its position a in this list,
                    // not its ch_cislo. Line records later match their endpoint numbers against
                    // ImportedId, so this must run before tp_linie is read below.
                    stycnikyItems[a].ATStycnik.Add(a);
                }

                // List of lines
                tp_linie = new TFineObjectStream();
                if (!tp_linie.Read(ar))
                {
                    return false;
                }
                
                // List of basic model elements
                tp_makroprvky = new TFineObjectStream();
                if (!tp_makroprvky.Read(ar))
                {
                    return false;
                }
                tp_otvory = new TFineObjectStream();
                if (!tp_otvory.Read(ar))
                {
                    return false;
                }
                tp_vyztuze = new TFineObjectStream();
                if (!tp_vyztuze.Read(ar))
                {
                    return false;
                }
                
                tp_trhliny = new TFineObjectStream();
                if (!tp_trhliny.Read(ar))
                {
                    return false;
                }
                
                list = new TFineObjectStream();
                if (!list.Read(ar))
                {
                    return false;
                }
                ch_materialy = new TFineObjectStream();
                if (!ch_materialy.Read(ar))
                {
                    return false;
                }
                
                // This section and pr_linie are read with the second argument false. TATStycnik
                // and TATLinie take the same flag as active, and in TATLinie false skips creating
                // geometry, so these records do not add curves.
                pr_stycnik = new TFineObjectStream();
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
                if (!pr_makroprvek.Read(ar))
                {
                    return false;
                }
                pr_prutovavyztuz = new TFineObjectStream();
                if (!pr_prutovavyztuz.Read(ar))
                {
                    return false;
                }
                pr_trhlina = new TFineObjectStream();
                if (!pr_trhlina.Read(ar))
                {
                    return false;
                }
                vyp_parametry = new TFineObjectStream();
                if (!vyp_parametry.Read(ar))
                {
                    return false;
                }
                // The four flags are read straight after vyp_parametry and before the load cases;
                // their order is fixed by the stream layout.
                pr_stycnik_zadan = ar.ReadBoolean();
                pr_linie_zadan = ar.ReadBoolean();
                pr_makroprvek_zadan = ar.ReadBoolean();
                pr_prutovavyztuz_zadan = ar.ReadBoolean();
                zat_stavy = new TFineObjectStream();
                
                // List of load cases
                if (!zat_stavy.Read(ar))
                {
                    return false;
                }

                zat_aktzs = ar.ReadInt32();
                // Each array below is prefixed by an Int32 count. CheckCount throws
                // InvalidDataException for a count larger than the remaining bytes before anything
                // is allocated. A negative count passes CheckCount, and the array allocation then
                // throws OverflowException.
                Int32 i = ar.ReadInt32();
                // With an item size of 1, this only rejects counts above the number of bytes left;
                // it is a lower bound for points whose size is not stated here.
                CheckCount(ar, i, 1);
                so_uzly_prim = new TXYPt[i];
                for (Int32 a = 0; a < i; a++)
                {
                    // Each point is created with zero coordinates and then overwritten by its own
                    // Read from the stream.
                    so_uzly_prim[a] = new TXYPt(0.0, 0.0, 0.0);
                    so_uzly_prim[a].Read(ar);
                }
                
                i = ar.ReadInt32();
                // Four bytes per Int32 entry, so for example 12 remaining bytes allow at most 3
                // entries.
                CheckCount(ar, i, sizeof(Int32));
                so_uzly_index = new int[i];
                for (Int32 a = 0; a < i; a++)
                {
                    so_uzly_index[a] = 0; so_uzly_index[a] = ar.ReadInt32();
                }
                
                i = ar.ReadInt32();
                CheckCount(ar, i, sizeof(Int32));
                so_uzly_first = new int[i];
                for (Int32 a = 0; a < i; a++)
                {
                    so_uzly_first[a] = 0; so_uzly_first[a] = ar.ReadInt32();
                }
                
                i = ar.ReadInt32();
                CheckCount(ar, i, sizeof(Int32));
                so_uzly_primfirst = new int[i];
                for (Int32 a = 0; a < i; a++)
                {
                    so_uzly_primfirst[a] = 0; so_uzly_primfirst[a] = ar.ReadInt32();
                }
                
                i = ar.ReadInt32();
                CheckCount(ar, i, sizeof(Int32));
                so_uzly_count = new int[i];
                for (Int32 a = 0; a < i; a++)
                {
                    so_uzly_count[a] = 0; so_uzly_count[a] = ar.ReadInt32();
                }

                // vyp_kroky and the three ILoad calls must stay in this sequence, between the node
                // index arrays and so_lastgroupnr, because each read continues where the previous
                // one stopped.
                vyp_kroky = new TFineObjectStream();
                
                // Load case data
                vyp_kroky.Read(ar);
                ILoad(ar);
                ILoad(ar);
                ILoad(ar);
                
                // Two pairs follow, each a scalar then two count-prefixed arrays: so_lastgroupnr
                // with the group first and count arrays, then so_lastgeomnr with the geom first
                // and count arrays.
                so_lastgroupnr = ar.ReadInt32();
                i = ar.ReadInt32();
                CheckCount(ar, i, sizeof(Int32));
                so_group_first = new int[i];
                for (Int32 a = 0; a < i; a++)
                {
                    so_group_first[a] = 0; so_group_first[a] = ar.ReadInt32();
                }
                
                i = ar.ReadInt32();
                CheckCount(ar, i, sizeof(Int32));
                so_group_count = new int[i];
                for (Int32 a = 0; a < i; a++)
                {
                    so_group_count[a] = 0; so_group_count[a] = ar.ReadInt32();
                }
                
                so_lastgeomnr = ar.ReadInt32();
                i = ar.ReadInt32();
                CheckCount(ar, i, sizeof(Int32));
                so_geom_first = new int[i];
                for (Int32 a = 0; a < i; a++)
                {
                    so_geom_first[a] = 0; so_geom_first[a] = ar.ReadInt32();
                }
                
                i = ar.ReadInt32();
                CheckCount(ar, i, sizeof(Int32));
                so_geom_count = new int[i];
                for (Int32 a = 0; a < i; a++)
                {
                    so_geom_count[a] = 0; so_geom_count[a] = ar.ReadInt32();
                }
                
                vyp_monitory = new TFineObjectStream();
                vyp_monitory.Read(ar);
                // Sections present only in newer files are appended at the end, so an older file
                // simply stops earlier. For Version 0, vys_master, FVstupy, FVystupy, vyp_rezy and
                // vyp_mnq all stay unassigned.
                if (Version > 0)
                {
                    i = ar.ReadInt32();
                    CheckCount(ar, i, sizeof(Int32));
                    vys_master = new int[i];
                    for (Int32 a = 0; a < i; a++)
                    {
                        vys_master[a] = 0;
                        vys_master[a] = ar.ReadInt32();
                    }
                }
                if (Version > 1)
                {
                    FVstupy = new TFineObjectStream();
                    FVstupy.Read(ar);
                    FVystupy = new TFineObjectStream();
                    FVystupy.Read(ar);
                }
                if (Version > 3)
                {
                    vyp_rezy = new TFineObjectStream();
                    vyp_rezy.Read(ar);
                    vyp_mnq = new TFineObjectStream();
                    vyp_mnq.Read(ar);
                }
                return true;
            }

            public enum TATStatus
            {	// Task status
                sgNetrideny = 0, // Not divided
                sgTrideny = 1, // Divided into finite elements
                sgGenerovany = 2 // Generated (each element is defined within it)
            };
            public enum TATTypUlohy
            {	// Task type
                tu_2D,	// 2D
                tu_OsovaSymetrie
            }; // axial symmetry
            public enum TATSystemJednotek
            {
                sj_Metric,
                sj_Imperial
            };
            private enum TKategorieDat
            {
                kdtPlosneBeton,             // 0
                kdtPlosneRozpVyztuz,        // 1
                kdtPrutovaVyztuz,           // 2
                kdtPruzinyStycniku,         // 3
                kdtPruzinyLinii,            // 4
                kdtGAPy                     // 5
            }
        }
        #endregion

        #region TPDCollection Class
        /// <summary>
        /// Holds a count-prefixed array of nested streams framed by header and trailer integers.
        /// FCapacity and FBaseIndex are read so that the stream stays aligned for the next field.
        /// </summary>
        private class TPDCollection: TFineObject
        {
            public UInt32 Version;
            public UInt32 FCount;
            protected Int32 FCapacity;
            public TFineObjectStream[] FItems;
            protected int FBaseIndex;
            override public Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                FCount = ar.ReadUInt32();
                FCapacity = ar.ReadInt32();
                // With FCount 0, FItems stays null rather than becoming an empty array, which
                // callers must allow for.
                if (FCount > 0)
                {
                    // FCount is unsigned and widened to long for the check, so large values are
                    // compared rather than wrapping negative.
                    CheckCount(ar, FCount, 1);
                    FItems = new TFineObjectStream[FCount];
                    for (UInt32 a = 0; a < FCount; a++)
                    {
                        FItems[a] = new TFineObjectStream();
                        // The first failing item stops the loop and returns false, leaving later
                        // slots null and FBaseIndex unread.
                        if (!FItems[a].Read(ar))
                            return false;
                    }
                }
                FBaseIndex = ar.ReadInt32();
                return true;
            }
        }
        #endregion

        #region TATBase2D Class
        /// <summary>
        /// Provides the common prefix for the node and line records: a version word, ch_cislo, the
        /// selection and mark flags, then a reference record. Derived classes declare their own
        /// Version field, so each inheritance level keeps its own version separately after calling
        /// base.Read.
        /// </summary>
        private class TATBase2D : TFineObject
        {
            public UInt32 Version;
            public int ch_cislo;
            protected Boolean ch_selected;
            protected Boolean ch_marked;
            TOdkazInfo tr_vlastnik;
            override public Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_cislo = ar.ReadInt32();
                ch_selected = ar.ReadBoolean();
                // The reference record follows the two flags directly, with no version gating.
                ch_marked = ar.ReadBoolean(); tr_vlastnik = new TOdkazInfo();
                tr_vlastnik.Read(ar);
                return true;
            }
            /// <summary>
            /// Reads a type code and an index. The cast to TTypOdkazu does not validate, so a code
            /// outside 0 to 3 is stored as an unnamed enum value.
            /// </summary>
            private class TOdkazInfo
            {
                enum TTypOdkazu
                {
                    tpvNil,
                    tpvSelf,
                    tpvMakroprvek,
                    tpvOtvor
                }
                TTypOdkazu typ;
                int index;
                public Boolean Read(FineBinaryReader ar)
                {
                    typ = (TTypOdkazu)ar.ReadUInt32();
                    index = ar.ReadInt32();
                    return true;
                }
            }
        }
        #endregion

        #region TATStycnik Class
        /// <summary>
        /// Reads a node record and can register it as a GmPoint; Add needs tp_bod, so Read must
        /// come first.
        /// </summary>
        private class TATStycnik : TATBase2D
        {
            public UInt32 Version;
            TXYPt tp_bod;
            double si_radius;
            double si_delka;
            TTypZahusteniStycniku si_typzahusteni;
            TFineObjectStream tr_okolnilinie;
            TFineObjectStream tr_okolnioblasti;
            TFineObjectStream so_uzlyokolnichoblasti;
            TFineObjectStream ch_pruziny;
            override public Boolean Read(FineBinaryReader ar)
            {
                return Read(ar, true);
            }

            /// <summary>
            /// Builds the point from tp_bod X and Y with Z fixed at 0.0. The i argument becomes
            /// ImportedId, and ch_cislo as text becomes Name. Called before Read, tp_bod is null
            /// and the method throws NullReferenceException.
            /// </summary>
            public Boolean Add(Int32 i)
            {
                GmPoint pt = new GmPoint(tp_bod.X, tp_bod.Y, 0.0);
                pt.ImportedId = i; pt.Name = ch_cislo.ToString();
                GmPoint t0 = pt;
                // The point goes into the shared DataCenter list, where TATLinie later finds it
                // through ImportedId. It always returns true.
                DataCenter.Instance.GmPoints.Add(t0);
                return true;
            }

            /// <summary>
            /// After the base fields, the record reads its own version, the point, two doubles, the
            /// densification type and four nested streams, in that order.
            /// </summary>
            public Boolean Read(FineBinaryReader ar, Boolean active)
            {
                base.Read(ar);
                Version = ar.ReadUInt32(); 
                tp_bod = new TXYPt(0.0, 0.0, 0.0);
                tp_bod.Read(ar); 
                si_radius = ar.ReadDouble();
                si_delka = ar.ReadDouble(); 
                // The cast to TTypZahusteniStycniku does not validate, so codes other than 0 and 1
                // are kept as raw values.
                si_typzahusteni = (TTypZahusteniStycniku)ar.ReadUInt32();
                tr_okolnilinie = new TFineObjectStream(); 
                tr_okolnilinie.Read(ar);
                tr_okolnioblasti = new TFineObjectStream(); 
                tr_okolnioblasti.Read(ar);
                so_uzlyokolnichoblasti = new TFineObjectStream(); 
                so_uzlyokolnichoblasti.Read(ar);
                ch_pruziny = new TFineObjectStream(); 
                ch_pruziny.Read(ar);
                return true;
            }
            private enum TTypZahusteniStycniku
            {
                tzsNeni,
                tzsDelkou
            }
        }
        #endregion

        #region TCustomDataVector Class
        /// <summary>
        /// Reads a header of version, count, capacity, item size and base index, followed by FCount
        /// packed integers. ReadInt32Buffer is given the stored item size truncated to a byte, so
        /// the per-item width on disk comes from the file itself.
        /// </summary>
        private class TCustomDataVector : TFineObject
        {
            public UInt32 Version;
            public Int32 FCount;
            private Int32 FCapacity;
            private Int32 FSizeItem;
            private Int32 FBaseIndex;
            public int[] FItems;
            override public Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar); Version = ar.ReadUInt32();
                FCount = ar.ReadInt32();
                FCapacity = ar.ReadInt32();
                FSizeItem = ar.ReadInt32();
                FBaseIndex = ar.ReadInt32();
                // With a zero or negative count no data is read and FItems stays null.
                if (FCount > 0)
                {
                    CheckCount(ar, FCount, 1);
                    FItems = ar.ReadInt32Buffer((uint)FCount, (byte)FSizeItem);
                }
                return true;
            }
        }
        #endregion

        #region TXYPtList Class list of points
        /// <summary>
        /// The list's own version word comes after the base vector's data, so it sits at the end of
        /// the record rather than in the header.
        /// </summary>
        private class TXYPtList : TCustomDataVector
        {
            public UInt32 Version;
            override public Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar); 
                Version = ar.ReadUInt32();
                return true;
            }
        }
        #endregion

        #region TATVazbaLinie Class
        /// <summary>
        /// Reads a line bond record: bond and transition types, material and thickness, a jagged
        /// array of GAP element nodes, node/group/geom numbers, and flags gated by version.
        /// </summary>
        private class TATVazbaLinie : TFineObject
        {
            public UInt32 Version;
            TTypVazbyLinie ch_typvazby;
            TTypPrechPrvku ch_prech_typ;
            int ch_prech_material;
            double ch_prech_tloustka;
            private enum TTypVazbyLinie
            {
                tvlVazany,
                tvlVolny,
                tvlPrechodovyPrvek
            }
            class TPrvekGAPu { public int[] uzel; }
            private enum TTypPrechPrvku
            {
                tppGAP
            }
            TPrvekGAPu[] so_prvkygapu;
            int so_uzly_first;
            int so_uzly_count;
            int so_groupnr;
            int so_geomnr;
            Boolean ch_prech_nelinearni;
            int Count;
            Boolean[] ch_vazba_vyztuzi;
            override public Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_typvazby = (TTypVazbyLinie)ar.ReadInt32();
                ch_prech_typ = (TTypPrechPrvku)ar.ReadInt32();
                ch_prech_material = ar.ReadInt32();
                ch_prech_tloustka = ar.ReadDouble();
                // This Int32 is read and discarded only to keep the following fields aligned.
                ar.ReadInt32();
                Int32 value = ar.ReadInt32();
                if (value > 0)
                {
                    // Four bytes per element is used as the bound, since each element starts with
                    // at least its own Int32 node count.
                    CheckCount(ar, value, sizeof(Int32));
                    so_prvkygapu = new TPrvekGAPu[value];
                    for (int a = 0; a < value; a++)
                    {
                        Int32 value1 = ar.ReadInt32();
                        // An element whose node count is zero or less reads nothing more and
                        // leaves its slot null.
                        if (value1 > 0)
                        {
                            CheckCount(ar, value1, sizeof(Int32));
                            so_prvkygapu[a] = new TPrvekGAPu { uzel = new int[value1] };
                            for (int b = 0; b < value1; b++)
                            {
                                so_prvkygapu[a].uzel[b] = ar.ReadInt32();
                            }
                            // For records below version 3, four-node elements have their last two
                            // nodes swapped. Example: nodes [10, 11, 12, 13] become [10, 11, 13,
                            // 12]. Elements with any other node count are left as read.
                            if ((Version < 3) && (value1 == 4))
                            {
                                int tmp_uzel = so_prvkygapu[a].uzel[2];
                                so_prvkygapu[a].uzel[2] = so_prvkygapu[a].uzel[3];
                                so_prvkygapu[a].uzel[3] = tmp_uzel;
                            }
                        }
                    }
                }
                so_uzly_first = ar.ReadInt32();
                so_uzly_count = ar.ReadInt32();
                so_groupnr = ar.ReadInt32();
                so_geomnr = ar.ReadInt32();
                // Version 0 records have no flag stored, so ch_prech_nelinearni defaults to true.
                if (Version > 0)
                {
                    ch_prech_nelinearni = ar.ReadBoolean();
                }
                else
                {
                    ch_prech_nelinearni = true;
                }
                // The boolean array exists only from version 2 on; with Count of zero or less,
                // ch_vazba_vyztuzi stays null.
                if (Version > 1)
                {
                    Count = ar.ReadInt32();
                    if (Count > 0)
                    {
                        CheckCount(ar, Count, 1);
                        ch_vazba_vyztuzi = new Boolean[Count];
                        for (int a = 0; a < Count; a++)
                        {
                            ch_vazba_vyztuzi[a] = ar.ReadBoolean();
                        }
                    }
                }
                return true;
            }
        }
        #endregion

        #region TATPruzinaStycniku Class [spring]
        /// <summary>
        /// Reads a node spring record: material, two doubles, a direction code, a rotation point
        /// and four Int32 values. The nonlinearity flag is stored only from version 1, and older
        /// records default to true.
        /// </summary>
        private class TATPruzinaStycniku : TFineObject
        {
            public UInt32 Version;
            int ch_material;
            double ch_delka;
            double ch_plocha;
            private enum TSmerPruzinyStycniku
            {
                srlGlobalniPoX,
                srlGlobalniPoY,
                srlGlobalniProtiX,
                srlGlobalniProtiY,
                srlGlobalniNatoceny,
                srlRuzne
            }
            TSmerPruzinyStycniku ch_smer;
            TXYPt ch_natoceni;
            Double so_uzel;
            double so_groupnr;
            double so_geomnr;
            int makroprvek;
            Boolean ch_nelinearni;
            override public Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_material = ar.ReadInt32();
                ch_delka = ar.ReadDouble();
                ch_plocha = ar.ReadDouble();
                ch_smer = (TSmerPruzinyStycniku)ar.ReadInt32();
                ch_natoceni = new TXYPt(0.0, 0.0, 0.0);
                ch_natoceni.Read(ar);
                // so_uzel, so_groupnr and so_geomnr are read as Int32 from the stream and held in
                // floating-point fields; the conversion is implicit and keeps the value exactly.
                so_uzel = ar.ReadInt32();
                so_groupnr = ar.ReadInt32();
                so_geomnr = ar.ReadInt32();
                makroprvek = ar.ReadInt32();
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
        #endregion

        #region TATPruzinaLinie Class [spring]
        /// <summary>
        /// The line spring record has the same layout as the node spring, except that a node-range
        /// pair replaces the single node. Its direction enum adds local variants, and the
        /// nonlinearity flag again defaults to true below version 1.
        /// </summary>
        private class TATPruzinaLinie : TFineObject
        {
            public UInt32 Version;
            int ch_material;
            double ch_delka;
            double ch_sirka;
            private enum TSmerPruzinyLinie
            {
                srlGlobalniPoX,
                srlGlobalniPoY,
                srlGlobalniProtiX,
                srlGlobalniProtiY,
                srlGlobalniNatoceny,
                srlLokalniPoX,
                srlLokalniPoY,
                srlLokalniProtiX,
                srlLokalniProtiY,
                srlLokalniNatoceny,
                srlRuzne
            }
            TSmerPruzinyLinie ch_smer;
            TXYPt ch_natoceni;
            Double so_uzly_first;
            double so_uzly_count;
            double so_groupnr;
            double so_geomnr;
            int makroprvek;
            Boolean ch_nelinearni;
            override public Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_material = ar.ReadInt32();
                ch_delka = ar.ReadDouble();
                ch_sirka = ar.ReadDouble();
                ch_smer = (TSmerPruzinyLinie)ar.ReadInt32();
                ch_natoceni = new TXYPt(0.0, 0.0, 0.0);
                ch_natoceni.Read(ar);
                // Stream values are Int32 and are widened implicitly into the double fields.
                so_uzly_first = ar.ReadInt32();
                so_uzly_count = ar.ReadInt32();
                so_groupnr = ar.ReadInt32();
                so_geomnr = ar.ReadInt32();
                makroprvek = ar.ReadInt32();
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
        #endregion

        #region TATRozptylenaVyztuz Class [distributed reinforcement]
        /// <summary>
        /// Reads a distributed reinforcement record: material, two group numbers, one element type
        /// shared by both arrays, two count-prefixed TPrvekMakra arrays, then a node range.
        /// </summary>
        private class TATRozptylenaVyztuz : TFineObject
        {
            public UInt32 Version;
            int ch_material;
            int so_grnrtrojuhelniky;
            int so_grnrctyruhelniky;
            TPrvekMakra[] so_trojuhelniky;
            TPrvekMakra[] so_ctyruhelniky;
            int so_uzly_first;
            int so_uzly_count;
            override public Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_material = ar.ReadInt32();
                so_grnrtrojuhelniky = ar.ReadInt32();
                so_grnrctyruhelniky = ar.ReadInt32();
                // The same typPrvku is passed to every TPrvekMakra constructor in both arrays
                // below, so both arrays are built with one element type.
                int typPrvku = ar.ReadInt32();
                Int32 value = ar.ReadInt32();
                if (value > 0)
                {
                    // The check uses 1 byte per item, so it only rejects counts above the
                    // remaining byte count. A count of zero or less leaves the array null.
                    CheckCount(ar, value, 1);
                    so_trojuhelniky = new TPrvekMakra[value];
                    for (int a = 0; a < value; a++)
                    {
                        so_trojuhelniky[a] = new TPrvekMakra(typPrvku);
                        so_trojuhelniky[a].Read(ar);
                    }
                }
                value = ar.ReadInt32();
                if (value > 0)
                {
                    CheckCount(ar, value, 1);
                    so_ctyruhelniky = new TPrvekMakra[value];
                    for (int a = 0; a < value; a++)
                    {
                        so_ctyruhelniky[a] = new TPrvekMakra(typPrvku);
                        so_ctyruhelniky[a].Read(ar);
                    }
                }
                so_uzly_first = ar.ReadInt32();
                so_uzly_count = ar.ReadInt32();
                return true;
            }
        }
        #endregion

        #region TATLinie Class
        /// <summary>
        /// Reads a line record and, when active, turns it into a straight GmLineCurve between two
        /// already registered points.
        /// </summary>
        private class TATLinie : TATBase2D
        {
            public UInt32 Version;
            private enum TTypLinie
            {
                tlUsecka, tlOblouk, tlKruznice
            }
            TTypLinie tp_typ;
            int tp_stycnik1;
            int tp_stycnik2;
            TXYPt tp_stred;
            double tp_polomer;
            Boolean tp_kladnysmysl;
            double tp_pocatek;
            private enum TTypZahusteniLinie
            {
                tzlNeni, tzlDelkou, tzlPoctem
            }
            TTypZahusteniLinie si_typzahusteni;
            int si_pocet;
            double si_radius;
            double si_delka;
            int tr_okolnioblast1;
            int tr_okolnioblast2;
            TFineObjectStream ch_vazba;
            TFineObjectStream so_uzlyokolnioblasti1;
            TFineObjectStream so_uzlyokolnioblasti2;
            TFineObjectStream ch_pruziny;
            override public Boolean Read(FineBinaryReader ar)
            {
                return Read(ar, true);
            }
            /// <summary>
            /// The curve is created partway through the read, right after the two node numbers, so
            /// a failed lookup throws with the stream left inside this record.
            /// </summary>
            public Boolean Read(FineBinaryReader ar, Boolean active)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                tp_typ = (TTypLinie)ar.ReadInt32();
                tp_stycnik1 = ar.ReadInt32();
                tp_stycnik2 = ar.ReadInt32();
                if (active)
                {
                    // tp_stycnik1 and tp_stycnik2 are matched against ImportedId, the node's list
                    // position assigned in TATData.Read. If no point matches, Last throws
                    // InvalidOperationException; if several match, the most recently added one is
                    // used.
                    var p1 = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == tp_stycnik1).Last();
                    var p2 = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == tp_stycnik2).Last();
                    // Each point's CcPoint is given the GmPoint's Id so that the geometry-library
                    // objects carry the same identifiers as their model wrappers.
                    p1.CcPoint.Id = p1.Id;
                    p2.CcPoint.Id = p2.Id;
                    // The curve is always a straight segment between the two endpoints. tp_typ is
                    // not consulted, and the centre, radius and orientation are read afterwards
                    // without affecting it.
                    GmLineCurve t0 = new GmLineCurve(new CcLineCurve(p1.CcPoint, p2.CcPoint), null);
                    // Both endpoints record the new curve as a parent, which links the points to
                    // the curves that use them.
                    p1.AddParentCurve(t0);
                    p2.AddParentCurve(t0);
                    t0.ImportedId = ch_cislo; t0.Name = ch_cislo.ToString();
                    DataCenter.Instance.GmCurves.Add(t0);
                    // The CcCurve Id is copied only after the curve has been added to GmCurves, so
                    // it takes whatever Id t0 has at that moment.
                    t0.CcCurve.Id = t0.Id;
                }
                // These remaining fields are read whether or not active is set, which keeps the
                // stream aligned in both modes.
                tp_stred = new TXYPt(0.0, 0.0, 0.0);
                tp_stred.Read(ar);
                tp_polomer = ar.ReadDouble();
                tp_kladnysmysl = ar.ReadBoolean();
                tp_pocatek = ar.ReadDouble();
                si_typzahusteni = (TTypZahusteniLinie)ar.ReadInt32();
                si_pocet = ar.ReadInt32();
                si_radius = ar.ReadDouble();
                si_delka = ar.ReadDouble();
                tr_okolnioblast1 = ar.ReadInt32();
                tr_okolnioblast2 = ar.ReadInt32();
                ch_vazba = new TFineObjectStream();
                ch_vazba.Read(ar);
                so_uzlyokolnioblasti1 = new TFineObjectStream();
                so_uzlyokolnioblasti1.Read(ar);
                so_uzlyokolnioblasti2 = new TFineObjectStream();
                so_uzlyokolnioblasti2.Read(ar);
                ch_pruziny = new TFineObjectStream();
                ch_pruziny.Read(ar);
                return true;
            }
        }
        #endregion

        #region TATOblast Class
        private partial class TATOblast : TATBase2D
        {
            public UInt32 Version;
            TFineObjectStream tp_obvodovelinie;
            TFineObjectStream tr_obvodovestycniky;
            TFineObjectStream tr_vnitrnistycniky;
            TFineObjectStream tr_vnitrnilinie;
            TFineObjectStream tr_vnitrnioblasti;
            /// <summary>
            /// As in TATStycnik and TATLinie, the one-argument read forwards to the two-argument
            /// overload with active set to true.
            /// </summary>
            override public Boolean Read(FineBinaryReader ar)
            {
                return Read(ar, true);
            }
        }
        #endregion

    }
}
