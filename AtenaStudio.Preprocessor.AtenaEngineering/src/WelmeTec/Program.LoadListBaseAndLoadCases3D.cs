/*
 * Reads load, load-case and solver-settings records from a FineBinaryReader and turns the solver
 * settings into application parameter objects. Each record type lets its base class read first and
 * then reads its own fields, so the order of reads in every Read must match the stream byte for
 * byte. Version numbers read along the way decide which later fields are present and which get
 * fixed defaults instead. TATCalculationParameter.Add then copies what Read stored into a new
 * AmParameters object, translating each stored enum through a switch, and registers it with
 * DataCenter.Instance. GetTreeItem and ToString build an inspection view from the same fields and
 * include the base class view when asked.
 */
using AtenaStudio.Common.Data.AttributeTreeItems;
using AtenaStudio.Common.Data.Storage.Parsers;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Attributes.UserItems;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.LibraryPart;
using AtenaStudio.Preprocessor.Data.Mesh;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Settings.UserSettings;
using AtenaStudio.Preprocessor.Transformations;
using CC.Math;
using System;
using System.Security;
using static AtenaStudio.Preprocessor.Settings.UserSettings.Steel.SteelCustomization;

namespace WelmeTec
{
    internal partial class Program
    {

        private partial class TA3Load : TBsObject, IBsFastObject
        {
            /// <summary>
            /// Each of the nine per-kind attribute holders is created when the object is, so none
            /// of these fields starts out null.
            /// </summary>
            private TA3LoadAttrSelfWeight A3LoadAttrSelfWeight = new TA3LoadAttrSelfWeight();
            private TA3LoadAttrForceJoint A3LoadAttrForceJoint = new TA3LoadAttrForceJoint();
            private TA3LoadAttrForceLine A3LoadAttrForceLine = new TA3LoadAttrForceLine();
            private TA3LoadAttrForceSurface A3LoadAttrForceSurface = new TA3LoadAttrForceSurface();
            private TA3LoadAttrSupport A3LoadAttrSupport = new TA3LoadAttrSupport();
            private TA3LoadAttrDeformation A3LoadAttrDeformation = new TA3LoadAttrDeformation();
            private TA3LoadAttrTemperature A3LoadAttrTemperature = new TA3LoadAttrTemperature();
            private TA3LoadAttrContraction A3LoadAttrContraction = new TA3LoadAttrContraction();
            private TA3LoadAttrPrestressing A3LoadAttrPrestressing = new TA3LoadAttrPrestressing();
        }

        /// <summary>
        /// Wraps the base fast-object list with two extra values that follow the base list data in
        /// the stream.
        /// </summary>
        private class TA3LoadObjectList : TBsFastObjectList
        {
            /// <summary>
            /// Read with ReadVLI right after the base list data; it is stored for the record and
            /// not used elsewhere in this class.
            /// </summary>
            protected uint LVersion;
            private int LRef;

            /// <summary>
            /// Passes the load case id to the base list and returns its result unchanged, so a
            /// rejected id gives false here too.
            /// </summary>
            public override bool Add(int LoadCaseId)
            {
                if (!base.Add(LoadCaseId))
                    return false;
                return true;
            }

            /// <summary>
            /// Only ar, DataKind, LoadDataKind and FCode reach the base read; the two trailing
            /// values are consumed afterwards, so the base must leave the reader exactly at their
            /// start.
            /// </summary>
            public bool Read(
              FineBinaryReader ar,
              TBsObject.TATDataAttrKind DataKind,
              bool ReferencesFrom = false,
              TBsObject.TATDataKind LoadDataKind = TBsObject.TATDataKind.dk_None,
              TATLoadCase.TATLoadCaseCode FCode = TATLoadCase.TATLoadCaseCode.lcc_None)
            {
                base.Read(ar, DataKind, false, LoadDataKind, FCode);
                this.LVersion = ar.ReadVLI();
                // LRef is a fixed four-byte integer, unlike the version before it, which is read
                // with ReadVLI.
                this.LRef = ar.ReadInt32();
                return true;
            }

            /// <summary>
            /// The header is the fixed text "TATBaseObjectList"; without advanced the node has no
            /// children at all.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem element = new TreeItem() { Header = "TATBaseObjectList" };

