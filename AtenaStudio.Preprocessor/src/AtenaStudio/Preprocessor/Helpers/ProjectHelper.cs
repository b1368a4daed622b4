/*
 * Resets the preprocessor to an empty project and builds script text that recreates the project's
 * default items. ClearAll works through the application's singleton managers in a fixed order. It
 * can keep messages, logs and project settings, and then adds default items according to whether
 * the analysis type changed. GenerateScriptForDefaultItems turns a flag filter into script lines,
 * each produced by a command's ToScript, for a default layer, six solution parameter sets and up
 * to three load cases. The private helper writes the create-and-edit lines that every parameter
 * set shares.
 */
using System;
using System.Text;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Helpers
{
    public static class ProjectHelper
    {
        #region Methods

        /// <summary>
        /// With exceptMessageCenter set to true, messages and log entries survive the reset. With
        /// clearProjectSettings set to false, the project settings survive, and so does the
        /// analysis type.
        /// </summary>
        public static void ClearAll(bool exceptMessageCenter = false, bool clearProjectSettings = true)
        {
            T3dManager.Instance.DisposeAll();
            DataCenter.Instance.Clear(false, true);
            PreWindowManager.Instance.Clear();
            T3dGlobalOptions.Instance.SetDefault();
            // The analysis type is read before the settings may be reset, so the check at the end
            // can tell whether SetDefault changed it.
            var analysisType = ProjectSettings.Instance.AnalysisType;
            if (clearProjectSettings)
                ProjectSettings.Instance.SetDefault(false);

            // Messages and logs are cleared together; neither one is cleared without the other.
            if (!exceptMessageCenter)
            {
                MessageCenter.Instance.Clear();
                LoggingCenter.Instance.Clear();
            }

            // Script history is cleared before the script manager is initialized again, and
            // undo/redo is emptied next, so no earlier command can be replayed or undone into the
            // new empty project.
            ScriptManager.Instance.ClearHistory();
            ScriptManager.Instance.Initialize();
            UndoRedo.Instance.ClearAll();

            // The project and the id counters are reset only after all data holders are emptied,
            // and before default items are added below.
            PreProject.Instance.SetDefault();
            CcGlobals.ResetIds();

            // When the type is unchanged, full default items are added. This is the case whenever
            // clearProjectSettings is false, or when SetDefault leaves the type as it was. When
            // the type changed, only the default layer is added.
            if (analysisType == ProjectSettings.Instance.AnalysisType)
                DataHelper.AddDefaultItemsToDataCenter(true);
            else
                DataHelper.AddDefaultLayer();
        }
        
        /// <summary>
        /// Appends three lines for one parameter set: its create command, then edits of
        /// SolutionMethod and Description. Each edit is a tuple of target object, property name and
        /// new value. The create line comes first, so a replayed script creates the set before it
        /// edits it.
        /// </summary>
        private static void addCommonScriptForAmParameters(AmParameters parameters, StringBuilder script)
        {
            script.AppendLine(SolutionParametersCreateCommand.Instance.ToScript(parameters));
            script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.SolutionMethod), parameters.SolutionMethod)));
            script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.Description), parameters.Description)));
        }

        /// <summary>
        /// Each flag in the filter is tested on its own, and the sections always come out in the
        /// order layer, solution parameters, load cases. A filter with no matching flags returns an
        /// empty string. For example, Layer combined with LoadCases gives the layer lines followed
        /// directly by the load-case lines.
        /// </summary>
        public static string GenerateScriptForDefaultItems(DefaultItemsEnum defaultItemsFilter)
        {
            var script = new StringBuilder();
            if (defaultItemsFilter.HasFlag(DefaultItemsEnum.Layer))
            {
                var layer = DataHelper.CreateDefaultLayer();
                script.AppendLine(RootLayerAddCommand.Instance.ToScript(layer));
                // After the layer is added, a separate edit line marks it active. Replaying the
                // script therefore leaves the default layer active.
                script.AppendLine(LayerEditCommand.Instance.ToScript(new Tuple<Layer, string, object>(layer, nameof(Layer.IsActive), true)));
            }

            if (defaultItemsFilter.HasFlag(DefaultItemsEnum.SolutionParameters))
            {
                // Sets 1 and 2 emit only the common create, method and description lines.
                var parameters = DataHelper.CreateAmParameters1();
                addCommonScriptForAmParameters(parameters, script);

                // The variable is reused for each set. Every extra edit line must follow that
                // set's common lines and come before the next set is created.
                parameters = DataHelper.CreateAmParameters2();
                addCommonScriptForAmParameters(parameters, script);

                // Set 3 adds edits for iteration limit, custom break criteria and convergence
                // criteria 2 and 3.
                parameters = DataHelper.CreateAmParameters3();
                addCommonScriptForAmParameters(parameters, script);
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.IterationLimit), parameters.IterationLimit)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.UseCustomBreakCriteria), parameters.UseCustomBreakCriteria)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.ConvergenceStepCriteria_2), parameters.ConvergenceStepCriteria_2)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.ConvergenceStepCriteria_3), parameters.ConvergenceStepCriteria_3)));

                // Set 4 follows set 3's pattern and adds arc-length type and optimization edits
                // before the break criteria.
                parameters = DataHelper.CreateAmParameters4();
                addCommonScriptForAmParameters(parameters, script);
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.IterationLimit), parameters.IterationLimit)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.ArcLengthType), parameters.ArcLengthType)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.ArcLengthOptimization), parameters.ArcLengthOptimization)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.UseCustomBreakCriteria), parameters.UseCustomBreakCriteria)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.ConvergenceStepCriteria_2), parameters.ConvergenceStepCriteria_2)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.ConvergenceStepCriteria_3), parameters.ConvergenceStepCriteria_3)));

                // Set 5 adds a line-search edit, and it ends with a solution-method subtype edit.
                parameters = DataHelper.CreateAmParameters5();
                addCommonScriptForAmParameters(parameters, script);
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.IterationLimit), parameters.IterationLimit)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.UseLineSearch), parameters.UseLineSearch)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.UseCustomBreakCriteria), parameters.UseCustomBreakCriteria)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.ConvergenceStepCriteria_2), parameters.ConvergenceStepCriteria_2)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.ConvergenceStepCriteria_3), parameters.ConvergenceStepCriteria_3)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.SolutionMethodSubtype), parameters.SolutionMethodSubtype)));

                // Set 6 has the most edits of the six. It combines set 4's arc-length edits with
                // set 5's line-search and subtype edits.
                parameters = DataHelper.CreateAmParameters6();
                addCommonScriptForAmParameters(parameters, script);
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.IterationLimit), parameters.IterationLimit)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.ArcLengthType), parameters.ArcLengthType)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.ArcLengthOptimization), parameters.ArcLengthOptimization)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.UseLineSearch), parameters.UseLineSearch)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.UseCustomBreakCriteria), parameters.UseCustomBreakCriteria)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.ConvergenceStepCriteria_2), parameters.ConvergenceStepCriteria_2)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.ConvergenceStepCriteria_3), parameters.ConvergenceStepCriteria_3)));
                script.AppendLine(SolutionParametersEditCommand.Instance.ToScript(
                    new Tuple<AmParameters, string, object>(parameters, nameof(AmParameters.SolutionMethodSubtype), parameters.SolutionMethodSubtype)));
            }

            if (defaultItemsFilter.HasFlag(DefaultItemsEnum.LoadCases))
            {
                // A load-case factory may return null; that case is skipped, so this section
                // yields zero to three create lines.
                var loadCase = DataHelper.CreateLoadCase1();
                if (loadCase != null)
                    script.AppendLine(LoadCaseCreateCommand.Instance.ToScript(loadCase));

                loadCase = DataHelper.CreateLoadCase2();
                if (loadCase != null)
                    script.AppendLine(LoadCaseCreateCommand.Instance.ToScript(loadCase));

                loadCase = DataHelper.CreateLoadCase3();
                if (loadCase != null)
                    script.AppendLine(LoadCaseCreateCommand.Instance.ToScript(loadCase));
            }

            // Every entry was added with AppendLine, so each script line, including the last, ends
            // with a newline.
            return script.ToString();
        }
        #endregion
    }
}
