/*
 * Dialog view model for editing a NURBS surface through the shared NurbsSurfaceEditCommand
 * instance. The user picks an action such as translating control points or changing weights,
 * selects control points, and places a start and end point either by typing coordinates or by
 * entering a point id. The six coordinate fields wrap the command's point values, and typing in
 * any of them clears the matching point id. Static command events and
 * InteractiveCommand.WasApplied trigger property-change notifications so the view follows the
 * command's phase, selection and weights. Weight edits schedule a delayed viewport redraw, and
 * Dispose detaches the input and command event handlers.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class NurbsSurfaceEditCSViewModel : PreDialogViewModel
    {
        /// <summary>
        /// The six inputs wrap the X, Y and Z value-or-expression of the command's start and end
        /// points, so edits go straight into the command.
        /// </summary>
        private ParametricInputViewModel _startPointXViewModel;
        private ParametricInputViewModel _startPointYViewModel;
        private ParametricInputViewModel _startPointZViewModel;
        private ParametricInputViewModel _endPointXViewModel;
        private ParametricInputViewModel _endPointYViewModel;
        private ParametricInputViewModel _endPointZViewModel;
        private NurbsSurfaceEditCommand _cadCommand;
        /// <summary>
        /// One-shot timer used to delay the viewport redraw after weight changes.
        /// </summary>
        private System.Timers.Timer delayTimer;

        public NurbsSurfaceEditCSViewModel()
        {
            _cadCommand = NurbsSurfaceEditCommand.Instance;

            // Fills the action picker with every NurbsSurfaceEditActions value, each with a
            // localized display name.
            AvailableActions = typeof(NurbsSurfaceEditActions).GetLocalized().ToArray();

            _startPointXViewModel = new ParametricInputViewModel(_cadCommand.StartPoint.ValueOrExpressionX);
            _startPointYViewModel = new ParametricInputViewModel(_cadCommand.StartPoint.ValueOrExpressionY);
            _startPointZViewModel = new ParametricInputViewModel(_cadCommand.StartPoint.ValueOrExpressionZ);
            _endPointXViewModel = new ParametricInputViewModel(_cadCommand.EndPoint.ValueOrExpressionX);
            _endPointYViewModel = new ParametricInputViewModel(_cadCommand.EndPoint.ValueOrExpressionY);
            _endPointZViewModel = new ParametricInputViewModel(_cadCommand.EndPoint.ValueOrExpressionZ);

            // All three start inputs share one handler, and all three end inputs share another, so
            // a change on any axis is handled the same way.
            _startPointXViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;
            _startPointYViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;
            _startPointZViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;
            _endPointXViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;
            _endPointYViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;
            _endPointZViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;

            delayTimer = new System.Timers.Timer();
            // 600 ms without auto-reset: NewWeight restarts the timer on each change, so three
            // edits 200 ms apart cause a single redraw 600 ms after the last edit.
            delayTimer.Interval = 600;
            delayTimer.AutoReset = false;

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the redraw is invoked
            // on the application dispatcher.
            delayTimer.Elapsed += (s, e) =>
            {
                Action action = () =>
                {
                    PreWindowManager.Instance.RedrawAllViewports();
                };
                Application.Current.Dispatcher.Invoke(action);
            };

            // These events are static, so they hold references to this instance until Dispose
            // removes the handlers.
            NurbsSurfaceEditCommand.ControlPointsSelectingWasStarted += NurbsSurfaceEditCommand_ControlPointsSelectingWasStarted;
            NurbsSurfaceEditCommand.ControlPointsWereSet += NurbsSurfaceEditCommand_ControlPointsWereSet;
            InteractiveCommand.WasApplied += CADCommand_WasApplied;

            NurbsSurfaceEditCommand.StartPointLocatingWasStarted += NurbsSurfaceEditCommand_StartPointLocatingWasStarted;
            NurbsSurfaceEditCommand.EndPointLocatingWasStarted += NurbsSurfaceEditCommand_EndPointLocatingWasStarted;
            NurbsSurfaceEditCommand.StartPointWasSet += NurbsSurfaceEditCommand_StartPointLocationWasSet;
            NurbsSurfaceEditCommand.EndPointWasSet += NurbsSurfaceEditCommand_EndPointLocationWasSet;
        }

        /// <summary>
        /// The label, weight list, its visibility and the count all read the command's selected
        /// control points, so all four are refreshed together.
        /// </summary>
        private void NurbsSurfaceEditCommand_ControlPointsWereSet()
        {
            RaisePropertyChanged(() => CurrentWeightsLabel);
            RaisePropertyChanged(() => CurrentWeightsText);
            RaisePropertyChanged(() => CurrentWeightsTextVisibility);
            RaisePropertyChanged(() => SelectedControlPointsCount);
        }

        private void NurbsSurfaceEditCommand_StartPointLocationWasSet()
        {
            updateStartPoint();
        }

        private void NurbsSurfaceEditCommand_EndPointLocationWasSet()
        {
            updateEndPoint();
        }

        /// <summary>
        /// After a typed coordinate, the command's start location is shown as the point under the
        /// cursor. StartPointId is set to null, which goes through ProcessPointId and raises the id
        /// change.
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
        /// Entering the start-point phase refreshes the three phase flags and reloads the start
        /// coordinates and id from the command.
        /// </summary>
        void NurbsSurfaceEditCommand_StartPointLocatingWasStarted(object sender, EventArgs e)
        {
            updateNurbsEditPhases();
            updateStartPoint();
        }

        void NurbsSurfaceEditCommand_EndPointLocatingWasStarted(object sender, EventArgs e)
        {
            updateNurbsEditPhases();
            updateEndPoint();
        }

        /// <summary>
        /// A new selection pass refreshes the phase flags along with the count and weight display,
        /// which can change when selection restarts.
        /// </summary>
        void NurbsSurfaceEditCommand_ControlPointsSelectingWasStarted(object sender, EventArgs e)
        {
            updateNurbsEditPhases();
            RaisePropertyChanged(() => SelectedControlPointsCount);
            RaisePropertyChanged(() => CurrentWeightsLabel);
            RaisePropertyChanged(() => CurrentWeightsText);
            RaisePropertyChanged(() => CurrentWeightsTextVisibility);
        }

        /// <summary>
        /// The sender is not checked, so any interactive command that raises WasApplied refreshes
        /// this dialog's points, phases and selection display.
        /// </summary>
        void CADCommand_WasApplied(object sender, EventArgs e)
        {
            updateStartPoint();
            updateEndPoint();
            updateNurbsEditPhases();

            RaisePropertyChanged(() => SelectedControlPointsCount);
            RaisePropertyChanged(() => CurrentWeightsLabel);
            RaisePropertyChanged(() => CurrentWeightsText);
            RaisePropertyChanged(() => CurrentWeightsTextVisibility);
        }

        protected override void OKExecute()
        {
            // OK applies the edit and then leaves the command. Apply applies it and keeps the
            // command running. Cancel only exits.
            _cadCommand.Apply();
            _cadCommand.Exit();
            base.OKExecute();
        }

        protected override void ApplyExecute()
        {
            _cadCommand.Apply();
            base.ApplyExecute();
        }

        protected override void CancelExecute()
        {
            _cadCommand.Exit();
            base.CancelExecute();
        }

        private void updateStartPoint()
        {
            // Each coordinate field reloads its state from the command's start point, then the id
            // binding is notified.
            StartPointXViewModel.UpdateProperties(false);
            StartPointYViewModel.UpdateProperties(false);
            StartPointZViewModel.UpdateProperties(false);
            RaisePropertyChanged("StartPointId", verify: true);
        }

        private void updateEndPoint()
        {
            EndPointXViewModel.UpdateProperties(false);
            EndPointYViewModel.UpdateProperties(false);
            EndPointZViewModel.UpdateProperties(false);
            RaisePropertyChanged("EndPointId", verify: true);
        }

        /// <summary>
        /// Each flag compares the command's single Phase against a different value, so all three
        /// are raised together whenever the phase may have changed.
        /// </summary>
        private void updateNurbsEditPhases()
        {
            RaisePropertyChanged("IsSelectingControlPoints", verify: true);
            RaisePropertyChanged("IsSelectingStartPoint", verify: true);
            RaisePropertyChanged("IsSelectingEndPoint", verify: true);
        }

        /// <summary>
        /// Read straight from the command's current surface, with no local copy.
        /// </summary>
        public int SurfaceId
        {
            get { return _cadCommand.Surface.Id; }
        }

        public NurbsSurfaceEditActions Action
        {
            get
            {
                return _cadCommand.Action;
            }
            set
            {
                // Setting the same action again does nothing, so the current selection is not
                // restarted. A new action restarts control-point selection and switches which
                // panel is visible.
                if (_cadCommand.Action != value)
                {
                    _cadCommand.Action = value;
                    _cadCommand.StartSelectingControlPoints();
                    RaisePropertyChanged("Action", verify: true);
                    RaisePropertyChanged("TranslateControlPointsVisibility", verify: true);
                    RaisePropertyChanged("ChangeWeightsVisibility", verify: true);
                }
            }
        }

        public string CurrentWeightsLabel
        {
            // With three control points selected, this reads "Current weights (3):".
            get { return $"Current weights ({SelectedControlPointsCount}):"; }
        }

        public string CurrentWeightsText
        {
            get
            {
                // Weights are rounded to three decimals and sorted in ascending order. For
                // example, weights 1.23456 and 0.5 become 0.5 and 1.235, joined by the
                // comma-separated helper.
                return _cadCommand.SelectedControlPoints.Select(c => Math.Round(c.ControlPoint.Weight, 3)).OrderBy(c => c).ToArray().ToStringSeparatedByComma();
            }
        }

        public Visibility CurrentWeightsTextVisibility
        {
            get
            {
                // The weight list is shown only while at least one control point is selected.
                if (_cadCommand.SelectedControlPoints.Count > 0)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public double NewWeight
        {
            get { return _cadCommand.NewWeight; }
            set
            {
                //Because mathematically speaking, projective point cannot have weight equal to zero
                var weight = Math.Max(0.001, value);
                _cadCommand.NewWeight = weight;
                // Stopping before starting restarts the 600 ms countdown, which pushes the pending
                // redraw back.
                delayTimer.Stop();
                delayTimer.Start();
                RaisePropertyChanged("NewWeight", verify: true);
            }
        }

        public int SelectedControlPointsCount
        {
            // This count is shared by the label and used by the visibility check through the same
            // selection list.
            get { return _cadCommand.SelectedControlPoints.Count; }
        }

        public LocalizedEnumItem[] AvailableActions { get; private set; }

        public Visibility TranslateControlPointsVisibility
        {
            get
            {
                // Shows the translation panel only for the translating action;
                // ChangeWeightsVisibility does the same for the weights action.
                return Action == NurbsSurfaceEditActions.TranslatingControlPoints ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility ChangeWeightsVisibility
        {
            get
            {
                return Action == NurbsSurfaceEditActions.ChangingWeights ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool IsSelectingControlPoints
        {
            get
            {
                return _cadCommand.Phase == NurbsSurfaceEditPhases.SelectingControlPoints;
            }
            set
            {
                // Setting false does nothing; the other flags become false only when their getters
                // read the new Phase after the refresh.
                if (value)
                {
                    _cadCommand.StartSelectingControlPoints();
                    updateNurbsEditPhases();
                }
            }
        }

        public bool IsSelectingStartPoint
        {
            get
            {
                return _cadCommand.Phase == NurbsSurfaceEditPhases.LocatingStartPoint;
            }
            set
            {
                if (value)
                {
                    // The command switches its phase, then all three flags are raised so the view
                    // reflects the single active phase.
                    _cadCommand.StartLocatingStartPoint();
                    updateNurbsEditPhases();
                }
            }
        }

        public bool IsSelectingEndPoint
        {
            get
            {
                return _cadCommand.Phase == NurbsSurfaceEditPhases.LocatingEndPoint;
            }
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
            // Null when the start point is not linked to a geometry point; otherwise that point's
            // id as text.
            get => _cadCommand.StartPoint.GmPoint?.Id.ToString();
            set
            {
                // The helper receives the command point, the entered text, the command and the
                // three start coordinate inputs. Afterwards the id is raised so the view reads it
                // back from the command.
                CmdHelperFunctions.ProcessPointId(_cadCommand.StartPoint, value, _cadCommand, StartPointXViewModel, StartPointYViewModel, StartPointZViewModel);
                RaisePropertyChanged(() => StartPointId);
            }
        }

        public string EndPointId
        {
            get => _cadCommand.EndPoint.GmPoint?.Id.ToString();
            set
            {
                // Same handling as StartPointId, applied to the end point and its three coordinate
                // inputs.
                CmdHelperFunctions.ProcessPointId(_cadCommand.EndPoint, value, _cadCommand, EndPointXViewModel, EndPointYViewModel, EndPointZViewModel);
                RaisePropertyChanged(() => EndPointId);
            }
        }

        protected override void Dispose(bool dispose)
        {
            // Removes every input and command handler attached in the constructor; the static
            // command events would otherwise keep this instance reachable.
            _startPointXViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
            _startPointYViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
            _startPointZViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
            _endPointXViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
            _endPointYViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
            _endPointZViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;

            NurbsSurfaceEditCommand.ControlPointsSelectingWasStarted -= NurbsSurfaceEditCommand_ControlPointsSelectingWasStarted;
            NurbsSurfaceEditCommand.ControlPointsWereSet -= NurbsSurfaceEditCommand_ControlPointsWereSet;
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;
            NurbsSurfaceEditCommand.StartPointLocatingWasStarted -= NurbsSurfaceEditCommand_StartPointLocatingWasStarted;
            NurbsSurfaceEditCommand.EndPointLocatingWasStarted -= NurbsSurfaceEditCommand_EndPointLocatingWasStarted;
            NurbsSurfaceEditCommand.StartPointWasSet -= NurbsSurfaceEditCommand_StartPointLocationWasSet;
            NurbsSurfaceEditCommand.EndPointWasSet -= NurbsSurfaceEditCommand_EndPointLocationWasSet;

            base.Dispose(dispose);
        }
    }
}
