/*
 * Changes the shell local-axis vector (V1) of geometric-model surfaces, or flips their shell
 * normals, and offers interactive, command-line and script entry points. DoExecute chooses the
 * entry point by parameter type. A null or element-type list starts interactive selection, a
 * string selects surfaces by comma-separated ids, and a four-item tuple runs a script. During
 * interaction, each selection change rebuilds PreviewLCSs, the temporary coordinate systems and
 * the highlight objects from ValidateShell. Apply and the script path both use
 * changeShellVectorOfSurfaces, which saves each surface under a stamp before changing it and
 * records a script line. Undo and Redo restore surfaces and layers by that stamp.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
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
using System.Windows.Media.Media3D;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Only one instance exists; the static field creates it through the private constructor and
    /// callers reach it through Instance.
    /// </summary>
    public sealed class SurfacesShellVectorChangeCommand : CADCommand, IScriptable
    {
        //singleton pattern
        #region singleton pattern

        private static readonly SurfacesShellVectorChangeCommand _instance = new SurfacesShellVectorChangeCommand();

        /// <summary>
        /// Construktor.
        /// </summary>
        private SurfacesShellVectorChangeCommand()
            : base(AtenaStudio.Localization.Commands.SurfacesShellVectorChangeUndoRedo)
        {
            // Both are format strings: startInteraction fills the start one with the confirm/leave
            // hint, and Exit fills the end one with the count of changed surfaces.
            _startInformation = AtenaStudio.Localization.Commands.SurfacesShellVectorChangeStartInformation;
            _endInformation = AtenaStudio.Localization.Commands.SurfacesShellVectorChangeEndInformation;
        }

        public static SurfacesShellVectorChangeCommand Instance
        {
            get { return _instance; }
        }
        #endregion

        //private fields
        private readonly string _prompt = AtenaStudio.Localization.Commands.SurfacesSeparatedByComma;

        /// <summary>
        /// Surfaces passed to changeShellVectorOfSurfaces since startInteraction last cleared the
        /// set; being a HashSet, a surface changed by several Apply calls is counted once in the
        /// Exit message.
        /// </summary>
        private HashSet<GmSurface> _changedSurfaces = new HashSet<GmSurface>();
        /// <summary>
        /// When non-null, only surfaces listed in some element type's GeometryEntities are
        /// accepted; DoExecute sets it from a List&lt;ElementType&gt; parameter and clears it for a
        /// null parameter.
        /// </summary>
        private List<ElementType> _availableElTypes;

        /// <summary>
        /// The surface predicate that is used for the selection of objects.
        /// </summary>
        public Predicate<IProjectEntity> Surface_Shell2dPredicate
        {
            get
            {
                // A new delegate is built on each get, but it reads _availableElTypes when
                // invoked, so a later DoExecute also changes the filter of delegates already
                // handed out.
                return new Predicate<IProjectEntity>((e) =>
                    {
                        // The base surface/shell predicate runs first; a surface it rejects is
                        // refused without logging anything.
                        if (Data.GeometricModel.GmObjectConstants.Surface_Shell2dPredicate(e) == false)
                            return false;

                        if (_availableElTypes != null)
                        {
                            foreach (ElementType elType in _availableElTypes)
                            {
                                if (elType.GeometryEntities.Contains(e))
                                    return true;
                            }
                            // Reached only when a filter list is set and no element type contains
                            // the surface; the error is logged on every rejection, for example
                            // once per surface while startInteraction freezes them.
                            string text = string.Format("Surface {0} is not assigned to available element types.", e.Id);
                            MessageLoggingCenter.Instance.ErrorMessage(text, null, false, null);
                            return false;
                        }
                        // With no filter list, every surface that passes the base predicate is
                        // accepted.
                        return true;
                    });
            }
        }

        //temporary settings 
        public CcVector3d UserDefinedVectorV1 = CcVector3d.Zero;
        /// <summary>
        /// Used only when ReverseNormal is false: AtenaDefault sets V1 with no vector, ElementType
        /// uses the element type's LocalAxisX, and UserDefined uses UserDefinedVectorV1.
        /// </summary>
        public CcVectorVxDef Mode = CcVectorVxDef.ElementType;
        public bool ChangeVectorV1 = true;
        /// <summary>
        /// When true, Apply and the preview flip normals toward ReverseNormalDirection and Mode is
        /// ignored; when false, Apply passes CcDirection.None instead.
        /// </summary>
        public bool ReverseNormal = false;
        public CcDirection ReverseNormalDirection = CcDirection.Opposite;

        /// <summary>
        /// One entry per selected surface: the surface, the in-plane axis used for preview (set
        /// only in ElementType mode), the highlight data and the local coordinate systems from
        /// validation.
        /// </summary>
        public List<Tuple<GmSurface, CcVector3d?, HighlightBOData, List<CcCoordinateSystem>>> PreviewLCSs = new List<Tuple<GmSurface, CcVector3d?, HighlightBOData, List<CcCoordinateSystem>>>();
        /// <summary>
        /// Any other parameter type, including a tuple with different item types, throws
        /// ArgumentException.
        /// </summary>
        protected override void DoExecute(Object parameter)
        {
            // Null starts interactive selection without element-type filtering; a previous
            // _availableElTypes value is cleared here.
            if (parameter == null)
            {
                _availableElTypes = null;
                startInteraction();
                return;
            }

            if (parameter is List<ElementType>)
            {
                // An empty list makes the predicate reject every surface, since no element type
                // can contain one.
                _availableElTypes = parameter as List<ElementType>;
                startInteraction();
                return;
            }

            if (parameter is string)
            {
                processCommandLine((parameter as string).ToString());
                return;
            }

            // called from a script
            if (parameter is Tuple<IEnumerable<GmSurface>, CcVectorVxDef, CcDirection, CcVector3d>)
            {
                // processScript changes the surfaces and exits at once, with no interaction or
                // preview.
                processScript<Object>(parameter);
                return;
            }

            throw new ArgumentException("Unsupported parameter.", "parameter");
        }

        public override void ReactOnSelectionChange()
        {
            // Callers set this flag around programmatic selection changes so the preview is
            // rebuilt once afterwards rather than once per surface.
            if (DontReactOnSelectionChange)
                return;

            base.ReactOnSelectionChange();
            UpdatePreviewLCSs();
            RaiseGeometrySelectionWasChanged();
        }

        public override void Apply()
        {
            base.Apply();
            // Apply works on the current selection with the current settings fields; with nothing
            // selected it returns before a stamp is created, so nothing is saved for undo.
            IEnumerable<GmSurface> surfaces = DataCenter.Instance.SelectedGmSurfaces;
            if (surfaces.Count() == 0) return;

            // All surfaces saved during this Apply share the new stamp, which Undo and Redo later
            // receive.
            NewStamp();

            CcDirection reverseNormalDir = (ReverseNormal) ? ReverseNormalDirection : CcDirection.None;

            // Batching in errors-only mode collects problems from all surfaces so they are shown
            // in one error message after the loop.
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            changeShellVectorOfSurfaces(surfaces, Mode, reverseNormalDir, UserDefinedVectorV1, Stamp);
            CcMessageLog.EndBatch();
            if (CcMessageLog.BatchHasErrors)
                MessageCenter.Instance.ErrorMessage(CcMessageLog.BatchResultString, CcMessageLog.BatchErrorDetails(), true);

            // The preview is discarded after applying and rebuilt only on the next selection
            // change or Escape.
            PreviewLCSs.Clear();
            TempCoordinateSystems.Clear();
            HighlightedDBOs.Clear();
            SendUndoSaved(this);
            RaiseForceToRedraw();
            RaiseWasApplied();
        }

        public override void Escape()
        {
            // With nothing selected, Escape leaves the command; otherwise it clears the selection
            // and the command stays active.
            if (DataCenter.Instance.SelectedGmObjects.Count() == 0)
                Exit();
            else
            {
                ShowPrompt(_prompt);

                // Unmarking is done with reactions suppressed, and the preview is then refreshed
                // once explicitly.
                DontReactOnSelectionChange = true;
                RaiseUnmarkedAll(null);
                DontReactOnSelectionChange = false;

                UpdatePreviewLCSs();

                RaiseForceToRedraw();
                RaiseWasEscaped();
            }
        }

        public override void Exit()
        {
            // The end message is not shown during script execution.
            if (ActiveState.Scripting == false)
                MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, _changedSurfaces.Count));

            // Undoes the freezing and tooltips set in startInteraction on every surface, not only
            // on the frozen ones.
            foreach (GmSurface surf in DataCenter.Instance.GmSurfaces)
            {
                surf.IsFrozen = false;
                surf.ToolTip = null;
            }

            // Pairs with the LockAllCollections call in startInteraction.
            DataCenter.Instance.UnlockAllCollections();
            base.Exit();
        }

        protected override void startInteraction()
        {
            base.startInteraction();

            var text = string.Format("{0}, {1}", AtenaStudio.Localization.Commands.EnterToConfirm, AtenaStudio.Localization.Commands.EscapeToLeave);
            MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation, text));

            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces, true);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            // Resetting both makes the end message count only this session and stops stale
            // previews from showing.
            _changedSurfaces.Clear();
            PreviewLCSs.Clear();

            DataCenter.Instance.LockAllCollections(new IPreprocessorCollection[] { DataCenter.Instance.GmSurfaces });

            foreach (var surf in DataCenter.Instance.GmSurfaces)
            {
                // Surfaces that fail the predicate are frozen; with a filter list set, this also
                // logs the error for each of them.
                surf.IsFrozen = !Surface_Shell2dPredicate(surf);

                // The pending cursor message becomes the tooltip of frozen surfaces, then it is
                // cleared below so it is used only once.
                if (surf.IsFrozen && ActiveState.CursorMessage != null)
                    surf.ToolTip = ActiveState.CursorMessage.Item2;
            }

            ActiveState.CursorMessage = null;

            ShowPrompt(_prompt);

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.SurfacesShellVectorChange);

            // Installing the same predicate as the selection filter makes interactive picks follow
            // the same rules as the freezing above.
            ActiveState.SelectPredicate = Surface_Shell2dPredicate;
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSurface);

            // Surfaces selected before the command started and passing the predicate are kept;
            // ToArray captures them before RaiseUnmarkedAll clears the selection.
            var selectedSurfaces = DataCenter.Instance.GmSurfaces.Where((s) => s.IsSelected && Surface_Shell2dPredicate(s)).ToArray();

            DontReactOnSelectionChange = true;
            RaiseUnmarkedAll();

            foreach (var surface in selectedSurfaces)
                surface.Select();

            DontReactOnSelectionChange = false;

            // A single explicit call builds the preview for the reselected surfaces, because
            // reactions were suppressed while they were selected.
            ReactOnSelectionChange();

            RaiseForceToRedraw();
        }

        protected override void processCommandLine(string text)
        {
            int[] ids;
            // Input such as "3, 7, 12" gives ids [3, 7, 12]; if parsing or the lookup fails, this
            // method does nothing further.
            if (ParserHelper.TryParseArraySeparatedByComma<int>(text, out ids))
            {
                List<GmSurface> surfaces;
                if (FindHelper.TryFindEntities<GmSurface>(ids, DataCenter.Instance.GmSurfaces, out surfaces))
                {
                    if (surfaces.Count > 0)
                    {
                        foreach (var surface in surfaces)
                        {
                            // Surfaces that fail the predicate are skipped. The others get a new
                            // selection status without going through ReactOnSelectionChange, so
                            // the preview is refreshed directly below.
                            if (Surface_Shell2dPredicate(surface))
                            {
                                var select = SelectionManager.Instance.CreateNewSelectionStatus(surface);
                                surface.SetSelected(select);
                            }
                        }

                        UpdatePreviewLCSs();
                        RaiseGeometrySelectionWasChanged();
                    }
                }
            }
        }

        protected override void processScript<T>(T value)
        {
            // DoExecute routes only matching tuples here, so the cast succeeds on that path.
            var val = value as Tuple<IEnumerable<GmSurface>, CcVectorVxDef, CcDirection, CcVector3d>;

            // The script execution stamp is used here, and it also suppresses the invalid-vector
            // warning in changeShellVectorOfSurfaces.
            changeShellVectorOfSurfaces(val.Item1, val.Item2, val.Item3, val.Item4, ActiveState.StampOfScriptExecuteCommand);

            Exit();
        }

        public override void Undo(CommandStamp stamp)
        {
            // Surfaces and layers saved under the stamp are both restored.
            UndoAndLink(stamp, DataCenter.Instance.GmSurfaces, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmSurfaces, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// The written arguments mirror changeShellVectorOfSurfaces, where a direction other than
        /// None takes precedence over the mode.
        /// </summary>
        public string ToScript(Object parameter)
        {
            if (parameter is Tuple<IEnumerable<GmSurface>, CcVectorVxDef, CcDirection, CcVector3d>)
            {
                var val = parameter as Tuple<IEnumerable<GmSurface>, CcVectorVxDef, CcDirection, CcVector3d>;
                var ssurfaces = val.Item1;
                var elClipMode = val.Item2;
                var reverseNormalDir = val.Item3;
                var manualV1 = val.Item4;

                var surfacesScript = ScriptHelper.CreateScriptBodyFromGeometryList(ssurfaces, "surfaces");
                // For example, direction Opposite writes only the surfaces and
                // reverseNormalDirection; mode and vector are left out, so TryParseScript later
                // reads the mode as None.
                if (reverseNormalDir != CcDirection.None)
                    surfacesScript += String.Format(", {0}", ConvertHelper.ToStringSeparatedByComma(new object[]{ reverseNormalDir.ToString()},
                                                                                                    new string[]{"reverseNormalDirection"}, new bool[]{false}));
                else
                {
                    surfacesScript += String.Format(", {0}", ConvertHelper.ToStringSeparatedByComma(new object[]{ elClipMode.ToString()},
                                                                                                    new string[]{"mode"}, new bool[]{false}));

                // The vector is written even in modes that do not use it, for example Zero in
                // ElementType mode.
                surfacesScript += String.Format(", {0}", ConvertHelper.ToStringSeparatedByComma(new object[]{ ConvertHelper.ToStringSeparatedByComma(new double[] { manualV1[0], manualV1[1], manualV1[2] })},
                                                                                                        new string[]{"manualV1"}, new bool[]{true}));
                }

                // The command's type name is used as the script call name.
                return ScriptManager.CreateScript(GetType().Name, surfacesScript);
            }

            throw new ArgumentException("Unsupported parameter.", "parameter");
        }

        /// <summary>
        /// Converts script to format acceptable by <b>Scripting</b>.
        /// </summary>
        /// <param name="args">
        /// <para>args[0] - <i>IEnumerable</i>: list of ids of surfaces of int</para>
        /// <para>args[1] - <i>CcVectorVxDef</i>: mode (optional)</para>
        /// <para>args[2] - <i>CcDirection</i>: reverseNormalDirection (optional - only when mode is None)</para>
        /// <para>args[3] - <i>CcVector3d</i>: manualV1 (optional - only when mode is UserDefined)</para>
        /// </param>
        /// <param name="result">
        /// <para>result - <i>Tuple</i>: (list of surfaces, mode, direction, manualV1)</para>
        /// </param>
        /// <returns>Returns true if converting was successful, otherwise false.</returns>
        public bool TryParseScript(Object[] args, out Object result)
        {
            result = null;
            // All four positions must be present, using null for omitted optional values; any
            // other count returns false.
            if (args.Length == 4)
            {
                int argNo = 0;

                List<GmSurface> surfaces;
                if (ScriptHelper.TryConvertParameterToGeometryCollection<GmSurface>(args[argNo], out surfaces) == false)
                    return false;

                argNo++;

                // Null arguments fall back to defaults: mode None, direction None, vector
                // CcVector3d.Unset.
                CcVectorVxDef mode = CcVectorVxDef.None;
                if (args[argNo] != null)
                {
                    if (ParserHelper.TryParse<CcVectorVxDef>(args[argNo].ToString(), out mode) == false)
                        return false;
                }

                argNo++;

                CcDirection reverseNormalDirection = CcDirection.None;
                if (args[argNo] != null)
                {
                    if (ParserHelper.TryParse<CcDirection>(args[argNo].ToString(), out reverseNormalDirection) == false)
                        return false;
                }

                argNo++;

                CcVector3d manualV1 = CcVector3d.Unset;
                if (args[argNo] != null)
                {
                    double[] v3;
                    if (ConvertHelper.TryIronPythonListToStandardArray(args[argNo], out v3) == false)
                        return false;

                    // The vector must have exactly three components; for example, [1, 0] logs a
                    // wrong-number-of-values error and the parse fails.
                    if (v3.Length != 3)
                    {
                        RegularMessages.ErrorWrongNumberOfValues(v3.Length, 3);
                        return false;
                    }

                    manualV1 = new CcVector3d(v3[0], v3[1], v3[2]);
                }

                // Mode, direction and vector are not checked against each other; the tuple holds
                // whatever was given.
                result = new Tuple<IEnumerable<GmSurface>, CcVectorVxDef, CcDirection, CcVector3d>(surfaces, mode, reverseNormalDirection, manualV1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each surface is saved under the stamp before it changes so Undo can restore it; a
        /// direction other than None flips normals and the mode is not consulted.
        /// </summary>
        private void changeShellVectorOfSurfaces(IEnumerable<GmSurface> surfaces, CcVectorVxDef mode, CcDirection reverseNormalDirection, CcVector3d userDefinedVector, CommandStamp stamp)
        {
            foreach (GmSurface surface in surfaces)
            {
                DataCenter.Instance.GmSurfaces.Save(surface, stamp);

                if (reverseNormalDirection != CcDirection.None)
                {
                    surface.SetShellNormalsDirection(reverseNormalDirection);
                }
                else
                {
                    switch (mode)
                    {
                        // AtenaDefault passes no vector.
                        case CcVectorVxDef.AtenaDefault:
                            surface.SetShellVectorV1(mode, null);
                            break;
                        case CcVectorVxDef.ElementType:
                            // In ElementType mode, a surface whose element type is missing or is not a
                            // 2D shell is saved and counted but left unchanged.
                            if(surface.ElementType != null && surface.ElementType.Geometry is GeometryShell2D)
                            {
                                surface.SetShellVectorV1(mode, (surface.ElementType.Geometry as GeometryShell2D).LocalAxisX);
                            }
                            break;
                        case CcVectorVxDef.UserDefined:
                            surface.SetShellVectorV1(mode, userDefinedVector);
                            break;
                    }
                }
                // Every surface is added, even when no switch case matched, such as with mode
                // None.
                _changedSurfaces.Add(surface);
            }

            // Outside script execution, surfaces left with invalid shell vectors are reported by
            // id, for example "Surfaces (2): 4, 9 have invalid shell vectors".
            if (stamp != ActiveState.StampOfScriptExecuteCommand)
            {
                var surfacesWithInvalidShellVector = surfaces.Where((c) => c.HasInvalidShellVector);
                if (surfacesWithInvalidShellVector.Count() > 0)
                {
                    MessageLoggingCenter.Instance.WarningMessage(string.Format("Surfaces ({0}): {1} have invalid shell vectors (see highlighted problematic parts).",
                                                                                surfacesWithInvalidShellVector.Count(),
                                                                                surfacesWithInvalidShellVector.Select((c) => c.Id).ToArray().ToStringSeparatedByComma()));
                }
            }

            // Every call, including calls from scripts, records the equivalent script line in the
            // history.
            string script = ToScript(new Tuple<IEnumerable<GmSurface>, CcVectorVxDef, CcDirection, CcVector3d>(surfaces, mode, reverseNormalDirection, userDefinedVector));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }

        /// <summary>
        /// Rebuilds the preview from scratch for the current selection using the same settings
        /// fields that Apply uses.
        /// </summary>
        public void UpdatePreviewLCSs()
        {
            PreviewLCSs.Clear();
            TempCoordinateSystems.Clear();
            HighlightedDBOs.Clear();

            HighlightBOData highlightData;
            List<CcCoordinateSystem> lcss;

            foreach (var surface in DataCenter.Instance.SelectedGmSurfaces)
            {
                CcVector3d? previewLInSPlane = null;
                if (ReverseNormal)
                {
                    // Reversing normals takes precedence over the mode here, as it does in
                    // changeShellVectorOfSurfaces.
                    surface.ValidateShell(ReverseNormalDirection, out highlightData, out lcss);
                }
                else
                {
                    if (Mode == CcVectorVxDef.ElementType)
                    {
                        // The element type's LocalAxisX is stored in the entry and passed to
                        // validation; in the other modes, the tuple's second item stays null.
                        previewLInSPlane = (surface.ElementType.Geometry as GeometryShell2D).LocalAxisX;
                        surface.ValidateShell(Mode, previewLInSPlane, out highlightData, out lcss);
                    }
                    else
                    {
                        // AtenaDefault and UserDefined both pass UserDefinedVectorV1 to
                        // validation.
                        surface.ValidateShell(Mode, UserDefinedVectorV1, out highlightData, out lcss);
                    }
                }

                var data = new Tuple<GmSurface, CcVector3d?, HighlightBOData, List<CcCoordinateSystem>>(surface, previewLInSPlane, highlightData, lcss);
                PreviewLCSs.Add(data);

                // Coordinate systems and highlights are added only when validation returned them.
                if (lcss != null)
                    TempCoordinateSystems.AddRange(lcss);

                if (highlightData != null)
                {
                    HighlightedDBO dbo = new HighlightedDBO(highlightData);
                    HighlightedDBOs.Add(dbo);
                }
            }
        }
    }
}
