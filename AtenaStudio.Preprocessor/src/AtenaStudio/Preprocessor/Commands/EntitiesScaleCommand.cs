/*
 * An interactive and scriptable CAD command, kept as a single instance, scales the selected
 * geometry about a centre point. Each axis has its own factor, and the command can optionally make
 * a series of scaled copies. The command moves between two phases. In the first the user selects
 * geometry; Enter moves it to the second, where the user places the centre by click, command line
 * or by picking a point. Apply then does the scale, records undo and script history, and returns
 * to selection. While the centre is being located, Update redraws a preview of every instance into
 * the per-type DBO buffers in _currentDBOMap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class EntitiesScaleCommand : CADCommand
        , IScriptable, ISelectGeometryCommand
    {
        #region Singleton
        /// <summary>
        /// The only instance, created by the static constructor; the constructor below is private,
        /// so Instance is the sole way to reach the command.
        /// </summary>
        private static readonly EntitiesScaleCommand _instance;
        static EntitiesScaleCommand() // specifikace C#, statické konstruktory se zavolají samy s prvním použitím instance
        {
            _instance = new EntitiesScaleCommand();
        }
        public static EntitiesScaleCommand Instance
        {
            get { return _instance; }
        }
        #endregion

        /// <summary>
        /// Prompts are built once when the instance is created, from the localized resources
        /// available at that moment.
        /// </summary>
        private readonly string _selectGeometryPrompt = Localization.Commands.SelectGeometryToScale
            + " " + Messaging.RegularMessages.EnterToConfirmSelectionEscapeToCancel;
        private readonly string _locateScaleCenterPrompt = string.Format(Messaging.RegularMessages.PointCoordsOrRelativeOrId,
            Localization.Commands.ScaleCenterPoint) + " " + Messaging.RegularMessages.CtrlToSelectMore;

        /// <summary>
        /// Initial per-axis factor for ScaleFactor; with copies enabled, copy k is previewed at
        /// 0.5^(k+1), so 0.5, 0.25, 0.125 for three copies.
        /// </summary>
        private const double defaultScaleFactor = 0.5;

        /// <summary>
        /// Reset to the origin and unlocked by setDefaultScaleCenter on start, after every apply
        /// and on escape back to selection.
        /// </summary>
        public PointExpressionsCmdData ScaleCenter = PointExpressionsCmdData.Zero;
        /// <summary>
        /// The three axes of this point are the X, Y and Z scale factors, not a location; a zero on
        /// any axis blocks the preview and the scale.
        /// </summary>
        public PointExpressionsCmdData ScaleFactor = new PointExpressionsCmdData(
            new ValueOrExpressionCmdData(new GlobalParameters.ValueOrExpression(defaultScaleFactor, null)),
            new ValueOrExpressionCmdData(new GlobalParameters.ValueOrExpression(defaultScaleFactor, null)),
            new ValueOrExpressionCmdData(new GlobalParameters.ValueOrExpression(defaultScaleFactor, null)));
        /// <summary>
        /// Read only when CanCopy is true; otherwise the geometry is scaled in place once.
        /// </summary>
        public int CopiesCount = 1;
        public bool CanCopy = false;
        public bool CanCollapse = true;
        public bool RespectLayers = true;

        /// <summary>
        /// Default set of items passed on to scaled geometry; ToScript writes assignItems only when
        /// the set differs from this, and TryParseScript falls back to it when the argument is
        /// null.
        /// </summary>
        public Base.AssignItemsEnum AssignItems = Base.AssignItemsEnum.ElementTypes
            | Base.AssignItemsEnum.FEMeshParams | Base.AssignItemsEnum.Analysis;

        private Enums.EntitiesScalePhases _scalePhase = Enums.EntitiesScalePhases.SelectingGeometry;
        /// <summary>
        /// Phase that was active when Ctrl was pressed, so OnKeyUp can return to it after the extra
        /// selection.
        /// </summary>
        private Enums.EntitiesScalePhases _savedScalePhase;
        public Enums.EntitiesScalePhases ScalePhase
        {
            get { return _scalePhase; }
        }
        public Graphics.SelectionEntityType SavedSelectionType { get; set; }
        /// <summary>
        /// Result counters shown in the end message and checked to decide whether a script line is
        /// recorded; startInteraction resets them to zero.
        /// </summary>
        private int _scaledCount = 0;
        private int _duplicatedCount = 0;
        private int _collapsedCount = 0;

        private EntitiesScaleCommand()
            : base(Localization.Commands.EntitiesScaleUndoRedo)
        {
            _startInformation = Localization.Commands.EntitiesScaleStartInformationFmt;
            _endInformation = Localization.Commands.EntitiesScaleEndInformationFmt;
        }

        /// <summary>
        /// Static notifications that let the settings UI follow the command's centre and factor
        /// values.
        /// </summary>
        public static event System.EventHandler ScaleCenterLocatingWasStarted;
        public static event System.Action ScaleCenterWasSet;
        public static event System.Action ScaleFactorWasSet;
        public static event System.Action ScaleCenterWasSelected;

        // Variables for calculation.
        private CALMENO.GeometryLibrary.CcPoint3d _previousPoint = CALMENO.GeometryLibrary.CcPoint3d.Zero; // For switch with dynamic input

        #region DBO
        /// <summary>
        /// Holds one preview buffer per GmObjectType (point, curve, surface, solid), filled by
        /// initializeDBOsIfNeeded; the casts in Update and scaleSelectedGeometry expect all four
        /// keys to exist.
        /// </summary>
        private Dictionary<Data.GeometricModel.GmObjectType, CALMENO.GeometryLibrary.DBO> _currentDBOMap
            = new Dictionary<Data.GeometricModel.GmObjectType, CALMENO.GeometryLibrary.DBO>();
        /// <summary>
        /// Single-vertex buffer that draws the current scale centre during the locating phase.
        /// </summary>
        private CALMENO.GeometryLibrary.PointDBO _tempPointDBO = new CALMENO.GeometryLibrary.PointDBO();
        #endregion DBO

        /// <summary>
        /// Routes by argument type: null starts the command, a point means a mouse click (its value
        /// is not read; the centre comes from ScaleCenter), a string is command-line input, and the
        /// 7-item tuple built by TryParseScript runs a script. Any other type throws.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                startInteraction();
            }
            else if (parameter is CALMENO.GeometryLibrary.CcPoint3d)
            {
                processMouseClick();
            }
            else if (parameter is string)
            {
                processCommandLine(parameter as string);
            }
            else if (parameter is Tuple<Data.GeometricModel.EntitiesGroup, Data.GeometricModel.GmPoint, Data.GeometricModel.GmPoint,
                int, bool, bool, Base.AssignItemsEnum>)
            {
                processScript(parameter);
            }
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Undo and redo relink the stamped changes against DataCenter's collections and then force
        /// a redraw, so the scene matches the restored model.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            this.UndoAndLink(stamp, Data.Storage.DataCenter.Instance.Collections);
            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            this.RedoAndLink(stamp, Data.Storage.DataCenter.Instance.Collections);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// In the locating phase with a selection, Escape steps back to geometry selection instead
        /// of leaving; in every other case it exits the command.
        /// </summary>
        public override void Escape()
        {
            if (_scalePhase == Enums.EntitiesScalePhases.LocatingScaleCenter
            && Data.Storage.DataCenter.Instance.SelectedGmObjectsCount > 0)
            {
                // The flag suppresses ReactOnSelectionChange and Update while everything is
                // unselected, so clearing the selection cannot be taken as picking a centre.
                DontReactOnSelectionChange = true;
                RaiseUnselectAll();
                DontReactOnSelectionChange = false;
                RaiseGeometrySelectionWasChanged();

                // The preview is cleared and the centre reset before selection restarts, so no
                // stale scaled ghost or centre marker stays on screen.
                cleanDBOsAndTempDBOs();
                setDefaultScaleCenter();
                StartSelectingGeometry();
                RaiseWasEscaped();
            }
            else Exit();
        }

        /// <summary>
        /// Holding Ctrl while locating the centre switches temporarily to geometry selection so
        /// more entities can be added; the previous phase is saved for OnKeyUp.
        /// </summary>
        public override void OnKeyDown(System.Windows.Input.Key key)
        {
            if (MainWindow.ControlDown && _scalePhase != Enums.EntitiesScalePhases.SelectingGeometry)
            {
                _savedScalePhase = _scalePhase;
                cleanDBOsAndTempDBOs();
                StartSelectingGeometry();
            }

            base.OnKeyDown(key);
        }

        public override void OnKeyUp(System.Windows.Input.Key key)
        {
            // Runs once Ctrl is released and the saved phase differs from the current one; only a
            // saved locating phase is restored, and the saved value is then reset so a second
            // key-up does nothing.
            if (!MainWindow.ControlDown && _savedScalePhase != _scalePhase)
            {
                cleanDBOsAndTempDBOs();
                switch (_savedScalePhase)
                {
                    case Enums.EntitiesScalePhases.SelectingGeometry:
                        break;
                    case Enums.EntitiesScalePhases.LocatingScaleCenter:
                        StartLocatingScaleCenter();
                        break;
                    default:
                        break;
                }
                _savedScalePhase = Enums.EntitiesScalePhases.SelectingGeometry;
            }

            base.OnKeyUp(key);
        }

        /// <summary>
        /// Rebuilds the preview: in the locating phase it scales dynamic copies of the selected
        /// geometry and uploads their buffers; in the other phase, or with a zero factor, it
        /// empties them. It ends by redrawing the centre marker.
        /// </summary>
        public override void Update()
        {
            // Skipped while coordinates are being typed or the selection is being changed by the
            // command itself.
            if (IsSelectingCoordinates || DontReactOnSelectionChange) return;

            // Any zero axis collapses the geometry, so no preview is drawn; unlike
            // scaleSelectedGeometry, this check includes Z regardless of space type.
            if (ScaleFactor.Location.X == 0.0 || ScaleFactor.Location.Y == 0.0
            || ScaleFactor.Location.Z == 0.0)
            {
                // We cannot see changes which it causes.
                ((CALMENO.GeometryLibrary.PointDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Point]).Clear();
                ((CALMENO.GeometryLibrary.CurveDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Curve]).Clear();
                ((CALMENO.GeometryLibrary.SurfaceDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Surface]).Clear();
                ((CALMENO.GeometryLibrary.SolidDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Solid]).Clear();
                return;
            }

            // The first focused point, if any, is handed to UpdatePointAfterMouseMove as the
            // candidate centre under the cursor.
            var rotationCenter = Data.Storage.DataCenter.Instance.FocusedGmPoints.FirstOrDefault();

            if (_scalePhase == Enums.EntitiesScalePhases.LocatingScaleCenter)
            {
                CmdHelperFunctions.UpdatePointAfterMouseMove(this, rotationCenter, ScaleCenter, ScaleCenterWasSet);
                // Read after the update, so the preview uses the centre just set from the mouse or
                // focused point.
                var rotationCenterLocation = ScaleCenter.Location;

                // Update visualization.
                var entities = Data.GeometricModel.TopologyExplorer.GetOnlyTheHighestGeometry(
                    Data.Storage.DataCenter.Instance.SelectedGmPoints,
                    Data.Storage.DataCenter.Instance.SelectedGmCurves,
                    Data.Storage.DataCenter.Instance.SelectedGmSurfaces,
                    Data.Storage.DataCenter.Instance.SelectedGmSolids,
                    Data.Storage.DataCenter.Instance.SelectedGmInterfaces2d,
                    Data.Storage.DataCenter.Instance.SelectedGmInterfaces3d);

                // Buffers collect data across all instances; interfaces are merged into the
                // surface and solid lists, so four buffers cover six entity kinds.
                var newPointDBO = new List<CALMENO.GeometryLibrary.PointBOData>();
                var newCurveDBO = new List<CALMENO.GeometryLibrary.CurveBOData>();
                var newSurfaceDBO = new List<CALMENO.GeometryLibrary.SurfaceBOData>();
                var newSolidDBO = new List<CALMENO.GeometryLibrary.SolidBOData>();

                // Disable log and recalculate for performance boost
                CALMENO.GeometryLibrary.CcGlobals.EnableFastMode(CALMENO.GeometryLibrary.CcFastMode.All);

                // One preview instance without copying; with copying, one per copy.
                int count = CanCopy ? CopiesCount : 1;
                // Working factor; instance 0 uses the factor as is and each later instance
                // multiplies it again, e.g. X factor 2 gives 2, 4, 8 for three copies.
                var tempScaleFactor = (CALMENO.GeometryLibrary.CcVector3d)ScaleFactor.Location;
                for (int i = 0; i < count; i++) // we have to visualize also all instances if we can duplicate
                {
                    if (i > 0)
                    {
                        tempScaleFactor.X = tempScaleFactor.X * ScaleFactor.Location.X;
                        tempScaleFactor.Y = tempScaleFactor.Y * ScaleFactor.Location.Y;
                        tempScaleFactor.Z = tempScaleFactor.Z * ScaleFactor.Location.Z;
                    }
                    // isDynamic marks this as a preview scale, and AssignItemsEnum.None keeps it
                    // from passing items; the real assignment happens only in
                    // scaleSelectedGeometry.
                    var parameters = new Base.ScalingParameters(Stamp, isDynamic: true,
                        rotationCenterLocation,
                        tempScaleFactor, assignItems: AtenaStudio.Preprocessor.Base.AssignItemsEnum.None);
                    foreach (var geometry in entities.AllGeometry)
                    {
                        geometry.Scale(parameters);
                    }
                    // Only entities whose dynamic mesh is in space and that have DBO data
                    // contribute, so collapsed or empty results add nothing to the buffers.
                    if (entities.Points.Count > 0) newPointDBO.AddRange(
                         entities.Points.Where(p => GmObjectConstants.IsMeshInSpace(p.DynamicMesh)).Select(p => p.DBOData).Where(d => d != null));
                    if (entities.Curves.Count > 0) newCurveDBO.AddRange(
                        entities.Curves.Where(p => GmObjectConstants.IsMeshInSpace(p.DynamicMesh)).Select(c => c.DBOData).Where(d => d != null));
                    if (entities.Surfaces.Count > 0) newSurfaceDBO.AddRange(
                        entities.Surfaces.Where(p => GmObjectConstants.IsMeshInSpace(p.DynamicMesh)).Select(s => s.DBOData).Where(d => d != null));
                    if (entities.Solids.Count > 0) newSolidDBO.AddRange(
                        entities.Solids.Where(p => GmObjectConstants.IsMeshInSpace(p.DynamicMesh)).Select(s => s.DBOData).Where(d => d != null));
                    if (entities.Interfaces2d.Count > 0) newSurfaceDBO.AddRange(
                        entities.Interfaces2d.Where(p => GmObjectConstants.IsMeshInSpace(p.DynamicMesh)).Select(it => it.DBOData).Where(d => d != null));
                    if (entities.Interfaces3d.Count > 0) newSolidDBO.AddRange(
                        entities.Interfaces3d.Where(p => GmObjectConstants.IsMeshInSpace(p.DynamicMesh)).Select(it => it.DBOData).Where(d => d != null));
                }

                // Enable again
                CALMENO.GeometryLibrary.CcGlobals.DisableFastMode();

                ((CALMENO.GeometryLibrary.PointDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Point]).UpdateBuffers(newPointDBO);
                ((CALMENO.GeometryLibrary.CurveDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Curve]).UpdateBuffers(newCurveDBO);
                ((CALMENO.GeometryLibrary.SurfaceDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Surface]).UpdateBuffers(newSurfaceDBO);
                ((CALMENO.GeometryLibrary.SolidDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Solid]).UpdateBuffers(newSolidDBO);
            }
            else
            {
                // We cannot see changes which it causes.
                ((CALMENO.GeometryLibrary.PointDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Point]).Clear();
                ((CALMENO.GeometryLibrary.CurveDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Curve]).Clear();
                ((CALMENO.GeometryLibrary.SurfaceDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Surface]).Clear();
                ((CALMENO.GeometryLibrary.SolidDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Solid]).Clear();
            }

            // Runs in every branch that gets here, so the centre marker appears only in the
            // locating phase and is cleared otherwise.
            setupTemporaryDBOData();
            RaiseWasUpdated();
        }

        /// <summary>
        /// A point clicked while the centre is located (selected through the place and select
        /// switch) becomes the centre and the scale applies, as a click does.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            // Ignored when the command itself is changing the selection or when the centre is not
            // being located.
            if (DontReactOnSelectionChange || _scalePhase != Enums.EntitiesScalePhases.LocatingScaleCenter)
                return;

            // Only a focused GmPoint can become the centre; other entity types are ignored.
            if (!(Graphics.SelectionManager.Instance.LastFocusedEntity is Data.GeometricModel.GmPoint p))
                return;

            // Hands the point to the shared helper together with the centre-set event, Apply and
            // the selected event, so picking a point behaves like clicking it.
            CmdHelperFunctions.ReactOnSelectionChange(this, ref _previousPoint, p, ScaleCenter, ScaleCenterWasSet,
                                                      Apply, ScaleCenterWasSelected);
        }

        public override void Apply()
        {
            // Enter in the selection phase only confirms the selection and moves to locating the
            // centre; nothing is scaled yet.
            if (Settings.ActiveState.EnterWasPressed && _scalePhase == Enums.EntitiesScalePhases.SelectingGeometry)
            {
                // ApplyForEntitiesSelection
                StartLocatingScaleCenter();
            }
            else
            {
                base.Apply();

                // A fresh stamp groups this scale's changes for undo and script recording.
                NewStamp();

                // Both the factor and the centre must resolve to a GmPoint under the stamp; if
                // either cannot, Apply returns with the command state unchanged.
                if (!ScaleFactor.TryFindOrCreateGmPoint(Stamp, true,
                    out var scaleFactorGmPoint)) return;
                if (!ScaleCenter.TryFindOrCreateGmPoint(Stamp, true,
                    out var scaleCenterGmPoint)) return;

                bool succeeded;
                using (new Utils.WaitCursor())
                {
                    // Cursor interaction is switched off during the scale and restored afterwards,
                    // keeping its previous value.
                    var interactiveWasOn = Settings.ActiveState.CursorInteracting;
                    Settings.ActiveState.CursorInteracting = false;

                    succeeded = scaleSelectedGeometry(scaleFactorGmPoint, scaleCenterGmPoint,
                        CanCopy, CopiesCount, CanCollapse, RespectLayers, Stamp, AssignItems);

                    Settings.ActiveState.CursorInteracting = interactiveWasOn;
                }

                // When the scale failed and all counters are still zero, nothing is cleaned or
                // reset, so the user stays in the same phase and can adjust values.
                if (!succeeded && _scaledCount == 0 && _duplicatedCount == 0 && _collapsedCount == 0)
                {
                    return;
                }

                // The order matters: preview buffers are cleared before undo is saved and the
                // scene is unselected and redrawn, so the new geometry is drawn without ghosts.
                cleanDBOsAndTempDBOs();

                this.SendUndoSaved(this);
                RaiseUnselectAll();
                RaiseUnfocusAll();
                RaiseUnhighlightAll();
                RaiseForceToRedraw();
                RaiseWasApplied();

                // The centre is reset to the origin after each apply, while the factor keeps its
                // value for the next scale.
                setDefaultScaleCenter();

                Settings.PreProject.Instance.NeedToSave = true;

                StartSelectingGeometry();
            }
        }

        public override void Exit()
        {
            // The summary message with the three counters is shown only when the command is run
            // interactively, not from a script.
            if (!Settings.ActiveState.Scripting)
            {
                Messaging.MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation,
                    _scaledCount, _duplicatedCount, _collapsedCount));
            }

            // The selection type is saved only in the selection phase; in the locating phase it
            // was already saved by StartLocatingScaleCenter before selection was limited to
            // points.
            if (_scalePhase == Enums.EntitiesScalePhases.SelectingGeometry)
            {
                this.SaveSelectionType();
            }

            base.Exit();
        }

        protected override void startInteraction()
        {
            base.startInteraction();

            CmdHelperFunctions.CheckVisibilityOfActiveLayer();

            Messaging.MessageCenter.Instance.StartEventMessageWithoutTime(
                    string.Format(_startInformation, $"{Localization.Commands.EnterToConfirm}, {Localization.Commands.EscapeToLeave}"));

            // The map must be filled before it is cleared and registered, because the next calls
            // use its entries.
            initializeDBOsIfNeeded();

            ClearDBOsAndTempDBOs();

            // Registers the preview buffers with the base command so they are drawn while the
            // command is active.
            DBOs.AddRange(_currentDBOMap.Values);
            TempDBOs.Add(_tempPointDBO);

            // Counters start at zero for each run, which the Apply and scaleSelectedGeometry
            // checks rely on.
            _duplicatedCount = 0;
            _scaledCount = 0;
            _collapsedCount = 0;
            _previousPoint = CALMENO.GeometryLibrary.CcPoint3d.Zero;

            // The last saved selection type is restored before the settings window opens and the
            // selection phase starts.
            this.SelectAccordingToSavedSelectionType();

            UserInterface.PreWindowManager.Instance.ShowAnchorableWindow(UserInterface.AnchorableWindows.ActiveCommandSettings);
            UserInterface.PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(UserInterface.CommandSettingsTypes.EntitiesScale);

            setDefaultScaleCenter();
            StartSelectingGeometry();
        }

        protected override void processMouseClick()
        {
            if (_scalePhase == Enums.EntitiesScalePhases.LocatingScaleCenter)
            {
                // The clicked centre is recorded as the previous point before applying, so
                // ReactOnSelectionChange can reuse it.
                _previousPoint = ScaleCenter.Location;

                Apply();
            }
        }

        protected override void processScript<T>(T parameter)
        {
            // TryParseScript builds this tuple with the factor point in Item2 and the centre in
            // Item3; they are passed positionally below, so Item2 reaches the scaleFactor
            // parameter of scaleSelectedGeometry and Item3 reaches scaleCenter.
            var arguments = (parameter
                as Tuple<Data.GeometricModel.EntitiesGroup, Data.GeometricModel.GmPoint, Data.GeometricModel.GmPoint,
                        int, bool, bool, Base.AssignItemsEnum>);
            var geometry = arguments.Item1;
            var scaleCenter = arguments.Item2;
            var scaleFactor = arguments.Item3;
            var copiesCount = arguments.Item4;
            var canCollapse = arguments.Item5;
            var respectLayers = arguments.Item6;
            var assignItems = arguments.Item7;

            // Needed even without the interactive start, because scaleSelectedGeometry clears the
            // map entries when the factor has a zero axis.
            initializeDBOsIfNeeded();

            // The script's group replaces the current selection, since scaleSelectedGeometry works
            // on whatever is selected.
            Data.Storage.DataCenter.Instance.UnselectAll();
            foreach (var g in geometry.AllGeometry)
            {
                g.Select();
            }
            // A copy count of 0 means scale in place; any positive count turns copying on with
            // that many copies.
            scaleSelectedGeometry(scaleCenter, scaleFactor, copiesCount > 0, copiesCount, canCollapse, respectLayers, Settings.ActiveState.StampOfScriptExecuteCommand, assignItems);
            Exit();
        }

        protected override void processCommandLine(string text)
        {
            // Typed input is used only while the centre is located; a line that does not parse as
            // a point is ignored and the phase is kept.
            if (_scalePhase == Enums.EntitiesScalePhases.LocatingScaleCenter)
            {
                if (!Helpers.CommandLineHelper.TryParse(text, out var gmPoint))
                {
                    return;
                }

                ScaleCenter.SetGmPoint(gmPoint);
                ScaleCenterWasSet?.Invoke();

                Apply();
            }
        }

        public void StartSelectingGeometry()
        {
            // Selection mode turns off the point under the cursor and automatic place/select
            // switching, and lets the user change the selection entity type again.
            _scalePhase = Enums.EntitiesScalePhases.SelectingGeometry;
            Settings.ActiveState.DrawPointUnderCursor = false;
            Settings.ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = false;
            ShowPrompt(_selectGeometryPrompt);

            Graphics.SelectionManager.Instance.SetCanChangeSelectionEntityType(true);
            AtenaStudio.Graphics.Scene.ControlMode = AtenaStudio.Graphics.SceneControlMode.SelectPre;
            this.SelectAccordingToSavedSelectionType();
            RaiseUnfocusAll();
            RaiseForceToRedraw();
            RaiseGeometrySelectingWasStarted();
        }

        public void StartLocatingScaleCenter()
        {
            // The phase before the switch decides whether the current selection type must be
            // saved; it is not saved when coming back from the Ctrl-selection detour.
            var startedSelectionType = _scalePhase;
            _scalePhase = Enums.EntitiesScalePhases.LocatingScaleCenter;
            Settings.ActiveState.DrawPointUnderCursor = true;
            Settings.ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            ShowPrompt(_locateScaleCenterPrompt);

            if (startedSelectionType == Enums.EntitiesScalePhases.SelectingGeometry)
            {
                this.SaveSelectionType();
            }

            Graphics.SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            // Only points can be selected as the centre, and the scene moves to place mode so
            // clicks produce coordinates.
            Graphics.SelectionManager.Instance.SelectOnly(Graphics.SelectionEntityType.Points, true);
            AtenaStudio.Graphics.Scene.ControlMode = AtenaStudio.Graphics.SceneControlMode.Place;
            RaiseUnfocusAll();
            RaiseForceToRedraw();
            ScaleCenterLocatingWasStarted?.Invoke(this, null);
        }

        public string ToScript(object parameter)
        {
            // The expected tuple order is group, copy count, collapse, respect layers, assign
            // items, centre, factor, as built in scaleSelectedGeometry.
            if (parameter is Tuple<Data.GeometricModel.EntitiesGroup, int, bool, bool, Base.AssignItemsEnum, Data.GeometricModel.GmPoint, Data.GeometricModel.GmPoint>)
            {
                var groupInstruction = (parameter
                    as Tuple<Data.GeometricModel.EntitiesGroup, int, bool, bool, Base.AssignItemsEnum, Data.GeometricModel.GmPoint, Data.GeometricModel.GmPoint>);
                var entitiesGroup = groupInstruction.Item1;
                var copiesCount = groupInstruction.Item2;
                var canCollapse = groupInstruction.Item3;
                var respectLayers = groupInstruction.Item4;
                var assignItems = groupInstruction.Item5;

                var scaleCenterGmPoint = groupInstruction.Item6;
                var scaleCenterScript = Data.Scripting.ScriptHelper.CreateScriptFromGmPoint(scaleCenterGmPoint, true);
                var scaleFactorGmPoint = groupInstruction.Item7;
                var scaleFactorScript = Data.Scripting.ScriptHelper.CreateScriptFromGmPoint(scaleFactorGmPoint, true);

                // Centre and factor always come first under the names center and factor; the
                // paired booleans are taken from whether each point's Id is below 1.
                var arguments = Helpers.ConvertHelper.ToStringSeparatedByComma(
                    new object[] { scaleCenterScript, scaleFactorScript },
                    new string[] { "center", "factor" },
                    new bool[]
                    {
                       scaleCenterGmPoint.Id < 1,
                       scaleFactorGmPoint.Id < 1
                    });

                // Copies are written only when positive, which TryParseScript reads back as 0 (no
                // copying) when absent.
                if (copiesCount > 0)
                {
                    arguments += ", " + Helpers.ConvertHelper.ToStringSeparatedByComma(
                    new object[] { copiesCount },
                    new string[] { "copies" });
                }

                // collapse is always written; respectLayers is written only when false, matching
                // the parser's default of true.
                arguments += ", " + Helpers.ConvertHelper.ToStringSeparatedByComma(
                    new object[] { canCollapse },
                    new string[] { "collapse" },
                    new bool[] { false });

                if (!respectLayers) arguments += ", " + Helpers.ConvertHelper.ToStringSeparatedByComma(
                    new object[] { respectLayers },
                    new string[] { "respectLayers" });

                // The geometry part of the script comes after the scalar arguments, in the
                // position TryParseScript reads it back from.
                arguments += Data.Scripting.ScriptHelper.CreateScriptBodyFromSelectedGeometryGroup(entitiesGroup);

                // assignItems is written only when it differs from the default set of all three
                // flags; each set flag becomes a name, and an empty set is written as None.
                if (assignItems != (Base.AssignItemsEnum.ElementTypes
                    | Base.AssignItemsEnum.FEMeshParams | Base.AssignItemsEnum.Analysis))
                {
                    var ii = new List<string>();
                    if (assignItems.HasFlag(Base.AssignItemsEnum.ElementTypes))
                    {
                        ii.Add(Base.AssignItemsEnum.ElementTypes.ToString());
                    }
                    if (assignItems.HasFlag(Base.AssignItemsEnum.FEMeshParams))
                    {
                        ii.Add(Base.AssignItemsEnum.FEMeshParams.ToString());
                    }
                    if (assignItems.HasFlag(Base.AssignItemsEnum.Analysis))
                    {
                        ii.Add(Base.AssignItemsEnum.Analysis.ToString());
                    }
                    if (ii.Count == 0)
                    {
                        ii.Add(Base.AssignItemsEnum.None.ToString());
                    }

                    arguments += ", " + Helpers.ConvertHelper.ToStringSeparatedByComma(new object[]
                    {
                        Helpers.ConvertHelper.ToStringSeparatedByComma(ii.ToArray())
                    },
                        new string[] { "assignItems" },
                        new bool[] { true });
                }

                // The script takes the command's class name, so scripts route back to this command
                // by its type name.
                return Data.Scripting.ScriptManager.CreateScript(GetType().Name, arguments);
            }

            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Only a 12-argument call is accepted; any other count returns false with a null
            // result.
            if (args.Length == 12)
            {
                var geometry = new Data.GeometricModel.EntitiesGroup();
                int i = 0;
                // Argument order is centre, factor, copies, collapse, respectLayers, then the
                // geometry arguments and finally assignItems; i tracks the position.
                if (!Data.Scripting.ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[i],
                    true, out var scaleCenterGmPoint))
                {
                    return false;
                }
                i++;
                if (!Data.Scripting.ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[i],
                    true, out var scaleFactorGmPoint))
                {
                    return false;
                }

                i++;
                // A null argument keeps the default (0 copies, collapse true, respect layers
                // true); a non-null value that fails to parse rejects the whole script.
                int copiesCount = 0;
                if (args[i] != null && !Helpers.ParserHelper.TryParse(args[i].ToString(), out copiesCount)) return false;

                i++;
                bool canCollapse = true;
                if (args[i] != null && !Helpers.ParserHelper.TryParse(args[i].ToString(), out canCollapse)) return false;

                i++;
                bool respectLayers = true;
                if (args[i] != null && !Helpers.ParserHelper.TryParse(args[i].ToString(), out respectLayers)) return false;

                i++;
                // The geometry fill advances i by reference past however many arguments it uses,
                // and the next step moves to the assignItems slot.
                Data.Scripting.ScriptHelper.FillGeometryGroupAccordingToScriptArguments(geometry, args, ref i);

                i++;
                Base.AssignItemsEnum assignItems = Base.AssignItemsEnum.ElementTypes
                    | Base.AssignItemsEnum.FEMeshParams | Base.AssignItemsEnum.Analysis;
                // A null value keeps the default of all three flags; otherwise the listed values
                // are ORed onto None, so an empty list gives None and a repeated value has no
                // extra effect.
                if (args[i] != null)
                {
                    assignItems = Base.AssignItemsEnum.None;
                    if (!Helpers.ConvertHelper.TryIronPythonListToStandardArray<Base.AssignItemsEnum>(args[i],
                        out var assignItemsSpecific))
                    {
                        return false;
                    }
                    foreach (var item in assignItemsSpecific)
                    {
                        assignItems |= item;
                    }
                }

                // The factor goes into Item2 and the centre into Item3, which is the order
                // processScript passes on positionally.
                result = new Tuple<Data.GeometricModel.EntitiesGroup, Data.GeometricModel.GmPoint,
                            Data.GeometricModel.GmPoint, int, bool, bool, Base.AssignItemsEnum>(
                    geometry, scaleFactorGmPoint, scaleCenterGmPoint, copiesCount, canCollapse,
                    respectLayers, assignItems);
                return true;
            }
            result = null;
            return false;
        }

        #region DBO Functions
        private void initializeDBOsIfNeeded()
        {
            // Each buffer is created only when its key is missing, so repeated starts and script
            // runs reuse the same buffers.
            if (!_currentDBOMap.ContainsKey(Data.GeometricModel.GmObjectType.Point))
                _currentDBOMap[Data.GeometricModel.GmObjectType.Point] = new CALMENO.GeometryLibrary.PointDBO();
            if (!_currentDBOMap.ContainsKey(Data.GeometricModel.GmObjectType.Curve))
                _currentDBOMap[Data.GeometricModel.GmObjectType.Curve] = new CALMENO.GeometryLibrary.CurveDBO();
            if (!_currentDBOMap.ContainsKey(Data.GeometricModel.GmObjectType.Surface))
                _currentDBOMap[Data.GeometricModel.GmObjectType.Surface] = new CALMENO.GeometryLibrary.SurfaceDBO();
            if (!_currentDBOMap.ContainsKey(Data.GeometricModel.GmObjectType.Solid))
                _currentDBOMap[Data.GeometricModel.GmObjectType.Solid] = new CALMENO.GeometryLibrary.SolidDBO();
        }
        #endregion DBO Functions

        #region Specific
        private void setDefaultScaleCenter()
        {
            // Sets the centre to the origin, unlocks its axes and notifies listeners so the
            // settings UI shows the reset value.
            ScaleCenter.SetAsZero();
            ScaleCenter.UnlockAll();
            ScaleCenterWasSet?.Invoke();
        }

        private void setDefaultScaleFactor()
        {
            // Zeroing first clears any expression or point link; each axis is then set to the
            // default factor, unlocked, and the change announced.
            ScaleFactor.SetAsZero();
            ScaleFactor.ValueOrExpressionX.Value = defaultScaleFactor;
            ScaleFactor.ValueOrExpressionY.Value = defaultScaleFactor;
            ScaleFactor.ValueOrExpressionZ.Value = defaultScaleFactor;
            ScaleFactor.UnlockAll();
            ScaleFactorWasSet?.Invoke();
        }

        #region DBO Functions
        private void setupTemporaryDBOData()
        {
            CALMENO.GeometryLibrary.PointBOData tempData = null;
            // The centre marker has data only in the locating phase; a null update empties the
            // buffer in the other phase.
            if (_scalePhase == Enums.EntitiesScalePhases.LocatingScaleCenter)
            {
                tempData = new CALMENO.GeometryLibrary.PointBOData()
                {
                    PointsVertices = new OpenTK.Vector3[] { ScaleCenter.Location.ToVector3() }
                };
            }
            _tempPointDBO.UpdateBuffers(tempData);
        }

        private void cleanDBOsAndTempDBOs()
        {
            // Empties all four preview buffers and the centre marker without removing them from
            // the map or the DBO lists.
            _currentDBOMap[Data.GeometricModel.GmObjectType.Point].Clear();
            _currentDBOMap[Data.GeometricModel.GmObjectType.Curve].Clear();
            _currentDBOMap[Data.GeometricModel.GmObjectType.Surface].Clear();
            _currentDBOMap[Data.GeometricModel.GmObjectType.Solid].Clear();
            _tempPointDBO.Clear();
        }
        #endregion DBO Functions

        private bool scaleSelectedGeometry(Data.GeometricModel.GmPoint scaleFactor, Data.GeometricModel.GmPoint scaleCenter,
            bool canCopy, int copiesCount, bool canCollapse, bool respectLayers, CommandStamp stamp,
            Base.AssignItemsEnum assignItems)
        {
            // Only copies add points, e.g. 3 copies of a selection with 10 selected or dependent
            // points gives 30 new points for the demo limit check.
            int newPointsCount = 0;
            if (canCopy)
            {
                newPointsCount = copiesCount * Data.Storage.DataCenter.Instance.SelectedOrDependentGmPoints.Count();
            }
            if (!Data.Storage.DataCenter.CheckDemoModeLimits(newPointsCount))
            {
                return false;
            }

            // Check if the scale factor is zero
            if (scaleFactor.Location.X == 0 || scaleFactor.Location.Y == 0
            || (scaleFactor.Location.Z == 0
            && Settings.ProjectSettings.Instance.SpaceType == Settings.SpaceType.Atena3D))
            {
                // We cannot see changes which it causes.
                ((CALMENO.GeometryLibrary.PointDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Point]).Clear();
                ((CALMENO.GeometryLibrary.CurveDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Curve]).Clear();
                ((CALMENO.GeometryLibrary.SurfaceDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Surface]).Clear();
                ((CALMENO.GeometryLibrary.SolidDBO)_currentDBOMap[Data.GeometricModel.GmObjectType.Solid]).Clear();

                // The error box is shown only interactively; when scripting, the message is only
                // logged.
                Messaging.MessageLoggingCenter.Instance.ErrorMessage("Scale factor cannot be zero.",
                    showBox: !Settings.ActiveState.Scripting);
                return false;
            }

            // isDynamic false makes this the real scale, which carries the requested assignItems.
            var tempScaleFactor = (CALMENO.GeometryLibrary.CcVector3d)scaleFactor.Location;
            var parameters = new Base.ScalingParameters(stamp, isDynamic: false,
                scaleCenter.Location, tempScaleFactor, assignItems);

            // The geometry library's message log is active only during the transform and is
            // switched off right after it.
            CALMENO.GeometryLibrary.CcMessageLog.Active = true;
            var succeeded = CmdHelperFunctions.TransformSelectedGeometry(this, parameters, canCopy, copiesCount, canCollapse,
                respectLayers, ref _scaledCount, ref _duplicatedCount, ref _collapsedCount,
                out var transformedGeometry);
            CALMENO.GeometryLibrary.CcMessageLog.Active = false;

            // Creating script
            if (_scaledCount > 0 || _duplicatedCount > 0 || _collapsedCount > 0)
            {
                // A script line is recorded only when a counter is positive. copiesCount is
                // written as 0 when copying is off, so replaying the line scales in place.
                var scaleCommandScript = ToScript(new Tuple<Data.GeometricModel.EntitiesGroup, int, bool, bool, Base.AssignItemsEnum, Data.GeometricModel.GmPoint, Data.GeometricModel.GmPoint>(
                        transformedGeometry, canCopy ? copiesCount : 0, canCollapse, respectLayers, assignItems, scaleCenter, scaleFactor
                    ));

                Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(scaleCommandScript);
            }

            // The counters are updated by reference even when the transform reports failure, and
            // Apply checks them together with this result.
            return succeeded;
        }
        #endregion Specific
    }
}
