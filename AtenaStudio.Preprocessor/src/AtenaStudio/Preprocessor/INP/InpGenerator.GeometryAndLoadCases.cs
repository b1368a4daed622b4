/*
 * Builds text blocks of an analysis input file in StringBuilders: element-type geometry, T3D
 * selections, load cases, eigenvalue settings, and the task-level transient and construction-time
 * setup written before the intervals. WriteElementTypesGeometry stores the 3D beam curves and
 * shell tops it collects in instance fields. CreateSelections assigns those same fields from
 * per-type maps before each call to a selection writer. Load cases go through WriteLoadCaseBefore,
 * which reads and extends a caller-supplied list of written cases. WriteLoadCaseInside repeats
 * cyclic total selfweight cases in an interval's later steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Text;
using System.Windows;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementGeometries;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.INP
{
    public sealed partial class InpGenerator : ObservableObject
    {
        #region Public

        /// <summary>
        /// Writes each assigned element type's geometry block after a comment line naming its main
        /// type, id and name. For the four beam and shell geometry kinds it collects per-variant
        /// geometries from the base element type of the construction process that points back to
        /// this type's id. Such a process must exist, or the member access on the null
        /// FirstOrDefault result throws. The geometry checks come before the REType check, so a
        /// reinforcement type whose geometry is one of those kinds goes down a geometry branch.
        /// </summary>
        public void WriteElementTypesGeometry(IEnumerable<ElementType> assignedElementTypes, StringBuilder sb)
        {

            foreach (ElementType elType in assignedElementTypes)
            {
                sb.FormatAppend("// New geometry for {0} #{1} {2}\n", elType.ElementMainType, elType.Id, elType.Name);
                if (elType.Geometry is GeometryBeam1D)
                {

                    InpGeneratorHelper.CollectBeam1dGeometries(
                        elType.ConstructionProcesses.FirstOrDefault(e => e.AnotherElementType.Id == elType.Id).BaseElementType,
                        out _beam1dGeometries);

                    // prevScale starts Unset and is passed by reference, so whatever InpString
                    // leaves in it carries over to the next collected geometry.
                    CcVector3d prevScale = CcVector3d.Unset;

                    foreach (var pair in _beam1dGeometries)
                    {
                        CcVector3d newScale = pair.Value;
                        // A negative key marks a mirrored variant and the value is its scale; for
                        // example, key -2 gives mirror true and key 3 gives mirror false.
                        bool mirror = (pair.Key < 0);

                        if (elType.Geometry is GeometryBeam1D geometryBeam1D)
                        {
                            // These branches write with GeometryInpId + 1, while the plain branch
                            // at the end uses GeometryInpId unchanged.
                            var inpString = geometryBeam1D.InpString(elType.GeometryInpId + 1, ref prevScale, ref newScale, mirror, null, null);
                            sb.Append(inpString);
                        }
                    }
                }
                else if (elType.Geometry is GeometryShell2D)
                {
                    InpGeneratorHelper.CollectShell2DGeometries(
                        elType.ConstructionProcesses.FirstOrDefault(e => e.AnotherElementType.Id == elType.Id).BaseElementType,
                        out this._shell2DGeometries);

                    CcVector3d prevScale = CcVector3d.Unset;

                    foreach (var pair in _shell2DGeometries)
                    {
                        CcVector3d newScale = pair.Value;
                        bool mirror = (pair.Key < 0);

                        if (elType.Geometry is GeometryShell2D geometryShell2D)
                        {
                            var inpString = geometryShell2D.InpString(elType.GeometryInpId + 1, ref newScale, ref prevScale, mirror, null);
                            sb.Append(inpString);
                        }
                    }
                }
                else if (elType.Geometry is GeometryBeam3D)
                {
                    var baseType = elType.ConstructionProcesses.FirstOrDefault(e => e.AnotherElementType.Id == elType.Id).BaseElementType;
                    // Besides the geometries, the right-top and right-bottom curves are stored in
                    // instance fields, which CreateSelections later sets again per type before
                    // writing that type's selections.
                    InpGeneratorHelper.CollectBeam3dGeometries(
                        baseType,
                        out this._beam3DGeometries, out this._rightTopBeamCurves, out this._rightBottomBeamCurves);

                    CcVector3d prevScale = CcVector3d.Unset;

                    foreach (var pair in _beam3DGeometries)
                    {
                        if (elType.Geometry is GeometryBeam3D geometryBeam3D)
                        {

                            var inpString = string.Empty;
                            // Curve-defined beams are written against selection names formed from
                            // the RT and RB prefixes plus the base type's id, with prevScale
                            // passed for both vectors. Other beams pass the entry's own V1 and V3
                            // by reference, so InpString can change those stored values.
                            if (pair.Value.DefinedByCurves)
                                inpString = geometryBeam3D.InpString(elType.GeometryInpId + 1, ref prevScale, ref prevScale, true, SelectionNameBeamCurvesRT + baseType.Id, SelectionNameBeamCurvesRB + baseType.Id);
                            else
                                inpString = geometryBeam3D.InpString(elType.GeometryInpId + 1, ref pair.Value.V1, ref pair.Value.V3, false, null, null);
                            sb.Append(inpString);
                        }
                    }
                }
                else if (elType.Geometry is GeometryShell3D)
                {
                    var baseType = elType.ConstructionProcesses.FirstOrDefault(e => e.AnotherElementType.Id == elType.Id).BaseElementType;
                    // Shell tops are kept in an instance field in the same way as the beam curves.
                    InpGeneratorHelper.CollectShell3DGeometries(
                        baseType,
                        out this._shell3DGeometries, out this._topShellSurfaces);

                    CcVector3d prevScale = CcVector3d.Unset;

                    foreach (var pair in _shell3DGeometries)
                    {
                        if (elType.Geometry is GeometryShell3D geometryShell)
                        {

                            var inpString = string.Empty;
                            // Top-defined shells refer to the selection named by the shell-tops
                            // prefix plus the base type's id, and pass V1 with prevScale. Other
                            // shells pass their own V1 and V3.
                            if (pair.Value.DefinedByTop)
                                inpString = geometryShell.InpString(elType.GeometryInpId + 1, ref pair.Value.V1, ref prevScale, true, SelectionNameShellTops + baseType.Id);
                            else
                                inpString = geometryShell.InpString(elType.GeometryInpId + 1, ref pair.Value.V1, ref pair.Value.V3, false, null);
                            sb.Append(inpString);
                        }
                    }

                }
                else if (elType is REType)
                {
                    // Only the reinforcement type of this entry is written here.
                    var rETypes = new[] { (REType)elType };
                    this.WriteRETypes(rETypes, sb, true);

                    // Functions are matched by reference against this type in their ParentRETypes,
                    // and are written with the same true flag that was used for the type itself.
                    var functionsWithThisRetype = DataCenter.Instance.AmFunctions.Where(f =>
                        f.ParentRETypes.Any(e => e == elType)).ToList();

                    this.CreateOtherFunctions(functionsWithThisRetype, sb, true);
                }
                else
                {
                    // Any other geometry writes a single line of its own text.
                    sb.AppendLine(elType.Geometry.InpString(elType.GeometryInpId));
                }
            }
        }

        /// <summary>
        /// Returns the selection block as text. It is empty when no T3D geometry exists and both
        /// per-type maps are empty.
        /// </summary>
        private string CreateSelections(BackgroundWorker worker)
        {
            var sb = new StringBuilder();

            // The expand command is written once, ahead of all per-type selections.
            if (ExistsAnyT3dGeometry)
            {
                sb.AppendLine("// Selections");
                sb.FormatAppendLine("T3D_EXPAND_SELECTIONS ALL");
                sb.AppendLine("");
            }
            // Each 3D beam or shell type's selections, from the sets its writing collected.
            foreach (var type in _beamCurvesOfTypes)
            {
                (_rightTopBeamCurves, _rightBottomBeamCurves) = type.Value;
                // The shared curve fields are set before the call, since the call itself receives
                // only the builder, the worker and the type key.
                this.CreateBeam3dSelections(sb, worker, type.Key);
            }
            foreach (var type in _shellTopsOfTypes)
            {
                _topShellSurfaces = type.Value;
                this.CreateShell3dSelections(sb, worker, type.Key);
            }

            return sb.ToString();
        }
        
        /// <summary>
        /// The caller's writtenLoadCases list is both read and extended here, so its contents
        /// decide which non-total cases still need their block.
        /// </summary>
        private void WriteLoadCaseBefore(AmInterval interval, int stepId, List<AmLoadCase> writtenLoadCases, StringBuilder sb)
        {
            foreach (AmIntervalLoadCase ilc in interval.IntervalLoadCases)
            {
                // A case counts as total selfweight only when it is a BodyForce load that is also
                // marked total; a total Spring case, for example, is treated like any other.
                AmLoadCase selfweigthTotalLoadcase = (ilc.LoadCase.LoadType == LoadType.BodyForce && ilc.LoadCase.IsTotal) ? ilc.LoadCase : null;

                // Total selfweight load cases are rewritten in every interval even after first
                // being written; others are written once. Every active row is listed in each step
                // of its interval (WriteLoadStepCoeff) whatever its step numbers, which are local
                // to the interval, so its block is written before the interval's first step; a
                // load case counts as written only when its block is.
                if (!writtenLoadCases.Contains(ilc.LoadCase) || selfweigthTotalLoadcase != null)
                {
                    string loadCase = this.CreateLoadCases(ilc);
                    // AppendLine runs even for an empty result, so an inactive or condition-only
                    // case still adds an empty line. Because such a case is not recorded, a later
                    // interval where its row is active can still write it. Total cases are added
                    // again on each write, so the list may hold duplicates, which Contains does
                    // not mind.
                    sb.AppendLine(loadCase);
                    if (loadCase.Length > 0)
                        writtenLoadCases.Add(ilc.LoadCase);
                }
            }
        }

        /// <summary>
        /// Repeats total selfweight load cases inside an interval's later steps when any of their
        /// conditions uses a cyclic function. Step 1 is skipped, since WriteLoadCaseBefore writes
        /// such cases before the interval's first step.
        /// </summary>
        private void WriteLoadCaseInside(AmInterval interval, int intervalStepId, StringBuilder sb)
        {
            foreach (AmIntervalLoadCase ilc in interval.IntervalLoadCases)
            {
                AmLoadCase selfweigthTotalLoadcase = (ilc.LoadCase.LoadType == LoadType.BodyForce && ilc.LoadCase.IsTotal) ? ilc.LoadCase : null;

                if (selfweigthTotalLoadcase != null)
                {
                    // A condition whose AllFunctions is null counts as having no cyclic function.
                    // For example, a cyclic total case is written again in step 3 but not in step
                    // 1.
                    if (selfweigthTotalLoadcase.AllConditions.Any(r => r.AllFunctions != null && r.AllFunctions.Any(f => f.FunctionType == AmFunctionType.Cyclic)) && intervalStepId != 1)
                    {
                        sb.FormatAppendLine("LOAD CASE ID {0} NAME \"{1}\" ", selfweigthTotalLoadcase.Id, selfweigthTotalLoadcase.Name);
                        // The interval step is stored in the shared ActiveState before the
                        // conditions' InpString calls, so any of them that read it see this step.
                        ActiveState.IntervalStepId = intervalStepId;
                        foreach (AmCondition c in selfweigthTotalLoadcase.AllConditions)
                        {
                            sb.AppendLine(c.InpString());
                        }
                        // The block ends with a terminator and no line break, so whatever the
                        // caller appends next follows on the same line.
                        sb.Append("   ;");
                    }
                }
            }
        }

        /// <summary>
        /// Builds one load case's block: a comment line with its name, then either the spring form
        /// or the normal form of the case.
        /// </summary>
        private string CreateLoadCases(AmIntervalLoadCase ilc)
        {
            // Inactive cases and condition-only cases produce an empty string.
            if (!ilc.IsActive || ilc.LoadCase.LoadType == LoadType.ConditionsOnly)
                return string.Empty;

            var sb = new StringBuilder();
            var lc = ilc.LoadCase;
            sb.FormatInvariantAppendLine("//   Load case: {0}", lc.Name);
            if (lc.LoadType == LoadType.Spring)
                sb.AppendLine(lc.InpForSpring());
            else sb.AppendLine(lc.InpString());

            return sb.ToString();
        }

        /// <summary>
        /// Wraps the parameters' own text with a trailing line break.
        /// </summary>
        private string CreateSolutionParameters(AmParameters parameters)
        {
            var sb = new StringBuilder();
            sb.AppendLine(parameters.InpString());
            return sb.ToString();
        }

        /// <summary>
        /// Returns the eigenvalue analysis block for an interval, or an empty string when the
        /// interval does not request eigenvalues.
        /// </summary>
        private string CreateEigenCalculation(AmInterval interval)
        {
            var sb = new StringBuilder();

            if (interval.Eigenvalue) // Vypocet vlastnich frekvenci
            {
                sb.AppendLine("// Calculate_Eigenvalues-Vectors");
                // Invariant formatting keeps decimal points in values such as the error tolerance
                // independent of the current culture. Booleans are written as YES or NO.
                sb.FormatInvariantAppendLine("   SET NUMBER_OF_EIGENVALS {0}", interval.NumberOfEigenvalues);
                sb.FormatInvariantAppendLine("   SET MAX_EIGENVAL_ERROR {0}", interval.MaxEigenvalError);
                sb.FormatInvariantAppendLine("   SET MAX_NUMBER_OF_SSPACE_ITERATIONS {0}", interval.MaxNumberSubspaceIterations);
                sb.FormatInvariantAppendLine("   SET STURM_SEQUENCE_CHECK {0}", interval.SturmSequence ? "YES" : "NO");
                sb.FormatInvariantAppendLine("   SET MAX_NUMBER_OF_JACOBI_ITERATIONS {0}", interval.MaxNumberJacobiIterations);
                sb.FormatInvariantAppendLine("   SET NUMBER_OF_PROJ_VECS {0}", interval.NumberProjectionVectors);
                sb.FormatInvariantAppendLine("   SET NORMALIZE_EIGENVECTORS {0}", (interval.NormalizeEigenvectors ? "YES" : "NO"));
                // Appending a newline with AppendLine leaves two line breaks, so a blank line
                // comes before the load case.
                sb.AppendLine("\n");

                var sb_save = new StringBuilder();
                // Load step coefficients for step 1 are built in a separate builder so they can be
                // inserted right after the EIGENVECTORS LOAD CASE keyword.
                WriteLoadStepCoeff(interval, 1, sb_save, false, 0d);

                sb.FormatInvariantAppend("EIGENVECTORS LOAD CASE\n{0}", sb_save);
                // The D4 format pads the index, so results are stored under the project name
                // followed by -e.0001.
                sb.FormatInvariantAppendLine("STORE TO \"{0}-e.{1:D4}\" ", PreProject.Instance.Name, 1);
                sb.FormatInvariantAppendLine("   OUTPUT STANDARD RECORD LENGTH 800 LOCATION OUTPUT_DATA DATA LIST \"EIGENVALUES\" END;");
            }

            return sb.ToString();
        }


        
        #endregion

        #region Private


        /// <summary>
        /// Returns the task-level text written ahead of the intervals: transient settings for
        /// dynamic or transport tasks, then element group deactivation for construction sequences.
        /// Either part may be empty, so the result can be an empty string.
        /// </summary>
        private string BeforeIntervals()
        {

            StringBuilder sb = new StringBuilder();
            IEnumerable<AmInterval> intervals;

            if (this.Task is AmTaskDynamic)
            {
                var taskDynamic = this.Task as AmTaskDynamic;
                sb.FormatInvariantAppendLine("SET TRANSIENT TIME CURRENT {0:E} ", this.Task.StartTimeInpUnits); // Aktuální čas, může být v průběhu výpočtu aktualizován

                // Only the four listed methods emit method lines, so any other value writes none
                // here. Modified Wilson reuses the WILSON THETA parameter command.
                if (taskDynamic.DynamicAnalysisMethod == DynamicAnalysisMethod.Newmark)
                {
                    sb.FormatInvariantAppendLine("SET TRANSIENT NEWMARK_METHOD ; "); // Aktivace metody pro výpočet dynamiky konstrukce
                    sb.FormatInvariantAppendLine("SET TRANSIENT NEWMARK BETA {0} GAMMA {1}", taskDynamic.ParameterBeta, taskDynamic.ParameterGamma); // Nastavení typu a parametrů metody pro analýzu dynamiky
                }
                else if (taskDynamic.DynamicAnalysisMethod == DynamicAnalysisMethod.HilberHughesTaylor)
                {
                    sb.FormatInvariantAppendLine("SET TRANSIENT HUGHES_ALPHA_METHOD ; ");
                    sb.FormatInvariantAppendLine("SET TRANSIENT HUGHES ALPHA {0} BETA {1} GAMMA {2}", taskDynamic.ParameterAlpha, taskDynamic.ParameterBeta, taskDynamic.ParameterGamma);
                }
                else if (taskDynamic.DynamicAnalysisMethod == DynamicAnalysisMethod.Wilson)
                {
                    sb.FormatInvariantAppendLine("SET TRANSIENT WILSON_THETA_METHOD  ; ");
                    sb.FormatInvariantAppendLine("SET TRANSIENT WILSON THETA {0} ", taskDynamic.ParameterTheta);
                }
                else if (taskDynamic.DynamicAnalysisMethod == DynamicAnalysisMethod.ModifiedWilson)
                {
                    sb.FormatInvariantAppendLine("SET TRANSIENT MODIFIED_WILSON_THETA_METHOD ; ");
                    sb.FormatInvariantAppendLine("SET TRANSIENT WILSON THETA {0} ", taskDynamic.ParameterTheta);
                }

                if (taskDynamic.IsDampingByCoeff) // Jestli bude tlumeni definovano pomoci koeficientu
                {
                    // The mass and stiffness lines are closed together by the lone semicolon line.
                    sb.FormatInvariantAppendLine("DAMPING MASS COEFFICIENT {0} ", taskDynamic.DampingMassCoeff);
                    sb.FormatInvariantAppendLine("STIFFNESS COEFFICIENT {0} ", taskDynamic.DampingStiffnessCoeff);
                    sb.FormatInvariantAppendLine(" ; ");
                }
                else // Ted je tam ten pripad, ze mame definovane tlumeni derivovane z regrese 
                {
                    sb.FormatInvariantAppendLine("SET TRANSIENT DAMPING REGRESSION"); // ridici prikaz pro regrese
                    // Each regression becomes one MODE row with its id, angular velocity, damping
                    // and weight, and CALCULATE closes the list. With no regressions, only the two
                    // command lines are written.
                    foreach (AmRegression regression in taskDynamic.Regressions)
                    {
                        sb.FormatInvariantAppendLine("   MODE {0} OMEGA {1} KSI {2} WEIGHT {3}", regression.Id, regression.AngularVelocity, regression.Damping, regression.Weight);
                    }
                    sb.FormatInvariantAppendLine("CALCULATE ;");
                }
            }

            if (this.Task is AmTaskTransport)
            {
                var taskTransport = this.Task as AmTaskTransport;
                // Transport tasks always use Crank-Nicholson time integration with the task's
                // theta. Export paths are added only when results export is enabled.
                sb.FormatInvariantAppendLine("SET TRANSIENT TIME CURRENT {0:E} ", this.Task.StartTimeInpUnits); // Aktuální čas, může být v průběhu výpočtu aktualizován
                sb.FormatInvariantAppendLine("SET TRANSIENT TIME_INTEGRATION CRANK_NICHOLSON ");
                sb.FormatInvariantAppendLine("THETA {0} ", taskTransport.CrankNicholsonTheta);

                if (taskTransport.ExportTransportResults)
                {
                    sb.FormatInvariantAppendLine("\n");
                    sb.FormatInvariantAppendLine("HISTORY OVERWRITE EXPORT GEOMETRY \"{0}\"  ", taskTransport.ExportGeometryTo);
                    sb.FormatInvariantAppendLine("RESULTS \"{0}\"  ", taskTransport.ExportResultsTo);
                }
            }

            // Only intervals flagged for construction that have at least one active row take part.
            // The query is lazy, so Count() and the loop below each enumerate the task's intervals
            // again.
            intervals = this.Task.Intervals.Where(i => i.ConstructionDefinition && i.ConstructionDefinitions.Count > 0 &&
                 i.ConstructionDefinitions.Any(cd => cd.ActivateRow));

            if (intervals.Count() > 0)
            {
                // Hash sets drop duplicates, so a type or process shared by several rows or
                // intervals is handled once.
                var elementTypesForDeactivation = new HashSet<ElementType>();
                var constructionDefinitions = new HashSet<AmConstructionProcess>();
                foreach (var interval in intervals)
                {
                    foreach (var congroup in interval.ConstructionDefinitions)
                    {
                        if (congroup.ActivateRow)
                        {
                            var constructionProcess = congroup.BaseConstructionProcess;

                            // Processes assignable to a macro element contribute the macro's
                            // element and interface types when these are set. Other processes
                            // contribute the element type of each of their geometry items.
                            if (constructionProcess.AssignableToMacroElement)
                            {
                                if (constructionProcess.MacroElement != null)
                                {
                                    if (constructionProcess.MacroElement.ElementType != null)
                                        elementTypesForDeactivation.Add(constructionProcess.MacroElement.ElementType);
                                    if (constructionProcess.MacroElement.InterfaceType != null)
                                        elementTypesForDeactivation.Add(constructionProcess.MacroElement.InterfaceType);
                                }
                            }
                            else
                            {
                                foreach (var item in constructionProcess.Geometry)
                                {
                                    elementTypesForDeactivation.Add(item.ElementType);
                                }
                            }
                            if (congroup.BaseConstructionProcess != null)
                                constructionDefinitions.Add(congroup.BaseConstructionProcess);
                        }
                    }
                }

                // Nothing is written when no element type was found, even if active rows exist.
                if (elementTypesForDeactivation.Count > 0)
                {
                    // For example, a task duration of 10 with a multiplier of 3 gives a construct
                    // time of 30 for every group.
                    double _constrTime = this.Task.DurationInpUnits * _maxTaskDurationMultiplier; // Z nejakeho duvodu potrebujeme aby se konstrookce skutecne postavila - proto timhle parametr vynasobime nejakym parametrem
                    sb.AppendLine("//   Deactivation of element groups");
                    sb.AppendLine();
                    foreach (var item in constructionDefinitions)
                    {
                        // Only CSV-trajectory processes get a selection assembled from their
                        // geometry items. REType items ask for their T3D selection name with the
                        // second flag set.
                        if (item.CommonProperties.TrajectoryDefinition == TrajectoryDefinition.CSV)
                        {
                            sb.FormatAppendLine("SELECTION \"{0}\"", item.GetGeneralGeometryElementsSelection());
                            foreach (var el in item.Geometry)
                            {
                                sb.FormatAppendLine("   SOFT INSERT \"{0}\"", el.T3dSelectionName(false, el.ElementType is REType ? true : false));
                            }
                            sb.AppendLine();
                        }
                    }

                    foreach (var elementGroup in elementTypesForDeactivation)
                    {
                        var selectionNames = new HashSet<string>();
                        // Only entities tied to a construction process give selection names.
                        // Macro-element solids use the interface or element property name,
                        // depending on whether the group is a 3D interface type. Other entities
                        // use their process's general selection.
                        foreach (GmObject geomEntity in elementGroup.GeometryEntities)
                        {
                            if (geomEntity.ConstructionProcess != null)
                            {
                                if (geomEntity is GmMacroElementSolid gmMacroElementSolid)
                                {
                                    if (elementGroup is Interface3DType)
                                        selectionNames.Add(GmMacroElementSolid.GetInterfaceElementPropName(gmMacroElementSolid.Id));
                                    else
                                        selectionNames.Add(GmMacroElementSolid.GetElementPropName(gmMacroElementSolid.Id));
                                }
                                else
                                    selectionNames.Add(geomEntity.ConstructionProcess.GetGeneralGeometryElementsSelection());
                            }
                        }
                        // Construct time lines for every name and group come before all activation
                        // lines of this type; for example, 2 names and 3 groups give 6 time lines
                        // followed by 6 activation lines.
                        foreach (var selectionName in selectionNames)
                        {
                            foreach (int grId in elementGroup.GetGroupsId())
                            {
                                sb.FormatInvariantAppendLine("SELECTION \"{0}\" ELEMENT_CONSTRUCT_TIME {1} GROUP {2}", selectionName, _constrTime, grId);
                            }
                        }
                        foreach (var selectionName in selectionNames)
                        {
                            foreach (int grId in elementGroup.GetGroupsId())
                            {
                                sb.FormatAppendLine("SELECTION \"{0}\" CONSTRUCT_TIME_DEPENDENT_ACTIVE GROUP {1}", selectionName, grId);
                            }
                        }
                        // A blank line separates the blocks of successive element types.
                        sb.AppendLine();
                    }
                }
            }

            return sb.ToString();
        }

        #endregion
    }
}
