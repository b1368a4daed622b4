/*
 * Lets the user pick two geometry entities, shows a live preview of where they intersect, and on
 * apply stores the resulting points, curves or surfaces in the data center. DoExecute picks the
 * entry path from its parameter: interactive selection, a typed entity id, or a parsed script
 * tuple. Picks land in FirstGeometry and SecondGeometry, after which updatePrompt and UpdateDBO
 * refresh the prompt and the four preview buffers. Apply and processScript both go through
 * intersectGeometry, which also appends to the script history a line built by ToScript;
 * TryParseScript turns that line back into the tuple DoExecute accepts.
 */
using AtenaStudio.Common;
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Geometry intersect command
    /// </summary>
    public sealed class GeometryIntersectCommand : CADCommand, IScriptable
    {
        #region Singleton instance

        /// <summary>
        /// The only instance, created by the static constructor. The private constructor leaves
        /// Instance as the sole way to reach the command.
        /// </summary>
        private static readonly GeometryIntersectCommand _instance;

        #endregion

        #region Fields

        /// <summary>
        /// Prompt texts chosen by updatePrompt: one per slot (first or second) and per geometry
        /// kind (curve, surface, solid).
        /// </summary>
        private readonly string _selectFirstCurvePrompt = "First curve";
        private readonly string _selectFirstSurfacePrompt = "First surface";
        private readonly string _selectFirstSolidPrompt = "First solid";
        private readonly string _selectSecondCurvePrompt = "Second curve";
        private readonly string _selectSecondSurfacePrompt = "Second surface";
        private readonly string _selectSecondSolidPrompt = "Second solid";

        /// <summary>
        /// Preview buffers reused across runs. startInteraction registers all four in DBOs;
        /// UpdateDBO empties and refills them after every selection change, escape or apply.
        /// </summary>
        private PointDBO _currentPointDBO = new PointDBO();
        private CurveDBO _currentCurveDBO = new CurveDBO();
        private SurfaceDBO _currentSurfaceDBO = new SurfaceDBO();
        private SolidDBO _currentSolidDBO = new SolidDBO();

        /// <summary>
        /// First geometry object
        /// </summary>
        public GmObject FirstGeometry;

        /// <summary>
        /// Second geometry object
        /// </summary>
        public GmObject SecondGeometry;

        /// <summary>
        /// Type of intersect
        /// </summary>
        public GeometryIntersectPairs IntersectPair;

        /// <summary>
        /// Indicator if geometry should be subdivided
        /// </summary>
        public bool Subdivide;

        #endregion

        #region Properties

        /// <summary>
        /// Instance of the command Geometry intersect
        /// </summary>
        public static GeometryIntersectCommand Instance
        {
            get { return _instance; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Runs once, before the first access to Instance, so the singleton exists whenever any
        /// caller needs it.
        /// </summary>
        static GeometryIntersectCommand()
        {
            _instance = new GeometryIntersectCommand();
        }

        /// <summary>
        /// The base receives the command's display name; _startInformation is the text that
        /// startInteraction posts to the message center.
        /// </summary>
        private GeometryIntersectCommand() : base("Geometry intersect")
        {
            _startInformation = "Start intersecting geometry vs geometry...";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does everything that is needed for executing the command
        /// </summary>
        /// <param name="parameter">Additional parameter</param>
        protected override void DoExecute(object parameter)
        {
            // A null parameter starts interactive picking, a string is treated as a typed entity
            // id, and the four-item tuple (pair, first, second, subdivide) comes from a parsed
            // script. Any other parameter type throws NotImplementedException.
            if (parameter == null)
            {
                startInteraction();
            }
            else if (parameter is string)
            {
                processCommandLine(parameter.ToString());
            }
            else if (parameter is Tuple<GeometryIntersectPairs, GmObject, GmObject, bool>)
            {
                // The tuple has the same shape that TryParseScript produces, so a replayed script
                // line reaches processScript unchanged.
                processScript(parameter as Tuple<GeometryIntersectPairs, GmObject, GmObject, bool>);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Starts the command
        /// </summary>
        protected override void startInteraction()
        {
            // Resets the picks and registers the preview buffers before the settings panel and the
            // selection rules are set up. Without this, the prompt and preview would reflect
            // leftovers from an earlier run.
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();

            MessageCenter.Instance.InfoMessage(_startInformation);
            // Both slots are cleared here, so the prompt always starts by asking for the first
            // geometry.
            FirstGeometry = null;
            SecondGeometry = null;
            // Clearing before adding keeps the four buffers from being registered twice when the
            // command is started again on the same singleton.
            DBOs.Clear();
            DBOs.Add(_currentPointDBO);
            DBOs.Add(_currentCurveDBO);
            DBOs.Add(_currentSurfaceDBO);
            DBOs.Add(_currentSolidDBO);
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.GeometryIntersect);
            // The user cannot switch the selection entity type, and at most two entities can be
            // selected; UpdateSelectionMode then narrows the allowed types to those of the chosen
            // pair.
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            SelectionManager.Instance.MaxNumberOfSelectedEntities = 2;
            AtenaStudio.Preprocessor.Settings.ActiveState.SelectPredicate = null;
            Scene.ControlMode = SceneControlMode.SelectPre;
            // Must follow the selection-manager setup above so the pair's type filter is applied
            // last, before the prompt is shown.
            UpdateSelectionMode();
            updatePrompt();
            RaiseUnmarkedAll();
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Update the selection mode
        /// </summary>
        public void UpdateSelectionMode()
        {
            // Maps the pair to the union of entity types that may be picked. For example,
            // CurveVsSurface allows curves and surfaces, while CurveVsCurve allows only curves. A
            // pair value outside the six listed leaves the current filter untouched.
            switch (IntersectPair)
            {
                case GeometryIntersectPairs.CurveVsCurve:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);
                    break;
                case GeometryIntersectPairs.CurveVsSurface:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves | SelectionEntityType.Surfaces);
                    break;
                case GeometryIntersectPairs.CurveVsSolid:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves | SelectionEntityType.Solids);
                    break;
                case GeometryIntersectPairs.SurfaceVsSurface:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
                    break;
                case GeometryIntersectPairs.SurfaceVsSolid:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces | SelectionEntityType.Solids);
                    break;
                case GeometryIntersectPairs.SolidVsSolid:
                    SelectionManager.Instance.SelectOnly(SelectionEntityType.Solids);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Process text from command line
        /// </summary>
        /// <param name="text">Text from command line</param>
        protected override void processCommandLine(string text)
        {
            // Non-numeric text is ignored and returns before updatePrompt, so neither the slots
            // nor the prompt change.
            int id = -1;
            if (!ParserHelper.TryParse(text, out id))
                return;

            // When both slots are already filled, a typed id always replaces the second geometry
            // and the first stays. The branches are checked in order: both set, then first empty,
            // then second empty.
            if (FirstGeometry != null && SecondGeometry != null)
            {
                GmObject newSecondGeometry = null;
                // The id is looked up only among entities of the pair's second type. An unknown id
                // or an entity of the wrong kind returns with nothing changed.
                if (!DataCenter.Instance.TryFindGmEntity(getSecondGeometryType(IntersectPair), id, out newSecondGeometry))
                {
                    return;
                }
                // The old second geometry is unselected before it is replaced, so only the current
                // pair stays highlighted.
                SecondGeometry.Unselect();
                SecondGeometry = newSecondGeometry;
                SecondGeometry.Select();
            }
            else if (FirstGeometry == null)
            {
                // An empty first slot is filled first, even if the second slot is already set, for
                // example from an earlier one-entity selection of the second type.
                GmObject newFirstGeometry = null;
                if (!DataCenter.Instance.TryFindGmEntity(getFirstGeometryType(IntersectPair), id, out newFirstGeometry))
                {
                    return;
                }
                FirstGeometry = newFirstGeometry;
                FirstGeometry.Select();
            }
            else if (SecondGeometry == null)
            {
                // This branch is reached only when the first slot is set and the second is empty.
                GmObject newSecondGeometry = null;
                if (!DataCenter.Instance.TryFindGmEntity(getSecondGeometryType(IntersectPair), id, out newSecondGeometry))
                {
                    return;
                }
                SecondGeometry = newSecondGeometry;
                SecondGeometry.Select();
            }
            // The prompt is recomputed from FirstGeometry, so after the first id is entered the
            // text switches to the second-geometry prompt.
            updatePrompt();
        }

        /// <summary>
        /// Process text from script console
        /// </summary>
        /// <typeparam name="T">Parameter type</typeparam>
        /// <param name="parameter">Parameter</param>
        protected override void processScript<T>(T parameter)
        {
            // A script replay works directly on the tuple's geometries and leaves FirstGeometry,
            // SecondGeometry and the preview buffers untouched. The stamp is the one held for
            // script execution, not the command's own Stamp.
            var tuple = parameter as Tuple<GeometryIntersectPairs, GmObject, GmObject, bool>;
            var intersectPair = tuple.Item1;
            var firstGeometry = tuple.Item2;
            var secondGeometry = tuple.Item3;
            var subdivide = tuple.Item4;
            // The number of created intersections is collected only to satisfy the out parameter.
            // A script run posts no success or failure message.
            int newIntersections = 0;
            intersectGeometry(intersectPair, firstGeometry, secondGeometry, subdivide, AtenaStudio.Preprocessor.Settings.ActiveState.StampOfScriptExecuteCommand, out newIntersections);
        }

        /// <summary>
        /// Escape the command
        /// </summary>
        public override void Escape()
        {
            // Escape works in two steps: the first press drops the current picks, and a press with
            // nothing picked exits the command.
            if (FirstGeometry != null || SecondGeometry != null)
            {
                // With the flag set, any selection-change notification raised by Unselect returns
                // early in ReactOnSelectionChange instead of reassigning the slots.
                DontReactOnSelectionChange = true;
                FirstGeometry?.Unselect();
                SecondGeometry?.Unselect();
                DontReactOnSelectionChange = false;
                FirstGeometry = null;
                SecondGeometry = null;
                updatePrompt();
                // With both slots null, UpdateDBO only empties the preview buffers, so the old
                // preview disappears.
                UpdateDBO();
                RaiseWasEscaped();
            }
            else
            {
                Exit();
            }
        }

        /// <summary>
        /// Update the command if needed
        /// </summary>
        public override void Update()
        {
            // Adds no behaviour of its own; the override only forwards to the base.
            base.Update();
        }

        /// <summary>
        /// Applying the command
        /// </summary>
        public override void Apply()
        {
            // Apply needs both slots set. With either missing it returns with no message.
            int newIntersections = 0;
            if (FirstGeometry == null || SecondGeometry == null)
                return;
            // The command's own Stamp is passed, so created entities are recorded under this
            // command for undo and redo.
            if (intersectGeometry(IntersectPair, FirstGeometry, SecondGeometry, Subdivide, Stamp, out newIntersections))
            {
                // On success the slots and preview are cleared for the next pair. The message is
                // singular whenever the count is 0 or 1; for example, a count of 3 gives "3
                // intersections were successfully created."
                FirstGeometry = null;
                SecondGeometry = null;
                UpdateDBO();
                if (newIntersections > 1)
                {
                    MessageCenter.Instance.SuccessMessage($"{newIntersections} intersections were successfully created.");
                }
                else
                {
                    MessageCenter.Instance.SuccessMessage($"Intersection was successfully created.");
                }
                // The undo entry is saved before the selection is cleared and the applied event is
                // raised.
                this.SendUndoSaved(this);
                RaiseUnselectAll();
                RaiseWasApplied();
            }
            else
            {
                // The slots are kept on failure so the user can change one pick and apply again.
                // SurfaceVsSolid and SolidVsSolid always end here, because intersectGeometry
                // returns false for them.
                MessageCenter.Instance.NewMessage(MessageType.Information, "No intersection found", "First geometry doesn't intersect the second geometry.");
            }
        }

        /// <summary>
        /// Exit the command
        /// </summary>
        public override void Exit()
        {
            base.Exit();
        }

        /// <summary>
        /// Reacts on selection chage
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            // Set while this command itself selects or unselects entities, so its own changes do
            // not recurse back into this method.
            if (DontReactOnSelectionChange)
                return;

            // The selection is copied to a list before the current slots are unselected below, so
            // the snapshot still holds what the user picked.
            var selectedGeos = DataCenter.Instance.SelectedGmObjects.ToList();
            // The slots are unselected under the guard, then rebuilt from the snapshot and
            // selected again further down.
            DontReactOnSelectionChange = true;
            FirstGeometry?.Unselect();
            SecondGeometry?.Unselect();
            DontReactOnSelectionChange = false;
            if (selectedGeos.Count() == 2)
            {
                // Whichever entity was already first stays first. Otherwise an entity that is not
                // of the first type of the pair goes second, and between entities of the same type
                // the order is taken reversed from the selection list.
                if (FirstGeometry == selectedGeos.ElementAt(0) || selectedGeos.ElementAt(1).GmObjectType != getFirstGeometryType(IntersectPair))
                {
                    FirstGeometry = selectedGeos.ElementAt(0);
                    SecondGeometry = selectedGeos.ElementAt(1);
                }
                else
                {
                    // Example for CurveVsSurface with the selection list [surface, curve]: element
                    // 1 is a curve, which is the first type, and FirstGeometry is not element 0,
                    // so the curve becomes first and the surface second.
                    FirstGeometry = selectedGeos.ElementAt(1);
                    SecondGeometry = selectedGeos.ElementAt(0);
                }
            }
            else if (selectedGeos.Count() == 1)
            {
                // A single entity goes to the slot its type fits. In CurveVsSurface, a lone
                // surface lands in SecondGeometry and the prompt keeps asking for the first curve.
                // In pairs of one type, such as CurveVsCurve, it always goes first.
                var geo = selectedGeos.ElementAt(0);
                if (getFirstGeometryType(IntersectPair) == geo.GmObjectType)
                {
                    FirstGeometry = geo;
                    SecondGeometry = null;
                }
                else
                {
                    FirstGeometry = null;
                    SecondGeometry = geo;
                }
            }
            else
            {
                // No selection, or any count other than one or two, empties both slots.
                FirstGeometry = null;
                SecondGeometry = null;
            }
            // The slots are selected again under the guard so the highlighting matches them. The
            // prompt, preview and change event then follow in that order.
            DontReactOnSelectionChange = true;
            FirstGeometry?.Select();
            SecondGeometry?.Select();
            DontReactOnSelectionChange = false;
            updatePrompt();
            UpdateDBO();
            RaiseGeometrySelectionWasChanged();
        }

        /// <summary>
        /// Update DBO of the command
        /// </summary>
        public void UpdateDBO()
        {
            // All four buffers are emptied on every call, so a pair with no intersection, or only
            // one slot set, shows no stale preview.
            _currentPointDBO.Clear();
            _currentCurveDBO.Clear();
            _currentSurfaceDBO.Clear();
            _currentSolidDBO.Clear();

            // The preview needs both geometries. The same intersection is computed again by
            // intersectGeometry when the command is applied.
            if (FirstGeometry != null && SecondGeometry != null)
            {
                object intersection;
                // The out value's runtime type depends on the pair, so each case below casts it to
                // the tuple shape it expects. A false result leaves all buffers empty.
                if (CcIntersection.GeometryGeometry(FirstGeometry.CcGeometry, SecondGeometry.CcGeometry, out intersection))
                {
                    List<CcPoint3d> resultPoints = null;
                    List<CcCurve> resultCurves = null;
                    List<CcSurface> resultSurfaces = null;

                    switch (IntersectPair)
                    {
                        case GeometryIntersectPairs.CurveVsCurve:
                            // Item1 holds parameters on the first curve; each one is evaluated on
                            // that curve to place a preview point. Item2 is not used for the
                            // preview.
                            var intersectionValues = intersection as Tuple<IEnumerable<double>, IEnumerable<double>>;
                            var firstCurve = FirstGeometry.CcGeometry as CcCurve;
                            resultPoints = new List<CcPoint3d>(intersectionValues.Item1.Count());
                            foreach (var par in intersectionValues.Item1)
                            {
                                resultPoints.Add(firstCurve.PointAt(par));
                            }
                            // If CreateBOData does not yield PointBOData, the cast gives null and
                            // the point buffer stays empty.
                            var pointMesh = new CcPointMesh(resultPoints).CreateBOData() as PointBOData;
                            if (pointMesh != null)
                            {
                                _currentPointDBO.UpdateBuffers(pointMesh);
                            }
                            break;
                        case GeometryIntersectPairs.CurveVsSurface:
                            // Only the curve-side solutions in Item1 are shown. A point solution
                            // carries one parameter T, and an overlap solution carries the range
                            // T1 to T2 on the intersected curve.
                            var xsection = intersection as Tuple<IEnumerable<CcCurveIntersection>, IEnumerable<CcSurfaceIntersection>>;
                            if (xsection != null)
                            {
                                var csPointSolutions = xsection.Item1.OfType<CcCurveIntersection_Point>();
                                if (csPointSolutions.Count() > 0)
                                {
                                    resultPoints = new List<CcPoint3d>(csPointSolutions.Count());
                                    foreach (var sol in csPointSolutions)
                                    {
                                        resultPoints.Add(sol.IntersectedCurve.PointAt(sol.T));
                                    }
                                }
                                var csCurveSolutions = xsection.Item1.OfType<CcCurveIntersection_Curve>();
                                if (csCurveSolutions.Count() > 0)
                                {
                                    if (resultPoints == null)
                                    {
                                        // Space for two end points per overlap, in case no point
                                        // solutions created the list first.
                                        resultPoints = new List<CcPoint3d>(csCurveSolutions.Count() * 2);
                                    }
                                    resultCurves = new List<CcCurve>(csCurveSolutions.Count());
                                    foreach (var sol in csCurveSolutions)
                                    {
                                        var t1 = sol.T1;
                                        var t2 = sol.T2;
                                        // For example, T1 = 0.2 and T2 = 0.6 give the curve piece
                                        // between those parameters in the curve buffer, plus
                                        // points at 0.2 and 0.6. The end points are added even
                                        // when GetTrimmed returns null.
                                        var trimmedCurve = sol.IntersectedCurve.GetTrimmed(t1, t2);
                                        if (trimmedCurve != null)
                                        {
                                            resultCurves.Add(trimmedCurve);
                                        }
                                        resultPoints.Add(sol.IntersectedCurve.PointAt(t1));
                                        resultPoints.Add(sol.IntersectedCurve.PointAt(t2));
                                    }
                                }
                                if (resultPoints != null)
                                {
                                    var resultPointsMesh = new CcPointMesh(resultPoints).CreateBOData() as PointBOData;
                                    if (resultPointsMesh != null)
                                    {
                                        _currentPointDBO.UpdateBuffers(resultPointsMesh);
                                    }
                                }
                                if (resultCurves != null)
                                {
                                    // The meshes of all result curves are merged into one
                                    // CcCurveMesh so a single buffer update shows them all.
                                    var resultCurvesMesh = new CcCurveMesh(resultCurves.Select(c => c.CurveMesh)).CreateBOData() as CurveBOData;
                                    if (resultCurvesMesh != null)
                                    {
                                        _currentCurveDBO.UpdateBuffers(resultCurvesMesh);
                                    }
                                }
                            }
                            break;
                        case GeometryIntersectPairs.SurfaceVsSurface:
                            // Surface pairs can produce point, curve and surface solutions; all
                            // three are collected from Item1 and then sent to their buffers.
                            var xsurface = intersection as Tuple<IEnumerable<CcSurfaceIntersection>, IEnumerable<CcSurfaceIntersection>>;
                            if (xsurface != null)
                            {
                                var ssPointSolutions = xsurface.Item1.OfType<CcSurfaceIntersection_Point>();
                                if (ssPointSolutions.Count() > 0)
                                {
                                    resultPoints = new List<CcPoint3d>(ssPointSolutions.Count());
                                    foreach (var sol in ssPointSolutions)
                                    {
                                        resultPoints.Add(sol.ResultIntersection);
                                    }
                                }
                                var ssCurveSolutions = xsurface.Item1.OfType<CcSurfaceIntersection_Curve>();
                                if (ssCurveSolutions.Count() > 0)
                                {
                                    if (resultPoints == null)
                                    {
                                        resultPoints = new List<CcPoint3d>(ssCurveSolutions.Count() * 2);
                                    }
                                    resultCurves = new List<CcCurve>(ssCurveSolutions.Count());
                                    foreach (var sol in ssCurveSolutions)
                                    {
                                        // Unlike the curve-pair cases, end points are added only
                                        // when a trimmed curve exists, so a null TrimmedCurve adds
                                        // nothing.
                                        var trimmedCurve = sol.ResultCurveIntersection.TrimmedCurve;
                                        if (trimmedCurve != null)
                                        {
                                            resultCurves.Add(trimmedCurve);
                                            resultPoints.Add(trimmedCurve.PointAtStart);
                                            resultPoints.Add(trimmedCurve.PointAtEnd);
                                        }
                                    }
                                }
                                var ssSurfaceSolutions = xsurface.Item1.OfType<CcSurfaceIntersection_Surface>();
                                if (ssSurfaceSolutions.Count() > 0)
                                {
                                    // Each result surface is shown as a surface mesh, plus its
                                    // boundary representation's vertices and curves, which go into
                                    // the point and curve buffers.
                                    resultSurfaces = ssSurfaceSolutions.Select(i => i.ResultSurface).ToList();
                                    if (resultPoints == null)
                                    {
                                        resultPoints = new List<CcPoint3d>();
                                    }
                                    if (resultCurves == null)
                                    {
                                        resultCurves = new List<CcCurve>();
                                    }
                                    foreach (var sol in resultSurfaces)
                                    {
                                        // GetAllPoints yields objects whose Location gives the
                                        // coordinates for the point buffer.
                                        resultPoints.AddRange(sol.SurfaceBrep.GetAllPoints().Select(p => p.Location));
                                        resultCurves.AddRange(sol.SurfaceBrep.GetAllCurves());
                                    }
                                }
                                if (resultPoints != null)
                                {
                                    var resultPointsMesh = new CcPointMesh(resultPoints).CreateBOData() as PointBOData;
                                    if (resultPointsMesh != null)
                                    {
                                        _currentPointDBO.UpdateBuffers(resultPointsMesh);
                                    }
                                }
                                if (resultCurves != null)
                                {
                                    var resultCurvesMesh = new CcCurveMesh(resultCurves.Select(c => c.CurveMesh)).CreateBOData() as CurveBOData;
                                    if (resultCurvesMesh != null)
                                    {
                                        _currentCurveDBO.UpdateBuffers(resultCurvesMesh);
                                    }
                                }
                                if (resultSurfaces != null)
                                {
                                    var resultSurfacesMesh = new CcSurfaceMesh(resultSurfaces.Select(s => s.SurfaceMesh)).CreateBOData() as SurfaceBOData;
                                    if (resultSurfacesMesh != null)
                                    {
                                        _currentSurfaceDBO.UpdateBuffers(resultSurfacesMesh);
                                    }
                                }
                            }
                            break;
                        case GeometryIntersectPairs.CurveVsSolid:
                            // Same handling as CurveVsSurface, but the second tuple item holds
                            // solid intersections, and it is not read.
                            var xsolid = intersection as Tuple<IEnumerable<CcCurveIntersection>, IEnumerable<CcSolidIntersection>>;
                            if (xsolid != null)
                            {
                                var csPointSolutions = xsolid.Item1.OfType<CcCurveIntersection_Point>();
                                if (csPointSolutions.Count() > 0)
                                {
                                    resultPoints = new List<CcPoint3d>(csPointSolutions.Count());
                                    foreach (var sol in csPointSolutions)
                                    {
                                        resultPoints.Add(sol.IntersectedCurve.PointAt(sol.T));
                                    }
                                }
                                var csCurveSolutions = xsolid.Item1.OfType<CcCurveIntersection_Curve>();
                                if (csCurveSolutions.Count() > 0)
                                {
                                    if (resultPoints == null)
                                    {
                                        resultPoints = new List<CcPoint3d>(csCurveSolutions.Count() * 2);
                                    }
                                    resultCurves = new List<CcCurve>(csCurveSolutions.Count());
                                    foreach (var sol in csCurveSolutions)
                                    {
                                        var t1 = sol.T1;
                                        var t2 = sol.T2;
                                        var trimmedCurve = sol.IntersectedCurve.GetTrimmed(t1, t2);
                                        if (trimmedCurve != null)
                                        {
                                            resultCurves.Add(trimmedCurve);
                                        }
                                        resultPoints.Add(sol.IntersectedCurve.PointAt(t1));
                                        resultPoints.Add(sol.IntersectedCurve.PointAt(t2));
                                    }
                                }
                                if (resultPoints != null)
                                {
                                    var resultPointsMesh = new CcPointMesh(resultPoints).CreateBOData() as PointBOData;
                                    if (resultPointsMesh != null)
                                    {
                                        _currentPointDBO.UpdateBuffers(resultPointsMesh);
                                    }
                                }
                                if (resultCurves != null)
                                {
                                    var resultCurvesMesh = new CcCurveMesh(resultCurves.Select(c => c.CurveMesh)).CreateBOData() as CurveBOData;
                                    if (resultCurvesMesh != null)
                                    {
                                        _currentCurveDBO.UpdateBuffers(resultCurvesMesh);
                                    }
                                }
                            }
                            break;
                        case GeometryIntersectPairs.SurfaceVsSolid:
                        case GeometryIntersectPairs.SolidVsSolid:
                            // Surface/solid and solid/solid pairs have no preview.
                            break;
                        default:
                            // Reached only for a pair value outside the named cases, and only
                            // after a successful intersection call.
                            throw new NotImplementedException();
                    }
                }
            }
        }

        /// <summary>
        /// Undo the command
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            // All geometry, interface, element-type, condition, monitor, selection and layer
            // collections are handed to UndoAndLink, so every entry recorded under the stamp is
            // rolled back. The scene is redrawn afterwards.
            UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids,
                DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.GmInterfaces3d, DataCenter.Instance.ElementTypes, DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmMonitors, DataCenter.Instance.AmSelections, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Redo the command
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            // Mirrors Undo over the same collections, so redo restores whatever undo removed under
            // the stamp.
            RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids,
                DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.GmInterfaces3d, DataCenter.Instance.ElementTypes, DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmMonitors, DataCenter.Instance.AmSelections, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Create the script for the command
        /// </summary>
        /// <param name="parameter">Parameter containing the data for script</param>
        /// <returns>Created script</returns>
        public string ToScript(object parameter)
        {
            // Only the entity ids are written, not the objects, with the argument names type,
            // firstGeometry, secondGeometry and subdivide. The script is named after this class,
            // which is what ScriptManager uses to route it back here.
            if (parameter is Tuple<GeometryIntersectPairs, GmObject, GmObject, bool>)
            {
                var tuple = parameter as Tuple<GeometryIntersectPairs, GmObject, GmObject, bool>;
                var intersectType = tuple.Item1;
                var firstGeometryId = tuple.Item2.Id;
                var secondGeometryId = tuple.Item3.Id;
                var subdivide = tuple.Item4;
                string args = ConvertHelper.ToStringSeparatedByComma(new object[] { intersectType, firstGeometryId, secondGeometryId, subdivide },
                    new[] { "type", "firstGeometry", "secondGeometry", "subdivide" });
                return ScriptManager.CreateScript(GetType().Name, args);
            }
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Try parsing the script
        /// </summary>
        /// <param name="args">An arguments of the script</param>
        /// <param name="result">Parsed result</param>
        /// <returns>Indicator if script was parsed properly</returns>
        public bool TryParseScript(object[] args, out object result)
        {
            // Exactly four arguments are expected in the order written by ToScript. Any other
            // count, or any failing step, returns false with result null.
            result = null;
            //type (0),firstGeometry (1), secondGeometry (2), subdivide (3);
            if (args.Length == 4)
            {
                GeometryIntersectPairs type;
                if (args[0] == null || !ParserHelper.TryParse(args[0].ToString(), out type))
                    return false;
                // The pair decides which collection each id is looked up in. For example,
                // CurveVsSolid looks up the first id among curves and the second among solids.
                GmObjectType firstGeometryType = getFirstGeometryType(type);
                GmObjectType secondGeometryType = getSecondGeometryType(type);

                int firstGeometryId = -1;
                // A null argument is not parse-checked; the id stays -1 and the lookup below
                // decides whether that passes.
                if (args[1] != null && !ParserHelper.TryParse(args[1].ToString(), out firstGeometryId))
                    return false;
                GmObject firstGeometry = null;
                if (!DataCenter.Instance.TryFindGmEntity(firstGeometryType, firstGeometryId, out firstGeometry))
                    return false;

                int secondGeometryId = -1;
                if (args[2] != null && !ParserHelper.TryParse(args[2].ToString(), out secondGeometryId))
                    return false;
                GmObject secondGeometry = null;
                if (!DataCenter.Instance.TryFindGmEntity(secondGeometryType, secondGeometryId, out secondGeometry))
                    return false;

                // Unlike the ids, a null subdivide argument is rejected outright.
                bool subdivide = false;
                if (args[3] == null || !ParserHelper.TryParse(args[3].ToString(), out subdivide))
                    return false;
                // The tuple matches the DoExecute branch that hands script input to processScript.
                result = new Tuple<GeometryIntersectPairs, GmObject, GmObject, bool>(type, firstGeometry, secondGeometry, subdivide);
                return true;
            }
            return false;
        }

        #region Private methods

        /// <summary>
        /// Only FirstGeometry decides which prompt is shown, so with both slots set the
        /// second-geometry prompt stays. The collection panel is switched to the entity kind that
        /// is expected next.
        /// </summary>
        private void updatePrompt()
        {
            if (FirstGeometry == null)
            {
                switch (IntersectPair)
                {
                    case GeometryIntersectPairs.CurveVsCurve:
                    case GeometryIntersectPairs.CurveVsSurface:
                    case GeometryIntersectPairs.CurveVsSolid:
                        PreWindowManager.Instance.CollectionVM.ShowContent(Collections.EntityDataTypes.GmCurve);
                        ShowPrompt(_selectFirstCurvePrompt);
                        break;
                    case GeometryIntersectPairs.SurfaceVsSurface:
                    case GeometryIntersectPairs.SurfaceVsSolid:
                        PreWindowManager.Instance.CollectionVM.ShowContent(Collections.EntityDataTypes.GmSurface);
                        ShowPrompt(_selectFirstSurfacePrompt);
                        break;
                    case GeometryIntersectPairs.SolidVsSolid:
                        PreWindowManager.Instance.CollectionVM.ShowContent(Collections.EntityDataTypes.GmSolid);
                        ShowPrompt(_selectFirstSolidPrompt);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (IntersectPair)
                {
                    case GeometryIntersectPairs.CurveVsCurve:
                        PreWindowManager.Instance.CollectionVM.ShowContent(Collections.EntityDataTypes.GmCurve);
                        ShowPrompt(_selectSecondCurvePrompt);
                        break;
                    case GeometryIntersectPairs.CurveVsSurface:
                    case GeometryIntersectPairs.SurfaceVsSurface:
                        PreWindowManager.Instance.CollectionVM.ShowContent(Collections.EntityDataTypes.GmSurface);
                        ShowPrompt(_selectSecondSurfacePrompt);
                        break;
                    case GeometryIntersectPairs.CurveVsSolid:
                    case GeometryIntersectPairs.SurfaceVsSolid:
                    case GeometryIntersectPairs.SolidVsSolid:
                        PreWindowManager.Instance.CollectionVM.ShowContent(Collections.EntityDataTypes.GmSolid);
                        ShowPrompt(_selectSecondSolidPrompt);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the kind named first in the pair; for example, SurfaceVsSolid gives Surface.
        /// Unknown pairs throw NotImplementedException.
        /// </summary>
        private GmObjectType getFirstGeometryType(GeometryIntersectPairs intersectPair)
        {
            switch (intersectPair)
            {
                case GeometryIntersectPairs.CurveVsCurve:
                case GeometryIntersectPairs.CurveVsSurface:
                case GeometryIntersectPairs.CurveVsSolid:
                    return GmObjectType.Curve;
                case GeometryIntersectPairs.SurfaceVsSurface:
                case GeometryIntersectPairs.SurfaceVsSolid:
                    return GmObjectType.Surface;
                case GeometryIntersectPairs.SolidVsSolid:
                    return GmObjectType.Solid;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns the kind named second in the pair; for example, CurveVsSurface gives Surface.
        /// Unknown pairs throw NotImplementedException.
        /// </summary>
        private GmObjectType getSecondGeometryType(GeometryIntersectPairs intersectPair)
        {
            switch (intersectPair)
            {
                case GeometryIntersectPairs.CurveVsCurve:
                    return GmObjectType.Curve;
                case GeometryIntersectPairs.CurveVsSurface:
                case GeometryIntersectPairs.SurfaceVsSurface:
                    return GmObjectType.Surface;
                case GeometryIntersectPairs.CurveVsSolid:
                case GeometryIntersectPairs.SurfaceVsSolid:
                case GeometryIntersectPairs.SolidVsSolid:
                    return GmObjectType.Solid;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Creates data-center entities from the intersection and records a script line. The
        /// boolean passed to each Add is true exactly when a stamp is given. newIntersections
        /// reports how many distinct geometries were created, except in the subdivide branch, where
        /// it is set differently.
        /// </summary>
        private bool intersectGeometry(GeometryIntersectPairs pair, GmObject firstGeometry, GmObject secondGeometry, bool subdivide, CommandStamp stamp, out int newIntersections)
        {
            newIntersections = 0;
            object intersection;
            // False is returned, and no script entry is recorded, when there is no intersection at
            // all or the pair is unsupported. An empty result still returns true.
            if (!CcIntersection.GeometryGeometry(firstGeometry.CcGeometry, secondGeometry.CcGeometry, out intersection))
                return false;
            // A set of the created geometry objects; its Count becomes newIntersections in the
            // non-subdividing cases.
            HashSet<CcGeometryBase> ccGeometry = new HashSet<CcGeometryBase>();

            switch (pair)
            {
                case GeometryIntersectPairs.CurveVsCurve:
                    // Without subdivision, one point is stored per parameter on the first curve.
                    // Item2, the parameters on the second curve, is not used here.
                    var intersectionValues = intersection as Tuple<IEnumerable<double>, IEnumerable<double>>;
                    if (!subdivide)
                    {
                        foreach (var tpar in intersectionValues.Item1)
                        {
                            var point = new GmPoint((firstGeometry.CcGeometry as CcCurve).PointAt(tpar));
                            DataCenter.Instance.GmPoints.Add(point, stamp != null, stamp);
                            ccGeometry.Add(point.CcGeometry);
                        }
                        newIntersections = ccGeometry.Count;
                    }
                    else
                    {
                        // Subdivision runs only when both entities are GmSimpleCurve. Otherwise
                        // nothing is created, newIntersections stays 0, and the method still goes
                        // on to record the script and return true.
                        var curve1 = firstGeometry as GmSimpleCurve;
                        if (curve1 != null)
                        {
                            var curve2 = secondGeometry as GmSimpleCurve;
                            if (curve2 != null)
                            {
                                // Splits a curve at every intersection parameter, one after
                                // another, and returns the vertices of all pieces. The split
                                // creates and records its entities under the given stamp.
                                Func<GmSimpleCurve, IEnumerable<double>, HashSet<GmPoint>> getSimpleCurveIntersections = (GmSimpleCurve curve, IEnumerable<double> tParameters) =>
                                {
                                    // Parameters are mapped to 0..1 over the curve's domain and
                                    // sorted. For example, a domain from 2 to 6 with parameters 5
                                    // and 3 gives 0.25 and 0.75.
                                    var normParams = tParameters.Select(t => (t - curve.CcCurve.Domain.T0) / curve.CcCurve.Domain.Length).OrderBy(t => t).ToList();
                                    HashSet<GmPoint> intersections = new HashSet<GmPoint>();
                                    GmCurve currentCurve = curve;
                                    for (int i = 0; i < normParams.Count; i++)
                                    {
                                        var t = normParams[i];
                                        List<GmCurve> resultPlanarCurves;
                                        if (currentCurve.Subdivide(new CcSubdivisionParameters_Curves()
                                        {
                                            Method = CcSubdivisionMethod_Curves.NormalizedParameter,
                                            NormalizedParameter = t
                                        }, false, stamp, out resultPlanarCurves))
                                        {
                                            // The next split continues on the last piece, which is
                                            // the remainder after the point just cut.
                                            currentCurve = resultPlanarCurves.Last();
                                            foreach (var c in resultPlanarCurves)
                                            {
                                                foreach (var vertex in c.AllVertices)
                                                {
                                                    // Vertices of every piece are collected; the set
                                                    // keeps each vertex object once.
                                                    intersections.Add(vertex);
                                                }
                                            }
                                            // Remaining parameters are rescaled to the remainder
                                            // piece. Continuing the example, after cutting at 0.25
                                            // the value 0.75 becomes (0.75 - 0.25) / (1 - 0.25) =
                                            // 0.667. If a split fails, no rescaling happens and
                                            // the next parameter is tried on the same curve.
                                            for (int j = i + 1; j < normParams.Count; j++)
                                            {
                                                normParams[j] = (normParams[j] - t) / (1.0 - t);
                                            }
                                        }
                                    }
                                    return intersections;
                                };
                                // Each curve is split at its own parameters: Item1 on the first
                                // curve and Item2 on the second.
                                var firstCurveInterSolutions = getSimpleCurveIntersections(curve1, intersectionValues.Item1);
                                var secondCurveInterSolutions = getSimpleCurveIntersections(curve2, intersectionValues.Item2);
                                List<GmPoint> gmPoints = new List<GmPoint>();
                                gmPoints.AddRange(firstCurveInterSolutions);
                                gmPoints.AddRange(secondCurveInterSolutions);
                                // While Collapse runs, the handler saves every geometry about to
                                // be modified into the data center under a stamp, so the change
                                // can be undone. It is unsubscribed right after Collapse.
                                CcGeometryOrganizer.GeometryIsGoingToBeModified += CcGeometryOrganizer_GeometryIsGoingToBeModified;
                                {
                                    Dictionary<CcGeometryBase, List<CcGeometryBase>> oldToCollapsedGeometry;
                                    HashSet<CcGeometryBase> uniqueGeometry;
                                    // The split vertices of both curves are passed to Collapse,
                                    // which returns a map from old geometry to collapsed geometry
                                    // and the set of unique geometry.
                                    CcGeometryOrganizer.Collapse(gmPoints.Select(p => p.CcGeometry).AsEnumerable(), out oldToCollapsedGeometry, out uniqueGeometry);
                                    CcGeometryOrganizer.GeometryIsGoingToBeModified -= CcGeometryOrganizer_GeometryIsGoingToBeModified;
                                    // All geometry touched by collapsing is gathered and
                                    // deduplicated before BrepConverter converts it, together with
                                    // the unique set, under the stamp.
                                    List<CcGeometryBase> modifiedGeometry = new List<CcGeometryBase>();
                                    foreach (var collapsedGeometry in oldToCollapsedGeometry.Values)
                                    {
                                        modifiedGeometry.AddRange(collapsedGeometry);
                                    }
                                    BrepConverter.ConvertAfterCollapsing(modifiedGeometry.Distinct(), uniqueGeometry, stamp);
                                    // Here the count is the number of parameters on the first
                                    // curve, not the number of vertices created.
                                    newIntersections = intersectionValues.Item1.Count();
                                }
                            }
                        }
                    }
                    break;
                case GeometryIntersectPairs.CurveVsSurface:
                    // Every solution that is not a point is cast as an overlap between T1 and T2
                    // and stored as a trimmed curve.
                    var xsection = intersection as Tuple<IEnumerable<CcCurveIntersection>, IEnumerable<CcSurfaceIntersection>>;
                    foreach (var sol in xsection.Item1)
                    {
                        if (sol is CcCurveIntersection_Point)
                        {
                            var point = new GmPoint(sol.IntersectedCurve.PointAt((sol as CcCurveIntersection_Point).T));
                            DataCenter.Instance.GmPoints.Add(point, stamp != null, stamp);
                            ccGeometry.Add(point.CcGeometry);
                        }
                        else
                        {
                            var solution = sol as CcCurveIntersection_Curve;
                            var trimmedCurve = sol.IntersectedCurve.GetTrimmed(solution.T1, solution.T2);
                            if (trimmedCurve != null)
                            {
                                GmCurve newCurve = null;
                                // Simple curves become GmSimpleCurve; anything else is cast to
                                // CcCompoundCurve for GmCompoundCurve.
                                if (trimmedCurve is CcSimpleCurve)
                                {
                                    // The curve is created without a stamp; it is recorded for
                                    // undo when it is added to GmCurves below.
                                    newCurve = GmSimpleCurve.Create(trimmedCurve as CcSimpleCurve, null as string, null as CommandStamp);
                                }
                                else
                                {
                                    newCurve = GmCompoundCurve.Create(trimmedCurve as CcCompoundCurve, null as string, null as CommandStamp);
                                }
                                if (newCurve != null)
                                {
                                    DataCenter.Instance.GmCurves.Add(newCurve, stamp != null, stamp);
                                    ccGeometry.Add(newCurve.CcGeometry);
                                }
                            }
                        }
                    }
                    newIntersections = ccGeometry.Count;
                    break;
                case GeometryIntersectPairs.SurfaceVsSurface:
                    // Solutions that are neither points, curves nor surfaces are skipped.
                    // Surfaces, unlike the curves, get the stamp already at creation.
                    var xsurface = intersection as Tuple<IEnumerable<CcSurfaceIntersection>, IEnumerable<CcSurfaceIntersection>>;
                    foreach (var sol in xsurface.Item1)
                    {
                        if (sol is CcSurfaceIntersection_Point)
                        {
                            var point = new GmPoint((sol as CcSurfaceIntersection_Point).ResultIntersection);
                            DataCenter.Instance.GmPoints.Add(point, stamp != null, stamp);
                            ccGeometry.Add(point.CcGeometry);
                        }
                        else if (sol is CcSurfaceIntersection_Curve)
                        {
                            var trimmedCurve = (sol as CcSurfaceIntersection_Curve).ResultCurveIntersection.TrimmedCurve;
                            if (trimmedCurve != null)
                            {
                                GmCurve newCurve = null;
                                if (trimmedCurve is CcSimpleCurve)
                                {
                                    newCurve = GmSimpleCurve.Create(trimmedCurve as CcSimpleCurve, null as string, null as CommandStamp);
                                }
                                else
                                {
                                    newCurve = GmCompoundCurve.Create(trimmedCurve as CcCompoundCurve, null as string, null as CommandStamp);
                                }
                                if (newCurve != null)
                                {
                                    DataCenter.Instance.GmCurves.Add(newCurve, stamp != null, stamp);
                                    ccGeometry.Add(newCurve.CcGeometry);
                                }
                            }
                        }
                        else if (sol is CcSurfaceIntersection_Surface)
                        {
                            var trimmedSurface = (sol as CcSurfaceIntersection_Surface).ResultSurface;
                            if (trimmedSurface != null)
                            {
                                GmSurface newSurface = GmSurface.Create(trimmedSurface, null as string, stamp);
                                if (newSurface != null)
                                {
                                    DataCenter.Instance.GmSurfaces.Add(newSurface, stamp != null, stamp);
                                    ccGeometry.Add(newSurface.CcGeometry);
                                }
                            }
                        }
                    }
                    newIntersections = ccGeometry.Count;
                    break;
                case GeometryIntersectPairs.CurveVsSolid:
                    // Handled like CurveVsSurface; only the curve-side solutions in Item1 are
                    // turned into points and trimmed curves.
                    foreach (var sol in (intersection as Tuple<IEnumerable<CcCurveIntersection>, IEnumerable<CcSolidIntersection>>).Item1)
                    {
                        if (sol is CcCurveIntersection_Point)
                        {
                            var point = new GmPoint(sol.IntersectedCurve.PointAt((sol as CcCurveIntersection_Point).T));
                            DataCenter.Instance.GmPoints.Add(point, stamp != null, stamp);
                            ccGeometry.Add(point.CcGeometry);
                        }
                        else
                        {
                            var solution = sol as CcCurveIntersection_Curve;
                            var trimmedCurve = sol.IntersectedCurve.GetTrimmed(solution.T1, solution.T2);
                            if (trimmedCurve != null)
                            {
                                GmCurve newCurve = null;
                                if (trimmedCurve is CcSimpleCurve)
                                {
                                    newCurve = GmSimpleCurve.Create(trimmedCurve as CcSimpleCurve, null as string, null as CommandStamp);
                                }
                                else
                                {
                                    newCurve = GmCompoundCurve.Create(trimmedCurve as CcCompoundCurve, null as string, null as CommandStamp);
                                }
                                if (newCurve != null)
                                {
                                    DataCenter.Instance.GmCurves.Add(newCurve, stamp != null, stamp);
                                    ccGeometry.Add(newCurve.CcGeometry);
                                }
                            }
                        }
                    }
                    newIntersections = ccGeometry.Count;
                    break;
                // These pairs return false before any script line is recorded, so Apply reports
                // that no intersection was found.
                case GeometryIntersectPairs.SurfaceVsSolid:
                    return false;
                case GeometryIntersectPairs.SolidVsSolid:
                    return false;
                default:
                    // An unnamed pair value reaches here with a count of 0 and is still recorded
                    // in the script history.
                    break;
            }
            // Script replays also pass through here, so each replayed intersection is appended to
            // the history as well.
            string s = ToScript(new Tuple<GeometryIntersectPairs, GmObject, GmObject, bool>(pair, firstGeometry, secondGeometry, subdivide));
            ScriptManager.Instance.ScriptHistory.AddScript(s, true);
            RaiseForceToRedraw();
            return true;
        }

        /// <summary>
        /// Uses the script-execution stamp when one is set, and otherwise the stamp of the active
        /// interactive command, so the saved geometry belongs to the same undo step as the
        /// intersection that changed it.
        /// </summary>
        private static void CcGeometryOrganizer_GeometryIsGoingToBeModified(IEnumerable<CcGeometryBase> geometryCollection)
        {
            DataCenter.Instance.SaveCcGeometryObjects(geometryCollection, AtenaStudio.Preprocessor.Settings.ActiveState.StampOfScriptExecuteCommand ?? AtenaStudio.Preprocessor.Settings.ActiveState.ActiveInteractiveCommand.Stamp);
        }

        #endregion

        #endregion
    }
}