                if (advanced)
                    element.Items.Add(base.GetTreeItem(advanced));

                return element;
            }

            /// <summary>
            /// Appends this class's section after the base text; the Version printed is the one the
            /// base holds, not LVersion.
            /// </summary>
            public override string ToString()
            {
                string str = base.ToString();
                return str + "TBsFastObjectList :\nVersion = " + this.Version.ToString() + "\nCount = " + this.Count.ToString() + "\n";
            }
        }

        /// <summary>
        /// Common header for numbered records: reads the index, number, selection flag and an id
        /// whose width depends on the record version.
        /// </summary>
        public class TATBase : TBsObject
        {
            /// <summary>
            /// Record version read with ReadVLI; from 2 upward FCCID is stored as a four-byte
            /// integer.
            /// </summary>
            protected uint Version;
            protected int FIndex;
            /// <summary>
            /// Public record number; TATCalculationParameter.Add uses it as the imported id and as
            /// the description text.
            /// </summary>
            public int FNumber;
            protected bool FSelected;
            public int FCCID;

            /// <summary>
            /// Succeeds only when the base Add succeeds; derived Add methods call this first and
            /// stop on false.
            /// </summary>
            public override bool Add()
            {
                if (!base.Add())
                    return false;
                return true;
            }

            /// <summary>
            /// Precte kompletni popis samotneho prvku.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                // The base object's part comes first in the stream, so it must be read before this
                // class's fields.
                base.Read(ar);
                this.Version = ar.ReadVLI();
                this.FIndex = ar.ReadInt32();
                this.FNumber = ar.ReadInt32();
                this.FSelected = ar.ReadBoolean();
                // Version 2 or higher reads an Int32; version 0 or 1 reads a UInt16 and widens it,
                // so an old record holding 65535 yields 65535 and can never yield a negative id.
                this.FCCID = this.Version >= 2U ? ar.ReadInt32() : (int)ar.ReadUInt16();
                return true;
            }
            /// <summary>
            /// The version and the base subtree are shown only in advanced mode; index, number,
            /// selection and id are always listed.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem element = new TreeItem() { Header = "TATBase" };

                if (advanced)
                {
                    element.Items.Add(base.GetTreeItem(advanced));
                    element.Items.Add(GetTreeViewValue("Version", this.Version));
                }
                element.Items.Add(GetTreeViewValue("FIndex", this.FIndex));
                element.Items.Add(GetTreeViewValue("FNumber", this.FNumber));
                element.Items.Add(GetTreeViewValue("FSelected", this.FSelected));
                element.Items.Add(GetTreeViewValue("FCCID", this.FCCID));

