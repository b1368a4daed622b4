/*
 * Splits one surface into parts between two opposite curves on it, either interactively or from a
 * script or typed Ids. DoExecute chooses the route from its parameter: an empty parameter starts
 * an interactive session, a string is read as an Id, and a tuple runs the subdivision at once. The
 * session has two phases, choosing the surface and then choosing the curves. Selection changes
 * fill the shared SurfaceToSubdivide, FirstCurve and SecondCurve fields, and UpdateDBO redraws the
 * preview from them. Apply and the script route both finish in subdivideSurface, which writes the
 * script line for the operation when it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command to subdivide a surface into several smaller parts.
    /// </summary>
    public sealed class SurfaceSubdivideCommand : CADCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance; the constructor is private, so Instance is the only way to reach
        /// the command.
        /// </summary>
        private static readonly SurfaceSubdivideCommand _instance = new SurfaceSubdivideCommand();

        /// <summary>
        /// Initializes a new instance of the <see cref="SurfaceSubdivideCommand"/> class.
        /// </summary>
        private SurfaceSubdivideCommand()
            : base("Surface subdivide")
        {
            // Shown as an info message by start() when an interactive session begins.
            _startInformation = "Start subdividing surface...";
        }

        public static SurfaceSubdivideCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Preview buffers that start() adds to DBOs; UpdateDBO refills them with subdivision
        /// points and curves, or clears them when there is nothing to show.
        /// </summary>
        private PointDBO _currentPointDBO = new PointDBO();
        private CurveDBO _currentCurveDBO = new CurveDBO();
        /// <summary>
        /// Set during the surface phase from the selection or a typed Id; the curve-phase select
        /// predicate rejects every curve while this is null.
        /// </summary>
        public GmSurface SurfaceToSubdivide;

        /// <summary>
        /// FirstCurve and SecondCurve are the opposite curves that bound the subdivision; the
        /// preview curves and Apply both need the two of them set.
        /// </summary>
        public GmSimpleCurve FirstCurve;

        public GmSimpleCurve SecondCurve;

        /// <summary>
        /// Number of parts; it sets both the preview point locations on each curve and the count
        /// passed to Subdivide.
        /// </summary>
        public int Divisions = 2;

        /// <summary>
        /// Decides how ReactOnSelectionChange, typed Ids, Escape and UpdateDBO read the current
        /// state.
        /// </summary>
        public SurfaceSubdividePhases Phase;

        public event Action SelectingSurfaceStarted;

        public event Action SelectingCurvesStarted;

        /// <summary>
        /// A null or whitespace parameter is caught by the first test, so a blank string starts a
        /// session instead of reaching processCmdLine; any type other than a string or the
        /// four-item tuple throws.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter == null || String.IsNullOrWhiteSpace(parameter.ToString()))
            {
                this.start();
            }
            else if (parameter is string param)
            {
                processCmdLine(param);
            }
            else if (parameter is Tuple<GmSurface, GmSimpleCurve, GmSimpleCurve, int> paramSet)
            {
                processScript(paramSet);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Each Escape undoes one step. In the curve phase it first drops both curves, and a second
        /// press drops the surface and returns to the surface phase. In the surface phase it drops
        /// the surface, or exits when no surface is chosen.
        /// </summary>
        public override void Escape()
        {
            if (Phase == SurfaceSubdividePhases.SelectingOppositeCurves)
            {
                if (FirstCurve != null || SecondCurve != null)
                {
                    // Unselect runs inside DontReactOnSelectionChange, and the fields are then
                    // reset here directly.
                    this.DontReactOnSelectionChange = true;
                    FirstCurve?.Unselect();
                    SecondCurve?.Unselect();
                    this.DontReactOnSelectionChange = false;
                    FirstCurve = null;
                    SecondCurve = null;
                    // Both curves are now null, so UpdateDBO clears the point and curve previews.
                    this.UpdateDBO();
                }
                else
                {
                    if (SurfaceToSubdivide != null)
                    {
                        this.DontReactOnSelectionChange = true;
                        SurfaceToSubdivide.Unselect();
                        this.DontReactOnSelectionChange = false;
                        SurfaceToSubdivide = null;
                    }
                    // Restarting the surface phase resets selection filters, the predicate and the
                    // selection limit of one.
                    this.StartSelectingSurface();
                }
            }
            else if (Phase is SurfaceSubdividePhases.SelectingSurface)
            {
                if (SurfaceToSubdivide != null )
                {
                    this.DontReactOnSelectionChange = true;
                    SurfaceToSubdivide.Unselect();
                    this.DontReactOnSelectionChange = false;
                    SurfaceToSubdivide = null;
                    this.UpdateDBO();
                }
                else
                {
                    this.Exit();
                }
            }

            // Raised in every branch, including after Exit.
            RaiseWasEscaped();
            RaiseForceToRedraw();
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// A fresh stamp groups everything Subdivide creates under one undo step. On failure all
        /// fields stay set, so the user can change the selection or Divisions and apply again.
        /// </summary>
        public override void Apply()
        {
            NewStamp();
            if (subdivideSurface(SurfaceToSubdivide, FirstCurve, SecondCurve, Divisions, true, Stamp))
            {
                // Reads SurfaceToSubdivide before the field is cleared below; moving the clearing
                // earlier would make this line fail on null.
                MessageCenter.Instance.SuccessMessage($"Surface Id={SurfaceToSubdivide.Id} was subdivided to {Divisions} parts.");
                SendUndoSaved(this);

                FirstCurve = null;
                SecondCurve = null;
                SurfaceToSubdivide = null;

                // After a success the selection is cleared and the surface phase starts again, so
                // several surfaces can be split in one session.
                this.RaiseUnselectAll(null);

                this.RaiseWasApplied();
                this.StartSelectingSurface();
            }
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void ReactOnSelectionChange()
        {
            base.ReactOnSelectionChange();

            // Exactly one selected surface moves the session on to the curve phase at once; any
            // other count leaves no surface chosen.
            if (Phase is SurfaceSubdividePhases.SelectingSurface)
            {
                if (DataCenter.Instance.SelectedGmSurfaces.Count() == 1)
                {
                    SurfaceToSubdivide = DataCenter.Instance.SelectedGmSurfaces.First();
                    this.StartSelectingOppositeCurves();
                }
                else
                {
                    SurfaceToSubdivide = null;
                }
            }
            else if (Phase == SurfaceSubdividePhases.SelectingOppositeCurves)
            {
                if (DataCenter.Instance.SelectedGmCurves.Count() == 2)
                {
                    // The as cast yields null for a curve that is not a GmSimpleCurve, so such a
                    // pick leaves that field empty.
                    FirstCurve = DataCenter.Instance.SelectedGmCurves.First() as GmSimpleCurve;
                    SecondCurve = DataCenter.Instance.SelectedGmCurves.Last() as GmSimpleCurve;
                }
                else if (DataCenter.Instance.SelectedGmCurves.Count() == 1)
                {
                    FirstCurve = DataCenter.Instance.SelectedGmCurves.First() as GmSimpleCurve;
                    SecondCurve = null;
                }
                else if (DataCenter.Instance.SelectedGmCurves.Count() == 3)
                {
                    FirstCurve = DataCenter.Instance.SelectedGmCurves.ElementAt(1) as GmSimpleCurve;
                    SecondCurve = DataCenter.Instance.SelectedGmCurves.ElementAt(2) as GmSimpleCurve;
                    DataCenter.Instance.SelectedGmCurves.ElementAt(0).Unselect();
                    if (SurfaceToSubdivide != null)
                    {
                        SurfaceToSubdivide.Select();
                    }
                }
                else
                {
                    // Zero or more than three curves clear the pair.
                    FirstCurve = null;
                    SecondCurve = null;
                }
            }

            // Runs in both phases, so the preview always matches the fields just set.
            UpdateDBO();
            RaiseGeometrySelectionWasChanged();
        }


        /// <summary>
        /// Builds the preview only in the curve phase. Each chosen curve gives its division points.
        /// The subdivision curves across the surface are added only when both curves are set. For
        /// example, with Divisions = 3 and only FirstCurve set, only that curve's points are drawn.
        /// In any other case both buffers are cleared.
        /// </summary>
        public void UpdateDBO()
        {
            PointBOData currentPointBOData = null;
            CurveBOData currentCurveBOData = null;

            if (Phase == SurfaceSubdividePhases.SelectingOppositeCurves)
            {
                if (FirstCurve != null || SecondCurve != null)
                {
                    var points = new List<CcPoint3d>();

                    if (FirstCurve != null)
                    {
                        // The same Divisions value feeds both curves, so their point counts match
                        // the parts the subdivision will make.
                        var firstCurvePoints = FirstCurve.GetSubdivisionLocations(new CcSubdivisionParameters_Curves { Divisions = Divisions, Method = CcSubdivisionMethod_Curves.Divisions });
                        if (firstCurvePoints != null)
                        {
                            points.AddRange(firstCurvePoints);
                        }
                    }

                    if (SecondCurve != null)
                    {
                        var splitCurvePoints = SecondCurve.GetSubdivisionLocations(new CcSubdivisionParameters_Curves { Divisions = Divisions, Method = CcSubdivisionMethod_Curves.Divisions });
                        if (splitCurvePoints != null)
                        {
                            points.AddRange(splitCurvePoints);
                        }
                    }

                    if (points.Count > 0)
                    {
                        var pointMesh = new CcPointMesh(points);
                        currentPointBOData = pointMesh.CreateBOData() as PointBOData;
                    }

                    List<CcSimpleCurve> curves = null;
                    if (FirstCurve != null && SecondCurve != null)
                    {
                        // Relies on SurfaceToSubdivide being set, which holds when the curve phase
                        // was entered through the surface phase or start().
                        curves = SurfaceToSubdivide.GetSubdivisionCurves(FirstCurve, SecondCurve, Divisions);
                    }

                    if (curves != null && curves.Count > 0)
                    {
                        // All subdivision curves are merged into one mesh, so the preview is a
                        // single curve buffer.
                        var curveMesh = new CcCurveMesh(curves.Select(c => c.CurveMesh));
                        currentCurveBOData = curveMesh.CreateBOData() as CurveBOData;
                    }
                }
            }

            if (currentPointBOData != null)
            {
                _currentPointDBO.UpdateBuffers(currentPointBOData);
            }
            else
            {
                _currentPointDBO.Clear();
            }

            if (currentCurveBOData != null)
            {
                _currentCurveDBO.UpdateBuffers(currentCurveBOData);
            }
            else
            {
                _currentCurveDBO.Clear();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // Passes every data collection, so whatever Subdivide and
            // TryToConvertParametrizedSurfaces added or removed under this stamp can be restored.
            this.UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.ElementTypes, DataCenter.Instance.AmConditions, DataCenter.Instance.AmMonitors, DataCenter.Instance.AmSelections, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            this.RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.ElementTypes, DataCenter.Instance.AmConditions, DataCenter.Instance.AmMonitors, DataCenter.Instance.AmSelections, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Writes the Ids of the surface and both curves plus the division count, in the order
        /// TryParseScript reads them back. For example, surface 5, curves 12 and 14 and 3 divisions
        /// give the values 5, 12, 14, 3 under the names surface, firstCurve, secondCurve and
        /// divisions.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<GmSurface, GmSimpleCurve, GmSimpleCurve, int>)
            {
                var paramSet = parameter as Tuple<GmSurface, GmSimpleCurve, GmSimpleCurve, int>;
                var parameterString = ConvertHelper.ToStringSeparatedByComma(new object[] 
                                    { paramSet.Item1.Id, paramSet.Item2.Id, paramSet.Item3.Id, paramSet.Item4 },
                                    new string[] { "surface", "firstCurve", "secondCurve", "divisions" },
                                    new bool[4]);
                return ScriptManager.CreateScript(this.GetType().Name, parameterString);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Reverses ToScript. Each argument is parsed as an int and resolved to an entity. Any
        /// failed parse or lookup shows its message and returns false with result null. An argument
        /// count other than four returns false with no message.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 4)
            {
                if (!ParserHelper.TryParse(args[0].ToString(), out int surfNum, MessageDisplayType.MLCenter))
                {
                    return false;
                }
                if (!FindHelper.TryFindEntity(surfNum, DataCenter.Instance.GmSurfaces, out GmSurface surface, MessageDisplayType.MLCenter, false))
                {
                    return false;
                }

                if (!ParserHelper.TryParse(args[1].ToString(), out int firstCurveNum, MessageDisplayType.MLCenter))
                {
                    return false;
                }
                if (!FindHelper.TryFindEntity(firstCurveNum, DataCenter.Instance.GmCurves, out GmCurve firstRawCurve, MessageDisplayType.MLCenter, false))
                {
                    return false;
                }
                // A curve that exists but is not a GmSimpleCurve is rejected with a type error,
                // because the tuple and Subdivide take only simple curves.
                if (!(firstRawCurve is GmSimpleCurve firstCurve))
                {
                    RegularMessages.ErrorNotTypeOf(firstRawCurve.ToString(), typeof(GmSimpleCurve).ToString(), MessageDisplayType.MLCenter);
                    return false;
                }

                if (!ParserHelper.TryParse(args[2].ToString(), out int secondCurveNum, MessageDisplayType.MLCenter))
                {
                    return false;
                }
                if (!FindHelper.TryFindEntity(secondCurveNum, DataCenter.Instance.GmCurves, out GmCurve secondRawCurve, MessageDisplayType.MLCenter, false))
                {
                    return false;
                }
                if (!(secondRawCurve is GmSimpleCurve secondCurve))
                {
                    RegularMessages.ErrorNotTypeOf(secondRawCurve.ToString(), typeof(GmSimpleCurve).ToString(), MessageDisplayType.MLCenter);
                    return false;
                }

                // Divisions is only parsed here; its range is not checked before subdivideSurface.
                if (!ParserHelper.TryParse(args[3].ToString(), out int divisions, MessageDisplayType.MLCenter))
                {
                    return false;
                }

                result = new Tuple<GmSurface, GmSimpleCurve, GmSimpleCurve, int>(surface, firstCurve, secondCurve, divisions);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Limits picking to a single surface. The predicate refuses any surface whose CanSubdivide
        /// fails and shows the returned reason as an error at the cursor.
        /// </summary>
        public void StartSelectingSurface()
        {
            Phase = SurfaceSubdividePhases.SelectingSurface;

            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);

            Scene.ControlMode = SceneControlMode.SelectPre;
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            ActiveState.SelectPredicate =
                delegate (IProjectEntity i)
                {
                    if (!(i as GmSurface).CanSubdivide(out string message))
                    {
                        ActiveState.CursorMessage = new Tuple<MessageType, string>(MessageType.Error, message);
                        return false;
                    }
                    return true;
                };

            SelectionManager.Instance.MaxNumberOfSelectedEntities = 1;
            UpdateDBO();
            this.SelectingSurfaceStarted?.Invoke();
        }

        /// <summary>
        /// Limits picking to curves. The predicate refuses every curve while no surface is chosen,
        /// and refuses any curve that is not a GmSimpleCurve.
        /// </summary>
        public void StartSelectingOppositeCurves()
        {
            Phase = SurfaceSubdividePhases.SelectingOppositeCurves;

            SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);

            Scene.ControlMode = SceneControlMode.SelectPre;
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            ActiveState.SelectPredicate =
                delegate (IProjectEntity i)
                {
                    if (SurfaceToSubdivide == null)
                    {
                        return false;
                    }

                    var curve = i as GmSimpleCurve;
                    if (curve == null)
                    {
                        return false;
                    }

                    // The message log is switched on so the base-curve check can record why it
                    // refused. A false result is acted on only when the log holds errors; a false
                    // result with no logged error still accepts the curve.
                    CcMessageLog.Active = true;
                    if (!SurfaceToSubdivide.CanBeBaseCurveForSubdivision(curve) && CcMessageLog.HasErrors)
                    {
                        ActiveState.CursorMessage = new Tuple<MessageType, string>(MessageType.Error, CcMessageLog.ErrorDetails());
                        return false;
                    }

                    return true;
                };

            // A limit of three lets a third pick be handled in ReactOnSelectionChange, which keeps
            // the two newest entries and drops the first.
            SelectionManager.Instance.MaxNumberOfSelectedEntities = 3;
            UpdateDBO();
            this.SelectingCurvesStarted?.Invoke();
        }

        /// <summary>
        /// Resets all three fields before the first phase and registers both preview buffers. It
        /// then opens the command settings panel. If exactly one surface is still selected after
        /// RaiseUnselectAll, the session skips straight to the curve phase.
        /// </summary>
        private void start()
        {
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();
            AtenaStudio.Preprocessor.Messaging.MessageCenter.Instance.InfoMessage(this._startInformation);

            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = false;

            FirstCurve = null;
            SecondCurve = null;
            SurfaceToSubdivide = null;

            DBOs.Add(_currentPointDBO);
            DBOs.Add(_currentCurveDBO);

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.SurfaceSubdivide);
            this.RaiseUnselectAll(DataCenter.Instance.GmSurfaces);

            if (DataCenter.Instance.SelectedGmSurfaces.Count() == 1)
            {
                SurfaceToSubdivide = DataCenter.Instance.SelectedGmSurfaces.First();
                this.StartSelectingOppositeCurves();
            }
            else
            {
                this.StartSelectingSurface();
            }
        }

        /// <summary>
        /// A typed Id that is not an int, or that matches no entity, shows a message and changes
        /// nothing.
        /// </summary>
        private void processCmdLine(string parameter)
        {
            if (!ParserHelper.TryParse(parameter, out int id, MessageDisplayType.MLCenter))
            {
                return;
            }

            if (Phase == SurfaceSubdividePhases.SelectingSurface)
            {
                if (!FindHelper.TryFindEntity(id, DataCenter.Instance.GmSurfaces, out GmSurface surface, MessageDisplayType.MLCenter, false))
                {
                    return;
                }

                // Only the unselect of the old surface runs inside the flag. The new surface is
                // selected outside it, and that selection change is what moves the session to the
                // curve phase.
                DontReactOnSelectionChange = true;
                SurfaceToSubdivide?.Unselect();
                DontReactOnSelectionChange = false;
                surface.SetSelected(true);

            }
            else
            {
                if (!FindHelper.TryFindEntity(id, DataCenter.Instance.GmCurves, out GmCurve rawCurve, MessageDisplayType.MLCenter, false))
                {
                    return;
                }
                // A curve that is not a GmSimpleCurve is skipped with no message.
                if (!(rawCurve is GmSimpleCurve curve))
                {
                    return;
                }

                // When both curves are already set, a typed Id replaces the second; when only the
                // first is set, the typed Id fills the second.
                if (FirstCurve != null)
                {
                    if (SecondCurve != null)
                    {
                        DontReactOnSelectionChange = true;
                        SecondCurve.Unselect();
                        DontReactOnSelectionChange = false;
                        SecondCurve = curve;
                    }
                    else
                    {
                        SecondCurve = curve;
                    }
                }
                else
                {
                    FirstCurve = curve;
                }
                // The typed curve is selected too, so the highlight matches the Ids held in the
                // fields.
                rawCurve.SetSelected(true);
            }
            RaiseForceToRedraw();
        }

        /// <summary>
        /// The script route has no phases or preview. It uses the script execution stamp, turns off
        /// the box through showBox = false, and ignores the result.
        /// </summary>
        private void processScript(Tuple<GmSurface, GmSimpleCurve, GmSimpleCurve, int> paramSet)
        {
            GmSurface surface = paramSet.Item1;
            GmSimpleCurve firstCurve = paramSet.Item2;
            GmSimpleCurve secondCurve = paramSet.Item3;
            int divisions = paramSet.Item4;

            subdivideSurface(surface, firstCurve, secondCurve, divisions, false, ActiveState.StampOfScriptExecuteCommand);
        }

        private bool subdivideSurface(GmSurface surface, GmSimpleCurve firstCurve, GmSimpleCurve secondCurve, int divisions, bool showBox, CommandStamp stamp)
        {
            // The demo check counts 2 * divisions; for example, 3 divisions are checked against a
            // limit of 6.
            if (!DataCenter.CheckDemoModeLimits(2 * divisions))
            {
                return false;
            }

            bool isTrimmedSurface = surface.HasTrimSurfaces;

            var oldSurface = surface;

            // Any parametrized surfaces linked to the two curves are converted first, under the
            // same stamp, so undo also reverts the conversion.
            if (!CmdHelperFunctions.TryToConvertParametrizedSurfaces(new[] { firstCurve, secondCurve }, stamp))
            {
                return false;
            }

            var tmpLayer = ActiveState.Layer;
            // The active layer is switched to the surface's layer only while Subdivide runs, and
            // restored right after it, even when Subdivide fails.
            ActiveState.Layer = surface.Layer;
            CcMessageLog.Active = true;
            var success = surface.Subdivide(firstCurve, secondCurve, divisions, showBox, stamp);
            CcMessageLog.Active = false;
            ActiveState.Layer = tmpLayer;
            // Errors logged during Subdivide cause a false result even when Subdivide itself
            // returned true, and no script is recorded.
            if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
            {
                return false;
            }


            if (success)
            {
                // oldSurface holds the reference taken before Subdivide ran, and the script line
                // is built from it and the two curves.
                var script = ToScript(new Tuple<GmSurface, GmSimpleCurve, GmSimpleCurve, int>(oldSurface, firstCurve, secondCurve, divisions));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);
            }

            RaiseForceToRedraw();

            return success;
        }
    }
}
