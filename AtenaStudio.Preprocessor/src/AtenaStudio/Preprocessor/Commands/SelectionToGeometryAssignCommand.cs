/*
 * Runs a singleton interactive command that replaces the geometry assigned to an analytic-model
 * selection (AmSelection). The geometry can come from picks in the scene, from ids typed on the
 * command line, or from a replayed script. In an interactive session, DoExecute with an
 * AmSelection calls startInteraction, which limits picking to the matching entity kind and
 * preselects the geometry already assigned. Apply then writes the current picks, and Exit reports
 * how many items were added and removed against a snapshot before resetting the shared fields. In
 * a script, TryParseScript builds a tuple that processScript applies. Every assignment saves undo
 * data, clears and re-adds the geometry, and records a script line built by ToScript.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using PreprocessorLoc = AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Implements IScriptable, so each assignment can be written to script history by ToScript and
    /// read back by TryParseScript.
    /// </summary>
    public sealed class SelectionToGeometryAssignCommand : InteractiveCommand, IScriptable
    {
        /// <summary>
        /// The only instance, created by the static constructor; the private constructor keeps
        /// other code from creating more.
        /// </summary>
        private static readonly SelectionToGeometryAssignCommand _instance;

        /// <summary>
        /// Holds the selection being edited during a session and is null between sessions, so
        /// Prompt and processCommandLine only work while a session is open.
        /// </summary>
        private AmSelection _selection;
        /// <summary>
        /// Tells DoExecute whether an incoming AmSelection opens a session or confirms the one
        /// already running.
        /// </summary>
        private bool _isAssigning;

        // Syncing Geometry Selection After Canceling Assignment Step

        private List<GmObject> _savedOriginGeometry;

        #region Construction

        static SelectionToGeometryAssignCommand()
        {
            _instance = new SelectionToGeometryAssignCommand();
        }

        public static SelectionToGeometryAssignCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The start text is formatted with the subject name and a key hint, and the end text with
        /// the subject name and the added and removed counts.
        /// </summary>
        private SelectionToGeometryAssignCommand() : base(
            PreprocessorLoc.Commands.SelectionToGeometryAssignUndoRedo)
        {
            _startInformation = PreprocessorLoc.Commands.SelectionToGeometryAssignStartInformation;
            _endInformation = PreprocessorLoc.Commands.SelectionToGeometryAssignEndInformation;
        }

        /// <summary>
        /// Raised as the last step of startInteraction.
        /// </summary>
        public event Action StartAssigningChanged;
        /// <summary>
        /// Raised by Exit after the session state has been cleared.
        /// </summary>
        public event Action FinishAssigningChanged;

        /// <summary>
        /// Hint telling the user which kind of ids to type; PlanarSurface and Quad share the
        /// surfaces text, and any other subject gets an empty string.
        /// </summary>
        public string Prompt
        {
            get
            {
                switch (_selection.SelectionSubject)
                {
                    case AmSelectionSubject.Point:
                        return PreprocessorLoc.Commands.PointsSeparatedByComma;
                    case AmSelectionSubject.Line:
                        return PreprocessorLoc.Commands.CurvesSeparatedByComma;
                    case AmSelectionSubject.PlanarSurface:
                    case AmSelectionSubject.Quad:
                        return PreprocessorLoc.Commands.SurfacesSeparatedByComma;
                    case AmSelectionSubject.Hexahedron:
                        return PreprocessorLoc.Commands.SolidsSeparatedByComma;
                    default:
                        return String.Empty;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Dispatches on the runtime type of the parameter: AmSelection for start or apply, a
        /// script tuple, a bool from Enter or Escape, or command-line text; any other type does
        /// nothing.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is AmSelection selection)
            {
                // A second AmSelection during a session applies the current picks to the stored
                // _selection and ignores the object that was passed in.
                if (!_isAssigning)
                {
                    _selection = selection;
                    startInteraction();
                }
                else
                    Apply();
            }
            else if (parameter is Tuple<AmSelection, List<IProjectEntity>> scriptParameter)
                processScript(scriptParameter);
            else if (parameter is bool confirmed)
            {
                // True confirms like Apply; false leaves through Escape without writing anything.
                if (confirmed)
                    Apply();
                else
                    Escape();
            }
            else if (parameter is string text)
                processCommandLine(text);
        }

        /// <summary>
        /// Restores the listed geometry, analytic, mesh-parameter and layer collections from the
        /// stamp, then forces a redraw so the scene shows the restored assignment.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks, DataCenter.Instance.AmMonitors, DataCenter.Instance.AmSelections,
                DataCenter.Instance.FEMeshSizeParams, DataCenter.Instance.FEMeshTypeParams,
                DataCenter.Instance.FEMeshAdvancedParams, DataCenter.Instance.FEMeshExtrusionParams, DataCenter.Instance.Layers);
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Same collections as Undo, reapplied from the stamp, followed by a redraw.
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks, DataCenter.Instance.AmMonitors, DataCenter.Instance.AmSelections,
                DataCenter.Instance.FEMeshSizeParams, DataCenter.Instance.FEMeshTypeParams,
                DataCenter.Instance.FEMeshAdvancedParams, DataCenter.Instance.FEMeshExtrusionParams, DataCenter.Instance.Layers);
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Only a Tuple&lt;AmSelection, IEnumerable&lt;IProjectEntity&gt;&gt; matches. A tuple
        /// whose second item is typed as List does not match, because generic classes are not
        /// covariant, so it returns null.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmSelection, IEnumerable<IProjectEntity>> assignParameter)
            {
                var geoms = assignParameter.Item2;

                // Sorts the entities by kind; anything that is not one of these four kinds is left
                // out of the script.
                var points = geoms.OfType<GmPoint>();
                var curves = geoms.OfType<GmCurve>();
                var surfaces = geoms.OfType<GmSurface>();
                var solids = geoms.OfType<GmSolid>();

                // Writes the name first, then points, curves, surfaces and solids, the same
                // five-slot order that TryParseScript reads.
                string scriptBody =
                    ConvertHelper.ToStringSeparatedByComma(new object[] { assignParameter.Item1.Name },
                        new[] { "name" }, new bool[1], true, -1, null) +
                    ScriptHelper.CreateScriptBodyFromGeometryList(points, "points") +
                    ScriptHelper.CreateScriptBodyFromGeometryList(curves, "curves") +
                    ScriptHelper.CreateScriptBodyFromGeometryList(surfaces, "surfaces") +
                    ScriptHelper.CreateScriptBodyFromGeometryList(solids, "solids");

                // Uses the class name as the script's command name.
                return ScriptManager.CreateScript(GetType().Name, scriptBody, "");
            }

            return null;
        }

        /// <summary>
        /// Needs exactly five arguments: name, points, curves, surfaces and solids. A null slot
        /// means none of that kind. It fails when the name does not parse, the selection is not
        /// found, the subject is not allowed in the project's space type, or a non-null list fails
        /// to convert.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 5)
            {
                int index = 0;

                if (!ParserHelper.TryParse(args[index].ToString(), out string selectionName))
                    return false;

                if (!FindHelper.TryFindEntity(selectionName, DataCenter.Instance.AmSelections,
                    out AmSelection selection))
                    return false;

                // Rejects selections whose subject the current space type does not offer, and
                // reports the error before failing.
                if (!AmSelectionConstants
                    .GetAvailableSelectionSubjects(PreProject.Instance.SpaceType)
                    .Contains(selection.SelectionSubject))
                {
                    RegularMessages.ErrorNotSupportedTypeInSpace(selection.SelectionSubject);
                    return false;
                }

                index++;

                var geometryEntities = new List<IProjectEntity>();

                // Sets the active selection while the four lists below are filtered, then clears
                // it once all of them have been handled.
                ActiveState.Selection = selection;

                if (args[index] != null)
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out List<GmPoint> points))
                        return false;
                    // Keeps only entities that pass the same predicate used for interactive
                    // picking; the rest are dropped without a message.
                    geometryEntities.AddRange(points.Where(p => AmSelectionConstants.GeometryAssignPredicate(p)));
                }

                index++;

                if (args[index] != null)
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out List<GmCurve> curves))
                        return false;
                    geometryEntities.AddRange(curves.Where(c => AmSelectionConstants.GeometryAssignPredicate(c)));
                }

                index++;

                if (args[index] != null)
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out List<GmSurface> surfaces))
                        return false;
                    geometryEntities.AddRange(surfaces.Where(s => AmSelectionConstants.GeometryAssignPredicate(s)));
                }

                index++;

                if (args[index] != null)
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out List<GmSolid> solids))
                        return false;
                    geometryEntities.AddRange(solids.Where(s => AmSelectionConstants.GeometryAssignPredicate(s)));
                }

                ActiveState.Selection = null;

                // This tuple type is the one DoExecute sends on to processScript.
                result = new Tuple<AmSelection, List<IProjectEntity>>(selection, geometryEntities);

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Prepares the scene for picking: shows the start message, clears marks, sets the active
        /// selection and pick predicate, locks picking to one entity kind, and preselects the
        /// geometry already assigned.
        /// </summary>
        protected override void startInteraction()
        {
            base.startInteraction();

            // The subject name is lowercased, so Hexahedron appears as "hexahedron".
            string startInfo =
                String.Format(_startInformation,
                    _selection.SelectionSubject.ToString().ToLower(),
                    $"{PreprocessorLoc.Commands.EnterToConfirm}, {PreprocessorLoc.Commands.EscapeToLeave}");

            MessageCenter.Instance.StartEventMessageWithoutTime(startInfo);

            RaiseUnmarkedAll(null);

            ActiveState.Selection = _selection;

            ActiveState.SelectPredicate = AmSelectionConstants.GeometryAssignPredicate;

            var selectionEntity = mapToSelectionEntity(_selection.SelectionSubject);

            // Picks are limited to the kind that matches the subject, and then the user is kept
            // from switching to another kind until Exit.
            SelectionManager.Instance.SelectOnly(selectionEntity);

            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            // Clicks in the view pick the geometry for the duration of the assignment.
            Scene.ControlMode = SceneControlMode.SelectPre;

            // From here on, another AmSelection passed to DoExecute confirms the session instead
            // of starting a new one.
            _isAssigning = true;

            // Syncing Geometry Selection After Canceling Assignment Step
            _savedOriginGeometry = _selection.AssignedGeometry.ToList();
            // The snapshot is a copy taken before anything is selected, so Exit can compare the
            // final assignment with it. Preselecting means that confirming without changes keeps
            // the same geometry.
            if (_selection.AssignedGeometry.Count > 0)
            {
                foreach (var geom in _selection.AssignedGeometry)
                {
                    geom.Select();
                }
            }

            StartAssigningChanged?.Invoke();
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Uses the script execution stamp and passes true for scripting, so SendUndoSaved is not
        /// called for replayed scripts.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            if (parameter is Tuple<AmSelection, List<IProjectEntity>> parameters)
            {
                assignGeometryToSelection(parameters.Item1, parameters.Item2.OfType<GmObject>(),
                    ActiveState.StampOfScriptExecuteCommand, true);
            }
        }

        /// <summary>
        /// Changes only the current pick set that Apply reads; nothing is assigned until the
        /// session is confirmed.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            // Text that is not a comma-separated list of integers is ignored.
            if (!ParserHelper.TryParseArraySeparatedByComma(text, out int[] ids))
                return;

            List<GmObject> entities = null;

            switch (_selection.SelectionSubject)
            {
                case AmSelectionSubject.Point:
                {
                    // If any lookup fails, the whole input is dropped, even ids that were valid.
                    if (!FindHelper.TryFindEntities(ids, DataCenter.Instance.GmPoints, out entities))
                        return;
                    break;
                }
                case AmSelectionSubject.Line:
                {
                    if (!FindHelper.TryFindEntities(ids, DataCenter.Instance.GmCurves, out entities))
                        return;
                    break;
                }
                case AmSelectionSubject.PlanarSurface:
                case AmSelectionSubject.Quad:
                {
                    if (!FindHelper.TryFindEntities(ids, DataCenter.Instance.GmSurfaces, out entities))
                        return;
                    break;
                }
                case AmSelectionSubject.Hexahedron:
                {
                    if (!FindHelper.TryFindEntities(ids, DataCenter.Instance.GmSolids, out entities))
                        return;
                    break;
                }
            }

            // Stays null for a subject with no case above, so the loop is skipped.
            if (entities != null)
            {
                foreach (var geomEntity in entities)
                {
                    if (AmSelectionConstants.GeometryAssignPredicate(geomEntity))
                    {
                        // SelectionManager works out the new selection state for each entity that
                        // passes the predicate, and that state is then applied to it.
                        bool select = SelectionManager.Instance.CreateNewSelectionStatus(geomEntity);
                        geomEntity.SetSelected(select);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the assignment with the geometry currently selected of the subject's kind,
        /// records it under this command's stamp, and then ends the session.
        /// </summary>
        public override void Apply()
        {
            var selectedEntities = getSelectedEntities(_selection.SelectionSubject);

            assignGeometryToSelection(_selection, selectedEntities.OfType<GmObject>(), Stamp, false);

            Exit();
        }

        /// <summary>
        /// Ends the session without writing, so Exit reports zero additions and zero removals.
        /// </summary>
        public override void Escape()
        {
            Exit();
        }

        /// <summary>
        /// Compares the final assignment with the snapshot. For example, a snapshot of {A, B} and a
        /// final set of {B, C} gives addition 1 (C) and removal 1 (A). The report is skipped while
        /// scripting or when no session is open.
        /// </summary>
        public override void Exit()
        {
            if (!ActiveState.Scripting && _selection != null)
            {
                int addition = 0;

                foreach (var geom in _selection.AssignedGeometry)
                {
                    if (!_savedOriginGeometry.Contains(geom))
                        addition++;
                }
                
                int removal = 0;

                foreach (var savedOriginGeom in _savedOriginGeometry)
                {
                    if (!_selection.AssignedGeometry.Contains(savedOriginGeom))
                        removal++;
                }

                string infoTip =
                    String.Format(_endInformation, _selection.SelectionSubject.ToString().ToLower(), addition, removal);

                MessageCenter.Instance.EndEventMessageWithoutTime(infoTip);
            }

            // Clears all session state, so the next AmSelection passed to DoExecute starts a new
            // session instead of applying.
            ActiveState.Selection = null;
            _selection = null;
            _isAssigning = false;
            _savedOriginGeometry = null;
            RaiseUnmarkedAll(null);

            FinishAssigningChanged?.Invoke();
            
            base.Exit();
        }

        /// <summary>
        /// Replaces the assignment rather than merging into it. The selection is saved to the stamp
        /// when one is given, all existing geometry is removed, and each entity given is added
        /// under the same stamp.
        /// </summary>
        private void assignGeometryToSelection(AmSelection selection, IEnumerable<GmObject> geometryEntities,
            CommandStamp stamp, bool scripting)
        {
            if (stamp != null)
                DataCenter.Instance.AmSelections.Save(selection, stamp, true);

            selection.RemoveAllGeometrySubjects(true, stamp);

            foreach (var gm in geometryEntities)
            {
                selection.AddGeometrySubject(gm, true, stamp);
            }

            // Only interactive assignments send the undo-saved notice; scripted ones rely on the
            // script stamp.
            if (!scripting)
                this.SendUndoSaved(this);

            // Typed as IEnumerable so the tuple matches the pattern that ToScript expects.
            var parameter = new Tuple<AmSelection, IEnumerable<IProjectEntity>>(selection, geometryEntities);
            string scriptBody = ToScript(parameter);

            // Every assignment, interactive or scripted, is added to script history, and the
            // project is marked as needing to be saved.
            ScriptManager.Instance.ScriptHistory.AddScript(scriptBody, true, true);
            PreProject.Instance.NeedToSave = true;
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// مپ کردن موجودیت های هندسی به فضای انتخاب گرافیکی
        /// </summary>
        private SelectionEntityType mapToSelectionEntity(AmSelectionSubject selectionSubject)
        {
            // PlanarSurface and Quad both map to Surfaces; any other subject maps to None.
            switch (selectionSubject)
            {
                case AmSelectionSubject.Point:
                    return SelectionEntityType.Points;
                case AmSelectionSubject.Line:
                    return SelectionEntityType.Curves;
                case AmSelectionSubject.PlanarSurface:
                case AmSelectionSubject.Quad:
                    return SelectionEntityType.Surfaces;
                case AmSelectionSubject.Hexahedron:
                    return SelectionEntityType.Solids;
                default:
                    return SelectionEntityType.None;
            }
        }

        /// <summary>
        /// دریافت لیست موجودیت های هندسی انتخاب شده
        /// </summary>
        private IEnumerable<IProjectEntity> getSelectedEntities(AmSelectionSubject selectionSubject)
        {
            // Returns the live set of selected geometry of the matching kind; any other subject
            // returns null.
            switch (selectionSubject)
            {
                case AmSelectionSubject.Point:
                    return DataCenter.Instance.SelectedGmPoints;
                case AmSelectionSubject.Line:
                    return DataCenter.Instance.SelectedGmCurves;
                case AmSelectionSubject.PlanarSurface:
                case AmSelectionSubject.Quad:
                    return DataCenter.Instance.SelectedGmSurfaces;
                case AmSelectionSubject.Hexahedron:
                    return DataCenter.Instance.SelectedGmSolids;
                default:
                    return null;
            }
        }
        #endregion
    }
}