                return element;
            }

            /// <summary>
            /// Builds on the base text and adds each field on its own line under a "TATBase :"
            /// heading.
            /// </summary>
            public override string ToString()
            {
                string str = base.ToString();
                return str + "TATBase :\nVersion = " + this.Version.ToString() + "\nFIndex = " + this.FIndex.ToString() + "\nFNumber = " + this.FNumber.ToString() + "\nFSelected = " + this.FSelected.ToString() + "\nFCCID = " + this.FCCID.ToString() + "\n";
            }
        }

        /// <summary>
        /// Holds one set of nonlinear solver settings read from the stream; Add turns them into an
        /// AmParameters entry in the data center.
        /// </summary>
        private class TATCalculationParameter : TATBase
        {
            /// <summary>
            /// These enums are filled by casting ReadInt32 results, so each member's value is its
            /// position starting at zero; reordering or inserting members would change how stored
            /// numbers are understood.
            /// </summary>
            private enum TAT_CP_Type
            {
                cpt_NewtonRaphson,
                cpt_ArcLength,
                cpt_User,
            }
            private enum TAT_CP_SolutionMethod
            {
                cpsm_NewtonRaphson,
                cpsm_ArcLength
            }
            private enum TAT_CP_ArcLengthMethod
            {
                cpalm_Crisfield,
                cpalm_NormalUpdate,
                cpalm_ConsistentlyLinearised,
                cpalm_ExplicitOrthogonal
            }
            private enum TAT_CP_ArcLengthAdjMethod
            {
                cpalam_Constant,
                cpalam_ConservativeHalf,
                cpalam_ConservativeQuarter,
                cpalam_Progressive
            }
            private enum TAT_CP_LoadDisplacementMethod
            {
                cpldm_Ratio,
                cpldm_Scale,
                cpldm_Bergan
            }
            private enum TAT_CP_StepLengthType
            {
                cpslt_BasedOnFirst,
                cpslt_BasedOnPrevious,
                cpslt_BasedOnCurrent,
                cpslt_Specify
            }
            private enum TAT_CP_LocationType
            {
                cplt_All,
                cplt_Selected,
            }
            private enum TAT_CP_LineSearchType
            {
                cplst_WithIterations,
                cplst_WithoutIterations
            }
            private enum TAT_CP_UpdateStiffness
            {
                cpus_Modified,
                cpus_Full
            }
            private enum TAT_CP_StiffnessType
            {
                cpst_Elastic,
                cpst_Predictor
            }

            private enum TAT_CP_OptimalizationType
            {
                cpot_None,
                cpot_Sloan,
                cpot_GibbsPoole
            }

            /// <summary>
            /// This class's own layout version, read after the TATBase part; above 1 the break
            /// multipliers are present, above 2 the best-iteration block is present.
            /// </summary>
            private uint LVersion;
            protected string FName;
            private TAT_CP_Type FCPType;
            private TAT_CP_SolutionMethod FSolutionMethod;
            private TAT_CP_ArcLengthMethod FAL_Method;
            private TAT_CP_ArcLengthAdjMethod FAL_AdjMethod;
            private double FAL_LoadDisplacementRatio;
            private TAT_CP_LoadDisplacementMethod FAL_LoadDisplacementMethod;
            private int FAL_OptimalNumberOfIterations;
            private TAT_CP_StepLengthType FAL_StepLengthType;
            private double FAL_StepLength;
            private TAT_CP_LocationType FAL_LocationType;
            /// <summary>
            /// A nested list read inline between the location type and the line search flag; a
            /// fresh instance is created on every Read.
            /// </summary>
            private TBsFastObjectList bsFastObject;
            private bool FLineSearch;
            private TAT_CP_LineSearchType FLS_Type;
            private double FLS_EnergyLimit;
            private int FLS_IterationLimit;
            private double FLS_EtaMin;
            private double FLS_EtaMax;
            private bool FUseBestIteration;
            private bool FBI_UseBestIterationForCriterion1;
            private bool FBI_UseBestIterationForCriterion2;
            private bool FBI_UseBestIterationForCriterion3;
            private bool FBI_UseBestIterationForCriterion4;
            /// <summary>
            /// Lowest iteration considered for the best-iteration choice; Add subtracts it from the
            /// iteration limit to get the search range.
            /// </summary>
            private int FBI_BestIterationMinID;
            private TAT_CP_UpdateStiffness FUS_Update;
            private TAT_CP_StiffnessType FUS_Type;
            private TAT_CP_OptimalizationType FOptimalizationType;
            private int FIterationLimit;
            private double FDisplacementError;
            private double FResidualError;
            private double FAbsResidualError;
            private double FEnergyError;
            private double FImmediateDisplacementErrorMultiple;
            private double FAfterStepDisplacementErrorMultiple;
            private double FImmediateResidualErrorMultiple;
            private double FAfterStepResidualErrorMultiple;
            private double FImmediateAbsResidualErrorMultiple;
            private double FAfterStepAbsResidualErrorMultiple;
            private double FImmediateEnergyErrorMultiple;
            private double FAfterStepEnergyErrorMultiple;

            /// <summary>
            /// Converts the stored value to the application's enum; a number outside the declared
            /// members, which the cast from ReadInt32 allows, falls to the default, so 7 becomes
            /// NewtonRaphson.
            /// </summary>
            private SolutionMethod GetSolutionMethod()
            {
                switch (this.FSolutionMethod)
                {
                    case TAT_CP_SolutionMethod.cpsm_NewtonRaphson:
                        return SolutionMethod.NewtonRaphson;
                    case TAT_CP_SolutionMethod.cpsm_ArcLength:
                        return SolutionMethod.ArcLength;
                    default:
                        return SolutionMethod.NewtonRaphson;
                }
            }
            /// <summary>
            /// Unknown stored values map to Crisfield, the same as the first member.
            /// </summary>
            private ArcLengthType GetArcLengthType()
            {
                switch (this.FAL_Method)
                {
                    case TAT_CP_ArcLengthMethod.cpalm_Crisfield:
                        return ArcLengthType.Crisfield;
                    case TAT_CP_ArcLengthMethod.cpalm_NormalUpdate:
                        return ArcLengthType.NormalUpdateProjectionThroughPreviousNewton;
                    case TAT_CP_ArcLengthMethod.cpalm_ConsistentlyLinearised:
                        return ArcLengthType.MinimalParameterIncrementReduction;
                    case TAT_CP_ArcLengthMethod.cpalm_ExplicitOrthogonal:
                        return ArcLengthType.ExplicitOrthogonallyConstrained;
                    default:
                        return ArcLengthType.Crisfield;
                }
            }
            /// <summary>
            /// Unknown stored values map to Constant, the same as the first member.
            /// </summary>
            private ArcLengthOptimization GetArcLengthOptimization()
            {
                switch (this.FAL_AdjMethod)
                {
                    case TAT_CP_ArcLengthAdjMethod.cpalam_Constant:
                        return ArcLengthOptimization.Constant;
                    case TAT_CP_ArcLengthAdjMethod.cpalam_ConservativeHalf:
                        return ArcLengthOptimization.ConservativeHalf;
                    case TAT_CP_ArcLengthAdjMethod.cpalam_ConservativeQuarter:
                        return ArcLengthOptimization.ConservativeQuarter;
                    case TAT_CP_ArcLengthAdjMethod.cpalam_Progressive:
                        return ArcLengthOptimization.Progressive;
                    default:
                        return ArcLengthOptimization.Constant;
                }
            }
            /// <summary>
            /// Unknown stored values map to Ratio, the same as the first member.
            /// </summary>
            private ArcLengthLoadingDisplacement GetArcLengthLoadingDisplacement()
            {
                switch (this.FAL_LoadDisplacementMethod)
                {
                    case TAT_CP_LoadDisplacementMethod.cpldm_Ratio:
                        return ArcLengthLoadingDisplacement.Ratio;
                    case TAT_CP_LoadDisplacementMethod.cpldm_Scale:
                        return ArcLengthLoadingDisplacement.Scale;
                    case TAT_CP_LoadDisplacementMethod.cpldm_Bergan:
                        return ArcLengthLoadingDisplacement.Bergan;
                    default:
                        return ArcLengthLoadingDisplacement.Ratio;
                }
            }
            /// <summary>
            /// The stored "based on previous" choice maps to BasedOnPredictedStep; unknown values
            /// fall back to BasedOnFirstStep.
            /// </summary>
            private ArcLengthBaseStepLength GetArcLengthBaseStepLength()
            {
                switch (this.FAL_StepLengthType)
                {
                    case TAT_CP_StepLengthType.cpslt_BasedOnFirst:
                        return ArcLengthBaseStepLength.BasedOnFirstStep;
                    case TAT_CP_StepLengthType.cpslt_BasedOnPrevious:
                        return ArcLengthBaseStepLength.BasedOnPredictedStep;
                    case TAT_CP_StepLengthType.cpslt_BasedOnCurrent:
                        return ArcLengthBaseStepLength.BasedOnCurrentStep;
                    case TAT_CP_StepLengthType.cpslt_Specify:
                        return ArcLengthBaseStepLength.Specify;
                    default:
                        return ArcLengthBaseStepLength.BasedOnFirstStep;
                }
            }

            /// <summary>
            /// Unknown stored values map to WithIterations, the same as the first member.
            /// </summary>
            private LineSearchIterationsUsage GetLineSearchIterationsUsage()
            {
                switch (this.FLS_Type)
                {
                    case TAT_CP_LineSearchType.cplst_WithIterations:
                        return LineSearchIterationsUsage.WithIterations;
                    case TAT_CP_LineSearchType.cplst_WithoutIterations:
                        return LineSearchIterationsUsage.WithoutIterations;
                    default:
                        return LineSearchIterationsUsage.WithIterations;
                }
            }

            /// <summary>
            /// Unknown stored values map to Modified, the same as the first member.
            /// </summary>
            private UpdateStrategy GetUpdateStrategy()
            {
                switch (this.FUS_Update)
                {
                    case TAT_CP_UpdateStiffness.cpus_Modified:
                        return UpdateStrategy.Modified;
                    case TAT_CP_UpdateStiffness.cpus_Full:
                        return UpdateStrategy.Full;
                    default:
                        return UpdateStrategy.Modified;
                }
            }

            /// <summary>
            /// The stored predictor choice maps to EulerForward; unknown values fall back to
            /// Elastic.
            /// </summary>
            private PredictorType GetPredictorType()
            {
                switch (this.FUS_Type)
                {
                    case TAT_CP_StiffnessType.cpst_Elastic:
                        return PredictorType.Elastic;
                    case TAT_CP_StiffnessType.cpst_Predictor:
                        return PredictorType.EulerForward;
                    default:
                        return PredictorType.Elastic;
                }
            }

            /// <summary>
            /// Cases are matched by member, not by position, so their order here does not matter;
            /// unknown values fall back to None.
            /// </summary>
            private OptimizationAlgorithm GetOptimizationAlgorithm()
            {
                switch (this.FOptimalizationType)
                {
                    case TAT_CP_OptimalizationType.cpot_GibbsPoole:
                        return OptimizationAlgorithm.GibbsPoole;
                    case TAT_CP_OptimalizationType.cpot_Sloan:
                        return OptimizationAlgorithm.Sloan;
                    case TAT_CP_OptimalizationType.cpot_None:
                        return OptimizationAlgorithm.None;
                    default:
                        return OptimizationAlgorithm.None;
                }
            }
            /// <summary>
            /// Relies on Read having filled the fields; if the base Add fails, no parameters are
            /// created or registered.
            /// </summary>
            public override bool Add()
            {
                if (!base.Add())
                    return false;

                // Only the name is taken from the record; AutomaticName is cleared so that this
                // name is used.
                AmParameters parameters = new AmParameters();
                parameters.Name = this.FName;
                parameters.AutomaticName = false;
                parameters.SolutionMethod = this.GetSolutionMethod();
                parameters.OptimizationAlgorithm = this.GetOptimizationAlgorithm();
                parameters.UpdateStrategy = this.GetUpdateStrategy();
                parameters.PredictorType = this.GetPredictorType();
                parameters.IterationLimit = this.FIterationLimit;
                parameters.ConvergenceMainCriteria_1 = this.FDisplacementError;
                parameters.ConvergenceMainCriteria_2 = this.FResidualError;
                parameters.ConvergenceMainCriteria_3 = this.FAbsResidualError;
                parameters.ConvergenceMainCriteria_4 = this.FEnergyError;
                parameters.UseIterationWithLowestError = this.FUseBestIteration;
                parameters.BestIterationForCriteria_1 = this.FBI_UseBestIterationForCriterion1;
                parameters.BestIterationForCriteria_2 = this.FBI_UseBestIterationForCriterion2;
                parameters.BestIterationForCriteria_3 = this.FBI_UseBestIterationForCriterion3;
                parameters.BestIterationForCriteria_4 = this.FBI_UseBestIterationForCriterion4;
                // Range is the iteration limit minus the lowest best-iteration id, so a limit of
                // 40 with the default minimum of 10 gives 30; a minimum above the limit gives a
                // negative range.
                parameters.BestIterationSearchRange = parameters.IterationLimit - this.FBI_BestIterationMinID;
                parameters.UseLineSearch = this.FLineSearch;
                parameters.LineSearchIteration = this.GetLineSearchIterationsUsage();
                parameters.UnbalancedEnergyLimit = this.FLS_EnergyLimit;
                parameters.LineSearchIterationLimit = this.FLS_IterationLimit;
                parameters.MinimumEta = this.FLS_EtaMin;
                parameters.MaximumEta = this.FLS_EtaMax;
                // Set on every import, so the break multipliers below, whether read from the
                // stream or defaulted by Read, are always passed on.
                parameters.UseCustomBreakCriteria = true;

                parameters.ConvergenceIterCriteria_1 = this.FImmediateDisplacementErrorMultiple;
                parameters.ConvergenceStepCriteria_1 = this.FAfterStepDisplacementErrorMultiple;
                parameters.ConvergenceIterCriteria_2 = this.FImmediateResidualErrorMultiple;
                parameters.ConvergenceStepCriteria_2 = this.FAfterStepResidualErrorMultiple;
                parameters.ConvergenceIterCriteria_3 = this.FImmediateAbsResidualErrorMultiple;
                parameters.ConvergenceStepCriteria_3 = this.FAfterStepAbsResidualErrorMultiple;
                parameters.ConvergenceIterCriteria_4 = this.FImmediateEnergyErrorMultiple;
                parameters.ConvergenceStepCriteria_4 = this.FAfterStepEnergyErrorMultiple;

                parameters.ArcLengthType = this.GetArcLengthType();
                parameters.ArcLengthOptimization = this.GetArcLengthOptimization();
                parameters.LoadDisplacementRatio = this.FAL_LoadDisplacementRatio;
                parameters.LoadingDisplacement = this.GetArcLengthLoadingDisplacement();
                parameters.ReferenceNumberOfIterations = this.FAL_OptimalNumberOfIterations;
                parameters.BaseStepLength = this.GetArcLengthBaseStepLength();
                parameters.StepLength = this.FAL_StepLength;

                // The record number fills both the imported id and the description, so number 5
                // gives the description "5".
                parameters.ImportedId = this.FNumber;
                parameters.Description = this.FNumber.ToString();

                // The new entry is handed to the shared data center; every successful Add
                // registers a separate parameters object.
                DataCenter.Instance.AmParameters.Add(parameters, true, null);
                return true;
            }

            /// <summary>
            /// Reads the fields in the exact stream order; the version gates below add or skip
            /// whole blocks, so a wrong version shifts every later value.
            /// </summary>
            public bool Read(FineBinaryReader ar, TBsObject.TATDataKind DataKind)
            {
                // The TATBase part, with its own version and id width, comes first.
                base.Read(ar);

                this.LVersion = ar.ReadVLI();
                this.FName = ar.ReadString();

                // Values are cast without range checks; out-of-range numbers are kept as they are
                // and only the mapping methods resolve them.
                this.FCPType = (TAT_CP_Type)ar.ReadInt32();
                this.FSolutionMethod = (TAT_CP_SolutionMethod)ar.ReadInt32();
                this.FAL_Method = (TAT_CP_ArcLengthMethod)ar.ReadInt32();
                this.FAL_AdjMethod = (TAT_CP_ArcLengthAdjMethod)ar.ReadInt32();
                this.FAL_LoadDisplacementRatio = ar.ReadDouble();
                this.FAL_LoadDisplacementMethod = (TAT_CP_LoadDisplacementMethod)ar.ReadInt32();
                this.FAL_OptimalNumberOfIterations = ar.ReadInt32();
                this.FAL_StepLengthType = (TAT_CP_StepLengthType)ar.ReadInt32();
                this.FAL_StepLength = ar.ReadDouble();
                this.FAL_LocationType = (TAT_CP_LocationType)ar.ReadInt32();
                // The nested list reads its own bytes here, so the line search flag that follows
                // starts where that list ends.
                this.bsFastObject = new TBsFastObjectList();
                this.bsFastObject.Read(ar);
                this.FLineSearch = ar.ReadBoolean();
                this.FLS_Type = (TAT_CP_LineSearchType)ar.ReadInt32();
                this.FLS_EnergyLimit = ar.ReadDouble();
                this.FLS_IterationLimit = ar.ReadInt32();
                this.FLS_EtaMin = ar.ReadDouble();
                this.FLS_EtaMax = ar.ReadDouble();
                // Records with LVersion 3 or higher carry the five best-iteration flags and the
                // minimum id; older ones do not and get defaults instead.
                if (this.LVersion > 2U)
                {
                    this.FUseBestIteration = ar.ReadBoolean();
                    this.FBI_UseBestIterationForCriterion1 = ar.ReadBoolean();
                    this.FBI_UseBestIterationForCriterion2 = ar.ReadBoolean();
                    this.FBI_UseBestIterationForCriterion3 = ar.ReadBoolean();
                    this.FBI_UseBestIterationForCriterion4 = ar.ReadBoolean();
                    this.FBI_BestIterationMinID = ar.ReadInt32();
                }
                else
                {
                    // Older records have best-iteration selection turned off with a minimum id of
                    // 10, so with an iteration limit of 30 Add sets a search range of 20.
                    this.FUseBestIteration = false;
                    this.FBI_UseBestIterationForCriterion1 = false;
                    this.FBI_UseBestIterationForCriterion2 = false;
                    this.FBI_UseBestIterationForCriterion3 = false;
                    this.FBI_UseBestIterationForCriterion4 = false;
                    this.FBI_BestIterationMinID = 10;
                }
                this.FUS_Update = (TAT_CP_UpdateStiffness)ar.ReadInt32();
                this.FUS_Type = (TAT_CP_StiffnessType)ar.ReadInt32();
                this.FOptimalizationType = (TAT_CP_OptimalizationType)ar.ReadInt32();
                this.FIterationLimit = ar.ReadInt32();
                this.FDisplacementError = ar.ReadDouble();
                this.FResidualError = ar.ReadDouble();
                this.FAbsResidualError = ar.ReadDouble();
                this.FEnergyError = ar.ReadDouble();
                // Records with LVersion 2 or higher carry the eight break multipliers; version 2
                // therefore reads these but not the best-iteration block above.
                if (this.LVersion > 1U)
                {
                    this.FImmediateDisplacementErrorMultiple = ar.ReadDouble();
                    this.FAfterStepDisplacementErrorMultiple = ar.ReadDouble();
                    this.FImmediateResidualErrorMultiple = ar.ReadDouble();
                    this.FAfterStepResidualErrorMultiple = ar.ReadDouble();
                    this.FImmediateAbsResidualErrorMultiple = ar.ReadDouble();
                    this.FAfterStepAbsResidualErrorMultiple = ar.ReadDouble();
                    this.FImmediateEnergyErrorMultiple = ar.ReadDouble();
                    this.FAfterStepEnergyErrorMultiple = ar.ReadDouble();
                }
                else
                {
                    // Defaults for older records: 10000 for the immediate and 1000 for the
                    // after-step multipliers of displacement and both residual checks, with
                    // 1000000 and 10000 for energy.
                    this.FImmediateDisplacementErrorMultiple = 10000.0;
                    this.FAfterStepDisplacementErrorMultiple = 1000.0;
                    this.FImmediateResidualErrorMultiple = 10000.0;
                    this.FAfterStepResidualErrorMultiple = 1000.0;
                    this.FImmediateAbsResidualErrorMultiple = 10000.0;
                    this.FAfterStepAbsResidualErrorMultiple = 1000.0;
                    this.FImmediateEnergyErrorMultiple = 1000000.0;
                    this.FAfterStepEnergyErrorMultiple = 10000.0;
                }
                return true;
            }

            /// <summary>
            /// The node is headed by the record name; the version, the base subtree and the nested
            /// list are added only in advanced mode.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem element = new TreeItem() { Header = this.FName };

                if (advanced)
                {
                    element.Items.Add(base.GetTreeItem(advanced));
                    element.Items.Add(GetTreeViewValue("LVersion", this.LVersion));
                }

                element.Items.Add(GetTreeViewValue("FName", this.FName));
                element.Items.Add(GetTreeViewValue("FCPType", this.FCPType));
                element.Items.Add(GetTreeViewValue("FSolutionMethod", this.FSolutionMethod));
                element.Items.Add(GetTreeViewValue("FAL_Method", this.FAL_Method));
                element.Items.Add(GetTreeViewValue("FAL_AdjMethod", this.FAL_AdjMethod));
                element.Items.Add(GetTreeViewValue("FAL_LoadDisplacementRatio", this.FAL_LoadDisplacementRatio));
                element.Items.Add(GetTreeViewValue("FAL_LoadDisplacementMethod", this.FAL_LoadDisplacementMethod));
                element.Items.Add(GetTreeViewValue("FAL_OptimalNumberOfIterations", this.FAL_OptimalNumberOfIterations));
                element.Items.Add(GetTreeViewValue("FAL_StepLengthType", this.FAL_StepLengthType));
                element.Items.Add(GetTreeViewValue("FAL_StepLength", this.FAL_StepLength));
                element.Items.Add(GetTreeViewValue("FAL_LocationType", this.FAL_LocationType));

                if (advanced)
                    element.Items.Add(this.bsFastObject.GetTreeItem(advanced));

                element.Items.Add(GetTreeViewValue("FLineSearch", this.FLineSearch));
                element.Items.Add(GetTreeViewValue("FLS_Type", this.FLS_Type));
                element.Items.Add(GetTreeViewValue("FLS_EnergyLimit", this.FLS_EnergyLimit));
                element.Items.Add(GetTreeViewValue("FLS_IterationLimit", this.FLS_IterationLimit));
                element.Items.Add(GetTreeViewValue("FLS_EtaMin", this.FLS_EtaMin));
                element.Items.Add(GetTreeViewValue("FLS_EtaMax", this.FLS_EtaMax));

                // Listed in every mode, so older records show their defaulted values here.
                element.Items.Add(GetTreeViewValue("FUseBestIteration", this.FUseBestIteration));
                element.Items.Add(GetTreeViewValue("FBI_UseBestIterationForCriterion1", this.FBI_UseBestIterationForCriterion1));
                element.Items.Add(GetTreeViewValue("FBI_UseBestIterationForCriterion2", this.FBI_UseBestIterationForCriterion2));
                element.Items.Add(GetTreeViewValue("FBI_UseBestIterationForCriterion3", this.FBI_UseBestIterationForCriterion3));
                element.Items.Add(GetTreeViewValue("FBI_UseBestIterationForCriterion4", this.FBI_UseBestIterationForCriterion4));

                element.Items.Add(GetTreeViewValue("FBI_BestIterationMinID", this.FBI_BestIterationMinID));

                element.Items.Add(GetTreeViewValue("FUS_Update", this.FUS_Update));
                element.Items.Add(GetTreeViewValue("FUS_Type", this.FUS_Type));
                element.Items.Add(GetTreeViewValue("FOptimalizationType", this.FOptimalizationType));
                element.Items.Add(GetTreeViewValue("FIterationLimit", this.FIterationLimit));
                element.Items.Add(GetTreeViewValue("FDisplacementError", this.FDisplacementError));
                element.Items.Add(GetTreeViewValue("FResidualError", this.FResidualError));
                element.Items.Add(GetTreeViewValue("FAbsResidualError", this.FAbsResidualError));
                element.Items.Add(GetTreeViewValue("FEnergyError", this.FEnergyError));

                return element;
            }

            /// <summary>
            /// Covers only the base text and the fields up to the load-displacement method; later
            /// settings do not appear in this string.
            /// </summary>
            public override string ToString()
            {
                string str = base.ToString();
                return str + "TATCalculationParameter :\nLVersion = " + this.LVersion.ToString() + "\nFName = " + this.FName + "\nFCPType = " + this.FCPType.ToString() + "\nFSolutionMethod = " + this.FSolutionMethod.ToString() + "\nFAL_Method = " + this.FAL_Method.ToString() + "\nFAL_AdjMethod = " + this.FAL_AdjMethod.ToString() + "\nFAL_LoadDisplacementRatio = " + this.FAL_LoadDisplacementRatio.ToString() + "\nFAL_LoadDisplacementMethod = " + this.FAL_LoadDisplacementMethod.ToString() + "\n";
            }
        }

        public partial class TATLoadCase : TATBase
        {
            /// <summary>
            /// Layout version of the load case's own part, stored as the other record types store
            /// theirs.
            /// </summary>
            protected uint LVersion;
            /// <summary>
            /// Public so other code can read the load case code; its type is nested in this class.
            /// </summary>
            public TATLoadCaseCode FCode;
            protected string FName;
            /// <summary>
            /// Stored as read, next to the maximum load and the name flag below.
            /// </summary>
            protected double FCoefficient;
            protected double FMaxLoad;
            protected bool FNameSelfActing;
        }
    }

}
