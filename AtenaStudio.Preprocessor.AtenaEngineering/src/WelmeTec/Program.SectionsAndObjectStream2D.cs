/*
 * Reads part of a 2D model from a binary stream: output settings, sections with their elements,
 * MNQ section results, two list types, and TFineObjectStream, which reads a type name and then
 * builds and reads the matching object. Every Read pulls its fields in a fixed order from the
 * shared FineBinaryReader. Derived types call base.Read first, so the base data always comes
 * before the derived fields. Version words read along the way decide which optional blocks follow.
 * TFineObjectStream is the hub: several readers here create nested instances of it, and it creates
 * them in turn. Some material types are registered through AddMaterial right after they are read.
 */
using System;
using Com.CreaTec.GeometryLibrary;
using Ionic.Zlib;
using System.Dynamic;
using AtenaStudio.Common.Model;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data;

namespace WelmeTec
{
    internal partial class Program
    {
        private partial class TAT_TV_Vystupy : TAT_TV_Base
        {
            /// <summary>
            /// Reads the base part, then its own version, then the nested streams. Each nested
            /// stream reads a type name and then its object, so the streams must be read in this
            /// order to stay aligned with the file.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                // Each field gets a fresh stream object, so each nested read fills its own holder.
                FVyslMonitoryPoIteraci = new TFineObjectStream();
                FVyslMonitoryPoIteraci.Read(ar);
                FVyslMonitoryPoKroku = new TFineObjectStream();
                FVyslMonitoryPoKroku.Read(ar);
                // Version 0 data ends after the two monitor streams. From version 1 on, two more
                // streams follow. For older data these two fields are left unset.
                if (Version > 0)
                {
                    FVyslMNQUzly = new TFineObjectStream();
                    FVyslMNQUzly.Read(ar);
                    FVyslMNQUzlyPrvku = new TFineObjectStream();
                    FVyslMNQUzlyPrvku.Read(ar);
                }

                return true;
            }
        }
        

        // in default, read, do nothing
        private class TAT_TV_VyslMonitoryPoIteraci : TAT_TV_Base
        {
            public uint Version;

