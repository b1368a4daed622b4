/*
 * Runs an interactive, undoable command that sets which geometric entities an element type is
 * assigned to, using viewport selection, a command line of IDs or a replayed script. Starting with
 * an element type snapshots its current geometry, preselects it and freezes every entity the
 * assignment predicate rejects. Confirming treats the whole current selection as the new
 * assignment, removes and adds the difference under an undo stamp, records a script line and
 * exits. Exit reports the counts of newly assigned and unassigned entities against the snapshot
 * and clears the shared scene and ActiveState settings. Script replay parses seven arguments into
 * an element type and a geometry list and applies them without the interactive steps.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Commands
{
	using Commands = AtenaStudio.Localization.Commands;
    /// <summary>
    /// Single shared instance: all interaction state lives in instance fields, so only one
    /// assignment session can be active at a time.
    /// </summary>
    public sealed class ElementTypeToGeometryAssignCommand : InteractiveCommand, IScriptable
    {
        /// <summary>
        /// Created once by the static constructor and exposed through Instance; the constructor is
        /// private.
        /// </summary>
        private static readonly ElementTypeToGeometryAssignCommand _instance;

        /// <summary>
        /// Element type being edited in the current interactive session; Prompt, Exit,
        /// getElTypeLabel and the counting helper all read it, so they need startInteraction to
        /// have set it first.
        /// </summary>
        private ElementType _elType;
        /// <summary>
        /// True between startInteraction and Exit; while set, a further ElementType parameter
        /// applies the selection instead of starting a new session.
        /// </summary>
        private bool _assigning;
        /// <summary>
        /// Snapshot of the element type's geometry when the session started, used as the baseline
        /// for the new and unassigned counts.
        /// </summary>
        private List<GmObject> _savedOriginGeometry;

        #region StartStop

        #region StartAssigningChanged

        /// <summary>
        /// Raised as the last step of startInteraction, once selection, freezing and tooltips are
        /// in place.
        /// </summary>
        public event Action StartAssigningChanged;

        #endregion

        #region FinishAssigningChanged

        /// <summary>
        /// Raised from Exit after ActiveState is cleared and before base.Exit runs.
        /// </summary>
        public event Action FinishAssigningChanged;

        #endregion

        #endregion // StartStop

        #region Instance

        static ElementTypeToGeometryAssignCommand()
        {
            _instance = new ElementTypeToGeometryAssignCommand();
        }

        public static ElementTypeToGeometryAssignCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion // Instance

        /// <summary>
        /// Passes the undo/redo label to the base; the start format string takes geometry type,
        /// element type label and key hints, and the end one takes geometry type, label, new count
        /// and unassigned count.
        /// </summary>
        private ElementTypeToGeometryAssignCommand()
            : base(Commands.ElementTypeToGeometryAssignUndoRedo)
        {
            _startInformation = Commands.ElementTypeToGeometryAssignStartInformation;
            _endInformation = Commands.ElementTypeToGeometryAssignEndInformation;
        }

        #region Prompts

        /// <summary>
        /// Chooses the command-line hint from the target geometry type; interface types and
        /// combined flag values match no case and give an empty prompt.
        /// </summary>
        public string Prompt
        {
            get
            {
                switch (_elType.TargetGmType)
                {
                    case GmObjectType.Point:
                        return Commands.PointsSeparatedByComma;
                    case GmObjectType.Curve:
                        return Commands.CurvesSeparatedByComma;
                    case GmObjectType.Surface:
                        return Commands.SurfacesSeparatedByComma;
                    case GmObjectType.Solid:
                        return Commands.SolidsSeparatedByComma;
                    default:
                        return string.Empty;
                }
            }
        }

        #endregion // Prompts


        /// <summary>
        /// Dispatches on the parameter's runtime type: an ElementType starts or confirms a session,
        /// true confirms, false cancels, a tuple replays a script, a string is a command line of
        /// IDs, and any other type throws.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is ElementType)
            {
                if (!_assigning)
                {
                    _elType = (parameter as ElementType) ?? DataCenter.Instance.ElementTypes[(int)parameter];
                    startInteraction();
                }
                else
                {
                    // A second execution with an element type while assigning acts like Enter; the
                    // passed type is ignored and the session's _elType is used.
                    applyAssigning(_elType, DataCenter.Instance.SelectedGmObjects, false);
                }
            }
            else if (parameter is bool)
            {
                // Both true here and Apply confirm with the current selection as the full desired
                // assignment.
                if ((bool)parameter == true)
                {
                    applyAssigning(_elType, DataCenter.Instance.SelectedGmObjects, false);
                }
                else
                {
                    Exit();
                }
            }
            else if (parameter is Tuple<ElementType, IEnumerable<GmObject>>)
            { 
                // Produced by TryParseScript, so it holds the element type and its already
                // filtered geometry.
                processScript(parameter);
            }
            else if (parameter is string)
            {
                // Text typed on the command line is read as IDs and only adds to the selection;
                // nothing is applied until confirmation.
                processCommandLine((string)parameter);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        #region UndoRedo 

        /// <summary>
        /// Restores every DataCenter collection from the stamp, not only element types, since
        /// adding or removing geometry also touches the geometry objects; a redraw then shows the
        /// restored state.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids,
                DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.GmInterfaces3d, DataCenter.Instance.Materials, DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks, DataCenter.Instance.AmMonitors, DataCenter.Instance.AmSelections, DataCenter.Instance.FEMeshSizeParams,
                DataCenter.Instance.FEMeshTypeParams, DataCenter.Instance.FEMeshAdvancedParams, DataCenter.Instance.FEMeshExtrusionParams,
                DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids,
                DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.GmInterfaces3d, DataCenter.Instance.Materials, DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks, DataCenter.Instance.AmMonitors, DataCenter.Instance.AmSelections, DataCenter.Instance.FEMeshSizeParams,
                DataCenter.Instance.FEMeshTypeParams, DataCenter.Instance.FEMeshAdvancedParams, DataCenter.Instance.FEMeshExtrusionParams,
                DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        } 

        #endregion // UndoRedo 

        #region Scripting

        /// <summary>
        /// Serialises the element type's name and its full current assignment, so replay sets the
        /// complete list rather than a difference.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is ElementType)
            {
                var elType = parameter as ElementType;
                // The name is written first, matching args[0] in TryParseScript.
                var content = (new object[] { elType.Name }).ToStringSeparatedByComma(new string[] { "name" }, new bool[1]);
                // The six geometry lists are written in the same order TryParseScript reads them
                // from args[1] to args[6].
                content += ScriptHelper.CreateScriptBodyFromGeometryList(elType.Points, "points", true);
                content += ScriptHelper.CreateScriptBodyFromGeometryList(elType.Curves, "curves", true);
                content += ScriptHelper.CreateScriptBodyFromGeometryList(elType.Surfaces, "surfaces", true);
                content += ScriptHelper.CreateScriptBodyFromGeometryList(elType.Solids, "solids", true);
                content += ScriptHelper.CreateScriptBodyFromGeometryList(elType.Interfaces2d, "interfaces2d", true);
                content += ScriptHelper.CreateScriptBodyFromGeometryList(elType.Interfaces3d, "interfaces3d", true);
                return ScriptManager.CreateScript(GetType().Name, content);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Needs exactly seven arguments: the element type name and then six geometry lists; any
        /// other count, an unknown name or a list that fails to convert makes the whole parse fail
        /// with a null result.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 7)
            {
                if (!args[0].ToString().TryParse(out string name, MessageDisplayType.MLCenter, true))
                {
                    return false;
                }

                if (!FindHelper.TryFindEntity(name, DataCenter.Instance.ElementTypes, out ElementType elTypeToAssign))
                {
                    return false;
                }
                // Set to the found element type before the geometry filters run, the same pairing
                // startInteraction makes before setting SelectPredicate.
                ActiveState.TemplatedObject = elTypeToAssign;

                List<GmObject> geometryToAssign = new List<GmObject>();

                // A null argument means that kind of geometry is absent and is skipped, so only
                // entities from non-null lists are assigned.
                if (args[1] != null)    // points
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[1], out List<GmPoint> pts))
                    {
                        return false;
                    }
                    // Entities failing GeometryAssignPredicate are dropped silently rather than
                    // failing the parse.
                    geometryToAssign.AddRange(pts.Where(p => ElementTypeConstants.GeometryAssignPredicate(p)).ToList());
                }

                if (args[2] != null)    // curves
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[2], out List<GmCurve> curves))
                    {
                        return false;
                    }
                    geometryToAssign.AddRange(curves.Where(c => ElementTypeConstants.GeometryAssignPredicate(c)).ToList());
                }

                if (args[3] != null)    // surfaces
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[3], out List<GmSurface> surfaces))
                    {
                        return false;
                    }
                    geometryToAssign.AddRange(surfaces.Where(c => ElementTypeConstants.GeometryAssignPredicate(c)).ToList());
                }

                if (args[4] != null)    // solids
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[4], out List<GmSolid> solids))
                    {
                        return false;
                    }
                    geometryToAssign.AddRange(solids.Where(s => ElementTypeConstants.GeometryAssignPredicate(s)).ToList());
                }

                if (args[5] != null)    // interfaces2d
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[5], out List<GmInterface2d> interfaces2d))
                    {
                        return false;
                    }
                    geometryToAssign.AddRange(interfaces2d.Where(i => ElementTypeConstants.GeometryAssignPredicate(i)).ToList());
                }

                if (args[6] != null)    // interface3d
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[6], out List<GmInterface3d> interfaces3d))
                    {
                        return false;
                    }
                    geometryToAssign.AddRange(interfaces3d.Where(i => ElementTypeConstants.GeometryAssignPredicate(i)).ToList());
                }

                // The tuple type here must match the check in DoExecute, which routes it to
                // processScript.
                result = new Tuple<ElementType, IEnumerable<GmObject>>(elTypeToAssign, geometryToAssign);
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Same as confirming with Enter: the current selection becomes the assignment and the
        /// session ends.
        /// </summary>
        public override void Apply()
        {
            applyAssigning(_elType, DataCenter.Instance.SelectedGmObjects, false);
        }

        public override void Escape()
        {
            Exit();
        }

        /// <summary>
        /// Set differences against the session snapshot: for example, a snapshot of {A, B} and a
        /// current assignment of {B, C} give one newly assigned (C) and one unassigned (A).
        /// </summary>
        private void getNewlyAssignedAndUnassignedGeometry(out int newAssignedGeometryCount, out int unassignedGeometryCount)
        {
            // count new assigned entities
            newAssignedGeometryCount = 0;
            foreach (var o in _elType.GeometryEntities)
            {
                if (!_savedOriginGeometry.Contains(o))
                {
                    newAssignedGeometryCount += 1;
                }
            }

            // count unassigned entities 
            unassignedGeometryCount = 0;
            foreach (var o in _savedOriginGeometry)
            {
                if (!_elType.GeometryEntities.Contains(o))
                {
                    unassignedGeometryCount += 1;
                }
            }
        }

        /// <summary>
        /// Ends the session on both confirm and cancel; on cancel the counts are both zero, since
        /// nothing was changed.
        /// </summary>
        public override void Exit()
        {
            // The report and unfreezing only run when not scripting, matching the paths where
            // startInteraction set up the snapshot and freezing.
            if (!ActiveState.Scripting)
            {
                getNewlyAssignedAndUnassignedGeometry(out int newAssignedGeometryCount, out int unassignedGeometryCount);

                // information
                var geomType = _elType.TargetGmType.ToString().ToLower();
                var elTypeLabel = getElTypeLabel();
                var newlyAssigned = newAssignedGeometryCount;
                var unassignedGeometry = unassignedGeometryCount;
                var info = string.Format(_endInformation, geomType, elTypeLabel, newlyAssigned, unassignedGeometry);
                MessageCenter.Instance.EndEventMessageWithoutTime(info);

                // cursor tips
                foreach (var o in DataCenter.Instance.GmObjects)
                {
                    o.IsFrozen = false;
                    o.ToolTip = null;
                }
            }

            // Cleared before base.Exit so a following ElementType parameter starts a fresh
            // session.
            _assigning = false;

            ActiveState.TemplatedObject = null;
            ActiveState.SelectPredicate = null;
            RaiseUnmarkedAll(null);
            RaiseForceToRedraw();
            FinishAssigningChanged?.Invoke();

            // Base exit runs last, after the events and shared state have been reset.
            base.Exit();
        }

        protected override void processCommandLine(string text)
        {
            // Text that does not parse as comma-separated integers is ignored without any message.
            if (!text.TryParseArraySeparatedByComma(out int[] ids)) return;

            List<GmObject> entitiesToMark = null;
            // Only the four basic geometry types are looked up by ID; interface types and combined
            // flags fall to the default and mark nothing.
            switch (_elType.TargetGmType)
            {
                case GmObjectType.Point:
                    if (FindHelper.TryFindEntities(ids, DataCenter.Instance.GmPoints, out entitiesToMark)) markEntities(entitiesToMark); break;
                case GmObjectType.Curve:
                    if (FindHelper.TryFindEntities(ids, DataCenter.Instance.GmCurves, out entitiesToMark)) markEntities(entitiesToMark); break;
                case GmObjectType.Surface:
                    if (FindHelper.TryFindEntities(ids, DataCenter.Instance.GmSurfaces, out entitiesToMark)) markEntities(entitiesToMark); break;
                case GmObjectType.Solid:
                    if (FindHelper.TryFindEntities(ids, DataCenter.Instance.GmSolids, out entitiesToMark)) markEntities(entitiesToMark); break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds matching entities to the selection without applying; each entity is checked against
        /// GeometryAssignPredicate, and a null list does nothing.
        /// </summary>
        private static void markEntities(List<GmObject> entitiesToMark)
        {
            if (entitiesToMark != null)
            {
                foreach (var e in entitiesToMark)
                {
                    if (ElementTypeConstants.GeometryAssignPredicate(e))
                    {
                        var newSelectionStatus = SelectionManager.Instance.CreateNewSelectionStatus(e);
                        e.SetSelected(newSelectionStatus);
                    }
                }
            }
        }

        /// <summary>
        /// Script replay skips the interactive setup and goes straight to applying, with
        /// calledFromScript set so the script stamp is used.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var paramTuple = parameter as Tuple<ElementType, IEnumerable<GmObject>>;
            applyAssigning(paramTuple.Item1, paramTuple.Item2, true);
        }

        /// <summary>
        /// Prepares the scene so that the selection starts out equal to the element type's current
        /// assignment; confirming then applies the selection as the complete set, so deselecting an
        /// entity unassigns it.
        /// </summary>
        protected override void startInteraction()
        {
            base.startInteraction();

            // information
            var geomType = _elType.TargetGmType.ToString().ToLower();
            var elTypeLabel = getElTypeLabel();
            var escapeInfo = string.Format("{0}, {1}", Commands.EnterToConfirm, Commands.EscapeToLeave);
            var info = string.Format(_startInformation, geomType, elTypeLabel,  escapeInfo);
            MessageCenter.Instance.StartEventMessageWithoutTime(info);

            _assigning = true;
            // Copied to a list so later changes to the element type do not alter the baseline used
            // by the Exit report.
            _savedOriginGeometry = _elType.GeometryEntities.ToList();
            ShowPrompt(Prompt);            
            RaiseUnmarkedAll(null);

            // scene
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            // Entity-type switching is locked and the mode is set before the selection is built,
            // so the user cannot change which kinds of geometry are selectable during the session.
            Scene.ControlMode = SceneControlMode.SelectPre;

            // owning
            ActiveState.TemplatedObject = _elType;
            ActiveState.SelectPredicate = ElementTypeConstants.GeometryAssignPredicate;

            // assign previous geometry
            SelectionManager.Instance.SelectNoEntityType();
            // TargetGmType is checked as flags, so a type covering several kinds enables each
            // matching selection type and preselects each matching list.
            if (_elType.TargetGmType.HasFlag(GmObjectType.Point))
            {
                SelectionManager.Instance.SelectionEntityType |= SelectionEntityType.Points;
                foreach (var p in _elType.Points)
                {
                    p.Select();
                }
            }
            if (_elType.TargetGmType.HasFlag(GmObjectType.Curve))
            {
                SelectionManager.Instance.SelectionEntityType |= SelectionEntityType.Curves;
                foreach (var c in _elType.Curves)
                {
                    c.Select();
                }
            }
            if (_elType.TargetGmType.HasFlag(GmObjectType.Surface))
            {
                SelectionManager.Instance.SelectionEntityType |= SelectionEntityType.Surfaces;
                foreach (var s in _elType.Surfaces)
                {
                    s.Select();
                }
            }
            if (_elType.TargetGmType.HasFlag(GmObjectType.Solid))
            {
                SelectionManager.Instance.SelectionEntityType |= SelectionEntityType.Solids;
                foreach (var s in _elType.Solids)
                {
                    s.Select();
                }
            }
            if (_elType.TargetGmType.HasFlag(GmObjectType.Interface2d))
            {
                SelectionManager.Instance.SelectionEntityType |= SelectionEntityType.Interfaces2d;
                foreach (var s in _elType.Interfaces2d)
                {
                    s.Select();
                }
            }
            if (_elType.TargetGmType.HasFlag(GmObjectType.Interface3d))
            {
                SelectionManager.Instance.SelectionEntityType |= SelectionEntityType.Interfaces3d;
                foreach (var s in _elType.Interfaces3d)
                {
                    s.Select();
                }
            }

            // cursor tooltips
            foreach (var o in DataCenter.Instance.GmObjects)
            {
                // Entities the predicate rejects are frozen and given the cursor message as a
                // tooltip; Exit later unfreezes all geometry and clears every tooltip.
                if (!ElementTypeConstants.GeometryAssignPredicate(o))
                {
                    o.IsFrozen = true;
                    o.ToolTip = ActiveState.CursorMessage != null? ActiveState.CursorMessage.Item2 : null ;
                }
            }

            StartAssigningChanged?.Invoke();
            RaiseForceToRedraw();
        }

        #region Helper Functions

        /// <summary>
        /// Replaces the element type's assignment with geometryToAssign: entities only in the old
        /// list are removed and entities only in the new list are added, both under the stamp,
        /// inside one message-log batch.
        /// </summary>
        private void applyAssigning(ElementType elType, IEnumerable<GmObject> geometryToAssign, bool calledFromScript)
        {
            // A curve spring type is assigned to a polyline's simple curves, which carry springs.
            if (elType is SpringCurveType)
                geometryToAssign = geometryToAssign.SelectMany(o => o is GmCompoundCurve cc ? cc.SegmentCurves.Cast<GmObject>() : new[] { o }).ToList();

            // store origin geometry
            List<GmObject> originGeometryList = elType.GeometryEntities.ToList();

            // create element type savepoint for undo/redo mechanism
            CommandStamp stamp = calledFromScript? ActiveState.StampOfScriptExecuteCommand : Stamp;
            // With no stamp nothing is saved for undo, but the removals and additions still run.
            if (stamp != null)
            {
                // The element type is saved before any change, so Undo restores its previous
                // assignment.
                DataCenter.Instance.ElementTypes.Save(elType, stamp, true);
            }

            // remove geometry that is not assigned anymore
            CcMessageLog.StartBatch(CcLogMode.Full);
            // Contains on geometryToAssign costs a scan per entity, since it is an IEnumerable;
            // the spring branch above has already turned it into a list.
            foreach (var o in originGeometryList)
            {
                if (!geometryToAssign.Contains(o))
                {
                    elType.RemoveGmObject(o, true, stamp);
                }
            }

            // add newly assigned geometry
            foreach (var o in geometryToAssign)
            {
                // Entities already assigned are left untouched, so duplicates in the selection are
                // not added twice.
                if (!originGeometryList.Contains(o))
                {
                    elType.AddGmObject(o, true, stamp);
                }
            }
            // Ends the batch before the script branch checks BatchHasErrors and before the shell
            // and beam check reads the batch details.
            CcMessageLog.EndBatch();

            // The interactive path relies on _elType and _savedOriginGeometry from
            // startInteraction for its counts.
            if (!calledFromScript)
            {
                ShowErrorMessageIfInvalidShellsOrBeams(elType);

                SendUndoSaved(this);

                // script
                getNewlyAssignedAndUnassignedGeometry(out int newAssignedGeometryCount, out int unassignedGeometryCount);
                // A script line is only recorded when the assignment actually changed; confirming
                // an unchanged selection leaves the history as it was.
                if (!(newAssignedGeometryCount == 0 && unassignedGeometryCount == 0))
                {
                    var script = ToScript(elType);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                }
            }
            else
            {
                // has any errors?
                if (CcMessageLog.BatchHasErrors)
                {
                    // Script replay reports errors collected during the batch instead of running
                    // the shell and beam check.
                    MessageLoggingCenter.Instance.ErrorMessage(CcMessageLog.BatchErrorDetails());
                }
                // Replay always records a script, even when nothing changed.
                var script = ToScript(elType);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);
            }

            // update view
            PreWindowManager.Instance?.UpdateAllRenderingProperties();
            // Both update calls are skipped when no window manager exists.
            PreWindowManager.Instance?.RedrawAllViewports(false, true);            

            // Every apply path ends the session, so one confirmation performs at most one
            // assignment.
            Exit();
        }

        /// <summary>
        /// Builds one message with a section per failing category (simple curves' beam vector,
        /// surfaces' shell vector, solids' shell vectors, solids' beam vectors), joined by line
        /// breaks, and shows it only if any section was added.
        /// </summary>
        public static void ShowErrorMessageIfInvalidShellsOrBeams(ElementType elType)
        {
            StringBuilder sb = new StringBuilder();
            bool messageAppended = false;

            // curves
            var curvesWhithInvalidBeamVectors = elType.Curves.OfType<GmSimpleCurve>().Where(c => c.HasInvalidBeamVector);
            // Only simple curves are checked; other curve kinds in elType.Curves are skipped by
            // OfType.
            if (curvesWhithInvalidBeamVectors.Count() > 0)
            {
                sb.Append(string.Format("Curves ({0}): IDs={1} have invalid beam vector V3 (see highlighted problematic parts).",
                        curvesWhithInvalidBeamVectors.Count(),
                        curvesWhithInvalidBeamVectors.Select(c => c.Id).ToArray().ToStringSeparatedByComma()));
                messageAppended = true;
            }

            // surfaces
            var surfacesWithInvalidShellVector = elType.Surfaces.Where(s => s.HasInvalidShellVector);
            if (surfacesWithInvalidShellVector.Count() > 0)
            {
                // A line break is added only when an earlier section exists, so the message never
                // starts with an empty line.
                if (messageAppended)
                {
                    sb.AppendLine();
                }
                sb.Append(string.Format("Surfaces ({0}): IDs={1} have invalid shell vector V1 (see highlighted problematic parts).",
                        surfacesWithInvalidShellVector.Count(),
                        surfacesWithInvalidShellVector.Select(c => c.Id).ToArray().ToStringSeparatedByComma()));
                messageAppended = true;
            }

            // solids - shell vectors
            var solidsWithInvalidShellVectors = elType.Solids.Where(s => s.HasInvalidShellVectors);
            if (solidsWithInvalidShellVectors.Count() > 0)
            {
                if (messageAppended)
                {
                    sb.AppendLine();
                }
                sb.Append(string.Format("Solids ({0}): IDs={1} have invalid shell vectors (see highlighted problematic parts).",
                        solidsWithInvalidShellVectors.Count(),
                        solidsWithInvalidShellVectors.Select(c => c.Id).ToArray().ToStringSeparatedByComma()));
                messageAppended = true;
            }

            // solids - beam vectors
            var solidsWithInvalidBeamVectors = elType.Solids.Where(s => s.HasInvalidBeamVectors);
            if (solidsWithInvalidBeamVectors.Count() > 0)
            {
                if (messageAppended)
                {
                    sb.AppendLine();
                }
                sb.Append(string.Format("Solids ({0}): IDs={1} have invalid beam vectors (see highlighted problematic parts).",
                        solidsWithInvalidBeamVectors.Count(),
                        solidsWithInvalidBeamVectors.Select(c => c.Id).ToArray().ToStringSeparatedByComma()));
                messageAppended = true;
            }

            //messages
            if (sb.Length > 0)
            {
                // The current message-log batch details go with the summary as the error's detail
                // text.
                MessageCenter.Instance.ErrorMessage(sb.ToString(), CcMessageLog.BatchErrorDetails(), true);
            }
        }

        /// <summary>
        /// Short label for the start and end messages; used by startInteraction and Exit.
        /// </summary>
        private string getElTypeLabel()
        {
            switch (_elType.ElementMainType)
            {
                case ElementMainType.BEType:
                    return "BE";
                case ElementMainType.REType:
                    return "RE";
                case ElementMainType.SpringType:
                    return "Spring";
                case ElementMainType.InterfaceType:
                    return "Interface";
                default:
                    // Any other main type throws, which also stops startInteraction and Exit,
                    // since both call this.
                    throw new NotSupportedException();
            }
        }

        #endregion // Helper Functions
    }
}
