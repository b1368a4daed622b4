/*
 * Reads one calculation-parameter record from a FineBinaryReader and turns it into an AmParameters
 * entry appended to DataCenter.Instance.AmParameters. Read must run before Add. Read fills the
 * private fields strictly in stream order, and where an older record version lacks a block it
 * fills those fields with fixed defaults instead. Add then copies plain values across and passes
 * each stored enum through its Get method to get the matching Settings value. Add creates nothing
 * unless base.Add succeeds. The record number FNumber goes into ImportedId and Description on the
 * new entry.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Reads one calculation parameter record from the binary stream and turns it into an
    /// AmParameters entry in the model, tagged with the record number.
    /// </summary>
    internal class TATCalculationParameter : TATBase
    {
        /// <summary>
        /// The enums below are cast straight from Int32 values in the stream, so member order must
        /// match the stored integers; an unknown value falls to the default branch of the matching
        /// Get method.
        /// </summary>
        private enum TAT_CP_Type
        {
            /// <summary>
            /// Stored 0 is cpt_NewtonRaphson, 1 is cpt_ArcLength and 2 is cpt_User.
            /// </summary>
            cpt_NewtonRaphson,
            cpt_ArcLength,
            cpt_User
        }

        /// <summary>
        /// Stored 0 and 1 map to NewtonRaphson and ArcLength in GetSolutionMethod, and any other
        /// integer also gives NewtonRaphson.
        /// </summary>
        private enum TAT_CP_SolutionMethod
        {
            cpsm_NewtonRaphson,
            cpsm_ArcLength
        }

        /// <summary>
        /// Stored values 0 to 3 map by name to Settings.ArcLengthType, and GetArcLengthType gives
        /// Crisfield for anything else.
        /// </summary>
        private enum TAT_CP_ArcLengthMethod
        {
            cpalm_Crisfield,
            cpalm_NormalUpdate,
            cpalm_ConsistentlyLinearised,
            cpalm_ExplicitOrthogonal
        }

        /// <summary>
        /// Only cpalam_Constant keeps its name in the model; GetArcLengthOptimization maps each of
        /// the other three to a Variable setting.
        /// </summary>
        private enum TAT_CP_ArcLengthAdjMethod
        {
            cpalam_Constant,
            cpalam_ConservativeHalf,
            cpalam_ConservativeQuarter,
            cpalam_Progressive
        }

        /// <summary>
        /// Each member maps to the model setting with the same stem plus "Constant", for example
        /// cpldm_Bergan to BerganConstant.
        /// </summary>
        private enum TAT_CP_LoadDisplacementMethod
        {
            cpldm_Ratio,
            cpldm_Scale,
            cpldm_Bergan
        }

        /// <summary>
        /// Stored 0 to 3 map to First, Previous, Current and Specify in
        /// Settings.ArcLengthBaseStepLength.
        /// </summary>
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
            cplt_Selected
        }

        /// <summary>
        /// Stored 0 is cplst_WithIterations, which is also the fallback in
        /// GetLineSearchIterationsUsage.
        /// </summary>
        private enum TAT_CP_LineSearchType
        {
            cplst_WithIterations,
            cplst_WithoutIterations
        }

        /// <summary>
        /// The names differ from the model's: GetUpdateStrategy turns cpus_Modified (0) into
        /// EachStep and cpus_Full (1) into EachIteration.
        /// </summary>
        private enum TAT_CP_UpdateStiffness
        {
            cpus_Modified,
            cpus_Full
        }

        /// <summary>
        /// GetPredictorType turns cpst_Predictor into PredictorType.Tangential, and cpst_Elastic
        /// into Elastic.
        /// </summary>
        private enum TAT_CP_StiffnessType
        {
            cpst_Elastic,
            cpst_Predictor
        }

        /// <summary>
        /// cpot_None is stored 0, so a zero in the stream means no reordering. The switch in
        /// GetOptimizationAlgorithm lists the cases in another order, which does not change the
        /// mapping.
        /// </summary>
        private enum TAT_CP_OptimalizationType
        {
            cpot_None,
            cpot_Sloan,
            cpot_GibbsPoole
        }

        /// <summary>
        /// Read fills this right after the base fields. Values above 1 bring in the break-criteria
        /// multiples and values above 2 the best-iteration block, so version 2 reads the multiples
        /// but gets best-iteration defaults.
        /// </summary>
        private uint LVersion;
        /// <summary>
        /// Becomes AmParameters.Name as it stands, with AutomaticName set to false so the model
        /// keeps it.
        /// </summary>
        protected string FName;
        /// <summary>
        /// Shown by ToString only; Add takes the solver choice from FSolutionMethod instead of this
        /// field.
        /// </summary>
        private TAT_CP_Type FCPType;
        private TAT_CP_SolutionMethod FSolutionMethod;
        private TAT_CP_ArcLengthMethod FAL_Method;
        private TAT_CP_ArcLengthAdjMethod FAL_AdjMethod;
        private double FAL_LoadDisplacementRatio;
        private TAT_CP_LoadDisplacementMethod FAL_LoadDisplacementMethod;
        /// <summary>
        /// Copied to ReferenceNumberOfIterations on the model entry.
        /// </summary>
        private int FAL_OptimalNumberOfIterations;
        private TAT_CP_StepLengthType FAL_StepLengthType;
        /// <summary>
        /// Copied to StepLength, next to the BaseStepLength mapped from FAL_StepLengthType.
        /// </summary>
        private double FAL_StepLength;
        private TAT_CP_LocationType FAL_LocationType;
        private TBsFastObjectList bsFastObject;
        private bool FLineSearch;
        private TAT_CP_LineSearchType FLS_Type;
        private double FLS_EnergyLimit;
        private int FLS_IterationLimit;
        private double FLS_EtaMin;
        private double FLS_EtaMax;
        /// <summary>
        /// Copied to UseIterationWithLowestError. The four flags below switch the lowest-error
        /// choice on per convergence criterion, numbered like the main criteria.
        /// </summary>
        private bool FUseBestIteration;
        private bool FBI_UseBestIterationForCriterion1;
        private bool FBI_UseBestIterationForCriterion2;
        private bool FBI_UseBestIterationForCriterion3;
        private bool FBI_UseBestIterationForCriterion4;
        /// <summary>
        /// Not copied directly. Add subtracts it from the iteration limit to get
        /// BestIterationSearchRange.
        /// </summary>
        private int FBI_BestIterationMinID;
        private TAT_CP_UpdateStiffness FUS_Update;
        private TAT_CP_StiffnessType FUS_Type;
        private TAT_CP_OptimalizationType FOptimalizationType;
        /// <summary>
        /// Copied to IterationLimit, which is also the minuend for the best-iteration search range.
        /// </summary>
        private int FIterationLimit;
        /// <summary>
        /// The four errors map in order to ConvergenceMainCriteria_1 to _4: displacement, residual,
        /// absolute residual, energy.
        /// </summary>
        private double FDisplacementError;
        private double FResidualError;
        private double FAbsResidualError;
        private double FEnergyError;
        /// <summary>
        /// Each Immediate multiple goes to ConvergenceIterCriteria_n and each AfterStep multiple to
        /// ConvergenceStepCriteria_n. Here n follows the same criterion numbering as the main
        /// errors.
        /// </summary>
        private double FImmediateDisplacementErrorMultiple;
        private double FAfterStepDisplacementErrorMultiple;
        private double FImmediateResidualErrorMultiple;
        private double FAfterStepResidualErrorMultiple;
        private double FImmediateAbsResidualErrorMultiple;
        private double FAfterStepAbsResidualErrorMultiple;
        private double FImmediateEnergyErrorMultiple;
        private double FAfterStepEnergyErrorMultiple;

        /// <summary>
        /// Each Get method maps a stored enum to the model setting, and any value outside the enum
        /// gets the first or neutral choice instead of throwing.
        /// </summary>
        private Settings.SolutionMethod GetSolutionMethod()
        {
            // FSolutionMethod holds whatever integer the stream gave, since the cast in Read does
            // no range check; such values reach the default branch here.
            switch (FSolutionMethod)
            {
                case TAT_CP_SolutionMethod.cpsm_NewtonRaphson:
                    return Settings.SolutionMethod.NewtonRaphson;
                case TAT_CP_SolutionMethod.cpsm_ArcLength:
                    return Settings.SolutionMethod.ArcLength;
                default:
                    return Settings.SolutionMethod.NewtonRaphson;
            }
        }

        private Settings.ArcLengthType GetArcLengthType()
        {
            switch (FAL_Method)
            {
                case TAT_CP_ArcLengthMethod.cpalm_Crisfield:
                    return Settings.ArcLengthType.Crisfield;
                case TAT_CP_ArcLengthMethod.cpalm_NormalUpdate:
                    return Settings.ArcLengthType.NormalUpdate;
                case TAT_CP_ArcLengthMethod.cpalm_ConsistentlyLinearised:
                    return Settings.ArcLengthType.ConsistentlyLinearised;
                case TAT_CP_ArcLengthMethod.cpalm_ExplicitOrthogonal:
                    return Settings.ArcLengthType.ExplicitOrthogonal;
                default:
                    return Settings.ArcLengthType.Crisfield;
            }
        }

        private Settings.ArcLengthOptimization GetArcLengthOptimization()
        {
            switch (FAL_AdjMethod)
            {
                case TAT_CP_ArcLengthAdjMethod.cpalam_Constant:
                    return Settings.ArcLengthOptimization.Constant;
                case TAT_CP_ArcLengthAdjMethod.cpalam_ConservativeHalf:
                    return Settings.ArcLengthOptimization.VariableConservativeHalf;
                case TAT_CP_ArcLengthAdjMethod.cpalam_ConservativeQuarter:
                    return Settings.ArcLengthOptimization.VariableConservativeQuarter;
                case TAT_CP_ArcLengthAdjMethod.cpalam_Progressive:
                    return Settings.ArcLengthOptimization.VariableProgressive;
                default:
                    return Settings.ArcLengthOptimization.Constant;
            }
        }

        private Settings.ArcLengthLoadingDisplacement GetArcLengthLoadingDisplacement()
        {
            switch (FAL_LoadDisplacementMethod)
            {
                case TAT_CP_LoadDisplacementMethod.cpldm_Ratio:
                    return Settings.ArcLengthLoadingDisplacement.RatioConstant;
                case TAT_CP_LoadDisplacementMethod.cpldm_Scale:
                    return Settings.ArcLengthLoadingDisplacement.ScaleConstant;
                case TAT_CP_LoadDisplacementMethod.cpldm_Bergan:
                    return Settings.ArcLengthLoadingDisplacement.BerganConstant;
                default:
                    return Settings.ArcLengthLoadingDisplacement.RatioConstant;
            }
        }

        private Settings.ArcLengthBaseStepLength GetArcLengthBaseStepLength()
        {
            switch (FAL_StepLengthType)
            {
                case TAT_CP_StepLengthType.cpslt_BasedOnFirst:
                    return Settings.ArcLengthBaseStepLength.First;
                case TAT_CP_StepLengthType.cpslt_BasedOnPrevious:
                    return Settings.ArcLengthBaseStepLength.Previous;
                case TAT_CP_StepLengthType.cpslt_BasedOnCurrent:
                    return Settings.ArcLengthBaseStepLength.Current;
                case TAT_CP_StepLengthType.cpslt_Specify:
                    return Settings.ArcLengthBaseStepLength.Specify;
                default:
                    return Settings.ArcLengthBaseStepLength.First;
            }
        }

        private Settings.LineSearchIterationsUsage GetLineSearchIterationsUsage()
        {
            switch (FLS_Type)
            {
                case TAT_CP_LineSearchType.cplst_WithIterations:
                    return Settings.LineSearchIterationsUsage.WithIterations;
                case TAT_CP_LineSearchType.cplst_WithoutIterations:
                    return Settings.LineSearchIterationsUsage.WithoutIterations;
                default:
                    return Settings.LineSearchIterationsUsage.WithIterations;
            }
        }

        private Settings.UpdateStrategy GetUpdateStrategy()
        {
            switch (FUS_Update)
            {
                case TAT_CP_UpdateStiffness.cpus_Modified:
                    return Settings.UpdateStrategy.EachStep;
                case TAT_CP_UpdateStiffness.cpus_Full:
                    return Settings.UpdateStrategy.EachIteration;
                default:
                    return Settings.UpdateStrategy.EachStep;
            }
        }

        private Settings.PredictorType GetPredictorType()
        {
            switch (FUS_Type)
            {
                case TAT_CP_StiffnessType.cpst_Elastic:
                    return Settings.PredictorType.Elastic;
                case TAT_CP_StiffnessType.cpst_Predictor:
                    return Settings.PredictorType.Tangential;
                default:
                    return Settings.PredictorType.Elastic;
            }
        }

        /// <summary>
        /// Unlike the other mappings, an unknown value here maps to None, so no reordering is
        /// applied.
        /// </summary>
        private Settings.OptimizationAlgorithm GetOptimizationAlgorithm()
        {
            switch (FOptimalizationType)
            {
                case TAT_CP_OptimalizationType.cpot_GibbsPoole:
                    return Settings.OptimizationAlgorithm.GibbsPoole;
                case TAT_CP_OptimalizationType.cpot_Sloan:
                    return Settings.OptimizationAlgorithm.Sloan;

                case TAT_CP_OptimalizationType.cpot_None:
                    return Settings.OptimizationAlgorithm.None;
                default:
                    return Settings.OptimizationAlgorithm.None;
            }
        }

        /// <summary>
        /// Builds the solver settings only when the base Add succeeds, then appends them to the
        /// shared model store.
        /// </summary>
        public override bool Add()
        {
            // If the base step fails, Add returns false before any AmParameters object exists, so
            // the model is left unchanged.
            if (!base.Add())
            {
                return false;
            }
            // Each successful call creates and appends a new entry; this method does not look for
            // an earlier one.
            var o = new AmParameters();
            o.Name = FName;
            o.AutomaticName = false;
            // Each enum setting goes through its Get method, so values outside the stored enums
            // still give a defined model setting.
            o.SolutionMethod = GetSolutionMethod();
            o.OptimizationAlgorithm = GetOptimizationAlgorithm();
            o.UpdateStrategy = GetUpdateStrategy();
            o.PredictorType = GetPredictorType();
            o.IterationLimit = FIterationLimit;
            o.ConvergenceMainCriteria_1 = FDisplacementError;
            o.ConvergenceMainCriteria_2 = FResidualError;
            o.ConvergenceMainCriteria_3 = FAbsResidualError;
            o.ConvergenceMainCriteria_4 = FEnergyError;
            // For records before version 3 every flag here is false and the min id is 10. The
            // search range set below is then the iteration limit minus 10: for example, 5 - 10 =
            // -5, since no clamping is applied.
            o.UseIterationWithLowestError = FUseBestIteration;
            o.BestIterationForCriteria_1 = FBI_UseBestIterationForCriterion1;
            o.BestIterationForCriteria_2 = FBI_UseBestIterationForCriterion2;
            o.BestIterationForCriteria_3 = FBI_UseBestIterationForCriterion3;
            o.BestIterationForCriteria_4 = FBI_UseBestIterationForCriterion4;
            // The model keeps a range while the stream keeps the first counted iteration, so the
            // range is the limit minus that id; for example, a limit of 40 with a min id of 10
            // gives 30.
            o.BestIterationSearchRange = o.IterationLimit - FBI_BestIterationMinID;
            // Line-search values are copied whether or not FLineSearch is true, so the model holds
            // them even when line search is off.
            o.UseLineSearch = FLineSearch;
            o.LineSearchIteration = GetLineSearchIterationsUsage();
            // The line-search energy limit is stored as UnbalancedEnergyLimit; the eta bounds
            // follow as MinimumEta and MaximumEta.
            o.UnbalancedEnergyLimit = FLS_EnergyLimit;
            o.LineSearchIterationLimit = FLS_IterationLimit;
            o.MinimumEta = FLS_EtaMin;
            o.MaximumEta = FLS_EtaMax;
            // Custom break criteria are always switched on, because the iteration and step
            // multiples are always filled, either from the stream or from the defaults in Read.
            o.UseCustomBreakCriteria = true;
            // For a version-1 record these get the Read defaults, for example 10000 and 1000 for
            // displacement and 1000000 and 10000 for energy.
            o.ConvergenceIterCriteria_1 = FImmediateDisplacementErrorMultiple;
            o.ConvergenceStepCriteria_1 = FAfterStepDisplacementErrorMultiple;
            o.ConvergenceIterCriteria_2 = FImmediateResidualErrorMultiple;
            o.ConvergenceStepCriteria_2 = FAfterStepResidualErrorMultiple;
            o.ConvergenceIterCriteria_3 = FImmediateAbsResidualErrorMultiple;
            o.ConvergenceStepCriteria_3 = FAfterStepAbsResidualErrorMultiple;
            o.ConvergenceIterCriteria_4 = FImmediateEnergyErrorMultiple;
            o.ConvergenceStepCriteria_4 = FAfterStepEnergyErrorMultiple;
            // The arc-length settings are filled whatever FSolutionMethod says, so a
            // Newton-Raphson entry carries them too.
            o.ArcLengthType = GetArcLengthType();
            o.ArcLengthOptimization = GetArcLengthOptimization();
            o.LoadDisplacementRatio = FAL_LoadDisplacementRatio;
            o.LoadingDisplacement = GetArcLengthLoadingDisplacement();
            o.ReferenceNumberOfIterations = FAL_OptimalNumberOfIterations;
            o.BaseStepLength = GetArcLengthBaseStepLength();
            o.StepLength = FAL_StepLength;
            // Keeping the record number as ImportedId and Description lets calculation steps,
            // which refer to parameters by number, find this entry again.
            o.ImportedId = FNumber;
            o.Description = FNumber.ToString();
            // DataCenter.Instance is the shared store, so the entry becomes visible to everything
            // that reads AmParameters from it.
            DataCenter.Instance.AmParameters.Add(o);
            return true;
        }

        /// <summary>
        /// Field order must follow the stream layout exactly, since each read advances the reader;
        /// the version decides which optional blocks are present.
        /// </summary>
        public bool Read(FineBinaryReader ar, TBsObject.TATDataKind DataKind)
        {
            // The base fields come first in the stream, so they must be read before anything here.
            // They also supply FNumber, which Add uses later.
            base.Read(ar);
            // Both conditional blocks below test this value, so it must be read before them.
            LVersion = ar.ReadVLI();
            FName = ar.ReadString();
            // Each cast keeps the raw integer even when it names no member; the matching Get
            // method in Add handles that case.
            FCPType = (TAT_CP_Type)ar.ReadInt32();
            FSolutionMethod = (TAT_CP_SolutionMethod)ar.ReadInt32();
            FAL_Method = (TAT_CP_ArcLengthMethod)ar.ReadInt32();
            FAL_AdjMethod = (TAT_CP_ArcLengthAdjMethod)ar.ReadInt32();
            // Enums, doubles and integers are interleaved, so swapping any two reads would shift
            // every later field.
            FAL_LoadDisplacementRatio = ar.ReadDouble();
            FAL_LoadDisplacementMethod = (TAT_CP_LoadDisplacementMethod)ar.ReadInt32();
            FAL_OptimalNumberOfIterations = ar.ReadInt32();
            FAL_StepLengthType = (TAT_CP_StepLengthType)ar.ReadInt32();
            FAL_StepLength = ar.ReadDouble();
            FAL_LocationType = (TAT_CP_LocationType)ar.ReadInt32();

            // This list is read only to move the stream past it; its content is not passed to the
            // model.
            bsFastObject = new TBsFastObjectList();
            bsFastObject.Read(ar);
            // The line-search block follows the skipped list directly and has no version test.
            FLineSearch = ar.ReadBoolean();
            FLS_Type = (TAT_CP_LineSearchType)ar.ReadInt32();
            FLS_EnergyLimit = ar.ReadDouble();
            FLS_IterationLimit = ar.ReadInt32();
            FLS_EtaMin = ar.ReadDouble();
            FLS_EtaMax = ar.ReadDouble();
            // The best-iteration block exists only from version 3 on; older records get it
            // switched off, with a min id of 10.
            if (LVersion > 2)
            {
                // Read only when LVersion > 2. The six values sit between the eta bounds and the
                // stiffness fields.
                FUseBestIteration = ar.ReadBoolean();
                FBI_UseBestIterationForCriterion1 = ar.ReadBoolean();
                FBI_UseBestIterationForCriterion2 = ar.ReadBoolean();
                FBI_UseBestIterationForCriterion3 = ar.ReadBoolean();
                FBI_UseBestIterationForCriterion4 = ar.ReadBoolean();
                FBI_BestIterationMinID = ar.ReadInt32();
            }
            else
            {
                // Defaults for version 2 and older: the stream holds nothing here, so no read is
                // made and the stiffness fields follow straight after the eta bounds.
                FUseBestIteration = false;
                FBI_UseBestIterationForCriterion1 = false;
                FBI_UseBestIterationForCriterion2 = false;
                FBI_UseBestIterationForCriterion3 = false;
                FBI_UseBestIterationForCriterion4 = false;
                FBI_BestIterationMinID = 10;
            }

            // These fields and the four main errors follow in every version, after the optional
            // best-iteration block.
            FUS_Update = (TAT_CP_UpdateStiffness)ar.ReadInt32();
            FUS_Type = (TAT_CP_StiffnessType)ar.ReadInt32();
            FOptimalizationType = (TAT_CP_OptimalizationType)ar.ReadInt32();
            FIterationLimit = ar.ReadInt32();
            FDisplacementError = ar.ReadDouble();
            FResidualError = ar.ReadDouble();
            FAbsResidualError = ar.ReadDouble();
            FEnergyError = ar.ReadDouble();
            // The break-criteria multiples exist only from version 2 on; older records get fixed
            // defaults, 10000 immediate and 1000 after step, with energy at 1000000 and 10000.
            if (LVersion > 1)
            {
                // Read only when LVersion > 1. Immediate and after-step values alternate for each
                // criterion, in displacement, residual, absolute residual, energy order.
                FImmediateDisplacementErrorMultiple = ar.ReadDouble();
                FAfterStepDisplacementErrorMultiple = ar.ReadDouble();
                FImmediateResidualErrorMultiple = ar.ReadDouble();
                FAfterStepResidualErrorMultiple = ar.ReadDouble();
                FImmediateAbsResidualErrorMultiple = ar.ReadDouble();
                FAfterStepAbsResidualErrorMultiple = ar.ReadDouble();
                FImmediateEnergyErrorMultiple = ar.ReadDouble();
                FAfterStepEnergyErrorMultiple = ar.ReadDouble();
            }
            else
            {
                // Energy gets larger defaults than the other three criteria: 1000000 and 10000
                // against 10000 and 1000.
                FImmediateDisplacementErrorMultiple = 10000.0;
                FAfterStepDisplacementErrorMultiple = 1000.0;
                FImmediateResidualErrorMultiple = 10000.0;
                FAfterStepResidualErrorMultiple = 1000.0;
                FImmediateAbsResidualErrorMultiple = 10000.0;
                FAfterStepAbsResidualErrorMultiple = 1000.0;
                FImmediateEnergyErrorMultiple = 1000000.0;
                FAfterStepEnergyErrorMultiple = 10000.0;
            }
            // Returns true on every path, so the result tells the caller nothing about which
            // version was found.
            return true;
        }

        /// <summary>
        /// Debug text listing only the leading fields.
        /// </summary>
        public override string ToString()
        {
            // Starts with the base text, then adds fields only up to FAL_LoadDisplacementMethod.
            var s = base.ToString();
            s += "TATCalculationParameter :\n" +
                "LVersion = " + LVersion.ToString() + "\n" +
                "FName = " + FName + "\n" +
                "FCPType = " + FCPType.ToString() + "\n" +
                "FSolutionMethod = " + FSolutionMethod.ToString() + "\n" +
                "FAL_Method = " + FAL_Method.ToString() + "\n" +
                "FAL_AdjMethod = " + FAL_AdjMethod.ToString() + "\n" +
                "FAL_LoadDisplacementRatio = " + FAL_LoadDisplacementRatio.ToString() + "\n" +
                "FAL_LoadDisplacementMethod = " + FAL_LoadDisplacementMethod.ToString() + "\n";
            return s;
        }
    }
}
