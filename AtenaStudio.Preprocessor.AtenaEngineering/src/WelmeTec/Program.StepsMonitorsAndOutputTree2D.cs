/*
 * Reads the binary records of a two-dimensional model: load cases, calculation steps, monitors,
 * descriptors of output quantities, crack results and tree-view nodes. Every Read override here
 * first calls base.Read, then reads a version number and then its own fields in a fixed order, so
 * the reader is left at the start of the next record. Two readers also write into the shared
 * DataCenter. TATZatStav registers an AmLoadCase and hands its Id to item streams. TATMonitor2D
 * registers an AmMonitor and ties it to a matching or new GmPoint. The other classes only keep
 * what they read in private fields.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using System.Collections.Generic;

namespace WelmeTec
{
    internal partial class Program
    {
        private partial class TATZatStav : TATBase2D
        {
            /// <summary>
            /// Read casts a stored int straight to this enum, so member order fixes the stored
            /// codes: kzsVlastniTiha is 0 and kzsPredpinani is 6. Reordering or inserting members
            /// would change how existing files decode.
            /// </summary>
            private enum TKodZatStavu
            { 
                kzsVlastniTiha,
                kzsSilovy,
                kzsPodpory,
                kzsPoklesy,
                kzsTeplotni,
                kzsSmrsteni,
                kzsPredpinani
            }

            /// <summary>
            /// zskt_Konstantni is 0 and zskt_Funkce is 1. Records with Version 0 store no type, and
            /// Read falls back to the 0 member.
            /// </summary>
            private enum TATZatStavKoefType
            {
                zskt_Konstantni,
                zskt_Funkce
            }
            /// <summary>
            /// Reads the record fields and then creates and adds a new AmLoadCase to DataCenter, so
            /// reading has a side effect on the shared model. Calling Read again adds another
            /// AmLoadCase object.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                FKod = (TKodZatStavu)ar.ReadInt32();
                // The four object streams sit back to back in this order. If one consumes too many
                // or too few bytes, every later field, the direction point included, is read from
                // the wrong offset.
                zat_stycniku = new TFineObjectStream();
                zat_stycniku.Read(ar, true);
                zat_linii = new TFineObjectStream();
                zat_linii.Read(ar, true);
                zat_makroprvku = new TFineObjectStream();
                zat_makroprvku.Read(ar, true);
                zat_vyztuzi = new TFineObjectStream();
                zat_vyztuzi.Read(ar, true);
                // The point is created with zeros and then filled by its own Read from the stream.
                zat_vlastnitiha_smer = new TXYPt(0,0,0);
                zat_vlastnitiha_smer.Read(ar);
                ch_nazev = ar.ReadLongString();
                ch_koeficientzs = ar.ReadDouble();
                maxzat = ar.ReadDouble();
                // Only records with Version 1 or higher carry the coefficient type and its
                // function stream. For example, a Version 0 record stops after maxzat and is
                // treated as a constant coefficient, and ch_koeffunction is not assigned here.
                if (Version > 0) 
                {
                    ch_koeftype = (TATZatStavKoefType)ar.ReadInt32();
                    ch_koeffunction = new TFineObjectStream();
                    ch_koeffunction.Read(ar, true);
                }
                else
                {
                    ch_koeftype = TATZatStavKoefType.zskt_Konstantni;
                }

                // The stored name gets a suffix, so a stored name "LC1" becomes "LC1 Imported".
                // The multiplier is the coefficient read above. ImportedId copies ch_cislo, which
                // this method does not read itself.
                AmLoadCase loadCase = new AmLoadCase(true)
                {
                    LoadType = GetLoadType(),
                    LoadCategory = GetLoadCategory(),
                    Name = ch_nazev + " Imported",
                    Multiplier = ch_koeficientzs,
                    ImportedId = ch_cislo
                };
                // The load case is added before its Id is passed to the item streams below.
                DataCenter.Instance.AmLoadCases.Add(loadCase, true, null);

                // Both PDCollection and its FItems are checked for null, so a stream read without
                // a collection is skipped instead of failing.
                if (zat_stycniku.PDCollection != null
                  && zat_stycniku.PDCollection.FItems != null)
                {
                    foreach (TFineObjectStream it in zat_stycniku.PDCollection.FItems)
                    {
                        // Add(loadCase.Id) gives every item of this stream the Id of the load case
                        // just created.
                        it.Add(loadCase.Id);
                    }
                }

                // The second stream gets the same null checks and the same Id tagging as the
                // first.
                if (zat_linii.PDCollection != null
                  && zat_linii.PDCollection.FItems != null)
                {
                    foreach (TFineObjectStream it in zat_linii.PDCollection.FItems)
                    {
                        it.Add(loadCase.Id);
                    }
                }

                // The result is true whatever the record held, so a caller cannot detect a bad
                // record from the return value.
                return true;
            }
        }
        /// <summary>
        /// Keeps one entry of a scalar quantity: two label strings, a third string and a
        /// minimum/maximum pair, in stream order.
        /// </summary>
        private class TATPolozkaSkalar : TFineObject
        {
            public uint Version;

            private string FInternalLabel;

            private string FVisibleLabel;

            private string FJednotka;

            private double FMin;

            private double FMax;
            /// <summary>
            /// Field order after the version is internal label, visible label, the FJednotka
            /// string, FMin, FMax. Reading them in any other order shifts every later value.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                FInternalLabel = ar.ReadLongString();
                FVisibleLabel = ar.ReadLongString();
                FJednotka = ar.ReadLongString();
                FMin = ar.ReadDouble();
                FMax = ar.ReadDouble();

                return true;
            }
        }
        /// <summary>
        /// Common header for the quantity descriptors below. Subclasses call this Read first, so
        /// their own fields follow these in the stream.
        /// </summary>
        private class TATVelicinaBase : TFineObject
        {
            public uint Version;

            private string FInternalLabel;

            private string FVisibleLabel;

            /// <summary>
            /// Read fills this field by casting a stored int, and the cast does not check the
            /// range. A stored 2 becomes umPrvky because members count from 0. A stored 7 is kept
            /// as an unnamed value.
            /// </summary>
            private TTypUmisteni FUmisteni;

            private enum TTypUmisteni
            {
                umUzly,
                umUzlyPrvku,
                umPrvky,
                umIntegracniBody
            }

            /// <summary>
            /// A plain int stored right after the placement code and read as is.
            /// </summary>
            private int FIndex;
            /// <summary>
            /// Reads version, internal label, visible label, placement code and index, in that
            /// order.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                FInternalLabel = ar.ReadLongString();
                FVisibleLabel = ar.ReadLongString();
                FUmisteni = (TTypUmisteni)ar.ReadInt32();
                FIndex = ar.ReadInt32();

                return true;
            }
        }
        /// <summary>
        /// Adds one nested object stream after the base header. Its Version field hides
        /// TATVelicinaBase.Version, so both numbers are kept; the base number comes first in the
        /// stream.
        /// </summary>
        private class TATVelicinaSkalar : TATVelicinaBase
        {
            public uint Version;

            private TFineObjectStream FPolozky;
            /// <summary>
            /// The base header is consumed first, then this class's own version, then the nested
            /// stream.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                FPolozky = new TFineObjectStream();
                FPolozky.Read(ar, true);

                return true;
            }
        }
        /// <summary>
        /// Adds a maximum value, a string and an int after the base header. FPolozek is only
        /// stored; no items are read for it in this method.
        /// </summary>
        private class TATVelicinaVektorTenzor : TATVelicinaBase
        {
            public uint Version;

            private double FMax;

            private string FJednotka;

            private int FPolozek;

            /// <summary>
            /// Layout after the base header: version uint, double, long string, int.
            /// </summary>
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
        /// <summary>
        /// Text-output entry with a visible label, an internal label and a checked flag. The labels
        /// come in the reverse order of the other descriptors: visible first, then internal.
        /// </summary>
        private class TATTextVystupItem : TFineObject
        {
            public uint Version;

            private string FVisibleLabel;

            private string FInternalLabel;

            private bool FChecked;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                FVisibleLabel = ar.ReadLongString();
                FInternalLabel = ar.ReadLongString();
                FChecked = ar.ReadBoolean();

                return true;
            }
        }
        /// <summary>
        /// Text-output group holding a location code, a nested stream of entries and a checked
        /// flag.
        /// </summary>
        private class TATTextVystupList : TFineObject
        {
            public uint Version;

            private int FLocation;

            private TFineObjectStream FCol;

            private bool FChecked;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                // Version 0 records carry an extra string before the location. It is read and
                // thrown away only to keep the reader aligned.
                if (Version < 1)
                {
                    ar.ReadLongString();
                }
                FLocation = ar.ReadInt32();
                FCol = new TFineObjectStream();
                FCol.Read(ar, true);
                FChecked = ar.ReadBoolean();

                return true;
            }
        }

        /// <summary>
        /// Reads a length-prefixed byte block. The class does not derive from TFineObject, so it
        /// has no base part and no version of its own.
        /// </summary>
        private class TPackedString
        {
            private byte[] set;
            public bool Read(FineBinaryReader ar)
            {
                // The first int is read and discarded. The second gives the byte count.
                ar.ReadInt32();
                int cpr = ar.ReadInt32();
                // A count of 0 or below reads no bytes and leaves set null, so users of set must
                // allow for null.
                if (cpr > 0)
                {
                    set = new byte[cpr];
                    // The bytes are read one at a time, so a count of 3 consumes exactly three
                    // bytes after the two ints.
                    for (int i = 0; i < cpr; i++)
                    {
                        set[i] = ar.ReadByte();
                    }
                }

                return true;
            }
        }
        /// <summary>
        /// Crack results grouped into lists. The header gives three min/max ranges and three
        /// strings, then an array of flag-terminated lists of crack records follows.
        /// </summary>
        private class TVyslTrhlinaList : TFineObject
        {
            /// <summary>
            /// One crack record: two ints, a 3D vector, two 2D points, a flag and four doubles.
            /// </summary>
            private class TVyslTrhlina
            {
                private int prvek;
                private int integpt;
                private TXYZPt normala;
                private TXYPt pt1;
                private TXYPt pt2;
                private bool rovnobezna;
                private double velikost;
                private double otevreni;
                private double sigma_n;
                private double sigma_t;
                public bool Read(FineBinaryReader ar)
                {
                    // The leading int is read and discarded before the record fields.
                    ar.ReadInt32();
                    prvek = ar.ReadInt32();
                    integpt = ar.ReadInt32();
                    // The 3D vector and the 2D points are read through their own Read methods
                    // after being built with zeros.
                    normala = new TXYZPt(0,0,0);
                    normala.Read(ar);
                    pt1 = new TXYPt(0,0,0);
                    pt1.Read(ar);
                    pt2 = new TXYPt(0,0,0);
                    pt2.Read(ar);
                    rovnobezna = ar.ReadBoolean();
                    velikost = ar.ReadDouble();
                    otevreni = ar.ReadDouble();
                    sigma_n = ar.ReadDouble();
                    sigma_t = ar.ReadDouble();

                    return true;
                }
            }

            public uint Version;

            private double min_otevreni;

            private double max_otevreni;

            private double min_sigma_n;

            private double max_sigma_n;

            private double min_sigma_t;

            private double max_sigma_t;

            private string jed_otevreni;

            private string jed_sigma_n;

            private string jed_sigma_t;

            /// <summary>
            /// count is stored but does not size anything. The array length comes from the second
            /// int read after it.
            /// </summary>
            private int count;

            /// <summary>
            /// Array of lists, one list per slot. Slot lengths are not stored but found by the flag
            /// loop in Read.
            /// </summary>
            private List<TVyslTrhlina>[] FArr;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                min_otevreni = ar.ReadDouble();
                max_otevreni = ar.ReadDouble();
                min_sigma_n = ar.ReadDouble();
                max_sigma_n = ar.ReadDouble();
                min_sigma_t = ar.ReadDouble();
                max_sigma_t = ar.ReadDouble();
                jed_otevreni = ar.ReadLongString();
                jed_sigma_n = ar.ReadLongString();
                jed_sigma_t = ar.ReadLongString();
                count = ar.ReadInt32();

                // counta sizes the array. A negative value makes the array creation throw an
                // OverflowException, and 0 gives an empty array with no further reads.
                int counta = ar.ReadInt32();
                FArr = new List<TVyslTrhlina>[counta];
                for (int i = 0; i < counta; i++)
                {
                    FArr[i] = new List<TVyslTrhlina>();
                    // Every record is preceded by a true flag, and a false flag ends the slot. For
                    // example, with counta 2 and the stream true, record, false, false, slot 0
                    // gets one record and slot 1 stays empty.
                    while (ar.ReadBoolean())
                    {
                        var a = new TVyslTrhlina();
                        a.Read(ar);
                        FArr[i].Add(a);
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Base of the tree-view nodes. It reads a version and a checked flag after the TFineObject
        /// part, and every TAT_TV_ class below builds on it.
        /// </summary>
        private class TAT_TV_Base : TFineObject
        {
            public uint Version;

            private bool FChecked;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                FChecked = ar.ReadBoolean();

                return true;
            }
        }
        /// <summary>
        /// Adds one flag after the TAT_TV_Base fields. The version read here is separate from the
        /// one TAT_TV_Base read before it.
        /// </summary>
        private class TAT_TV_VyslMNQKrok : TAT_TV_Base
        {
            public uint Version;

            private bool UzlyPrvku;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                UzlyPrvku = ar.ReadBoolean();

                return true;
            }
        }
        /// <summary>
        /// Calculation step record. It holds the load case list, a coefficient, flags, deformation
        /// points, result streams and byte blocks. Several groups are present only from a given
        /// record version on.
        /// </summary>
        private class TATVypKrok : TATBase2D
        {
            public uint Version;

            private int fi_offset;

            private int fi_size;

            public TFineObjectStream ch_zatstavy;

            public double ch_koeficient;

            public int vy_parametry;

            private bool vy_spocitat;

            private bool vy_ulozit;

            private bool vy_spocteno;

            private TXYPt[] FDeformace;

            private TXYPt FMaxDef;

            private TFineObjectStream FSkalaryBase;

            private TFineObjectStream FSkalaryVyzt;

            private TFineObjectStream FVektoryBase;

            private TFineObjectStream FVektoryVyzt;

            private TFineObjectStream FVektoryPrut;

            private TFineObjectStream FVektoryVsude;

            private TFineObjectStream FTenzory;

            private TFineObjectStream FVyztuze;

            private TFineObjectStream FTrhlinyPrvky;

            private TFineObjectStream FTrhlinyInteg;

            private int res_pocetiteraci;

            private TFineObjectStream F_res_textvystup;

            private bool FChecked;

            private TPackedString fi_inp;

            private TPackedString fi_msg;

            private TPackedString fi_err;

            private TPackedString fi_out;

            private TFineObjectStream FGapy;

            private TFineObjectStream FPruziny;

            private TFineObjectStream FVyslMNQ_Uzly;

            private TFineObjectStream FVyslMNQ_UzlyPrvku;

            /// <summary>
            /// Compares only the first A.FCount entries of A and B in order. Extra entries in B do
            /// not change the result, and B must hold at least that many items. For example, A =
            /// [3, 5] and B = [3, 5, 7] gives true, and an empty A gives true for any B.
            /// </summary>
            public bool CompareA2Load(TLongintList B)
            {
                TLongintList A = ch_zatstavy.LongintList;
                // A is taken from the LongintList of ch_zatstavy, so Read must have filled
                // ch_zatstavy before this is called.
                for (int i = 0; i < A.FCount; i++)
                {
                    if (A.FItems[i] != B.FItems[i])
                    {
                        return false;
                    }
                }

                return true;
            }

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                fi_offset = ar.ReadInt32();
                // fi_size is stored only from Version 3 on. Older records get 0 and consume no
                // bytes for it.
                if (Version > 2)
                {
                    fi_size = ar.ReadInt32();
                }
                else
                {
                    fi_size = 0;
                }
                ch_zatstavy = new TFineObjectStream();
                ch_zatstavy.Read(ar, true);
                ch_koeficient = ar.ReadDouble();
                vy_parametry = ar.ReadInt32();
                vy_spocitat = ar.ReadBoolean();
                vy_ulozit = ar.ReadBoolean();
                vy_spocteno = ar.ReadBoolean();
                // The point count is followed by that many points. A count of 0 gives an empty
                // array, and a negative count makes the array creation throw.
                int count = ar.ReadInt32();
                FDeformace = new TXYPt[count];
                for (int i = 0; i < count; i++)
                {
                    FDeformace[i] = new TXYPt(0,0,0);
                    FDeformace[i].Read(ar);
                }
                FMaxDef = new TXYPt(0,0,0);
                FMaxDef.Read(ar);
                FSkalaryBase = new TFineObjectStream();
                FSkalaryBase.Read(ar, true);
                FSkalaryVyzt = new TFineObjectStream();
                FSkalaryVyzt.Read(ar, true);
                FVektoryBase = new TFineObjectStream();
                FVektoryBase.Read(ar, true);
                // The version-gated groups sit at fixed places inside the layout, not at its end.
                // A Version 3 record, for example, reads fi_size, the four byte blocks and the two
                // streams of the Version 2 block. It skips the two streams gated at 3, the one
                // gated at 4 and the two gated at 6, and those fields stay null.
                if (Version > 3)
                {
                    FVektoryVyzt = new TFineObjectStream();
                    FVektoryVyzt.Read(ar, true);
                    FVektoryPrut = new TFineObjectStream();
                    FVektoryPrut.Read(ar, true);
                }
                if (Version > 4)
                {
                    FVektoryVsude = new TFineObjectStream();
                    FVektoryVsude.Read(ar, true);
                }
                FTenzory = new TFineObjectStream();
                FTenzory.Read(ar, true);
                FVyztuze = new TFineObjectStream();
                FVyztuze.Read(ar, true);
                FTrhlinyPrvky = new TFineObjectStream();
                FTrhlinyPrvky.Read(ar, true);
                FTrhlinyInteg = new TFineObjectStream();
                FTrhlinyInteg.Read(ar, true);
                res_pocetiteraci = ar.ReadInt32();
                F_res_textvystup = new TFineObjectStream();
                F_res_textvystup.Read(ar, true);
                FChecked = ar.ReadBoolean();
                // The four byte blocks follow the checked flag only in records with Version 1 or
                // higher.
                if (Version > 0)
                {
                    fi_inp = new TPackedString();
                    fi_inp.Read(ar);
                    fi_msg = new TPackedString();
                    fi_msg.Read(ar);
                    fi_err = new TPackedString();
                    fi_err.Read(ar);
                    fi_out = new TPackedString();
                    fi_out.Read(ar);
                }
                if (Version > 1)
                {
                    FGapy = new TFineObjectStream();
                    FGapy.Read(ar, true);
                    FPruziny = new TFineObjectStream();
                    FPruziny.Read(ar, true);
                }
                // This is the only gate written as >= 6. It is the same as Version > 5, so a
                // Version 5 record does not carry these two streams.
                if (Version >= 6)
                {
                    FVyslMNQ_Uzly = new TFineObjectStream();
                    FVyslMNQ_Uzly.Read(ar, true);
                    FVyslMNQ_UzlyPrvku = new TFineObjectStream();
                    FVyslMNQ_UzlyPrvku.Read(ar, true);
                }
                return true;
            }
        }
        /// <summary>
        /// Monitor record. After reading, Add turns it into an AmMonitor attached to a GmPoint at
        /// the stored 2D location.
        /// </summary>
        private class TATMonitor2D : TATBase2D
        {
            public uint Version;

            private TXYPt ch_misto;

            private TUmisteniMonitoru ch_location;

            private string ch_zad_velicina;

            private string ch_zad_polozka;

            private string ch_vys_velicina;

            private string ch_vys_polozka;

            private string ch_jednotka;

            private CCCoLocationType vys_location;

            private CCCoIdentification vys_identification;

            private int vys_index;

            private TXYPt vys_misto;

            private int vys_um1;

            private int vys_um2;

            private int vys_um3;

            private TFineObjectStream vys_hodnoty;

            private string ch_nazev;

            private double ch_koeficient;

            /// <summary>
            /// Read casts a stored int to this type, so umUzel is 0 and umIntegracniBod is 3.
            /// </summary>
            private enum TUmisteniMonitoru
            {
                umUzel,
                umUzelPrvku,
                umPrvek,
                umIntegracniBod                
            }

            /// <summary>
            /// Values run from 0 (CCCO_UNKNOWN_LOCATION) to 11 (CCCO_MACRO_NODES) and are cast from
            /// stored ints, so member order must stay fixed.
            /// </summary>
            private enum CCCoLocationType
            {
                CCCO_UNKNOWN_LOCATION,
                CCCO_NODES,
                CCCO_ELEMENTS,
                CCCO_ELEMENT_INTERNAL_POINTS,
                CCCO_ELEMENT_NODES,
                CCCO_GLOBAL,
                CCCO_LOAD_CASES,
                CCCO_OUTPUT_DATA,
                CCCO_MATERIALS,
                CCCO_GEOMETRIES,
                CCCO_ELEMENT_TYPES,
                CCCO_MACRO_NODES
            }

            /// <summary>
            /// Members up to CCCO_COMPACT_APPLIED_FORCES run from 0 to 16, and the numbering then
            /// jumps.
            /// </summary>
            private enum CCCoIdentification
            {
                CCCO_UNKNOWN_IDENTIF,
                CCCO_DEFORMATIONS,
                CCCO_COORDINATES,
                CCCO_CRACK_ATTR,
                CCCO_APPLIED_FORCES,
                CCCO_STRESS,
                CCCO_STRAIN,
                CCCO_REACTIONS,
                CCCO_INTERFACE_STRESS,
                CCCO_INTERFACE_REL_DISP,
                CCCO_INTERFACE_PLAST_DISP,
                CCCO_SPRING_FORCE,
                CCCO_SPRING_DISP,
                CCCO_RESIDUALS,
                CCCO_COMPACT_REACTIONS,
                CCCO_COMPACT_RESIDUALS,
                CCCO_COMPACT_APPLIED_FORCES,
                /// <summary>
                /// Setting 101 here makes CCCO_ITERATION_NUMBER 102 and CCCO_GLOBAL_ERRORS 103,
                /// because each following member adds one.
                /// </summary>
                CCCO_STEP_NUMBER = 101,
                CCCO_ITERATION_NUMBER,
                CCCO_GLOBAL_ERRORS
            }

            /// <summary>
            /// Reads the monitor fields and then calls Add, so reading a monitor record also
            /// changes DataCenter.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                ch_misto = new TXYPt(0,0,0);
                ch_misto.Read(ar);
                ch_location = (TUmisteniMonitoru)ar.ReadInt32();
                ch_zad_velicina = ar.ReadLongString();
                ch_zad_polozka = ar.ReadLongString();
                ch_vys_velicina = ar.ReadLongString();
                ch_vys_polozka = ar.ReadLongString();
                // Only records with Version 1 or higher store the unit string. Version 0 records
                // get an empty string instead of null.
                if (Version > 0)
                {
                    ch_jednotka = ar.ReadLongString();
                }
                else
                {
                    ch_jednotka = "";
                }

                vys_location = (CCCoLocationType)ar.ReadInt32();
                vys_identification = (CCCoIdentification)ar.ReadInt32();
                vys_index = ar.ReadInt32();
                vys_misto = new TXYPt(0,0,0);
                vys_misto.Read(ar);
                vys_um1 = ar.ReadInt32();
                vys_um2 = ar.ReadInt32();
                vys_um3 = ar.ReadInt32();
                vys_hodnoty = new TFineObjectStream();
                vys_hodnoty.Read(ar, true);

                // Name and coefficient are stored only from Version 2 on.
                if (Version > 1)
                {
                    ch_nazev = ar.ReadLongString();
                    ch_koeficient = ar.ReadDouble();
                }
                else
                {
                    // Older records get a name built from two strings read above. "Displacements"
                    // and "Component 1" give "Displacements Component 1", and the coefficient
                    // defaults to 1.
                    ch_nazev = ch_zad_velicina + " " + ch_zad_polozka;
                    ch_koeficient = 1;
                }

                // The return value of Add is ignored, so Read reports true even when Add returns
                // false.
                Add();

                return true;
            }

            /// <summary>
            /// The comparison is exact and case-sensitive. Any other text, null included, falls
            /// back to Displacement, the same result as the first branch.
            /// </summary>
            private OutputDataType GetOutputDataType()
            {
                if (ch_zad_velicina == "Displacements")
                {
                    return OutputDataType.Displacement;
                }
                else if (ch_zad_velicina == "External_Forces")
                {
                    return OutputDataType.ExternalForce;
                }
                else if (ch_zad_velicina == "Reactions")
                {
                    return OutputDataType.Reaction;
                }

                return OutputDataType.Displacement;
            }

            /// <summary>
            /// Sets at most one of the three component flags from the stored item text. The
            /// assignment expression yields true, so a match returns true and no match returns
            /// false with nothing set.
            /// </summary>
            private bool SetComponent(AmMonitor monitor)
            {
                if (ch_zad_polozka == "Component 1")
                {
                    return monitor.Component1 = true;
                }
                else if (ch_zad_polozka == "Component 2")
                {
                    return monitor.Component2 = true;
                }
                else if (ch_zad_polozka == "Component 3")
                {
                    return monitor.Component3 = true;
                }

                return false;
            }

            /// <summary>
            /// Finds the first existing point with exactly equal X and Y and attaches the monitor
            /// to it. Otherwise it creates one at (X, Y, 0), attaches the monitor and adds the
            /// point to DataCenter. Because the equality is exact, 1.0 and 1.0000001 count as
            /// different points and a new point is created.
            /// </summary>
            private GmPoint GetPoint(AmMonitor monitor)
            {
                foreach(var dataGmPoint in DataCenter.Instance.GmPoints)
                {
                    // Z is not compared, so matching uses only the 2D coordinates of the stored
                    // location.
                    if(dataGmPoint.X == ch_misto.X
                        && dataGmPoint.Y == ch_misto.Y)
                    {
                        dataGmPoint.AddMonitor(monitor, true, null);
                        return dataGmPoint;
                    }
                }

                var gmPoint = new GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(ch_misto.X, ch_misto.Y, 0), null);
                gmPoint.AddMonitor(monitor, true, null);
                DataCenter.Instance.GmPoints.Add(gmPoint, true, null);

                return gmPoint;
            }
            /// <summary>
            /// Builds the monitor, adds it to DataCenter and then links it with a point in both
            /// directions: the point gets the monitor in GetPoint, and the monitor gets the point
            /// as its geometry subject.
            /// </summary>
            public bool Add()
            {
                AmMonitor amMonitor = new AmMonitor(MonitorSubject.GmPoint, null);
                amMonitor.Name = ch_nazev;
                amMonitor.OutputDataType = GetOutputDataType();
                // The nearest-element mode is fixed here for every imported monitor and is not
                // read from the record.
                amMonitor.NearestElement = NearestElement.ContainingElementCrossing;
                SetComponent(amMonitor);
                // The monitor is added before its point is looked up or created, so it is already
                // in DataCenter when the point is linked.
                DataCenter.Instance.AmMonitors.Add(amMonitor, true, null);

                var gmPoint = GetPoint(amMonitor);
                if (gmPoint == null)
                {
                    return false;
                }

                // This second half of the link is made after GetPoint has attached the monitor to
                // the point.
                amMonitor.AddGeometrySubject(gmPoint, true, null);

                return true;
            }
        }
        /// <summary>
        /// Adds one more version number on top of TAT_TV_Base, and the input-section nodes below
        /// derive from it.
        /// </summary>
        private class TAT_TV_VstupyBase : TAT_TV_Base
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        /// <summary>
        /// The chain shows the layout depth. After the TFineObject part, this node reads the
        /// TAT_TV_Base version and flag, the TAT_TV_VstupyBase version and then its own version:
        /// three uints and one bool in all.
        /// </summary>
        private class TAT_TV_ObecnaData : TAT_TV_VstupyBase
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        /// <summary>
        /// Input section node. It holds twelve object streams that are always present and three
        /// more read only from Version 1 on.
        /// </summary>
        private class TAT_TV_Vstupy : TAT_TV_Base
        {
            public uint Version;

            private TFineObjectStream FObecnaData;

            private TFineObjectStream FMaterialy;

            private TFineObjectStream FStycniky;

            private TFineObjectStream FLinie;

            private TFineObjectStream FMakroprvky;

            private TFineObjectStream FRozpVyztuze;

            private TFineObjectStream FOtvory;

            private TFineObjectStream FPrutVyztuze;

            private TFineObjectStream FZatStavy;

            private TFineObjectStream FVypKroky;

            private TFineObjectStream FMonitory;

            private TFineObjectStream FParametryVypoctu;

            private TFineObjectStream FRezy;

            private TFineObjectStream FMNQ;

            private TFineObjectStream FOsaRovnovahy;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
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
                // Version 0 records end after the twelfth stream, and the last three fields stay
                // null.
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
        /// <summary>
        /// This class and the similar ones below add only their own version number, so each of
        /// their records is the TAT_TV_VstupyBase layout plus one more uint.
        /// </summary>
        private class TAT_TV_Materialy : TAT_TV_VstupyBase
        {
            public uint Version;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        private class TAT_TV_Stycniky : TAT_TV_VstupyBase
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        private class TAT_TV_Linie : TAT_TV_VstupyBase
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        private class TAT_TV_Makroprvky : TAT_TV_VstupyBase
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        private class TAT_TV_RozpVyztuze : TAT_TV_VstupyBase
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        private class TAT_TV_Otvory : TAT_TV_VstupyBase
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        private class TAT_TV_PrutVyztuze : TAT_TV_VstupyBase
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        private class TAT_TV_ZatStavy : TAT_TV_VstupyBase
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        private class TAT_TV_VypKroky : TAT_TV_VstupyBase
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        private class TAT_TV_Monitory : TAT_TV_VstupyBase
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        private class TAT_TV_ParametryVypoctu : TAT_TV_VstupyBase
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        private class TAT_TV_Rezy : TAT_TV_VstupyBase
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        private class TAT_TV_MNQ : TAT_TV_VstupyBase
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        private class TAT_TV_OsaRovnovahy : TAT_TV_VstupyBase
        {
            public uint Version;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();

                return true;
            }
        }
        private partial class TAT_TV_Vystupy : TAT_TV_Base
        {
            /// <summary>
            /// Hides TAT_TV_Base.Version like the other subclasses, so this node keeps its own
            /// version apart from the base one.
            /// </summary>
            public uint Version;

            /// <summary>
            /// Object streams for monitor and MNQ results, held as TFineObjectStream fields.
            /// </summary>
            private TFineObjectStream FVyslMonitoryPoIteraci;

            private TFineObjectStream FVyslMonitoryPoKroku;

            private TFineObjectStream FVyslMNQUzly;

            private TFineObjectStream FVyslMNQUzlyPrvku;
        }
    }
}
