/*
 * Runs the command that splits one geometry entity by another, or only creates their intersection,
 * for curve, surface and solid pairings, either interactively or from a script. One singleton
 * instance holds the chosen pairing, the two picked entities and the intersection-only flag, and
 * DoExecute routes its parameter to interactive setup, typed id entry or script replay. While the
 * user picks, ReactOnSelectionChange or processCommandLine fill FirstGeometry and SecondGeometry,
 * and UpdateDBO draws a preview of their intersection into four reusable buffers. Apply and script
 * replay both end in subdivideGeometry, which calls TopologyModifier under a command stamp and
 * records a script line only on success; Undo and Redo work by that stamp.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media.Media3D;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Reached only through Instance, because the constructor is private, so there is one shared
    /// command and its fields keep their state between runs. For example, SubdividePair and
    /// CreateOnlyIntersection stay as they are until DoExecute changes them.
    /// </summary>
    public sealed class GeometryByGeometrySubdivideCommand : CADCommand, IScriptable
    {
        /// <summary>
        /// The empty static constructor stops the runtime from marking the type beforefieldinit, so
        /// _instance is built when the type is first used rather than at a time the runtime
        /// chooses.
        /// </summary>
        static GeometryByGeometrySubdivideCommand() { }

        private GeometryByGeometrySubdivideCommand() : base(Localization.Commands.GeometryByGeometrySubdivide)
        {
            // _startInformation is inherited; startInteraction shows it as the info message each
            // time an interactive run begins.
            _startInformation = Localization.Commands.GeometryByGeometrySubdivideStartInformation;
        }
        private static readonly GeometryByGeometrySubdivideCommand _instance = new GeometryByGeometrySubdivideCommand();

        public static GeometryByGeometrySubdivideCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// These prompt texts are read from Localization once, when the singleton is built.
        /// updatePrompt picks one of the six by pairing and by whether FirstGeometry is set.
        /// </summary>
        private readonly string _selectFirstCurvePrompt = Localization.Commands.SelectFirstCurve;
        private readonly string _selectFirstSurfacePrompt = Localization.Commands.SelectFirstSurface;
        private readonly string _selectFirstSolidPrompt = Localization.Commands.SelectFirstSolid;
        private readonly string _selectSecondCurvePrompt = Localization.Commands.SelectSecondCurve;
        private readonly string _selectSecondSurfacePrompt = Localization.Commands.SelectSecondSurface;
        private readonly string _selectSecondSolidPrompt = Localization.Commands.SelectSecondSolid;
        /// <summary>
        /// These are the current picks: FirstGeometry is expected to have
        /// getFirstGeometryType(SubdividePair) and SecondGeometry getSecondGeometryType. Both are
        /// set to null after Apply and on an Escape that finds a pick.
        /// </summary>
        public GmObject FirstGeometry;
        public GmObject SecondGeometry;
        /// <summary>
        /// The chosen pairing holds the enum's default value until DoExecute receives a pairing. It
        /// drives the selection filters, the prompts, how the preview result is cast and which
        /// TopologyModifier routine runs.
        /// </summary>
        public GeometryByGeometrySubdividePairs SubdividePair;
        /// <summary>
        /// When this is true, the split routine is asked to create only the intersection. Choosing
        /// a new pairing through DoExecute resets it to false.
        /// </summary>
        public bool CreateOnlyIntersection;

        #region DBO
        /// <summary>
        /// These are the preview buffers, which live as long as the command. startInteraction
        /// registers them in DBOs again on each run, and UpdateDBO clears and refills them.
        /// </summary>
        private PointDBO _currentPointDBO = new PointDBO();
        private CurveDBO _currentCurveDBO = new CurveDBO();
        private SurfaceDBO _currentSurfaceDBO = new SurfaceDBO();
        private SolidDBO _currentSolidDBO = new SolidDBO();
        #endregion

        #region CADCommand
        /// <summary>
        /// Dispatches on the runtime type of parameter. A null keeps the current pairing and flag,
        /// and a bool sets only the flag. A pairing sets the pairing and forces the flag to false,
        /// so to get intersection-only for a new pairing the bool must be sent after the pairing. A
        /// string is a typed entity id, the four-item tuple is a script replay, and anything else
        /// throws.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                startInteraction();
            }
            else if (parameter is bool)
            {
                CreateOnlyIntersection = (bool)parameter;
                startInteraction();
            }
            else if (parameter is GeometryByGeometrySubdividePairs)
            {
                SubdividePair = (GeometryByGeometrySubdividePairs)parameter;
                CreateOnlyIntersection = false;
                startInteraction();
            }
            else if (parameter is string)
            {
                // Typed text goes straight to id handling without restarting interaction, so the
                // picks made so far are kept.
                processCommandLine(parameter.ToString());
            }
            else if (parameter is Tuple<GeometryByGeometrySubdividePairs, GmObject, GmObject, bool>)
            {
                processScript(parameter as Tuple<GeometryByGeometrySubdividePairs, GmObject, GmObject, bool>);
            }
            else
            {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Clears the picks and rebuilds the interactive state. DBOs is emptied before the four
        /// preview buffers are added, so starting again does not register them twice. The select
        /// predicate is removed and the scene is put into Place mode before UpdateSelectionMode
        /// applies this pairing's filters. The prompt is then shown for the first pick, because
        /// FirstGeometry has just been set to null.
        /// </summary>
        protected override void startInteraction()
        {
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();
            MessageCenter.Instance.InfoMessage(_startInformation);
            FirstGeometry = null;
            SecondGeometry = null;
            DBOs.Clear();
            DBOs.Add(_currentPointDBO);
            DBOs.Add(_currentCurveDBO);
            DBOs.Add(_currentSurfaceDBO);
            DBOs.Add(_currentSolidDBO);
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.GeometryIntersect);
            // Locking the entity type keeps the SelectOnly filter from UpdateSelectionMode in
            // force for the whole run.
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            AtenaStudio.Preprocessor.Settings.ActiveState.SelectPredicate = null;
            Scene.ControlMode = SceneControlMode.Place;
            UpdateSelectionMode();
            updatePrompt();
            RaiseUnmarkedAll();
            RaiseForceToRedraw();
        }
        /// <summary>
        /// Sets the selection limits for the pairing. Both limits are first set back to -1 so that
        /// a cap from an earlier pairing does not linger. Same-type pairings cap the total at two.
        /// Mixed pairings allow two types but at most one of each type: CurveVsSurface, for
        /// example, allows one curve plus one surface. Any other value leaves both limits at -1 and
        /// does not call SelectOnly.
        /// </summary>
        public void UpdateSelectionMode()
        {
            SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;
            SelectionManager.Instance.MaxNumberOfSelectedEntitiesOfOneType = -1;
            switch (SubdividePair)
            {
                case GeometryByGeometrySubdividePairs.CurveVsCurve:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);
                    SelectionManager.Instance.MaxNumberOfSelectedEntities = 2;
                    break;
                case GeometryByGeometrySubdividePairs.CurveVsSurface:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves | SelectionEntityType.Surfaces);
                    SelectionManager.Instance.MaxNumberOfSelectedEntitiesOfOneType = 1;
                    break;
                case GeometryByGeometrySubdividePairs.CurveVsSolid:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves | SelectionEntityType.Solids);
                    SelectionManager.Instance.MaxNumberOfSelectedEntitiesOfOneType = 1;
                    break;
                case GeometryByGeometrySubdividePairs.SurfaceVsSurface:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
                    SelectionManager.Instance.MaxNumberOfSelectedEntities = 2;
                    break;
                case GeometryByGeometrySubdividePairs.SurfaceVsSolid:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces | SelectionEntityType.Solids);
                    SelectionManager.Instance.MaxNumberOfSelectedEntitiesOfOneType = 1;
                    break;
                case GeometryByGeometrySubdividePairs.SolidVsSolid:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Solids);
                    SelectionManager.Instance.MaxNumberOfSelectedEntities = 2;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Handles an id typed on the command line. Text that is not an integer, or an id with no
        /// entity of the expected type, is ignored and the prompt is left alone. With both picks
        /// set, the id replaces the second pick; otherwise it fills the first pick if that is
        /// empty, then the second. If only SecondGeometry is set, the id is looked up as the first
        /// type.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            if (ParserHelper.TryParse(text, out int id) == false)
                return;

            if (FirstGeometry != null && SecondGeometry != null)
            {
                if (DataCenter.Instance.TryFindGmEntity(getSecondGeometryType(SubdividePair), id, out GmObject gmSecond) == false)
                    return;
                // The old second entity is unselected before the swap, so that it no longer shows
                // as selected once it stops being a pick.
                SecondGeometry.Unselect();
                SecondGeometry = gmSecond;
                SecondGeometry.Select();
            }
            else if (FirstGeometry == null)
            {
                if (DataCenter.Instance.TryFindGmEntity(getFirstGeometryType(SubdividePair), id, out GmObject gmFirst) == false)
                    return;
                FirstGeometry = gmFirst;
                FirstGeometry.Select();
            }
            else if (SecondGeometry == null)
            {
                if (DataCenter.Instance.TryFindGmEntity(getSecondGeometryType(SubdividePair), id, out GmObject gmSecond) == false)
                    return;
                SecondGeometry = gmSecond;
                SecondGeometry.Select();
            }

            updatePrompt();
        }
        /// <summary>
        /// Script replay. The tuple comes from TryParseScript, so its entities are already
        /// resolved. It uses the script stamp from ActiveState instead of a new one and does not
        /// call SendUndoSaved. The command's pick fields and prompt are not touched.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            Tuple<GeometryByGeometrySubdividePairs, GmObject, GmObject, bool> par = parameter as Tuple<GeometryByGeometrySubdividePairs, GmObject, GmObject, bool>;
            var pair = par.Item1;
            var first = par.Item2;
            var second = par.Item3;
            var createOnlyIntersection = par.Item4;
            subdivideGeometry(pair, first, second, createOnlyIntersection, ActiveState.StampOfScriptExecuteCommand);
        }

        /// <summary>
        /// Escape works in two stages: if there is any pick it clears both picks and the command
        /// stays active; with no pick it exits. DontReactOnSelectionChange is raised around the
        /// Unselect calls, so ReactOnSelectionChange returns early instead of rebuilding the picks
        /// while they are being cleared.
        /// </summary>
        public override void Escape()
        {
            if (FirstGeometry != null || SecondGeometry != null)
            {
                DontReactOnSelectionChange = true;
                FirstGeometry?.Unselect();
                SecondGeometry?.Unselect();
                DontReactOnSelectionChange = false;
                FirstGeometry = null;
                SecondGeometry = null;
                updatePrompt();
                UpdateDBO();
                RaiseWasEscaped();
            }
            else
            {
                Exit();
            }
        }
        public override void Update()
        {
            base.Update();
        }
        /// <summary>
        /// Fields are cleared whether or not the split succeeded, so the user starts the next pick
        /// from scratch either way; undo is saved only for a split, which alone writes a script line.
        /// </summary>
        public override void Apply()
        {
            // A fresh stamp is taken before the split so that the changes made under it can be
            // undone and redone together.
            NewStamp();
            if (subdivideGeometry(SubdividePair, FirstGeometry, SecondGeometry, CreateOnlyIntersection, Stamp))
            {
                SendUndoSaved(this);
                if (CreateOnlyIntersection)
                    MessageCenter.Instance.SuccessMessage(Localization.Commands.GeometryByGeometrySubdivideIntersectionCreated);
                else
                    MessageCenter.Instance.SuccessMessage(Localization.Commands.GeometryByGeometrySubdivideSubdivided);
            }
            else
            {
                // Every false result comes here. subdivideGeometry always returns false for
                // SurfaceVsSolid and SolidVsSolid, so those pairings show this message as well.
                MessageCenter.Instance.NewMessage(MessageType.Error, "No intersection found", "First geometry entity doesn't intersect the second geometry entity.", true);
            }

            FirstGeometry = null;
            SecondGeometry = null;
            UpdateDBO();
            // UpdateDBO ran after the picks were set to null, so it only cleared the preview
            // buffers.
            RaiseUnselectAll();
            RaiseWasApplied();
        }
        public override void Exit()
        {
            base.Exit();
        }
        /// <summary>
        /// Rebuilds the picks from the scene selection. When two objects are selected, the first
        /// element becomes FirstGeometry if its type is the first type; otherwise the two are
        /// swapped. For example, CurveVsSurface with [surface, curve] gives FirstGeometry = the
        /// curve. For a same-type pairing the selection order decides. A single object becomes
        /// FirstGeometry if its type fits and SecondGeometry if not; zero objects, or more than
        /// two, clear both picks.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            if (DontReactOnSelectionChange) return;
            // ToList takes a snapshot, so later changes to the selection do not alter the list
            // being read.
            var newGmObjects = DataCenter.Instance.SelectedGmObjects.ToList();

            //unselect
            DontReactOnSelectionChange = true;
            // The old picks are unselected with the guard raised so that this method does not call
            // itself again.
            FirstGeometry?.Unselect();
            SecondGeometry?.Unselect();
            DontReactOnSelectionChange = false;

            //save
            if (newGmObjects.Count() == 2)
            {
                if (getFirstGeometryType(SubdividePair) == newGmObjects.ElementAt(0).GmObjectType)
                {
                    FirstGeometry = newGmObjects.ElementAt(0);
                    SecondGeometry = newGmObjects.ElementAt(1);
                }
                else
                {
                    FirstGeometry = newGmObjects.ElementAt(1);
                    SecondGeometry = newGmObjects.ElementAt(0);
                }
            }
            else if (newGmObjects.Count() == 1)
            {
                var singleGm = newGmObjects.ElementAt(0);
                if (getFirstGeometryType(SubdividePair) == singleGm.GmObjectType)
                {
                    FirstGeometry = singleGm;
                    SecondGeometry = null;
                }
                else
                {
                    FirstGeometry = null;
                    SecondGeometry = singleGm;
                }
            }
            else
            {
                FirstGeometry = null;
                SecondGeometry = null;
            }

            //select
            DontReactOnSelectionChange = true;
            // Reselecting under the guard keeps the highlighting in step with the new picks
            // without starting another pass.
            FirstGeometry?.Select();
            SecondGeometry?.Select();
            DontReactOnSelectionChange = false;
            updatePrompt();
            UpdateDBO();
            RaiseGeometrySelectionWasChanged();
        }
        /// <summary>
        /// Rebuilds the intersection preview. All four buffers are cleared first, so the preview is
        /// empty when there are fewer than two picks or when CcIntersection reports no
        /// intersection. The result comes back untyped and is cast to a tuple whose shape depends
        /// on the pairing. Only Item1, the first entity's side of the result, is drawn.
        /// </summary>
        public void UpdateDBO()
        {
            _currentPointDBO.Clear();
            _currentCurveDBO.Clear();
            _currentSurfaceDBO.Clear();
            _currentSolidDBO.Clear();

            if (FirstGeometry != null && SecondGeometry != null)
            {
                if (CcIntersection.GeometryGeometry(FirstGeometry.CcGeometry, SecondGeometry.CcGeometry, out object intersections))
                {
                    List<CcPoint3d> points = null;
                    List<CcCurve> curves = null;
                    List<CcSurface> surfaces = null;

                    PointBOData pointBoData;
                    CurveBOData curveBoData;
                    SurfaceBOData surfaceBoData;

                    switch (SubdividePair)
                    {
                        case GeometryByGeometrySubdividePairs.CurveVsCurve:
                            // Item1 holds parameters on the first curve, and PointAt turns each
                            // one into a 3D point. For example, t values 0.25 and 0.75 give two
                            // marker points.
                            var params_curveCurve = intersections as Tuple<IEnumerable<double>, IEnumerable<double>>;
                            CcCurve curve_curveCurve = FirstGeometry.CcGeometry as CcCurve;
                            points = new List<CcPoint3d>(params_curveCurve.Item1.Count());
                            foreach (var t in params_curveCurve.Item1)
                            {
                                points.Add(curve_curveCurve.PointAt(t));
                            }
                            pointBoData = new CcPointMesh(points).CreateBOData() as PointBOData;
                            if (pointBoData != null)
                            {
                                _currentPointDBO.UpdateBuffers(pointBoData);
                            }
                            break;
                        case GeometryByGeometrySubdividePairs.CurveVsSurface:
                            // Item1 lists intersections along the curve: a point hit carries one
                            // parameter T, and an overlapping stretch carries T1 and T2.
                            var CurveSurfacemultipleResults = intersections as Tuple<IEnumerable<CcCurveIntersection>, IEnumerable<CcSurfaceIntersection>>;

                            if (CurveSurfacemultipleResults != null)
                            {
                                var cc_Points = CurveSurfacemultipleResults.Item1.OfType<CcCurveIntersection_Point>();
                                if (cc_Points.Count() > 0)
                                {
                                    points = new List<CcPoint3d>(cc_Points.Count());
                                    foreach (var cc_point in cc_Points)
                                    {
                                        points.Add(cc_point.IntersectedCurve.PointAt(cc_point.T));
                                    }
                                }
                                var cc_Curves = CurveSurfacemultipleResults.Item1.OfType<CcCurveIntersection_Curve>();
                                if (cc_Curves.Count() > 0)
                                {
                                    // The list is sized for two endpoints per overlap, so three
                                    // overlaps reserve six slots. If point hits already created
                                    // the list, it is reused and grows as needed.
                                    if (points == null)
                                        points = new List<CcPoint3d>(cc_Curves.Count() * 2);
                                    curves = new List<CcCurve>(cc_Curves.Count());
                                    foreach (var cc_curve in cc_Curves)
                                    {
                                        var t1 = cc_curve.T1;
                                        var t2 = cc_curve.T2;
                                        // Each overlap is drawn as the curve trimmed between T1
                                        // and T2, together with both end points. The end points
                                        // are added even when trimming returns null.
                                        var trimmed = cc_curve.IntersectedCurve.GetTrimmed(t1, t2);
                                        if (trimmed != null)
                                            curves.Add(trimmed);
                                        points.Add(cc_curve.IntersectedCurve.PointAt(t1));
                                        points.Add(cc_curve.IntersectedCurve.PointAt(t2));
                                    }
                                }

                                if (points != null)
                                {
                                    pointBoData = new CcPointMesh(points).CreateBOData() as PointBOData;
                                    if (pointBoData != null)
                                    {
                                        _currentPointDBO.UpdateBuffers(pointBoData);
                                    }
                                }

                                if (curves != null)
                                {
                                    curveBoData = new CcCurveMesh(curves.Select(c => c.CurveMesh)).CreateBOData() as CurveBOData;
                                    if (curveBoData != null)
                                    {
                                        _currentCurveDBO.UpdateBuffers(curveBoData);
                                        // This break leaves the switch early, with the same result
                                        // as the break after the if block.
                                        break;
                                    }
                                }
                            }
                            break;
                        case GeometryByGeometrySubdividePairs.SurfaceVsSurface:
                            // Item1 lists the intersections on the first surface: isolated points,
                            // curves or overlapping surface patches.
                            var Surface_Surface_multipleResults = intersections as Tuple<IEnumerable<CcSurfaceIntersection>, IEnumerable<CcSurfaceIntersection>>;
                            if (Surface_Surface_multipleResults != null)
                            {
                                var ccPoints = Surface_Surface_multipleResults.Item1.OfType<CcSurfaceIntersection_Point>();
                                if (ccPoints.Count() > 0)
                                {
                                    points = new List<CcPoint3d>(ccPoints.Count());
                                    foreach (var ccPoint in ccPoints)
                                    {
                                        points.Add(ccPoint.ResultIntersection);
                                    }
                                }
                                var ccCurves = Surface_Surface_multipleResults.Item1.OfType<CcSurfaceIntersection_Curve>();
                                if (ccCurves.Count() > 0)
                                {
                                    if (points == null)
                                        points = new List<CcPoint3d>(ccCurves.Count() * 2);
                                    curves = new List<CcCurve>(ccCurves.Count());
                                    foreach (var ccCurve in ccCurves)
                                    {
                                        var trimmedCurve = ccCurve.ResultCurveIntersection.TrimmedCurve;
                                        // A curve result with no trimmed curve is skipped
                                        // entirely, so its end points are not drawn either.
                                        if (trimmedCurve == null)
                                            continue;
                                        curves.Add(trimmedCurve);
                                        points.Add(trimmedCurve.PointAtStart);
                                        points.Add(trimmedCurve.PointAtEnd);
                                    }
                                }

                                var ccSurfaces = Surface_Surface_multipleResults.Item1.OfType<CcSurfaceIntersection_Surface>();
                                if (ccSurfaces.Count() > 0)
                                {
                                    // Overlap patches are drawn as surfaces. Their boundary points
                                    // and curves of CcBoundaryType.Holes are added to the point
                                    // and curve previews, and those lists are created here if
                                    // earlier steps left them null.
                                    surfaces = ccSurfaces.Select(i => i.ResultSurface).ToList();
                                    if (points == null)
                                        points = new List<CcPoint3d>();
                                    if (curves == null)
                                        curves = new List<CcCurve>();

                                    foreach (var surface in surfaces)
                                    {
                                        points.AddRange(surface.SurfaceBrep.GetAllPoints(CcBoundaryType.Holes).Select(p => p.Location));
                                        curves.AddRange(surface.SurfaceBrep.GetAllCurves(CcBoundaryType.Holes));
                                    }
                                }

                                if (points != null)
                                {
                                    pointBoData = new CcPointMesh(points).CreateBOData() as PointBOData;
                                    if (pointBoData != null)
                                    {
                                        _currentPointDBO.UpdateBuffers(pointBoData);
                                    }
                                }

                                if (curves != null)
                                {
                                    curveBoData = new CcCurveMesh(curves.Select(c => c.CurveMesh)).CreateBOData() as CurveBOData;
                                    if (curveBoData != null)
                                    {
                                        _currentCurveDBO.UpdateBuffers(curveBoData);
                                    }
                                }

                                if (surfaces != null)
                                {
                                    surfaceBoData = new CcSurfaceMesh(surfaces.Select(s => s.SurfaceMesh)).CreateBOData() as SurfaceBOData;
                                    if (surfaceBoData != null)
                                    {
                                        _currentSurfaceDBO.UpdateBuffers(surfaceBoData);
                                        break;
                                    }
                                }
                            }
                            break;
                        case GeometryByGeometrySubdividePairs.CurveVsSolid:
                            // Handled the same way as CurveVsSurface: only Item1, the curve side,
                            // is drawn.
                            var CurveSolidmultipleResults = intersections as Tuple<IEnumerable<CcCurveIntersection>, IEnumerable<CcSolidIntersection>>;

                            if (CurveSolidmultipleResults != null)
                            {
                                var cc_Points = CurveSolidmultipleResults.Item1.OfType<CcCurveIntersection_Point>();
                                if (cc_Points.Count() > 0)
                                {
                                    points = new List<CcPoint3d>(cc_Points.Count());
                                    foreach (var cc_point in cc_Points)
                                    {
                                        points.Add(cc_point.IntersectedCurve.PointAt(cc_point.T));
                                    }
                                }
                                var cc_Curves = CurveSolidmultipleResults.Item1.OfType<CcCurveIntersection_Curve>();
                                if (cc_Curves.Count() > 0)
                                {
                                    if (points == null)
                                        points = new List<CcPoint3d>(cc_Curves.Count() * 2);
                                    curves = new List<CcCurve>(cc_Curves.Count());
                                    foreach (var cc_curve in cc_Curves)
                                    {
                                        var t1 = cc_curve.T1;
                                        var t2 = cc_curve.T2;
                                        var trimmed = cc_curve.IntersectedCurve.GetTrimmed(t1, t2);
                                        if (trimmed != null)
                                            curves.Add(trimmed);
                                        points.Add(cc_curve.IntersectedCurve.PointAt(t1));
                                        points.Add(cc_curve.IntersectedCurve.PointAt(t2));
                                    }
                                }

                                if (points != null)
                                {
                                    pointBoData = new CcPointMesh(points).CreateBOData() as PointBOData;
                                    if (pointBoData != null)
                                    {
                                        _currentPointDBO.UpdateBuffers(pointBoData);
                                    }
                                }

                                if (curves != null)
                                {
                                    curveBoData = new CcCurveMesh(curves.Select(c => c.CurveMesh)).CreateBOData() as CurveBOData;
                                    if (curveBoData != null)
                                    {
                                        _currentCurveDBO.UpdateBuffers(curveBoData);
                                        break;
                                    }
                                }
                            }
                            break;
                        // SurfaceVsSolid has no case above, so it reaches this throw along with
                        // SolidVsSolid once both picks exist and an intersection is reported.
                        case GeometryByGeometrySubdividePairs.SolidVsSolid:
                        default:
                            throw new NotImplementedException();
                    }

                }
            }
        }
        #endregion


        #region IUndoable
        /// <summary>
        /// Hands the stamp and the listed DataCenter collections to UndoAndLink, then forces a
        /// redraw, since the scene geometry can change.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp
                                , DataCenter.Instance.GmPoints
                                , DataCenter.Instance.GmCurves
                                , DataCenter.Instance.GmSurfaces
                                , DataCenter.Instance.GmSolids
                                , DataCenter.Instance.GmInterfaces2d
                                , DataCenter.Instance.GmInterfaces3d
                                , DataCenter.Instance.ElementTypes
                                , DataCenter.Instance.AmConditions
                                , DataCenter.Instance.AmMonitors
                                , DataCenter.Instance.AmSelections
                                , DataCenter.Instance.Layers
                                );
            RaiseForceToRedraw();
        }
        /// <summary>
        /// Uses the same collection list as Undo, in the same order, so both directions cover the
        /// same data.
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp
                                , DataCenter.Instance.GmPoints
                                , DataCenter.Instance.GmCurves
                                , DataCenter.Instance.GmSurfaces
                                , DataCenter.Instance.GmSolids
                                , DataCenter.Instance.GmInterfaces2d
                                , DataCenter.Instance.GmInterfaces3d
                                , DataCenter.Instance.ElementTypes
                                , DataCenter.Instance.AmConditions
                                , DataCenter.Instance.AmMonitors
                                , DataCenter.Instance.AmSelections
                                , DataCenter.Instance.Layers
                                );
            RaiseForceToRedraw();
        }
        #endregion

        #region IScriptable
        /// <summary>
        /// Builds the script line for one subdivision. Entities are written by Id, not by
        /// reference, so TryParseScript has to look them up again. The four parameter names are
        /// written in the same order as the tuple items. Any other parameter type throws.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<GeometryByGeometrySubdividePairs, GmObject, GmObject, bool>)
            {
                var par = parameter as Tuple<GeometryByGeometrySubdividePairs, GmObject, GmObject, bool>;
                var type = par.Item1;
                var first = par.Item2.Id;
                var second = par.Item3.Id;
                var createOnlyIntersection = par.Item4;
                string scriptParameters = ConvertHelper.ToStringSeparatedByComma(
                                                                             new object[] {
                                                                                    type
                                                                                    , first
                                                                                    , second
                                                                                    , createOnlyIntersection
                                                                             },
                                                                             new string[] { "type", "firstGeometry", "secondGeometry", "createOnlyIntersection" },
                                                                             new bool[4]);
                // The class name becomes the script command name.
                return ScriptManager.CreateScript(this.GetType().Name, scriptParameters);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Parses the four script arguments in the order ToScript writes them. The pairing is
        /// parsed first because it decides which entity type each id is looked up in: CurveVsSolid,
        /// for example, looks up the first id among curves and the second among solids. A null id
        /// argument leaves that id at -1 and the lookup still runs. Any failed parse or lookup
        /// returns false with result left null.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 4)
            {
                if (args[0] == null || !ParserHelper.TryParse(args[0].ToString(), out GeometryByGeometrySubdividePairs type)) return false;
                var firstType = getFirstGeometryType(type);
                var secondType = getSecondGeometryType(type);
                int firstId = -1;
                if (args[1] != null && !ParserHelper.TryParse(args[1].ToString(), out firstId)) return false;
                if (!DataCenter.Instance.TryFindGmEntity(firstType, firstId, out GmObject firstGeometry)) return false;
                int secondId = -1;
                if (args[2] != null && !ParserHelper.TryParse(args[2].ToString(), out secondId)) return false;
                if (!DataCenter.Instance.TryFindGmEntity(secondType, secondId, out GmObject secondGeometry)) return false;
                if (args[3] == null || !ParserHelper.TryParse(args[3].ToString(), out bool createOnlyIntersection)) return false;
                result = new Tuple<GeometryByGeometrySubdividePairs, GmObject, GmObject, bool>(type, firstGeometry, secondGeometry, createOnlyIntersection);
                return true;
            }
            return false;
        }
        #endregion

        #region methods
        /// <summary>
        /// Shows the prompt and the collection view for the next pick, based only on FirstGeometry.
        /// While FirstGeometry is null the first type is asked for, even if SecondGeometry is set.
        /// Otherwise the second type is asked for, including when both picks are already set.
        /// </summary>
        private void updatePrompt()
        {
            if (FirstGeometry == null)
            {
                switch (SubdividePair)
                {
                    case GeometryByGeometrySubdividePairs.CurveVsCurve:
                    case GeometryByGeometrySubdividePairs.CurveVsSurface:
                    case GeometryByGeometrySubdividePairs.CurveVsSolid:
                        PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmCurve);
                        ShowPrompt(_selectFirstCurvePrompt);
                        break;
                    case GeometryByGeometrySubdividePairs.SurfaceVsSurface:
                    case GeometryByGeometrySubdividePairs.SurfaceVsSolid:
                        PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSurface);
                        ShowPrompt(_selectFirstSurfacePrompt);
                        break;
                    case GeometryByGeometrySubdividePairs.SolidVsSolid:
                        PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSolid);
                        ShowPrompt(_selectFirstSolidPrompt);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (SubdividePair)
                {
                    case GeometryByGeometrySubdividePairs.CurveVsCurve:
                        PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmCurve);
                        ShowPrompt(_selectSecondCurvePrompt);
                        break;
                    case GeometryByGeometrySubdividePairs.CurveVsSurface:
                    case GeometryByGeometrySubdividePairs.SurfaceVsSurface:
                        PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSurface);
                        ShowPrompt(_selectSecondSurfacePrompt);
                        break;
                    case GeometryByGeometrySubdividePairs.CurveVsSolid:
                    case GeometryByGeometrySubdividePairs.SurfaceVsSolid:
                    case GeometryByGeometrySubdividePairs.SolidVsSolid:
                        PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSolid);
                        ShowPrompt(_selectSecondSolidPrompt);
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Maps a pairing to the type of its first entity, the one named before "Vs"; unknown
        /// values throw. It is used for id lookups, for ordering the selection and by
        /// TryParseScript.
        /// </summary>
        private GmObjectType getFirstGeometryType(GeometryByGeometrySubdividePairs intersectPair)
        {
            switch (intersectPair)
            {
                case GeometryByGeometrySubdividePairs.CurveVsCurve:
                case GeometryByGeometrySubdividePairs.CurveVsSurface:
                case GeometryByGeometrySubdividePairs.CurveVsSolid:
                    return GmObjectType.Curve;
                case GeometryByGeometrySubdividePairs.SurfaceVsSurface:
                case GeometryByGeometrySubdividePairs.SurfaceVsSolid:
                    return GmObjectType.Surface;
                case GeometryByGeometrySubdividePairs.SolidVsSolid:
                    return GmObjectType.Solid;
                default:
                    throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Maps a pairing to the type of its second entity; unknown values throw.
        /// </summary>
        private GmObjectType getSecondGeometryType(GeometryByGeometrySubdividePairs intersectPair)
        {
            switch (intersectPair)
            {
                case GeometryByGeometrySubdividePairs.CurveVsCurve:
                    return GmObjectType.Curve;
                case GeometryByGeometrySubdividePairs.CurveVsSurface:
                case GeometryByGeometrySubdividePairs.SurfaceVsSurface:
                    return GmObjectType.Surface;
                case GeometryByGeometrySubdividePairs.CurveVsSolid:
                case GeometryByGeometrySubdividePairs.SurfaceVsSolid:
                case GeometryByGeometrySubdividePairs.SolidVsSolid:
                    return GmObjectType.Solid;
                default:
                    throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Runs the split for the pairing and, on success, records a script line and refreshes
        /// rendering. An "as" cast gives null if an entity has the wrong type, and the null is
        /// passed on to TopologyModifier. SurfaceVsSolid, SolidVsSolid and unknown values leave
        /// done false. Script replay also passes through here, so a replayed command is added to
        /// the script history too.
        /// </summary>
        private bool subdivideGeometry(GeometryByGeometrySubdividePairs pair, GmObject firstGeometry, GmObject secondGeometry, bool createOnlyIntersection, CommandStamp stamp)
        {
            bool done = false;
            switch (pair)
            {
                case GeometryByGeometrySubdividePairs.CurveVsCurve:
                    done = TopologyModifier.SubdivideCurveCurve(firstGeometry as GmCurve, secondGeometry as GmCurve, createOnlyIntersection, stamp);
                    break;
                case GeometryByGeometrySubdividePairs.CurveVsSurface:
                    done = TopologyModifier.SubdivideCurveSurface(firstGeometry as GmCurve, secondGeometry as GmSurface, createOnlyIntersection, stamp);
                    break;
                case GeometryByGeometrySubdividePairs.SurfaceVsSurface:
                    done = TopologyModifier.SubdivideSurfaceSurface(firstGeometry as GmSurface, secondGeometry as GmSurface, createOnlyIntersection, stamp);
                    break;
                case GeometryByGeometrySubdividePairs.CurveVsSolid:
                    done = TopologyModifier.SubdivideCurveSolid(firstGeometry as GmCurve, secondGeometry as GmSolid, createOnlyIntersection, stamp);
                    break;
                case GeometryByGeometrySubdividePairs.SurfaceVsSolid:
                case GeometryByGeometrySubdividePairs.SolidVsSolid:
                default:
                    break;
            }

            if (!done) return false;

            // The script line is recorded only after a successful split, so failed attempts leave
            // no history.
            string scriptText = ToScript(new Tuple<GeometryByGeometrySubdividePairs, GmObject, GmObject, bool>(pair, firstGeometry, secondGeometry, createOnlyIntersection));
            ScriptManager.Instance.ScriptHistory.AddScript(scriptText);

            PreWindowManager.Instance.UpdateAllRenderingProperties();
            RaiseForceToRedraw();

            return true;
        }
        #endregion
    }
}
