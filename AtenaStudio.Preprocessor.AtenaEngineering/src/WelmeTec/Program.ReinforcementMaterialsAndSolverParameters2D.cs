/*
 * Reads versioned records for 2D materials and solver parameters from a binary stream, and turns
 * some of them into model data. Each Read calls its base Read first, reads a version number and
 * then its fields in a fixed order. Fields added in later versions are read only when the stored
 * version is high enough; otherwise they get fixed defaults and no bytes are consumed.
 * TATMaterialSmearedReinf2D.AddMaterial and TATParametryVypoctu.Add use the values that Read
 * filled in, so Read must come first. The parameter Add maps each stored enum to its model
 * counterpart and registers an AmParameters in DataCenter.
 */
using System;
using AtenaStudio.Preprocessor;
using AtenaStudio.PreprocessorModules.Common;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.Categories;
using AtenaStudio.Preprocessor.Data.CrossSections;
using AtenaStudio.Preprocessor.Data.LoadCurves;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Massive;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Macros;
using AtenaStudio.Preprocessor.Data.Macros.CommandPrototypes;
using AtenaStudio.Preprocessor.Data.Output;
using AtenaStudio.Preprocessor.Data.StructuralAnalysis;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.PreprocessorModules.PointArrays;
using CALMENO.GeometryLibrary.GA2DGeometry;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Interface.ViewWindows;
using System.ComponentModel;
using System.Data.SqlClient;
using ZLib;
using System.Windows.Forms;
using AtenaStudio.PreprocessorModules.PointArrays.Wizards;
using AtenaStudio.PreprocessorModules.PointArrays.Commands;

namespace WelmeTec
{
    partial class Program
    {

        #region TATMaterialSmearedReinf2D
        /// <summary>
        /// The version number controls how much is read. Versions 0 to 3 each lack some trailing
        /// fields, which then get the defaults shown in Read.
        /// </summary>
        private class TATMaterialSmearedReinf2D: TATMaterialFunction
        {
            private enum TReinfTyp
            {
               trLinear,
               trBiLinear,
               trMultilinear,
               trBilinearHardening
            };
            public uint Version;
            private double ch_E;
            private double ch_Ratio;
            private TXYPt ch_Direction;
            private TReinfTyp ch_reinftyp;
            private double ch_SigmaY;
            private double ch_Rho;
            private double ch_Alpha;
            private double ch_SigmaT, ch_EpsLim;
            private Boolean ch_ActiveInCompression;

            /// <summary>
            /// Creates a smeared-reinforcement material and passes on three of the read values,
            /// scaling two of them. For example, the default density 0.0785 becomes 0.0785 × 100000
            /// = 7850, and E = 200000 becomes 2e11. The material is flagged modified before it is
            /// handed to the base AddMaterial together with type.
            /// </summary>
            public void AddMaterial(String type)
            {
                Material m = CreateMaterial(MaterialType.SmearedReinforcement2d);

                SetValue(m, "Young's modulus", (Object)(ch_E * 1e6), true);
                SetValue(m, "Rho density", (Object)(ch_Rho * 100000.0), true);
                SetValue(m, "Thermal expansion", (Object)(ch_Alpha), true);
                m.IsModified = true;

                AddMaterial(type, m);
            }
            /// <summary>
            /// Read order after the base fields: version, E, ratio, direction point; then type and
            /// SigmaY if version &gt; 0; Rho and Alpha if &gt; 1; SigmaT and EpsLim if &gt; 2; and
            /// the compression flag if ≥ 4. For example, a version 2 record reads everything up to
            /// Alpha, then takes SigmaT 578, EpsLim 0.05 and ActiveInCompression true without
            /// reading more.
            /// </summary>
            public override Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_E = ar.ReadDouble();
                ch_Ratio = ar.ReadDouble();
                // The point is created with zeros and then filled in by its own Read from the
                // stream.
                ch_Direction = new TXYPt(0, 0, 0);
                ch_Direction.Read(ar);
                if (Version > 0)
                {
                    ch_reinftyp = (TReinfTyp)ar.ReadInt32();
                    ch_SigmaY = ar.ReadDouble();
                }
                else
                {
                    ch_reinftyp = TReinfTyp.trLinear;
                    ch_SigmaY = 550;
                }

