/*
 * Backs the length-measurement dialog built around the command from LengthMeasureCommand.Instance.
 * Each of the command's start and end points is shown as three coordinate inputs plus a point-id
 * field, and a switch sets which point is being picked. User input flows in through the id setters
 * and the coordinate-input handlers. Static command events (placing started, point set, applied)
 * call the update helpers, which re-read the command and raise property changes. OK and Apply call
 * the command's Apply, OK and Cancel call its Exit, and every handler attached in the constructor
 * is detached in Dispose.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Linq.Expressions;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Besides the six coordinate inputs it keeps no point data; the id and phase properties read
    /// the command directly, so the view model mostly forwards input and raises notifications.
    /// </summary>
    public class LengthMeasureCSViewModel : PreDialogViewModel


    {
        #region private fields definitions
        private LengthMeasureCommand _cadCommand;

        /// <summary>
        /// One input per coordinate; the X, Y and Z inputs of a point share one change handler, so
        /// an edit to any of them has the same effect.
        /// </summary>
        private ParametricInputViewModel _startPointXViewModel;
        private ParametricInputViewModel _startPointYViewModel;
        private ParametricInputViewModel _startPointZViewModel;

        private ParametricInputViewModel _endPointXViewModel;
        private ParametricInputViewModel _endPointYViewModel;
        private ParametricInputViewModel _endPointZViewModel;
        #endregion


        #region ctor
        public LengthMeasureCSViewModel()
        {
            _cadCommand = LengthMeasureCommand.Instance;

            // Each input wraps the matching ValueOrExpressionX, Y or Z of the command's start
            // point.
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

            // These events are static, so each keeps a reference to this instance until Dispose
            // detaches it; without that a closed dialog would go on reacting to command events.
            InteractiveCommand.WasApplied += CADCommand_WasApplied;

            LengthMeasureCommand.StartPointPlacingWasStarted += LinesCreateCommand_StartPointPlacingWasStarted;
            LengthMeasureCommand.EndPointPlacingWasStarted += LinesCreateCommand_EndPointPlacingWasStarted;
            LengthMeasureCommand.StartPointWasSet += LinesCreateCommand_StartPointWasSet;

            LengthMeasureCommand.EndPointWasSet += LinesCreateCommand_EndPointWasSet;


        }

        /// <summary>
        /// Re-reads all three start coordinates and the start id from the command; called wherever
        /// the command may have moved or replaced the start point.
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
        /// Only IsSelectingStartPoint is notified, as it is the one property derived from the
        /// command's phase.
        /// </summary>
        private void updateLinesCreatePhases()
        {
            RaisePropertyChanged(nameof(IsSelectingStartPoint), true);
        }


        private void LinesCreateCommand_StartPointWasSet()
        {
            updateStartPoint();
        }

        private void LinesCreateCommand_EndPointWasSet()
        {
            updateEndPoint();
        }

        /// <summary>
        /// Starting to place a point can change both the phase and the point, so both are
        /// refreshed; the end-point handler mirrors this.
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
        /// After Apply the command's points and phase may differ from what the dialog shows, so all
        /// three refresh helpers run.
        /// </summary>
        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
           
            updateStartPoint();

            updateEndPoint();

            updateLinesCreatePhases();
        }

      
        /// <summary>
        /// Fired when any start coordinate is edited: the cursor marker moves to the command's
        /// current start location and the start id is cleared.
        /// </summary>
        void startPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.StartPoint.Location;
            // Assigns through the StartPointId setter, so ProcessPointId is called with null and a
            // change for StartPointId is raised.
            StartPointId = null;
        }

       
        void endPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.EndPoint.Location;
            EndPointId = null;
        }
        #endregion


        #region overrides
        /// <summary>
        /// Apply is called before Exit; Cancel calls only Exit, so only OK and Apply reach the
        /// command's Apply.
        /// </summary>
        protected override void OKExecute()
        {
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
        #endregion


        #region public properties
        /// <summary>
        /// Two-way switch over the command's phase: true starts picking the start point, false
        /// starts picking the end point.
        /// </summary>
        public bool IsSelectingStartPoint
        {
            get
            {
                return _cadCommand.IsSelectingStartPoint;
            }
            set
            {
                // Setting the value already in force does nothing, so a repeated click causes no
                // phase restart, redraw or notification.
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
                             
                    // All viewports are redrawn after the switch, then the flag is re-notified so
                    // the bound control reads the command's new phase.
                    PreWindowManager.Instance.RedrawAllViewports();
                    RaisePropertyChanged(nameof(IsSelectingStartPoint), true);
                }
            }
        }

        public ParametricInputViewModel StartPointXViewModel
        {
            get
            {
                return _startPointXViewModel;
            }
        }

        public ParametricInputViewModel StartPointYViewModel
        {
            get
            {
                return _startPointYViewModel;
            }
        }


        public ParametricInputViewModel StartPointZViewModel
        {
            get
            {
                return _startPointZViewModel;
            }
        }


        public ParametricInputViewModel EndPointXViewModel
        {
            get
            {
                return _endPointXViewModel;
            }
        }

        public ParametricInputViewModel EndPointYViewModel
        {
            get
            {
                return _endPointYViewModel;
            }
        }


        public ParametricInputViewModel EndPointZViewModel
        {
            get
            {
                return _endPointZViewModel;
            }
        }

        /// <summary>
        /// Text id of the geometric point behind the start point, or null while StartPoint.GmPoint
        /// is null.
        /// </summary>
        public string StartPointId
        {
            get
            {
                return _cadCommand.StartPoint.GmPoint?.Id.ToString();
            }
            set
            {
                // ProcessPointId gets the three start coordinate inputs along with the raw text;
                // the change is raised afterwards in every case, so the box re-reads the getter.
                CmdHelperFunctions.ProcessPointId(_cadCommand.StartPoint, value, _cadCommand,
                        _startPointXViewModel,
                        _startPointYViewModel,
                        _startPointZViewModel);

                RaisePropertyChanged(() => StartPointId);
            }
        }

        /// <summary>
        /// Mirror of StartPointId for the end point, using the end coordinate inputs.
        /// </summary>
        public string EndPointId
        {
           
            get
            {
                return _cadCommand.EndPoint.GmPoint?.Id.ToString();
            }
            set
            {

                CmdHelperFunctions.ProcessPointId(_cadCommand.EndPoint, value, _cadCommand,
                        _endPointXViewModel,
                        _endPointYViewModel,
                        _endPointZViewModel);

                RaisePropertyChanged(() => EndPointId);
            }
        }
        #endregion


        /// <summary>
        /// Detaches the same eleven handlers the constructor attached, then lets the base class
        /// finish disposal.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;

            _startPointXViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
            _startPointYViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
            _startPointZViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;

            _endPointXViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
            _endPointYViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
            _endPointZViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;

            LengthMeasureCommand.StartPointPlacingWasStarted -= LinesCreateCommand_StartPointPlacingWasStarted;
            LengthMeasureCommand.EndPointPlacingWasStarted -= LinesCreateCommand_EndPointPlacingWasStarted;
            LengthMeasureCommand.StartPointWasSet -= LinesCreateCommand_StartPointWasSet;
            LengthMeasureCommand.EndPointWasSet -= LinesCreateCommand_EndPointWasSet;
            
            base.Dispose(dispose);
        }
    }
}
