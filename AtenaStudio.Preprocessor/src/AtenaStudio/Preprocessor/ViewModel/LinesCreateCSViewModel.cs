/*
 * Backs the line-creation dialog by forwarding every field to the shared LinesCreateCommand
 * singleton and mirroring that command's state back to the view. The start point and the
 * end/vector/direction point each get three ParametricInputViewModel objects bound to the
 * command's coordinate expressions, and a distance input is added beside them. Typing a coordinate
 * clears the bound point id, while a pick in the viewport comes back through StartPointWasSelected
 * or EndPointWasSelected. Static command events reset both pick toggles and refresh the inputs
 * whenever a placing phase starts or a command is applied, and Dispose detaches every handler the
 * constructor attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class LinesCreateCSViewModel : PreDialogViewModel
    {
        /// <summary>
        /// Singleton command that holds all line data; every property getter in this class reads
        /// straight from it rather than from a local copy.
        /// </summary>
        private LinesCreateCommand            _cadCommand;
        private ParametricInputViewModel      _startPointXViewModel;
        private ParametricInputViewModel      _startPointYViewModel;
        private ParametricInputViewModel      _startPointZViewModel;
        private ParametricInputViewModel      _endVectorDirectionXViewModel;
        private ParametricInputViewModel      _endVectorDirectionYViewModel;
        private ParametricInputViewModel      _endVectorDirectionZViewModel;
        private ParametricInputViewModel      _distanceViewModel;
        private RichCommand                   _selectStartPointCommand;
        private RichCommand                   _selectEndPointCommand;
        /// <summary>
        /// One saved pick state shared by both toggles and passed by reference to
        /// SelectPointCoordinates, so whichever toggle ran last leaves its state here for the next
        /// call.
        /// </summary>
        private SelectPointProperties          _savedSelectPointProperties;

        public LinesCreateCSViewModel()
        {
            _cadCommand = LinesCreateCommand.Instance;

            // Only the X input receives the constraint from CanAcceptOnlyNotNegativeCoordinates; Y
            // and Z use the plain constructor, and the same split is repeated for the second
            // point.
            _startPointXViewModel = new ParametricInputViewModel(_cadCommand.StartPoint.ValueOrExpressionX, GmObjectConstants.CanAcceptOnlyNotNegativeCoordinates());
            _startPointYViewModel = new ParametricInputViewModel(_cadCommand.StartPoint.ValueOrExpressionY);
            _startPointZViewModel = new ParametricInputViewModel(_cadCommand.StartPoint.ValueOrExpressionZ);

            // All three start axes share one handler, so an edit to any of X, Y or Z clears
            // StartPointId.
            _startPointXViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;
            _startPointYViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;
            _startPointZViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;

            _endVectorDirectionXViewModel = new ParametricInputViewModel(_cadCommand.EndVectorDirectionPoint.ValueOrExpressionX, GmObjectConstants.CanAcceptOnlyNotNegativeCoordinates());
            _endVectorDirectionYViewModel = new ParametricInputViewModel(_cadCommand.EndVectorDirectionPoint.ValueOrExpressionY);
            _endVectorDirectionZViewModel = new ParametricInputViewModel(_cadCommand.EndVectorDirectionPoint.ValueOrExpressionZ);

            _endVectorDirectionXViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;
            _endVectorDirectionYViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;
            _endVectorDirectionZViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;

            // The distance handler is empty, so an edit here neither moves the cursor marker nor
            // clears EndPointId.
            _distanceViewModel = new ParametricInputViewModel(_cadCommand.Distance);
            _distanceViewModel.ValueOrExpressionWasChanged += distanceViewModel_ValueOrExpressionWasChanged;

            _savedSelectPointProperties = new SelectPointProperties();

            // While one toggle picks, the other cannot be pressed: a click fills one point.
            _selectStartPointCommand = new RichCommand(selectStartPointExecute, o => !_cadCommand.IsSelectingCoordinates || _cadCommand.PickedPoint == _cadCommand.StartPoint);
            // Example: while the start toggle is picking, PickedPoint is StartPoint, so this
            // predicate is false and the end toggle stays disabled until IsSelectingCoordinates
            // turns false.
            _selectEndPointCommand = new RichCommand(selectEndPointExecute, o => !_cadCommand.IsSelectingCoordinates || _cadCommand.PickedPoint == _cadCommand.EndVectorDirectionPoint);

            // Built once from the localized items of LinesCreateMethods; the private setter is
            // only used here, so the list is not rebuilt later.
            AvailableMethods = typeof(LinesCreateMethods).GetLocalized().ToList();

            // These events are static and accessed through the type, so the handlers fire
            // regardless of which dialog instance is open and would keep this instance reachable
            // until Dispose removes them.
            InteractiveCommand.WasApplied += CADCommand_WasApplied;
            LinesCreateCommand.StartPointPlacingWasStarted += LinesCreateCommand_StartPointPlacingWasStarted;
            LinesCreateCommand.EndPointPlacingWasStarted += LinesCreateCommand_EndPointPlacingWasStarted;
            LinesCreateCommand.StartPointWasSet += LinesCreateCommand_StartPointWasSet;
            LinesCreateCommand.EndPointWasSet += LinesCreateCommand_EndPointWasSet;
            LinesCreateCommand.StartPointWasSelected += LinesCreateCommand_StartPointWasSelected;
            LinesCreateCommand.EndPointWasSelected += LinesCreateCommand_EndPointWasSelected;
        }

        /// <summary>
        /// Re-reads the three start inputs from the command and notifies StartPointId, for use
        /// after the command changes the start point itself.
        /// </summary>
        private void updateStartPoint()
        {
            StartPointXViewModel.UpdateProperties();
            StartPointYViewModel.UpdateProperties();
            StartPointZViewModel.UpdateProperties();
            RaisePropertyChanged(() => StartPointId);
        }

        /// <summary>
        /// Same as updateStartPoint for the second point, and also refreshes the distance input
        /// before notifying EndPointId.
        /// </summary>
        private void updateEndPoint()
        {
            EndVectorDirectionXViewModel.UpdateProperties();
            EndVectorDirectionYViewModel.UpdateProperties();
            EndVectorDirectionZViewModel.UpdateProperties();
            DistanceViewModel.UpdateProperties();
            RaisePropertyChanged(() => EndPointId);
        }

        /// <summary>
        /// Both flags are raised together because both compare the same LinesCreatePhase value, so
        /// a phase change can flip either of them.
        /// </summary>
        private void updateLinesCreatePhases()
        {
            RaisePropertyChanged(() => IsPlacingStartPoint);
            RaisePropertyChanged(() => IsPlacingEndPoint);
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
        /// Unchecks both toggles first and then runs both execute handlers, so
        /// SelectPointCoordinates sees each toggle unchecked; because the end handler runs last,
        /// PickedPoint is left as EndVectorDirectionPoint.
        /// </summary>
        private void LinesCreateCommand_StartPointPlacingWasStarted(object sender, EventArgs e)
        {
            SelectStartPointCommand.IsChecked = false;
            SelectEndPointCommand.IsChecked = false;
            selectStartPointExecute(null);
            selectEndPointExecute(null);

            updateLinesCreatePhases();
            updateStartPoint();
        }

        /// <summary>
        /// Same toggle reset as the start phase, but refreshes the second point's inputs instead of
        /// the start point's.
        /// </summary>
        private void LinesCreateCommand_EndPointPlacingWasStarted(object sender, EventArgs e)
        {
            SelectStartPointCommand.IsChecked = false;
            SelectEndPointCommand.IsChecked = false;
            selectStartPointExecute(null);
            selectEndPointExecute(null);

            updateLinesCreatePhases();
            updateEndPoint();
        }

        /// <summary>
        /// The sender is not checked, so this runs on any raise of InteractiveCommand.WasApplied;
        /// it resets the toggles like the phase handlers, refreshes both points and the phases,
        /// then clears LineName through its setter so the command's name is reset as well.
        /// </summary>
        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            SelectStartPointCommand.IsChecked = false;
            SelectEndPointCommand.IsChecked = false;
            selectStartPointExecute(null);
            selectEndPointExecute(null);

            updateStartPoint();
            updateEndPoint();
            updateLinesCreatePhases();
            LineName = null;
        }

        /// <summary>
        /// Runs on each edit of a start coordinate: the cursor marker moves to the command's
        /// recomputed start location, and assigning null to StartPointId calls ProcessPointId with
        /// null and raises the id change.
        /// </summary>
        private void startPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.StartPoint.Location;
            StartPointId = null;
        }

        /// <summary>
        /// Same as the start handler, applied to the second point and EndPointId.
        /// </summary>
        private void endPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.EndVectorDirectionPoint.Location;
            EndPointId = null;
        }

        private void distanceViewModel_ValueOrExpressionWasChanged()
        {
        }
        
        /// <summary>
        /// Hands the three second-point inputs, a callback that raises EndPointId and the end
        /// toggle to ReactOnPointWasSelected after a viewport pick.
        /// </summary>
        private void LinesCreateCommand_EndPointWasSelected()
        {
            CmdHelperFunctions.ReactOnPointWasSelected(_endVectorDirectionXViewModel, _endVectorDirectionYViewModel, _endVectorDirectionZViewModel,
                () =>
                {
                    RaisePropertyChanged(() => EndPointId);
                }, _selectEndPointCommand ); 
        }

        /// <summary>
        /// Start-point counterpart of the end handler, using the start inputs, StartPointId and the
        /// start toggle.
        /// </summary>
        private void LinesCreateCommand_StartPointWasSelected()
        {
            CmdHelperFunctions.ReactOnPointWasSelected(_startPointXViewModel, _startPointYViewModel, _startPointZViewModel, 
                () =>
                {
                    RaisePropertyChanged(() => StartPointId);
                }, _selectStartPointCommand);
        }

        /// <summary>
        /// Each visibility getter returns Visible only for its own method, so at most one panel
        /// shows; for example StartAndVector makes VectorVisibility Visible and the other two
        /// Collapsed.
        /// </summary>
        private void updateVisibilitiesAccordingToSelectedMethod()
        {
            RaisePropertyChanged(() => EndPointVisibility);
            RaisePropertyChanged(() => VectorVisibility);
            RaisePropertyChanged(() => DistanceDirectionVisibility);
        }

        /// <summary>
        /// Writes through to the command and raises a change only when the text differs, so
        /// assigning the same name raises nothing.
        /// </summary>
        public string LineName
        {
            get { return _cadCommand.LineName; }
            set
            {
                if (_cadCommand.LineName != value)
                {
                    _cadCommand.LineName = value;
                    RaisePropertyChanged(() => LineName);
                }
            }
        }

        /// <summary>
        /// A new method raises the three visibilities before Method itself, and nothing happens
        /// when the same method is assigned again.
        /// </summary>
        public LinesCreateMethods Method
        {
            get { return _cadCommand.Method; }
            set
            {
                if (_cadCommand.Method != value)
                {
                    _cadCommand.Method = value;
                    updateVisibilitiesAccordingToSelectedMethod();
                    RaisePropertyChanged(() => Method);
                }
            }
        }

        public List<LocalizedEnumItem> AvailableMethods { get; private set; }

        public System.Windows.Visibility EndPointVisibility
        {
            get
            {
                return (Method == LinesCreateMethods.StartAndEndPoint) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        public System.Windows.Visibility VectorVisibility
        {
            get
            {
                return Method == LinesCreateMethods.StartAndVector ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        public System.Windows.Visibility DistanceDirectionVisibility
        {
            get
            {
                return Method == LinesCreateMethods.StartPointAndDistanceDirection ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The getter compares the command's phase, and assigning false is ignored, so only
        /// choosing this phase has an effect; after StartPlacingStartPoint all viewports are
        /// redrawn and both flags are raised because both derive from one phase value.
        /// </summary>
        public bool IsPlacingStartPoint
        {
            get { return _cadCommand.LinesCreatePhase == LinesCreatePhases.PlacingStartPoint; }
            set
            {
                if (value == true)
                {
                    _cadCommand.StartPlacingStartPoint();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => IsPlacingStartPoint);
                    RaisePropertyChanged(() => IsPlacingEndPoint);
                }
            }
        }

        /// <summary>
        /// Mirror of IsPlacingStartPoint that starts the second point's phase instead.
        /// </summary>
        public bool IsPlacingEndPoint
        {
            get { return _cadCommand.LinesCreatePhase == LinesCreatePhases.PlacingEndPoint; }
            set
            {
                if (value == true)
                {
                    _cadCommand.StartPlacingEndPoint();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => IsPlacingStartPoint);
                    RaisePropertyChanged(() => IsPlacingEndPoint);
                }
            }
        }
        
        /// <summary>
        /// Changing this option, like CreateSurface below, redraws all viewports right after the
        /// command value changes; an unchanged value skips both.
        /// </summary>
        public bool CreateClosedPolygon
        {
            get { return _cadCommand.CreateClosedPolygon; }
            set
            {
                if (_cadCommand.CreateClosedPolygon != value)
                {
                    _cadCommand.CreateClosedPolygon = value;
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => CreateClosedPolygon);
                }
            }
        }

        public bool CreateSurface
        {
            get { return _cadCommand.CreateSurface; }
            set
            {
                if (_cadCommand.CreateSurface != value)
                {
                    _cadCommand.CreateSurface = value;
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => CreateSurface);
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

        public ParametricInputViewModel EndVectorDirectionXViewModel
        {
            get { return _endVectorDirectionXViewModel; }
        }

        public ParametricInputViewModel EndVectorDirectionYViewModel
        {
            get { return _endVectorDirectionYViewModel; }
        }

        public ParametricInputViewModel EndVectorDirectionZViewModel
        {
            get { return _endVectorDirectionZViewModel; }
        }

        public ParametricInputViewModel DistanceViewModel
        {
            get { return _distanceViewModel; }
        }

        public RichCommand SelectStartPointCommand
        {
            get { return _selectStartPointCommand; }
        }

        public RichCommand SelectEndPointCommand
        {
            get { return _selectEndPointCommand; }
        }
        
        /// <summary>
        /// Null when the start point is not linked to a model point, otherwise that point's Id as
        /// text; the setter passes the text and the three start inputs to ProcessPointId and raises
        /// the change even when the value is unchanged.
        /// </summary>
        public string StartPointId
        {
            get { return _cadCommand.StartPoint.GmPoint == null ? null : _cadCommand.StartPoint.GmPoint.Id.ToString(); }
            set
            {
                CmdHelperFunctions.ProcessPointId(_cadCommand.StartPoint, value, _cadCommand, StartPointXViewModel, StartPointYViewModel, StartPointZViewModel);
                RaisePropertyChanged(() => StartPointId);
            }
        }

        /// <summary>
        /// Same as StartPointId, read from and written to EndVectorDirectionPoint with the second
        /// point's inputs.
        /// </summary>
        public string EndPointId
        {
            get { return _cadCommand.EndVectorDirectionPoint.GmPoint == null ? null : _cadCommand.EndVectorDirectionPoint.GmPoint.Id.ToString(); }
            set
            {
                CmdHelperFunctions.ProcessPointId(_cadCommand.EndVectorDirectionPoint, value, _cadCommand, EndVectorDirectionXViewModel, EndVectorDirectionYViewModel, EndVectorDirectionZViewModel);
                RaisePropertyChanged(() => EndPointId);
            }
        }

        /// <summary>
        /// Apply runs before Exit, so the current input is applied before the command ends and the
        /// base closes.
        /// </summary>
        protected override void OKExecute()
        {
            _cadCommand.Apply();
            _cadCommand.Exit();
            base.OKExecute();
        }

        /// <summary>
        /// Applies without calling Exit, unlike OKExecute, so the command stays active.
        /// </summary>
        protected override void ApplyExecute()
        {
            _cadCommand.Apply();
            base.ApplyExecute();
        }

        /// <summary>
        /// Exit runs without Apply.
        /// </summary>
        protected override void CancelExecute()
        {
            _cadCommand.Exit();
            base.CancelExecute();
        }
        
        /// <summary>
        /// The toggle names its own point to the command; a pick made in the viewport asks the
        /// toggles again whether they can be pressed.
        /// </summary>
        private void selectStartPointExecute(object param)
        {
            // PickedPoint is set first so both can-execute predicates see it when
            // InvalidateRequerySuggested makes WPF query them again.
            _cadCommand.PickedPoint = _cadCommand.StartPoint;
            CmdHelperFunctions.SelectPointCoordinates(_cadCommand, SelectStartPointCommand, ref _savedSelectPointProperties);
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Same as selectStartPointExecute, with EndVectorDirectionPoint as the picked point and
        /// the end toggle passed to the helper.
        /// </summary>
        private void selectEndPointExecute(object param)
        {
            _cadCommand.PickedPoint = _cadCommand.EndVectorDirectionPoint;
            CmdHelperFunctions.SelectPointCoordinates(_cadCommand, SelectEndPointCommand, ref _savedSelectPointProperties);
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Detaches every handler added in the constructor before the base dispose; a handler left
        /// on a static event would keep this instance reachable.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;
            _startPointXViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
            _startPointYViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
            _startPointZViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
            _endVectorDirectionXViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
            _endVectorDirectionYViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
            _endVectorDirectionZViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
            _distanceViewModel.ValueOrExpressionWasChanged -= distanceViewModel_ValueOrExpressionWasChanged;
            LinesCreateCommand.StartPointPlacingWasStarted -= LinesCreateCommand_StartPointPlacingWasStarted;
            LinesCreateCommand.EndPointPlacingWasStarted -= LinesCreateCommand_EndPointPlacingWasStarted;
            LinesCreateCommand.StartPointWasSet -= LinesCreateCommand_StartPointWasSet;
            LinesCreateCommand.EndPointWasSet -= LinesCreateCommand_EndPointWasSet;
            LinesCreateCommand.StartPointWasSelected -= LinesCreateCommand_StartPointWasSelected;
            LinesCreateCommand.EndPointWasSelected -= LinesCreateCommand_EndPointWasSelected;

            base.Dispose(dispose);
        }
    }
}
