/*
 * Turns the key/value problem data read from a GiD file into analysis-model objects registered in
 * DataCenter: solution parameter sets, one task and that task's intervals. The dictionary given to
 * the constructor is the only input; CreateSolutionParameters, CreateTask and CreateInterval look
 * keys up in it, leave a setting at its default when its key is absent, and for most enumerated
 * settings fall back to a fixed value with a logged warning when the text is not recognised.
 * CreateTask must succeed before CreateInterval, because intervals are built on amTask and added
 * to it. A problem-level CreateSolutionParameters call (interval id 0) fills
 * lastSolutionParameters, which intervals without their own parameters reuse. The private helpers
 * parse space-separated token lists for fatigue cycles, construction processes and additional load
 * cases.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Gid
{
    /// <summary>
    /// Represents the gid importer.
    /// </summary>
    internal class GidProblemData : GidImport
    {
        /// <summary>
        /// Task built by CreateTask; CreateInterval builds every interval on it and adds them to
        /// its Intervals, so it must be set before any interval is created.
        /// </summary>
        public AmTask amTask;
        /// <summary>
        /// Holds the first parameter set CreateSolutionParameters creates on this instance; later
        /// calls do not replace it.
        /// </summary>
        AmParameters problemData;
        /// <summary>
        /// Parameter set built by the most recent CreateSolutionParameters call, whether
        /// problem-level or interval-level.
        /// </summary>
        AmParameters solutionParameters;
        /// <summary>
        /// Parameter set handed to intervals that do not define their own; the problem-level call
        /// sets it, and so does CreateInterval after it builds interval-specific parameters.
        /// </summary>
        AmParameters lastSolutionParameters;
        /// <summary>
        /// Raw key/value text from the file. Values stay strings until each setting converts the
        /// ones it needs.
        /// </summary>
        Dictionary<string, string> DataFromFile;

        /// <summary>
        /// Maps a construction-process entry to an action. A missing replacement type means
        /// Inactivate, whatever the reset flag. Equal types give Activate, or Reset when the flag
        /// is set. Different types give ChangeElementType, or ChangeElementTypeAndReset when the
        /// flag is set. Example: base "A", other "B", reset false gives ChangeElementType; base
        /// "A", other null, reset true gives Inactivate.
        /// </summary>
        public static ConstructionProcessType GetAction(ElementType baseElementType, ElementType anotherElementType, bool reset)
        {
            // Checked first, so a null replacement never reaches the type comparisons below.
            if (anotherElementType == null)
            {
                return ConstructionProcessType.Inactivate;
            }
            if (baseElementType == anotherElementType && !reset)
            {
                return ConstructionProcessType.Activate;
            }
            if (baseElementType == anotherElementType & reset)
            {
                return ConstructionProcessType.Reset;
            }
            if (baseElementType != anotherElementType && !reset)
            {
                return ConstructionProcessType.ChangeElementType;
            }
            // Only reached when the types differ and reset is true, because every other
            // combination returned earlier.
            return ConstructionProcessType.ChangeElementTypeAndReset;
        }

        /// <summary>
        /// Keeps a reference to the caller's dictionary; the instance reads from it and never
        /// writes to it.
        /// </summary>
        public GidProblemData(Dictionary<string, string> dataFromFile) 
        {
            this.DataFromFile = dataFromFile;
        }
        /// <summary>
        /// Builds a fresh AmParameters from the dictionary, registers it in DataCenter and returns
        /// true on every path. intervalId 0 means the problem-level set; a positive id means a set
        /// that a specific interval asked for.
        /// </summary>
        public bool CreateSolutionParameters(int intervalId = 0)
        {
            solutionParameters = new AmParameters();
            solutionParameters.AutomaticName = false;
            // The name base shows where the set came from, for example "From interval 3". The
            // existing parameter names are passed so a name already in use is avoided.
            if (intervalId > 0)
            {
                solutionParameters.Name = NamesHelper.GetSuitableName(
                    $"From interval {intervalId}",
                    DataCenter.Instance.AmParameters.Select(c => c.Name));
            }
            else
            {
                solutionParameters.Name = NamesHelper.GetSuitableName(
                    $"From problem data",
                    DataCenter.Instance.AmParameters.Select(c => c.Name));
            }
            string conv_1;   
            // Only "Newton-Raphson" and "Arc-Length" are recognised. Any other text also selects
            // Newton-Raphson but logs a warning, and a missing key leaves the default method.
            if(DataFromFile.TryGetValue("method", out conv_1))
            {
                if(conv_1 == "Newton-Raphson")
                    solutionParameters.SolutionMethod = SolutionMethod.NewtonRaphson;
                else if (conv_1 == "Arc-Length")
                    solutionParameters.SolutionMethod = SolutionMethod.ArcLength;
                else
                {
                    solutionParameters.SolutionMethod = SolutionMethod.NewtonRaphson;
                    ActiveState.Log.Warning($"Unknown solution method \"{conv_1}\"", $"The solution method was set to \"Newton-Raphson\".");
                }
            }
            string conv_2;
            if (DataFromFile.TryGetValue("displacement_error", out conv_2))
            {
                // The four main convergence criteria are filled in this order: displacement,
                // residual, absolute residual, energy.
                solutionParameters.ConvergenceMainCriteria_1 = ConvertToDouble(conv_2);
            }
            string conv_3;
            if (DataFromFile.TryGetValue("residual_error", out conv_3))
            {
                solutionParameters.ConvergenceMainCriteria_2 = ConvertToDouble(conv_3);
            }
            string conv_4;
            if (DataFromFile.TryGetValue("absolute_residual_error", out conv_4))
            {
                solutionParameters.ConvergenceMainCriteria_3 = ConvertToDouble(conv_4);
            }
            string conv_5;
            if (DataFromFile.TryGetValue("energy_error", out conv_5))
            {
                solutionParameters.ConvergenceMainCriteria_4 = ConvertToDouble(conv_5);
            }
            string conv_6;
            if (DataFromFile.TryGetValue("negligible_size_relative", out conv_6))
            {
                solutionParameters.NegligibleSizeRelative = ConvertToDouble(conv_6);
            }
            string conv_7;
            if (DataFromFile.TryGetValue("activate_negligible_size_absolute", out conv_7))
            {
                // Only the exact text "1" selects Absolute. Any other value, "0" included, selects
                // Relative.
                solutionParameters.NegligibleSizeType = conv_7 == "1" ? NegligibleSizeType.Absolute : NegligibleSizeType.Relative;
            }
            string conv_8;
            if (DataFromFile.TryGetValue("negligible_size_absolute", out conv_8))
            {
                solutionParameters.NegligibleSizeAbsolute = ConvertToDouble(conv_8);
            }
            string conv_9;
            if (DataFromFile.TryGetValue("iteration_limit", out conv_9))
            {
                // Read before best_iteration_min_id further down, because BestIterationSearchRange
                // is derived from this value.
                solutionParameters.IterationLimit = ConvertToInt(conv_9);
            }
            string conv_10;
            if (DataFromFile.TryGetValue("optimize_band_width", out conv_10))
            {
                // Unknown band-width optimisation text falls back to Sloan with a warning.
                if(conv_10 == "Sloan")
                    solutionParameters.OptimizationAlgorithm = OptimizationAlgorithm.Sloan;
                else if(conv_10 == "Gibbs-Poole")
                    solutionParameters.OptimizationAlgorithm = OptimizationAlgorithm.GibbsPoole;
                else
                {
                    solutionParameters.OptimizationAlgorithm = OptimizationAlgorithm.Sloan;
                    ActiveState.Log.Warning($"Unknown optimization algorithm \"{conv_10}\"", $"The optimization algorithm was set to \"Sloan\".");
                }
            }
            string conv_11;
            if (DataFromFile.TryGetValue("stiffness_type", out conv_11))
            {
                // The stiffness type sets three linked properties together. Elastic means an
                // elastic predictor updated each step with modified Newton-Raphson; Tangent means
                // a tangential predictor updated each iteration with full Newton-Raphson. Unknown
                // text gets the elastic combination.
                if (conv_11 == "Elastic_Predictor")
                {
                    solutionParameters.PredictorType = PredictorType.Elastic;
                    solutionParameters.UpdateStrategy = UpdateStrategy.EachStep;
                    solutionParameters.SolutionMethodSubtype = SolutionMethodSubtype.ModifiedNR;
                }
                else if (conv_11 == "Tangent_Predictor")
                {
                    solutionParameters.PredictorType = PredictorType.Tangential;
                    solutionParameters.UpdateStrategy = UpdateStrategy.EachIteration;
                    solutionParameters.SolutionMethodSubtype = SolutionMethodSubtype.FullNR;
                }
                else
                {
                    solutionParameters.PredictorType = PredictorType.Elastic;
                    solutionParameters.UpdateStrategy = UpdateStrategy.EachStep;
                    solutionParameters.SolutionMethodSubtype = SolutionMethodSubtype.ModifiedNR;
                    ActiveState.Log.Warning($"Unknown predictor type \"{conv_11}\"", $"The predictor type was set to Elastic.");
                }
            }
            string conv_12;
            if (DataFromFile.TryGetValue("solver", out conv_12))
            {
                // Six solver names are matched exactly, case included, so "pardiso" would not
                // match and would fall back to PARDISO with a warning.
                if(conv_12 == "LU")
                    solutionParameters.LinearSolver = LinearSolverType.LU;
                else if (conv_12 == "PARDISO")
                    solutionParameters.LinearSolver = LinearSolverType.PARDISO;
                else if (conv_12 == "ICCG")
                    solutionParameters.LinearSolver = LinearSolverType.ICCG;
                else if (conv_12 == "DCG")
                    solutionParameters.LinearSolver = LinearSolverType.DCG;
                else if (conv_12 == "DCGN")
                    solutionParameters.LinearSolver = LinearSolverType.DCGN;
                else if (conv_12 == "LUCN")
                    solutionParameters.LinearSolver = LinearSolverType.LUCN;
                else
                {
                    solutionParameters.LinearSolver = LinearSolverType.PARDISO;
                    ActiveState.Log.Warning($"Unknown linear solver \"{conv_12}\"", $"The linear solver was set to \"PARDISO\".");
                }
            }
            string conv_13;
            if (DataFromFile.TryGetValue("solver_iter_limit", out conv_13))
            {
                solutionParameters.SolverIterationLimit= ConvertToInt(conv_13);
            }
            string conv_14;
            if (DataFromFile.TryGetValue("extend_accuracy_factor", out conv_14))
            {
                solutionParameters.ExtendAccuracyFactor = ConvertToDouble(conv_14);
            }
            string conv_15;
            if (DataFromFile.TryGetValue("pardiso_required_accuracy", out conv_15))
            {
                solutionParameters.PardisoRequiredAccuracy = ConvertToDouble(conv_15);
            }
            string conv_16;
            if (DataFromFile.TryGetValue("line-search_method", out conv_16))
            {
                // The line-search flag, like the other 0/1 flags here, is true only for the exact
                // string "1".
                solutionParameters.UseLineSearch = conv_16 == "1" ? true : false;
            }
            string conv_17;
            if (DataFromFile.TryGetValue("line_search_with_iterations", out conv_17))
            {
                // Unrecognised text selects WithIterations and logs a warning.
                if (conv_17 == "Line_Search_With_Iterations")
                    solutionParameters.LineSearchIteration = LineSearchIterationsUsage.WithIterations;
                else if(conv_17 == "Line_Search_Without_Iterations")
                    solutionParameters.LineSearchIteration = LineSearchIterationsUsage.WithoutIterations;
                else
                {
                    solutionParameters.LineSearchIteration = LineSearchIterationsUsage.WithIterations;
                    ActiveState.Log.Warning($"Unknown line search iterations \"{conv_17}\"", $"The line search iterations was set to \"With Iterations\".");
                }
            }
            string conv_18;
            if (DataFromFile.TryGetValue("unbalanced_energy_limit", out conv_18))
            {
                solutionParameters.UnbalancedEnergyLimit = ConvertToDouble(conv_18);
            }
            string conv_19;
            if (DataFromFile.TryGetValue("line_search_iteration_limit", out conv_19))
            {
                solutionParameters.LineSearchIterationLimit = ConvertToInt(conv_19);
            }
            string conv_20;
            if (DataFromFile.TryGetValue("minimum_eta", out conv_20))
            {
                solutionParameters.MinimumEta = ConvertToDouble(conv_20);
            }
            string conv_21;
            if (DataFromFile.TryGetValue("maximum_eta", out conv_21))
            {
                solutionParameters.MaximumEta = ConvertToDouble(conv_21);
            }
            string conv_22;
            if (DataFromFile.TryGetValue("conditional_break_criteria", out conv_22))
            {
                // The conditional break flag only switches the custom step and iteration criteria
                // below on or off. Those criteria are read whether or not the flag is set.
                solutionParameters.UseCustomBreakCriteria = conv_22 == "1" ? true : false;
            }
            string conv_23;
            if (DataFromFile.TryGetValue("step_stop_displacement", out conv_23))
            {
                // Step and iteration stop criteria come in pairs, numbered 1 to 4 in the same
                // order as the main criteria: displacement, residual, absolute residual, energy.
                solutionParameters.ConvergenceStepCriteria_1 = ConvertToDouble(conv_23);
            }
            string conv_24;
            if (DataFromFile.TryGetValue("iter_stop_displacement", out conv_24))
            {
                solutionParameters.ConvergenceIterCriteria_1 = ConvertToDouble(conv_24);
            }
            string conv_25;
            if (DataFromFile.TryGetValue("step_stop_residual", out conv_25))
            {
                solutionParameters.ConvergenceStepCriteria_2 = ConvertToDouble(conv_25);
            }
            string conv_26;
            if (DataFromFile.TryGetValue("iter_stop_residual", out conv_26))
            {
                solutionParameters.ConvergenceIterCriteria_2 = ConvertToDouble(conv_26);
            }
            string conv_27;
            if (DataFromFile.TryGetValue("absolute_step_stop_residual", out conv_27))
            {
                solutionParameters.ConvergenceStepCriteria_3 = ConvertToDouble(conv_27);
            }
            string conv_28;
            if (DataFromFile.TryGetValue("absolute_iter_stop_residual", out conv_28))
            {
                solutionParameters.ConvergenceIterCriteria_3 = ConvertToDouble(conv_28);
            }
            string conv_29;
            if (DataFromFile.TryGetValue("step_stop_energy", out conv_29))
            {
                solutionParameters.ConvergenceStepCriteria_4 = ConvertToDouble(conv_29);
            }
            string conv_30;
            if (DataFromFile.TryGetValue("iter_stop_energy", out conv_30))
            {
                solutionParameters.ConvergenceIterCriteria_4 = ConvertToDouble(conv_30);
            }
            string conv_31;
            if (DataFromFile.TryGetValue("use_iteration_with_lowest_error", out conv_31))
            {
                solutionParameters.UseIterationWithLowestError = conv_31 == "1" ? true : false;
            }
            string conv_32;
            if (DataFromFile.TryGetValue("use_best_iteration_for_criterion", out conv_32))
            {
                // Each criterion is switched on if its digit appears anywhere in the text. For
                // example "1 3" enables criteria 1 and 3 and disables 2 and 4. Because this is a
                // substring test, "12" enables both 1 and 2.
                solutionParameters.BestIterationForCriteria_1 = conv_32.Contains("1") ? true : false;
                solutionParameters.BestIterationForCriteria_2 = conv_32.Contains("2") ? true : false;
                solutionParameters.BestIterationForCriteria_3 = conv_32.Contains("3") ? true : false;
                solutionParameters.BestIterationForCriteria_4 = conv_32.Contains("4") ? true : false;
            }
            string conv_33;
            if (DataFromFile.TryGetValue("best_iteration_min_id", out conv_33))
            {
                // The file gives the first iteration to search from, while the model stores a
                // range measured back from the iteration limit. With iteration_limit 40 and
                // best_iteration_min_id 30 the range is 40 - 30 = 10. If iteration_limit was
                // absent, the default IterationLimit is used instead.
                solutionParameters.BestIterationSearchRange = solutionParameters.IterationLimit - ConvertToInt(conv_33);
            }
            string conv_34;
            if (DataFromFile.TryGetValue("repeat_no_converged_step", out conv_34))
            {
                solutionParameters.RepeatNoConvergedStep = conv_34 == "1" ? true : false;
            }
            string conv_35;
            if (DataFromFile.TryGetValue("step_load_reduction_allowance", out conv_35))
            {
                // The allowance is an integer count, while the reduction coefficient on the next
                // key is read as a double.
                solutionParameters.StepLoadReductionAllowance = ConvertToInt(conv_35);
            }
            string conv_36;
            if (DataFromFile.TryGetValue("reduce_step_load_coeff", out conv_36))
            {
                solutionParameters.ReduceStepLoadCoeff = ConvertToDouble(conv_36);
            }
            string conv_37;
            if (DataFromFile.TryGetValue("arc-length_method", out conv_37))
            {
                // The four arc-length variants are matched in upper case. Unknown text selects
                // Crisfield with a warning.
                if(conv_37 == "CRISFIELD")
                    solutionParameters.ArcLengthType = ArcLengthType.Crisfield;
                else if(conv_37 == "NORMAL_UPDATE")
                    solutionParameters.ArcLengthType = ArcLengthType.NormalUpdate;
                else if (conv_37 == "CONSISTENTLY_LINEARISED")
                    solutionParameters.ArcLengthType = ArcLengthType.ConsistentlyLinearised;
                else if (conv_37 == "EXPLICIT_ORTHOGONAL")
                    solutionParameters.ArcLengthType = ArcLengthType.ExplicitOrthogonal;
                else
                {
                    solutionParameters.ArcLengthType = ArcLengthType.Crisfield;
                    ActiveState.Log.Warning($"Unknown arc length type \"{conv_37}\"", $"The arc length type was set to \"Crisfield\".");
                }
            }
            string conv_38;
            if (DataFromFile.TryGetValue("arc-length_adjustment_method", out conv_38))
            {
                // The conservative variants are told apart only by their "1/2" and "1/4" suffixes,
                // so the whole string must match exactly.
                if (conv_38 == "ARC_LENGTH_CONSTANT")
                    solutionParameters.ArcLengthOptimization = ArcLengthOptimization.Constant;
                else if(conv_38 == "ARC_LENGTH_VARIABLE_CONSERVATIVE_1/2")
                    solutionParameters.ArcLengthOptimization = ArcLengthOptimization.VariableConservativeHalf;
                else if (conv_38 == "ARC_LENGTH_VARIABLE_CONSERVATIVE_1/4")
                    solutionParameters.ArcLengthOptimization = ArcLengthOptimization.VariableConservativeQuarter;
                else if (conv_38 == "ARC_LENGTH_VARIABLE_PROGRESSIVE")
                    solutionParameters.ArcLengthOptimization = ArcLengthOptimization.VariableProgressive;
                else
                {
                    solutionParameters.ArcLengthOptimization = ArcLengthOptimization.Constant;
                    ActiveState.Log.Warning($"Unknown arc length optimization \"{conv_38}\"", $"The arc length optimization was set to \"Constant\".");
                }
            }
            string conv_39;
            if (DataFromFile.TryGetValue("arc-length_load-displacement_ratio", out conv_39))
            {
                solutionParameters.LoadDisplacementRatio = ConvertToDouble(conv_39);
            }
            string conv_40;
            if (DataFromFile.TryGetValue("arc-length_load-displacement_adjustment_method", out conv_40))
            {
                // Unknown load-displacement adjustment text selects RatioConstant with a warning.
                if(conv_40 == "LOADING_DISPLACEMENT_RATIO_CONSTANT")
                    solutionParameters.LoadingDisplacement = ArcLengthLoadingDisplacement.RatioConstant;
                else if(conv_40 == "LOADING_DISPLACEMENT_SCALE_CONSTANT")
                    solutionParameters.LoadingDisplacement = ArcLengthLoadingDisplacement.ScaleConstant;
                else if (conv_40 == "LOADING_DISPLACEMENT_BERGAN_CONSTANT")
                    solutionParameters.LoadingDisplacement = ArcLengthLoadingDisplacement.BerganConstant;
                else
                {
                    solutionParameters.LoadingDisplacement = ArcLengthLoadingDisplacement.RatioConstant;
                    ActiveState.Log.Warning($"Unknown loading displacement \"{conv_40}\"", $"The loading displacement was set to \"Ratio constant\".");
                }
            }
            string conv_41;
            if (DataFromFile.TryGetValue("arc-length_optimal_number_of_iterations", out conv_41))
            {
                solutionParameters.ReferenceNumberOfIterations = ConvertToInt(conv_41);
            }
            string conv_42;
            if(DataFromFile.TryGetValue("SetStepLenghtAtNode", out conv_42))
            {
                solutionParameters.StepLengthAtNode = conv_42 == "1" ? true : false;
            }
            string conv_43;
            if (DataFromFile.TryGetValue("step_length_once_node", out conv_43))
            {
                solutionParameters.StepLengthOnceNode = ConvertToInt(conv_43);
            }
            string conv_44;
            if (DataFromFile.TryGetValue("step_length_once_dir", out conv_44))
            {
                // Only upper-case "X", "Y" and "Z" are recognised. Anything else selects x with a
                // warning.
                if (conv_44 == "X")
                    solutionParameters.StepLengthOnceDirection = StepLengthDirection.x;
                else if (conv_44 == "Y")
                    solutionParameters.StepLengthOnceDirection = StepLengthDirection.y;
                else if (conv_44 == "Z")
                    solutionParameters.StepLengthOnceDirection = StepLengthDirection.z;
                else
                {
                    solutionParameters.StepLengthOnceDirection = StepLengthDirection.x;
                    ActiveState.Log.Warning($"Unknown step length once direction \"{conv_44}\"", $"The direction was set to \"x\".");
                }
            }
            string conv_45;
            if (DataFromFile.TryGetValue("step_length_once", out conv_45))
            {
                // Whenever a step length is given, the base step length is forced to Specify.
                solutionParameters.BaseStepLength = ArcLengthBaseStepLength.Specify;
                solutionParameters.StepLength = ConvertToDouble(conv_45);
            }
            // Only the first call fills problemData, so later interval-level sets never replace
            // it.
            if (problemData == null)
            {
                problemData = solutionParameters;
            }
            // Every call registers its set, so each interval that asks for its own parameters adds
            // one more entry to DataCenter.AmParameters.
            DataCenter.Instance.AmParameters.Add(solutionParameters);
            // Interval-level calls (id above 0) leave lastSolutionParameters alone here;
            // CreateInterval assigns it itself once the interval has taken the new set.
            if (intervalId == 0)
            {
                lastSolutionParameters = solutionParameters;
            }
            return true;
        }
        
        /// <summary>
        /// Creates the task whose type matches the project's analysis type, fills its settings and
        /// adds it to DataCenter. It returns false, with an error logged and no task added, when
        /// the type key is missing, unknown or differs from the project's type.
        /// </summary>
        public bool CreateTask()
        {
            string TypeAnalysis;
            // "calculation_analysis" is tried first; "Type_Analysis" is read only when the first
            // key is missing, because || stops at the first success.
            if(DataFromFile.TryGetValue("calculation_analysis", out TypeAnalysis) ||
                DataFromFile.TryGetValue("Type_Analysis", out TypeAnalysis))
            {
                // Lower-casing makes the match case-insensitive, so "Static" and "STATIC" both
                // select the static branch.
                TypeAnalysis = TypeAnalysis.ToLower();
                // The imported type must equal the current project's type. A mismatch stops the
                // import instead of creating a task of another kind.
                AnalysisType currentProjectOption = PreProject.Instance.AnalysisType;
                if (TypeAnalysis == "static")
                {
                    if (currentProjectOption == AnalysisType.Static)
                    {
                        amTask = new AmTaskStatic();
                    }
                    else
                    {
                        ActiveState.Log.Error($"Incorrect analysis type {currentProjectOption}", $"The imported task is Static, change the analysis type to Static or create new Static project and try again.");
                        return false;
                    }
                }
                else if (TypeAnalysis == "dynamic")
                {
                    if (currentProjectOption == AnalysisType.Dynamic)
                    {
                        amTask = new AmTaskDynamic();
                    }
                    else
                    {
                        ActiveState.Log.Error($"Incorrect analysis type {currentProjectOption}", $"The imported task is Dynamic, change the analysis type to Dynamic or create new Dynamic project and try again.");
                        return false;
                    }
                }
                else if(TypeAnalysis == "creep")
                {
                    if(currentProjectOption == AnalysisType.Creep)
                    {
                        amTask = new AmTaskCreep();
                    }
                    else
                    {
                        ActiveState.Log.Error($"Incorrect analysis type {currentProjectOption}", $"The imported task is Creep, change the analysis type to Creep or create new Creep project and try again.");
                        return false;
                    }
                }
                else if (TypeAnalysis == "transport")
                {
                    if (currentProjectOption == AnalysisType.Transport)
                    {
                        amTask = new AmTaskTransport();
                    }
                    else
                    {
                        ActiveState.Log.Error($"Incorrect analysis type {currentProjectOption}", $"The imported task is Transport, change the analysis type to Transport or create new Transport project and try again.");
                        return false;
                    }
                }
                // An analysis type other than the four handled ones is rejected.
                else
                {
                    ActiveState.Log.Error($"Unknown analysis type \"{TypeAnalysis}\"", null);
                    return false;
                }
                amTask.AutomaticName = false;

                string taskName;
                DataFromFile.TryGetValue("taskname", out taskName);
                string title;
                if (DataFromFile.TryGetValue("title", out title))
                {
                    // The name is set only when a title is present; otherwise the task keeps the
                    // name it was created with.
                    amTask.Name = NamesHelper.GetSuitableName(
                     $"Task - {title}",
                     DataCenter.Instance.AmTasks.Select(c => c.Name));
                }

                //Creep.Retardation times per decade
                if (amTask is AmTaskCreep)
                {
                    // The retardation and sample settings exist only on creep tasks, so they are
                    // read only when the created task is one.
                    AmTaskCreep creepTask = amTask as AmTaskCreep;
                    string retard_times;
                    if (DataFromFile.TryGetValue("retard_times_per_decade", out retard_times))
                    {
                        creepTask.RetardationTimesPerDecade = ConvertToInt(retard_times);
                    }
                    string retard_from;
                    if (DataFromFile.TryGetValue("retardation_times_for_execution_times_from", out retard_from))
                    {
                        // Giving an explicit start turns automatic mode off. The same raw text
                        // supplies both the number and its unit through the two helpers.
                        creepTask.RetardationTimesFromAutomatic = false;
                        creepTask.RetardationTimesFrom = ConvertToDouble(retard_from);
                        creepTask.RetardationTimesFromUnit = ExtractUnit(retard_from);
                    }
                    string retard_to;
                    if (DataFromFile.TryGetValue("retardation_times_for_execution_times_to", out retard_to))
                    {
                        creepTask.RetardationTimesToAutomatic = false;
                        creepTask.RetardationTimesTo = ConvertToDouble(retard_to);
                        creepTask.RetardationTimesToUnit = ExtractUnit(retard_to);
                    }
                    string sample_times;
                    if (DataFromFile.TryGetValue("sample_times_per_decade", out sample_times))
                    {
                        creepTask.SampleTimesPerDecade = ConvertToInt(sample_times);
                    }
                }

                string apply_creep;
                if (DataFromFile.TryGetValue("apply_in_creep_materials", out apply_creep))
                {
                    // Unlike the creep block above, this and the following settings apply to every
                    // task type.
                    amTask.ActivateCreepMaterials = apply_creep == "1" ? true : false;
                }
                string num_intervals_hu;
                if (DataFromFile.TryGetValue("number_of_intervals_for_humidity", out num_intervals_hu))
                {
                    amTask.NumberOfIntervalsHumidity = ConvertToInt(num_intervals_hu);
                }
                string num_intervals_te;
                if (DataFromFile.TryGetValue("number_of_intervals_for_temperature", out num_intervals_te))
                {
                    amTask.NumberOfIntervalsTemperature = ConvertToInt(num_intervals_te);
                }
                string restart;
                if (DataFromFile.TryGetValue("restart_of_analysis", out restart))
                {
                    amTask.ActivateRestartAnalysis = restart == "1" ? true : false;
                }
                string stored_step_restart;
                // Only a value ParserHelper can parse is stored; otherwise StoredStepForRestart
                // keeps its default.
                if (DataFromFile.TryGetValue("stored_step_for_restart", out stored_step_restart) && ParserHelper.TryParse(stored_step_restart, out int stored_step))
                {
                    amTask.StoredStepForRestart = stored_step;
                }
                string analysis_start;
                if (DataFromFile.TryGetValue("delete_old_results_at_analysis_start", out analysis_start))
                {
                    // Separate checks, not an else chain: text other than "Delete", "Keep" or
                    // "Ask" leaves the default unchanged and logs no warning.
                    if (analysis_start == "Delete")
                    {
                        amTask.OldResultDeletion = OldResultsDeletion.Delete;
                    }
                    if (analysis_start == "Keep")
                    {
                        amTask.OldResultDeletion = OldResultsDeletion.Keep;
                    }
                    if (analysis_start == "Ask")
                    {
                        amTask.OldResultDeletion = OldResultsDeletion.Ask;
                    }
                }
                // Reached only after a task of the matching type was created, so only successful
                // imports add a task.
                DataCenter.Instance.AmTasks.Add(amTask);
                return true;
            }
            // Reached only when neither type key exists in the dictionary.
            ActiveState.Log.Error("Analysis type not found", null);
            return false;
        }
        /// <summary>
        /// Builds interval id on amTask from the dictionary, wires in load cases, functions and
        /// construction processes, and appends it to amTask.Intervals. amTask must already be set
        /// by a successful CreateTask.
        /// </summary>
        public void CreateInterval(int id)
        {
            AmInterval newInterval = new AmInterval(amTask, id);
            newInterval.AutomaticName = false;

            string name;
            if (DataFromFile.TryGetValue("load_name", out name))
            {
                // The name is checked against the task's existing interval names, for example
                // "Interval 2 - Dead load". Without a load_name key the interval keeps its
                // constructor name.
                newInterval.Name = NamesHelper.GetSuitableName(
                $"Interval {id} - {name}",
                amTask.Intervals.Select(c => c.Name));
            }

            string is_active;
            if (DataFromFile.TryGetValue("interval_is_active", out is_active))
            {
                newInterval.IsActive = is_active == "1" ? true : false;
            }

            string sol_params;
            // With the flag "1" the interval gets a new parameter set named after its id, and that
            // set becomes the one later intervals without their own parameters reuse. Any other
            // value, or a missing key, reuses lastSolutionParameters, which is null if no earlier
            // call produced a set.
            if (DataFromFile.TryGetValue("user_solution_parameters", out sol_params))
            {
                if (sol_params == "1")
                {
                    CreateSolutionParameters(id);
                    newInterval.SetParameters(solutionParameters);
                    lastSolutionParameters = solutionParameters;
                }
                else
                {
                    newInterval.SetParameters(lastSolutionParameters);
                }
            }
            else
            {
                newInterval.SetParameters(lastSolutionParameters);
            }


            string int_time;
            if (DataFromFile.TryGetValue("integration_time_increment", out int_time))
            {
                newInterval.IntegrationTime = ConvertToDouble(int_time);
                // The raw text supplies both the increment value and its unit.
                newInterval.IntegrationTimeUnit = ExtractUnit(int_time);
            }

            // Time definition is on for every analysis type except Static.
            newInterval.ActivateTimeDefinition = (PreProject.Instance.AnalysisType == AnalysisType.Static) ? false : true;
            //GiD setup does not have its own function for time
            newInterval.TimeDefinitionByFunction = false;
            string interval_s_time;
            if (DataFromFile.TryGetValue("interval_starting_time", out interval_s_time))
            {
                // StartTime must be read before the end time, because the duration below is
                // computed from it.
                newInterval.StartTime = ConvertToDouble(interval_s_time);
                newInterval.TimeUnit = ExtractUnit(interval_s_time);
            }
            string interval_e_time;
            if (DataFromFile.TryGetValue("interval_end_time", out interval_e_time))
            {
                double end_time = ConvertToDouble(interval_e_time);
                // The file stores an end time, the model a duration. Start 10 and end 25 give a
                // duration of 15. The unit stored is the start time's; the end time's text
                // supplies only the number.
                newInterval.Duration = end_time - newInterval.StartTime;
            }

            string def_load_hist;
            if (DataFromFile.TryGetValue("define_loading_history", out def_load_hist))
            {
                newInterval.MultiplierDefinitionByFunction = def_load_hist == "1" ? true : false;
                string inc_mul;
                // The multiplier function is built only when the history flag is "1" and the
                // multiplier list is present. It is registered in DataCenter and then
                // UpdateLinkIds is called, after the function is assigned.
                if (newInterval.MultiplierDefinitionByFunction && DataFromFile.TryGetValue("incremental_multiplicators", out inc_mul))
                {
                    AmFunction fnc = CreateFunction($"Function_for_Multiplier_{id}", inc_mul, "Local step index", null, "Step multiplier");
                    newInterval.FunctionForMultiplier = fnc;
                    DataCenter.Instance.AmFunctions.Add(fnc);
                    newInterval.UpdateLinkIds();
                }
            }

            string num_load_st;
            if (DataFromFile.TryGetValue("number_of_load_steps", out num_load_st))
            {
                newInterval.NumberOfSteps = ConvertToInt(num_load_st);
            }

            string multiplier;
            if (DataFromFile.TryGetValue("interval_multiplier", out multiplier))
            {
                newInterval.IntervalMultiplier = ConvertToDouble(multiplier);
            }

            string store_data;
            if (DataFromFile.TryGetValue("store_data_for_this_interval_steps", out store_data))
            {
                if (store_data == "SAVE_ALL")
                {
                    newInterval.SavingMode = SavingMode.SaveAll;
                }
                else if (store_data == "SAVE_EACH_Nth_PLUS_LAST_ONE")
                {
                    newInterval.SavingMode = SavingMode.SaveEachNthPlusLastOne;
                }
                else if (store_data == "SAVE_LAST_ONE")
                {
                    newInterval.SavingMode = SavingMode.SaveLastOne;
                }
                else if (store_data == "WITHOUT_SAVING")
                {
                    newInterval.SavingMode = SavingMode.WithoutSaving;
                }
                else
                {
                    newInterval.SavingMode = SavingMode.SaveAll;
                    ActiveState.Log.Warning($"Unknown saving mode \"{store_data}\"", $"The saving mode was set to save all.");
                }
            }

            string nth_step_to_store;
            if (DataFromFile.TryGetValue("nth_step_to_store", out nth_step_to_store))
            {
                newInterval.NthStepToSave = ConvertToInt(nth_step_to_store);
            }

            //-----------------------
            //load cases

            foreach(AmLoadCase loadCase in GetLoadCases(id))
            {
                // Each load case returned for this interval id is added active with multiplier 1,
                // before any additional load cases.
                AmIntervalLoadCase intervalLoadCase = new AmIntervalLoadCase(newInterval, loadCase);
                intervalLoadCase.IsActive = true;
                intervalLoadCase.Multiplier = 1;
                //All Load cases will be active from the beginning
                newInterval.IntervalLoadCases.Add(intervalLoadCase);
            }
            //-----------------------

            string add_load_sets;
            // Additional load cases are read only when the flag is exactly "1" and the load_cases
            // list exists. They are appended after the default load cases.
            if (DataFromFile.TryGetValue("add_aditional_load_cases", out add_load_sets))
            {
                if (add_load_sets == "1")
                {
                    string load_cases;
                    if (DataFromFile.TryGetValue("load_cases", out load_cases))
                    {
                        ObservableCollection<AmIntervalLoadCase> additional = SetAdditionalLoadCase(load_cases, newInterval);
                        if (additional != null)
                        {
                            foreach(AmIntervalLoadCase load in additional)
                            {
                                newInterval.IntervalLoadCases.Add(load);
                            }
                        }
                    }
                }
            }

            string fat_int_type;
            if (DataFromFile.TryGetValue("fatigue_interval", out fat_int_type))
            {
                // Five fatigue modes are recognised. Unknown text selects No with a warning, and a
                // missing key leaves FatigueInterval at its initial value.
                if (fat_int_type == "NO")
                {
                    newInterval.FatigueInterval = FatigueInterval.No;
                }
                else if (fat_int_type == "RESET_AND_CALCULATE")
                {
                    newInterval.FatigueInterval = FatigueInterval.ResetAndCalculate;
                }
                else if (fat_int_type == "CALCULATE")
                {
                    newInterval.FatigueInterval = FatigueInterval.Calculate;
                }
                else if (fat_int_type == "APPLY")
                {
                    newInterval.FatigueInterval = FatigueInterval.Apply;
                }
                else if (fat_int_type == "AUTOMATIC")
                {
                    newInterval.FatigueInterval = FatigueInterval.Automatic;
                }
                else
                {
                    newInterval.FatigueInterval = FatigueInterval.No;
                    ActiveState.Log.Warning($"Unknown fatigue interval type \"{fat_int_type}\"", $"The fatigue interval type was set to \"No\".");
                }
            }
            // All fatigue details are skipped when the mode is No, including when an unknown mode
            // was mapped to No above.
            if(newInterval.FatigueInterval != FatigueInterval.No)
            {
                string num_of_fat_cyc;
                if (DataFromFile.TryGetValue("number_of_fatigue_cycles", out num_of_fat_cyc))
                {
                    newInterval.NumberOfFatigueCycles = ConvertToInt(num_of_fat_cyc);
                }

                string fat_cod_load;
                if (DataFromFile.TryGetValue("fatigue_cod_load_coeff", out fat_cod_load))
                {
                    newInterval.FatigueCodLoadCoeff = ConvertToDouble(fat_cod_load);
                }

                string cycles_sub;
                // A cycles function is built for every fatigue mode except Automatic. It is
                // registered in DataCenter, followed by UpdateLinkIds.
                if (newInterval.FatigueInterval != FatigueInterval.Automatic)
                {
                    if (DataFromFile.TryGetValue("cycles_in_substeps", out cycles_sub))
                    {
                        AmFunction fnc = CreateFunctionForCycles(cycles_sub, newInterval.Id);
                        newInterval.FunctionForCycles = fnc;
                        DataCenter.Instance.AmFunctions.Add(fnc);
                        newInterval.UpdateLinkIds();
                    }
                }

                string num_st_load;
                if (DataFromFile.TryGetValue("num_step_load", out num_st_load))
                {
                    newInterval.NumStepLoad = ConvertToInt(num_st_load);
                }

                string num_st_app;
                if (DataFromFile.TryGetValue("num_step_apply", out num_st_app))
                {
                    newInterval.NumStepApply = ConvertToInt(num_st_app);
                }

                string num_st_unl;
                if (DataFromFile.TryGetValue("num_step_unload", out num_st_unl))
                {
                    newInterval.NumStepUnload = ConvertToInt(num_st_unl);
                }
                string fat_app;
                if (DataFromFile.TryGetValue("fatigue_apply", out fat_app))
                {
                    // Unknown apply text selects Bottom with a warning.
                    if (fat_app == "BOTTOM")
                    {
                        newInterval.FatigueApply = FatigueMode.Bottom;
                    }
                    else if (fat_app == "TOP")
                    {
                        newInterval.FatigueApply = FatigueMode.Top;
                    }
                    else
                    {
                        newInterval.FatigueApply = FatigueMode.Bottom;
                        ActiveState.Log.Warning($"Unknown fatigue apply type \"{fat_app}\"", $"The fatigue apply type was set to \"Bottom\".");
                    }
                }
            }
            string eigen;
            if (DataFromFile.TryGetValue("calculate_eigenvalues-vectors", out eigen))
            {
                // This flag uses "1" for true, while the Sturm and normalisation options below
                // expect "YES".
                newInterval.Eigenvalue = eigen == "1" ? true : false;
            }
            // The eigen settings are read only when the eigenvalue flag ends up true.
            if (newInterval.Eigenvalue)
            {
                string num_eigenvalues;
                if (DataFromFile.TryGetValue("number_of_eigenvals", out num_eigenvalues))
                {
                    newInterval.NumberOfEigenvalues = ConvertToInt(num_eigenvalues);
                }

                string max_eig_err;
                if (DataFromFile.TryGetValue("max_eigenval_error", out max_eig_err))
                {
                    newInterval.MaxEigenvalError = ConvertToDouble(max_eig_err);
                }

                string max_iter;
                if (DataFromFile.TryGetValue("max_number_of_subspace_iterations", out max_iter))
                {
                    newInterval.MaxNumberSubspaceIterations = ConvertToInt(max_iter);
                }

                string sturm;
                if (DataFromFile.TryGetValue("sturm_sequence_check", out sturm))
                {
                    // Any value other than the exact "YES" gives false.
                    newInterval.SturmSequence = sturm == "YES" ? true : false;
                }

                string max_jac_it;
                if (DataFromFile.TryGetValue("max_number_of_jacobi_iterations", out max_jac_it))
                {
                    newInterval.MaxNumberJacobiIterations = ConvertToInt(max_jac_it);
                }

                string proj_vec;
                if (DataFromFile.TryGetValue("number_of_projection_vecs", out proj_vec))
                {
                    newInterval.NumberProjectionVectors = ConvertToInt(proj_vec);
                }

                string norm_eigenvec;
                if (DataFromFile.TryGetValue("normalize_eigenvectors", out norm_eigenvec))
                {
                    newInterval.NormalizeEigenvectors = norm_eigenvec == "YES" ? true : false;
                }


                string shift;
                if (DataFromFile.TryGetValue("shift_eigenvalues", out shift))
                {
                    newInterval.ShiftEigenvalues = ConvertToDouble(shift);
                }
            }

            string show_mat_act;
            if (DataFromFile.TryGetValue("show_material_activity", out show_mat_act))
            {
                // Material activity is enabled only by the exact string "1".
                newInterval.ConstructionProcess = show_mat_act == "1" ? true : false;
            }

            string mat_act_step;
            // The construction-process list is parsed only when material activity is enabled and
            // its key is present.
            if(newInterval.ConstructionProcess)
            {
                if (DataFromFile.TryGetValue("material_activity_step", out mat_act_step))
                {
                    newInterval.ConstructionProcesses = SetConstructionProcess(mat_act_step, newInterval);
                }
            }
            // The interval is added to the task only after every setting, load case and function
            // has been attached.
            amTask.Intervals.Add(newInterval);
        }

        /// <summary>
        /// Turns a token list into a function of cycle counts over substep indices. Token 1 is the
        /// count, and the values start at token 2. For "x 3 10 20 30" the horizontal series becomes
        /// 1, 2, 3 and the vertical series 10, 20, 30. If the count does not parse, the function is
        /// returned with both series empty.
        /// </summary>
        private AmFunction CreateFunctionForCycles(string data, int id)
        {
            // The name joins ElementTypes.NextId with the interval id. If NextId is 7 and id is 3,
            // the name is "7_Function_for_Cycles_3".
            AmFunction func = new AmFunction($"{DataCenter.Instance.ElementTypes.NextId}" + $"_Function_for_Cycles_{id}");
            // The default values are cleared so that only the parsed points remain in the series.
            func.HorizontalSeries.Values.Clear();
            func.VerticalSeries[0].Name = "Number of cycles";
            func.VerticalSeries[0].Values.Clear();
            func.HorizontalSeries.MustBeMonotone = false;
            // Splitting on single spaces keeps token positions fixed, so the first token is
            // skipped and the count is always read from index 1.
            string[] splitLine = data.Split(' ');
            int count;
            if (ParserHelper.TryParse(splitLine[1], out count))
            {

                for (int i = 0; i < count; i++)
                {
                    func.HorizontalSeries.Values.Add(i + 1);
                    double cycle = ConvertToDouble(splitLine[i + 2]);
                    func.VerticalSeries[0].Values.Add(cycle);
                }
            }
            return func;
        }

        /// <summary>
        /// Parses material-activity groups of four tokens: element type name, replacement name,
        /// reset flag and the step before which the change happens. It returns one construction
        /// process per group whose first name matches a known element type.
        /// </summary>
        private ObservableCollection<AmIntervalConstructionProcess> SetConstructionProcess(string data, AmInterval interval)
        {
            ObservableCollection<AmIntervalConstructionProcess> constProc = new ObservableCollection<AmIntervalConstructionProcess>();
            string[] splitData = Regex.Split(data, @" (?![^{]*\})"); //" " do not split in "{" when " " is in "{}" for example: " {material1 }"
            for (int j = 0; j < splitData.Length; j++)
            {
                // Braces are stripped only from tokens that contain both, so "{mat 1}" becomes the
                // name "mat 1" with its inner space kept.
                if(splitData[j].Contains("{") && splitData[j].Contains("}"))
                {
                    splitData[j] = splitData[j].Replace("{", string.Empty);
                    splitData[j] = splitData[j].Replace("}", string.Empty);
                }
            }

            int count;
            // Token 1 bounds the loop index, and groups start at index 2 in steps of four. With
            // count 10, groups begin at indices 2 and 6. Tokens "x 10 A B 0 1 C D 1 2" give A→B
            // without reset before step 1, and C→D with reset before step 2.
            if (ParserHelper.TryParse(splitData[1], out count))
            {
                for (int i = 2; i < count; i += 4)
                {
                    // Names are matched exactly; if several element types share a name, the first
                    // one found is used.
                    ElementType mat = DataCenter.Instance.ElementTypes.Where(e => e.Name == splitData[i]).FirstOrDefault();
                    if(mat != null)
                    {
                        AmIntervalConstructionProcess constructionProcess = new AmIntervalConstructionProcess(interval, mat);
                        // An unknown replacement name gives null, which GetAction turns into
                        // Inactivate.
                        ElementType anotherMat = DataCenter.Instance.ElementTypes.Where(e => e.Name == splitData[i+1]).FirstOrDefault();
                        bool reset = splitData[i+2] == "1" ? true : false;
                        ConstructionProcessType action = GetAction(mat, anotherMat, reset);
                        constructionProcess.Action = action;
                        constructionProcess.AnotherElementType = anotherMat;
                        constructionProcess.DoBeforeStep = ConvertToInt(splitData[i + 3]);
                        constProc.Add(constructionProcess);
                    }
                    else
                    {
                        // A group with an unknown first name is logged and skipped, and the loop
                        // continues with the next group.
                        ActiveState.Log.Error("Error loading construction process (material activity)", $"Unknown material \"{splitData[i]}\".");
                    }
                }
            }
            return constProc;
        }

        /// <summary>
        /// Parses additional load cases in groups of five tokens: load-case id, multiplier, first
        /// step, last step and creep-fixed flag. Token 1 bounds the loop index, and groups start at
        /// index 2.
        /// </summary>
        private ObservableCollection<AmIntervalLoadCase> SetAdditionalLoadCase(string data, AmInterval interval)
        {
            ObservableCollection<AmIntervalLoadCase> addLoadCases = new ObservableCollection<AmIntervalLoadCase>();
            // Trimming first keeps a leading space from shifting the count and groups to other
            // token indexes.
            string[] splitLine = data.Trim().Split(' ');
            int count;
            if (ParserHelper.TryParse(splitLine[1], out count))
            {            
                for (int i = 2; i < count; i += 5)
                {
                    int id = ConvertToInt(splitLine[i]);
                    // Ids above 510000 are reduced by that amount before lookup, so 510003 becomes
                    // 3, while 3 stays 3.
                    if(id > 510000)
                    {
                        id -= 510000;
                    }
                    bool apply_in_creep = splitLine[i + 4] == "1" ? true : false;
                    // Every load case whose ImportedId matches produces its own interval entry, so
                    // one id can add several entries.
                    var List = DataCenter.Instance.AmLoadCases.Where(lc => lc.ImportedId == id).ToList();
                    if(List.Count()>0)
                    {
                        foreach(AmLoadCase l in List)
                        {
                            AmIntervalLoadCase loadCase = new AmIntervalLoadCase(interval, l);
                            // The multiplier is read with the ConvertToDouble helper used elsewhere.
                            loadCase.Multiplier = ConvertToDouble(splitLine[i + 1]);
                            string num_steps = splitLine[i + 2] + "-" + splitLine[i + 3];
                            // The range "1-9999" is stored as empty step text; any other range is
                            // kept as "from-to", for example "2-5".
                            loadCase.StepNumbersText = num_steps == "1-9999" ? "" : num_steps;
                            addLoadCases.Add(loadCase);

                            //Creep behaviour for increment load
                            if (PreProject.Instance.AnalysisType == AnalysisType.Dynamic || PreProject.Instance.AnalysisType == AnalysisType.Creep)
                            {
                                if (l.ApplyInAllSubsteps && !apply_in_creep)
                                {
                                    ActiveState.Log.Warning($"Incorrect \"Creep Fixed\" value in interval \"{l.Name}\".", "Value \"Creep Fixed\" is 0 (increment) but load case is fixed.");
                                }
                                else if (!l.ApplyInAllSubsteps & apply_in_creep)
                                {
                                    ActiveState.Log.Warning($"Incorrect \"Creep Fixed\" value in interval \"{l.Name}\".", "Value \"Creep Fixed\" is 1 (fixed) but load case is increment.");
                                }
                            }
                        }
                    }
                    else
                    {
                        // An id with no matching load case is logged as an error, and parsing
                        // continues with the next group.
                        ActiveState.Log.Error("Error loading additional load case", $"Unknown load case with id={id}.");
                    }
                }
            }
            // Returns the collection even when nothing matched or the count did not parse; in
            // those cases it is empty.
            return addLoadCases;
        }
    }
}
