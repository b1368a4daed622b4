/*
 * Turns imported 2D load records into analytic-model conditions. Each nested class first lets its
 * base class read its part of the record from a FineBinaryReader, then reads its own fields in a
 * fixed order that must match the stream. The classes with an Add method then build an
 * AmDisplacement, AmConstraint or AmLoadForce, bind it to the load case with the given Id, attach
 * a point (matched by ImportedId) or a curve (matched by Id prvek + 1), and register it. Read must
 * run before Add, since Add works only from the fields Read filled. TATZatStav maps its stored
 * code to the model's load type and category.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Comparers.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Comparers.GeometricModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Managers;
using AtenaStudio.Preprocessor.Data.Settings;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.DataExchange;
using AtenaStudio.Preprocessor.DataExchange.ImportDataDialogs;
using AtenaStudio.Preprocessor.DataExchange.ImportDataDialogs.Option;
using AtenaStudio.Preprocessor.Environment;
using AtenaStudio.Preprocessor.Mathematics;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.SupportManagers;
using GeometryLibrary;
using GeometryLibrary.Analytical;
using GeometryLibrary.Geometrical;
using GeometryLibrary.Geometrical.Cutting;
using GeometryLibrary.Geometrical.Point;
using GeometryLibrary.Geometrical.Point.Base;
using GeometryLibrary.Geometrical.Point.Numeric;
using Ice.Zlib;
using System;
using System.Linq;
using System.Windows;

namespace WelmeTec
{
    internal partial class Program
    {

        private partial class TATStycnikPokles : TATStycnikPodpora
        {
            /// <summary>
            /// Builds a point displacement condition for the given load case from the settlement
            /// vector and the X/Y support types, and returns true once it is registered.
            /// </summary>
            public override bool Add(int LoadCaseId)
            {
                var m_nf = new AmDisplacement(ConditionSubject.csPoint);

                // Last picks the final match if several load cases share the Id; if none matches,
                // Last throws InvalidOperationException instead of returning.
                AmLoadCase _mLoadCase = DataCenter.Instance.AmLoadCases.Where(p => p.Id == LoadCaseId).Last();

                ((AmCondition)m_nf).SetLoadCase(_mLoadCase, false, true);

                // A component is prescribed only when its support type is tpPevne, but both
                // displacement values are copied anyway, so an inactive component still carries
                // its imported number.
                m_nf.ActivateDisplacementX = ch_podepreni_X == TTypPodepreni.tpPevne;
                m_nf.DisplacementX = ch_pokles.X;
                m_nf.ActivateDisplacementY = ch_podepreni_Y == TTypPodepreni.tpPevne;
                m_nf.DisplacementY = ch_pokles.Y;

                // Points are matched on ImportedId equal to prvek, while lines are matched on Id
                // equal to prvek + 1: for prvek 4 this picks the point imported as 4, but the
                // curve with Id 5.
                GmPoint ploc_m1 = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == prvek).Last();

                ((AmObject)m_nf).Name = "Point " + ploc_m1.Id.ToString() + " Displacement LC" + LoadCaseId.ToString();
                if ((((AmObject)m_nf).Name) == null)
                {
                    return false;
                }

                if (ploc_m1 != null)
                {
                    ((AmCondition)m_nf).AddGeometrySubject(ploc_m1);
                }

                // The condition goes into the global AmConditions list first; the load case then
                // removes it and adds it again. Every Add in this file ends with these same three
                // calls in this order.
                DataCenter.Instance.AmConditions.Add(m_nf);
                _mLoadCase.RemoveCondition(m_nf);
                _mLoadCase.AddCondition(m_nf);

                return true;
            }
        }

        /// <summary>
        /// Line support record: reads the support settings of one line and turns them into an edge
        /// constraint in a load case.
        /// </summary>
        private class TATLiniePodpora : TATZatizeni
        {
            /// <summary>
            /// Version number of this record's own block, read right after the base record.
            /// </summary>
            public UInt32 Version;
            /// <summary>
            /// Index of the target line as stored; Add looks up the curve whose Id is this value
            /// plus one. It is protected so the derived line-settlement class can use it.
            /// </summary>
            protected int prvek;
            protected TTypPodepreni ch_podepreni_X;
            protected TTypPodepreni ch_podepreni_Y;

            enum TSmerPodporyLinie { splGlobalni, splGlobalniNatoceny, splLokalni, splLokalniNatoceny, splRuzne };

            private TSmerPodporyLinie ch_smer;
            private TXYPt ch_natoceni;

            /// <summary>
            /// Reads, after the base record, the version, the line index, the X and Y support
            /// types, the direction code and the rotation point, in that order. The integer codes
            /// are cast to the enums without any range check.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                prvek = ar.ReadInt32();
                ch_podepreni_X = (TTypPodepreni)ar.ReadInt32();
                ch_podepreni_Y = (TTypPodepreni)ar.ReadInt32();
                ch_smer = (TSmerPodporyLinie)ar.ReadInt32();

                ch_natoceni = new TXYPt();
                ch_natoceni.Read(ar);

                return true;
            }

            /// <summary>
            /// Virtual so the line-settlement subclass can replace it with a displacement
            /// condition.
            /// </summary>
            public virtual bool Add(int LoadCaseId)
            {
                const ConditionSubject _subject = ConditionSubject.csEdge;
                AmLoadCase _mLoadCase = DataCenter.Instance.AmLoadCases.Where(p => p.Id == LoadCaseId).Last();

                var m_nf = new AmConstraint(_subject);
                ((AmCondition)m_nf).SetLoadCase(_mLoadCase, false, true);

                // Each direction is fixed only when its support type is tpPevne; any other type
                // leaves that constraint off.
                m_nf.ActivateConstraintX = ch_podepreni_X == TTypPodepreni.tpPevne;
                m_nf.ActivateConstraintY = ch_podepreni_Y == TTypPodepreni.tpPevne;

                // With no curve of Id prvek + 1 the method returns false before anything is
                // registered; the new constraint object is then simply dropped.
                if (DataCenter.Instance.GmCurves.Where(p => p.Id == prvek + 1).Count() == 0)
                {
                    return false;
                }
                var aLin_m1 = DataCenter.Instance.GmCurves.Where(p => p.Id == prvek + 1).Last();

                ((AmObject)m_nf).Name = "Line " + aLin_m1.Id.ToString() + " Support LC" + LoadCaseId.ToString();
                if ((((AmObject)m_nf).Name) == null)
                {
                    return false;
                }

                if (aLin_m1 != null)
                {
                    ((AmCondition)m_nf).AddGeometrySubject(aLin_m1);
                }

                DataCenter.Instance.AmConditions.Add(m_nf);
                _mLoadCase.RemoveCondition(m_nf);
                _mLoadCase.AddCondition(m_nf);

                return true;
            }
        }

        /// <summary>
        /// Line settlement: a line support record followed by its own version and the prescribed
        /// displacement, which Add sets on the curve as a node settlement does on its point.
        /// </summary>
        private class TATLiniePokles : TATLiniePodpora
        {
            /// <summary>
            /// This field hides the base class's Version: base.Read stores the support block's
            /// version there, and this class's Read stores the second version number here.
            /// </summary>
            public UInt32 Version;
            private TXYPt ch_pokles;

            /// <summary>
            /// The settlement vector follows the complete line-support data, so base.Read has to
            /// run first to leave the reader at the right position.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                ch_pokles = new TXYPt();
                ch_pokles.Read(ar);

                return true;
            }

            /// <summary>
            /// Replaces the base Add completely. It checks for the curve before creating anything,
            /// so a missing line returns false with nothing added to any list.
            /// </summary>
            public override bool Add(int LoadCaseId)
            {
                if (DataCenter.Instance.GmCurves.Where(p => p.Id == prvek + 1).Count() == 0)
                {
                    return false;
                }
                var aLin_m1 = DataCenter.Instance.GmCurves.Where(p => p.Id == prvek + 1).Last();
                AmLoadCase _mLoadCase = DataCenter.Instance.AmLoadCases.Where(p => p.Id == LoadCaseId).Last();

                // The base class builds an AmConstraint; here an AmDisplacement on the edge is
                // built instead, with the same name pattern apart from the word Displacement.
                var m_nf = new AmDisplacement(ConditionSubject.csEdge);
                ((AmCondition)m_nf).SetLoadCase(_mLoadCase, false, true);

                // As for a node, a component is prescribed only when its support is tpPevne.
                m_nf.ActivateDisplacementX = ch_podepreni_X == TTypPodepreni.tpPevne;
                m_nf.DisplacementX = ch_pokles.X;
                m_nf.ActivateDisplacementY = ch_podepreni_Y == TTypPodepreni.tpPevne;
                m_nf.DisplacementY = ch_pokles.Y;

                ((AmObject)m_nf).Name = "Line " + aLin_m1.Id.ToString() + " Displacement LC" + LoadCaseId.ToString();
                ((AmCondition)m_nf).AddGeometrySubject(aLin_m1);

                DataCenter.Instance.AmConditions.Add(m_nf);
                _mLoadCase.RemoveCondition(m_nf);
                _mLoadCase.AddCondition(m_nf);

                return true;
            }
        }

        /// <summary>
        /// Point force record: a magnitude and a direction code that Add turns into a force on one
        /// component at the imported point.
        /// </summary>
        private class TATStycnikSila : TATZatizeni
        {
            public UInt32 Version;
            private int prvek;
            private double ch_velikost;
            /// <summary>
            /// Direction code from 0 to 7. Add uses it only to decide whether the X or the Y
            /// component is active.
            /// </summary>
            private int ch_smer;
            private TXYPt ch_natoceni;

            /// <summary>
            /// Field order after the base record: version, point index, magnitude, direction code,
            /// then the rotation point.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                prvek = ar.ReadInt32();
                ch_velikost = ar.ReadDouble();
                ch_smer = ar.ReadInt32();

                ch_natoceni = new TXYPt();
                ch_natoceni.Read(ar);

                return true;
            }

            public virtual bool Add(int LoadCaseId)
            {
                const ConditionSubject _subject = ConditionSubject.csPoint;
                AmLoadCase _mLoadCase = DataCenter.Instance.AmLoadCases.Where(p => p.Id == LoadCaseId).Last();

                var m_nf = new AmLoadForce(_subject);
                ((AmCondition)m_nf).SetLoadCase(_mLoadCase, false, true);

                // Codes 0, 2 and 5 activate X, while codes 1, 3, 4, 6 and 7 activate Y. Both
                // ForceX and ForceY still receive the magnitude. For example, code 5 with
                // magnitude -10 gives an active ForceX of -10 and an inactive ForceY of -10. Other
                // codes leave both flags as constructed. The coordinate system is not set here.
                switch (ch_smer)
                {
                    case 0:
                        m_nf.ActivateForceX = true;
                        m_nf.ForceX = ch_velikost;
                        m_nf.ActivateForceY = false;
                        m_nf.ForceY = ch_velikost;
                        break;
                    case 1:
                        m_nf.ActivateForceX = false;
                        m_nf.ForceX = ch_velikost;
                        m_nf.ActivateForceY = true;
                        m_nf.ForceY = ch_velikost;
                        break;
                    case 2:
                        m_nf.ActivateForceX = true;
                        m_nf.ForceX = ch_velikost;
                        m_nf.ActivateForceY = false;
                        m_nf.ForceY = ch_velikost;
                        break;
                    case 3:
                        m_nf.ActivateForceX = false;
                        m_nf.ForceX = ch_velikost;
                        m_nf.ActivateForceY = true;
                        m_nf.ForceY = ch_velikost;
                        break;
                    case 4:
                        m_nf.ActivateForceX = false;
                        m_nf.ForceX = ch_velikost;
                        m_nf.ActivateForceY = true;
                        m_nf.ForceY = ch_velikost;
                        break;
                    case 5:
                        m_nf.ActivateForceX = true;
                        m_nf.ForceX = ch_velikost;
                        m_nf.ActivateForceY = false;
                        m_nf.ForceY = ch_velikost;
                        break;
                    case 6:
                        m_nf.ActivateForceX = false;
                        m_nf.ForceX = ch_velikost;
                        m_nf.ActivateForceY = true;
                        m_nf.ForceY = ch_velikost;
                        break;
                    case 7:
                        m_nf.ActivateForceX = false;
                        m_nf.ForceX = ch_velikost;
                        m_nf.ActivateForceY = true;
                        m_nf.ForceY = ch_velikost;
                        break;
                    default:
                        break;
                }

                // The point is matched on ImportedId, as for the node settlement.
                var ploc_m1 = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == prvek).Last();

                ((AmObject)m_nf).Name = "Point " + ploc_m1.Id.ToString() + " Force LC" + LoadCaseId.ToString();
                if ((((AmObject)m_nf).Name) == null)
                {
                    return false;
                }

                if (ploc_m1 != null)
                {
                    ((AmCondition)m_nf).AddGeometrySubject(ploc_m1);
                }

                DataCenter.Instance.AmConditions.Add(m_nf);
                _mLoadCase.RemoveCondition(m_nf);
                _mLoadCase.AddCondition(m_nf);

                return true;
            }
        }

        /// <summary>
        /// Line force record: a load kind, a direction code and two values, which Add turns into an
        /// edge force and, for a trapezoid over the whole line, a linear calculator between the
        /// curve's ends.
        /// </summary>
        private class TATLinieSila : TATZatizeni
        {
            public UInt32 Version;
            private int prvek;

            enum TTypZatLinie { tzlSpojiteNaCelou, tzlOsamelaSila, tzlLichobeznikNaCast, tzlLichobeznikNaCelou, tzlRuzne };

            private TTypZatLinie FTyp;
            private int ch_smer;
            /// <summary>
            /// ch_V1 is the value at the start of the line and ch_V2 at its end. Add uses ch_V2
            /// only for the tzlLichobeznikNaCelou kind.
            /// </summary>
            private double ch_V1;
            private double ch_V2;
            private double ch_A;
            private double ch_D;
            private TXYPt ch_natoceni;

            /// <summary>
            /// Field order after the base record: version, line index, load kind, direction code,
            /// V1, V2, A, D, then the rotation point.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                prvek = ar.ReadInt32();
                FTyp = (TTypZatLinie)ar.ReadInt32();
                ch_smer = ar.ReadInt32();
                ch_V1 = ar.ReadDouble();
                ch_V2 = ar.ReadDouble();
                ch_A = ar.ReadDouble();
                ch_D = ar.ReadDouble();

                ch_natoceni = new TXYPt();
                ch_natoceni.Read(ar);

                return true;
            }

            public virtual bool Add(int LoadCaseId)
            {
                ConditionSubject _subject = ConditionSubject.csEdge;
                AmLoadCase _mLoadCase = DataCenter.Instance.AmLoadCases.Where(p => p.Id == LoadCaseId).Last();

                var m_nf = new AmLoadForce(_subject);
                ((AmCondition)m_nf).SetLoadCase(_mLoadCase, false, true);

                // Set only for direction code 3; it later chooses csEdgeLocal over csSurfaceLocal
                // when the load is a trapezoid over the whole line.
                bool inv = false;
                // Codes 0 and 1 put V1 on local X or Y, and code 2 puts it on global X. Codes 3,
                // 4, 6 and 7 activate Y without choosing a coordinate system. Code 5 and any
                // unknown code set nothing here.
                switch (ch_smer)
                {
                    case 0:
                        m_nf.CoordinateSystem = BcCoordinateSystem.csLocal;
                        m_nf.ActivateForceX = true;
                        m_nf.ActivateForceY = false;
                        m_nf.ForceX = ch_V1;
                        break;
                    case 1:
                        m_nf.CoordinateSystem = BcCoordinateSystem.csLocal;
                        m_nf.ActivateForceX = false;
                        m_nf.ActivateForceY = true;
                        m_nf.ForceY = ch_V1;
                        break;
                    case 2:
                        m_nf.CoordinateSystem = BcCoordinateSystem.csGlobal;
                        m_nf.ActivateForceX = true;
                        m_nf.ActivateForceY = false;
                        m_nf.ForceX = ch_V1;
                        break;
                    case 3:
                        inv = true;
                        m_nf.ActivateForceX = false;
                        m_nf.ForceX = ch_V1;
                        m_nf.ActivateForceY = true;
                        m_nf.ForceY = ch_V1;
                        break;
                    case 4:
                        m_nf.ActivateForceX = false;
                        m_nf.ForceX = ch_V1;
                        m_nf.ActivateForceY = true;
                        m_nf.ForceY = ch_V1;
                        break;
                    case 6:
                        m_nf.ActivateForceX = false;
                        m_nf.ForceX = ch_V1;
                        m_nf.ActivateForceY = true;
                        m_nf.ForceY = ch_V1;
                        break;
                    case 7:
                        m_nf.ActivateForceX = false;
                        m_nf.ForceX = ch_V1;
                        m_nf.ActivateForceY = true;
                        m_nf.ForceY = ch_V1;
                        break;
                    default:
                        break;
                }

                // The force is already configured at this point, but a missing curve still returns
                // false without registering it.
                if (DataCenter.Instance.GmCurves.Where(p => p.Id == prvek + 1).Count() == 0)
                {
                    return false;
                }
                var aLin_m1 = DataCenter.Instance.GmCurves.Where(p => p.Id == prvek + 1).Last();

                ((AmObject)m_nf).Name = "Line " + aLin_m1.Id.ToString() + " Force LC" + LoadCaseId.ToString();
                if ((((AmObject)m_nf).Name) == null)
                {
                    return false;
                }

                if (aLin_m1 != null)
                {
                    ((AmCondition)m_nf).AddGeometrySubject(aLin_m1);
                }

                // For a trapezoid over the whole line, this overrides the coordinate system chosen
                // in the switch and fills the calculator. Point A is the curve start and point B
                // the curve end, with Z fixed at 0 in 2D. For example, V1 = 2 and V2 = 6 give an
                // AYValue of 2 at the start and a BYValue of 6 at the end.
                if (FTyp == TTypZatLinie.tzlLichobeznikNaCelou)
                {
                    if (inv)
                    {
                        m_nf.CoordinateSystem = BcCoordinateSystem.csEdgeLocal;
                    }
                    else
                    {
                        m_nf.CoordinateSystem = BcCoordinateSystem.csSurfaceLocal;
                    }
                    m_nf.ActivateCalculator = true;
                    m_nf.AXPoint = aLin_m1.StartPoint.X;
                    m_nf.AYPoint = aLin_m1.StartPoint.Y;
                    m_nf.AZPoint = 0;
                    m_nf.BXPoint = aLin_m1.EndPoint.X;
                    m_nf.BYPoint = aLin_m1.EndPoint.Y;
                    m_nf.BZPoint = 0;
                    m_nf.AYValue = ch_V1;
                    m_nf.BYValue = ch_V2;
                }

                DataCenter.Instance.AmConditions.Add(m_nf);
                _mLoadCase.RemoveCondition(m_nf);
                _mLoadCase.AddCondition(m_nf);

                return true;
            }
        }

        /// <summary>
        /// Temperature record with a version-dependent layout; it has no Add, so only Read fills
        /// its fields.
        /// </summary>
        private class TATMakroprvekTeplota : TATZatizeni
        {
            public UInt32 Version;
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
                Version = ar.ReadUInt32();
                prvek = ar.ReadInt32();
                ch_deltaT = ar.ReadDouble();
                // Version 0 stores only the temperature difference, and the flag then defaults to
                // true. Version 1 adds the flag. Version 2 and above also add the type and the K,
                // KX and KY coefficients. Otherwise these default to tts_Konstantni, K = 1 and KX
                // = KY = 0.
                if (Version > 0)
                {
                    ch_navyztuze = ar.ReadBoolean();
                }
                else
                {
                    ch_navyztuze = true;
                }
                if (Version > 1)
                {
                    ch_typ = (TATTypTeplotaSmrsteni)ar.ReadInt32();
                    ch_K = ar.ReadDouble();
                    ch_KX = ar.ReadDouble();
                    ch_KY = ar.ReadDouble();
                }
                else
                {
                    ch_typ = TATTypTeplotaSmrsteni.tts_Konstantni;
                    ch_K = 1.0;
                    ch_KX = 0.0;
                    ch_KY = 0.0;
                }
                return true;
            }
        }

        /// <summary>
        /// Temperature record for a reinforcement element. Compared with the macroelement record,
        /// it has no flag.
        /// </summary>
        private class TATVyztuzTeplota : TATZatizeni
        {
            public UInt32 Version;

            private int prvek;
            private double ch_deltaT;
            private TATTypTeplotaSmrsteni ch_typ;
            private double ch_K;
            private double ch_KX;
            private double ch_KY;


            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                prvek = ar.ReadInt32();
                ch_deltaT = ar.ReadDouble();
                // Here the type and coefficient block already appears from version 1. A version 0
                // record gets the same defaults as above: tts_Konstantni with K = 1 and KX = KY =
                // 0.
                if (Version > 0)
                {
                    ch_typ = (TATTypTeplotaSmrsteni)ar.ReadInt32();
                    ch_K = ar.ReadDouble();
                    ch_KX = ar.ReadDouble();
                    ch_KY = ar.ReadDouble();
                }
                else
                {
                    ch_typ = TATTypTeplotaSmrsteni.tts_Konstantni;
                    ch_K = 1.0;
                    ch_KX = 0.0;
                    ch_KY = 0.0;
                }
                return true;
            }
        }

        /// <summary>
        /// Shrinkage record with a factor in place of a temperature difference, and the same
        /// version 1 rule for the coefficient block.
        /// </summary>
        private class TATMakroprvekSmrsteni : TATZatizeni
        {
            public UInt32 Version;

            private int prvek;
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
                if (Version > 0)
                {
                    ch_typ = (TATTypTeplotaSmrsteni)ar.ReadInt32();
                    ch_K = ar.ReadDouble();
                    ch_KX = ar.ReadDouble();
                    ch_KY = ar.ReadDouble();
                }
                else
                {
                    ch_typ = TATTypTeplotaSmrsteni.tts_Konstantni;
                    ch_K = 1.0;
                    ch_KX = 0.0;
                    ch_KY = 0.0;
                }
                return true;
            }
        }

        /// <summary>
        /// Prestress record: after the base data come only the version, the reinforcement index and
        /// the force, with no version branches.
        /// </summary>
        private class TATVyztuzPredpeti : TATZatizeni
        {
            public UInt32 Version;
            private int prvek;
            private double ch_sila;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                prvek = ar.ReadInt32();
                ch_sila = ar.ReadDouble();
                return true;
            }
        }

        private partial class TATZatStav : TATBase2D
        {
            /// <summary>
            /// Version of the load-case record.
            /// </summary>
            public UInt32 Version;
            /// <summary>
            /// Stored load-case code. Both GetLoadType and GetLoadCategory switch on it.
            /// </summary>
            private TKodZatStavu FKod;
            private TFineObjectStream zat_stycniku;
            private TFineObjectStream zat_linii;
            private TFineObjectStream zat_makroprvku;
            private TFineObjectStream zat_vyztuzi;

            /// <summary>
            /// Direction vector used for self-weight in this load case.
            /// </summary>
            private TXYPt zat_vlastnitiha_smer;
            private string ch_nazev;
            private double ch_koeficientzs;
            private double maxzat;
            private TATZatStav.TATZatStavKoefType ch_koeftype;
            private TFineObjectStream ch_koeffunction;

            /// <summary>
            /// Maps the stored code to the model's LoadType, one value per known code. Any other
            /// code gives ltUndef.
            /// </summary>
            private LoadType GetLoadType()
            {
                switch (FKod)
                {
                    case TKodZatStavu.kzsVlastniTiha:
                        return LoadType.ltDead;
                    case TKodZatStavu.kzsSilovy:
                        return LoadType.ltForce;
                    case TKodZatStavu.kzsPodpory:
                        return LoadType.ltSupport;
                    case TKodZatStavu.kzsPoklesy:
                        return LoadType.ltDisplacement;
                    case TKodZatStavu.kzsTeplotni:
                        return LoadType.ltEnvironmental;
                    case TKodZatStavu.kzsSmrsteni:
                        return LoadType.ltShrinkage;
                    case TKodZatStavu.kzsPredpinani:
                        return LoadType.ltInternal;
                    default:
                        return LoadType.ltUndef;
                }
            }

            /// <summary>
            /// Maps the stored code to a LoadCategory. Several codes share lctExceptional, and so
            /// does any unknown code, so the category alone cannot tell these codes apart;
            /// kzsSilovy maps to lctVertical.
            /// </summary>
            private LoadCategory GetLoadCategory()
            {
                switch (FKod)
                {
                    case TKodZatStavu.kzsVlastniTiha:
                        return LoadCategory.lctDead;
                    case TKodZatStavu.kzsSilovy:
                        return LoadCategory.lctVertical;
                    case TKodZatStavu.kzsPodpory:
                        return LoadCategory.lctExceptional;
                    case TKodZatStavu.kzsPoklesy:
                        return LoadCategory.lctExceptional;
                    case TKodZatStavu.kzsTeplotni:
                        return LoadCategory.lctEnvironmental;
                    case TKodZatStavu.kzsSmrsteni:
                        return LoadCategory.lctExceptional;
                    case TKodZatStavu.kzsPredpinani:
                        return LoadCategory.lctInternal;
                    default:
                        return LoadCategory.lctExceptional;
                }
            }
        }
    }
}
