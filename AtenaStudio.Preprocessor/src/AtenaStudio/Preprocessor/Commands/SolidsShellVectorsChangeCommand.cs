/*
 * Changes the shell local-axis vectors V1 and V3, or the shell top surface, of solids that pass a
 * Shell3D check. Input comes from interactive selection, a comma-separated list of solid IDs, or a
 * parsed script tuple. Interaction has two phases: first solids are selected; then either the
 * solids stay selected for a V3 change, or they are highlighted and one face per solid is selected
 * as its top surface. Every selection change rebuilds PreviewLCSs from validation calls on the
 * solids, and these previews feed the temporary coordinate systems and highlight data that get
 * drawn. Apply and processScript both end in apply, which writes the changes under a command stamp
 * and records a replayable script; startInteraction subscribes to solid and surface selection
 * events, and Exit removes those handlers when no script or undo/redo is running.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// A command to change the shell vectors of <see cref="GmSolid"/>s.
    /// </summary>
    public sealed class SolidsShellVectorsChangeCommand : CADCommand, IScriptable
    {
        #region Singleton

        /// <summary>
        /// The explicit static constructor keeps the type from being marked beforefieldinit, so
        /// _instance is created on first access of the type.
        /// </summary>
        static SolidsShellVectorsChangeCommand()
        {
        }

        private static readonly SolidsShellVectorsChangeCommand _instance = new SolidsShellVectorsChangeCommand();
        /// <summary>
        /// Gets the singleton instance of this class.
        /// </summary>
        public static SolidsShellVectorsChangeCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The base gets the undo/redo label. The start message format is later filled with the
        /// confirm/leave hints in startInteraction, and the end message format with the number of
        /// changed solids in Exit.
        /// </summary>
        private SolidsShellVectorsChangeCommand()
            : base(Localization.Commands.SolidsShellVectorsChangeUndoRedo)
        {
            _startInformation = Localization.Commands.SolidsShellVectorsChangeStartInformation;
            _endInformation = Localization.Commands.SolidsShellVectorsChangeEndInformation;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Shown through ShowPrompt when the interaction starts, asking for solid IDs that
        /// processCommandLine parses.
        /// </summary>
        private readonly string _prompt = Localization.Commands.SolidsSeparatedByComma;
        /// <summary>
        /// Indicates whether the command is in the phase of changing vectors (after the solids were selected).
        /// </summary>
        public bool IsChangingVectors;
        /// <summary>
        /// Indicates whether vector <see cref="V1"/> will be changed.
        /// </summary>
        public bool IsChangingV1 = true;
        /// <summary>
        /// The mode of <see cref="V1"/>.
        /// </summary>
        public CcVectorVxDef ModeV1 = CcVectorVxDef.ElementType;
        /// <summary>
        /// The manual value of vector <see cref="V1"/>.
        /// </summary>
        public CcVector3d ManualV1 = CcVector3d.Zero;
        /// <summary>
        /// Indicates whether vector <see cref="V3OrTopSurface"/> or
        /// <see cref="GmSurface"/> <see cref="GmSolid.ShellTopSurface"/> will be changed.
        /// </summary>
        public bool IsChangingV3OrTopSurface = true;
        /// <summary>
        /// The mode of <see cref="V3"/>.
        /// </summary>
        public CcVectorVxDef ModeV3 = CcVectorVxDef.ElementType;
        /// <summary>
        /// The manual value of <see cref="V3"/>.
        /// </summary>
        public CcVector3d ManualV3 = CcVector3d.Zero;
        /// <summary>
        /// Indicates whether the predefined <see cref="V3"/> of selected <see cref="GmSolid"/>s is used.
        /// </summary>
        public bool IsChangingV3 = true;
        /// <summary>
        /// The preview LCSs generated from the interaction.
        /// </summary>
        public List<Tuple<GmSolid, GmSurface, List<CcCoordinateSystem>, HighlightBOData>> PreviewLCSs = new List<Tuple<GmSolid, GmSurface, List<CcCoordinateSystem>, HighlightBOData>>();
        /// <summary>
        /// Solids changed by non-script applies during one interaction. It is cleared in
        /// startInteraction and its count goes into the end message in Exit; being a set, a solid
        /// applied twice counts once.
        /// </summary>
        private HashSet<GmSolid> _changedSolids = new HashSet<GmSolid>();
        /// <summary>
        /// Null means no element-type restriction. DoExecute sets it from a List&lt;ElementType&gt;
        /// parameter, and both predicates read it.
        /// </summary>
        private List<ElementType> _availableElTypes = null;

        #endregion

        #region Predicates

        /// <summary>
        /// A predicate for solid entities.
        /// </summary>
        public Predicate<IProjectEntity> Solid_Shell3dPredicate
        {
            get
            {
                // Rejects anything the general Shell3D solid check rejects. With a restriction, a
                // solid passes only if it is among the GeometryEntities of some available element
                // type; otherwise an error naming its Id is logged on every rejecting call and
                // false is returned.
                return (e) =>
                {
                    if (!GmObjectConstants.Solid_Shell3dPredicate(e)) return false;
                    if (_availableElTypes != null)
                    {
                        foreach (ElementType et in _availableElTypes)
                        {
                            if (et.GeometryEntities.Contains(e)) return true;
                        }
                        string s = string.Format("Solid {0} is not assigned to available element types.", e.Id);
                        MessageLoggingCenter.Instance.ErrorMessage(s);
                        return false;
                    }
                    return true;
                };
            }
        }

        /// <summary>
        /// A predicate for top surface entities connected so Shell3D elements.
        /// </summary>
        public Predicate<IProjectEntity> Surface_Shell3dTopSurfacePredicate
        {
            get
            {
                // With a restriction, a surface passes only if it is a face of the outer boundary
                // of some solid belonging to an available element type; otherwise an error naming
                // its Id is logged and false is returned.
                return (e) =>
                {
                    if (!GmObjectConstants.Surface_Shell3dTopSurfacePredicate(e)) return false;
                    if (_availableElTypes != null)
                    {
                        foreach (ElementType et in _availableElTypes)
                        {
                            if (et.Solids.Any(s => s.OuterBoundary.Faces.Contains(e))) return true;
                        }
                        string str = string.Format("Surface {0} is not assigned to available element types.", e.Id);
                        MessageLoggingCenter.Instance.ErrorMessage(str);
                        return false;
                    }
                    return true;
                };
            }
        }
        #endregion

        #region CADCommand members
        /// <inheritdoc />
        protected override void DoExecute(object parameter)
        {
            // Null starts an unrestricted interaction, and a List<ElementType> starts one limited
            // to those types. The six-item tuple is a parsed script and is applied directly. A
            // string is a typed list of solid IDs. Any other parameter type throws.
            if (parameter == null)
            {
                _availableElTypes = null;
                startInteraction();
            }
            else if (parameter is List<ElementType>)
            {
                _availableElTypes = parameter as List<ElementType>;
                startInteraction();
            }
            else if (parameter is Tuple<List<GmSolid>, CcVectorVxDef, CcVector3d?, CcVectorVxDef, CcVector3d?, List<GmSurface>>)
            {
                processScript(parameter);
            }
            else if (parameter is string)
            {
                processCommandLine((string)parameter);
            }
            else
                throw new NotImplementedException();
        }

        /// <inheritdoc />
        protected override void processCommandLine(string text)
        {
            // For example, "3,7" parses to IDs 3 and 7, which are then looked up among GmSolids;
            // either helper reports its own failure to the message center, and the method just
            // returns. Only IDs that resolve to solids passing Solid_Shell3dPredicate get
            // selected, and SelectionManager decides whether each may be selected.
            bool success = ParserHelper.TryParseArraySeparatedByComma(
                text, out int[] intIDs, MessageDisplayType.MLCenter);
            if (!success) return;
            success = FindHelper.TryFindEntities(intIDs, DataCenter.Instance.GmSolids,
                out List<GmSolid> solids, MessageDisplayType.MLCenter);
            if (!success) return;
            if (solids.Count > 0)
            {
                foreach (GmSolid s in solids)
                {
                    if (Solid_Shell3dPredicate(s))
                    {
                        bool canSelect = SelectionManager.Instance.CreateNewSelectionStatus(s);
                        s.SetSelected(canSelect);
                    }
                }
                UpdatePreviewLCSs();
                RaiseGeometrySelectionWasChanged(null);
            }
        }

        /// <summary>
        /// Reacts on the change in the graphic world.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            // The flag is raised while a method changes many marks at once, so the preview is
            // rebuilt once afterwards instead of per change.
            if (DontReactOnSelectionChange) return;
            base.ReactOnSelectionChange();
            UpdatePreviewLCSs();
            RaiseGeometrySelectionWasChanged(null);
            // The move to the next phase happens only during solid selection, when the auto-switch
            // setting is on, Ctrl is not held (so Ctrl lets the user keep adding solids), and at
            // least one object is selected.
            if (!IsChangingVectors)
                if (ProjectSettings.Instance.AutoSwitchToNextPhaseWhenGeometryIsSelected
                    && !MainWindow.ControlDown)
                    if (DataCenter.Instance.SelectedGmObjectsCount > 0)
                        SwitchToSelectingTopSurfacesOrNone();
        }

        /// <inheritdoc />
        public override void Apply()
        {
            base.Apply();
            // Nothing is written when neither the vectors nor the top surface is being changed;
            // base.Apply has already run by then.
            if (!IsChangingV1 && !IsChangingV3OrTopSurface) return;
            // A fresh stamp groups all writes of this apply into one undo step, passed on as
            // this.Stamp.
            NewStamp();
            // A part the user is not changing is passed as None, and apply leaves it
            // untouched.
            CcVectorVxDef modeV1 = IsChangingV1 ? ModeV1 : CcVectorVxDef.None;
            // When the top surface is changed instead of V3, modeV3 becomes None, so apply takes
            // its top-surface branch.
            CcVectorVxDef modeV3 = IsChangingV3OrTopSurface && IsChangingV3 ? ModeV3 : CcVectorVxDef.None;
            // The manual values are passed whatever the mode. apply uses them only for modes other
            // than ElementType, and ToScript keeps them only for UserDefined.
            CcVector3d? manualV1 = ManualV1;
            CcVector3d? manualV3 = ManualV3;
            // In the top-surface phase, SwitchToSelectingTopSurfacesOrNone turns the solids from
            // selected to highlighted, so they must be read from the highlighted collection.
            IEnumerable<GmSolid> solids = IsChangingVectors && IsChangingV3OrTopSurface && !IsChangingV3 ?
                DataCenter.Instance.HighlightedGmSolids : DataCenter.Instance.SelectedGmSolids;
            List<GmSurface> topSurfaces = new List<GmSurface>();
            // One entry is added per solid, in the same order, because apply pairs solids and
            // surfaces by position. The entry is the first face that is selected or highlighted,
            // and it is null if the solid has none.
            if (IsChangingV3OrTopSurface && !IsChangingV3)
            {
                foreach (GmSolid s in solids)
                {
                    GmSurface ts = s.OuterBoundary.Faces.FirstOrDefault(
                        f => f.IsSelected || f.IsHighlighted);
                    topSurfaces.Add(ts);
                }
            }
            // Per-solid errors from apply are collected into one batch and shown together in a
            // single error message afterwards.
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            this.apply(modeV1, manualV1, modeV3, manualV3, solids, topSurfaces, this.Stamp);
            CcMessageLog.EndBatch();
            if (CcMessageLog.BatchHasErrors)
            {
                MessageCenter.Instance.ErrorMessage(CcMessageLog.BatchResultString,
                    CcMessageLog.BatchErrorDetails(), true);
            }
            // The preview is cleared so the pre-apply LCSs and highlights are not drawn over the
            // changed solids.
            PreviewLCSs.Clear();
            TempCoordinateSystems.Clear();
            HighlightedDBOs.Clear();
            this.SendUndoSaved(this);
            RaiseForceToRedraw(null);
            RaiseWasApplied(null);
        }

        /// <inheritdoc />
        public override void Escape()
        {
            // With nothing selected, Escape leaves the command. Otherwise it clears all marks
            // while reactions are suppressed, rebuilds the now-empty preview and goes back to
            // solid selection.
            if (DataCenter.Instance.SelectedGmObjects.Count() == 0)
            {
                Exit();
            }
            else
            {
                DontReactOnSelectionChange = true;
                RaiseUnmarkedAll(null);
                DontReactOnSelectionChange = false;
                UpdatePreviewLCSs();
                RaiseForceToRedraw(null);
                SwitchToSelectingSolids();
                RaiseWasEscaped(null);
            }
        }
        /// <inheritdoc />
        public override void Exit()
        {
            // The end message and handler removal are skipped while a script runs or undo/redo is
            // in progress.
            if (ActiveState.StampOfScriptExecuteCommand == null && !ActiveState.UndoRedoInProcess)
            {
                MessageCenter.Instance.EndEventMessageWithoutTime(
                    string.Format(_endInformation, _changedSolids.Count));
                GmSurface.IsSelectedChanged -= GmSurface_IsSelectedChanged;
                GmSolid.IsSelectedChanged -= GmSolid_IsSelectedChanged;
            }
            // Undoes the freezing and tooltips that startInteraction set on solids failing the
            // predicate.
            foreach (GmSolid solid in DataCenter.Instance.GmSolids)
            {
                solid.IsFrozen = false;
                solid.ToolTip = null;
            }

            DataCenter.Instance.UnlockAllCollections(new IPreprocessorCollection[] { });
            base.Exit();
        }

        /// <inheritdoc />
        protected override void startInteraction()
        {
            base.startInteraction();


            MessageCenter.Instance.StartEventMessageWithoutTime(
                string.Format(_startInformation,
                $"{Localization.Commands.EnterToConfirm}, {Localization.Commands.EscapeToLeave}"));

            // The selection entity type stays under the command's control; the phase switches set
            // it explicitly.
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            _changedSolids.Clear();

            PreWindowManager.Instance.ShowAnchorableWindow(
                AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.
                SetContentAndDataContext(CommandSettingsTypes.SolidsShellVectorsChange);
            ShowPrompt(_prompt);
            DataCenter.Instance.LockAllCollections(new IPreprocessorCollection[]
            {
                DataCenter.Instance.GmSolids
            });
            // Solids that fail the predicate are frozen so they cannot be picked. If a cursor
            // message is pending, its second item becomes each frozen solid's tooltip, and the
            // message is then cleared.
            foreach (var s in DataCenter.Instance.GmSolids)
            {
                s.IsFrozen = !Solid_Shell3dPredicate(s);
                if (s.IsFrozen && ActiveState.CursorMessage != null)
                {
                    s.ToolTip = ActiveState.CursorMessage.Item2;
                }
            }
            ActiveState.CursorMessage = null;
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSolid);

            // These handlers keep top-surface marks consistent while the user picks: a selected
            // solid shows its top surface highlighted, and a selected face deselects the other
            // faces of its solids.
            GmSurface.IsSelectedChanged += GmSurface_IsSelectedChanged;
            GmSolid.IsSelectedChanged += GmSolid_IsSelectedChanged;

            // The valid preselection is captured before RaiseUnmarkedAll clears IsSelected. Only
            // those solids are reselected, so preselected solids that fail the predicate are
            // dropped.
            var selectedSolids = DataCenter.Instance.GmSolids
                .Where(s => s.IsSelected && Solid_Shell3dPredicate(s)).ToArray();

            // Reactions are suppressed during this batch of marks; the single
            // ReactOnSelectionChange below then updates the preview once.
            DontReactOnSelectionChange = true;
            RaiseUnmarkedAll();
            foreach (var s in selectedSolids)
            {
                s.Select();
            }
            DontReactOnSelectionChange = false;

            ReactOnSelectionChange();
            RaiseForceToRedraw(null);

            // With no valid preselected solid the user starts by picking solids; otherwise the
            // command goes straight to the vector or top-surface phase.
            if (selectedSolids.Count() == 0)
            {
                SwitchToSelectingSolids();
            }
            else
            {
                SwitchToSelectingTopSurfacesOrNone();
            }
        }
        #endregion

        #region IScriptable members
        /// <inheritdoc />
        protected override void processScript<T>(T parameter)
        {
            // The tuple comes from TryParseScript. Using the script-execution stamp means apply
            // neither counts the solids in _changedSolids nor sends undo data itself, and the
            // command exits right after.
            var par = parameter as Tuple<List<GmSolid>, CcVectorVxDef, CcVector3d?, CcVectorVxDef, CcVector3d?, List<GmSurface>>;
            apply(par.Item2, par.Item3, par.Item4, par.Item5, par.Item1, par.Item6,
                ActiveState.StampOfScriptExecuteCommand);
            Exit();
        }
        /// <inheritdoc />
        public override void Undo(CommandStamp stamp)
        {
            // Restores the surface, solid and layer collections for the given stamp, then redraws;
            // Redo mirrors this.
            UndoAndLink(stamp, DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids, DataCenter.Instance.Layers);
            RaiseForceToRedraw(null);
        }
        /// <inheritdoc />
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids, DataCenter.Instance.Layers);
            RaiseForceToRedraw(null);
        }
        /// <inheritdoc />
        public string ToScript(object parameter)
        {
            // The solids become a named list body, followed by the named arguments modeV1,
            // vectorV1, modeV3 and vectorV3. A None mode, and a vector whose mode is not
            // UserDefined, are written as null. For example, V1 ElementType with V3 None yields
            // only modeV1 as "ElementType"; the other three arguments are null. The topSurfaces
            // body is appended only when it is non-empty.
            if (parameter is Tuple<List<GmSolid>,
                CcVectorVxDef, CcVector3d?, CcVectorVxDef, CcVector3d?, List<GmSurface>> par)
            {
                List<GmSolid> solids = par.Item1;
                CcVectorVxDef modeV1 = par.Item2;
                // A manual vector is written only in UserDefined mode. None modes are written as
                // null, so a replay leaves those parts untouched.
                CcVector3d? manualV1 = modeV1 == CcVectorVxDef.UserDefined ? par.Item3 : null;
                CcVectorVxDef modeV3 = par.Item4;
                CcVector3d? manualV3 = modeV3 == CcVectorVxDef.UserDefined ? par.Item5 : null;
                List<GmSurface> topSurfaces = par.Item6;

                string sSolids = ScriptHelper.CreateScriptBodyFromGeometryList(solids, "solids", false);
                string sTopSurfaces = ScriptHelper.CreateScriptBodyFromGeometryList(topSurfaces, "topSurfaces", true);

                string str = sSolids + ", " + ConvertHelper.ToStringSeparatedByComma(new object[]
                    {
                        modeV1 != CcVectorVxDef.None ? modeV1.ToString() : null,
                        manualV1.HasValue ? ConvertHelper.ToStringSeparatedByComma(new double[] { manualV1.Value[0], manualV1.Value[1], manualV1.Value[2] }, null, null, true, -1, null) : null,
                        modeV3 != CcVectorVxDef.None ? modeV3.ToString() : null,
                        manualV3.HasValue ? ConvertHelper.ToStringSeparatedByComma(new double[] { manualV3.Value[0], manualV3.Value[1], manualV3.Value[2] }, null, null, true, -1, null) : null
                    },
                    new string[] { "modeV1", "vectorV1", "modeV3", "vectorV3" },
                    new bool[] { false, true, false, true }, true, -1, null);
                if (!string.IsNullOrEmpty(sTopSurfaces)) str += sTopSurfaces;
                return ScriptManager.CreateScript(this.GetType().Name, str, "");
            }
            else
                throw new NotImplementedException();
        }
        
        /// <inheritdoc />
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // The script needs exactly six arguments: solids, modeV1, vectorV1, modeV3, vectorV3
            // and topSurfaces. A null argument keeps its default: None for a mode, null for
            // a vector or the surfaces.
            if (args.Length == 6)
            {
                int pos = 0;
                // The first argument must convert to a list of solids, or parsing fails.
                if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[pos], out List<GmSolid> solids))
                    return false;
                pos++;
                CcVectorVxDef modeV1 = CcVectorVxDef.None;
                if (args[pos] != null && !ParserHelper.TryParse(args[pos].ToString(), out modeV1, MessageDisplayType.MLCenter, true))
                    return false;
                pos++;
                CcVector3d? manualV1 = null;
                double[] doubleValues = null;
                // A vector argument must convert to a list of doubles. For example, [1,0,0]
                // becomes (1,0,0), while [1,0] reports 2 values against 3 expected and fails.
                if (args[pos] != null && !ConvertHelper.TryIronPythonListToStandardArray(args[pos],
                    out doubleValues, MessageDisplayType.MLCenter)) return false;
                if (doubleValues != null && doubleValues.Length != 3)
                {
                    RegularMessages.ErrorWrongNumberOfValues(doubleValues.Length, 3, MessageDisplayType.MLCenter);
                    return false;
                }
                if (doubleValues != null)
                    manualV1 = new CcVector3d(doubleValues[0], doubleValues[1], doubleValues[2]);
                pos++;
                CcVectorVxDef modeV3 = CcVectorVxDef.None;
                if (args[pos] != null && !ParserHelper.TryParse(args[pos].ToString(), out modeV3, MessageDisplayType.MLCenter, true))
                    return false;
                pos++;
                double[] doubleValues2 = null;
                if (args[pos] != null && !ConvertHelper.TryIronPythonListToStandardArray(args[pos],
                    out doubleValues2, MessageDisplayType.MLCenter)) return false;
                if (doubleValues2 != null && doubleValues2.Length != 3)
                {
                    RegularMessages.ErrorWrongNumberOfValues(doubleValues2.Length, 3, MessageDisplayType.MLCenter);
                    return false;
                }
                CcVector3d? manualV3 = doubleValues2 != null ?
                    new CcVector3d(doubleValues2[0], doubleValues2[1], doubleValues2[2]) : (CcVector3d?)null;
                pos++;
                List<GmSurface> topSurfaces = null;
                // Top surfaces must pair one-to-one with the solids, because apply indexes them by
                // the solid's position.
                if (args[pos] != null && !ScriptHelper.TryConvertParameterToGeometryCollection(args[pos], out topSurfaces))
                    return false;
                if (topSurfaces != null && topSurfaces.Count != solids.Count)
                    return false;
                pos++;
                result = new Tuple<List<GmSolid>, CcVectorVxDef, CcVector3d?, CcVectorVxDef, CcVector3d?, List<GmSurface>>(
                    solids, modeV1, manualV1, modeV3, manualV3, topSurfaces);
                return true;
            }
            return false;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Solids are processed in enumeration order, with i tracking the position used to pick
        /// each solid's top surface. In ElementType mode a vector is taken from the LocalAxisX or
        /// LocalAxisZ of the solid's element-type geometry, read as GeometryShell3D; other modes
        /// use the passed manual value.
        /// </summary>
        private void apply(CcVectorVxDef modeV1, CcVector3d? manualV1,
            CcVectorVxDef modeV3, CcVector3d? manualV3,
            IEnumerable<GmSolid> solids, List<GmSurface> topSurfaces,
            CommandStamp stamp)
        {

            int i = 0;
            foreach (GmSolid s in solids)
            {
                // Without top surfaces, only the vectors are set. When both modes are set they are
                // written in one SetShellVectors call; otherwise V1 and V3 are written separately,
                // and a None mode is skipped.
                if (topSurfaces == null || topSurfaces.Count() == 0)
                {
                    if (modeV1 != CcVectorVxDef.None && modeV3 != CcVectorVxDef.None)
                    {
                        // In ElementType mode, the vector comes from each solid's own
                        // element-type geometry. The manual value is used only for other modes, so
                        // it may differ from solid to solid.
                        CcVector3d? usedManualV1 = modeV1 == CcVectorVxDef.ElementType ?
                            ((s.ElementType.Geometry as GeometryShell3D).LocalAxisX) : manualV1;
                        CcVector3d? usedManualV3 = modeV3 == CcVectorVxDef.ElementType ?
                            ((s.ElementType.Geometry as GeometryShell3D).LocalAxisZ) : manualV3;
                        s.SetShellVectors(modeV1, usedManualV1, modeV3, usedManualV3, stamp);
                    }
                    else
                    {
                        switch (modeV1)
                        {
                            case CcVectorVxDef.None:
                                break;
                            case CcVectorVxDef.ElementType:
                                s.SetShellVectorV1(modeV1,
                                    ((s.ElementType.Geometry as GeometryShell3D).LocalAxisX), stamp);
                                break;
                            default:
                                s.SetShellVectorV1(modeV1, manualV1, stamp);
                                break;
                        }
                        if (modeV3 != CcVectorVxDef.None)
                        {
                            CcVector3d? usedManualV3 = modeV3 == CcVectorVxDef.ElementType ?
                            ((s.ElementType.Geometry as GeometryShell3D).LocalAxisZ) : manualV3;
                            s.SetShellVectorV3(modeV3, usedManualV3, stamp);
                        }
                    }
                }
                else
                {
                    // With top surfaces, modeV3 is not used. A None V1 sets only the top surface
                    // at index i; any other V1 mode is written together with the surface, which
                    // becomes null once i passes the end of the list.
                    switch (modeV1)
                    {
                        case CcVectorVxDef.None:
                            GmSurface st = topSurfaces.ElementAt(i);
                            s.SetShellTopSurface(st, true, stamp);
                            break;
                        default:
                            CcVector3d? usedManualV1 = modeV1 == CcVectorVxDef.ElementType ?
                                ((s.ElementType.Geometry as GeometryShell3D).LocalAxisX) : manualV1;
                            GmSurface ts = i < topSurfaces.Count() ? topSurfaces.ElementAt(i) : null;
                            s.SetShellVectorV1AndTopSurface(modeV1, usedManualV1, ts, stamp);
                            break;
                    }
                }
                // Advancing after each solid keeps solids and top surfaces paired by position.
                i++;
                if (stamp != ActiveState.StampOfScriptExecuteCommand)
                {
                    this._changedSolids.Add(s);
                }
            }
            // The script is recorded with the original manual values; ToScript drops any whose
            // mode is not UserDefined. ToList materializes the solids for the tuple.
            string str = ToScript(new Tuple<List<GmSolid>, CcVectorVxDef, CcVector3d?, CcVectorVxDef, CcVector3d?, List<GmSurface>>(
                solids.ToList(), modeV1, manualV1, modeV3, manualV3, topSurfaces));
            ScriptManager.Instance.ScriptHistory.AddScript(str, true, true);

            if (stamp != ActiveState.StampOfScriptExecuteCommand)
                this.SendUndoSaved(this);
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Selecting a solid highlights its current top surface without selecting it, and
        /// unselecting the solid clears both marks. Solids without a top surface are ignored.
        /// </summary>
        private void GmSolid_IsSelectedChanged(object sender, EventArgs e)
        {
            GmSolid s = sender as GmSolid;
            GmSurface ss = s.ShellTopSurface;
            if (ss == null) return;
            if (!s.IsSelected)
            {
                ss.Unhighlight();
                ss.Unselect();
            }
            else
            {
                ss.Highlight();
                ss.Unselect();
            }
        }

        /// <summary>
        /// When a face becomes selected, every other face of each parent solid is deselected. This
        /// keeps a single selected face per solid, which Apply and UpdatePreviewLCSs take as the
        /// top surface.
        /// </summary>
        private void GmSurface_IsSelectedChanged(object sender, EventArgs e)
        {
            GmSurface s = sender as GmSurface;
            if (!s.IsSelected) return;
            foreach (var solid in s.ParentSolids)
            {
                foreach (var surface in solid.OuterBoundary.Faces)
                {
                    if (surface != s)
                        surface.SetSelected(false);
                }
            }
        }

        /// <summary>
        /// Switches to the phase of selecting top surfaces of shell solids - <see cref="GmSolid.ShellTopSurface"/>.
        /// </summary>
        public void SwitchToSelectingTopSurfacesOrNone()
        {
            // In V3 mode no entity type can be picked: highlighted solids become selected, and
            // their current or recommended top surface is unmarked. In top-surface mode only
            // surfaces passing the predicate can be picked: selected solids become highlighted,
            // and their current or recommended top surface is preselected. ToArray is needed
            // because changing the marks changes the collections being enumerated.
            IsChangingVectors = true;
            if (IsChangingV3)
            {
                SelectionManager.Instance.SelectNoEntityType();
                foreach (var s in DataCenter.Instance.HighlightedGmSolids.ToArray())
                {
                    s.Select();
                    s.Unhighlight();
                    GmSurface ts = s.ShellTopSurface ?? s.GetRecommendedShellTopSurface();
                    if (ts != null)
                    {
                        ts.Unhighlight();
                        ts.Unselect();
                    }
                }
            }
            else
            {
                SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces, true);
                ActiveState.SelectPredicate = Surface_Shell3dTopSurfacePredicate;
                foreach (var s in DataCenter.Instance.SelectedGmSolids.ToArray())
                {
                    s.Unselect();
                    s.Highlight();
                    GmSurface ts = s.ShellTopSurface ?? s.GetRecommendedShellTopSurface();
                    if (ts != null)
                    {
                        ts.Unhighlight();
                        ts.Select();
                    }
                }
            }
            ReactOnSelectionChange();
        }

        /// <summary>
        /// Switches to the phase of selecting solids.
        /// </summary>
        public void SwitchToSelectingSolids()
        {
            // Highlighted solids are selected again, and their faces are unselected. Each existing
            // top surface is highlighted, matching what GmSolid_IsSelectedChanged shows for a
            // selected solid.
            IsChangingVectors = false;
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Solids, true);
            ActiveState.SelectPredicate = Solid_Shell3dPredicate;
            foreach (var s in DataCenter.Instance.HighlightedGmSolids.ToArray())
            {
                s.Unhighlight();
                foreach (var f in s.OuterBoundary.Faces)
                {
                    f.Unselect();
                }
                if (s.ShellTopSurface != null)
                {
                    s.ShellTopSurface.Highlight();
                }
                s.Select();
            }
            ReactOnSelectionChange();
        }

        /// <summary>
        /// Updates the preview LCSs.
        /// </summary>
        public void UpdatePreviewLCSs()
        {
            PreviewLCSs.Clear();
            // The solids are read the same way as in Apply: highlighted ones in the top-surface
            // phase, selected ones otherwise.
            IEnumerable<GmSolid> solids = IsChangingVectors && !IsChangingV3 ?
                DataCenter.Instance.HighlightedGmSolids : DataCenter.Instance.SelectedGmSolids;
            foreach (var s in solids)
            {
                HighlightBOData hbod = null;
                List<CcCoordinateSystem> hlcs = null;
                GmSurface ts = null;
                // Five flag combinations are handled; if neither V1 nor the top surface is being
                // changed, no preview is built. Each branch calls the matching validation on the
                // solid, which returns highlight data and LCSs. For example, IsChangingV1 true
                // with IsChangingV3OrTopSurface false validates V1 alone.
                if (IsChangingV1 && IsChangingV3OrTopSurface && IsChangingV3)
                {
                    CcVector3d? manualV1 = ModeV1 == CcVectorVxDef.ElementType ?
                                ((s.ElementType.Geometry as GeometryShell3D).LocalAxisX) : ManualV1;
                    CcVector3d? manualV3 = ModeV3 == CcVectorVxDef.ElementType ?
                                ((s.ElementType.Geometry as GeometryShell3D).LocalAxisZ) : ManualV3;
                    s.ValidateShellVectors(ModeV1, manualV1, ModeV3, manualV3,
                        out hbod, out hlcs);
                    PreviewLCSs.Add(new Tuple<GmSolid, GmSurface, List<CcCoordinateSystem>, HighlightBOData>(s, null, hlcs, hbod));
                }
                else if (IsChangingV1 && !IsChangingV3OrTopSurface)
                {
                    CcVector3d? manualV1 = ModeV1 == CcVectorVxDef.ElementType ?
                                ((s.ElementType.Geometry as GeometryShell3D).LocalAxisX) : ManualV1;
                    s.ValidateShellV1(ModeV1, manualV1,
                        out hbod, out hlcs);
                    PreviewLCSs.Add(new Tuple<GmSolid, GmSurface, List<CcCoordinateSystem>, HighlightBOData>(s, null, hlcs, hbod));
                }
                else if (IsChangingV1 && IsChangingV3OrTopSurface && !IsChangingV3)
                {
                    CcVector3d? manualV1 = ModeV1 == CcVectorVxDef.ElementType ?
                                ((s.ElementType.Geometry as GeometryShell3D).LocalAxisX) : ManualV1;
                    ts = s.OuterBoundary.Faces.FirstOrDefault(
                        f => f.IsSelected || f.IsHighlighted);
                    // A solid with no chosen face yet is left out of the V1-and-top-surface
                    // preview.
                    if (ts != null)
                    {
                        s.ValidateShellV1AndTopSurface(ModeV1, manualV1, ts, out hbod, out hlcs);
                        PreviewLCSs.Add(new Tuple<GmSolid, GmSurface, List<CcCoordinateSystem>, HighlightBOData>(s, ts, hlcs, hbod));
                    }
                }
                else if (!IsChangingV1 && IsChangingV3OrTopSurface && IsChangingV3)
                {
                    CcVector3d? manualV3 = ModeV3 == CcVectorVxDef.ElementType ?
                                ((s.ElementType.Geometry as GeometryShell3D).LocalAxisZ) : ManualV3;
                    s.ValidateShellV3(ModeV3, manualV3, out hbod, out hlcs);
                    PreviewLCSs.Add(new Tuple<GmSolid, GmSurface, List<CcCoordinateSystem>, HighlightBOData>(s, null, hlcs, hbod));
                }
                else if (!IsChangingV1 && IsChangingV3OrTopSurface && !IsChangingV3)
                {
                    // In the top-surface phase the user's selected face is used; before that, the
                    // highlighted face (the existing top surface) is used. The face may be null
                    // and is passed on as is.
                    ts = s.OuterBoundary.Faces.FirstOrDefault(
                        f => (IsChangingVectors && f.IsSelected)
                            || (!IsChangingVectors && f.IsHighlighted));
                    s.ValidateShellTopSurface(ts, out hbod, out hlcs);
                    PreviewLCSs.Add(new Tuple<GmSolid, GmSurface, List<CcCoordinateSystem>, HighlightBOData>(s, ts, hlcs, hbod));
                }
            }
            // The previews are flattened into the drawn temporary coordinate systems and highlight
            // objects, skipping null parts.
            TempCoordinateSystems.Clear();
            HighlightedDBOs.Clear();
            foreach (var n in PreviewLCSs)
            {
                if (n.Item3 != null)
                    TempCoordinateSystems.AddRange(n.Item3);
                if (n.Item4 != null)
                {
                    HighlightedDBO dbo = new HighlightedDBO(n.Item4);
                    HighlightedDBOs.Add(dbo);
                }
            }
        }

        #endregion
    }
}
