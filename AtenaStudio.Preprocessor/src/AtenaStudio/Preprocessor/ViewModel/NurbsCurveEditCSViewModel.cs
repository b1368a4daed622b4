/*
 * Connects a dialog to the shared NURBS curve edit command, so that the command holds all edit
 * state and this view model only reads it and writes it. Six parametric inputs mirror the start
 * and end point coordinates, and property setters pass user choices (action, phase, new weight,
 * point ids) into the command. Static command events (phase started, point set, control points
 * set, applied) are turned into property change notifications so the bound controls refresh.
 * Weight edits are debounced with a one-shot timer, which redraws all viewports on the UI thread.
 * Dispose detaches the static event handlers; while they stay attached, those static events keep a
 * reference to this instance.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Timers;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Settings;


namespace AtenaStudio.Preprocessor.ViewModel
{
    public class NurbsCurveEditCSViewModel : PreDialogViewModel
    {
        /// <summary>
        /// Each input wraps one value-or-expression coordinate of the command's start or end point,
        /// and its ValueOrExpressionWasChanged event is routed to the handlers below.
        /// </summary>
        private ParametricInputViewModel _startPointXViewModel;
        private ParametricInputViewModel _startPointYViewModel;
        private ParametricInputViewModel _startPointZViewModel;

        private ParametricInputViewModel _endPointXViewModel;
        private ParametricInputViewModel _endPointYViewModel;
        private ParametricInputViewModel _endPointZViewModel;

        private NurbsCurveEditCommand _cadCommand;
        /// <summary>
        /// A one-shot debounce timer for weight edits; NewWeight restarts it on each change.
        /// </summary>
        private Timer delayTimer;

        public NurbsCurveEditCSViewModel()
        {
            // The view model keeps no copy of points, weights or phase; every getter below reads
            // this command, so the values shown always reflect the command's current state.
            _cadCommand = NurbsCurveEditCommand.Instance;            
            // Fills the action selector with the localized items of NurbsCurveEditActions.
            AvailableActions = typeof(NurbsCurveEditActions).GetLocalized().ToArray();

            _startPointXViewModel = new ParametricInputViewModel(_cadCommand.StartPoint.ValueOrExpressionX, false);
            _startPointYViewModel = new ParametricInputViewModel(_cadCommand.StartPoint.ValueOrExpressionY, false);
            _startPointZViewModel = new ParametricInputViewModel(_cadCommand.StartPoint.ValueOrExpressionZ, false);

            _endPointXViewModel = new ParametricInputViewModel(_cadCommand.EndPoint.ValueOrExpressionX, false);
            _endPointYViewModel = new ParametricInputViewModel(_cadCommand.EndPoint.ValueOrExpressionY, false);
            _endPointZViewModel = new ParametricInputViewModel(_cadCommand.EndPoint.ValueOrExpressionZ, false);

            _startPointXViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;
            _startPointYViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;
            _startPointZViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;

            _endPointXViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;
            _endPointYViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;
            _endPointZViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;

            // With AutoReset false the timer fires once per Start. Elapsed runs on a thread-pool
            // thread, so the viewport redraw is marshalled to the WPF dispatcher through Invoke.
            delayTimer = new System.Timers.Timer();
            delayTimer.Interval = 600;
            delayTimer.AutoReset = false;

            delayTimer.Elapsed += (s, e) =>
            {
                Action a = () =>
                {
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                };
                App.Current.Dispatcher.Invoke(a);
            };

            // These events are static, so each subscription made here has a matching
            // unsubscription in Dispose.
            NurbsCurveEditCommand.ControlPointsSelectingWasStarted += NurbsCurveEditCommand_ControlPointsSelectingWasStarted;
            NurbsCurveEditCommand.ControlPointsWereSet += NurbsCurveEditCommand_ControlPointsWereSet;
            InteractiveCommand.WasApplied += CADCommand_WasApplied;
            NurbsCurveEditCommand.StartPointLocatingWasStarted += NurbsCurveEditCommand_StartPointLocatingWasStarted;
            NurbsCurveEditCommand.EndPointLocatingWasStarted += NurbsCurveEditCommand_EndPointLocatingWasStarted;
            NurbsCurveEditCommand.StartPointWasSet += NurbsCurveEditCommand_StartPointLocationWasSet;
            NurbsCurveEditCommand.EndPointWasSet += NurbsCurveEditCommand_EndPointLocationWasSet;
        }

        /// <summary>
        /// Fires after the command's control point selection changes, so the count, the label, the
        /// weight list and its visibility are refreshed together.
        /// </summary>
        private void NurbsCurveEditCommand_ControlPointsWereSet()
        {
            RaisePropertyChanged(() => CurrentWeightsLabel);
            RaisePropertyChanged(() => CurrentWeightsText);
            RaisePropertyChanged(() => CurrentWeightsTextVisibility);
            RaisePropertyChanged(() => SelectedControlPointsCount);
        }

        private void NurbsCurveEditCommand_StartPointLocationWasSet()
        {
            updateStartPoint();
        }

        private void NurbsCurveEditCommand_EndPointLocationWasSet()
        {
            updateEndPoint();
        }

        /// <summary>
        /// Editing any start coordinate moves the cursor marker to the edited location and sets
        /// StartPointId to null, which passes null through CmdHelperFunctions.ProcessPointId.
        /// </summary>
        private void startPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.StartPoint.Location;
            StartPointId = null;
        }

        private void endPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.EndPoint.Location;
            EndPointId = null;
        }

        /// <summary>
        /// A new locating phase changes which phase flag is true and may change the start point, so
        /// both are refreshed.
        /// </summary>
        private void NurbsCurveEditCommand_StartPointLocatingWasStarted(object sender, EventArgs e)
        {
            updateNurbsEditPhases();
            updateStartPoint();
        }

        private void NurbsCurveEditCommand_EndPointLocatingWasStarted(object sender, EventArgs e)
        {
            updateNurbsEditPhases();
            updateEndPoint();
        }

        private void NurbsCurveEditCommand_ControlPointsSelectingWasStarted(object sender, EventArgs e)
        {
            updateNurbsEditPhases();
            RaisePropertyChanged(() => SelectedControlPointsCount);
            RaisePropertyChanged(() => CurrentWeightsLabel);
            RaisePropertyChanged(() => CurrentWeightsText);
            RaisePropertyChanged(() => CurrentWeightsTextVisibility);
        }

        /// <summary>
        /// Refreshes everything, and the sender is ignored. KnotsVectorText and ControlPointsText
        /// are raised only here, so the curve summary updates only after an apply.
        /// </summary>
        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            updateStartPoint();
            updateEndPoint();
            updateNurbsEditPhases();
            RaisePropertyChanged(() => SelectedControlPointsCount);
            RaisePropertyChanged(() => CurrentWeightsLabel);
            RaisePropertyChanged(() => CurrentWeightsText);
            RaisePropertyChanged(() => CurrentWeightsTextVisibility);
            RaisePropertyChanged(() => KnotsVectorText);
            RaisePropertyChanged(() => ControlPointsText);
        }

        /// <summary>
        /// Apply runs before Exit, so the edit is committed while the command is still active;
        /// base.OKExecute then closes the dialog.
        /// </summary>
        protected override void OKExecute()
        {
            _cadCommand.Apply();
            _cadCommand.Exit();
            base.OKExecute();
        }

        /// <summary>
        /// Commits the edit but leaves the command running, so the user can keep editing the same
        /// curve.
        /// </summary>
        protected override void ApplyExecute()
        {
            _cadCommand.Apply();
            base.ApplyExecute();            
        }

        /// <summary>
        /// Exits without calling Apply, so this dialog commits no pending edits.
        /// </summary>
        protected override void CancelExecute()
        {
            _cadCommand.Exit();
            base.CancelExecute();
        }       

        /// <summary>
        /// Makes the three start coordinate inputs update their properties from the command, then
        /// notifies the id binding, because a located point can change both the coordinates and the
        /// id.
        /// </summary>
        private void updateStartPoint()
        {
            StartPointXViewModel.UpdateProperties(false);
            StartPointYViewModel.UpdateProperties(false);
            StartPointZViewModel.UpdateProperties(false);
            RaisePropertyChanged(nameof(StartPointId), true);
        }

        private void updateEndPoint()
        {
            EndPointXViewModel.UpdateProperties(false);
            EndPointYViewModel.UpdateProperties(false);
            EndPointZViewModel.UpdateProperties(false);
            RaisePropertyChanged(nameof(EndPointId), true);
        }

        /// <summary>
        /// The command has a single Phase, so at most one of these three flags is true. All three
        /// are raised so the flag that was true before is cleared in the UI.
        /// </summary>
        private void updateNurbsEditPhases()
        {
            RaisePropertyChanged(nameof(IsSelectingControlPoints), true);
            RaisePropertyChanged(nameof(IsSelectingStartPoint), true);
            RaisePropertyChanged(nameof(IsSelectingEndPoint), true);
        }

        #region Properties
 
        public int CurveId
        {
            get { return _cadCommand.Curve.Id; }
        }

        /// <summary>
        /// Assigning the current value again does nothing. A real change sends the command back to
        /// control point selection and switches which action panel is visible.
        /// </summary>
        public NurbsCurveEditActions Action
        {
            get => _cadCommand.Action; 
            set
            {
                if (_cadCommand.Action != value)
                {
                    _cadCommand.Action = value;
                    _cadCommand.StartSelectingControlPoints();
                    RaisePropertyChanged(nameof(Action), true);
                    RaisePropertyChanged(nameof(TranslateControlPointsVisibility), true);
                    RaisePropertyChanged(nameof(ChangeWeightsVisibility), true);                    
                }
            }
        }

        /// <summary>
        /// Uses the selected count, for example "Current weights (3):".
        /// </summary>
        public string CurrentWeightsLabel
        {
            get { return $"Current weights ({SelectedControlPointsCount}):"; }            
        }

        public string CurrentWeightsText
        {
            get
            {
                // Weights are rounded to 3 decimals and sorted ascending, so the list does not
                // follow selection order; selected weights 1.23456 and 0.5 become 0.5 and then
                // 1.235.
                var weights = _cadCommand.SelectedControlPoints.Select(c => Math.Round(c.ControlPoint.Weight, 3)).OrderBy(c => c).ToArray();
                return weights.ToStringSeparatedByComma();
            }
        }

        public Visibility CurrentWeightsTextVisibility
        {
            get
            {                
                // An empty selection hides the weight text; the count cannot be negative, so <= 0
                // acts as == 0.
                return _cadCommand.SelectedControlPoints.Count <= 0 ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public double NewWeight
        {
            get => _cadCommand.NewWeight;
            set
            {
                // Clamps to at least 0.001 so a weight cannot be zero or negative; an input of 0
                // or -2 is stored as 0.001.
                double newWeight = Math.Max(0.001, value);
                _cadCommand.NewWeight = newWeight;             
                // Stop followed by Start resets the 600 ms interval, so typing 1.1, 1.2 and 1.3
                // within that time triggers one redraw after the last change.
                delayTimer.Stop();
                delayTimer.Start();
                // Raised after clamping, so a rejected value such as -2 is shown back as 0.001.
                RaisePropertyChanged(nameof(NewWeight), true);
            }
        }

        public int SelectedControlPointsCount
        {
            get => _cadCommand.SelectedControlPoints.Count;           
        }
        public LocalizedEnumItem[] AvailableActions { get; private set; }

        public Visibility TranslateControlPointsVisibility
        {
            get
            {
                // Derived from Action, so the Action setter raises this notification whenever
                // Action changes.
                return Action == NurbsCurveEditActions.TranslatingControlPoints ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility ChangeWeightsVisibility
        {
            get
            {
                return Action == NurbsCurveEditActions.ChangingWeights ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool IsSelectingControlPoints
        {
            get => _cadCommand.Phase == NurbsCurveEditPhases.SelectingControlPoints;

            // A false value is ignored; when a bound radio button is unchecked, the button checked
            // in its place starts its own phase.
            set
            {
                // Starting a phase goes through the command, and then all three flags are re-read
                // from Phase instead of being stored here.
                if (value)
                {
                    _cadCommand.StartSelectingControlPoints();
                    updateNurbsEditPhases();
                }
            }
        }

        public bool IsSelectingStartPoint
        {
            get => _cadCommand.Phase == NurbsCurveEditPhases.LocatingStartPoint;

            set
            {
                if (value)
                {
                    _cadCommand.StartLocatingStartPoint();
                    updateNurbsEditPhases();
                }
            }
        }

        public bool IsSelectingEndPoint
        {
            get => _cadCommand.Phase == NurbsCurveEditPhases.LocatingEndPoint;

            set
            {
                if (value)
                {
                    _cadCommand.StartLocatingEndPoint();
                    updateNurbsEditPhases();
                }
            }
        }      

        public ParametricInputViewModel StartPointXViewModel
        {
            get { return _startPointXViewModel; }
        }

        public ParametricInputViewModel StartPointYViewModel
        {
            get { return _startPointYViewModel; }
        }

        public ParametricInputViewModel StartPointZViewModel
        {
            get { return _startPointZViewModel; }
        }

        public ParametricInputViewModel EndPointXViewModel
        {
            get { return _endPointXViewModel; }
        }

        public ParametricInputViewModel EndPointYViewModel
        {
            get { return _endPointYViewModel; }
        }

        public ParametricInputViewModel EndPointZViewModel
        {
            get { return _endPointZViewModel; }
        }

        public string StartPointId
        {
            // Null when the start point is not linked to a geometric point, because ?. yields null
            // and no id string is built.
            get => _cadCommand.StartPoint.GmPoint?.Id.ToString();

            set
            {
                // ProcessPointId receives the command's start point, the raw id text and the three
                // coordinate inputs, so the coordinates and the id are handled together.
                CmdHelperFunctions.ProcessPointId(_cadCommand.StartPoint, value, _cadCommand, StartPointXViewModel, StartPointYViewModel, StartPointZViewModel);
                RaisePropertyChanged(() => StartPointId);                
            }
        }

        /// <summary>
        /// Mirrors StartPointId for the end point and uses the end coordinate inputs.
        /// </summary>
        public string EndPointId
        {
            get => _cadCommand.EndPoint.GmPoint?.Id.ToString();

            set
            {
                CmdHelperFunctions.ProcessPointId(_cadCommand.EndPoint, value, _cadCommand, EndPointXViewModel, EndPointYViewModel, EndPointZViewModel);
                RaisePropertyChanged(() => EndPointId);
            }
        }

        public string KnotsVectorLabel
        {
            // The count comes from the underlying curve, for example "Knot vector (8):".
            get { return $"Knot vector ({_cadCommand.Curve.CcNurbsCurve.KnotsCount}):"; }
        }

        public string ControlPointsLabel
        {
            get { return $"Control points ({_cadCommand.Curve.CcNurbsCurve.ControlPointsCount}):"; }
        }

        public string KnotsVectorText
        {
            // Formats each knot with "G4", four significant digits, so 0.333333 is shown as
            // 0.3333.
            get { return _cadCommand.Curve.CcNurbsCurve.Knots.ToArray().ToStringSeparatedByComma(null, null, true, -1, "G4"); }
        }

        public string ControlPointsText
        {
            get
            {                
                StringBuilder sb = new StringBuilder();
                foreach(var controlPoint in _cadCommand.Curve.ControlPoints)
                {
                    // Each point is written as [x, y, z, weight] with invariant culture and "G4",
                    // so the decimal separator is always '.', for example [1, 2.5, 0, 1].
                    sb.AppendFormat("[{0}, {1}, {2}, {3}]", controlPoint.ControlPoint.X.ToInvariantString("G4"), controlPoint.ControlPoint.Y.ToInvariantString("G4"), controlPoint.ControlPoint.Z.ToInvariantString("G4"), controlPoint.ControlPoint.Weight.ToInvariantString("G4"));
                    // The comparison with Last() leaves out the separator after the final point;
                    // Last() is evaluated again on each pass of the loop.
                    if (controlPoint != _cadCommand.Curve.ControlPoints.Last())
                        sb.Append(", ");
                }
                return sb.ToString();
            }
        }

        #endregion

        /// <summary>
        /// Removes every handler attached in the constructor. The static command events would
        /// otherwise keep calling into a closed dialog and hold it in memory.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            _startPointXViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
            _startPointYViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
            _startPointZViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;

            _endPointXViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
            _endPointYViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
            _endPointZViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;

            NurbsCurveEditCommand.ControlPointsSelectingWasStarted -= NurbsCurveEditCommand_ControlPointsSelectingWasStarted;            
            NurbsCurveEditCommand.ControlPointsWereSet -= NurbsCurveEditCommand_ControlPointsWereSet;
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;
            NurbsCurveEditCommand.StartPointLocatingWasStarted -= NurbsCurveEditCommand_StartPointLocatingWasStarted;
            NurbsCurveEditCommand.EndPointLocatingWasStarted -= NurbsCurveEditCommand_EndPointLocatingWasStarted;
            NurbsCurveEditCommand.StartPointWasSet -= NurbsCurveEditCommand_StartPointLocationWasSet;
            NurbsCurveEditCommand.EndPointWasSet -= NurbsCurveEditCommand_EndPointLocationWasSet;
            base.Dispose(dispose);
        }
    }
}