                if (Version > 1)
                {
                    ch_Rho = ar.ReadDouble();
                    ch_Alpha = ar.ReadDouble();
                }
                else
                {
                    ch_Rho = 0.0785;
                    ch_Alpha = 1.2E-5;
                }
                if (Version > 2)
                {
                    ch_SigmaT = ar.ReadDouble();
                    ch_EpsLim = ar.ReadDouble();
                }
                else
                {
                    ch_SigmaT = 578;
                    ch_EpsLim = 0.05;
                }
                // Unlike the other checks, this one tests Version < 4, so the flag is read only
                // from version 4 on, and older records count as active in compression.
                if (Version < 4)
                {
                    ch_ActiveInCompression = true;
                }
                else
                {
                    ch_ActiveInCompression = ar.ReadBoolean();
                }
                return true;
            }
        }
        #endregion

        #region TATMaterialSpring2D

        private class TATMaterialSpring2D: TATMaterialFunction
        {
            private enum TSpringTyp
            {
                tsElastic, tsNonLinear
            }
            public uint Version;
            private double ch_K;
            private TSpringTyp ch_typ;
            /// <summary>
            /// Version 0 records hold only the stiffness value and are treated as elastic. From
            /// version 1 the spring type follows as an int32.
            /// </summary>
            public override Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_K = ar.ReadDouble();
                if (Version > 0)
                {
                    ch_typ = (TSpringTyp)ar.ReadInt32();
                }
                else
                {
                    ch_typ = TSpringTyp.tsElastic;
                }
                return true;
            }
        }
        #endregion

        #region TATMaterialReinforcementBond2D
        private class TATMaterialReinforcementBond2D : TATMaterialFunction
        {
            private enum TReinfBondGenerator
            {
                rbgBigaj, rbgCEBFIB, rbgUser
            }
            private enum TReinfBondTyp
            {
                rbtZebirkova, rbtHladkaStudena, rbtHladkaTepla
            }
            private enum TReinfBondZpevneni
            {
                rbzBezSevreni, rbzSevreny
            }
            private enum TKvalitaSoudrznosti
            {
                ksVyborna, ksDobra, ksSpatna, ksNone = -1
            }
            public uint Version;
            private TReinfBondGenerator ch_Generator;
            private TReinfBondTyp ch_Typ;
            private TReinfBondZpevneni ch_Zpevneni;
            private Double ch_Rcu;
            private Double ch_D;
            private TKvalitaSoudrznosti ch_Kvalita;

            /// <summary>
            /// The version &gt; 1 block is read before the version &gt; 0 block, so in a version 2
            /// or later record the three enum values come before Rcu, D and the quality value. A
            /// version 1 record has only the latter three, and its enums fall back to rbgUser,
            /// rbtZebirkova and rbzSevreny.
            /// </summary>
            public override Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);

                Version = ar.ReadUInt32();
                if (Version > 1)
                {
                    ch_Generator = (TReinfBondGenerator)ar.ReadInt32();
                    ch_Typ = (TReinfBondTyp)ar.ReadInt32();
                    ch_Zpevneni = (TReinfBondZpevneni)ar.ReadInt32();
                }
                else
                {
                    ch_Generator = TReinfBondGenerator.rbgUser;
                    ch_Typ = TReinfBondTyp.rbtZebirkova;
                    ch_Zpevneni = TReinfBondZpevneni.rbzSevreny;
                }
                if (Version > 0)
                {
                    ch_Rcu = ar.ReadDouble();
                    ch_D = ar.ReadDouble();
                    ch_Kvalita = (TKvalitaSoudrznosti)ar.ReadInt32();
                }
                else
                {
                    // A version 0 record carries none of these values. NaN and ksNone (-1) mark
                    // them as absent rather than zero.
                    ch_Rcu = Double.NaN;
                    ch_D = Double.NaN;
                    ch_Kvalita = TKvalitaSoudrznosti.ksNone;
                }
                return true;
            }
        }
        #endregion

        #region TATMaterial3DDruckerPragerPlasticity2D
        private class TATMaterial3DDruckerPragerPlasticity2D : TATMaterial2D
        {
            public uint Version;
            private double ch_E;
            private double ch_Mu;
            private double ch_AlphaDP;
            private double ch_K;
            private double ch_Wd;
            private double ch_Beta;
            private double ch_Rho;
            private double ch_Alpha;
            private bool ch_PlaneStrain;
            private double ch_Rt;
            private double ch_Rc;

            /// <summary>
            /// Eight doubles are always present. From version 1 a plane-strain flag follows (false
            /// for older records), and from version 2 Rt and Rc follow; older records get NaN for
            /// both.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_E = ar.ReadDouble();
                ch_Mu = ar.ReadDouble();
                ch_AlphaDP = ar.ReadDouble();
                ch_K = ar.ReadDouble();
                ch_Wd = ar.ReadDouble();
                ch_Beta = ar.ReadDouble();
                ch_Rho = ar.ReadDouble();
                ch_Alpha = ar.ReadDouble();
                if (Version > 0)
                {
                    ch_PlaneStrain = ar.ReadBoolean();
                }
                else
                {
                    ch_PlaneStrain = false;
                }
                if (Version > 1)
                {
                    ch_Rt = ar.ReadDouble();
                    ch_Rc = ar.ReadDouble();
                }
                else
                {
                    ch_Rt = Double.NaN;
                    ch_Rc = Double.NaN;
                }
                return true;
            }
        }
        #endregion

        #region TATMaterialWithRandomFields2D
        private class TATMaterialWithRandomFields2D : TATMaterial2D
        {
            public uint Version;
            private int ch_BaseMaterial;
            private String ch_FileName;
            /// <summary>
            /// After the version, the record holds the base material as an int32 and a file name as
            /// a long string.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_BaseMaterial = ar.ReadInt32();
                ch_FileName = ar.ReadLongString();
                return true;
            }
        }
        #endregion

        #region TArcLengthLocationItem

        private class TArcLengthLocationItem : TFineObject
        {
            public uint Version;
            private Int32 vy_stycnik;
            private TSmerLocation vy_smer;
            private double vy_koef;

            private enum TSmerLocation
            {
                slX, slY
            }

            /// <summary>
            /// The fields are read in order: version, node id as int32, direction as int32, then
            /// the coefficient as a double.
            /// </summary>
            public override Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                vy_stycnik = ar.ReadInt32();
                vy_smer = (TSmerLocation)ar.ReadInt32();
                vy_koef = ar.ReadDouble();
                return true;
            }
        }

        #endregion

        #region TATParametryVypoctu


        /// <summary>
        /// Holds one named set of solver settings. Read fills it from the stream, Add copies it
        /// into a new AmParameters, and the private Get methods translate the stored enums on the
        /// way.
        /// </summary>
        private class TATParametryVypoctu : TFineObject
        {
            private enum TATVypParType
            {
                vpt_Standard, vpt_NewtonRaphson, vpt_ArcLength, vpt_User
            };
            private enum TMetodaReseni
            {
                mrNewtonRaphson, mrArcLength
            };
            private enum TMethodArcLength
            {
                malCrisfield, malNormalUpdate, malConsistentlyLinearised, malExplicitOrthogonal
            };
            private enum TAdjMethodArcLength
            {
                amaConstant, amaConservativeHalf, amaConservativeQuarter, amaProgressive
            };
            private enum TLoadDisplMethod
            {
                ldmRatio, ldmScale, ldmBergan
            };
            private enum TStepLengthType
            {
                sltBasedOnFirst,
                sltBasedOnPrevious,
                sltBasedOnCurrent,
                sltSpecify
            };            
            /// <summary>
            /// The int32 cast in Read can produce a value outside the enum. Every Get method maps
            /// such a value to its first or safest choice; here, for example, a stored 7 gives
            /// NewtonRaphson.
            /// </summary>
            private SolutionMethod GetSolutionMethod()
            {
                switch (vy_metoda)
                {
                    case TMetodaReseni.mrNewtonRaphson: return SolutionMethod.NewtonRaphson;
                    case TMetodaReseni.mrArcLength: return SolutionMethod.ArcLength;
                    default: return SolutionMethod.NewtonRaphson;
                }
            }
            private ArcLengthType GetArcLengthType()
            {
                switch (vy_al_method)
                {
                    case TMethodArcLength.malCrisfield: return ArcLengthType.Crisfield;
                    case TMethodArcLength.malNormalUpdate: return ArcLengthType.NormalUpdate;
                    case TMethodArcLength.malConsistentlyLinearised: return ArcLengthType.ConsistentlyLinearised;
                    case TMethodArcLength.malExplicitOrthogonal: return ArcLengthType.ExplicitOrthogonal;
                    default: return ArcLengthType.Crisfield;
                }
            }
            private ArcLengthOptimization GetArcLengthOptimization()
            {
                switch (vy_al_adjmethod)
                {
                    case TAdjMethodArcLength.amaConstant: return ArcLengthOptimization.Constant;
                    case TAdjMethodArcLength.amaConservativeHalf: return ArcLengthOptimization.ConservativeHalf;
                    case TAdjMethodArcLength.amaConservativeQuarter: return ArcLengthOptimization.ConservativeQuarter;
                    case TAdjMethodArcLength.amaProgressive: return ArcLengthOptimization.Progressive;
                    default: return ArcLengthOptimization.Constant;
                }
            }
            private ArcLengthLoadingDisplacement GetArcLengthLoadingDisplacement()
            {
                switch (vy_al_loaddisplmethod)
                {
                    case TLoadDisplMethod.ldmRatio: return ArcLengthLoadingDisplacement.Ratio;
                    case TLoadDisplMethod.ldmScale: return ArcLengthLoadingDisplacement.Scale;
                    case TLoadDisplMethod.ldmBergan: return ArcLengthLoadingDisplacement.Bergan;
                    default: return ArcLengthLoadingDisplacement.Ratio;
                }
            }
            private ArcLengthBaseStepLength GetArcLengthBaseStepLength()
            {
                switch (vy_al_steplengthtype)
                {
                    case TStepLengthType.sltBasedOnFirst: return ArcLengthBaseStepLength.BasedOnFirst;
                    case TStepLengthType.sltBasedOnPrevious: return ArcLengthBaseStepLength.BasedOnPrevious;
                    case TStepLengthType.sltBasedOnCurrent: return ArcLengthBaseStepLength.BasedOnCurrent;
                    case TStepLengthType.sltSpecify: return ArcLengthBaseStepLength.Specify;
                    default: return ArcLengthBaseStepLength.BasedOnFirst;
                }
            }
            private enum TLocationType
            {
                altAll, altSelected
            };
            private enum TTypLineSearch
            {
                tlsWithIterations, tlsWithoutIterations
            };
            /// <summary>
            /// Maps the stored kind directly; out-of-range values fall back to WithIterations.
            /// </summary>
            private LineSearchIterationsUsage GetLineSearchIterationsUsage()
            {
                switch (vy_ls_typ)
                {
                    case TTypLineSearch.tlsWithIterations: return LineSearchIterationsUsage.WithIterations;
                    case TTypLineSearch.tlsWithoutIterations: return LineSearchIterationsUsage.WithoutIterations;
                    default: return LineSearchIterationsUsage.WithIterations;
                }
            }

            private enum TUpdateStiffness { usModified, usFull }
            private enum TTypeStiffness { tsElastic, tsPredictor }
            private UpdateStrategy GetUpdateStrategy()
            {
                switch (vy_us_update)
                {
                    case TUpdateStiffness.usModified: return UpdateStrategy.Modified;
                    case TUpdateStiffness.usFull: return UpdateStrategy.Full;
                    default: return UpdateStrategy.Modified;
                }
            }
            /// <summary>
            /// tsPredictor is mapped to PredictorType.Tangent, and anything else to Elastic.
            /// </summary>
            private PredictorType GetPredictorType()
            {
                switch (vy_us_type)
                {
                    case TTypeStiffness.tsElastic: return PredictorType.Elastic;
                    case TTypeStiffness.tsPredictor: return PredictorType.Tangent;
                    default: return PredictorType.Elastic;
                }
            }

            private enum TTypOptimalizace
            {
                toZadna, toSloan, toGibbsPoole
            }
            /// <summary>
            /// toZadna and any unknown value both give OptimizationAlgorithm.None.
            /// </summary>
            private OptimizationAlgorithm GetOptimizationAlgorithm()
            {
                switch (vy_typoptimalizace)
                {
                    case TTypOptimalizace.toGibbsPoole: return OptimizationAlgorithm.GibbsPoole;
                    case TTypOptimalizace.toSloan: return OptimizationAlgorithm.Sloan;
                    case TTypOptimalizace.toZadna: return OptimizationAlgorithm.None;
                    default: return OptimizationAlgorithm.None;
                }
            }

            public uint Version;
            private String ch_nazev;
            private TATVypParType vy_type;
            private TMetodaReseni vy_metoda;
            private TMethodArcLength vy_al_method;
            private TAdjMethodArcLength vy_al_adjmethod;
            private double vy_al_loaddisplratio;
            private TLoadDisplMethod vy_al_loaddisplmethod;
            private Int32 vy_al_refnumiter;
            private TStepLengthType vy_al_steplengthtype;
            private double vy_al_steplength;
            private TLocationType vy_al_locationtype;
            private TFineObjectStream vy_al_items;
            private Boolean vy_linesearch;
            private TTypLineSearch vy_ls_typ;
            private double vy_ls_energylimit;
            private Int32 vy_ls_iterlimit;
            private double vy_ls_etamin;
            private double vy_ls_etamax;

            private TUpdateStiffness vy_us_update;
            private TTypeStiffness vy_us_type;

            private TTypOptimalizace vy_typoptimalizace;
            private Int32 vy_iterlimit;
            private double vy_displacementerror;
            private double vy_residualerror;
            private double vy_absresidualerror;
            private double vy_energyerror;
            private double vy_ImmediateDisplacementErrorMultiple;
            private double vy_AfterStepDisplacementErrorMultiple;
            private double vy_ImmediateResidualErrorMultiple;
            private double vy_AfterStepResidualErrorMultiple;
            private double vy_ImmediateAbsResidualErrorMultiple;
            private double vy_AfterStepAbsResidualErrorMultiple;
            private double vy_ImmediateEnergyErrorMultiple;
            private double vy_AfterStepEnergyErrorMultiple;
            /// <summary>
            /// Most fields are read unconditionally, in declaration order. Only the calculation
            /// type (version &gt; 2) and the eight error multiples (version ≥ 4) depend on the
            /// version, while two branches rewrite values from older records after reading them.
            /// </summary>
            public override Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_nazev = ar.ReadLongString();
                // Records from version 2 or earlier have no calculation type and are treated as
                // vpt_User.
                if (Version > 2)
                {
                    vy_type = (TATVypParType)ar.ReadInt32();
                }
                else
                {
                    vy_type = TATVypParType.vpt_User;
                }
                vy_metoda = (TMetodaReseni)ar.ReadInt32();
                vy_al_method = (TMethodArcLength)ar.ReadInt32();
                vy_al_adjmethod = (TAdjMethodArcLength)ar.ReadInt32();
                vy_al_loaddisplratio = ar.ReadDouble();
                vy_al_loaddisplmethod = (TLoadDisplMethod)ar.ReadInt32();
                vy_al_refnumiter = ar.ReadInt32();
                vy_al_steplengthtype = (TStepLengthType)ar.ReadInt32();
                // In records before version 2, a stored value of 1 (sltBasedOnPrevious) becomes
                // sltSpecify (3). Any other value is kept as read.
                if (Version < 2 && vy_al_steplengthtype == TStepLengthType.sltBasedOnPrevious)
                {
                    vy_al_steplengthtype = TStepLengthType.sltSpecify;
                }
                vy_al_steplength = ar.ReadDouble();
                vy_al_locationtype = (TLocationType)ar.ReadInt32();
                // The location items are read as a nested object stream, placed between the
                // location type and the line-search flag.
                vy_al_items = new TFineObjectStream();
                vy_al_items.Read(ar, true);
                vy_linesearch = ar.ReadBoolean();
                vy_ls_typ = (TTypLineSearch)ar.ReadInt32();
                vy_ls_energylimit = ar.ReadDouble();
                vy_ls_iterlimit = ar.ReadInt32();
                vy_ls_etamin = ar.ReadDouble();
                vy_ls_etamax = ar.ReadDouble();
                vy_us_update = (TUpdateStiffness)ar.ReadInt32();
                // Read as a raw int so that version 0 records can be clamped before the cast. For
                // example, a stored 2 becomes 1, which is tsPredictor, keeping the result inside
                // the two-member enum.
                Int32 us_type = ar.ReadInt32();
                if ((Version < 1) && (us_type > 1))
                {
                    us_type = 1;
                }
                vy_us_type = (TTypeStiffness)us_type;
                vy_typoptimalizace = (TTypOptimalizace)ar.ReadInt32();
                vy_iterlimit = ar.ReadInt32();
                vy_displacementerror = ar.ReadDouble();
                vy_residualerror = ar.ReadDouble();
                vy_absresidualerror = ar.ReadDouble();
                vy_energyerror = ar.ReadDouble();
                // Records before version 4 hold no multiples. They get 10000 for the immediate and
                // 1000 for the after-step displacement and residual multiples, and 1000000 and
                // 10000 for energy.
                if (Version < 4)
                {
                    vy_ImmediateDisplacementErrorMultiple = 10000;
                    vy_AfterStepDisplacementErrorMultiple = 1000;
                    vy_ImmediateResidualErrorMultiple = 10000;
                    vy_AfterStepResidualErrorMultiple = 1000;
                    vy_ImmediateAbsResidualErrorMultiple = 10000;
                    vy_AfterStepAbsResidualErrorMultiple = 1000;
                    vy_ImmediateEnergyErrorMultiple = 1000000;
                    vy_AfterStepEnergyErrorMultiple = 10000;
                }
                else
                {
                    vy_ImmediateDisplacementErrorMultiple = ar.ReadDouble();
                    vy_AfterStepDisplacementErrorMultiple = ar.ReadDouble();
                    vy_ImmediateResidualErrorMultiple = ar.ReadDouble();
                    vy_AfterStepResidualErrorMultiple = ar.ReadDouble();
                    vy_ImmediateAbsResidualErrorMultiple = ar.ReadDouble();
                    vy_AfterStepAbsResidualErrorMultiple = ar.ReadDouble();
                    vy_ImmediateEnergyErrorMultiple = ar.ReadDouble();
                    vy_AfterStepEnergyErrorMultiple = ar.ReadDouble();
                }
                return true;
            }

            /// <summary>
            /// Requires Read to have run. The new item takes the stored name with AutomaticName
            /// off, the mapped enums, the iteration limit and the four main criteria. Criteria 1 to
            /// 4 stand for displacement, residual, absolute residual and energy, and the Iter and
            /// Step criteria use the same numbering.
            /// </summary>
            public Boolean Add()
            {
                AmParameters item = new AmParameters();

                item.Name = ch_nazev;
                item.AutomaticName = false;

                item.SolutionMethod = GetSolutionMethod();
                item.OptimizationAlgorithm = GetOptimizationAlgorithm();
                item.UpdateStrategy = GetUpdateStrategy();
                item.PredictorType = GetPredictorType();

                item.IterationLimit = vy_iterlimit;
                item.ConvergenceMainCriteria_1 = vy_displacementerror;
                item.ConvergenceMainCriteria_2 = vy_residualerror;
                item.ConvergenceMainCriteria_3 = vy_absresidualerror;
                item.ConvergenceMainCriteria_4 = vy_energyerror;

                item.UseLineSearch = vy_linesearch;
                item.LineSearchIteration = GetLineSearchIterationsUsage();
                item.UnbalancedEnergyLimit = vy_ls_energylimit;
                item.LineSearchIterationLimit = vy_ls_iterlimit;
                item.MinimumEta = vy_ls_etamin;
                item.MaximumEta = vy_ls_etamax;

                // Enables the custom break criteria that are filled from the immediate (Iter) and
                // after-step (Step) multiples, using the same numbering as the main criteria.
                item.UseCustomBreakCriteria = true;
                item.ConvergenceIterCriteria_1 = vy_ImmediateDisplacementErrorMultiple;
                item.ConvergenceStepCriteria_1 = vy_AfterStepDisplacementErrorMultiple;
                item.ConvergenceIterCriteria_2 = vy_ImmediateResidualErrorMultiple;
                item.ConvergenceStepCriteria_2 = vy_AfterStepResidualErrorMultiple;
                item.ConvergenceIterCriteria_3 = vy_ImmediateAbsResidualErrorMultiple;
                item.ConvergenceStepCriteria_3 = vy_AfterStepAbsResidualErrorMultiple;
                item.ConvergenceIterCriteria_4 = vy_ImmediateEnergyErrorMultiple;
                item.ConvergenceStepCriteria_4 = vy_AfterStepEnergyErrorMultiple;

                item.ArcLengthType = GetArcLengthType();
                item.ArcLengthOptimization = GetArcLengthOptimization();
                item.LoadDisplacementRatio = vy_al_loaddisplratio;
                item.LoadingDisplacement = GetArcLengthLoadingDisplacement();
                item.ReferenceNumberOfIterations = vy_al_refnumiter;
                item.BaseStepLength = GetArcLengthBaseStepLength();
                item.StepLength = vy_al_steplength;

                // Id is read only after the item has been added to the collection. The same value
                // then becomes ImportedId, and its text becomes the Description; for example, Id 4
                // gives ImportedId 4 and Description "4".
                DataCenter.Instance.AmParameters.Add(item);

                Int32 v = item.Id;
                item.ImportedId = v;
                item.Description = v.ToString();

                return true;
            }
        }

        #endregion
    }
}
