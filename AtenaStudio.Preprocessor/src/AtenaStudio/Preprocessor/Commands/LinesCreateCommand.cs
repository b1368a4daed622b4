/*
 * Creates straight line segments in the geometric model, either interactively or from scripts, and
 * can chain them into a closed polygon that becomes a surface. A single shared instance moves
 * between two phases: placing the start point and placing the end. The end is given as an end
 * point, as a vector from the start, or as a distance along a direction, depending on the chosen
 * method. Mouse moves go to Update, which writes the cursor position into the input points and
 * rebuilds the preview buffers. Clicks, typed text and Enter go to Apply, which resolves the
 * points, records a script line, adds the curve under a fresh stamp and makes the new end the next
 * start. Script text is parsed by TryParseScript into the tuple that processScript consumes, and
 * ToScript turns that tuple back into text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using OpenTK;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Data.Tools;
using System.Diagnostics;
using AtenaStudio.Graphics;

namespace AtenaStudio.Preprocessor.Commands
{
    using Commands = AtenaStudio.Localization.Commands;

    /// <summary>
    /// Only one object of this command exists. The entered points, the method and the chain of
    /// segments live in its fields, so they persist between runs except where startInteraction
    /// resets them.
    /// </summary>
    public sealed class LinesCreateCommand : CADCommand, IScriptable
    {
        /// <summary>
        /// This is the only instance; the private constructor prevents any others from being made.
        /// </summary>
        private static readonly LinesCreateCommand _instance = new LinesCreateCommand();
         
        /// <summary>
        /// Both prompts are formatted once, when the singleton is built, by inserting the localized
        /// start or end label into the same coordinate prompt template.
        /// </summary>
        private readonly string _locateStartPointPrompt = string.Format(RegularMessages.PointCoordsOrRelativeOrId, Commands.StartPoint);
        private readonly string _locateEndPointPrompt = string.Format(RegularMessages.PointCoordsOrRelativeOrId, Commands.EndPoint);
        private readonly string _locateVectorPrompt = RegularMessages.VectorCoordsOrId;
        private readonly string _locateDistanceAndDirectionPrompt = RegularMessages.DistanceAndDirectionCoords;
        /// <summary>
        /// The start of the segment being placed. It may hold typed coordinates, a linked model
        /// point or, after each Apply in the open-chain branch, the end of the segment just
        /// created.
        /// </summary>
        public PointExpressionsCmdData StartPoint = PointExpressionsCmdData.Zero;
        /// <summary>
        /// Its meaning depends on the method: the end point, the vector from start to end, or a
        /// direction. For a direction only its orientation matters, because Apply and the preview
        /// normalize it.
        /// </summary>
        public PointExpressionsCmdData EndVectorDirectionPoint = PointExpressionsCmdData.Zero;
        /// <summary>
        /// Used only by StartPointAndDistanceDirection. Update overwrites it with the cursor
        /// distance and drops its expression unless IsLocked is set.
        /// </summary>
        public ValueOrExpressionCmdData Distance = ValueOrExpressionCmdData.Zero;
        public string LineName;
        /// <summary>
        /// Apply sets this to the start of the first segment in a chain, and the closing segment
        /// runs back to it. Escape, closing the polygon and startInteraction reset it to null.
        /// </summary>
        public GmPoint OriginPoint; //origin point of polygon
        public bool CreateClosedPolygon; //true if user wants to close the polygon with final line
        /// <summary>
        /// Holds the segments created since OriginPoint was set. They become the edges of the
        /// surface when the polygon closes, and the surface preview in setupDBOs is built from
        /// them.
        /// </summary>
        private List<GmLineCurve> _lineSegments = new List<GmLineCurve>();
        public bool CreateSurface = true; //create surface only if polygon is closed

        private LinesCreatePhases _linesCreatePhase;
        private LinesCreateMethods _linesCreateMethod;

        /// <summary>
        /// Counts of curves and points created during one interaction, reported by Exit and zeroed
        /// by startInteraction. The point counter rises only for newly added points outside
        /// scripting.
        /// </summary>
        private int _newCurvesCount;
        private int _newPointsCount;

        /// <summary>
        /// The last confirmed location, passed by ref to the command-line and selection helpers;
        /// clicks set it before the phase advances.
        /// </summary>
        private CcPoint3d _previousPoint = CcPoint3d.Zero;

        /// <summary>
        /// Preview buffers for the surface, the lines and the point markers. startInteraction
        /// registers them in DBOs, and setupDBOs refills or clears them after each update.
        /// </summary>
        private SurfaceDBO _currentSurfaceDBO = new SurfaceDBO(); //polygon
        private CurveDBO _currentCurveDBO = new CurveDBO(); //line lines
        private PointDBO _currentPointDBO = new PointDBO();

        static LinesCreateCommand()
        {

        }

        /// <summary>
        /// The base receives the undo/redo label. The start and end format strings are filled in
        /// later by startInteraction and Exit.
        /// </summary>
        private LinesCreateCommand() : base(Commands.LinesCreateUndoRedo)
        {
            _startInformation = Commands.LinesCreateStartInformationFmt;
            _endInformation = Commands.LinesCreateEndInformationFmt;
        }

        public static LinesCreateCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Raised by StartPlacingStartPoint and StartPlacingEndPoint each time the command enters
        /// that phase, with this instance as sender.
        /// </summary>
        public static event EventHandler StartPointPlacingWasStarted;
        public static event EventHandler EndPointPlacingWasStarted;

        /// <summary>
        /// Raised whenever the coordinates of the start or end input change, whether from a mouse
        /// move, typed text or a picked point.
        /// </summary>
        public static event Action StartPointWasSet;
        public static event Action EndPointWasSet;

        /// <summary>
        /// Passed to the selection helper, so they fire when a model point is picked into the start
        /// or end input.
        /// </summary>
        public static event Action StartPointWasSelected;
        public static event Action EndPointWasSelected;

        /// <summary>
        /// Dispatches on the runtime type of the parameter. Null starts the interaction, a
        /// five-item tuple is a parsed script, a string is command-line text, a CcPoint3d is a
        /// click and a GmLineCurve comes from the settings dialog. Any other type throws
        /// NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                startInteraction();
                return;
            }
            if (parameter is Tuple<LinesCreateMethods, GmPoint, GmPoint, ValueOrExpression, string>) //script
            {
                processScript(parameter as Tuple<LinesCreateMethods, GmPoint, GmPoint, ValueOrExpression, string>);
            }
            else if (parameter is string) //command line
            {
                processCommandLine(parameter as string);
            }
            else if (parameter is CcPoint3d) //mouse click
            {
                // The clicked coordinate itself is not passed on. processMouseClick uses the
                // locations that Update already wrote into StartPoint or EndVectorDirectionPoint.
                processMouseClick();
            }
            else if (parameter is GmLineCurve) //dialog settings
            {
                // The dialog supplies a finished curve, so no point resolution or phase handling
                // runs; addLine scripts it, stores it and exits.
                addLine(parameter as GmLineCurve);
            }
            else
            {
                throw new NotImplementedException();
            }
        }


        /// <summary>
        /// Reports how many curves and points were created by formatting them into the end message;
        /// the message is suppressed while a script runs.
        /// </summary>
        public override void Exit()
        {
            if (!ActiveState.Scripting)
            {
                MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, _newCurvesCount, _newPointsCount));
            }
            base.Exit();
        }


        /// <summary>
        /// In the end phase, Escape drops the polygon chain and lets the helper reset the inputs
        /// and return to StartPlacingStartPoint, so the command stays active. In the start phase it
        /// leaves the command.
        /// </summary>
        public override void Escape()
        {
            if (_linesCreatePhase == LinesCreatePhases.PlacingEndPoint)
            {
                OriginPoint = null;
                _lineSegments.Clear();
                CmdHelperFunctions.ReactOnEscape(this, StartPoint, EndVectorDirectionPoint, EndPointWasSet,
                    StartPlacingStartPoint, () => RaiseWasEscaped());
            }
            else
            {
                Exit();
            }
        }

        /// <summary>
        /// The point whose pick toggle was pressed last (StartPoint or EndVectorDirectionPoint).
        /// </summary>
        public PointExpressionsCmdData PickedPoint;

        /// <summary>
        /// A point clicked while a pick toggle is pressed becomes the point of that toggle, in
        /// either phase.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            // Selection changes are ignored while the command selects or unselects points itself,
            // because Apply raises DontReactOnSelectionChange around those calls, and also when no
            // pick toggle is active.
            if (DontReactOnSelectionChange || !IsSelectingCoordinates)
                return;

            // Only a focused GmPoint can be picked; focusing any other entity type leaves the
            // inputs unchanged.
            if (!(AtenaStudio.Preprocessor.Graphics.SelectionManager.Instance.LastFocusedEntity is GmPoint p))
                return;

            // This is a reference comparison, so any PickedPoint other than StartPoint, including
            // null, sends the pick to the end input.
            if (PickedPoint == StartPoint)
                CmdHelperFunctions.ReactOnSelectionChange(this, ref _previousPoint, p, StartPoint, StartPointWasSet, null, StartPointWasSelected);
            else
                CmdHelperFunctions.ReactOnSelectionChange(this, ref _previousPoint, p, EndVectorDirectionPoint, EndPointWasSet, null, EndPointWasSelected);
        }

        /// <summary>
        /// Runs after each mouse move. It returns early while coordinates are being picked, so the
        /// cursor cannot overwrite a point chosen with a pick toggle. A focused model point takes
        /// precedence over the raw cursor position.
        /// </summary>
        public override void Update()
        {
            if (IsSelectingCoordinates)
            {
                return;
            }

            // If a model point is focused, its location is used as the snapped target in every
            // branch below.
            GmPoint point = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
            if (_linesCreatePhase == LinesCreatePhases.PlacingStartPoint)
            {
                CmdHelperFunctions.UpdatePointAfterMouseMove(this, point, StartPoint, StartPointWasSet);
            }
            else if (_linesCreatePhase == LinesCreatePhases.PlacingEndPoint)
            {
                switch (_linesCreateMethod)
                {
                    case LinesCreateMethods.StartAndEndPoint:
                        {
                            CmdHelperFunctions.UpdatePointAfterMouseMove(this, point, EndVectorDirectionPoint, EndPointWasSet);
                        }
                        break;

                    case LinesCreateMethods.StartAndVector:
                        {
                            // The vector is the target minus the start. For example, start (1,2,0)
                            // and cursor (4,6,0) give (3,4,0). Only unlocked coordinates are
                            // overwritten, and the link to a model point is dropped because a
                            // vector is not a point.
                            var v = (point != null ? point.Location : ActiveState.PointUnderCursor) - StartPoint.Location;
                            CmdHelperFunctions.SetOnlyUnfixedCoordinates(EndVectorDirectionPoint, (CcPoint3d)v);
                            EndVectorDirectionPoint.GmPoint = null;
                            EndPointWasSet?.Invoke();
                        }
                        break;

                    case LinesCreateMethods.StartPointAndDistanceDirection:
                        {

                            // The direction is stored as a unit vector and the length is stored
                            // separately. For example, start (0,0,0) and cursor (3,4,0) store
                            // direction (0.6,0.8,0) and distance 5.
                            CcPoint3d p = point != null ? point.Location : ActiveState.PointUnderCursor;
                            CcVector3d v = (p - StartPoint.Location).ToUnitVector();
                            double len = (p - StartPoint.Location).Length;
                            CmdHelperFunctions.SetOnlyUnfixedCoordinates(EndVectorDirectionPoint, (CcPoint3d)v);
                            EndVectorDirectionPoint.GmPoint = null;

                            // A locked distance keeps its typed value or expression, so only the
                            // direction follows the cursor.
                            if (!Distance.IsLocked)
                            {
                                Distance.Value = len;
                                Distance.ExpressionObject = null;
                            }

                            EndPointWasSet?.Invoke();
                        }
                        break;
                }
            }

            // The preview is rebuilt after every update in both phases, and listeners are then
            // told to redraw.
            setupDBOs();
            RaiseWasUpdated();
        }

        /// <summary>
        /// In the start phase, Apply only advances to the end phase. Otherwise it takes a fresh
        /// stamp, resolves both inputs to model points, computes the actual end of the line from
        /// the method, and then either closes the polygon or adds one segment and chains onward.
        /// </summary>
        public override void Apply()
        {
            if (LinesCreatePhase == LinesCreatePhases.PlacingStartPoint)
            {
                StartPlacingEndPoint();
                return;
            }
            // A new stamp per Apply groups the points, curve and any surface created here into one
            // undo step.
            NewStamp();
            GmPoint startPoint;
            bool start = StartPoint.TryFindOrCreateGmPoint(Stamp, true, out startPoint);
            GmPoint endPoint;
            bool end = EndVectorDirectionPoint.TryFindOrCreateGmPoint(Stamp, true, out endPoint);
            // The non-short-circuit & makes both resolve attempts run. If either fails, no
            // geometry is created and only RaiseWasApplied fires.
            if (start & end)
            {
                GmPoint endOfLine = null;
                switch (_linesCreateMethod)
                {
                    case LinesCreateMethods.StartAndEndPoint:
                        endOfLine = endPoint;
                        break;

                    case LinesCreateMethods.StartAndVector:
                        // The end is the start plus the vector, added coordinate by coordinate as
                        // values or expressions. The new point has no name or stamp yet.
                        endOfLine = new GmPoint(startPoint.ValuesOrExpressions + endPoint.ValuesOrExpressions, true, null, null);
                        break;

                    case LinesCreateMethods.StartPointAndDistanceDirection:
                        // A zero direction cannot be normalized and a zero distance would give a
                        // zero-length segment, so both cases stop here with an error and skip
                        // RaiseWasApplied.
                        if (endPoint.Location.IsZero)
                        {
                            MessageCenter.Instance.ErrorMessage("Direction vector cannot be zero");
                            return;
                        }
                        if (Distance.Result == 0.0)
                        {
                            MessageCenter.Instance.ErrorMessage("Distance cannot be zero");
                            return;
                        }
                        CcVector3d unit = ((CcVector3d)endPoint.Location).ToUnitVector();

                        // For example, start (1,0,0), direction (0,2,0) and distance 3 give the
                        // unit vector (0,1,0) and the end (1,3,0).
                        endOfLine = new GmPoint(startPoint.ValuesOrExpressions + Distance.ValueOrExpression * unit, true, null, null);
                        break;
                }

                // Id 0 marks a point that is not stored yet. Passing it by ref lets the helper
                // replace it with an existing point found at the same location.
                if (startPoint.Id == 0)
                { //start point not set yet

                    CmdHelperFunctions.JoinFoundIdenticalPoint(startPoint.Location, ref startPoint);
                }
                // When the entered end, vector or direction point is unstored, the computed end of
                // the line is offered for the same joining with an identical existing point.
                if (endPoint.Id == 0)
                {
                    CmdHelperFunctions.JoinFoundIdenticalPoint(endOfLine.Location, ref endOfLine);
                }
                // The first segment of a chain fixes the polygon origin; later segments leave it
                // unchanged.
                if (OriginPoint == null)
                {
                    OriginPoint = startPoint;
                }

                //etc. Create Closed polygon
                if (ActiveState.EnterWasPressed && CreateClosedPolygon)
                {
                    // Closing runs only on Enter with CreateClosedPolygon set. It draws a segment
                    // from OriginPoint to the current start, which is the end of the previous
                    // segment, and ignores the entered end. Because createLine appends this
                    // segment to _lineSegments, the surface receives every edge of the loop.
                    ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                    if (createLine(LinesCreateMethods.StartAndEndPoint, OriginPoint, startPoint, null, startPoint))
                    {
                        if (CreateSurface)
                        {
                            foreach (var l in _lineSegments)
                            {
                                // Each segment, including those created by earlier Apply calls
                                // under older stamps, is saved under the current stamp before it
                                // becomes a surface edge.
                                DataCenter.Instance.GmCurves.Save(l, Stamp);
                            }
                            // The message log is active only around surface creation, so the
                            // errors it collects can be reported right after. On error the batch
                            // is closed and the method returns early, leaving the chain, origin
                            // and phase as they were.
                            CcMessageLog.Active = true;
                            var surface = GmSurface.Create(_lineSegments, null, Stamp);
                            CcMessageLog.Active = false;
                            if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
                            {
                                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                                return;
                            }
                            DataCenter.Instance.GmSurfaces.Add(surface, true, Stamp);
                            // The surface is also recorded as a surfaces-by-edges script inside
                            // the same batch, using the segments, the surface name and the surface
                            // id.
                            var surfaceScript = SurfacesByEdgesCreateCommand.Instance.ToScript(Tuple.Create(_lineSegments.AsEnumerable<GmCurve>(), surface.Name, surface.Id));
                            ScriptManager.Instance.ScriptHistory.AddScript(surfaceScript, true, true);
                            RegularMessages.SuccEntityWasAdded(surface.ToString());
                        }
                    }

                    // The batch is closed whether or not the closing line was created. The chain,
                    // origin and inputs are then reset, and the command returns to the start
                    // phase.
                    ScriptManager.Instance.ScriptHistory.EndBatchScript();

                    SendUndoAdded(this);
                    _lineSegments.Clear();

                    OriginPoint = null;

                    StartPoint.SetAsZero();
                    EndVectorDirectionPoint.SetAsZero();
                    EndVectorDirectionPoint.UnlockAll();
                    StartPoint.UnlockAll();
                    // The flag keeps ReactOnSelectionChange from treating this programmatic
                    // unselect as a user pick.
                    DontReactOnSelectionChange = true;
                    startPoint.Unselect();
                    DontReactOnSelectionChange = false;
                    StartPlacingStartPoint();
                }
                else
                {
                    // This exact zero check applies only to an open chain; createLine repeats the
                    // check with an epsilon comparison before anything is added.
                    if ((startPoint.Location - endOfLine.Location).IsZero)
                    {
                        MessageBoxStd.Show(MessageType.Error, "Zero-length line segment", "Zero-length line segment cannot be created.");
                        return;
                    }

                    // If the end of the line is already stored, because it was entered by id or
                    // joined to an existing point, the script records a plain start-and-end line
                    // to it. Otherwise the script keeps the method together with the entered
                    // vector or direction and the distance.
                    if (endOfLine.Id > 0)
                    { //point is created
                        if (!createLine(LinesCreateMethods.StartAndEndPoint, startPoint, endOfLine, null, endOfLine, LineName))
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (!createLine(_linesCreateMethod, startPoint, endPoint, Distance.ValueOrExpression, endOfLine, LineName))
                        {
                            return;
                        }
                    }

                    // The undo entry is sent only after the segment was created; each early return
                    // above skips it.
                    SendUndoAdded(this);

                    // The flag suppresses selection reactions while the old start is unselected
                    // and the new end is selected.
                    DontReactOnSelectionChange = true;
                    startPoint.Unselect();
                    endOfLine.Select();
                    DontReactOnSelectionChange = false;

                    // The end of the line becomes the next start and the end input loses its
                    // model-point link, so each later Apply adds a segment connected to the
                    // previous one.
                    StartPoint.SetGmPoint(endOfLine);
                    EndVectorDirectionPoint.GmPoint = null;


                    // The start-phase case returned at the top, so this normally redraws; the
                    // other branch would move the command on to end placement.
                    if (_linesCreatePhase == LinesCreatePhases.PlacingStartPoint)
                    {
                        StartPlacingEndPoint();
                    }
                    else
                    {
                        RaiseForceToRedraw();
                    }
                }
            }
            // This also fires when point resolution failed or after the polygon closed, but not
            // after any of the early error returns above.
            RaiseWasApplied();
        }

        /// <summary>
        /// Resets all inputs, locks, the chain, the reference point and the counters. It then
        /// registers the three preview buffers, opens the settings panel and the curves collection,
        /// unmarks everything and enters the start phase.
        /// </summary>
        protected override void startInteraction()
        {
            base.startInteraction();
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();
            MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation,
                string.Format("{0}, {1}", Commands.EnterToConfirm, Commands.EscapeToLeave)));

            StartPoint.SetAsZero();
            EndVectorDirectionPoint.SetAsZero();
            Distance.SetZero();
            StartPoint.UnlockAll();
            EndVectorDirectionPoint.UnlockAll();
            Distance.IsLocked = false;

            _lineSegments.Clear();
            OriginPoint = null;

            _previousPoint = CcPoint3d.Zero;

            _newCurvesCount = 0;
            _newPointsCount = 0;

            // The preview draws its own point markers, so the generic cursor point is turned off
            // for the duration of the command.
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            ActiveState.DrawPointUnderCursor = false;

            //add my dbos
            DBOs.Add(_currentSurfaceDBO);
            // The three preview buffers join the drawable list; setupDBOs later refills or clears
            // each of them.
            DBOs.Add(_currentCurveDBO);
            DBOs.Add(_currentPointDBO);

            //show normal dialog
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.LinesCreate);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmCurve);

            //unmark all and go to init state
            RaiseUnmarkedAll();
            StartPlacingStartPoint();
        }

        /// <summary>
        /// Typed coordinates, a relative entry or an id set the point of the current phase, as a
        /// click does (the end phase takes a vector, or a distance before the direction, by the
        /// method); Apply moves on to the end point or creates the line.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            bool start = _linesCreatePhase == LinesCreatePhases.PlacingStartPoint;
            // Apply is handed to the helper as the confirm action. The distance input is passed
            // only in the end phase of the distance method, and null is passed otherwise.
            CmdHelperFunctions.ReactOnCommandLine(this, text, ref _previousPoint, start ? StartPoint : EndVectorDirectionPoint,
                start ? StartPointWasSet : EndPointWasSet, Apply,
                !start && _linesCreateMethod == LinesCreateMethods.StartPointAndDistanceDirection ? Distance : null);
        }

        /// <summary>
        /// Remembers the confirmed location as the reference for later relative input. In the start
        /// phase it then advances; in the end phase it creates the segment.
        /// </summary>
        protected override void processMouseClick()
        {
            if (_linesCreatePhase == LinesCreatePhases.PlacingStartPoint)
            {
                _previousPoint = StartPoint.Location;
                StartPlacingEndPoint();
            }
            else
            {
                _previousPoint = EndVectorDirectionPoint.Location;
                Apply();
            }
        }

        /// <summary>
        /// Adds a start coordinate and a vector coordinate. With no expressions the result is a
        /// plain value, for example 2 + 3 = 5. If either operand has an expression, the result has
        /// value 0 and an expression text that joins the two parts with " + ".
        /// </summary>
        private ValueOrExpression setupVectorExpression(ValueOrExpression startExpression, ValueOrExpression vectorExpression)
        {
            if (startExpression.IsDefinedExpression || vectorExpression.IsDefinedExpression)
            {
                var e1 = startExpression.IsDefinedExpression ? startExpression.ExpressionObject.Expression : startExpression.Value.ToInvariantString();
                var e2 = vectorExpression.IsDefinedExpression ? vectorExpression.ExpressionObject.Expression : (startExpression.Value + vectorExpression.Value).ToInvariantString();
                return new ValueOrExpression(0.0, new ExpressionObject(string.Format("{0} + {1}", e1, e2), MessageDisplayType.Box));
            }
            else
            {
                return new ValueOrExpression(startExpression.Value + vectorExpression.Value, null);
            }
        }

        /// <summary>
        /// Computes start + distance × direction / directionLength for one coordinate. For example,
        /// start 1, distance 10, direction 3 and length 5 give 1 + 10·3/5 = 7. With an expression
        /// involved, the text omits the division when the length is exactly 1, since the direction
        /// is then already a unit vector.
        /// </summary>
        private ValueOrExpression setupDistanceDirectionExpression(ValueOrExpression startExpression, ValueOrExpression directionExpression, double directionLength, ValueOrExpression distanceExpression)
        {
            if (startExpression.IsDefinedExpression || directionExpression.IsDefinedExpression || distanceExpression.IsDefinedExpression)
            {
                var e1 = startExpression.IsDefinedExpression ? startExpression.ExpressionObject.Expression : startExpression.Value.ToInvariantString();
                var e2 = directionExpression.IsDefinedExpression ? directionExpression.ExpressionObject.Expression : directionExpression.Value.ToInvariantString();
                var e3 = distanceExpression.IsDefinedExpression ? distanceExpression.ExpressionObject.Expression : distanceExpression.Value.ToInvariantString();
                
                if(directionLength == 1.0)
                {
                    return new ValueOrExpression(0.0, new ExpressionObject(string.Format("{0} + ({1}) * ({2})", e1, e3, e2), MessageDisplayType.Box));
                }
                else
                {
                    return new ValueOrExpression(0.0, new ExpressionObject(string.Format("{0} + ({1}) * (({2}) / {3})", e1, e3, e2, directionLength.ToInvariantString()), MessageDisplayType.Box));
                }              
            }
            else
            {
                return new ValueOrExpression(startExpression.Value + distanceExpression.Value * directionExpression.Value / directionLength, null);
            }
        }

        /// <summary>
        /// Runs a parsed script. It records the script first and computes the end from the method,
        /// then adds or saves both points. It adds the curve unless its length is zero, and always
        /// exits. The stamp may be null when a general script runs, and then the curves are added
        /// with the flag false.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var p = parameter as Tuple<LinesCreateMethods, GmPoint, GmPoint, ValueOrExpression, string>;
            var method = p.Item1;

            //start point is asigned
            var startPoint = p.Item2;

            GmPoint endPoint = p.Item3;
            var distanceExp = p.Item4;
            string name = p.Item5;

            string script = ToScript(Tuple.Create(method, startPoint, p.Item3, p.Item4, name));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            var stamp = ActiveState.StampOfScriptExecuteCommand; //stamp can be null (execution of general script)

            GmPoint thirdPoint = null;
            switch (method)
            {
                case LinesCreateMethods.StartAndEndPoint:
                    thirdPoint = endPoint;
                    break;

                case LinesCreateMethods.StartAndVector:
                    // In the vector case the new end point takes the script name and stamp, while
                    // the distance case below creates it with neither.
                    thirdPoint = new GmPoint(startPoint.ValuesOrExpressions + endPoint.ValuesOrExpressions, true, name, stamp);
                    break;

                case LinesCreateMethods.StartPointAndDistanceDirection:
                    CcVector3d unit = ((CcVector3d)endPoint.Location).ToUnitVector();
                    thirdPoint = new GmPoint(startPoint.ValuesOrExpressions + distanceExp * unit, true, null, null);
                    break;
            }

            // Short-circuiting means a failure to add the start point also skips the end point and
            // the curve.
            if (!addOrSavePoint(startPoint, stamp) || !addOrSavePoint(thirdPoint, stamp)) return;

            GmLineCurve curve = new GmLineCurve(startPoint, thirdPoint, name, stamp);
            // A zero-length curve is reported as not placed and is never stored, but Exit still
            // runs.
            if (CcMath.IsZero(curve.Length))
            {
                RegularMessages.ErrorEntityWasNotPlaced(curve.ToString());
            }
            else
            {
                DataCenter.Instance.GmCurves.Add(curve, stamp != null, stamp);
            }

            Exit();
        }

        /// <summary>
        /// Reverts everything recorded under the stamp in the point, curve, surface, global
        /// parameter and layer collections, then forces a redraw; Redo replays the same
        /// collections.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GlobalParameters, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GlobalParameters, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Accepts the four-item tuple from addLine, which has no distance, by rewriting it into
        /// the five-item form with a null distance. The arguments are startPoint, then endPoint,
        /// vector, or distance with direction according to the method, then name if one is given.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<LinesCreateMethods, GmPoint, GmPoint, string>)
            {
                var t = parameter as Tuple<LinesCreateMethods, GmPoint, GmPoint, string>;
                parameter = Tuple.Create(t.Item1, t.Item2, t.Item3, (ValueOrExpression)null, t.Item4);
            }
            if (parameter is Tuple<LinesCreateMethods, GmPoint, GmPoint, ValueOrExpression, string>)
            {
                var p = parameter as Tuple<LinesCreateMethods, GmPoint, GmPoint, ValueOrExpression, string>;
                var method = p.Item1;
                string startPoint = ScriptHelper.CreateScriptFromGmPoint(p.Item2, true);
                string endPoint = ScriptHelper.CreateScriptFromGmPoint(p.Item3, true);
                var distanceExp = p.Item4;
                var name = p.Item5;

                // Each argument is paired with a keyword name and a flag; for point arguments the
                // flag is true when the point is not yet stored (Id 0).
                var args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { startPoint },
                    new string[] { "startPoint" },
                    new[] { p.Item2.Id == 0 });
                if (method == LinesCreateMethods.StartAndEndPoint)
                {
                    args = string.Format("{0}, {1}", args, ConvertHelper.ToStringSeparatedByComma(
                    new object[] { endPoint },
                    new string[] { "endPoint" },
                    new[] { p.Item3.Id == 0 }));
                }
                else if (method == LinesCreateMethods.StartAndVector)
                {
                    args = string.Format("{0}, {1}", args, ConvertHelper.ToStringSeparatedByComma(
                    new object[] { endPoint },
                    new string[] { "vector" },
                    new[] { p.Item3.Id == 0 }));
                }
                else if (method == LinesCreateMethods.StartPointAndDistanceDirection)
                {
                    // The distance is written as a value or expression. Its flag is false, while
                    // the direction always gets true regardless of its Id.
                    var distStr = ScriptHelper.CreateScriptFromValueOrExpression(distanceExp, false);
                    args = string.Format("{0}, {1}", args, ConvertHelper.ToStringSeparatedByComma(
                    new object[] { distStr, endPoint },
                    new string[] { "distance", "direction" },
                    new[] { false, true }));
                }

                if (name != null)
                {
                    args = string.Format("{0}, {1}", args, ConvertHelper.ToStringSeparatedByComma(
                        new object[] { name },
                        new string[] { "name" },
                        new[] { false }));
                }

                // The script command name is the class name from GetType().
                return ScriptManager.CreateScript(GetType().Name, args);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Expects exactly six positional arguments: startPoint, endPoint, vector, distance,
        /// direction and name. Any other count returns false without a message. Each point argument
        /// may be found in or created for the model.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 6)
            {
                //position
                int p = 0;

                GmPoint startPoint = null;
                string cmdName;
                if (!CommandMap.TryGetKey(nameof(LinesCreateCommand), out cmdName))
                {
                    // When the class is missing from CommandMap, execution breaks into the
                    // debugger and parsing continues with cmdName null for the messages below.
                    Debugger.Break();
                }
                if (args[p] == null)
                {
                    RegularMessages.ErrorRequiredParameterNotFound(cmdName, "startPoint");
                    return false;
                }
                if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[p], true, out startPoint)) return false;

                p++;
                GmPoint endPoint = null;
                if (args[p] != null)
                {
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[p], true, out endPoint)) return false;
                }

                p++;
                GmPoint vector = null;
                if (args[p] != null)
                {
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[p], true, out vector)) return false;
                }

                p++;
                ValueOrExpression distanceExp = null;
                GmPoint direction = null;
                // A distance requires the direction in the next slot. A direction given without a
                // distance is never read, so that combination fails the method check below unless
                // endPoint or vector is given.
                if (args[p] != null)
                {
                    if (!EntityParserHelper.TryParseValueOrExpression(args[p].ToInvariantString(), out double val, out ExpressionObject exp, out string error, MessageDisplayType.MLCenter))
                    {
                        return false;
                    }
                    distanceExp = new ValueOrExpression(val, exp);
                    if (args[p + 1] == null)
                    {
                        RegularMessages.ErrorRequiredParameterNotFound(cmdName, "direction");
                        return false;
                    }
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[p + 1], true, out direction)) return false;
                }

                // The two increments step past the distance and direction slots to the name at
                // index 5.
                p++;
                p++; //name does not have possibility for expressions

                string name = null;
                if (args[p] != null)
                {
                    name = args[p].ToString();
                }

                p++;

                LinesCreateMethods method;
                // The precedence is endPoint, then vector, then distance with direction. Any
                // lower-priority arguments given alongside are ignored.
                if (endPoint != null)
                {
                    method = LinesCreateMethods.StartAndEndPoint;
                }
                else if (vector != null)
                {
                    method = LinesCreateMethods.StartAndVector;
                }
                else if (direction != null && distanceExp != null)
                {
                    method = LinesCreateMethods.StartPointAndDistanceDirection;
                }
                else
                {
                    var allParameters = "(startPoint, endPoint), (startPoint, distance, direction), (startPoint, vector)";
                    RegularMessages.ErrorUndefinedParametersInScript(cmdName, allParameters);
                    return false;
                }

                // The third item is the first non-null of endPoint, vector and direction, which
                // matches the method chosen above.
                result = Tuple.Create(method, startPoint, endPoint ?? vector ?? direction, distanceExp, name);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Besides starting an interaction, this is also reached from the Escape helper and after
        /// the polygon closes, so it must fully reset the phase, prompt and control mode.
        /// </summary>
        public void StartPlacingStartPoint()
        {
            _linesCreatePhase = LinesCreatePhases.PlacingStartPoint;
            ShowPrompt(_locateStartPointPrompt);
            Scene.ControlMode = SceneControlMode.Place;
            RaiseForceToRedraw();
            StartPointPlacingWasStarted?.Invoke(this, null);
        }

        public void StartPlacingEndPoint()
        {
            _linesCreatePhase = LinesCreatePhases.PlacingEndPoint;
            showPromptIfPlacingEndPoint();
            Scene.ControlMode = SceneControlMode.Place;
            RaiseForceToRedraw();
            EndPointPlacingWasStarted?.Invoke(this, null);
        }

        public LinesCreatePhases LinesCreatePhase
        {
            get
            {
                return _linesCreatePhase;
            }
        }

        /// <summary>
        /// Changing the method refreshes the prompt only in the end phase, because the start prompt
        /// does not depend on the method.
        /// </summary>
        public LinesCreateMethods Method
        {
            get
            {
                return _linesCreateMethod;
            }
            set
            {
                if (_linesCreateMethod != value)
                {
                    _linesCreateMethod = value;
                    if (_linesCreatePhase == LinesCreatePhases.PlacingEndPoint)
                    {
                        showPromptIfPlacingEndPoint();
                    }
                }
            }
        }

        /// <summary>
        /// Any value outside the three known methods throws NotImplementedException.
        /// </summary>
        private void showPromptIfPlacingEndPoint()
        {
            switch (_linesCreateMethod)
            {
                case LinesCreateMethods.StartAndEndPoint:
                    ShowPrompt(_locateEndPointPrompt);
                    break;
                case LinesCreateMethods.StartAndVector:
                    ShowPrompt(_locateVectorPrompt);
                    break;
                case LinesCreateMethods.StartPointAndDistanceDirection:
                    ShowPrompt(_locateDistanceAndDirectionPrompt);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Handles a curve built by the settings dialog. It records a start-and-end script, adds
        /// the curve under the current Stamp without taking a new one, and leaves the command.
        /// </summary>
        private void addLine(GmLineCurve line)
        {
            string script = ToScript(Tuple.Create(LinesCreateMethods.StartAndEndPoint, line.StartPoint,
                line.EndPoint, line.Name));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            DataCenter.Instance.GmCurves.Add(line, true, Stamp);

            Exit();
        }

        /// <summary>
        /// An unstored point (Id 0) is added, and the method returns false when Add returns 0. An
        /// already stored point is saved under the stamp instead. The message and counter update
        /// happen only outside scripting.
        /// </summary>
        private bool addOrSavePoint(GmPoint point, CommandStamp stamp)
        {
            if (point.Id == 0)
            {
                if (DataCenter.Instance.GmPoints.Add(point, true, stamp) == 0) return false;
                if (!ActiveState.Scripting)
                {
                    RegularMessages.SuccEntityWasAdded(point.ToString());
                    _newPointsCount++;
                }
            }
            else
            {
                DataCenter.Instance.GmPoints.Save(point, stamp);
            }
            return true;
        }

        /// <summary>
        /// Rejects coincident ends and asks for confirmation before duplicating a line with the
        /// same end points. It then stores the points, builds the curve with the message log active
        /// and records the script. Finally it adds the curve to the chain and to the model; it
        /// returns false at any failure.
        /// </summary>
        private bool createLine(LinesCreateMethods method, GmPoint startPoint, GmPoint endVectorDirectionPoint,
            ValueOrExpression distance, GmPoint endPoint, string name = null)
        {
            if ((startPoint.Location - endPoint.Location).EpsilonEquals(CcVector3d.Zero))
            {
                RegularMessages.ErrorEntityWasNotPlaced(string.Format("Line ({0}, {1})", startPoint.Id, endPoint.Id));
                return false;
            }

            if (TopologyExplorer.ExistsCurveWithSameEndPoints(typeof(GmLineCurve), startPoint, endPoint))
            {
                if (MessageBoxStd.Show(MessageType.Question, "Line segment duplicity", "Do you want to create a duplicated line segment?", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    return false;
                }
            }

            // The script is built before the points are stored, so its Id 0 flags mark exactly the
            // points that this call creates.
            string script = ToScript(Tuple.Create(method, startPoint, endVectorDirectionPoint, distance, name));

            if (!addOrSavePoint(startPoint, Stamp) || !addOrSavePoint(endPoint, Stamp)) return false;

            CcMessageLog.Active = true;
            GmLineCurve line = new GmLineCurve(startPoint, endPoint, name, Stamp);
            CcMessageLog.Active = false;
            // If curve construction logged errors, the points already added above stay in place,
            // and no script or curve is recorded.
            if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
            {
                return false;
            }

            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            _lineSegments.Add(line);
            _newCurvesCount++;
            DataCenter.Instance.GmCurves.Add(line, true, Stamp);
            if (!ActiveState.Scripting)
            {
                RegularMessages.SuccEntityWasAdded(line.ToString());
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the preview. The start phase shows only a start marker. The end phase shows the
        /// segment, plus the closing edge back to the origin and a trial surface while a polygon is
        /// being closed, then end markers and a length label. Any buffer with no data is cleared.
        /// </summary>
        private void setupDBOs()
        {
            SurfaceBOData sbd = null;
            CurveBOData cbd = null;
            PointBOData pbd = null;

            TempText.Clear();
            if (_linesCreatePhase == LinesCreatePhases.PlacingStartPoint)
            {
                pbd = new PointBOData();
                pbd.PointsVertices = new Vector3[] { StartPoint.Location.ToVector3() };
            }
            else if (_linesCreatePhase == LinesCreatePhases.PlacingEndPoint)
            {
                cbd = new CurveBOData();
                // The single-segment preview is used when no polygon is being closed, no chain has
                // started yet, or the start is already back at the origin.
                if (!CreateClosedPolygon || OriginPoint == null || StartPoint.Location == OriginPoint.Location)
                {
                    switch (_linesCreateMethod)
                    {
                        case LinesCreateMethods.StartAndEndPoint:
                            cbd.LinesVertices = new Vector3[] { StartPoint.Location.ToVector3(), EndVectorDirectionPoint.Location.ToVector3() };
                            break;
                        case LinesCreateMethods.StartAndVector:
                            cbd.LinesVertices = new Vector3[] { StartPoint.Location.ToVector3(), (StartPoint.Location + EndVectorDirectionPoint.Location).ToVector3() };
                            break;
                        case LinesCreateMethods.StartPointAndDistanceDirection:
                            cbd.LinesVertices = new Vector3[] { StartPoint.Location.ToVector3(),
                                (StartPoint.Location + Distance.Result * ((CcVector3d)EndVectorDirectionPoint.Location).ToUnitVector()).ToVector3() };
                            break;
                    }
                    cbd.LinesIndices = new int[] { 0, 1 };
                }
                else
                {
                    switch (_linesCreateMethod)
                    {
                        case LinesCreateMethods.StartAndEndPoint:
                            cbd.LinesVertices = new Vector3[] { StartPoint.Location.ToVector3(), EndVectorDirectionPoint.Location.ToVector3(), OriginPoint.Location.ToVector3() };
                            break;
                        case LinesCreateMethods.StartAndVector:
                            cbd.LinesVertices = new Vector3[] { StartPoint.Location.ToVector3(), (StartPoint.Location + EndVectorDirectionPoint.Location).ToVector3(), OriginPoint.Location.ToVector3() };
                            break;
                        case LinesCreateMethods.StartPointAndDistanceDirection:
                            cbd.LinesVertices = new Vector3[] { StartPoint.Location.ToVector3(),
                                (StartPoint.Location + Distance.Result * ((CcVector3d)EndVectorDirectionPoint.Location).ToUnitVector()).ToVector3(), OriginPoint.Location.ToVector3() };
                            break;
                    }
                    // The index pairs 0-1 and 1-2 draw the segment being placed and the closing
                    // edge from its end back to the origin.
                    cbd.LinesIndices = new int[] { 0, 1, 1, 2 };

                    //surface
                    if (CreateSurface && _lineSegments.Count > 1 && StartPoint.GmPoint != null)
                    {
                        var p1 = StartPoint.GmPoint.CcPoint;
                        var p2 = OriginPoint.CcPoint;
                        List<CcLineCurve> curves = new List<CcLineCurve>();
                        curves.AddRange(_lineSegments.Select(l => l.CcLineCurve));
                        CcLineCurve curve = new CcLineCurve(
                                    p1,
                                    p2
                                    );
                        curves.Add(curve);

                        // Fast mode is enabled only around the trial surface. Afterwards the
                        // temporary closing curve and surface are detached from the points and
                        // curves they were built on.
                        CcGlobals.EnableFastMode(CcFastMode.All);
                        var s = CcSurfaceCreator.Create(curves);
                        if (s != null)
                        {
                            // If no mesh or no surface data results, sbd stays null and the
                            // surface buffer is cleared below.
                            sbd = s.CreateSurfaceMesh(CcSurfaceMeshLevel.Triangles)?.CreateBOData() as SurfaceBOData;
                        }
                        p1.RemoveParent(curve);
                        p2.RemoveParent(curve);
                        foreach(var e in curves)
                        {
                            e.RemoveParent(s);
                        }
                        CcGlobals.DisableFastMode();
                    }
                }


                //dimensions?
                CcPoint3d dimPoint = CcPoint3d.Zero;

                pbd = new PointBOData();
                string format = ProjectSettings.Instance.ViewCoordinatesFormat;
                switch (_linesCreateMethod)
                {
                    case LinesCreateMethods.StartAndEndPoint:
                        // The label sits at the midpoint and shows the segment length. For
                        // example, start (0,0,0) and end (4,0,0) put a length of 4 at (2,0,0).
                        dimPoint = (StartPoint.Location + EndVectorDirectionPoint.Location) / 2.0;

                        // The start marker is drawn only while the start is not linked to a model
                        // point; the end marker is always drawn.
                        if (StartPoint.GmPoint == null)
                        {
                            pbd.PointsVertices = new Vector3[] { StartPoint.Location.ToVector3(), EndVectorDirectionPoint.Location.ToVector3() };
                        }
                        else
                        {
                            pbd.PointsVertices = new Vector3[] { EndVectorDirectionPoint.Location.ToVector3() };
                        }
                        TempText.Add((dimPoint, string.Format("{0}", (StartPoint.Location - EndVectorDirectionPoint.Location).Length.ToInvariantString(format))));
                        break;
                    case LinesCreateMethods.StartAndVector:
                        // The midpoint is the start plus half the vector, and the label shows the
                        // vector length.
                        dimPoint = StartPoint.Location + EndVectorDirectionPoint.Location / 2.0;
                        if (StartPoint.GmPoint == null)
                        {
                            pbd.PointsVertices = new Vector3[] { StartPoint.Location.ToVector3(), (StartPoint.Location + EndVectorDirectionPoint.Location).ToVector3() };
                        }
                        else
                        {
                            pbd.PointsVertices = new Vector3[] { (StartPoint.Location + EndVectorDirectionPoint.Location).ToVector3() };
                        }

                        TempText.Add((dimPoint, string.Format("{0}", ((CcVector3d)EndVectorDirectionPoint.Location).Length.ToInvariantString(format))));
                        break;
                    case LinesCreateMethods.StartPointAndDistanceDirection:
                        // The end is the start plus the distance times the unit direction, and the
                        // label shows the distance itself.
                        var end = StartPoint.Location + Distance.Result * ((CcVector3d)EndVectorDirectionPoint.Location).ToUnitVector();
                        dimPoint = (StartPoint.Location + end) / 2.0;

                        if (StartPoint.GmPoint == null)
                        {
                            pbd.PointsVertices = new Vector3[] { StartPoint.Location.ToVector3(), end.ToVector3() };
                        }
                        else
                        {
                            pbd.PointsVertices = new Vector3[] { end.ToVector3() };
                        }

                        TempText.Add((dimPoint, string.Format("{0}", Distance.Result.ToInvariantString(format))));
                        break;
                }

            }

            // Each buffer is either refilled or cleared, so a preview left over from the other
            // phase or from an earlier polygon state does not remain on screen.
            if (sbd != null)
            {
                _currentSurfaceDBO.UpdateBuffers(sbd);
            }
            else
            {
                _currentSurfaceDBO.Clear();
            }
            if (cbd != null)
            {
                _currentCurveDBO.UpdateBuffers(cbd);
            }
            else
            {
                _currentCurveDBO.Clear();
            }
            if (pbd != null)
            {
                _currentPointDBO.UpdateBuffers(pbd);
            }
            else
            {
                _currentPointDBO.Clear();
            }
        }
    }
}
