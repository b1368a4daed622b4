/*
 * Runs a two-phase command that fixes selected points or curves onto a curve, surface or solid
 * used as a geometry mesh, and replays the same operation from scripts. DoExecute with a
 * ForceMeshMode starts the interactive flow. start collects the geometry to fix,
 * StartSelectingGeometryToFix and StartSelectingGeometryMesh switch between the two phases, and
 * ReactOnSelectionChange follows the user's selection. Apply then runs forceGeometryToMesh on
 * either the user-picked or the recommended mesh and returns to phase one. The public fields
 * IsSelectingGeometryToFix, GeometryToFix, GeometryMesh, RecommendedGeometryMesh and
 * UseRecommendedMesh are the state shared by these phases. ToScript and TryParseScript write and
 * read a five-argument script, which DoExecute feeds back through processScriptParams.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Implement forcing geometry to mesh
    /// </summary>
    public sealed class EntitiesToMeshForceCommand : CADCommand, IScriptable
    {
        #region Singleton
        /// <summary>
        /// Single shared instance, created by the static constructor; the private instance
        /// constructor keeps other code from creating more.
        /// </summary>
        static readonly EntitiesToMeshForceCommand _instance;
        public static EntitiesToMeshForceCommand Instance { get { return _instance; } }
        #endregion

        #region Constructors
        static EntitiesToMeshForceCommand() { _instance = new EntitiesToMeshForceCommand(); }
        /// <summary>
        /// Passes the command title to CADCommand and sets _startInformation to the start text.
        /// </summary>
        EntitiesToMeshForceCommand() : base("Force geometry to mesh")
        { _startInformation = "Start forcing geometry to mesh..."; }
        #endregion

        #region Execute, Apply, Escape methods
        /// <summary>
        /// Chooses the entry point by the runtime type of parameter. A ForceMeshMode begins the
        /// interactive flow and a string goes to processCmdText. A (mesh, geometry list) tuple, as
        /// produced by TryParseScript, is applied directly with no user interaction. Any other
        /// parameter, including null, throws NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is ForceMeshMode forceMeshMode)
                start(forceMeshMode);
            else if (parameter is string text)
                processCmdText(text);
            else if (parameter is Tuple<GmObject, List<GmObject>> gmTuple)
                processScriptParams(gmTuple);
            else
                throw new NotImplementedException();
        }

        public override void ReactOnSelectionChange()
        {
            // The flag is raised by Escape while it unselects GeometryToFix item by item, so this
            // handler neither rebuilds the list nor changes phase during that loop.
            if (DontReactOnSelectionChange) return;

            //geometry to fix
            if (IsSelectingGeometryToFix)
            {
                // In phase one the current selection of the kind being fixed replaces
                // GeometryToFix entirely: points for the three point modes, curves for
                // CurvesToSurfaceMesh.
                if (ForceMode == ForceMeshMode.PointsToCurveMesh ||
                    ForceMode == ForceMeshMode.PointsToSurfaceMesh ||
                    ForceMode == ForceMeshMode.PointsToSolidMesh)
                    GeometryToFix = DataCenter.Instance.SelectedGmPoints.OfType<GmObject>().ToList();
                else
                    GeometryToFix = DataCenter.Instance.SelectedGmCurves.OfType<GmObject>().ToList();

                // With the auto-switch setting on, the first change that leaves at least one
                // entity selected moves straight to mesh selection.
                if (ProjectSettings.Instance.AutoSwitchToNextPhaseWhenGeometryIsSelected && GeometryToFix.Count > 0)
                {
                    StartSelectingGeometryMesh();
                }
            }

            //mesh to that the geometry will be fixed
            else
            {
                // In phase two the last picked entity becomes the candidate mesh. If it is a
                // GmObject that is no longer selected, the user has just deselected it, so the
                // choice is dropped and a recommendation is computed again. Otherwise (a selected
                // mesh, or nothing usable) the recommendation is removed, which also sets
                // UseRecommendedMesh to false when one was shown.
                GeometryMesh = SelectionManager.Instance.LastSelectedEntity as GmObject;
                if (GeometryMesh != null && !GeometryMesh.IsSelected)
                {
                    GeometryMesh = null;
                    ShowRecommendedGeometryMesh();
                }
                else
                    HideRecommendGeometryMesh();
            }

            // Listeners are notified in both phases, after the state above has been updated.
            RaiseGeometrySelectionWasChanged(null);
        }

        /// <summary>
        /// Reports the result of Apply in English, choosing nouns by ForceMode and singular or
        /// plural by the counts. Example: surface Id 7, 3 points fixed and 1 not fixed give "3
        /// points were fixed to surface mesh id=7. 1 point wasn't fixed, because there are too far
        /// from surface mesh." as a success message. When nothing was fixed, only the second part
        /// is shown, as a warning.
        /// </summary>
        private void showMessage(List<GmObject> fixedGeometry, List<GmObject> notFixedGeometry)
        {
            string fixedGeometryNameEn = null, meshNameEn = null;
            
			switch (ForceMode)
			{
                case ForceMeshMode.PointsToCurveMesh:
                    fixedGeometryNameEn = "point";
                    meshNameEn = "curve";
                    break;
                case ForceMeshMode.PointsToSurfaceMesh:
                    fixedGeometryNameEn = "point";
                    meshNameEn = "surface";
                    break;
                case ForceMeshMode.PointsToSolidMesh:
                    fixedGeometryNameEn = "point";
                    meshNameEn = "solid";
                    break;
                case ForceMeshMode.CurvesToSurfaceMesh:
                    fixedGeometryNameEn = "curve";
                    meshNameEn = "surface";
                    break;
            }

            // The not-fixed noun is copied before pluralising, so each part gets its own plural
            // ending from its own count.
            string notFixedGeometryNameEn = fixedGeometryNameEn;
			if (fixedGeometry.Count > 1)
				fixedGeometryNameEn += "s";
            if (notFixedGeometry.Count > 1)
                notFixedGeometryNameEn += "s";
				
            // Same choice of mesh that Apply makes, so the Id in the text is that of the mesh
            // actually used; Apply calls this only when that mesh is non-null.
            GmObject mesh = UseRecommendedMesh ? RecommendedGeometryMesh : GeometryMesh;

            string fixedStates = fixedGeometry.Count == 1 ? "was" : "were";
            string notFixedStates = notFixedGeometry.Count == 1 ? "was" : "were";

            string fixFixedPartMessage = string.Empty;
            if (fixedGeometry.Count > 0)
                fixFixedPartMessage = string.Format("{0} {1} {2} fixed to {3} mesh id={4}.",
                    fixedGeometry.Count, fixedGeometryNameEn, fixedStates, meshNameEn, mesh.Id);

            string fixNotFixedPartMessage = string.Empty;
            if (notFixedGeometry.Count > 0)
                fixNotFixedPartMessage = string.Format("{0} {1} {2}n't fixed, because there are too far from {3} mesh.",
                    notFixedGeometry.Count, notFixedGeometryNameEn, notFixedStates, meshNameEn, mesh.Id);

            if (fixedGeometry.Count > 0)
                MessageCenter.Instance.SuccessMessage(
                    string.Format("{0} {1}", fixFixedPartMessage, fixNotFixedPartMessage));
            else
                MessageCenter.Instance.WarningMessage(fixNotFixedPartMessage);
        }

        /// <summary>
        /// Runs on confirmation. Enter in phase one only advances to mesh selection. Otherwise, if
        /// the mesh chosen by UseRecommendedMesh exists, the geometry is fixed under a new stamp
        /// and the result is reported; with no mesh, nothing is changed. In both cases the
        /// selection state is reset and the command returns to phase one, staying active for
        /// another group.
        /// </summary>
        public override void Apply()
        {
            base.Apply();

            if (ActiveState.EnterWasPressed && IsSelectingGeometryToFix)
            {
                StartSelectingGeometryMesh();
                return;
            }

            if (UseRecommendedMesh && RecommendedGeometryMesh != null ||
                !UseRecommendedMesh && GeometryMesh != null)
            {
                // Creates the Stamp that forceGeometryToMesh hands to every FixOnGeometryMesh
                // call, so the changes of this Apply share one stamp for Undo and Redo.
                NewStamp();

                forceGeometryToMesh(
                    UseRecommendedMesh ? RecommendedGeometryMesh : GeometryMesh,
                    GeometryToFix, Stamp, out var fixedGeometry, out var notFixedGeometry);

                //show message
                showMessage(fixedGeometry, notFixedGeometry);
            }

            GeometryMesh = null;
            GeometryToFix.Clear();
            // -1 lifts the limit that StartSelectingGeometryMesh set to GeometryToFix.Count + 1.
            SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;

            SendUndoSaved(this);
            RaiseUnmarkedAll();
            RaiseForceToRedraw();
            RaiseWasApplied();

            // Restarts phase one instead of exiting, so several groups can be fixed in one
            // session.
            StartSelectingGeometryToFix();
        }

        /// <summary>
        /// Steps back one stage. The selection limit, the recommended highlight and the picked mesh
        /// are cleared first. In phase one, the command exits if nothing is selected; otherwise
        /// only that selection is dropped. In phase two the geometry selection is dropped as well
        /// and phase one starts again, so escaping from mesh selection does not keep the earlier
        /// geometry.
        /// </summary>
        public override void Escape()
        {
            SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;

            if (RecommendedGeometryMesh != null)
            {
                RecommendedGeometryMesh.Unhighlight();
                RecommendedGeometryMesh = null;
            }

            if (GeometryMesh != null)
            {
                GeometryMesh.Unselect();
                GeometryMesh = null;
            }

            if (IsSelectingGeometryToFix)
            {
                if (GeometryToFix.Count == 0)
                    Exit();
                else
                {
                    // The flag is raised around the loop because each Unselect could otherwise
                    // make ReactOnSelectionChange replace GeometryToFix or switch phase; the list
                    // is cleared explicitly afterwards.
                    DontReactOnSelectionChange = true;
                    foreach (GmObject item in GeometryToFix)
                        item.Unselect();
                    DontReactOnSelectionChange = false;
                    GeometryToFix.Clear();
                    RaiseGeometrySelectingWasStarted();
                    RaiseWasEscaped();
                }
            }
            else
            {
                DontReactOnSelectionChange = true;
                foreach (GmObject item in GeometryToFix)
                    item.Unselect();
                DontReactOnSelectionChange = false;
                GeometryToFix.Clear();

                StartSelectingGeometryToFix();
                RaiseWasEscaped();
            }
        }

        // Change the selection state depending on Control down on key down.
        bool _savedIsSelectingGeometryToFix = true;
        /// <summary>
        /// Holding Control during mesh selection returns to phase one so more geometry can be
        /// added. The phase left behind (false) is stored in _savedIsSelectingGeometryToFix, which
        /// otherwise stays true.
        /// </summary>
        public override void OnKeyDown(Key key)
        {
            if (MainWindow.ControlDown && IsSelectingGeometryToFix == false)
            {
                _savedIsSelectingGeometryToFix = IsSelectingGeometryToFix;
                StartSelectingGeometryToFix();
            }

            base.OnKeyDown(key);
        }

        // The selection state saved on key down will be restored on key up.
        public override void OnKeyUp(Key key)
        {
            // Trace: in phase two, pressing Control stores false and enters phase one. On release
            // the current true differs from the stored false, so mesh selection resumes and the
            // stored value returns to its default true.
            if (MainWindow.ControlDown == false && IsSelectingGeometryToFix != _savedIsSelectingGeometryToFix)
            {
                StartSelectingGeometryMesh();
                _savedIsSelectingGeometryToFix = true;
            }

            base.OnKeyUp(key);
        }
        #endregion

        #region Undo and Redo methods
        /// <summary>
        /// Reverts everything recorded under stamp across the point, curve, surface and solid
        /// collections and the layers, then forces a redraw; Redo mirrors this.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces,
                                DataCenter.Instance.GmSolids, DataCenter.Instance.Layers);

            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces,
                                    DataCenter.Instance.GmSolids, DataCenter.Instance.Layers);

            RaiseForceToRedraw();
        }
        #endregion

        #region IScriptable Members
        /// <summary>
        /// Writes five arguments in the fixed order curveMesh, surfaceMesh, solidMesh, fixedPoints,
        /// fixedCurves, which is the order TryParseScript reads them in. Only the id slot that
        /// matches the mesh's runtime type gets a value; the other two stay null. Any parameter
        /// other than the tuple throws.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<GmObject, List<GmObject>> tuple)
            {
                var mesh = tuple.Item1;
                var geometryToFix = tuple.Item2;
                string curveMeshId = mesh is GmCurve ? mesh.Id.ToString() : null;
                string surfaceMeshId = mesh is GmSurface ? mesh.Id.ToString() : null;
                string solidMeshId = mesh is GmSolid ? mesh.Id.ToString() : null;

                string scriptBody = ConvertHelper.ToStringSeparatedByComma(new object[] { curveMeshId, surfaceMeshId, solidMeshId },
                    new[] { "curveMesh", "surfaceMesh", "solidMesh" }, new bool[3], true, -1, null);
                // Points and curves from the list go to separate arguments; forceGeometryToMesh
                // passes its whole input list here, including entities that were not fixed.
                scriptBody += ScriptHelper.CreateScriptBodyFromGeometryList(geometryToFix.OfType<GmPoint>().ToList(), "fixedPoints", true);
                scriptBody += ScriptHelper.CreateScriptBodyFromGeometryList(geometryToFix.OfType<GmCurve>().ToList(), "fixedCurves", true);

                // The script is named after this class via GetType().Name.
                return ScriptManager.CreateScript(GetType().Name, scriptBody, "");
            }
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Rebuilds the (mesh, geometry) tuple for DoExecute from exactly five script arguments;
        /// any other count returns false. An id that parses but names no existing entity fails the
        /// parse, while a value that does not parse as an integer is skipped. Later slots win: a
        /// solid id overrides a surface id, which overrides a curve id, and fixedCurves overrides
        /// fixedPoints.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 5)
            {
                int i = 0;
                GmObject mesh = null;
                if (args[i] != null)
                    if (ParserHelper.TryParse(args[i].ToString(), out int curveId))
                    {
                        if (!FindHelper.TryFindEntity(curveId, DataCenter.Instance.GmCurves, out GmCurve curve)) return false;
                        mesh = curve;
                    }

                i++;
                if (args[i] != null)
                    if (ParserHelper.TryParse(args[i].ToString(), out int surfaceId))
                    {
                        if (!FindHelper.TryFindEntity(surfaceId, DataCenter.Instance.GmSurfaces, out GmSurface surface)) return false;
                        mesh = surface;
                    }

                i++;
                if (args[i] != null)
                    if (ParserHelper.TryParse(args[i].ToString(), out int solidId))
                    {
                        // A solid mesh is accepted only when the project's space type offers
                        // solids; otherwise an error is reported and parsing fails.
                        if (!Data.GeometricModel.GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains(Data.GeometricModel.GmObjectType.Solid))
                        {
                            RegularMessages.ErrorNotSupportedTypeInSpace(Data.GeometricModel.GmObjectType.Solid);
                            return false;
                        }

                        if (!FindHelper.TryFindEntity(solidId, DataCenter.Instance.GmSolids, out GmSolid solid)) return false;
                        mesh = solid;
                    }

                i++;
                List<GmObject> geometryToFix = null;
                if (args[i] != null)
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[i], out List<GmPoint> fixedPoints)) return false;

                    geometryToFix = fixedPoints.OfType<GmObject>().ToList();
                }

                i++;
                if (args[i] != null)
                {
                    if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[i], out List<GmCurve> fixedCurves)) return false;

                    geometryToFix = fixedCurves.OfType<GmObject>().ToList();
                }


                //check predicate
                if (geometryToFix == null)
                    return false;
                else if (geometryToFix.Count > 0)
                {
                    // A script with neither fixedPoints nor fixedCurves has already failed, and an
                    // empty list passes with no check. For a non-empty list, the mesh must satisfy
                    // the same predicate that StartSelectingGeometryMesh installs for this mode;
                    // for a surface, the type of the first entity picks the predicate. The
                    // geometry is selected only while these checks run, as it is during
                    // interactive mesh selection.
                    foreach (GmObject item in geometryToFix)
                        item.Select();

                    bool ok = true;
                    if (mesh is GmCurve curve)
                    {
                        if (!Data.GeometricModel.GmObjectConstants.Curve_PointsFixPredicate(curve))
                            ok = false;
                    }
                    else if (mesh is GmSurface surface)
                    {
                        if (geometryToFix.First() is GmPoint)
                            { if (!Data.GeometricModel.GmObjectConstants.Surface_PointsFixPredicate(surface)) ok = false; }
                        else if (geometryToFix.First() is GmCurve)
                            { if (!Data.GeometricModel.GmObjectConstants.Surface_CurvesFixPredicate(surface)) ok = false; }
                        else { Debugger.Break(); ok = false; }
                    }
                    else if (mesh is GmSolid solid)
                    {
                        if (!Data.GeometricModel.GmObjectConstants.Solid_PointsFixPredicate(solid)) ok = false;
                    }

                    foreach (GmObject item in geometryToFix)
                        item.Unselect();

                    if (!ok)
                        return false;
                }

                result = new Tuple<GmObject, List<GmObject>>(mesh, geometryToFix);
                return true;
            }

            return false;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts an interactive session for mode. The recommended mesh is preferred by default,
        /// the selection entity type is locked, and the command settings panel is shown. Marks on
        /// the relevant collection are cleared, and whatever of that kind is already selected
        /// becomes GeometryToFix. If something is already selected the command goes straight to
        /// mesh selection; otherwise it asks for geometry first.
        /// </summary>
        void start(ForceMeshMode mode)
        {
            UseRecommendedMesh = true;

            // ForceMode must be set before the phase helpers below run, because every later phase,
            // predicate and message switches on it.
            ForceMode = mode;
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM
                .SetContentAndDataContext(CommandSettingsTypes.EntitiesToMeshForce);
            ActiveState.CursorInteracting = true;

            if (ForceMode == ForceMeshMode.CurvesToSurfaceMesh)
            {
                RaiseUnmarkedAll(DataCenter.Instance.GmCurves);
                GeometryToFix = DataCenter.Instance.SelectedGmCurves.OfType<GmObject>().ToList();
            }
            else
            {
                RaiseUnmarkedAll(DataCenter.Instance.GmPoints);
                GeometryToFix = DataCenter.Instance.SelectedGmPoints.OfType<GmObject>().ToList();
            }

            if (GeometryToFix.Count == 0)
                StartSelectingGeometryToFix();
            else
            {
                StartSelectingGeometryMesh();
            }
        }

        /// <summary>
        /// Enters phase one. Picking is limited to points for the three point modes and to curves
        /// otherwise, and the mesh predicate and selection limit are removed.
        /// IsSelectingGeometryToFix is the flag that ReactOnSelectionChange, Apply, Escape and the
        /// key handlers branch on.
        /// </summary>
        public void StartSelectingGeometryToFix()
        {
            if (ForceMode == ForceMeshMode.PointsToCurveMesh ||
                ForceMode == ForceMeshMode.PointsToSurfaceMesh ||
                ForceMode == ForceMeshMode.PointsToSolidMesh)
            {
                SelectionManager.Instance.SelectOnly(SelectionEntityType.Points);
            }
            else
            {
                SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);
            }

            ActiveState.SelectPredicate = null;
            SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;
            ShowPrompt(_selectGeometryToFixPrompt);
            IsSelectingGeometryToFix = true;
            RaiseForceToRedraw();
            RaiseGeometrySelectingWasStarted();
        }

        /// <summary>
        /// Enters phase two by limiting picking to the mesh kind for ForceMode and installing the
        /// matching fix predicate as ActiveState.SelectPredicate, so only suitable meshes can be
        /// picked.
        /// </summary>
        public void StartSelectingGeometryMesh()
        {
            if (ForceMode == ForceMeshMode.CurvesToSurfaceMesh)
                SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
            else if (ForceMode == ForceMeshMode.PointsToCurveMesh)
                SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);
            else if (ForceMode == ForceMeshMode.PointsToSurfaceMesh)
                SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
            else if (ForceMode == ForceMeshMode.PointsToSolidMesh)
                SelectionManager.Instance.SelectOnly(SelectionEntityType.Solids);

            ShowPrompt(_selectGeometryMeshPrompt);
            IsSelectingGeometryToFix = false;

            switch (ForceMode)
            {
                case ForceMeshMode.PointsToCurveMesh:
                    ActiveState.SelectPredicate = GmObjectConstants.Curve_PointsFixPredicate;
                    break;
                case ForceMeshMode.PointsToSurfaceMesh:
                    ActiveState.SelectPredicate = GmObjectConstants.Surface_PointsFixPredicate;
                    break;
                case ForceMeshMode.PointsToSolidMesh:
                    ActiveState.SelectPredicate = GmObjectConstants.Solid_PointsFixPredicate;
                    break;
                case ForceMeshMode.CurvesToSurfaceMesh:
                    ActiveState.SelectPredicate = GmObjectConstants.Surface_CurvesFixPredicate;
                    break;
            }

            // The geometry to fix stays selected, so allowing one more entity leaves room for
            // exactly one mesh; for example, 4 selected points give a limit of 5.
            SelectionManager.Instance.MaxNumberOfSelectedEntities = GeometryToFix.Count + 1;

            // A recommendation is computed unless the user has already picked a mesh and the
            // recommended one is not in use.
            if (UseRecommendedMesh || GeometryMesh == null)
                ShowRecommendedGeometryMesh();

            // Static event, so subscribers need no reference to the instance; it is raised only
            // after the phase-two state is fully set.
            GeometryMeshSelectingWasStarted?.Invoke(this, null);
        }

        void processCmdText(string text)
        {

        }

        public static event EventHandler GeometryMeshSelectingWasStarted;

        /// <summary>
        /// Phase-one prompt, followed by the shared hint about Enter and Escape.
        /// </summary>
        private readonly string _selectGeometryToFixPrompt = "Select geometry entities, which you want to force to geometry mesh." + RegularMessages.EnterToConfirmSelectionEscapeToCancel;
        private readonly string _selectGeometryMeshPrompt = "Select geometry mesh, where the selected geometry will be fixed.";

        /// <summary>
        /// Mesh picked by the user in phase two; Apply uses it only when UseRecommendedMesh is
        /// false.
        /// </summary>
        public GmObject GeometryMesh = null;
        /// <summary>
        /// Mesh found by ShowRecommendedGeometryMesh, kept highlighted while it is offered.
        /// </summary>
        public GmObject RecommendedGeometryMesh = null;
        public bool IsSelectingGeometryToFix = true;
        /// <summary>
        /// Chooses which of the two meshes Apply and showMessage use. It is set to true only by
        /// start and when a single recommendation is found.
        /// </summary>
        public bool UseRecommendedMesh = true;
        /// <summary>
        /// Points or curves to fix, depending on ForceMode; replaced from the selection in phase
        /// one and cleared after Apply and on Escape.
        /// </summary>
        public List<GmObject> GeometryToFix = new List<GmObject>();
        public ForceMeshMode ForceMode;

        /// <summary>
        /// Removes the highlight and forgets the recommendation; UseRecommendedMesh is switched off
        /// only when there was a recommendation to remove.
        /// </summary>
        public void HideRecommendGeometryMesh()
        {
            if (RecommendedGeometryMesh != null)
            {
                RecommendedGeometryMesh.Unhighlight();
                RecommendedGeometryMesh = null;
                UseRecommendedMesh = false;
            }
        }

        /// <summary>
        /// For each entity in GeometryToFix, finds the meshes of the target kind surrounding it
        /// within CcSettings.CoordinateTolerance and collects those that pass the mode's fix
        /// predicate into a set. A mesh is recommended only if every entity has some surrounding
        /// mesh and the set holds exactly one mesh. Example: points P1 and P2 lie only on curve A,
        /// giving {A}, so A is highlighted; if P2 also lies on curve B, the set is {A, B} and
        /// nothing is recommended.
        /// </summary>
        public void ShowRecommendedGeometryMesh()
        {
            // Any earlier highlight is cleared first, so at most one mesh is highlighted at a
            // time.
            HideRecommendGeometryMesh();

            bool thereIsMissingMesh = false;
            HashSet<GmObject> hashMesh = new HashSet<GmObject>();
            switch (ForceMode)
            {
                case ForceMeshMode.PointsToCurveMesh:
                    foreach (GmPoint point in GeometryToFix.OfType<GmPoint>())
                    {
                        List<GmCurve> surroundCurves = DataCenter.Instance.GmCurves.FindCurvesSurroundingPoint(point, CcSettings.CoordinateTolerance);
                        if (surroundCurves.Count == 0)
                        {
                            // One entity with no surrounding mesh rules out any recommendation, so
                            // the scan stops here; this break leaves the foreach, and the case's
                            // own break follows.
                            thereIsMissingMesh = true;
                            break;
                        }
                        else
                            foreach (GmCurve item in surroundCurves.Where(c => Data.GeometricModel.GmObjectConstants.Curve_PointsFixPredicate(c)))
                                hashMesh.Add(item);
                    }
                    break;
                case ForceMeshMode.PointsToSurfaceMesh:
                    foreach (GmPoint point in GeometryToFix.OfType<GmPoint>())
                    {
                        List<GmSurface> surroundSurfaces = DataCenter.Instance.GmSurfaces.FindSurfacesSurroundingPoint(point, CcSettings.CoordinateTolerance);
                        if (surroundSurfaces.Count == 0)
                        {
                            thereIsMissingMesh = true;
                            break;
                        }
                        else
                            foreach (GmSurface item in surroundSurfaces.Where(s => Data.GeometricModel.GmObjectConstants.Surface_PointsFixPredicate(s)))
                                hashMesh.Add(item);
                    }
                    break;
                case ForceMeshMode.PointsToSolidMesh:
                    foreach (GmPoint point in GeometryToFix.OfType<GmPoint>())
                    {
                        List<GmSolid> surroundSolids = DataCenter.Instance.GmSolids.FindSolidsSurroundingPoint(point, CcSettings.CoordinateTolerance);
                        if (surroundSolids.Count == 0)
                        {
                            thereIsMissingMesh = true;
                            break;
                        }
                        else
                            foreach (GmSolid item in surroundSolids.Where(s => Data.GeometricModel.GmObjectConstants.Solid_PointsFixPredicate(s)))
                                hashMesh.Add(item);
                    }
                    break;
                case ForceMeshMode.CurvesToSurfaceMesh:
                    foreach (GmCurve curve in GeometryToFix.OfType<GmCurve>())
                    {
                        List<GmSurface> surroundSurfaces = DataCenter.Instance.GmSurfaces.FindSurfacesSurroundingCurve(curve, CcSettings.CoordinateTolerance);
                        if (surroundSurfaces.Count == 0)
                        {
                            thereIsMissingMesh = true;
                            break;
                        }
                        else
                            foreach (GmSurface item in surroundSurfaces.Where(s => Data.GeometricModel.GmObjectConstants.Surface_CurvesFixPredicate(s)))
                                hashMesh.Add(item);
                    }
                    break;
            }

            // An empty GeometryToFix gives an empty set, so nothing is recommended. A surrounding
            // mesh rejected by the predicate is simply not added and does not stop the scan.
            if (!thereIsMissingMesh && hashMesh.Count == 1)
            {
                RecommendedGeometryMesh = hashMesh.First();
                RecommendedGeometryMesh.Highlight();
                UseRecommendedMesh = true;
            }
            else
            {
                RecommendedGeometryMesh = null;
                UseRecommendedMesh = false;
            }
        }

        /// <summary>
        /// Applies a parsed script with no user interaction. The changes use the script-execution
        /// stamp rather than a new one, no message is shown, and the command exits afterwards.
        /// </summary>
        private void processScriptParams(Tuple<GmObject, List<GmObject>> paramSet)
        {
            forceGeometryToMesh(paramSet.Item1, paramSet.Item2, ActiveState.StampOfScriptExecuteCommand, out List<GmObject> fixedGeometry, out List<GmObject> notFixedGeometry);

            Exit();
        }

        /// <summary>
        /// Sorts the entities into fixed and unfixed by their relation to mesh within
        /// CcSettings.CoordinateTolerance, fixes the accepted ones under stamp, then records the
        /// call in the script history. An empty list returns at once with both lists empty and
        /// writes no script. Entities of a kind the matching branch does not handle go into neither
        /// list, as do all entities when mesh is not a curve, surface or solid.
        /// </summary>
        private void forceGeometryToMesh(GmObject mesh, List<GmObject> geometryToFix, CommandStamp stamp,
            out List<GmObject> fixedGeometry, out List<GmObject> unfixedGeometry)
        {
            fixedGeometry = new List<GmObject>();
            unfixedGeometry = new List<GmObject>();
            if (geometryToFix.Count == 0) return;

            if (mesh is GmCurve)
            {
                GmCurve selectedCurve = mesh as GmCurve;
                foreach (GmPoint point in geometryToFix.OfType<GmPoint>())
                {
                    PointRelation relation = selectedCurve.GetPointRelation(point, CcSettings.CoordinateTolerance);
                    // A curve mesh accepts only points lying on one of its vertices or edges.
                    if (relation == PointRelation.OnVertex || relation == PointRelation.OnEdge)
                        fixedGeometry.Add(point);
                    else
                        unfixedGeometry.Add(point);
                }
            }
            else if (mesh is GmSurface)
            {
                GmSurface selectedSurface = mesh as GmSurface;
                // The type of the first entity decides whether curves or points are handled;
                // entities of the other type are skipped.
                GmCurve curve = geometryToFix.First() as GmCurve;
                GmPoint point = geometryToFix.First() as GmPoint;
                if (curve != null)
                {
                    foreach (GmCurve curveToFix in geometryToFix.OfType<GmCurve>())
                    {
                        // A curve counts as fixed only when the surface reports it as Inside.
                        if (selectedSurface.GetCurveRelation(curveToFix, CcSettings.CoordinateTolerance) == CurveRelation.Inside)
                            fixedGeometry.Add(curveToFix);
                        else
                            unfixedGeometry.Add(curveToFix);
                    }
                }
                else if (point != null)
                {
                    foreach (GmPoint pointToFix in geometryToFix.OfType<GmPoint>())
                    {
                        PointRelation relation = selectedSurface.GetPointRelation(pointToFix, CcSettings.CoordinateTolerance);
                        // For a surface, a point on its edge counts as fixed too. For a curve
                        // only a point on a vertex or on the curve counts.
                        if (relation == PointRelation.OnVertex || relation == PointRelation.OnEdge || relation == PointRelation.OnSurface)
                            fixedGeometry.Add(pointToFix);
                        else
                            unfixedGeometry.Add(pointToFix);
                    }
                }
            }
            else if (mesh is GmSolid)
            {
                GmSolid selectedSolid = mesh as GmSolid;
                foreach (GmPoint point in geometryToFix.OfType<GmPoint>())
                {
                    PointRelation relation = selectedSolid.GetPointRelation(point, CcSettings.CoordinateTolerance);
                    // A solid also accepts Inside, so a point inside the volume is fixed as
                    // well as one on its boundary.
                    if (relation == PointRelation.OnVertex
                        || relation == PointRelation.OnEdge
                        || relation == PointRelation.OnSurface
                        || relation == PointRelation.Inside)
                        fixedGeometry.Add(point);
                    else
                        unfixedGeometry.Add(point);
                }
            }

            // Only accepted entities are changed; the unfixed ones stay as they are and, on the
            // interactive path, are reported by showMessage.
            foreach (GmObject geometry in fixedGeometry)
                geometry.FixOnGeometryMesh(mesh, true, true, stamp);


            //create script and add it to script history
            string script = ToScript(new Tuple<GmObject, List<GmObject>>(mesh, geometryToFix));
            // The script receives the original input list, so replaying it repeats the same
            // sorting rather than fixing only the entities that succeeded before.
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }
        #endregion
    }
}
