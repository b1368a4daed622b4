/*
 * Writes the interval section of an INP input text. CreateIntervals walks Task.Intervals in order
 * and writes a header comment for each interval. For active intervals it also writes solution
 * parameters, construction process and construction definition commands, load cases and per-step
 * commands, then it closes the section with a table of all intervals. WriteLoadStep,
 * WriteConstructionProcess and WriteConstructionDefinitions each append to the caller's
 * StringBuilder, and WriteConstructionDefinitions calls WriteTrajectoryFromCSVPath to emit
 * trajectory points. Step numbers run globally across intervals, and material writing depends on
 * shared ActiveState values set just before each InpString call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.INP {
    public sealed partial class InpGenerator : ObservableObject {

        #region Private Methods

        /// <summary>
        /// Returns the whole interval text; worker may be null, in which case progress is simply
        /// not reported.
        /// </summary>
        private string CreateIntervals(BackgroundWorker worker) {
            var sb = new StringBuilder();
            // Collects one summary row per interval, active or not. The rows are appended after
            // the loop under the "Intervals history info" title.
            var intList = new StringBuilder();

            intList.FormatInvariantAppendLine("// | Int | Name                              | Steps   | Saving   | Setting of Method           |");

            sb.AppendLine(InsertTitle("Intervals definitions"));
            sb.AppendLine(BeforeIntervals());

            var progText = "Writing task intervals";
            worker?.ReportProgress(0, progText);

            int numberOfSteps = Task.Intervals.Count;
            int doneSteps = 0;

            // Compared by reference, so the parameter block is skipped only when the very same
            // object repeats. Two distinct objects with equal settings are both written.
            AmParameters lastParams = null;

            // Filtered once before the loop; the same list is written for every interval that
            // activates an initial-condition load case.
            var initialConditions = DataCenter.Instance.AmConditions
                .Where(cond => AmConditionConstants.ConditionTypeFilterInitialCondition.Contains((int) cond.ConditionType)).ToList();

            // Shared with WriteLoadCaseBefore across all intervals; transport load cases are added
            // here and total prestress cases are removed after their interval.
            var loadCasesToDelete = new List<AmLoadCase>();

            // Global step number starting at 1 and advanced only by active intervals. For example,
            // an active interval with 3 steps covers 1-3, and the next active one with 2 steps
            // covers 4-5.
            int step = 1;
            int intId = 0;
            foreach (var interval in Task.Intervals) {
                // Counts every interval, inactive ones included, so interval numbers keep their
                // position in Task.Intervals.
                intId++;
                StringBuilder intLBAdd = new StringBuilder();
                if (interval.IsActive) {
                    var saving = "No";
                    // Any saving mode not matched below stays "No". SaveEachNthPlusLastOne with
                    // NthStepToSave 5 gives "Each 5".
                    if (interval.SavingMode == SavingMode.SaveLastOne) {
                        saving = "Last one";
                    }
                    else if (interval.SavingMode == SavingMode.SaveAll) {
                        saving = "All";
                    }
                    else if (interval.SavingMode == SavingMode.SaveEachNthPlusLastOne) {
                        saving = "Each " + interval.NthStepToSave.ToString();
                    }

                    sb.FormatInvariantAppendLine("// ----------------------------------------------------------------------------------------------");
                    // The last step is step + NumberOfSteps - 1; with step 4 and 2 steps the
                    // header reads "4 - 5".
                    sb.FormatInvariantAppendLine("//   Interval: {0,3} |  Name: {1,-40}     |   Steps: {2,3} - {3,-3}    ", intId, interval.Name, step, (step + interval.NumberOfSteps - 1));
                    sb.FormatInvariantAppendLine("//       Setting of Method: {0,-42}   |  Saving: {1,-8}     ", interval.Parameters.Name, saving);
                    sb.FormatInvariantAppendLine("// ----------------------------------------------------------------------------------------------");
                    sb.FormatInvariantAppendLine("");

                    intLBAdd.FormatInvariantAppendLine("// | {0,3} | {1,-33} | {2,3}-{3,-3} | {4,-8} | {5,-27} |", intId, interval.Name, step, (step + interval.NumberOfSteps - 1), saving, interval.Parameters.Name);
                }
                else {
                    sb.FormatInvariantAppendLine("// ----------------------------------------------------------------------------------------------");
                    sb.FormatInvariantAppendLine("//   Interval: {0,3} |  Name: {1,-40}                             ", intId, interval.Name);
                    sb.FormatInvariantAppendLine("//                                       IS NOT ACTIVE                                           ");
                    sb.FormatInvariantAppendLine("// ----------------------------------------------------------------------------------------------");
                    sb.FormatInvariantAppendLine("");

                    // Inactive rows leave both step columns blank and put "Is not active" across
                    // the saving and method columns.
                    intLBAdd.FormatInvariantAppendLine("// | {0,3} | {1,-33} | {2,3}-{3,-3} |      {4,-15}                   |", intId, interval.Name, "", "", "Is not active");
                }

                intList.Append(intLBAdd.ToString());


                // This check runs whether or not the interval is active, and it writes every
                // filtered initial condition, not just the one attached to the load case.
                if (interval.IntervalLoadCases.Any(ilc => ilc.LoadCase.LoadType == LoadType.InitialCondition && ilc.IsActive)) {
                    foreach (var ic in initialConditions) {
                        sb.AppendLine(ic.InpStringBeforeLC());
                    }
                }

                if (interval.IsActive) {

                    if (!ReferenceEquals(lastParams, interval.Parameters)) {
                        sb.AppendLine(CreateSolutionParameters(interval.Parameters));

                        lastParams = interval.Parameters;
                    }
                    else {
                        // The embedded \n plus AppendLine leaves a blank line after this note.
                        sb.AppendLine("// Interval solution parameters are the same like for the previous one\n");
                    }

                    // Transport analyses get the interval end time and time increment in INP
                    // units, in exponential format.
                    if (PreProject.Instance.AnalysisType == AnalysisType.Transport) {
                        sb.FormatInvariantAppendLine("SET LAST_TIME {0:E};", interval.EndTimeInpUnits);
                        sb.FormatInvariantAppendLine("SET TRANSIENT TIME INCREMENT {0:E};", interval.IntegrationTimeInpUnits);
                    }

                    if (interval.ConstructionProcess) {
                        WriteConstructionProcess(sb, interval);
                    }

                    if (interval.ConstructionDefinition) {
                        WriteConstructionDefinitions(sb, interval);
                    }

                    // Only the first transport load case of the interval is written. It is also
                    // queued in loadCasesToDelete.
                    var transportLC = interval.IntervalLoadCases.FirstOrDefault(ilc => ilc.LoadCase.LoadType == LoadType.Transport);
                    if (transportLC != null) {
                        sb.AppendLine(transportLC.LoadCase.InpForTransport(interval));
                        loadCasesToDelete.Add(transportLC.LoadCase);
                    }

                    // Reset to 1 at the start of every active interval, before the load case
                    // helpers run.
                    ActiveState.IntervalStepId = 1;

                    //start values
                    WriteLoadCaseBefore(interval, step, loadCasesToDelete, sb);

                    if (interval.Eigenvalue) {
                        sb.AppendLine(CreateEigenCalculation(interval));
                    }

                    // Captures the interval's first global step before the step loop advances
                    // step. The later execute loop then numbers its sets from the same start.
                    var outPutSetsCount = step;

                    //executions
                    int fatigueSetsCount = 0;
                    // The fatigue counters live for one interval and are passed by ref. Values set
                    // in WriteFatigueStepBefore/After carry over from step to step, and fatActive
                    // and fatMultip feed WriteLoadStep by value.
                    int fatigueSetTempCount = 0;
                    int fatigueTypeTempCount = 0;
                    int fatigueTypeCount = 0;
                    int fatigueSetCount = 0;
                    bool fatActive = false;
                    double fatMultip = 0;
                    for (int i = 1; i <= interval.NumberOfSteps; i++) {
                        // No space is inserted after "Interval". A name "A" at global step 7 gives
                        // "IntervalA - step 7".
                        string stepCoefs = "Interval" + interval.Name + " - step " + step;

                        // Order per step: fatigue set-up, load cases acting inside the interval,
                        // the step itself, then fatigue wrap-up.
                        WriteFatigueStepBefore(interval, i, step, stepCoefs, sb, ref fatigueSetTempCount, ref fatigueSetsCount, ref fatigueTypeTempCount, ref fatigueTypeCount, ref fatigueSetCount, ref fatMultip, ref fatActive);
                        WriteLoadCaseInside(interval, i, sb);
                        WriteLoadStep(interval, i, step, stepCoefs, sb, fatActive, fatMultip);
                        WriteFatigueStepAfter(interval, i, step, stepCoefs, sb, ref fatigueSetTempCount, ref fatigueSetsCount, ref fatigueTypeTempCount, ref fatigueTypeCount, ref fatigueSetCount, ref fatMultip, ref fatActive);

                        step++;
                    }


                    // Total prestress load cases are deleted after all steps of the interval, so
                    // they act only within this interval; a deleted one no longer counts as
                    // written, so a later interval that lists it writes its block again.
                    foreach (var ilc in interval.IntervalLoadCases) {
                        var loadCase = ilc.LoadCase.LoadType == LoadType.Prestressing && ilc.LoadCase.IsTotal ? ilc.LoadCase : null;
                        if (loadCase != null) {
                            sb.FormatInvariantAppendLine("DELETE LOAD CASE {0};\n", loadCase.Id);
                            loadCasesToDelete.Remove(loadCase);
                        }
                    }

                    // For Transport and Dynamic analyses, execute commands come after all steps
                    // and prestress deletions. One is written per step, numbered from the
                    // interval's first global step.
                    if (PreProject.Instance.AnalysisType == AnalysisType.Transport || PreProject.Instance.AnalysisType == AnalysisType.Dynamic) {
                        for (int i = 1; i <= interval.NumberOfSteps; i++) {
                            sb.AppendLine(WriteStepDynamicExecute(outPutSetsCount, interval, i));
                            outPutSetsCount++;
                        }
                    }

                    doneSteps++;
                    // Progress is the share of Task.Intervals processed so far, advanced only for
                    // active intervals.
                    worker?.ReportProgress((int) (100.0 * ((double) doneSteps / numberOfSteps)), progText);
                }

            }



            sb.AppendLine(InsertTitle("Intervals history info"));

            sb.FormatInvariantAppendLine("// |--------------------------------------------------------------------------------------------|");

            sb.FormatInvariantAppend(intList.ToString());

            sb.FormatInvariantAppendLine("// |--------------------------------------------------------------------------------------------|");

            return sb.ToString();
        }

        /// <summary>
        /// For Transport, it collects creep/dynamic coefficients and writes a dynamic step. For
        /// Dynamic it writes nothing here, because CreateIntervals writes those steps in its
        /// execute loop. Any other analysis writes static coefficients, including the fatigue
        /// flags, and a regular step.
        /// </summary>
        private void WriteLoadStep(AmInterval interval, int intervalStepId, int stepId, string stepName, StringBuilder sb, bool fatActive,
            double fatMultip) {
            var loadStep = new StringBuilder();
            if (PreProject.Instance.AnalysisType == AnalysisType.Transport) {
                var sDynamic = new StringBuilder();
                WriteLoadStepCreepDynamicCoeffNew(interval, intervalStepId, loadStep, sDynamic);

                sb.AppendLine(WriteStepDynamic(stepId, stepName, loadStep, sDynamic, interval, intervalStepId));
            }
            else if (PreProject.Instance.AnalysisType != AnalysisType.Dynamic) {
                WriteLoadStepCoeff(interval, intervalStepId, loadStep, fatActive, fatMultip);
                sb.AppendLine(WriteStep(stepId, stepName, loadStep, interval, intervalStepId));
            }
        }


        /// <summary>
        /// Writes a trajectory from a text file of coordinates as new vertices plus a selection of
        /// their ids. It returns false, leaving the out name null, if the file is missing,
        /// unreadable, empty or not fully numeric. Only the read error, empty and parse cases log
        /// here; a missing file is reported by the caller.
        /// </summary>
        bool WriteTrajectoryFromCSVPath(StringBuilder sb, string trajectoryPath, int trajectoryPathId, out string trajectorySelectionName) {
            trajectorySelectionName = null;
            string text = null;

            try {
                // A missing file leaves text null and falls through to the silent false below.
                if (System.IO.File.Exists(trajectoryPath)) {
                    text = System.IO.File.ReadAllText(trajectoryPath);
                }
            }
            catch (Exception e) {
                MessageLoggingCenter.Instance.ErrorMessage("Error occured while importing function from file",
                    e.Message, showBox: ActiveState.Scripting);
                return false;
            }

            if (text == null) {
                return false;
            }

            // Values must be separated by spaces, semicolons, tabs or line breaks. Commas are not
            // separators, so a comma-joined pair stays one token and fails parsing.
            var textSplit = text.Split(new char[] {' ', ';', '\n', '\r', '\t'}, StringSplitOptions.RemoveEmptyEntries);
            if (textSplit.Length == 0) {
                MessageLoggingCenter.Instance.ErrorMessage("CSV file is empty.");
                return false;
            }

            // Array covariance lets the string array be passed where TryParseArray expects
            // object[].
            object[] textSplitObj = textSplit;
            if (!ParserHelper.TryParseArray(textSplitObj, out double[] values, errorDisplay: MessageDisplayType.MLCenter)) {
                MessageLoggingCenter.Instance.ErrorMessage("CSV file doesn't contain only coordinates.");
                return false;
            }

            var trackPointIds = new List<int>();

            //writing trackpoints
            sb.AppendLine("MACRO_JOINT COORDINATES");

            if (ProjectSettings.Instance.SpaceType == SpaceType.Atena3D) {
                // Takes coordinate triples; a trailing incomplete triple is ignored. For 7 values
                // the bound is 5, so i runs 0 and 3, giving two points, and the seventh value is
                // dropped.
                for (int i = 0; i < values.Length - 2; i += 3) {
                    int id = InpExport.NewVertexId();
                    sb.FormatInvariantAppendLine("   {0} {1} {2} {3}", id, values[i], values[i + 1], values[i + 2]);

                    trackPointIds.Add(id);
                }
            }
            else {
                // Takes x/y pairs; with an odd count the last value is dropped.
                for (int i = 0; i < values.Length - 1; i += 2) {
                    int id = InpExport.NewVertexId();
                    sb.FormatInvariantAppendLine("   {0} {1} {2}", id, values[i], values[i + 1]);

                    trackPointIds.Add(id);
                }
            }

            sb.AppendLine();
            var nodesList = ConvertHelper.ToString(trackPointIds.ToArray(), ' ');

            // The selection name comes from trajectoryPathId, which the caller numbers above all
            // macro element ids.
            trajectorySelectionName = GmMacroElementSolid.GetTrackMNodesIdsName(trajectoryPathId);
            // Lists the new vertex ids in file order, separated by spaces.
            sb.FormatAppendLine("SELECTION \"{0}\" KEEP_DUPLICATES LIST {1}", trajectorySelectionName, nodesList);
            sb.AppendLine();

            return true;
        }


        /// <summary>
        /// Writes construction definitions for one interval, each with its absolute start time and
        /// trajectory selection. Locked or inactive rows are skipped, as are rows without a macro
        /// element or geometry and rows whose trajectory cannot be found.
        /// </summary>
        private void WriteConstructionDefinitions(StringBuilder sb, AmInterval interval) {
            var trackNsDictCSVs = new Dictionary<AmConstructionProcess, string>();
            var writtenConProcs = new HashSet<AmConstructionProcess>();

            var conDefMawill = interval
                .ConstructionDefinitions
                .Where(cd => cd.BaseConstructionProcess.AssignableToMacroElement && cd.BaseConstructionProcess.MacroElement != null);

            // CSV trajectory ids start one past the highest macro element id, so they don't share
            // names with macro-element trajectories. If the highest id is 4, CSV trajectories get
            // 5, 6 and so on; with none the start is 1.
            int trackPoints = conDefMawill.Count() > 0
                ? conDefMawill.Max(cd => cd.BaseConstructionProcess.MacroElement.Id) + 1
                : 1;

            foreach (AmIntervalConstructionDefinition cd in interval.ConstructionDefinitions) {
                // Skip rules: a locked or deactivated row, a macro-assignable process with no
                // macro element, or a non-macro process with no geometry.
                if (cd.IsLocked || !cd.ActivateRow) {
                    continue;
                }

                if (cd.BaseConstructionProcess.AssignableToMacroElement && cd.BaseConstructionProcess.MacroElement == null) {
                    continue;
                }

                if (!cd.BaseConstructionProcess.AssignableToMacroElement && !cd.BaseConstructionProcess.Geometry.Any()) {
                    continue;
                }

                string trackSelectionName = null;

                if (cd.BaseConstructionProcess.CommonProperties.TrajectoryDefinition == TrajectoryDefinition.CSV) {
                    // Each process's CSV trajectory is written once per call and its selection
                    // name reused. A failed read is not cached, so later rows for the same process
                    // retry and log again.
                    if (!trackNsDictCSVs.ContainsKey(cd.BaseConstructionProcess)) {
                        if (WriteTrajectoryFromCSVPath(sb, cd.BaseConstructionProcess.CommonProperties.AbsoluteTrajectoryPath, trackPoints, out trackSelectionName)) {
                            trackNsDictCSVs[cd.BaseConstructionProcess] = trackSelectionName;
                            trackPoints++;
                        }
                        else {
                            // This message says "not found" for every failure of
                            // WriteTrajectoryFromCSVPath, including empty or non-numeric files.
                            MessageLoggingCenter.Instance.ErrorMessage(
                                $"CSV file \"{cd.BaseConstructionProcess.CommonProperties.TrajectoryPath}\" in the construction process \"{cd.BaseConstructionProcess.Name}\" was not found");
                            continue;
                        }

                    }
                    else {
                        trackSelectionName = trackNsDictCSVs[cd.BaseConstructionProcess];
                    }
                }
                else if (cd.BaseConstructionProcess.AssignableToMacroElement && cd.BaseConstructionProcess.MacroElement != null) {
                    // A G-code trajectory is only checked for existence here; its selection name
                    // is derived from the macro element id.
                    if (!System.IO.File.Exists(cd.BaseConstructionProcess.CommonProperties.AbsoluteTrajectoryPath)) {
                        MessageLoggingCenter.Instance.ErrorMessage(
                            $"G-code file \"{cd.BaseConstructionProcess.CommonProperties.TrajectoryPath}\" in the construction process \"{cd.BaseConstructionProcess.Name}\" was not found");
                        continue;
                    }

                    trackSelectionName = GmMacroElementSolid.GetTrackMNodesIdsName(cd.BaseConstructionProcess.MacroElement.Id);
                }

                // A non-CSV process that is not tied to a macro element has no trajectory name and
                // is skipped.
                if (trackSelectionName == null) {
                    continue;
                }

                // The printed-groups selection is written once per process per call, before that
                // process's first definition.
                if (!writtenConProcs.Contains(cd.BaseConstructionProcess)) {
                    sb.AppendLine(cd.BaseConstructionProcess.InpString_PrintedGroupsSelection(_reinforcementCurvesToMElementsMap, _reinforcementPointsToMElementsMap));
                    writtenConProcs.Add(cd.BaseConstructionProcess);
                }

                sb.AppendLine(cd.BaseConstructionProcess.InpString(cd.AbsoluteStartTime, trackSelectionName));
            }
        }

        /// <summary>
        /// Works in two passes over the interval's construction processes. The first pass writes
        /// materials and geometry for target element types of change actions, so the group commands
        /// in the second pass can reference their ids.
        /// </summary>
        private void WriteConstructionProcess(StringBuilder sb, AmInterval interval) {
            // Write Elements
            foreach (AmIntervalConstructionProcess cp in interval.ConstructionProcesses) {
                if (!cp.ActivateRow) {
                    continue;
                }

                if (cp.Action == ConstructionProcessType.ChangeElementType || cp.Action == ConstructionProcessType.ChangeElementTypeAndReset) {
                    var anotherET = cp.AnotherElementType;

                    // Beams and shells write every material. ActiveState.Idealisation and
                    // TemplatedObject are set before each InpString call, because those calls run
                    // with that shared state.
                    if (anotherET.Geometry is GeometryBeam || anotherET.Geometry is GeometryShell) {
                        foreach (var m in anotherET.AllMaterials) {
                            ActiveState.Idealisation = anotherET.Geometry.Idealisation;
                            ActiveState.TemplatedObject = m;
                            sb.AppendLine(m.InpString());
                        }
                    }
                    else {
                        ActiveState.Idealisation = anotherET.Geometry.Idealisation;
                        ActiveState.TemplatedObject = anotherET.Material;
                        sb.AppendLine(anotherET.Material.InpString());
                    }

                    WriteElementTypesGeometry(new List<ElementType>() {cp.AnotherElementType}, sb);
                }
            }

            //Write CP
            foreach (AmIntervalConstructionProcess cp in interval.ConstructionProcesses) {
                if (!cp.ActivateRow) {
                    continue;
                }

                bool isSlip = false;
                // Slips are reset only for reinforcement types whose bond is not perfect.
                if (cp.BaseElementType is REType reType) {
                    isSlip = reType.ReBondType != REBondType.PerfectBond;
                }

                var groups = cp.BaseElementType.GetGroupsId();
                // An element type with no group ids logs an error, leaves a warning comment in the
                // output and writes no commands.
                if (groups.Count() == 0) {
                    ActiveState.Log.Error("Error writing construction process to INP file",
                        $"Writing construction process \"{cp.BaseElementType.Name}\" ended with an error due to unknown GROUP ID.");
                    sb.FormatInvariantAppendLine("// Warning!: Missing construction process for \"" + cp.BaseElementType.Name + "\"\n");
                    sb.FormatAppendLine("");
                    continue;
                }


                // AnotherElementType may be null for actions that don't change type; its name then
                // prints empty.
                sb.FormatInvariantAppendLine("\n// Construction process - From {0} - To {1} before step {2} - {3}", cp.BaseElementType.Name, cp.AnotherElementType?.Name, cp.DoBeforeStep,
                    cp.Action.ToString());
                // Inactivate, Reset and Activate act on each group and stop here; only the change
                // actions reach the group loop below.
                if (cp.Action == ConstructionProcessType.Inactivate) {
                    foreach (var groupId in groups) {
                        sb.FormatInvariantAppend("\nELEMENT GROUP ID {0} INACTIVE ; ", groupId);
                    }

                    continue;
                }

                if (cp.Action == ConstructionProcessType.Reset) {
                    foreach (var groupId in groups) {
                        sb.FormatInvariantAppend("\nDELETE MATERIAL_POINTS GROUP {0} ; ", groupId);
                        if (isSlip) {
                            // In the Reset branch the slip reset uses the group id as the
                            // geometry id, whereas ChangeElementTypeAndReset below uses the new geometry id.
                            sb.FormatInvariantAppendLine("GEOMETRY ID {0} RESET_SLIPS; ", groupId);
                        }
                    }

                    continue;
                }

                if (cp.Action == ConstructionProcessType.Activate) {
                    foreach (var groupId in groups) {
                        sb.FormatInvariantAppend("\nELEMENT GROUP ID {0} ACTIVE ; ", groupId);
                    }

                    continue;
                }

                // For each group: inactivate it, switch material and geometry, optionally delete
                // material points and reset slips, then reactivate it.
                foreach (var groupId in groups) {
                    int geometryId;
                    int materiId;

                    var anotherET = cp.AnotherElementType;

                    if (anotherET.Geometry is GeometryBeam || anotherET.Geometry is GeometryShell) {
                        // Beams and shells use GeometryInpId + 1 and their first material's id, so
                        // GeometryInpId 7 gives 8. Other types use GeometryInpId and Material
                        // directly.
                        geometryId = anotherET.GeometryInpId + 1;
                        materiId = anotherET.AllMaterials.FirstOrDefault().GetInpId(anotherET.Geometry.Idealisation);
                    }
                    else {
                        geometryId = anotherET.GeometryInpId;
                        materiId = anotherET.Material.GetInpId(anotherET.Geometry.Idealisation);
                    }

                    sb.FormatInvariantAppendLine("\nELEMENT GROUP ID {0} INACTIVE ; ", groupId);
                    sb.FormatInvariantAppendLine("ELEMENT GROUP ID {0} MATERIAL {1} ; ", groupId, materiId);
                    sb.FormatInvariantAppendLine("ELEMENT GROUP ID {0} GEOMETRY {1} ; ", groupId, geometryId);

                    if (cp.Action == ConstructionProcessType.ChangeElementTypeAndReset) {
                        sb.FormatInvariantAppendLine("DELETE MATERIAL_POINTS GROUP {0} ; ", groupId);
                        if (isSlip) {
                            sb.FormatInvariantAppendLine("GEOMETRY ID {0} RESET_SLIPS; ", geometryId);
                        }
                    }

                    sb.FormatInvariantAppendLine("ELEMENT GROUP ID {0} ACTIVE ; ", groupId);
                    sb.AppendLine();
                }

                sb.AppendLine();
            }
        }

        #endregion
    }
}
