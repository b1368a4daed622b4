/*
 * Reorients beam 3D solids, either by setting their V1/V3 vectors (taken from the element type
 * geometry or entered by hand) or by picking one front and one top surface per solid. One shared
 * instance moves through phases. startInteraction freezes solids that fail Solid_Beam3dPredicate
 * and subscribes to solid and surface selection events. Selection changes then drive
 * switchToNextPhase into the vector phase or the front/top surface phases. While a phase is
 * active, UpdatePreviewLCSs rebuilds the preview coordinate systems and highlight objects from the
 * public flags, the surface front/top marks and the selected or highlighted solids. Apply commits
 * the change through one of two apply overloads, each recording a script that TryParseScript,
 * DoExecute and processScript can replay; Exit clears the marks, unfreezes solids and unlocks the
 * collections.
 */
using RennoVex;
using AtenaStudio.Localization;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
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
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.Commands
{
    using Commands = AtenaStudio.Localization.Commands;

    /// <summary>
    /// Represents the command for changing the vectors of selected solids.
    /// </summary>
    public sealed class SolidsBeamVectorsChangeCommand : CADCommand, IScriptable
    {
        // Fields

        private static readonly SolidsBeamVectorsChangeCommand _instance = new SolidsBeamVectorsChangeCommand();

        /// <summary>
        /// Shown on the command line; processCommandLine expects the reply as comma-separated solid
        /// ids.
        /// </summary>
        private readonly string _prompt = Commands.SolidsSeparatedByComma;

        /// <summary>
        /// Gets a value indicating whether the V1 vector is to be changed.
        /// </summary>
        public bool IsChangingV1 = true;
        /// <summary>
        /// Gets or sets the mode for the V1 vector.
        /// </summary>
        public CcVectorVxDef ModeV1 = CcVectorVxDef.ElementType;
        /// <summary>
        /// Gets or sets the manual input for the V1 vector.
        /// </summary>
        /// <value>
        /// The manual input for the V1 vector.
        /// </value>
        public CcVector3d ManualV1 = CcVector3d.Zero;

        /// <summary>
        /// Gets a value indicating whether the V3 vector is being changed.
        /// </summary>
        public bool IsChangingV3 = true;
        /// <summary>
        /// Gets or sets the mode for the V3 vector.
        /// </summary>
        public CcVectorVxDef ModeV3 = CcVectorVxDef.ElementType;
        /// <summary>
        /// Gets or sets the manual input for the V3 vector.
        /// </summary>
        public CcVector3d ManualV3 = CcVector3d.Zero;

        /// <summary>
        /// One entry per previewed solid: the solid, its front/top surface pair (null in the vector
        /// phase), and the coordinate systems and highlight data produced by a Validate* call.
        /// UpdatePreviewLCSs refills it and copies the last two items into TempCoordinateSystems
        /// and HighlightedDBOs; Apply and Escape leave it empty.
        /// </summary>
        public List<Tuple<GmSolid, Tuple<GmSurface, GmSurface>, List<CcCoordinateSystem>, HighlightBOData>> PreviewLCSs = new List<Tuple<GmSolid, Tuple<GmSurface, GmSurface>, List<CcCoordinateSystem>, HighlightBOData>>();

        /// <summary>
        /// Indicates whether the beam vectors are being changed.
        /// </summary>
        public bool IsChangingBeamVectors = true;
        /// <summary>
        /// Indicates whether solids are being selected.
        /// </summary>
        public bool IsSelectingSolids = true;
        /// <summary>
        /// Indicates whether the beam 3D front surfaces are being selected.
        /// </summary>
        public bool IsSelectingFrontSurfaces = true;

        /// <summary>
        /// When non-null, Solid_Beam3dPredicate accepts only solids contained in one of these
        /// element types. DoExecute sets it to null or to the passed list before each interactive
        /// start, because the instance is shared between runs.
        /// </summary>
        List<ElementType> _availableElTypes = null;

        /// <summary>
        /// Solids changed interactively since startInteraction last cleared it. Script runs do not
        /// add to it, and Exit reports its count in the end message. Because it is a set, a solid
        /// applied twice counts once.
        /// </summary>
        HashSet<GmSolid> _changedSolids = new HashSet<GmSolid>();

        /// <summary>
        /// Private, so only the static instance exists. The base receives the undo/redo label; the
        /// two information strings are format strings filled in by startInteraction and Exit.
        /// </summary>
        private SolidsBeamVectorsChangeCommand() : base(Commands.SolidsBeamVectorsChangeUndoRedo)
        {
            _startInformation = Commands.SolidsBeamVectorsChangeStartInformation;
            _endInformation = Commands.SolidsBeamVectorsChangeEndInformation;
        }

        // Properties

        /// <summary>
        /// Gets the predicate for selecting beam 3D solids.
        /// If there are available element types, the solid must be assigned to one of the available element types.
        /// </summary>
        /// <value>
        /// The predicate for selecting beam 3D solids.
        /// </value>
        public Predicate<IProjectEntity> Solid_Beam3dPredicate
        {
            get
            {
                return e =>
                {
                    // The shared beam 3D test runs first, so the element type check below only
                    // ever sees beam solids.
                    if (!GmObjectConstants.Solid_Beam3dPredicate(e))
                        return false;

                    // A non-null but empty list rejects every solid, because the loop finds
                    // nothing; only null means no restriction. An error is logged on every
                    // rejected call, so one solid can log several times, for example once while
                    // freezing in startInteraction and again in its selection query.
                    if (_availableElTypes != null)
                    {
                        foreach (var elType in _availableElTypes)
                        {
                            if (elType.GeometryEntities.Contains(e))
                                return true;
                        }
                        string errorMsg = $"Solid {e.Id} is not assigned to available element types.";
                        MessageLoggingCenter.Instance.ErrorMessage(errorMsg, null, false);
                        return false;
                    }

                    return true;
                };
            }
        }

        /// <summary>
        /// Gets the instance of the class SolidsBeamVectorsChangeCommand.
        /// </summary>
        public static SolidsBeamVectorsChangeCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        // Methods

        protected override void DoExecute(object parameter)
        {
            // A null parameter is the plain interactive start. It clears any restriction left from
            // an earlier run of the shared instance.
            if (parameter == null)
            {
                _availableElTypes = null;
                startInteraction();

                return;
            }

            // A list of element types restricts which solids can be picked, and interaction starts
            // only once that list is in place.
            if (parameter is List<ElementType>)
            {
                _availableElTypes = parameter as List<ElementType>;

                // start interaction only after available element types are received
                startInteraction();

                return;
            }

            else if (parameter is Tuple<List<GmSolid>, CcVectorVxDef, Nullable<CcVector3d>, CcVectorVxDef, Nullable<CcVector3d>, List<Tuple<GmSurface, GmSurface>>>)
                processScript(parameter);

            else if (parameter is string)
                processCommandLine((string)parameter);

            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Receives the six-item tuple built by TryParseScript. Item6 decides which apply overload
        /// runs.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var param = parameter as Tuple<List<GmSolid>, CcVectorVxDef, Nullable<CcVector3d>, CcVectorVxDef, Nullable<CcVector3d>, List<Tuple<GmSurface, GmSurface>>>;

            // Without surface pairs the vector overload is used. With them, solids in Item1 and
            // pairs in Item6 are matched by index, so Item6 needs at least as many entries as
            // Item1; a solid repeated in Item1 keeps only its last pair. Both paths pass the
            // script stamp, so nothing is counted in _changedSolids.
            if (param.Item6 == null)
                apply(param.Item1, param.Item2, param.Item3, param.Item4, param.Item5, ActiveState.StampOfScriptExecuteCommand);
            else
            {
                Dictionary<GmSolid, Tuple<GmSurface, GmSurface>> solidToSurfacesMap = new Dictionary<GmSolid, Tuple<GmSurface, GmSurface>>();

                for (int i = 0; i < param.Item1.Count; i++)
                    solidToSurfacesMap[param.Item1[i]] = new Tuple<GmSurface, GmSurface>(param.Item6[i].Item1, param.Item6[i].Item2);

                apply(solidToSurfacesMap, ActiveState.StampOfScriptExecuteCommand);
            }

            // A script run ends the command at once instead of waiting for user input.
            Exit();
        }

        /// <summary>
        /// Switches to the next appropriate phase.
        /// </summary>
        private void switchToNextPhase()
        {
            // The vector mode always goes to the single vector phase. The surface mode resumes at
            // front or top surface picking according to IsSelectingFrontSurfaces, which the switch
            // methods also set, so after a switch to top surfaces a later call returns to top
            // surfaces.
            if (IsChangingBeamVectors)
                SwitchToChangingVectors();
            else
            {
                if (IsSelectingFrontSurfaces)
                    SwitchToSelectingFrontSurfaces();
                else
                    SwitchToSelectingTopSurfaces();
            }
        }

        public override void ReactOnSelectionChange()
        {
            // startInteraction and Escape set this flag around bulk unmarking and reselection, so
            // those changes run no preview update and no phase switch.
            if (DontReactOnSelectionChange)
                return;

            base.ReactOnSelectionChange();

            // The preview is refreshed before any phase switch, using the flags as they stand
            // before the switch.
            UpdatePreviewLCSs();

            // switch to the next phase if the control key is not pressed
            if (IsSelectingSolids &&
                ProjectSettings.Instance.AutoSwitchToNextPhaseWhenGeometryIsSelected &&
                MainWindow.ControlDown == false &&
                DataCenter.Instance.SelectedGmObjectsCount > 0)
            {
                // The phase advances automatically only while solids are still being chosen, with
                // the project setting on, Ctrl released and at least one geometry object selected.
                // Holding Ctrl lets the user keep adding solids.
                switchToNextPhase();
            }

            RaiseGeometrySelectionWasChanged(null);
        }

        public override void Apply()
        {
            base.Apply();

            // In vector mode with neither V1 nor V3 enabled there is nothing to set. The method
            // then returns after base.Apply, with no stamp, no message batch and no preview
            // clearing.
            if (IsChangingBeamVectors && (!IsChangingV3 && !IsChangingV1))
                return;

            // Every solid change made in this Apply shares this stamp, and apply compares it with
            // the script stamp to decide whether to count changed solids.
            NewStamp();

            // Messages logged by the per-solid setters are gathered in one batch, so errors are
            // shown once afterwards in a single message.
            CcMessageLog.StartBatch(CcLogMode.Full);

            // The surface phases turn selected solids into highlighted ones (see the
            // SwitchToSelecting* methods), so those phases read HighlightedGmSolids. The vector
            // mode, or still picking solids, reads SelectedGmSolids; UpdatePreviewLCSs uses the
            // same rule.
            IEnumerable<GmSolid> solids = !IsChangingBeamVectors && !IsSelectingSolids ? DataCenter.Instance.HighlightedGmSolids : DataCenter.Instance.SelectedGmSolids;

            if (!IsChangingBeamVectors)
            {
                Dictionary<GmSolid, Tuple<GmSurface, GmSurface>> solidToFrontTopSurfacesMap = new Dictionary<GmSolid, Tuple<GmSurface, GmSurface>>();

                foreach (var gmSolid in solids)
                {
                    GmSurface frontSurface = null;
                    GmSurface topSurface = null;

                    // A solid enters the map only when both a front-marked and a top-marked face
                    // are found. The loop stops at the first face that completes the pair, and
                    // solids missing either mark are skipped without a message.
                    foreach (var gmSurface in gmSolid.OuterBoundary.Faces)
                    {
                        if (gmSurface.IsSelectedBeamFrontSurface)
                            frontSurface = gmSurface;
                        if (gmSurface.IsSelectedBeamTopSurface)
                            topSurface = gmSurface;

                        if (frontSurface != null && topSurface != null)
                        {
                            solidToFrontTopSurfacesMap[gmSolid] = new Tuple<GmSurface, GmSurface>(frontSurface, topSurface);
                            break;
                        }
                    }
                }

                // The surface overload records its own script and redraw.
                apply(solidToFrontTopSurfacesMap, Stamp);
            }
            else
                apply(solids, ModeV1, ManualV1, ModeV3, ManualV3, Stamp);

            CcMessageLog.EndBatch();

            if (CcMessageLog.BatchHasErrors)
                MessageCenter.Instance.ErrorMessage(CcMessageLog.BatchResultString, CcMessageLog.BatchErrorDetails(), true);

            // Preview data is dropped so coordinate systems computed before the change are not
            // drawn afterwards.
            PreviewLCSs.Clear();
            TempCoordinateSystems.Clear();
            HighlightedDBOs.Clear();

            SendUndoSaved(this);

            RaiseForceToRedraw(null);
            RaiseWasApplied(null);
        }

        public override void Escape()
        {
            // With no geometry selected, Escape leaves the command. Otherwise it steps back to
            // solid picking, after clearing the marks.
            if (DataCenter.Instance.SelectedGmObjects.Count() == 0)
            {
                Exit();
                return;
            }

            // Suppresses ReactOnSelectionChange while unmarking, so no automatic phase switch
            // fires in the middle of it.
            DontReactOnSelectionChange = true;
            RaiseUnmarkedAll(null);
            DontReactOnSelectionChange = false;

            // The marks live on surfaces across the whole model, so every surface is reset, not
            // only faces of the current solids.
            foreach (GmSurface item in DataCenter.Instance.GmSurfaces)
            {
                item.IsSelectedBeamFrontSurface = false;
                item.IsSelectedBeamTopSurface = false;
            }

            SwitchToSelectingSolids();

            UpdatePreviewLCSs();

            RaiseForceToRedraw(null);
            RaiseWasEscaped(null);
        }

        public override void Exit()
        {
            // Only interactive sessions subscribe the handlers in startInteraction, so the end
            // message and unsubscription are skipped while a script runs or undo/redo is in
            // progress.
            if (ActiveState.StampOfScriptExecuteCommand == null && ActiveState.UndoRedoInProcess == false)
            {
                // _endInformation receives the number of distinct solids changed in this session.
                string endInfo = string.Format(_endInformation, _changedSolids.Count);
                MessageCenter.Instance.EndEventMessageWithoutTime(endInfo);

                GmSurface.IsSelectedChanged -= GmSurface_IsSelectedChanged;
                GmSolid.IsSelectedChanged -= GmSolid_IsSelectedChanged;
            }

            // Marks are cleared in every exit path, including script runs, so none carry over into
            // later commands.
            foreach (GmSurface item in DataCenter.Instance.GmSurfaces)
            {
                item.IsSelectedBeamFrontSurface = false;
                item.IsSelectedBeamTopSurface = false;
            }

            // Undoes the freezing and the tooltips set in startInteraction before the collections
            // locked there are released.
            foreach (GmSolid item in DataCenter.Instance.GmSolids)
            {
                item.IsFrozen = false;
                item.ToolTip = null;
            }

            DataCenter.Instance.UnlockAllCollections();
            base.Exit();
        }

        protected override void startInteraction()
        {
            base.startInteraction();

            // Start information message
            var msg = $@"{Commands.EnterToConfirm}, {Commands.EscapeToLeave}";
            // _startInformation is a format string; the confirm and leave hints fill its
            // placeholder.
            string infoStr = string.Format(_startInformation, msg);
            MessageCenter.Instance.StartEventMessageWithoutTime(infoStr);

            // The count restarts for each interactive session of the shared instance.
            _changedSolids.Clear();

            // Stops the user from changing the selection entity type; the phase methods set the
            // type themselves through SelectOnly and SelectNoEntityType.
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            ShowPrompt(_prompt);
            DataCenter.Instance.LockAllCollections(DataCenter.Instance.GmSolids);

            foreach (GmSolid solid in DataCenter.Instance.GmSolids)
            {
                // Solids that fail the predicate are frozen so they cannot be picked. If a cursor
                // message is pending, its second item becomes each frozen solid's tooltip, and the
                // message is cleared afterwards so it is used only once.
                solid.IsFrozen = !Solid_Beam3dPredicate(solid);
                if (solid.IsFrozen && ActiveState.CursorMessage != null)
                    solid.ToolTip = ActiveState.CursorMessage.Item2;
            }
            ActiveState.CursorMessage = null;

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.SolidsBeamVectorsChange);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSolid);

            // Initialization

            // Subscribe to the selection changed events
            GmSurface.IsSelectedChanged += GmSurface_IsSelectedChanged;
            // Both handlers keep the front/top surface marks in step with selection for the whole
            // session; Exit removes them.
            GmSolid.IsSelectedChanged += GmSolid_IsSelectedChanged;

            // Selected beam solids that pass the predicate are captured before unmarking. Only
            // these are selected again, so any other pre-selection is dropped.
            var solidsSelected = DataCenter.Instance.GmSolids
                .Where(s => s.IsSelected && Solid_Beam3dPredicate(s))
                .ToArray();

            // Unmarking and reselecting happen with reactions suppressed, so no preview update or
            // phase switch runs for each solid.
            DontReactOnSelectionChange = true;

            // Unmark all
            RaiseUnmarkedAll();

            if (solidsSelected.Count() > 0)
            {
                // Select them again
                foreach (var item in solidsSelected)
                {
                    item.Select();
                }
            }

            // resume reacting on selection change
            DontReactOnSelectionChange = false;

            // Redraw
            RaiseForceToRedraw();

            // With no usable pre-selection the session starts in the solid phase; otherwise it
            // goes straight to the next phase.
            if (solidsSelected.Count() == 0)
            {
                SwitchToSelectingSolids();

                return;
            }

            // if solids are selected from startup, immediately switch to the next appropriate phase
            switchToNextPhase();
        }

        protected override void processCommandLine(string text)
        {
            int[] solidIDs;
            // If the text fails to parse or the ids cannot be resolved to solids, the method
            // returns without changing the selection.
            if (!ParserHelper.TryParseArraySeparatedByComma(text, out solidIDs))
                return;

            List<GmSolid> solids;
            if (!FindHelper.TryFindEntities(solidIDs, DataCenter.Instance.GmSolids, out solids))
                return;

            // Skip processing if no solids are found
            if (solids.Count <= 0)
                return;

            // Iterate through each solid and update the selection status
            foreach (var solid in solids)
            {
                // Continue if the solid does not match the predicate
                if (!Solid_Beam3dPredicate(solid))
                    continue;

                // The new state comes from SelectionManager rather than being forced to true, so
                // it follows the manager's current selection rules.
                bool status = SelectionManager.Instance.CreateNewSelectionStatus(solid);
                solid.SetSelected(status);
            }

            // Unlike ReactOnSelectionChange, this path refreshes the preview but never switches
            // phase automatically.
            UpdatePreviewLCSs();

            // Raise event that the selection was changed
            RaiseGeometrySelectionWasChanged();
        }

        public override void Undo(CommandStamp stamp)
        {
            // Undo and Redo pass the same three collections, surfaces, solids and layers, so both
            // directions restore the same set of objects under the stamp.
            UndoAndLink(stamp, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.Layers);

            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.Layers);

            RaiseForceToRedraw();
        }

        public string ToScript(object parameter)
        {
            // A surface map becomes three lists, solids, front surfaces and top surfaces, each
            // taken in the dictionary's enumeration order. The lists therefore stay aligned by
            // index, which TryParseScript and processScript rely on when they pair them again.
            if (parameter is Dictionary<GmSolid, Tuple<GmSurface, GmSurface>>)
            {
                var param = parameter as Dictionary<GmSolid, Tuple<GmSurface, GmSurface>>;

                string solidsScript = ScriptHelper.CreateScriptBodyFromGeometryList(param.Keys, "solids");
                string frontSurfsScript = ScriptHelper.CreateScriptBodyFromGeometryList(param.Select(s => s.Value.Item1), "frontSurfaces", true);
                string topSurfsScript = ScriptHelper.CreateScriptBodyFromGeometryList(param.Select(s => s.Value.Item2), "topSurfaces", true);

                string script = solidsScript + frontSurfsScript + topSurfsScript;

                return ScriptManager.CreateScript(GetType().Name, script);
            }
            else if (parameter is Tuple<List<GmSolid>, CcVectorVxDef, Nullable<CcVector3d>, CcVectorVxDef, Nullable<CcVector3d>>)
            {
                // The vector form writes the solid list plus four named arguments, which
                // TryParseScript reads back as its arguments 2 to 5.
                var param = parameter as Tuple<List<GmSolid>, CcVectorVxDef, Nullable<CcVector3d>, CcVectorVxDef, Nullable<CcVector3d>>;
                var solids = param.Item1;
                var modeV1 = param.Item2;
                var v1 = param.Item3;
                var modeV3 = param.Item4;
                var v3 = param.Item5;

                string solidsScript = ScriptHelper.CreateScriptBodyFromGeometryList(solids, "solids");
                // A None mode for V1 and a missing vector are written as null; the bool array
                // marks which values are written as lists.
                string vectorsMode1 = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        modeV1 != CcVectorVxDef.None ? modeV1.ToString() : null,
                        v1.HasValue ? ConvertHelper.ToStringSeparatedByComma(new double[] { v1.Value[0], v1.Value[1], v1.Value[2] }) : null,
                        modeV3.ToString(),
                        v3.HasValue ? ConvertHelper.ToStringSeparatedByComma(new double[] { v3.Value[0], v3.Value[1], v3.Value[2] }) : null
                    },
                    new string[] { "modeV1", "vectorV1", "modeV3", "vectorV3" },
                    new bool[] { false, true, false, true });

                // The named arguments follow the solid list after a comma.
                string script = solidsScript + ", " + vectorsMode1;

                return ScriptManager.CreateScript(GetType().Name, script);
            }

            // Any other parameter shape has no script form.
            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Exactly seven arguments are required: solid ids, mode V1, vector V1, mode V3, vector
            // V3, front surface ids and top surface ids. Any other count returns false without a
            // message.
            if (args.Length == 7)
            {
                // 1. List of solid ids
                int argIndex = 0;
                int[] solidIDs;
                // The solid ids arrive as an IronPython list and must convert to an int array.
                if (!ConvertHelper.TryIronPythonListToStandardArray(args[argIndex], out solidIDs))
                    return false;

                List<GmSolid> solids;
                if (!FindHelper.TryFindEntities(solidIDs, DataCenter.Instance.GmSolids, out solids))
                    return false;

                // 2. Mode V1
                argIndex++;
                CcVectorVxDef modeV1 = CcVectorVxDef.None;
                // A null argument leaves the mode as None instead of failing.
                if (args[argIndex] != null && !ParserHelper.TryParse<CcVectorVxDef>(args[argIndex].ToString(), out modeV1))
                    return false;

                // 3. Vector V1
                argIndex++;

                Nullable<CcVector3d> v1 = null;
                double[] v1Values = null;
                // A null vector argument leaves v1 null. A list must hold exactly three values:
                // [0, 0, 1] gives CcVector3d(0, 0, 1), while [0, 1] reports 2 of 3 values and
                // fails.
                if (args[argIndex] != null && !ConvertHelper.TryIronPythonListToStandardArray(args[argIndex], out v1Values))
                    return false;

                if (v1Values != null && v1Values.Length != 3)
                {
                    RegularMessages.ErrorWrongNumberOfValues(v1Values.Length, 3);
                    return false;
                }

                if (v1Values != null)
                    v1 = new CcVector3d(v1Values[0], v1Values[1], v1Values[2]);

                // 4. Mode V3
                argIndex++;
                CcVectorVxDef modeV3 = CcVectorVxDef.None;
                if (args[argIndex] != null && !ParserHelper.TryParse<CcVectorVxDef>(args[argIndex].ToString(), out modeV3))
                    return false;

                // 5. Vector V3
                argIndex++;
                // Unlike V1, a missing V3 becomes CcVector3d.Zero rather than null, so the result
                // always carries a V3 value.
                CcVector3d v3 = CcVector3d.Zero;
                double[] v3Values = null;
                if (args[argIndex] != null && !ConvertHelper.TryIronPythonListToStandardArray(args[argIndex], out v3Values))
                    return false;

                if (v3Values != null && v3Values.Length != 3)
                {
                    RegularMessages.ErrorWrongNumberOfValues(v3Values.Length, 3);
                    return false;
                }

                if (v3Values != null)
                    v3 = new CcVector3d(v3Values[0], v3Values[1], v3Values[2]);

                // 6. List of front surface ids 
                argIndex++;
                List<GmSurface> frontSurfaces = null;
                // Either surface argument may be null. The lists are paired only when both are
                // given.
                if (args[argIndex] != null && !ScriptHelper.TryConvertParameterToGeometryCollection<GmSurface>(args[argIndex], out frontSurfaces))
                    return false;

                // 7. List of top surface ids
                argIndex++;
                List<GmSurface> topSurfaces = null;
                if (args[argIndex] != null && !ScriptHelper.TryConvertParameterToGeometryCollection<GmSurface>(args[argIndex], out topSurfaces))
                    return false;

                List<Tuple<GmSurface, GmSurface>> frontTopSurfaces = null;
                // If only one list is given, frontTopSurfaces stays null and processScript takes
                // the vector path.
                if (frontSurfaces != null && topSurfaces != null)
                {
                    // The counts must match. For example, 3 front and 2 top surfaces log an error
                    // and fail.
                    if (frontSurfaces.Count != topSurfaces.Count)
                    {
                        MessageLoggingCenter.Instance.ErrorMessage($"Not same count of front surfaces ({frontSurfaces.Count}) and top surfaces ({topSurfaces.Count}) of beam 3d.");
                        return false;
                    }

                    frontTopSurfaces = new List<Tuple<GmSurface, GmSurface>>();

                    // The pairs are built index by index, so the i-th front and top surfaces
                    // belong to the i-th solid in processScript.
                    for (int i = 0; i < frontSurfaces.Count; i++)
                        frontTopSurfaces.Add(new Tuple<GmSurface, GmSurface>(frontSurfaces[i], topSurfaces[i]));
                }

                argIndex++;
                // This six-item tuple is the shape that DoExecute routes to processScript.
                result = new Tuple<List<GmSolid>, CcVectorVxDef, Nullable<CcVector3d>, CcVectorVxDef, Nullable<CcVector3d>, List<Tuple<GmSurface, GmSurface>>>(
                    solids,
                    modeV1, v1,
                    modeV3, v3,
                    frontTopSurfaces);

                return true;
            }

            return false;
        }

        // Private methods

        private void apply(IEnumerable<GmSolid> solids, CcVectorVxDef modeV1, Nullable<CcVector3d> v1, CcVectorVxDef modeV3, Nullable<CcVector3d> v3, CommandStamp stamp)
        {
            foreach (GmSolid solid in solids)
            {
                // ElementType mode takes the axis from the solid's beam 3D element geometry, so the
                // solid's element type geometry is expected to be a GeometryBeam3D here; any other
                // mode passes the given vector through, which may be null.
                var mV1 = modeV1 == CcVectorVxDef.ElementType ? (solid.ElementType.Geometry as GeometryBeam3D).LocalAxisX : v1;
                var mV3 = modeV3 == CcVectorVxDef.ElementType ? (solid.ElementType.Geometry as GeometryBeam3D).LocalAxisZ : v3;
                // The stored mode is the requested one, while the vector is already resolved per
                // solid.
                solid.SetBeamVectors(modeV1, mV1, modeV3, mV3, stamp);

                // Changes made during a script run are not counted for the end message.
                if (stamp != ActiveState.StampOfScriptExecuteCommand)
                    _changedSolids.Add(solid);
            }

            // script
            var script = ToScript(new Tuple<List<GmSolid>, CcVectorVxDef, Nullable<CcVector3d>, CcVectorVxDef, Nullable<CcVector3d>>(solids.ToList(), modeV1, v1, modeV3, v3));
            // The script records the requested modes and the unresolved vectors, not the per-solid
            // element type axes, so a replay resolves ElementType again for each solid.
            ScriptManager.Instance.ScriptHistory.AddScript(script);

            RaiseForceToRedraw();
        }

        private void apply(Dictionary<GmSolid, Tuple<GmSurface, GmSurface>> frontTopSurfacesMap, CommandStamp stamp)
        {
            foreach (var pair in frontTopSurfacesMap)
            {
                var solid = pair.Key;
                var frontSurface = pair.Value.Item1;
                var topSurface = pair.Value.Item2;

                // Entries missing a surface are skipped here, yet they are still passed to
                // ToScript as part of the whole map.
                if (frontSurface != null && topSurface != null)
                {
                    solid.SetBeamFrontTopSurfaces(frontSurface, topSurface, true, stamp);

                    // As in the vector overload, only interactive changes are counted.
                    if (stamp != ActiveState.StampOfScriptExecuteCommand)
                        _changedSolids.Add(solid);
                }
            }

            // script
            var script = ToScript(frontTopSurfacesMap);
            // The recorded script replays through TryParseScript and processScript with the same
            // surface pairing.
            ScriptManager.Instance.ScriptHistory.AddScript(script);

            RaiseForceToRedraw();
        }

        private void GmSolid_IsSelectedChanged(object sender, EventArgs e)
        {
            var item = sender as GmSolid;

            // Deselecting a solid clears both marks on all its faces. Selecting it marks its
            // stored front and top surfaces, so the current assignment shows as the starting
            // choice.
            if (!item.IsSelected)
            {
                foreach (var surface in item.OuterBoundary.Faces)
                {
                    surface.IsSelectedBeamFrontSurface = false;
                    surface.IsSelectedBeamTopSurface = false;
                }
            }
            else
            {
                if (item.BeamTopSurface != null)
                    item.BeamTopSurface.IsSelectedBeamTopSurface = true;

                if (item.BeamFrontSurface != null)
                    item.BeamFrontSurface.IsSelectedBeamFrontSurface = true;
            }
        }

        private void GmSurface_IsSelectedChanged(object sender, EventArgs e)
        {
            var item = sender as GmSurface;

            // Which mark follows the surface's selection depends on the phase: front in the front
            // phase, top otherwise.
            if (IsSelectingFrontSurfaces)
                item.IsSelectedBeamFrontSurface = item.IsSelected;
            else
                item.IsSelectedBeamTopSurface = item.IsSelected;

            // Deselection needs nothing more than the mark update above.
            if (!item.IsSelected)
                return;

            // A selected surface becomes the only face marked for the current phase in every solid
            // it belongs to. Other faces are unselected and lose that mark, so each solid keeps at
            // most one front or one top surface.
            foreach (var solid in item.ParentSolids)
            {
                foreach (var surface in solid.OuterBoundary.Faces)
                {
                    if (surface != item)
                    {
                        surface.Unselect();
                        if (IsSelectingFrontSurfaces)
                            surface.IsSelectedBeamFrontSurface = false;
                        else
                            surface.IsSelectedBeamTopSurface = false;
                    }
                }
            }
        }

        public void SwitchToChangingVectors()
        {
            // No entity type is pickable in the vector phase; the preview works on the solids
            // already selected.
            SelectionManager.Instance.SelectNoEntityType();

            IsSelectingSolids = false;

            // Solids highlighted during a surface phase become selected again, and their stored
            // front and top surfaces are unmarked and unselected, so the vector phase reads
            // SelectedGmSolids. ToArray takes a snapshot before the loop changes highlight states.
            foreach (GmSolid solid in DataCenter.Instance.HighlightedGmSolids.ToArray())
            {
                solid.Select();
                solid.Unhighlight();

                if (solid.BeamFrontSurface != null)
                {
                    solid.BeamFrontSurface.IsSelectedBeamFrontSurface = false;
                    solid.BeamFrontSurface.Unselect();
                }

                if (solid.BeamTopSurface != null)
                {
                    solid.BeamTopSurface.IsSelectedBeamTopSurface = false;
                    solid.BeamTopSurface.Unselect();
                }
            }

            return;
        }

        public void SwitchToSelectingFrontSurfaces()
        {
            // Only surfaces that pass the front surface predicate can be picked in this phase.
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
            ActiveState.SelectPredicate = GmObjectConstants.Surface_Beam3dFrontSurfacePredicate;
            IsSelectingFrontSurfaces = true;
            IsSelectingSolids = false;

            // Selected solids are turned into highlighted ones, which is why Apply and
            // UpdatePreviewLCSs read HighlightedGmSolids in the surface phases.
            foreach (var solid in DataCenter.Instance.SelectedGmSolids.ToArray())
            {
                solid.Unselect();
                solid.Highlight();
            }

            foreach (var solid in DataCenter.Instance.GmSolids.Where(s => s.IsHighlighted))
            {
                foreach (var surface in solid.OuterBoundary.Faces)
                    surface.Unselect();

                // After the faces are unselected, the stored front surface is marked so the
                // preview starts from the current assignment.
                if (solid.BeamFrontSurface != null)
                    solid.BeamFrontSurface.IsSelectedBeamFrontSurface = true;
            }
        }

        public void SwitchToSelectingTopSurfaces()
        {
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
            // Mirrors the front phase, but with the top surface predicate. Only the top mark is
            // set below, so marks made in the front phase are left as they are.
            ActiveState.SelectPredicate = GmObjectConstants.Surface_Beam3dTopSurfacePredicate;
            IsSelectingFrontSurfaces = false;
            IsSelectingSolids = false;

            foreach (var solid in DataCenter.Instance.SelectedGmSolids.ToArray())
            {
                solid.Unselect();
                solid.Highlight();
            }

            foreach (var solid in DataCenter.Instance.GmSolids.Where(s => s.IsHighlighted))
            {
                foreach (var surface in solid.OuterBoundary.Faces)
                    surface.Unselect();

                if (solid.BeamTopSurface != null)
                    solid.BeamTopSurface.IsSelectedBeamTopSurface = true;
            }
        }

        public void SwitchToSelectingSolids()
        {
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Solids);
            // Picking uses the plain beam 3D predicate again; solids outside the element type
            // restriction stay frozen from startInteraction.
            ActiveState.SelectPredicate = GmObjectConstants.Solid_Beam3dPredicate;
            IsSelectingSolids = true;

            // Reverses the surface phases: highlighted solids become selected again and their
            // faces are unselected. Marks are cleared only in vector mode, so in surface mode the
            // picks survive a return to solid selection.
            foreach (var solid in DataCenter.Instance.HighlightedGmSolids.ToArray())
            {
                solid.Unhighlight();
                solid.Select();

                foreach (var surface in solid.OuterBoundary.Faces)
                {
                    surface.Unselect();
                    if (IsChangingBeamVectors)
                    {
                        surface.IsSelectedBeamFrontSurface = false;
                        surface.IsSelectedBeamTopSurface = false;
                    }
                }
            }
        }

        public void UpdatePreviewLCSs()
        {
            PreviewLCSs.Clear();

            // Uses the same solid source as Apply, so the preview shows the solids that Apply
            // would change.
            var solids = !IsChangingBeamVectors && !IsSelectingSolids ? DataCenter.Instance.HighlightedGmSolids : DataCenter.Instance.SelectedGmSolids;
            foreach (GmSolid solid in solids)
            {
                // build dbos for preview
                HighlightBOData dbo = null;
                List<CcCoordinateSystem> lcss = null;

                // In vector mode the branch depends on which vectors are enabled; with neither
                // enabled, no entry is added.
                if (IsChangingBeamVectors)
                {
                    if (IsChangingV1 && IsChangingV3)
                    {
                        // Resolved as in apply, except the manual values come from ManualV1 and
                        // ManualV3, which are never null, so a manual mode always validates a
                        // concrete vector.
                        Nullable<CcVector3d> mV1 = ModeV1 == CcVectorVxDef.ElementType ? (solid.ElementType.Geometry as GeometryBeam3D).LocalAxisX : ManualV1;
                        Nullable<CcVector3d> mV3 = ModeV3 == CcVectorVxDef.ElementType ? (solid.ElementType.Geometry as GeometryBeam3D).LocalAxisZ : ManualV3;
                        solid.ValidateBeamVectors(ModeV1, mV1, ModeV3, mV3, out dbo, out lcss);
                        PreviewLCSs.Add(new Tuple<GmSolid, Tuple<GmSurface, GmSurface>, List<CcCoordinateSystem>, HighlightBOData>(solid, null, lcss, dbo));
                    }
                    else if (IsChangingV1)
                    {
                        Nullable<CcVector3d> mV1 = ModeV1 == CcVectorVxDef.ElementType ? (solid.ElementType.Geometry as GeometryBeam3D).LocalAxisX : ManualV1;
                        solid.ValidateBeamV1(ModeV1, mV1, out dbo, out lcss);
                        PreviewLCSs.Add(new Tuple<GmSolid, Tuple<GmSurface, GmSurface>, List<CcCoordinateSystem>, HighlightBOData>(solid, null, lcss, dbo));
                    }
                    else if (IsChangingV3)
                    {
                        Nullable<CcVector3d> mV3 = ModeV3 == CcVectorVxDef.ElementType ? (solid.ElementType.Geometry as GeometryBeam3D).LocalAxisZ : ManualV3;
                        solid.ValidateBeamV3(ModeV3, mV3, out dbo, out lcss);
                        PreviewLCSs.Add(new Tuple<GmSolid, Tuple<GmSurface, GmSurface>, List<CcCoordinateSystem>, HighlightBOData>(solid, null, lcss, dbo));
                    }
                }
                else
                {
                    // In surface mode a solid is previewed only when it has both a front-marked
                    // and a top-marked face; the first marked face of each kind is used.
                    GmSurface frontSurface = solid.OuterBoundary.Faces.FirstOrDefault(s => s.IsSelectedBeamFrontSurface);
                    GmSurface topSurface = solid.OuterBoundary.Faces.FirstOrDefault(s => s.IsSelectedBeamTopSurface);

                    if (frontSurface != null && topSurface != null)
                    {
                        solid.ValidateBeamFrontTopSurfaces(frontSurface, topSurface, out dbo, out lcss);
                        PreviewLCSs.Add(new Tuple<GmSolid, Tuple<GmSurface, GmSurface>, List<CcCoordinateSystem>, HighlightBOData>(solid, new Tuple<GmSurface, GmSurface>(frontSurface, topSurface), lcss, dbo));
                    }
                }
            }

            // Temporary coordinate systems and highlight objects are rebuilt from scratch each
            // time, so entries for solids no longer previewed disappear.
            TempCoordinateSystems.Clear();
            HighlightedDBOs.Clear();
            // update temp lcss
            foreach (var item in PreviewLCSs)
            {
                // Null coordinate system lists and null highlight data are skipped, so an entry
                // can contribute one, both or neither.
                if (item.Item3 != null)
                    TempCoordinateSystems.AddRange(item.Item3);

                if (item.Item4 != null)
                {
                    var dbo = new HighlightedDBO(item.Item4);
                    HighlightedDBOs.Add(dbo);
                }
            }
        }
    }
}
