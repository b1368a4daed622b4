/*
 * Builds the load-case coefficient lists and step command blocks that go into the INP text. It
 * also builds the fatigue command blocks around each step. Coefficients come from each active load
 * case's multiplier, the interval's step count or functions, and an automatic fatigue cycle.
 * WriteFatigueStepBefore and WriteFatigueStepAfter share the automatic cycle state through ref
 * arguments, so the caller keeps it between steps and must call Before, then After, for each step.
 * The fatActive and fatMultip values set by Before match the optional arguments of
 * WriteLoadStepCoeff. WriteStep, or WriteStepDynamic/WriteStepCreep followed by
 * WriteStepDynamicExecute, wrap the coefficient text into a step block.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AtenaStudio.Common;
namespace AtenaStudio.Preprocessor.INP
{
    public sealed partial class InpGenerator : ObservableObject
    {
        /// <summary>
        /// Appends one "id * coefficient" line per active, non-trajectory load case of the
        /// interval, in ascending Id order. The id is right-aligned to width 2 and the coefficient
        /// uses invariant E format, so 0.5 prints as 5.000000E-001. When construction definition is
        /// on, macro-element load cases follow with coefficient 1.
        /// </summary>
        private void WriteLoadStepCoeff(AmInterval interval, int intervalStepId, StringBuilder loadcaseTextFixed, bool fatActive = false,double fatMultip =0)
        {
            double increment = 0.0;
            double coeff = 0;
            foreach (var loadCase in interval.IntervalLoadCases.Where(x => x.IsActive).OrderBy(x => x.Id))
            {
                if (loadCase.LoadCase.LoadType == LoadType.Trajectory)
                {
                    continue;
                }

                if (interval.MultiplierDefinitionByFunction)
                {
                    // With a multiplier function, the per-step increment is the function's
                    // vertical value at the step number. Otherwise the load is spread evenly, so 4
                    // steps give 0.25 per step.
                    increment = AmFunction.GetVerticalValueOnHorizontalMonotoneFunction(intervalStepId, interval.FunctionForMultiplier);
                }
                else
                {
                    increment = 1.0 / interval.NumberOfSteps;
                }

                // Branches are tried in order and the first match wins. Total cases always get 1.
                // Active automatic fatigue overrides every non-total case with the phase
                // multiplier. A case whose StepNumbers list is non-empty but lacks this step is
                // not skipped: it falls through to the function or default branches.
                if (loadCase.LoadCase.IsTotal)
                {
                    coeff = 1;
                }
                else if(fatActive)
                {
                    coeff = fatMultip;
                }
                else if (loadCase.StepNumbers != null && loadCase.StepNumbers.Count() > 0 &&
                         loadCase.StepNumbers.Contains(intervalStepId))
                {
                    // Example: FinalMultiplier 2 over 4 even steps gives 2 * 0.25 = 0.5 for this
                    // step.
                    coeff = loadCase.FinalMultiplier * increment;
                }
                else if (loadCase.Function != null)
                {
                    // The load case's own function scales the evenly or function-derived increment
                    // by its value at the current step number.
                    coeff = loadCase.FinalMultiplier * increment *
                            AmFunction.GetVerticalValueOnHorizontalMonotoneFunction(intervalStepId, loadCase.Function);
                }
                else if (interval.MultiplierDefinitionByFunction)
                {
                    // Only reached when the case has no listed step and no function of its own, so
                    // the interval computes the increment itself.
                    coeff = interval.GetIncrement(loadCase, intervalStepId);
                }
                else
                {
                    coeff = loadCase.FinalMultiplier * increment;
                }

                loadcaseTextFixed.FormatInvariantAppendLine("      {0,2} * {1:E} ", loadCase.LoadCase.Id, coeff);
            }

            // Collects macro-element load cases from every interval up to and including this one,
            // so macro elements activated earlier stay loaded in later intervals.
            if (interval.ConstructionDefinition)
            {
                // The set removes duplicate ids when several rows or intervals point at the same
                // macro element.
                HashSet<int> maIds = new HashSet<int>();
                // IndexOf bounds the scan. If the interval is not in the task's list it returns -1
                // and nothing is collected.
                for (int i = 0; i <= interval.Task.Intervals.IndexOf(interval); i++)
                {
                    foreach (var constructionDefinition in interval.Task.Intervals[i].ConstructionDefinitions
                                 .Where(c => c.ActivateRow && c.BaseConstructionProcess.AssignableToMacroElement &&
                                             c.BaseConstructionProcess.MacroElement != null))
                    {
                        maIds.Add(constructionDefinition.BaseConstructionProcess.MacroElement.InternalConnectionsLoadCaseId);
                    }

                }

                // Macro-element cases are always written at full value and in ascending id order,
                // after the regular load cases.
                coeff = 1;
                foreach (var maLc in maIds.OrderBy(i => i))
                {
                    loadcaseTextFixed.FormatInvariantAppendLine("      {0,2} * {1:E} ", maLc, coeff);
                }
            }
        }


        /// <summary>
        /// EN: Write load step coefficients for current step.
        /// CZ: Zápis koeficientů zatížení pro aktuální krok.
        /// </summary>
        [Obsolete("Prozatim nemazat!!")]
        private void WriteLoadStepCreepDynamicCoeff(AmInterval interval, int intervalStepId, StringBuilder loadcaseTextFixed,
            StringBuilder loadcaseTextIncrement)
        {
            // Only active cases flagged to apply in all substeps, and with a non-empty StepNumbers
            // list, get a line. Each line carries FinalMultiplier divided by NumberOfSteps.
            foreach (var loadCase in interval.IntervalLoadCases
                         .Where(j => j.IsActive && j.LoadCase.ApplyInAllSubsteps).OrderBy(j => j.Id))
            {
                if (loadCase.StepNumbers != null && loadCase.StepNumbers.Count() > 0)
                {
                    if (loadCase.StepNumbers.Contains(intervalStepId))
                    {
                        loadcaseTextFixed.FormatInvariantAppendLine("      {0,2} * {1:E} ", loadCase.LoadCase.Id,
                            loadCase.FinalMultiplier / interval.NumberOfSteps);
                    }
                    else
                    {
                        loadcaseTextFixed.FormatInvariantAppendLine("      {0,2} * {1:E} ", loadCase.LoadCase.Id,
                            loadCase.FinalMultiplier / interval.NumberOfSteps);

                    }
                }

            }
        }

        /// <summary>
        /// Writes the same coefficients as WriteLoadStepCoeff without the fatigue override and
        /// without the macro-element lines. The only output difference is the number format.
        /// </summary>
        private void WriteLoadStepCreepDynamicCoeffNew(AmInterval interval, int intervalStepId, StringBuilder loadcaseTextFixed,
            StringBuilder loadcaseTextIncrement)
        {
            double increment = 0.0;
            double coeff = 0;
            foreach (var loadCase in interval.IntervalLoadCases
                         .Where(j => j.IsActive).OrderBy(j => j.Id))
            {
                if (loadCase.LoadCase.LoadType == LoadType.Trajectory)
                {
                    continue;
                }

                if (interval.MultiplierDefinitionByFunction)
                {
                    increment = AmFunction.GetVerticalValueOnHorizontalMonotoneFunction(intervalStepId, interval.FunctionForMultiplier);
                }
                else
                {
                    increment = 1.0 / interval.NumberOfSteps;
                }

                if (loadCase.LoadCase.IsTotal)
                {
                    coeff = 1;
                }
                else if (loadCase.StepNumbers != null && loadCase.StepNumbers.Count() > 0 &&
                         loadCase.StepNumbers.Contains(intervalStepId))
                {
                    coeff = loadCase.FinalMultiplier * increment;
                }
                else if (loadCase.Function != null)
                {
                    coeff = loadCase.FinalMultiplier * increment *
                            AmFunction.GetVerticalValueOnHorizontalMonotoneFunction(intervalStepId, loadCase.Function);
                }
                else if (interval.MultiplierDefinitionByFunction)
                {
                    coeff = interval.GetIncrement(loadCase, intervalStepId);
                }
                else
                {
                    coeff = loadCase.FinalMultiplier * increment;
                }

                // Total cases have coefficient 1 and are printed with F0 as "1". All other cases
                // keep the exponential format.
                string format = loadCase.LoadCase.IsTotal ? "F0" : "E";


                loadcaseTextFixed.FormatInvariantAppendLine("      {0,2} * {1:" + format + "} ", loadCase.LoadCase.Id, coeff);
            }

        }


        /// <summary>
        /// Writes fatigue commands that precede a step. For Automatic mode it also advances the
        /// shared cycle state by one step.
        /// </summary>
        private void WriteFatigueStepBefore(AmInterval interval, int intervalStepId, int stepId, string stepName,
            StringBuilder sb, ref int fatLoadType, ref int fatLoadTypeStart, ref int fatLoadTypeEnd, ref int fatStep, ref int fatNumbersOfApply, ref double fatMultip, ref bool fatActive)
        {
            // Intervals without fatigue leave the text and every ref value untouched.
            if (interval.FatigueInterval == FatigueInterval.No) return;

            // The fixed modes open their task on the first step of the interval. Apply mode also
            // limits the strain multiplier to one step's share, for example 0.1 for 10 steps.
            if (intervalStepId == 1)
            {
                if (interval.FatigueInterval == FatigueInterval.Calculate)
                {
                    sb.AppendLine("SET FATIGUE_TASK 3");
                }
                else if (interval.FatigueInterval == FatigueInterval.ResetAndCalculate)
                {
                    sb.AppendLine("SET FATIGUE_TASK 1");
                }
                else if (interval.FatigueInterval == FatigueInterval.Apply)
                {
                    sb.AppendLine("SET FATIGUE_TASK 8");
                    sb.FormatInvariantAppendLine("SET FATIGUE_MAX_FRACT_STRAIN_MULT {0}", 1.0 / interval.NumberOfSteps);
                }
            }

            // On the last step, the calculate modes write the cycle count and COD load
            // coefficient. With a one-step interval this and the opening block are both written
            // before the same step.
            if (intervalStepId == interval.NumberOfSteps)
            {
                if (interval.FatigueInterval == FatigueInterval.Calculate || interval.FatigueInterval == FatigueInterval.ResetAndCalculate)
                {
                    sb.AppendLine("SET FATIGUE_TASK 4");
                    sb.FormatAppendLine("SET FATIGUE_CYCLES {0}", interval.NumberOfFatigueCycles);
                    sb.FormatInvariantAppendLine("SET FATIGUE_COD_LOAD_COEFF {0}", interval.FatigueCodLoadCoeff);
                }
            }

            // Automatic mode marks fatigue as active so WriteLoadStepCoeff replaces non-total
            // coefficients with fatMultip.
            if (interval.FatigueInterval == FatigueInterval.Automatic)
            {
                fatActive = true;

                // The first step of the interval always starts a load phase: fatLoadType 1 means
                // load, 2 unload and 3 apply.
                if (intervalStepId == 1)
                {
                    sb.AppendLine("");
                    sb.FormatAppendLine("//   AUTOMATIC FATIGUE - START OF LOAD SUBINTERVAL ({0} steps)", interval.NumberOfFatigueCycles);
                    sb.AppendLine("");

                    fatLoadType = 1;
                    fatLoadTypeStart = 1;
                }

                // fatStep counts steps within the current phase. WriteFatigueStepAfter resets it
                // to 0 when the phase ends.
                fatStep = fatStep + 1;
                if (fatLoadType == 1)
                {
                    // The load phase adds an equal share of the interval multiplier per step. For
                    // example, 8 over 4 load steps gives 2. Unload removes it with the opposite
                    // sign, and apply holds the load with 0.
                    fatMultip = interval.IntervalMultiplier / interval.NumStepLoad;
                }
                else if (fatLoadType == 2)
                {
                    fatMultip = -1 * interval.IntervalMultiplier / interval.NumStepUnload;
                }
                else if (fatLoadType == 3)
                {
                    fatMultip = 0;
                }

                // Flags the phase end once its configured step count is reached.
                // WriteFatigueStepAfter reads the flag to close the task and switch phase.
                if (fatLoadType == 1 && interval.NumStepLoad == fatStep)
                {
                    fatLoadTypeEnd = 1;
                }
                else if (fatLoadType == 2 && interval.NumStepUnload == fatStep)
                {
                    fatLoadTypeEnd = 1;
                }
                else if (fatLoadType == 3 && interval.NumStepApply == fatStep)
                {
                    fatLoadTypeEnd = 1;
                }

                // A phase start only writes a task for load (3) and apply (8). Apply again limits
                // the strain multiplier to one step's share of NumStepApply.
                if (fatLoadTypeStart == 1)
                {
                    if (fatLoadType == 1)
                    {
                        sb.AppendLine("SET FATIGUE_TASK 3");
                    }
                    else if (fatLoadType == 2)
                    {
                    }
                    else if (fatLoadType == 3)
                    {
                        sb.AppendLine("SET FATIGUE_TASK 8");
                        sb.FormatInvariantAppendLine("SET FATIGUE_MAX_FRACT_STRAIN_MULT {0}", 1.0 / interval.NumStepApply);
                    }

                }

                // At the end of each load phase the cycle count is written. fatNumbersOfApply
                // counts how many load phases have ended so far in the shared state.
                if (fatLoadTypeEnd == 1 && fatLoadType == 1)
                {
                    //zapise se delka funkce nebo cislo z okna           

                    int fatCyclesLoad = interval.NumberOfFatigueCycles;
                    fatNumbersOfApply = fatNumbersOfApply + 1;

                    // With a coordinate-list function, the vertical value of the point at index
                    // fatNumbersOfApply (1-based) overrides the default cycle count. With vertical
                    // values [1000, 500], the second load end uses 500. Points with a NaN
                    // coordinate are not used, a later series overrides an earlier one, and the
                    // cast truncates fractions.
                    if (interval.FunctionForCycles.IsDefinedByListOfCoords)
                    {
                        foreach (var serie in interval.FunctionForCycles.VerticalSeries)
                        {
                            for (int i = 0; i < serie.Values.Count; i++)
                            {
                                int applys = i + 1;
                                if (!double.IsNaN(interval.FunctionForCycles.HorizontalSeries.Values[i]) && !double.IsNaN(serie.Values[i]))
                                {
                                    double steps = interval.FunctionForCycles.HorizontalSeries.Values[i];
                                    double cycles = serie.Values[i];
                                    if (applys == fatNumbersOfApply)
                                    {
                                        fatCyclesLoad = (int)cycles;
                                    }
                                }
                            }
                        }
                    }

                    sb.AppendLine("SET FATIGUE_TASK 4");
                    sb.FormatAppendLine("SET FATIGUE_CYCLES {0}", fatCyclesLoad);
                    sb.FormatInvariantAppendLine("SET FATIGUE_COD_LOAD_COEFF {0}", interval.FatigueCodLoadCoeff);
                }
            }
            return;
        }




        /// <summary>
        /// This closes the fatigue commands opened by WriteFatigueStepBefore for the same step,
        /// then moves the automatic cycle to its next phase. With FatigueMode.Bottom (applied when unloaded) the order is
        /// load, unload, apply, load and so on. Otherwise the order is load, apply, unload, load
        /// and so on.
        /// </summary>
        private void WriteFatigueStepAfter(AmInterval interval, int intervalStepId, int stepId, string stepName, StringBuilder sb
         , ref int fatLoadType, ref int fatLoadTypeStart, ref int fatLoadTypeEnd, ref int fatStep, ref int fatNumbersOfApply, ref double fatMultip, ref bool fatActive)
        {
            // Closes the fatigue task opened by WriteFatigueStepBefore for the same step. In
            // Automatic mode it also performs the phase switch.
            if (interval.FatigueInterval == FatigueInterval.No) return;


            // The calculate modes close their task after both the first and the last step. When
            // these are the same step, it is closed once.
            if (intervalStepId == 1 || intervalStepId == interval.NumberOfSteps)
            {
                if (interval.FatigueInterval == FatigueInterval.Calculate || interval.FatigueInterval == FatigueInterval.ResetAndCalculate)
                {
                    sb.AppendLine("SET FATIGUE_TASK 0");
                }
            }

            if (intervalStepId == interval.NumberOfSteps)
            {
                // Apply mode closes only after the last step, so the task opened at step 1 stays
                // in force across the whole interval.
                if (interval.FatigueInterval == FatigueInterval.Apply)
                {
                    sb.AppendLine("SET FATIGUE_TASK 0");
                }
            }

            if (interval.FatigueInterval == FatigueInterval.Automatic)
            {
                // Both flags are cleared here, so each start or end command pair is written once
                // per phase.
                if (fatLoadTypeEnd == 1)
                {
                    fatLoadTypeEnd = 0;
                    if (fatLoadType == 1)
                    {
                        sb.AppendLine("SET FATIGUE_TASK 0");
                    }
                    else if (fatLoadType == 2)
                    {

                    }
                    else if (fatLoadType == 3)
                    {
                        sb.AppendLine("SET FATIGUE_TASK 0");
                    }
                }
                if (fatLoadTypeStart == 1)
                {
                    fatLoadTypeStart = 0;
                    if (fatLoadType == 1)
                    {
                        sb.AppendLine("SET FATIGUE_TASK 0");
                    }
                    else if (fatLoadType == 2)
                    {

                    }
                    else if (fatLoadType == 3)
                    {

                    }

                }



                // Phase transitions happen only when fatStep has reached the phase length. Each
                // transition resets fatStep to 0 and sets the start flag, so the next Before call
                // opens the new phase.
                if (fatLoadType == 1 && interval.NumStepLoad == fatStep)
                {
                    sb.AppendLine("");
                    sb.FormatAppendLine("//   AUTOMATIC FATIGUE - END OF LOAD SUBINTERVAL");
                    sb.AppendLine("");

                    if (interval.FatigueApply == FatigueMode.Bottom)
                    {
                        sb.AppendLine("");
                        sb.FormatAppendLine("//   AUTOMATIC FATIGUE - START OF UNLOAD SUBINTERVAL ({0} steps)",
                            interval.NumStepUnload);
                        sb.AppendLine("");
                        fatLoadType = 2;
                        fatLoadTypeStart = 1;
                        fatStep = 0;
                    }
                    else
                    {
                        sb.AppendLine("");
                        sb.FormatAppendLine("//   AUTOMATIC FATIGUE - START OF APPLY SUBINTERVAL ({0} steps)",
                            interval.NumStepApply);
                        sb.AppendLine("");
                        fatLoadType = 3;
                        fatLoadTypeStart = 1;
                        fatStep = 0;
                    }
                }


                if (fatLoadType == 2 && interval.NumStepUnload == fatStep)
                {
                    sb.AppendLine("");
                    sb.FormatAppendLine("//   AUTOMATIC FATIGUE - END OF UNLOAD SUBINTERVAL");
                    sb.AppendLine("");

                    if (interval.FatigueApply == FatigueMode.Bottom)
                    {
                        sb.AppendLine("");
                        sb.FormatAppendLine("//   AUTOMATIC FATIGUE - START OF APPLY SUBINTERVAL ({0} steps)",
                            interval.NumStepApply);
                        sb.AppendLine("");
                        fatLoadType = 3;
                        fatLoadTypeStart = 1;
                        fatStep = 0;
                    }
                    else
                    {
                        sb.AppendLine("");
                        sb.FormatAppendLine("//   AUTOMATIC FATIGUE - START OF LOAD SUBINTERVAL ({0} steps)",
                            interval.NumStepLoad);
                        sb.AppendLine("");

                        fatLoadType = 1;
                        fatLoadTypeStart = 1;
                        fatStep = 0;
                    }
                }


                if (fatLoadType == 3 && interval.NumStepApply == fatStep)
                {
                    sb.AppendLine("");
                    sb.FormatAppendLine("//   AUTOMATIC FATIGUE - END OF apply SUBINTERVAL");
                    sb.AppendLine("");

                    if (interval.FatigueApply == FatigueMode.Bottom)
                    {
                        sb.AppendLine("");
                        sb.FormatAppendLine("//   AUTOMATIC FATIGUE - START OF LOAD SUBINTERVAL ({0} steps)",
                            interval.NumStepLoad);
                        sb.AppendLine("");
                        fatLoadType = 1;
                        fatLoadTypeStart = 1;
                        fatStep = 0;
                    }
                    else
                    {
                        sb.AppendLine("");
                        sb.FormatAppendLine("//   AUTOMATIC FATIGUE - START OF UNLOAD SUBINTERVAL ({0} steps)",
                            interval.NumStepUnload);
                        sb.AppendLine("");

                        fatLoadType = 2;
                        fatLoadTypeStart = 1;
                        fatStep = 0;
                    }
                }
            }

            return;
        }


        /// <summary>
        /// Builds one complete static or transient step: header, the fixed load-case lines,
        /// execution, result output, optional storing, monitor printing and a restore label.
        /// </summary>
        private string WriteStep(int stepId, string name, StringBuilder loadcaseTextFixed,
            AmInterval interval, int intervalStepId)
        {
            var sb = new StringBuilder();
            // AppendLine("\n") leaves a blank line before each step block in the INP text.
            sb.AppendLine("\n");

            // The time increment line depends only on the first interval's time definition flag.
            // First throws if the task has no intervals.
            if (Task.Intervals.First().ActivateTimeDefinition)
            {
                sb.FormatInvariantAppendLine("SET TRANSIENT TIME INCREMENT {0}", interval.StepDurationInpUnits);
            }

            string type = PreProject.Instance.AnalysisType == AnalysisType.Static
                ? "STATIC"
                : "TRANSIENT";

            sb.FormatInvariantAppendLine("STEP ID {0} {1} NAME \"{2}\" ", stepId, type, name);
            // loadcaseTextFixed is inserted as built, so it must already end each coefficient line
            // with a newline.
            sb.FormatInvariantAppend("LOAD CASE\n{0}", loadcaseTextFixed);

            sb.AppendLine("   Execute");
            sb.AppendLine("   OUTPUT LOCATION ELEMENTS RECOVERY NEAREST_IP ");

            // SaveAll stores every step, SaveLastOne only the final step, and
            // SaveEachNthPlusLastOne stores multiples of NthStepToSave plus the final step. For
            // example, 10 steps with N=3 store 3, 6, 9 and 10.
            if (interval.SavingMode == SavingMode.SaveAll || (interval.SavingMode == SavingMode.SaveLastOne && intervalStepId == interval.NumberOfSteps) ||
                (interval.SavingMode == SavingMode.SaveEachNthPlusLastOne && intervalStepId == interval.NumberOfSteps) ||
                (interval.SavingMode == SavingMode.SaveEachNthPlusLastOne && intervalStepId % interval.NthStepToSave == 0))
            {
                // Results are stored under the project name plus the zero-padded step id, so step
                // 7 becomes "Name.0007". The restore label below uses the same padding.
                sb.FormatInvariantAppendLine("STORE TO \"{0}.{1:D4}\" ", PreProject.Instance.Name, stepId);
            }

            sb.Append(WritePrintMonitor());
            sb.FormatInvariantAppendLine("LABEL \"STEP_RESTORE_{0:D4}\"", stepId);


            return sb.ToString();
        }




        /// <summary>
        /// Writes only the definition part of a dynamic step, starting at the interval's start time
        /// for this step. Execution, saving and monitoring are written separately by
        /// WriteStepDynamicExecute for the same step id.
        /// </summary>
        private string WriteStepDynamic(int stepId, string name, StringBuilder loadCasesFixed,
            StringBuilder loadCasesIncrement, AmInterval interval, int intervalStepId)
        {
            var sb = new StringBuilder();
            sb.AppendLine("\n");
            sb.FormatInvariantAppendLine("STEP ID {0} TYPE DYNAMIC NAME \"{1}\" AT {2:E} ", stepId, name,
                interval.StepStartTimeInpUnits(intervalStepId, false));
            sb.FormatInvariantAppend("LOAD CASE\n");

            // Empty FIXED or INCREMENT sections are omitted entirely, so a step with neither lists
            // only the LOAD CASE header and the terminating semicolon.
            if (loadCasesFixed.Length > 0)
            {
                sb.FormatInvariantAppend("   FIXED\n");
                sb.FormatInvariantAppend("{0}", loadCasesFixed);
            }

            if (loadCasesIncrement.Length > 0)
            {
                sb.FormatInvariantAppend("   INCREMENT\n");
                sb.FormatInvariantAppend("{0}", loadCasesIncrement);
            }

            sb.AppendLine("   ; ");

            return sb.ToString();
        }

        /// <summary>
        /// EN: Write INP command for Creep step.
        /// CZ: Zápis INP příkazu pro CREEEP krok.
        /// </summary>
        private string WriteStepCreep(int stepId, string name, StringBuilder loadCasesFixed,
            StringBuilder loadCasesIncrement, AmInterval interval, int intervalStepId)
        {
            var sb = new StringBuilder();
            sb.AppendLine("\n");
            sb.FormatInvariantAppendLine("STEP ID {0} TYPE CREEP NAME \"{1}\" AT {2:E} ", stepId, name,
                interval.StepStartTimeInpUnits(intervalStepId, false));
            sb.FormatInvariantAppend("LOAD CASE\n");

            if (loadCasesFixed.Length > 0)
            {
                sb.FormatInvariantAppend("   FIXED\n");
                sb.FormatInvariantAppend("{0}", loadCasesFixed);
            }

            if (loadCasesIncrement.Length > 0)
            {
                sb.FormatInvariantAppend("   INCREMENT\n");
                sb.FormatInvariantAppend("{0}", loadCasesIncrement);
            }

            sb.AppendLine("   ; ");

            return sb.ToString();
        }

        /// <summary>
        /// Executes a step previously defined by WriteStepDynamic or WriteStepCreep. It applies the
        /// same saving rules and monitor output as WriteStep.
        /// </summary>
        private string WriteStepDynamicExecute(int stepId, AmInterval interval, int intervalStepId)
        {
            var sb = new StringBuilder();
            sb.AppendLine("\n");
            sb.FormatInvariantAppendLine("STEP ID {0} Execute ", stepId);

            sb.AppendLine("OUTPUT LOCATION ELEMENTS RECOVERY NEAREST_IP ");

            if (interval.SavingMode == SavingMode.SaveAll || (interval.SavingMode == SavingMode.SaveLastOne && intervalStepId == interval.NumberOfSteps) ||
                (interval.SavingMode == SavingMode.SaveEachNthPlusLastOne && intervalStepId == interval.NumberOfSteps) ||
                (interval.SavingMode == SavingMode.SaveEachNthPlusLastOne && intervalStepId % interval.NthStepToSave == 0))
            {
                sb.FormatInvariantAppendLine("STORE TO \"{0}.{1:D4}\" ", PreProject.Instance.Name, stepId);
            }

            sb.Append(WritePrintMonitor());
            sb.FormatInvariantAppendLine("LABEL \"STEP_RESTORE_{0:D4}\"", stepId);


            return sb.ToString();
        }




        /// <summary>
        /// Rewrites monitors.csv after each executed step, so the file is overwritten each time.
        /// The regular expression prints every MONITOR_SET_2 item except the one whose name begins
        /// with the excluded convergence monitor, using a negative lookahead.
        /// </summary>
        private string WritePrintMonitor()
        {
            StringBuilder sb = new StringBuilder();
            sb.FormatInvariantAppendLine("   PRINT file_open \"{0}.csv\" overwrite ", "monitors");
            sb.AppendLine("   PRINT FORMAT_CSV_ON REGEX_ON LOCATION OUTPUT_DATA DATA LIST \"(?!MONITOR_SET_2_CONVERGENCEMONITORINSTEP)MONITOR_SET_2.*\" END ; ");
            sb.AppendLine("   PRINT file_close ");
            return sb.ToString();
        }
    }
}