            /// <summary>
            /// Layout is the base part followed by one version word. Nothing after these belongs to
            /// this object.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                return true;
            }
        }

        // in default, read, do nothing
        private class TAT_TV_VyslMonitoryPoKroku : TAT_TV_Base
        {
            public uint Version;

            public override bool Read(FineBinaryReader ar)
            {
                // Same layout as the per-iteration variant above: the base part, then a version
                // word.
                base.Read(ar);
                Version = ar.ReadUInt32();
                return true;
            }
        }

        // in default, read, do nothing
        private class TAT_TV_VyslMNQ : TAT_TV_Base
        {
            public uint Version;

            private bool UzlyPrvku;

            public override bool Read(FineBinaryReader ar)
            {
                // Layout is the base part, a version word, then one boolean flag.
                base.Read(ar);
                Version = ar.ReadUInt32();
                UzlyPrvku = ar.ReadBoolean();
                return true;
            }
        }

        // in default, read, do nothing
        private class TATRezBase : TATBase2D
        {
            /// <summary>
            /// Filled right after the 2D base part. Derived classes read their own version words
            /// later, after this whole base record.
            /// </summary>
            public uint Version;

            private bool Active;

            /// <summary>
            /// Sized exactly by the count stored in the stream, so a count of zero gives an empty
            /// array.
            /// </summary>
            private TSegment[] Useky;

            /// <summary>
            /// Field order is the 2D base data, version, active flag, segment count, then that many
            /// segments, each of which reads itself.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                Active = ar.ReadBoolean();
                // A negative count makes the array allocation throw, so the read does not return.
                int mUsekyCount = ar.ReadInt32();
                Useky = new TSegment[mUsekyCount];
                for (int i = 0; i < mUsekyCount; i++)
                {
                    Useky[i] = new TSegment();
                    Useky[i].Read(ar);
                }

                return true;
            }
        }

        /// <summary>
        /// One section element: two endpoints and an int index, read in that fixed order.
        /// </summary>
        private class TPrvekRezu
        {
            private TXYPt Bod1;

            private TXYPt Bod2;

            private int PrvekMakra;

            public bool Read(FineBinaryReader ar)
            {
                // Each point is created at the origin and then filled by its own Read, which
                // consumes its coordinates from the stream.
                Bod1 = new TXYPt(0.0, 0.0, 0.0);
                Bod1.Read(ar);
                Bod2 = new TXYPt(0.0, 0.0, 0.0);
                Bod2.Read(ar);
                PrvekMakra = ar.ReadInt32();
                return true;
            }
        }

        /// <summary>
        /// Adds its own element list after the common section data read by TATRezBase.
        /// </summary>
        private class TATRez : TATRezBase
        {
            /// <summary>
            /// This field hides the Version in TATRezBase. base.Read fills the base field and this
            /// Read fills this one, so the stream holds two separate version words.
            /// </summary>
            public uint Version;

            private TPrvekRezu[] Prvky;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                int num = ar.ReadInt32();
                // The second int is read and discarded. It must still be consumed so that the
                // element records that follow start at the right position.
                ar.ReadInt32();
                Prvky = new TPrvekRezu[num];
                for (int i = 0; i < num; i++)
                {
                    Prvky[i] = new TPrvekRezu();
                    Prvky[i].Read(ar);
                }

                return true;
            }
        }

        /// <summary>
        /// Where a section meets reinforcement: one point plus group and element indices.
        /// </summary>
        private class TPrvekRezuVyztuzi
        {
            private TXYPt Bod;

            private int Group;

            private int Prvek;

            public bool Read(FineBinaryReader ar)
            {
                Bod = new TXYPt(0.0, 0.0, 0.0);
                Bod.Read(ar);
                Group = ar.ReadInt32();
                Prvek = ar.ReadInt32();
                return true;
            }
        }

        /// <summary>
        /// Geometry of one MNQ section. Its layout depends on the format number passed in by
        /// TATMNQ, not on a version stored with each section.
        /// </summary>
        private class TATMNQRez
        {
            private TXYPt A;

            private TXYPt B;

            private TXYPt S;

            private bool LimA;

            private bool LimB;

            private TPrvekRezu[] Prvky;

            private TPrvekRezuVyztuzi[] PrvkyVyztuzi;

            private int PrvekMakroS;

            public bool Read(FineBinaryReader ar, int Verze)
            {
                A = new TXYPt(0.0, 0.0, 0.0);
                A.Read(ar);
                B = new TXYPt(0.0, 0.0, 0.0);
                B.Read(ar);
                S = new TXYPt(0.0, 0.0, 0.0);
                S.Read(ar);
                // Two flags follow the three points. Then comes the element list in the same
                // count-plus-skipped-int form used by TATRez.
                LimA = ar.ReadBoolean();
                LimB = ar.ReadBoolean();
                int num = ar.ReadInt32();
                ar.ReadInt32();
                Prvky = new TPrvekRezu[num];
                for (int i = 0; i < num; i++)
                {
                    Prvky[i] = new TPrvekRezu();
                    Prvky[i].Read(ar);
                }

                // Reinforcement elements exist only from format 1. At format 0 this array stays
                // null.
                if (Verze > 0)
                {
                    num = ar.ReadInt32();
                    ar.ReadInt32();
                    PrvkyVyztuzi = new TPrvekRezuVyztuzi[num];
                    for (int j = 0; j < num; j++)
                    {
                        PrvkyVyztuzi[j] = new TPrvekRezuVyztuzi();
                        PrvkyVyztuzi[j].Read(ar);
                    }
                }

                // Example: with Verze 1 the reinforcement list is read but no macro index, so
                // PrvekMakroS becomes -1. With Verze 2 and above the index comes from the stream.
                if (Verze > 1)
                {
                    PrvekMakroS = ar.ReadInt32();
                }
                else
                {
                    PrvekMakroS = -1;
                }

                return true;
            }
        }

        /// <summary>
        /// One MNQ result point: three doubles read in the order Mz, Nx, Qy.
        /// </summary>
        private class TATMNQVysledek
        {
            private double Mz;

            private double Nx;

            private double Qy;

            public bool Read(FineBinaryReader ar)
            {
                Mz = ar.ReadDouble();
                Nx = ar.ReadDouble();
                Qy = ar.ReadDouble();
                return true;
            }
        }

        /// <summary>
        /// Extremes of one MNQ section. The three minima come first in the stream and the three
        /// maxima after them, each group in the order Mz, Nx, Qy.
        /// </summary>
        private class TATMNQExtrem
        {
            private double MinMz;

            private double MinNx;

            private double MinQy;

            private double MaxMz;

            private double MaxNx;

            private double MaxQy;

            public bool Read(FineBinaryReader ar)
            {
                MinMz = ar.ReadDouble();
                MinNx = ar.ReadDouble();
                MinQy = ar.ReadDouble();
                MaxMz = ar.ReadDouble();
                MaxNx = ar.ReadDouble();
                MaxQy = ar.ReadDouble();
                return true;
            }
        }

        /// <summary>
        /// Built on the common section data. It adds a division value and the sections, and from
        /// version 1 it adds per-section extremes and results for each of the two placements.
        /// </summary>
        private class TATMNQ : TATRezBase
        {
            /// <summary>
            /// Stored in the stream as an int. With the default numbering, 0 is mnqtv_Vsechny and 1
            /// is mnqtv_Vybrane.
            /// </summary>
            private enum TATMNQTypVyberu
            {
                mnqtv_Vsechny,
                mnqtv_Vybrane
            }

            /// <summary>
            /// Its member count sets the first dimension of FMax and FVysledky. Its member order
            /// puts mumUzly in slot 0 and mumUzlyPrvku in slot 1.
            /// </summary>
            private enum TATMNQUmisteni
            {
                mumUzly,
                mumUzlyPrvku
            }

            public uint Version;

            private double Deleni;

            private TATMNQRez[] Rezy;

            /// <summary>
            /// Indexed as [placement][section]. An entry stays null when its section stored no
            /// results.
            /// </summary>
            private TATMNQExtrem[][] FMax;

            /// <summary>
            /// Indexed as [placement][section][point]. The innermost length is the point count read
            /// for that section.
            /// </summary>
            private TATMNQVysledek[][][] FVysledky;

            private TATMNQTypVyberu FMakroTypVyberu;

            /// <summary>
            /// Read only for Version 3 and above. For older data it stays null, and so does
            /// FVyztuze.
            /// </summary>
            private TFineObjectStream FMakroprvky;

            private TATMNQTypVyberu FVyztuzTypVyberu;

            private TFineObjectStream FVyztuze;

            /// <summary>
            /// Reads the base section data first, then this class's own version, the division value
            /// and the sections. Which later blocks follow depends on Version.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                Deleni = ar.ReadDouble();
                // This int is the format number passed to every TATMNQRez.Read, independent of
                // Version. The int after it is skipped to keep the stream aligned.
                int verze = ar.ReadInt32();
                ar.ReadInt32();
                int num = ar.ReadInt32();
                Rezy = new TATMNQRez[num];
                for (int i = 0; i < num; i++)
                {
                    Rezy[i] = new TATMNQRez();
                    Rezy[i].Read(ar, verze);
                }

                // Result blocks exist from Version 1. Each block holds a section count, then per
                // section a point count. When that count is positive, one extremum record follows,
                // then that many result records.
                if (Version > 0)
                {
                    // Another int that is consumed without being stored, before the first result
                    // block.
                    ar.ReadInt32();
                    // TATMNQUmisteni has two members, so length is 2 and both outer arrays get two
                    // slots.
                    int length = Enum.GetNames(typeof(TATMNQUmisteni)).Length;
                    FMax = new TATMNQExtrem[length][];
                    FVysledky = new TATMNQVysledek[length][][];
                    num = ar.ReadInt32();
                    // When the count is zero or negative, the inner arrays stay null and the loop
                    // below does not run.
                    if (num > 0)
                    {
                        FMax[0] = new TATMNQExtrem[num];
                        FVysledky[0] = new TATMNQVysledek[num][];
                    }

                    for (int j = 0; j < num; j++)
                    {
                        int num2 = ar.ReadInt32();
                        // A section with zero points has no extremum record in the stream, so its
                        // FMax and FVysledky entries stay null. Example: point counts 3 then 0
                        // read one extremum and three results for the first section and nothing
                        // more for the second.
                        if (num2 > 0)
                        {
                            FMax[0][j] = new TATMNQExtrem();
                            FMax[0][j].Read(ar);
                            FVysledky[0][j] = new TATMNQVysledek[num2];
                            for (int k = 0; k < num2; k++)
                            {
                                FVysledky[0][j][k] = new TATMNQVysledek();
                                FVysledky[0][j][k].Read(ar);
                            }
                        }
                    }

                    // Second block with the same layout, filled into slot 1 for mumUzlyPrvku.
                    num = ar.ReadInt32();
                    if (num > 0)
                    {
                        FMax[1] = new TATMNQExtrem[num];
                        FVysledky[1] = new TATMNQVysledek[num][];
                    }

                    for (int l = 0; l < num; l++)
                    {
                        int num3 = ar.ReadInt32();
                        if (num3 > 0)
                        {
                            FMax[1][l] = new TATMNQExtrem();
                            FMax[1][l].Read(ar);
                            FVysledky[1][l] = new TATMNQVysledek[num3];
                            for (int m = 0; m < num3; m++)
                            {
                                FVysledky[1][l][m] = new TATMNQVysledek();
                                FVysledky[1][l][m].Read(ar);
                            }
                        }
                    }
                }

                // Example: Version 2 data ends here. Both selection modes default to all items,
                // and the two selection streams stay null.
                if (Version < 3)
                {
                    FMakroTypVyberu = TATMNQTypVyberu.mnqtv_Vsechny;
                    FVyztuzTypVyberu = TATMNQTypVyberu.mnqtv_Vsechny;
                    return true;
                }

                // From Version 3 on, each selection mode is an int cast directly to the enum,
                // followed by a nested stream for the selected items.
                FMakroTypVyberu = (TATMNQTypVyberu)ar.ReadInt32();
                FMakroprvky = new TFineObjectStream();
                FMakroprvky.Read(ar);
                FVyztuzTypVyberu = (TATMNQTypVyberu)ar.ReadInt32();
                FVyztuze = new TFineObjectStream();
                FVyztuze.Read(ar);
                return true;
            }
        }

        // in default, read, do nothing
        private class TLongintList : TCustomDataVector
        {
            public uint Version;

            /// <summary>
            /// Whatever TCustomDataVector.Read consumes comes first. This class adds only a
            /// trailing version word.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                return true;
            }
        }

        // in default, read, do nothing
        private class TDoubleList : TCustomDataVector
        {
            public uint Version;

            /// <summary>
            /// Same layout as TLongintList: the base vector data, then one version word.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                return true;
            }
        }

        /// <summary>
        /// Holds one named object. Read picks the field that matches the type name in the stream
        /// and fills only that field. Add later forwards to the object that Name still points to.
        /// </summary>
        private class TFineObjectStream
        {
            /// <summary>
            /// Set by every Read, even when the name is not recognised. Add compares against it, so
            /// it always reflects the most recent Read.
            /// </summary>
            protected string Name;

            /// <summary>
            /// Every object field stays null unless a Read matched its type name. Reading again
            /// into the same instance replaces only the field that matched that time.
            /// </summary>
            public TATData ATData;

            public TPDCollection PDCollection;

            public TLongintList LongintList;

            public TDoubleList DoubleList;

            public TXYPtList XYPtList;

            public TATStycnik ATStycnik;

            private TATVazbaLinie ATVazbaLinie;

            private TATPruzinaStycniku ATPruzinaStycniku;

            private TATPruzinaLinie ATPruzinaLinie;

            private TATLinie ATLinie;

            private TATRozptylenaVyztuz ATRozptylenaVyztuz;

            public TATMakroprvek ATMakroprvek;

            private TATOtvor ATOtvor;

            public TATSegmentPrutoveVyztuze ATSegmentPrutoveVyztuze;

            public TATPrutovaVyztuz ATPrutovaVyztuz;

            private TSegmentList SegmentList;

            private TATTrhlina ATTrhlina;

            private TATMaterialSBETA2D ATMaterialSBETA;

            private TATMaterialElast2D ATMaterialElast;

            private TATMaterial3DNonLinCementitious2D ATMaterial3DNonLinCementitious;

            private TATMaterial3DNonLinCementitious2User2D ATMaterial3DNonLinCementitious2User;

            private TATMaterialMicroplane42D ATMaterialMicroplane4;

            private TATMaterial3DBiLinearSteelVonMises2D ATMaterial3DBiLinearSteelVonMises;

            private TATMaterialInterface2D ATMaterialInterface;

            private TATMaterialReinforcement2D ATMaterialReinforcement;

            private TATMaterialCyclingReinf2D ATMaterialCyclingReinf;

            private TATMaterialSmearedReinf2D ATMaterialSmearedReinf;

            private TATMaterialSpring2D ATMaterialSpring;

            private TATMaterialReinforcementBond2D ATMaterialReinforcementBond;

            private TATMaterial3DDruckerPragerPlasticity2D ATMaterial3DDruckerPragerPlasticity;

            private TATMaterialWithRandomFields2D ATMaterialWithRandomFields;

            private TArcLengthLocationItem ArcLengthLocationItem;

            private TATParametryVypoctu ATParametryVypoctu;

            public TATStycnikPodpora ATStycnikPodpora;

            public TATStycnikPokles ATStycnikPokles;

            public TATLiniePodpora ATLiniePodpora;

            public TATLiniePokles ATLiniePokles;

            public TATStycnikSila ATStycnikSila;

            public TATLinieSila ATLinieSila;

            private TATMakroprvekTeplota ATMakroprvekTeplota;

            private TATVyztuzTeplota ATVyztuzTeplota;

            private TATMakroprvekSmrsteni ATMakroprvekSmrsteni;

            private TATVyztuzPredpeti ATVyztuzPredpeti;

            private TATZatStav ATZatStav;

            private TATPolozkaSkalar ATPolozkaSkalar;

            private TATVelicinaSkalar ATVelicinaSkalar;

            private TATVelicinaVektorTenzor ATVelicinaVektorTenzor;

            private TATTextVystupItem ATTextVystupItem;

            private TATTextVystupList ATTextVystupList;

            private TVyslTrhlinaList VyslTrhlinaList;

            private TAT_TV_VyslMNQKrok AT_TV_VyslMNQKrok;

            public TATVypKrok ATVypKrok;

            private TATMonitor2D ATMonitor;

            private TAT_TV_ObecnaData AT_TV_ObecnaData;

            private TAT_TV_Vstupy AT_TV_Vstupy;

            private TAT_TV_Materialy AT_TV_Materialy;

            private TAT_TV_Stycniky AT_TV_Stycniky;

            private TAT_TV_Linie AT_TV_Linie;

            private TAT_TV_Makroprvky AT_TV_Makroprvky;

            private TAT_TV_RozpVyztuze AT_TV_RozpVyztuze;

            private TAT_TV_Otvory AT_TV_Otvory;

            public TAT_TV_PrutVyztuze AT_TV_PrutVyztuze;

            private TAT_TV_ZatStavy AT_TV_ZatStavy;

            private TAT_TV_VypKroky AT_TV_VypKroky;

            private TAT_TV_Monitory AT_TV_Monitory;

            private TAT_TV_ParametryVypoctu AT_TV_ParametryVypoctu;

            private TAT_TV_Rezy AT_TV_Rezy;

            private TAT_TV_MNQ AT_TV_MNQ;

            private TAT_TV_OsaRovnovahy AT_TV_OsaRovnovahy;

            private TAT_TV_Vystupy AT_TV_Vystupy;

            private TAT_TV_VyslMonitoryPoIteraci AT_TV_VyslMonitoryPoIteraci;

            private TAT_TV_VyslMonitoryPoKroku AT_TV_VyslMonitoryPoKroku;

            private TAT_TV_VyslMNQ AT_TV_VyslMNQ;

            private TATRez ATRez;

            private TATMNQ ATMNQ;

            /// <summary>
            /// Forwards a load case id to whichever support, settlement or force object the last
            /// Read created, chosen by the stored Name. Call it only after a Read whose name
            /// matched one of these six types. Otherwise the field is null, or the name is not
            /// listed, and false is returned.
            /// </summary>
            public bool Add(int LoadCaseId)
            {
                // Because Name follows the latest Read, an instance that read TATStycnikPodpora
                // and then TATLinieSila forwards to the TATLinieSila object.
                if (Name == "TATStycnikPodpora")
                {
                    return ATStycnikPodpora.Add(LoadCaseId);
                }

                if (Name == "TATStycnikPokles")
                {
                    return ATStycnikPokles.Add(LoadCaseId);
                }

                if (Name == "TATLiniePodpora")
                {
                    return ATLiniePodpora.Add(LoadCaseId);
                }

                if (Name == "TATLiniePokles")
                {
                    return ATLiniePokles.Add(LoadCaseId);
                }

                if (Name == "TATStycnikSila")
                {
                    return ATStycnikSila.Add(LoadCaseId);
                }

                if (Name == "TATLinieSila")
                {
                    return ATLinieSila.Add(LoadCaseId);
                }

                // Also reached after a NIL name and after any other type that Read handles.
                return false;
            }

            /// <summary>
            /// Reads a type name, then the object of that type, and returns that object's own Read
            /// result. The active flag is passed on only to TATStycnik and TATLinie.
            /// </summary>
            public bool Read(FineBinaryReader ar, bool active = true)
            {
                // The name is the only thing this method reads itself. Everything after it is
                // consumed by the chosen object.
                Name = ar.ReadLongString();
                // Streams may name this list type "TExtendedList". It is renamed to "TDoubleList"
                // before dispatch, so it is read by the TDoubleList branch below.
                if (Name == "TExtendedList")
                {
                    Name = "TDoubleList";
                }

                // Names are compared exactly, case included, and the first matching branch
                // returns.
                if (Name == "TATData")
                {
                    ATData = new TATData();
                    return ATData.Read(ar);
                }

                if (Name == "TPDCollection")
                {
                    PDCollection = new TPDCollection();
                    return PDCollection.Read(ar);
                }

                if (Name == "TLongintList")
                {
                    LongintList = new TLongintList();
                    return LongintList.Read(ar);
                }

                if (Name == "TDoubleList")
                {
                    DoubleList = new TDoubleList();
                    return DoubleList.Read(ar);
                }

                if (Name == "TXYPtList")
                {
                    XYPtList = new TXYPtList();
                    return XYPtList.Read(ar);
                }

                if (Name == "TATStycnik")
                {
                    ATStycnik = new TATStycnik();
                    return ATStycnik.Read(ar, active);
                }

                if (Name == "TATLinie")
                {
                    ATLinie = new TATLinie();
                    return ATLinie.Read(ar, active);
                }

                if (Name == "TATVazbaLinie")
                {
                    ATVazbaLinie = new TATVazbaLinie();
                    return ATVazbaLinie.Read(ar);
                }

                if (Name == "TATPruzinaStycniku")
                {
                    ATPruzinaStycniku = new TATPruzinaStycniku();
                    return ATPruzinaStycniku.Read(ar);
                }

                if (Name == "TATPruzinaLinie")
                {
                    ATPruzinaLinie = new TATPruzinaLinie();
                    return ATPruzinaLinie.Read(ar);
                }

                if (Name == "TATRozptylenaVyztuz")
                {
                    ATRozptylenaVyztuz = new TATRozptylenaVyztuz();
                    return ATRozptylenaVyztuz.Read(ar);
                }

                if (Name == "TATMakroprvek")
                {
                    ATMakroprvek = new TATMakroprvek();
                    return ATMakroprvek.Read(ar);
                }

                if (Name == "TATOtvor")
                {
                    ATOtvor = new TATOtvor();
                    return ATOtvor.Read(ar);
                }

                if (Name == "TATSegmentPrutoveVyztuze")
                {
                    ATSegmentPrutoveVyztuze = new TATSegmentPrutoveVyztuze();
                    return ATSegmentPrutoveVyztuze.Read(ar);
                }

                if (Name == "TATPrutovaVyztuz")
                {
                    ATPrutovaVyztuz = new TATPrutovaVyztuz();
                    return ATPrutovaVyztuz.Read(ar);
                }

                if (Name == "TSegmentList")
                {
                    SegmentList = new TSegmentList();
                    return SegmentList.Read(ar);
                }

                if (Name == "TATTrhlina")
                {
                    ATTrhlina = new TATTrhlina();
                    return ATTrhlina.Read(ar);
                }

                // Several material types are registered under a label after reading. AddMaterial
                // runs even when Read returned false, and the method returns the Read result, not
                // the registration.
                if (Name == "TATMaterialElast")
                {
                    ATMaterialElast = new TATMaterialElast2D();
                    var x = ATMaterialElast.Read(ar);
                    ATMaterialElast.AddMaterial("Elastic");
                    return x;
                }

                if (Name == "TATMaterial3DNonLinCementitious")
                {
                    ATMaterial3DNonLinCementitious = new TATMaterial3DNonLinCementitious2D();
                    var x = ATMaterial3DNonLinCementitious.Read(ar);
                    // TATMaterial3DNonLinCementitious, its 2User variant and TATMaterialSBETA all
                    // register under this same label.
                    ATMaterial3DNonLinCementitious.AddMaterial("CC3DNonLinCementitious2");
                    return x;
                }

                if (Name == "TATMaterial3DNonLinCementitious2User")
                {
                    ATMaterial3DNonLinCementitious2User = new TATMaterial3DNonLinCementitious2User2D();
                    var x = ATMaterial3DNonLinCementitious2User.Read(ar);
                    ATMaterial3DNonLinCementitious2User.AddMaterial("CC3DNonLinCementitious2");
                    return x;
                }

                if (Name == "TATMaterialSBETA")
                {
                    ATMaterialSBETA = new TATMaterialSBETA2D();
                    var x = ATMaterialSBETA.Read(ar);
                    ATMaterialSBETA.AddMaterial("CC3DNonLinCementitious2");
                    return x;
                }

                // Read but not registered. The same holds for Spring, ReinforcementBond,
                // DruckerPragerPlasticity and WithRandomFields below.
                if (Name == "TATMaterialMicroplane4")
                {
                    ATMaterialMicroplane4 = new TATMaterialMicroplane42D();
                    return ATMaterialMicroplane4.Read(ar);
                }

                if (Name == "TATMaterial3DBiLinearSteelVonMises")
                {
                    ATMaterial3DBiLinearSteelVonMises = new TATMaterial3DBiLinearSteelVonMises2D();
                    var x = ATMaterial3DBiLinearSteelVonMises.Read(ar);
                    ATMaterial3DBiLinearSteelVonMises.AddMaterial("CC3DBiLinearSteelVonMises");
                    return x;
                }

                if (Name == "TATMaterialInterface")
                {
                    ATMaterialInterface = new TATMaterialInterface2D();
                    var x = ATMaterialInterface.Read(ar);
                    ATMaterialInterface.AddMaterial("Interface");
                    return x;
                }

                if (Name == "TATMaterialReinforcement")
                {
                    ATMaterialReinforcement = new TATMaterialReinforcement2D();
                    var x = ATMaterialReinforcement.Read(ar);
                    // TATMaterialReinforcement, TATMaterialCyclingReinf and
                    // TATMaterialSmearedReinf share this label.
                    ATMaterialReinforcement.AddMaterial("CCReinforcement");
                    return x;
                }

                if (Name == "TATMaterialCyclingReinf")
                {
                    ATMaterialCyclingReinf = new TATMaterialCyclingReinf2D();
                    var x = ATMaterialCyclingReinf.Read(ar);
                    ATMaterialCyclingReinf.AddMaterial("CCReinforcement");
                    return x;
                }

                if (Name == "TATMaterialSmearedReinf")
                {
                    ATMaterialSmearedReinf = new TATMaterialSmearedReinf2D();
                    var x = ATMaterialSmearedReinf.Read(ar);
                    ATMaterialSmearedReinf.AddMaterial("CCReinforcement");
                    return x;
                }

                if (Name == "TATMaterialSpring")
                {
                    ATMaterialSpring = new TATMaterialSpring2D();
                    return ATMaterialSpring.Read(ar);
                }

                if (Name == "TATMaterialReinforcementBond")
                {
                    ATMaterialReinforcementBond = new TATMaterialReinforcementBond2D();
                    return ATMaterialReinforcementBond.Read(ar);
                }

                if (Name == "TATMaterial3DDruckerPragerPlasticity")
                {
                    ATMaterial3DDruckerPragerPlasticity = new TATMaterial3DDruckerPragerPlasticity2D();
                    return ATMaterial3DDruckerPragerPlasticity.Read(ar);
                }

                if (Name == "TATMaterialWithRandomFields")
                {
                    ATMaterialWithRandomFields = new TATMaterialWithRandomFields2D();
                    return ATMaterialWithRandomFields.Read(ar);
                }

                if (Name == "TArcLengthLocationItem")
                {
                    ArcLengthLocationItem = new TArcLengthLocationItem();
                    return ArcLengthLocationItem.Read(ar);
                }

                if (Name == "TATParametryVypoctu")
                {
                    ATParametryVypoctu = new TATParametryVypoctu();
                    var x = ATParametryVypoctu.Read(ar);
                    // The parameters are passed on through Add after reading, whatever Read
                    // returned. The Read result is still what the method returns.
                    ATParametryVypoctu.Add();
                    return x;
                }

                // These six support, settlement and force branches fill the fields that Add
                // forwards to. Add succeeds only after one of them was read here.
                if (Name == "TATStycnikPodpora")
                {
                    ATStycnikPodpora = new TATStycnikPodpora();
                    return ATStycnikPodpora.Read(ar);
                }

                if (Name == "TATStycnikPokles")
                {
                    ATStycnikPokles = new TATStycnikPokles();
                    return ATStycnikPokles.Read(ar);
                }

                if (Name == "TATLiniePodpora")
                {
                    ATLiniePodpora = new TATLiniePodpora();
                    return ATLiniePodpora.Read(ar);
                }

                if (Name == "TATLiniePokles")
                {
                    ATLiniePokles = new TATLiniePokles();
                    return ATLiniePokles.Read(ar);
                }

                if (Name == "TATStycnikSila")
                {
                    ATStycnikSila = new TATStycnikSila();
                    return ATStycnikSila.Read(ar);
                }

                if (Name == "TATLinieSila")
                {
                    ATLinieSila = new TATLinieSila();
                    return ATLinieSila.Read(ar);
                }

                if (Name == "TATMakroprvekTeplota")
                {
                    ATMakroprvekTeplota = new TATMakroprvekTeplota();
                    return ATMakroprvekTeplota.Read(ar);
                }

                if (Name == "TATVyztuzTeplota")
                {
                    ATVyztuzTeplota = new TATVyztuzTeplota();
                    return ATVyztuzTeplota.Read(ar);
                }

                if (Name == "TATMakroprvekSmrsteni")
                {
                    ATMakroprvekSmrsteni = new TATMakroprvekSmrsteni();
                    return ATMakroprvekSmrsteni.Read(ar);
                }

                if (Name == "TATVyztuzPredpeti")
                {
                    ATVyztuzPredpeti = new TATVyztuzPredpeti();
                    return ATVyztuzPredpeti.Read(ar);
                }

                if (Name == "TATZatStav")
                {
                    ATZatStav = new TATZatStav();
                    return ATZatStav.Read(ar);
                }

                if (Name == "TATPolozkaSkalar")
                {
                    ATPolozkaSkalar = new TATPolozkaSkalar();
                    return ATPolozkaSkalar.Read(ar);
                }

                if (Name == "TATVelicinaSkalar")
                {
                    ATVelicinaSkalar = new TATVelicinaSkalar();
                    return ATVelicinaSkalar.Read(ar);
                }

                if (Name == "TATVelicinaVektorTenzor")
                {
                    ATVelicinaVektorTenzor = new TATVelicinaVektorTenzor();
                    return ATVelicinaVektorTenzor.Read(ar);
                }

                if (Name == "TATTextVystupItem")
                {
                    ATTextVystupItem = new TATTextVystupItem();
                    return ATTextVystupItem.Read(ar);
                }

                if (Name == "TATTextVystupList")
                {
                    ATTextVystupList = new TATTextVystupList();
                    return ATTextVystupList.Read(ar);
                }

                if (Name == "TVyslTrhlinaList")
                {
                    VyslTrhlinaList = new TVyslTrhlinaList();
                    return VyslTrhlinaList.Read(ar);
                }

                if (Name == "TAT_TV_VyslMNQKrok")
                {
                    AT_TV_VyslMNQKrok = new TAT_TV_VyslMNQKrok();
                    return AT_TV_VyslMNQKrok.Read(ar);
                }

                if (Name == "TATVypKrok")
                {
                    ATVypKrok = new TATVypKrok();
                    return ATVypKrok.Read(ar);
                }

                // The stream name TATMonitor maps to the 2D monitor type.
                if (Name == "TATMonitor")
                {
                    ATMonitor = new TATMonitor2D();
                    return ATMonitor.Read(ar);
                }

                if (Name == "TAT_TV_ObecnaData")
                {
                    AT_TV_ObecnaData = new TAT_TV_ObecnaData();
                    return AT_TV_ObecnaData.Read(ar);
                }

                if (Name == "TAT_TV_Vstupy")
                {
                    AT_TV_Vstupy = new TAT_TV_Vstupy();
                    return AT_TV_Vstupy.Read(ar);
                }

                if (Name == "TAT_TV_Materialy")
                {
                    AT_TV_Materialy = new TAT_TV_Materialy();
                    return AT_TV_Materialy.Read(ar);
                }

                if (Name == "TAT_TV_Stycniky")
                {
                    AT_TV_Stycniky = new TAT_TV_Stycniky();
                    return AT_TV_Stycniky.Read(ar);
                }

                if (Name == "TAT_TV_Linie")
                {
                    AT_TV_Linie = new TAT_TV_Linie();
                    return AT_TV_Linie.Read(ar);
                }

                if (Name == "TAT_TV_Makroprvky")
                {
                    AT_TV_Makroprvky = new TAT_TV_Makroprvky();
                    return AT_TV_Makroprvky.Read(ar);
                }

                if (Name == "TAT_TV_RozpVyztuze")
                {
                    AT_TV_RozpVyztuze = new TAT_TV_RozpVyztuze();
                    return AT_TV_RozpVyztuze.Read(ar);
                }

                if (Name == "TAT_TV_Otvory")
                {
                    AT_TV_Otvory = new TAT_TV_Otvory();
                    return AT_TV_Otvory.Read(ar);
                }

                if (Name == "TAT_TV_PrutVyztuze")
                {
                    AT_TV_PrutVyztuze = new TAT_TV_PrutVyztuze();
                    return AT_TV_PrutVyztuze.Read(ar);
                }

                if (Name == "TAT_TV_ZatStavy")
                {
                    AT_TV_ZatStavy = new TAT_TV_ZatStavy();
                    return AT_TV_ZatStavy.Read(ar);
                }

                if (Name == "TAT_TV_VypKroky")
                {
                    AT_TV_VypKroky = new TAT_TV_VypKroky();
                    return AT_TV_VypKroky.Read(ar);
                }

                if (Name == "TAT_TV_Monitory")
                {
                    AT_TV_Monitory = new TAT_TV_Monitory();
                    return AT_TV_Monitory.Read(ar);
                }

                if (Name == "TAT_TV_ParametryVypoctu")
                {
                    AT_TV_ParametryVypoctu = new TAT_TV_ParametryVypoctu();
                    return AT_TV_ParametryVypoctu.Read(ar);
                }

                if (Name == "TAT_TV_Rezy")
                {
                    AT_TV_Rezy = new TAT_TV_Rezy();
                    return AT_TV_Rezy.Read(ar);
                }

                if (Name == "TAT_TV_MNQ")
                {
                    AT_TV_MNQ = new TAT_TV_MNQ();
                    return AT_TV_MNQ.Read(ar);
                }

                if (Name == "TAT_TV_OsaRovnovahy")
                {
                    AT_TV_OsaRovnovahy = new TAT_TV_OsaRovnovahy();
                    return AT_TV_OsaRovnovahy.Read(ar);
                }

                // TAT_TV_Vystupy.Read creates and reads nested TFineObjectStream instances, so
                // reading it calls back into this method.
                if (Name == "TAT_TV_Vystupy")
                {
                    AT_TV_Vystupy = new TAT_TV_Vystupy();
                    return AT_TV_Vystupy.Read(ar);
                }

                if (Name == "TAT_TV_VyslMonitoryPoIteraci")
                {
                    AT_TV_VyslMonitoryPoIteraci = new TAT_TV_VyslMonitoryPoIteraci();
                    return AT_TV_VyslMonitoryPoIteraci.Read(ar);
                }

                if (Name == "TAT_TV_VyslMonitoryPoKroku")
                {
                    AT_TV_VyslMonitoryPoKroku = new TAT_TV_VyslMonitoryPoKroku();
                    return AT_TV_VyslMonitoryPoKroku.Read(ar);
                }

                if (Name == "TAT_TV_VyslMNQ")
                {
                    AT_TV_VyslMNQ = new TAT_TV_VyslMNQ();
                    return AT_TV_VyslMNQ.Read(ar);
                }

                if (Name == "TATRez")
                {
                    ATRez = new TATRez();
                    return ATRez.Read(ar);
                }

                if (Name == "TATMNQ")
                {
                    // From Version 3 on, TATMNQ reads nested TFineObjectStream instances too, so
                    // this also recurses.
                    ATMNQ = new TATMNQ();
                    return ATMNQ.Read(ar);
                }

                // NIL marks an empty slot. Nothing follows the name in the stream, and no object
                // field is set.
                if (Name == "NIL")
                {
                    return true;
                }

                // An unknown name returns false after consuming only the name. The object's bytes
                // stay unread, so the reader is not at the start of the next record.
                return false;
            }
        }
    }
}
