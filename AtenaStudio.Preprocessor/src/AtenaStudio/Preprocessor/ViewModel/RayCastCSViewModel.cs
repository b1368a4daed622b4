/*
 * Keeps a ray-cast dialog in step with the shared RayCastCommand instance, which holds all the
 * state; the view model only reads and forwards values. Six parametric inputs are built from the
 * X, Y and Z value-or-expression objects of the command's start and end points. When the command
 * starts placing a point, sets the origin or direction, or reports an apply, the matching handler
 * refreshes those inputs, the point ids and the phase flag. A coordinate typed by hand moves the
 * cursor marker and clears that point's id. The OK, Apply and Cancel overrides commit or leave the
 * command, and Dispose must remove every handler the constructor adds.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Dialog view model for casting a ray between a start point and an end point, both bound to
    /// the shared RayCastCommand instance.
    /// </summary>
    public class RayCastCSViewModel : PreDialogViewModel
    {
        /// <summary>
        /// Points at RayCastCommand.Instance for the whole life of the dialog; every property
        /// getter reads straight from it.
        /// </summary>
        private RayCastCommand _cadCommand;

        /// <summary>
        /// Each input is built from one coordinate of the command's start point and is refreshed
        /// from the command in updateStartPoint.
        /// </summary>
        private ParametricInputViewModel _startPointXViewModel;
        private ParametricInputViewModel _startPointYViewModel;
        private ParametricInputViewModel _startPointZViewModel;
        private ParametricInputViewModel _endPointXViewModel;
        private ParametricInputViewModel _endPointYViewModel;
        private ParametricInputViewModel _endPointZViewModel;

        public RayCastCSViewModel()
        {
            _cadCommand = RayCastCommand.Instance;

            _startPointXViewModel = new ParametricInputViewModel(_cadCommand.StartPoint.ValueOrExpressionX);
            _startPointYViewModel = new ParametricInputViewModel(_cadCommand.StartPoint.ValueOrExpressionY);
            _startPointZViewModel = new ParametricInputViewModel(_cadCommand.StartPoint.ValueOrExpressionZ);

            _startPointXViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;
            _startPointYViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;
            _startPointZViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;

            _endPointXViewModel = new ParametricInputViewModel(_cadCommand.EndPoint.ValueOrExpressionX);
            _endPointYViewModel = new ParametricInputViewModel(_cadCommand.EndPoint.ValueOrExpressionY);
            _endPointZViewModel = new ParametricInputViewModel(_cadCommand.EndPoint.ValueOrExpressionZ);

            _endPointXViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;
            _endPointYViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;
            _endPointZViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;

            // These events are static, so the handlers keep this instance reachable until Dispose
            // removes them; each one added here needs a matching removal there.
            InteractiveCommand.WasApplied += CADCommand_WasApplied;
            RayCastCommand.StartPointPlacingWasStarted += LinesCreateCommand_StartPointPlacingWasStarted;
            RayCastCommand.EndPointPlacingWasStarted += LinesCreateCommand_EndPointPlacingWasStarted;
            // The origin and direction events feed the start and end point fields respectively;
            // the handler names keep another command's naming but are subscribed to
            // RayCastCommand.
            RayCastCommand.RayOriginWasSet += LinesCreateCommand_StartPointWasSet;
            RayCastCommand.RayDirectionWasSet += LinesCreateCommand_EndPointWasSet;
        }

        /// <summary>
        /// Refreshes the three coordinate inputs first and then raises StartPointId, so the id
        /// shown matches the coordinates the command now holds.
        /// </summary>
        private void updateStartPoint()
        {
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
        /// Only IsSelectingStartPoint is raised, because the end point phase is bound as its
        /// negation and has no property of its own.
        /// </summary>
        private void updateLinesCreatePhases()
        {
            RaisePropertyChanged("IsSelectingStartPoint", verify: true);
        }

        /// <summary>
        /// Raised when the ray origin is set, which this dialog shows as the start point.
        /// </summary>
        private void LinesCreateCommand_StartPointWasSet()
        {
            updateStartPoint();
        }

        /// <summary>
        /// Raised when the ray direction is set, which this dialog shows as the end point.
        /// </summary>
        private void LinesCreateCommand_EndPointWasSet()
        {
            updateEndPoint();
        }

        /// <summary>
        /// The phase flag is raised before the point, so the radio binding has switched by the time
        /// the start point fields refresh.
        /// </summary>
        private void LinesCreateCommand_StartPointPlacingWasStarted(object sender, EventArgs e)
        {
            updateLinesCreatePhases();
            updateStartPoint();
        }

        private void LinesCreateCommand_EndPointPlacingWasStarted(object sender, EventArgs e)
        {
            updateLinesCreatePhases();
            updateEndPoint();
        }

        /// <summary>
        /// The event is declared on InteractiveCommand, not on RayCastCommand, and refreshes both
        /// points and the phase, so the whole dialog matches what the command holds after an apply.
        /// </summary>
        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            updateStartPoint();
            updateEndPoint();
            updateLinesCreatePhases();
        }

        /// <summary>
        /// Editing a coordinate by hand moves the cursor marker to it and drops the link to a
        /// geometric point id.
        /// </summary>
        private void startPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.StartPoint.Location;
            // Goes through the StartPointId setter, so ProcessPointId runs with null and the id
            // binding is raised.
            StartPointId = null;
        }

        /// <summary>
        /// Mirrors the start point handler for the end point: it moves the cursor marker to the
        /// typed location and clears EndPointId through its setter.
        /// </summary>
        private void endPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.EndPoint.Location;
            EndPointId = null;
        }

        /// <summary>
        /// There are only two phases, so setting false moves to end point selection. The viewports
        /// are redrawn immediately so the highlighted point follows the phase.
        /// </summary>
        public bool IsSelectingStartPoint
        {
            get { return _cadCommand.IsSelectingStartPoint; }
            set
            {
                // The guard means a binding that writes back the current value does not restart
                // the phase and does not trigger a redraw.
                if (_cadCommand.IsSelectingStartPoint != value)
                {
                    if (value)
                    {
                        _cadCommand.StartSelectingStartPoint();
                    }
                    else
                    {
                        _cadCommand.StartSelectingEndPoint();
                    }
                    // The redraw comes before the property change, so the viewports already show
                    // the new phase when the binding updates.
                    PreWindowManager.Instance.RedrawAllViewports();
                    RaisePropertyChanged("IsSelectingStartPoint", verify: true);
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
            // Yields null when the start point has no geometric point; otherwise it yields that
            // point's Id as text.
            get => _cadCommand.StartPoint.GmPoint?.Id.ToString();
            set
            {
                // The typed text, the command and the three start inputs are handed to
                // ProcessPointId, and the id is raised afterwards so the field shows what the
                // command's point holds rather than the raw text.
                CmdHelperFunctions.ProcessPointId(_cadCommand.StartPoint, value, _cadCommand, StartPointXViewModel, StartPointYViewModel, StartPointZViewModel);
                RaisePropertyChanged(() => StartPointId);
            }
        }

        public string EndPointId
        {
            // Same rule as StartPointId: null unless the end point is bound to a geometric point.
            get => _cadCommand.EndPoint.GmPoint?.Id.ToString();
            set
            {
                CmdHelperFunctions.ProcessPointId(_cadCommand.EndPoint, value, _cadCommand, EndPointXViewModel, EndPointYViewModel, EndPointZViewModel);
                RaisePropertyChanged(() => EndPointId);
            }
        }

        /// <summary>
        /// Apply runs before Exit, so the ray is committed while the command is still active.
        /// </summary>
        protected override void OKExecute()
        {
            _cadCommand.Apply();
            _cadCommand.Exit();
            base.OKExecute();
        }

        /// <summary>
        /// The command keeps running after Apply, so more rays can be cast from the same dialog.
        /// </summary>
        protected override void ApplyExecute()
        {
            _cadCommand.Apply();
            base.ApplyExecute();
        }

        /// <summary>
        /// Exit is called without Apply, so nothing pending is committed when the dialog is
        /// cancelled.
        /// </summary>
        protected override void CancelExecute()
        {
            _cadCommand.Exit();
            base.CancelExecute();
        }

        /// <summary>
        /// The command events are static; each subscription made in the constructor is removed here
        /// so a closed dialog stops receiving updates.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            // The order of removal does not matter; what matters is that each handler added in the
            // constructor is removed exactly once.
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;
            _startPointXViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
            _startPointYViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
            _startPointZViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
            _endPointXViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
            _endPointYViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
            _endPointZViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
            RayCastCommand.StartPointPlacingWasStarted -= LinesCreateCommand_StartPointPlacingWasStarted;
            RayCastCommand.EndPointPlacingWasStarted -= LinesCreateCommand_EndPointPlacingWasStarted;
            RayCastCommand.RayOriginWasSet -= LinesCreateCommand_StartPointWasSet;
            RayCastCommand.RayDirectionWasSet -= LinesCreateCommand_EndPointWasSet;

            base.Dispose(dispose);
        }
    }
}
