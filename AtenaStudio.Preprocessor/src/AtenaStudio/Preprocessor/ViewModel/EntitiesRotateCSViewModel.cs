/*
 * Backs the rotate dialog as a thin layer over the one shared EntitiesRotateCommand, which holds
 * all of the real state: selection phase, method, the three points, the angle or radius, and the
 * copy and revolve options. Property setters write straight into the command and raise change
 * notifications, often for other properties computed from the same state. The command reports back
 * through static events: a locating phase started, a point was set or picked in the viewport,
 * selection started or changed, or it was applied. Each handler then refreshes the affected
 * coordinate inputs, ids and phase flags. The constructor subscribes to every one of these events
 * and Dispose removes each subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
    #region Rotate command view model

    /// <summary>
    /// Point picking is a toggle per point: while one toggle is active, the command's
    /// IsSelectingCoordinates is set and PickedPoint names the point being filled, and this state
    /// gates which toggles can be pressed.
    /// </summary>
    public class EntitiesRotateCSViewModel : PreDialogViewModel
    {
        /// <summary>
        /// Shared singleton command; every bound property reads from and writes to it, so two
        /// instances of this view model would see and change the same state.
        /// </summary>
        private EntitiesRotateCommand _cadCommand;

        /// <summary>
        /// Each coordinate of each point has its own input view model, built over the matching
        /// ValueOrExpression of the command's point, so typed values and expressions land in the
        /// command directly.
        /// </summary>
        private ParametricInputViewModel _firstPointXViewModel;
        private ParametricInputViewModel _firstPointYViewModel;
        private ParametricInputViewModel _firstPointZViewModel;
        private ParametricInputViewModel _secondPointXViewModel;
        private ParametricInputViewModel _secondPointYViewModel;
        private ParametricInputViewModel _secondPointZViewModel;
        private ParametricInputViewModel _thirdPointXViewModel;
        private ParametricInputViewModel _thirdPointYViewModel;
        private ParametricInputViewModel _thirdPointZViewModel;
        /// <summary>
        /// Geometry selection part of the dialog, built over the same command so its selection
        /// options act on this rotate operation.
        /// </summary>
        private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel;
        /// <summary>
        /// One input shared by the angle and radius methods; which meaning applies depends on
        /// Method, and the labels and visibilities switch accordingly.
        /// </summary>
        private ParametricInputViewModel _angleOrRadiusViewModel;

        /// <summary>
        /// Toggle commands that start picking a point's coordinates in the viewport;
        /// CmdHelperFunctions sets their IsChecked state, and
        /// CADCommand_GeometrySelectingWasStarted clears it.
        /// </summary>
        private RichCommand _selectFirstPointCommand;
        private RichCommand _selectSecondPointCommand;
        private RichCommand _selectThirdPointCommand;

        private RelayCommand _setAngleCommand;
        private RelayCommand _negateAngleCommand;

        /// <summary>
        /// Passed by ref to CmdHelperFunctions.SelectPointCoordinates when a pick starts; its
        /// MaxNumberOfSelectedEntities is written back to the selection manager when geometry
        /// selection resumes, undoing the limit set for the pick.
        /// </summary>
        private SelectPointProperties _savedSelectPointProperties;

        public EntitiesRotateCSViewModel()
        {
            _cadCommand = EntitiesRotateCommand.Instance;

            _geometrySelectTemplateViewModel = new GeometrySelectTemplateViewModel(_cadCommand);
            // Plane and axisymmetric projects have no solids or 3D interfaces to rotate, so those
            // selection options are hidden.
            if (PreProject.Instance.SpaceType == SpaceType.Atena2D || PreProject.Instance.SpaceType == SpaceType.Axisymmetric)
            {
                _geometrySelectTemplateViewModel.SelectSolidsVisibility = Visibility.Collapsed;
                _geometrySelectTemplateViewModel.SelectInterfaces3dVisibility = Visibility.Collapsed;
            }
            // Selection changes from the template go to the same handler as the static
            // InteractiveCommand event, so both paths reduce the selection and refresh
            // CanSelectOtherPoint.
            _geometrySelectTemplateViewModel.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;

            // All three coordinates of a point share one handler, so editing X, Y or Z alike drops
            // the point's id link.
            _firstPointXViewModel = new ParametricInputViewModel(_cadCommand.FirstPoint.ValueOrExpressionX, false);
            _firstPointYViewModel = new ParametricInputViewModel(_cadCommand.FirstPoint.ValueOrExpressionY, false);
            _firstPointZViewModel = new ParametricInputViewModel(_cadCommand.FirstPoint.ValueOrExpressionZ, false);
            _firstPointXViewModel.ValueOrExpressionWasChanged += firstPointViewModel_ValueOrExpressionWasChanged;
            _firstPointYViewModel.ValueOrExpressionWasChanged += firstPointViewModel_ValueOrExpressionWasChanged;
            _firstPointZViewModel.ValueOrExpressionWasChanged += firstPointViewModel_ValueOrExpressionWasChanged;

            _secondPointXViewModel = new ParametricInputViewModel(_cadCommand.SecondPoint.ValueOrExpressionX, false);
            _secondPointYViewModel = new ParametricInputViewModel(_cadCommand.SecondPoint.ValueOrExpressionY, false);
            _secondPointZViewModel = new ParametricInputViewModel(_cadCommand.SecondPoint.ValueOrExpressionZ, false);
            _secondPointXViewModel.ValueOrExpressionWasChanged += secondPointViewModel_ValueOrExpressionWasChanged;
            _secondPointYViewModel.ValueOrExpressionWasChanged += secondPointViewModel_ValueOrExpressionWasChanged;
            _secondPointZViewModel.ValueOrExpressionWasChanged += secondPointViewModel_ValueOrExpressionWasChanged;

            _thirdPointXViewModel = new ParametricInputViewModel(_cadCommand.ThirdPoint.ValueOrExpressionX, false);
            _thirdPointYViewModel = new ParametricInputViewModel(_cadCommand.ThirdPoint.ValueOrExpressionY, false);
            _thirdPointZViewModel = new ParametricInputViewModel(_cadCommand.ThirdPoint.ValueOrExpressionZ, false);
            _thirdPointXViewModel.ValueOrExpressionWasChanged += thirdPointViewModel_ValueOrExpressionWasChanged;
            _thirdPointYViewModel.ValueOrExpressionWasChanged += thirdPointViewModel_ValueOrExpressionWasChanged;
            _thirdPointZViewModel.ValueOrExpressionWasChanged += thirdPointViewModel_ValueOrExpressionWasChanged;

            // Plain value input for the angle or radius; setAngleExecute and negateAngleExecute
            // also write to it.
            _angleOrRadiusViewModel = new ParametricInputViewModel(_cadCommand.AngleOrRadius, false);

            _savedSelectPointProperties = new SelectPointProperties();

            // A toggle can be pressed only while a point is located, and not while another picks.
            _selectFirstPointCommand = new RichCommand(selectFirstPointExecute, o => !IsSelectingGeometry && (!_cadCommand.IsSelectingCoordinates || _cadCommand.PickedPoint == _cadCommand.FirstPoint));
            // Same gating as the first toggle: for example, while the second point is being
            // picked, PickedPoint is SecondPoint, so only this toggle stays enabled and can be
            // pressed again to end the pick.
            _selectSecondPointCommand = new RichCommand(selectSecondPointExecute, o => !IsSelectingGeometry && (!_cadCommand.IsSelectingCoordinates || _cadCommand.PickedPoint == _cadCommand.SecondPoint));
            _selectThirdPointCommand = new RichCommand(selectThirdPointExecute, o => !IsSelectingGeometry && (!_cadCommand.IsSelectingCoordinates || _cadCommand.PickedPoint == _cadCommand.ThirdPoint));

            // Both commands take the angle as a bound parameter or read it from the input; neither
            // has a CanExecute check.
            _setAngleCommand = new RelayCommand(setAngleExecute);
            _negateAngleCommand = new RelayCommand(negateAngleExecute);

            // Filled once from the localized items of the EntitiesRotateMethods enum; it does not
            // change while the dialog is open.
            AvailableMethods = typeof(EntitiesRotateMethods).GetLocalized().ToList();

            // These events are static, so the subscriptions hold this instance until Dispose
            // removes them.
            InteractiveCommand.GeometrySelectingWasStarted += CADCommand_GeometrySelectingWasStarted;

            InteractiveCommand.WasApplied += CADCommand_WasApplied;
            InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;

            // The Located events mark a phase change and the WasSet events mark a point change;
            // handlers refresh the phase flags only on the former.
            EntitiesRotateCommand.FirstPointLocatingWasStarted += EntitiesRotateCommand_FirstPointLocatingWasStarted;
            EntitiesRotateCommand.FirstPointWasSet += EntitiesRotateCommand_FirstPointWasSet;
            EntitiesRotateCommand.SecondPointLocatingWasStarted += EntitiesRotateCommand_SecondPointLocatingWasStarted;
            EntitiesRotateCommand.SecondPointWasSet += EntitiesRotateCommand_SecondPointLocationWasSet;
            EntitiesRotateCommand.ThirdPointLocatingWasStarted += EntitiesRotateCommand_ThirdPointLocatingWasStarted;
            EntitiesRotateCommand.ThirdPointWasSet += EntitiesRotateCommand_ThirdPointLocationWasSet;

            // Raised when a pick in the viewport fills a point; each handler hands its point's
            // inputs and toggle to CmdHelperFunctions.ReactOnPointWasSelected.
            EntitiesRotateCommand.FirstPointWasSelected += EntitiesRotateCommand_FirstPointWasSelected;
            EntitiesRotateCommand.SecondPointWasSelected += EntitiesRotateCommand_SecondPointWasSelected;
            EntitiesRotateCommand.ThirdPointWasSelected += EntitiesRotateCommand_ThirdPointWasSelected;
        }

        #region Selection event handling

        /// <summary>
        /// Reduces the selection to only the highest geometry before anything reads it.
        /// CanSelectOtherPoint depends on the selected count, so it is re-raised here.
        /// </summary>
        private void CADCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
            DataCenter.Instance.SaveSelectedOnlyTheHighestGeometry();
            RaisePropertyChanged(() => CanSelectOtherPoint);
        }

        #endregion

        #region Points command event handling

        /// <summary>
        /// A typed coordinate moves the cursor marker to the point's new location and clears
        /// FirstPointId through its setter, which runs ProcessPointId with null, so the point no
        /// longer refers to a geometric point id.
        /// </summary>
        private void firstPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.FirstPoint.Location;
            FirstPointId = null;
        }

        private void secondPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.SecondPoint.Location;
            SecondPointId = null;
        }

        private void thirdPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.ThirdPoint.Location;
            ThirdPointId = null;
        }

        /// <summary>
        /// A phase change updates the phase flags and the toggles' enabled state first, then
        /// reloads the point's inputs and id from the command.
        /// </summary>
        private void EntitiesRotateCommand_FirstPointLocatingWasStarted(object sender, EventArgs e)
        {
            updateRotatePhases();
            updateFirstPoint();
        }
        private void EntitiesRotateCommand_FirstPointWasSet()
        {
            updateFirstPoint();
        }

        private void EntitiesRotateCommand_SecondPointLocatingWasStarted(object sender, EventArgs e)
        {
            updateRotatePhases();
            updateSecondPoint();
        }
        private void EntitiesRotateCommand_SecondPointLocationWasSet()
        {
            updateSecondPoint();
        }

        private void EntitiesRotateCommand_ThirdPointLocatingWasStarted(object sender, EventArgs e)
        {
            updateRotatePhases();
            updateThirdPoint();
        }
        private void EntitiesRotateCommand_ThirdPointLocationWasSet()
        {
            updateThirdPoint();
        }

        /// <summary>
        /// Runs for every InteractiveCommand that starts geometry selection, not only for this
        /// dialog's command; the phase flags are refreshed afterwards in both cases.
        /// </summary>
        private void CADCommand_GeometrySelectingWasStarted(object sender, EventArgs e)
        {
            // Back to selection (Escape, Apply) with a point pick still pressed: the pick ends and
            // its one-point limit goes; selection sets its own mode and filter.
            if (_cadCommand.IsSelectingCoordinates)
            {
                // Chained assignment: all three toggles and the command's IsSelectingCoordinates
                // flag become false in one statement, whichever toggle was active.
                _selectFirstPointCommand.IsChecked = _selectSecondPointCommand.IsChecked = _selectThirdPointCommand.IsChecked = _cadCommand.IsSelectingCoordinates = false;
                // Restores the selection limit saved when the pick started, so selecting several
                // entities works again.
                Graphics.SelectionManager.Instance.MaxNumberOfSelectedEntities = _savedSelectPointProperties.MaxNumberOfSelectedEntities;
            }
            RaisePropertyChanged(() => CanSelectOtherPoint);
            updateRotatePhases();
        }

        /// <summary>
        /// Apply can change the points and the angle, so all three points (the third also reloads
        /// AngleOrRadius) and the phase flags are reloaded. Selection count may change too, so
        /// CanSelectOtherPoint is re-raised.
        /// </summary>
        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            updateFirstPoint();
            updateSecondPoint();
            updateThirdPoint();
            updateRotatePhases();
            RaisePropertyChanged(() => CanSelectOtherPoint);
        }

        /// <summary>
        /// The helper receives the point's three coordinate inputs and its toggle; the local
        /// function is its callback and re-raises the id, which the pick may have set to a
        /// geometric point.
        /// </summary>
        private void EntitiesRotateCommand_FirstPointWasSelected()
        {
            CmdHelperFunctions.ReactOnPointWasSelected(_firstPointXViewModel, _firstPointYViewModel, _firstPointZViewModel, reactExecute, _selectFirstPointCommand);

            void reactExecute()
            {
                RaisePropertyChanged(() => FirstPointId);
            }
        }

        private void EntitiesRotateCommand_ThirdPointWasSelected()
        {
            CmdHelperFunctions.ReactOnPointWasSelected(_thirdPointXViewModel, _thirdPointYViewModel, _thirdPointZViewModel, reactExecute, _selectThirdPointCommand);

            void reactExecute()
            {
                RaisePropertyChanged(() => ThirdPointId);
            }
        }

        private void EntitiesRotateCommand_SecondPointWasSelected()
        {
            CmdHelperFunctions.ReactOnPointWasSelected(_secondPointXViewModel, _secondPointYViewModel, _secondPointZViewModel, reactExecute, _selectSecondPointCommand);

            void reactExecute()
            {
                RaisePropertyChanged(() => SecondPointId);
            }
        }

        #endregion

        #region Commands logic

        /// <summary>
        /// Apply runs before Exit, so the rotation is carried out while the command is still
        /// active; the base call comes last.
        /// </summary>
        protected override void OKExecute()
        {
            _cadCommand.Apply();
            _cadCommand.Exit();

            base.OKExecute();
        }

        /// <summary>
        /// Unlike OK, the command stays active after Apply, so the dialog can rotate again with the
        /// same settings.
        /// </summary>
        protected override void ApplyExecute()
        {
            _cadCommand.Apply();
            base.ApplyExecute();
        }

        /// <summary>
        /// Exits the command without applying anything.
        /// </summary>
        protected override void CancelExecute()
        {
            _cadCommand.Exit();
            base.CancelExecute();
        }

        /// <summary>
        /// Each toggle names its own point to the command; a pick made in the viewport asks the
        /// toggles again whether they can be pressed.
        /// </summary>
        private void selectFirstPointExecute(object param)
        {
            _cadCommand.PickedPoint = _cadCommand.FirstPoint;
            CmdHelperFunctions.SelectPointCoordinates(_cadCommand, SelectFirstPointCommand, ref _savedSelectPointProperties);
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// Same as the first point, with SecondPoint as the picked point and its own toggle.
        /// </summary>
        private void selectSecondPointExecute(object param)
        {
            _cadCommand.PickedPoint = _cadCommand.SecondPoint;
            CmdHelperFunctions.SelectPointCoordinates(_cadCommand, SelectSecondPointCommand, ref _savedSelectPointProperties);
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// Same as the first point, with ThirdPoint as the picked point and its own toggle.
        /// </summary>
        private void selectThirdPointExecute(object param)
        {
            _cadCommand.PickedPoint = _cadCommand.ThirdPoint;
            CmdHelperFunctions.SelectPointCoordinates(_cadCommand, SelectThirdPointCommand, ref _savedSelectPointProperties);
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The command parameter is parsed with double.Parse under the current culture, so a value
        /// that is not numeric throws. For example, a parameter of "90" stores 90 with no
        /// expression. The input is then locked and the viewports redrawn to show the new preview.
        /// </summary>
        private void setAngleExecute(object param)
        {
            AngleOrRadiusViewModel.SetValueAndExpression(double.Parse(param.ToString()), null);
            AngleOrRadiusViewModel.IsLocked = true;
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }
        /// <summary>
        /// Reads the evaluated Result, not the expression text, and stores its negation as a plain
        /// value. For example, an expression giving 30 becomes -30 and the expression is dropped.
        /// The input is locked as in setAngleExecute.
        /// </summary>
        private void negateAngleExecute(object param)
        {
            double angle = AngleOrRadiusViewModel.ValueOrExpressionData.Result;
            AngleOrRadiusViewModel.SetValueAndExpression(-angle, null);
            AngleOrRadiusViewModel.IsLocked = true;
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }


        /// <summary>
        /// Re-raises all four phase flags together, since only one of them is true at a time, then
        /// asks WPF to re-check CanExecute, as the toggles depend on IsSelectingGeometry.
        /// </summary>
        private void updateRotatePhases()
        {
            RaisePropertyChanged(() => IsSelectingGeometry);
            RaisePropertyChanged(() => IsSelectingFirstPoint);
            RaisePropertyChanged(() => IsSelectingSecondPoint);
            RaisePropertyChanged(() => IsSelectingThirdPoint);
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// Reloads the three coordinate inputs from the command's point, then the id, after the
        /// command changed the point itself.
        /// </summary>
        private void updateFirstPoint()
        {
            FirstPointXViewModel.UpdateProperties(false);
            FirstPointYViewModel.UpdateProperties(false);
            FirstPointZViewModel.UpdateProperties(false);
            RaisePropertyChanged(() => FirstPointId);
        }
        private void updateSecondPoint()
        {
            SecondPointXViewModel.UpdateProperties(false);
            SecondPointYViewModel.UpdateProperties(false);
            SecondPointZViewModel.UpdateProperties(false);
            RaisePropertyChanged(() => SecondPointId);
        }
        /// <summary>
        /// Also reloads AngleOrRadius, so every caller that refreshes the third point refreshes the
        /// angle or radius too.
        /// </summary>
        private void updateThirdPoint()
        {
            ThirdPointXViewModel.UpdateProperties(false);
            ThirdPointYViewModel.UpdateProperties(false);
            ThirdPointZViewModel.UpdateProperties(false);
            AngleOrRadiusViewModel.UpdateProperties(false);
            RaisePropertyChanged(() => ThirdPointId);
        }

        /// <summary>
        /// Raised after Method changes, because every visibility and label below is computed from
        /// Method.
        /// </summary>
        private void updateVisibilitiesAndLabelsAccordingToMethod()
        {
            RaisePropertyChanged(() => ThirdPointVisibility);
            RaisePropertyChanged(() => AngleVisibility);
            RaisePropertyChanged(() => AnglePointVisibility);
            RaisePropertyChanged(() => RadiusVisibility);

            RaisePropertyChanged(() => FirstPointLabel);
            RaisePropertyChanged(() => SecondPointLabel);
            RaisePropertyChanged(() => ThirdPointLabel);
        }

        #endregion

        #region Properties

        /// <summary>
        /// True once at least one geometric object is selected; handlers re-raise it whenever the
        /// selection may have changed.
        /// </summary>
        public bool CanSelectOtherPoint => DataCenter.Instance.SelectedGmObjectsCount > 0;

        /// <summary>
        /// Only the two three-point methods use the third point. For example, with StartEndInterior
        /// the third input is shown, while with CenterStartAngle it is collapsed.
        /// </summary>
        public Visibility ThirdPointVisibility
        {
            get
            {
                if (Method == EntitiesRotateMethods.StartEndInterior || Method == EntitiesRotateMethods.StartInteriorEnd)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Each of these visibilities matches exactly one method, so at most one of the angle,
        /// angle-point and radius inputs shows at a time.
        /// </summary>
        public Visibility AngleVisibility
        {
            get
            {
                if (Method == EntitiesRotateMethods.AxisStartAxisEndAngle)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        public Visibility AnglePointVisibility
        {
            get
            {
                if (Method == EntitiesRotateMethods.CenterStartAngle)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        public Visibility RadiusVisibility
        {
            get
            {
                if (Method == EntitiesRotateMethods.StartEndRadius)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Labels are numbered from 2. The switch covers every method these visibilities name, but
        /// any method missing from it throws NotImplementedException, so a new method needs a case
        /// here and in SecondPointLabel.
        /// </summary>
        public string FirstPointLabel
        {
            get
            {
                string prefix = "2. ";
                switch (this.Method)
                {
                    case EntitiesRotateMethods.AxisStartAxisEndAngle:
                        return prefix + "Axis start point";
                    case EntitiesRotateMethods.CenterStartAngle:
                        return prefix + "Center point";
                    case EntitiesRotateMethods.StartEndRadius:
                    case EntitiesRotateMethods.StartInteriorEnd:
                    case EntitiesRotateMethods.StartEndInterior:
                        return prefix + "Start point";
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// With StartInteriorEnd the second point is the interior one; with StartEndInterior it is
        /// the end point, and the third label swaps to match.
        /// </summary>
        public string SecondPointLabel
        {
            get
            {
                string prefix = "3. ";
                switch (this.Method)
                {
                    case EntitiesRotateMethods.AxisStartAxisEndAngle:
                        return prefix + "Axis end point";
                    case EntitiesRotateMethods.CenterStartAngle:
                        return prefix + "Start point";
                    case EntitiesRotateMethods.StartEndRadius:
                    case EntitiesRotateMethods.StartEndInterior:
                        return prefix + "End point";
                    case EntitiesRotateMethods.StartInteriorEnd:
                        return prefix + "Interior point";
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Does not throw: methods without a third point get an empty label, as the third input is
        /// collapsed for them.
        /// </summary>
        public string ThirdPointLabel
        {
            get
            {
                string prefix = "4. ";
                switch (this.Method)
                {
                    case EntitiesRotateMethods.StartEndInterior:
                        return prefix + "Interior point";
                    case EntitiesRotateMethods.StartInteriorEnd:
                        return prefix + "End point";
                    case EntitiesRotateMethods.AxisStartAxisEndAngle:
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Fixed labels; only the visibility properties decide which of them is shown.
        /// </summary>
        public string AngleLabel => "4. Angle";
        public string AnglePointLabel => "4. Angle + point";
        public string RadiusLabel => "4. Radius + point";

        public GeometrySelectTemplateViewModel GeometrySelectTemplateViewModel => _geometrySelectTemplateViewModel;

        /// <summary>
        /// A change clears the three points and the angle or radius to zero and unlocks them, since
        /// their meaning differs between methods. After reloading the inputs, the setter restarts
        /// at the first point if something is still selected, or at geometry selection otherwise.
        /// For example, switching from CenterStartAngle to StartEndRadius with three objects
        /// selected zeroes all points and starts locating the first point. Labels and visibilities
        /// are raised last, after the command holds the new method.
        /// </summary>
        public EntitiesRotateMethods Method
        {
            get { return _cadCommand.Method; }
            set
            {
                if (_cadCommand.Method != value)
                {
                    _cadCommand.Method = value;

                    _cadCommand.FirstPoint.UnlockAll();
                    _cadCommand.FirstPoint.SetAsZero();

                    _cadCommand.SecondPoint.UnlockAll();
                    _cadCommand.SecondPoint.SetAsZero();

                    _cadCommand.ThirdPoint.UnlockAll();
                    _cadCommand.ThirdPoint.SetAsZero();

                    _cadCommand.AngleOrRadius.IsLocked = false;
                    _cadCommand.AngleOrRadius.SetZero();

                    updateFirstPoint();
                    updateThirdPoint();
                    updateSecondPoint();

                    // The selection is reduced before it is counted, so the count below sees the
                    // same objects the rotation would use.
                    DataCenter.Instance.SaveSelectedOnlyTheHighestGeometry();

                    if (DataCenter.Instance.SelectedGmObjectsCount > 0) _cadCommand.StartLocatingFirstPoint();
                    else _cadCommand.StartSelectingGeometry();

                    updateVisibilitiesAndLabelsAccordingToMethod();

                    RaisePropertyChanged(() => Method);
                }
            }
        }

        public List<LocalizedEnumItem> AvailableMethods { get; private set; }

        /// <summary>
        /// Pass-through to the command with a change check, so setting the same value raises
        /// nothing.
        /// </summary>
        public bool CanCollapse
        {
            get { return _cadCommand.CanCollapse; }
            set
            {
                if (_cadCommand.CanCollapse != value)
                {
                    _cadCommand.CanCollapse = value;
                    RaisePropertyChanged(() => CanCollapse);
                }
            }
        }
        public bool RespectLayers
        {
            get { return _cadCommand.RespectLayers; }
            set
            {
                if (_cadCommand.RespectLayers != value)
                {
                    _cadCommand.RespectLayers = value;
                    RaisePropertyChanged(() => RespectLayers);
                }
            }
        }
        /// <summary>
        /// The preview depends on copying, so viewports are redrawn. CanChangeCopiesCount is
        /// computed from this value and is re-raised with it.
        /// </summary>
        public bool CanCopy
        {
            get { return _cadCommand.CanCopy; }
            set
            {
                if (_cadCommand.CanCopy != value)
                {
                    _cadCommand.CanCopy = value;
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => CanChangeCopiesCount);
                    RaisePropertyChanged(() => CanCopy);
                }
            }
        }
        /// <summary>
        /// Values below 1 are clamped: setting 0 while the count is 3 stores 1. The change check
        /// compares the raw value, so setting 0 while the count is already 1 still raises a
        /// notification.
        /// </summary>
        public int CopiesCount
        {
            get { return _cadCommand.CopiesCount; }
            set
            {
                if (_cadCommand.CopiesCount != value)
                {
                    _cadCommand.CopiesCount = Math.Max(1, value);
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => CopiesCount);
                }
            }
        }
        /// <summary>
        /// The three Assign properties are flags in the one AssignItems value, so each setter
        /// re-raises all three. Setting the value it already has still raises them.
        /// </summary>
        public bool AssignElementTypes
        {
            get { return _cadCommand.AssignItems.HasFlag(AssignItemsEnum.ElementTypes); }
            set
            {
                if (value)
                {
                    _cadCommand.AssignItems |= AssignItemsEnum.ElementTypes;
                }
                else
                {
                    _cadCommand.AssignItems &= ~(AssignItemsEnum.ElementTypes);
                }
                RaisePropertyChanged(() => AssignElementTypes);
                RaisePropertyChanged(() => AssignFEMeshParams);
                RaisePropertyChanged(() => AssignAnalysisItems);
            }
        }
        /// <summary>
        /// Same flag handling as AssignElementTypes, for the FEMeshParams flag.
        /// </summary>
        public bool AssignFEMeshParams
        {
            get { return _cadCommand.AssignItems.HasFlag(AssignItemsEnum.FEMeshParams); }
            set
            {
                if (value)
                {
                    _cadCommand.AssignItems |= AssignItemsEnum.FEMeshParams;
                }
                else
                {
                    _cadCommand.AssignItems &= ~(AssignItemsEnum.FEMeshParams);
                }
                RaisePropertyChanged(() => AssignElementTypes);
                RaisePropertyChanged(() => AssignFEMeshParams);
                RaisePropertyChanged(() => AssignAnalysisItems);
            }
        }
        /// <summary>
        /// Same flag handling, for the Analysis flag.
        /// </summary>
        public bool AssignAnalysisItems
        {
            get { return _cadCommand.AssignItems.HasFlag(AssignItemsEnum.Analysis); }
            set
            {
                if (value)
                {
                    _cadCommand.AssignItems |= AssignItemsEnum.Analysis;
                }
                else
                {
                    _cadCommand.AssignItems &= ~(AssignItemsEnum.Analysis);
                }
                RaisePropertyChanged(() => AssignElementTypes);
                RaisePropertyChanged(() => AssignFEMeshParams);
                RaisePropertyChanged(() => AssignAnalysisItems);
            }
        }
        /// <summary>
        /// While revolving, copying is forced and cannot be switched off or counted in the dialog.
        /// </summary>
        public bool CanChangeIsEnabledCopying => !CanRevolve;
        public bool CanChangeCopiesCount => !CanRevolve && CanCopy;
        /// <summary>
        /// The command's flag is set first, so the CanCopy setter's re-raise of
        /// CanChangeCopiesCount already sees the new value. Turning revolve on forces exactly one
        /// copy, and the selection template refreshes all of its properties; turning it off also
        /// turns copying off. Both branches go through the CanCopy and CopiesCount setters, so they
        /// redraw and notify as well.
        /// </summary>
        public bool CanRevolve
        {
            get { return _cadCommand.CanRevolve; }
            set
            {
                if (_cadCommand.CanRevolve != value)
                {
                    _cadCommand.CanRevolve = value;
                    if (value == true)
                    {
                        CanCopy = true;
                        CopiesCount = 1;
                        GeometrySelectTemplateViewModel.UpdateAllProperties();
                    }
                    else
                        CanCopy = false;
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => IsEnabledCreateSolidsAfterRevolve);
                    RaisePropertyChanged(() => CanChangeIsEnabledCopying);
                    RaisePropertyChanged(() => CanChangeCopiesCount);
                    RaisePropertyChanged(() => CanRevolve);
                }
            }
        }
        /// <summary>
        /// Pass-through with a change check; no redraw.
        /// </summary>
        public bool KeepParametric
        {
            get { return _cadCommand.KeepParametric; }
            set
            {
                if (_cadCommand.KeepParametric != value)
                {
                    _cadCommand.KeepParametric = value;
                    RaisePropertyChanged(() => KeepParametric);
                }
            }
        }

        /// <summary>
        /// Solids are allowed only together with surfaces, so switching surfaces off also clears
        /// the solids flag directly in the command and re-raises it.
        /// IsEnabledCreateSolidsAfterRevolve depends on this value and is raised in both
        /// directions.
        /// </summary>
        public bool CanCreateSurfacesAfterRevolve
        {
            get { return _cadCommand.CanCreateSurfacesAfterRevolve; }
            set
            {
                if (_cadCommand.CanCreateSurfacesAfterRevolve != value)
                {
                    _cadCommand.CanCreateSurfacesAfterRevolve = value;
                    if (_cadCommand.CanCreateSurfacesAfterRevolve == false)
                    {
                        _cadCommand.CanCreateSolidsAfterRevolve = false;
                        RaisePropertyChanged(() => CanCreateSolidsAfterRevolve);
                    }
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => IsEnabledCreateSolidsAfterRevolve);
                    RaisePropertyChanged(() => CanCreateSurfacesAfterRevolve);
                }
            }
        }
        /// <summary>
        /// The solids option is enabled only while revolving with surface creation on.
        /// </summary>
        public bool IsEnabledCreateSolidsAfterRevolve => CanCreateSurfacesAfterRevolve && CanRevolve;
        public bool CanCreateSolidsAfterRevolve
        {
            get { return _cadCommand.CanCreateSolidsAfterRevolve; }
            set
            {
                if (_cadCommand.CanCreateSolidsAfterRevolve != value)
                {
                    _cadCommand.CanCreateSolidsAfterRevolve = value;
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => CanCreateSolidsAfterRevolve);
                }
            }
        }

        /// <summary>
        /// Only true starts a phase; false is ignored, so clearing this flag alone does not change
        /// the phase. The getter reads the command's RotatePhase, so all four flags stay
        /// consistent.
        /// </summary>
        public bool IsSelectingGeometry
        {
            get
            {
                return _cadCommand.RotatePhase == EntitiesRotatePhases.SelectingGeometry;
            }
            set
            {
                if (value == true)
                {
                    _cadCommand.StartSelectingGeometry();
                    updateRotatePhases();
                }
            }
        }
        /// <summary>
        /// Same pattern as IsSelectingGeometry, starting the first-point phase.
        /// </summary>
        public bool IsSelectingFirstPoint
        {
            get
            {
                return _cadCommand.RotatePhase == EntitiesRotatePhases.LocatingFirstPoint;
            }
            set
            {
                if (value == true)
                {
                    _cadCommand.StartLocatingFirstPoint();
                    updateRotatePhases();
                }
            }
        }
        /// <summary>
        /// Same pattern as IsSelectingGeometry, starting the second-point phase.
        /// </summary>
        public bool IsSelectingSecondPoint
        {
            get
            {
                return _cadCommand.RotatePhase == EntitiesRotatePhases.LocatingSecondPoint;
            }
            set
            {
                if (value == true)
                {
                    _cadCommand.StartLocatingSecondPoint();
                    updateRotatePhases();
                }
            }
        }
        /// <summary>
        /// Same pattern as IsSelectingGeometry, starting the third-point phase.
        /// </summary>
        public bool IsSelectingThirdPoint
        {
            get
            {
                return _cadCommand.RotatePhase == EntitiesRotatePhases.LocatingThirdPoint;
            }
            set
            {
                if (value == true)
                {
                    _cadCommand.StartLocatingThirdPoint();
                    updateRotatePhases();
                }
            }
        }

        public ParametricInputViewModel FirstPointXViewModel => _firstPointXViewModel;
        public ParametricInputViewModel FirstPointYViewModel => _firstPointYViewModel;
        public ParametricInputViewModel FirstPointZViewModel => _firstPointZViewModel;

        public ParametricInputViewModel SecondPointXViewModel => _secondPointXViewModel;
        public ParametricInputViewModel SecondPointYViewModel => _secondPointYViewModel;
        public ParametricInputViewModel SecondPointZViewModel => _secondPointZViewModel;

        public ParametricInputViewModel ThirdPointXViewModel => _thirdPointXViewModel;
        public ParametricInputViewModel ThirdPointYViewModel => _thirdPointYViewModel;
        public ParametricInputViewModel ThirdPointZViewModel => _thirdPointZViewModel;
        public ParametricInputViewModel AngleOrRadiusViewModel => _angleOrRadiusViewModel;

        /// <summary>
        /// Null while the point is not tied to a geometric point. The setter hands the text to
        /// ProcessPointId together with the point's coordinate inputs, then re-raises the id.
        /// </summary>
        public string FirstPointId
        {
            get
            {
                if (_cadCommand.FirstPoint.GmPoint == null) return null;
                return _cadCommand.FirstPoint.GmPoint.Id.ToString();
            }
            set
            {
                CmdHelperFunctions.ProcessPointId(_cadCommand.FirstPoint, value, _cadCommand,
                    FirstPointXViewModel, FirstPointYViewModel, FirstPointZViewModel);
                RaisePropertyChanged(() => FirstPointId);
            }
        }
        /// <summary>
        /// Same as FirstPointId, for the second point.
        /// </summary>
        public string SecondPointId
        {
            get
            {
                if (_cadCommand.SecondPoint.GmPoint == null) return null;
                return _cadCommand.SecondPoint.GmPoint.Id.ToString();
            }
            set
            {
                CmdHelperFunctions.ProcessPointId(_cadCommand.SecondPoint, value, _cadCommand,
                    SecondPointXViewModel, SecondPointYViewModel, SecondPointZViewModel);
                RaisePropertyChanged(() => SecondPointId);
            }
        }
        /// <summary>
        /// Same as FirstPointId, for the third point.
        /// </summary>
        public string ThirdPointId
        {
            get
            {
                if (_cadCommand.ThirdPoint.GmPoint == null) return null;
                return _cadCommand.ThirdPoint.GmPoint.Id.ToString();
            }
            set
            {
                CmdHelperFunctions.ProcessPointId(_cadCommand.ThirdPoint, value, _cadCommand,
                    ThirdPointXViewModel, ThirdPointYViewModel, ThirdPointZViewModel);
                RaisePropertyChanged(() => ThirdPointId);
            }
        }

        /// <summary>
        /// Hidden when the project's space type has no solid objects, so the solids option appears
        /// only where solids can exist.
        /// </summary>
        public Visibility CreateSolidsVisibility
        {
            get
            {
                if (GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains(GmObjectType.Solid) == false) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public RichCommand SelectFirstPointCommand => _selectFirstPointCommand;
        public RichCommand SelectSecondPointCommand => _selectSecondPointCommand;
        public RichCommand SelectThirdPointCommand => _selectThirdPointCommand;

        public RelayCommand SetAngleCommand => _setAngleCommand;
        public RelayCommand NegateAngleCommand => _negateAngleCommand;

        #endregion

        #region Dispose

        /// <summary>
        /// Removes every subscription made in the constructor, mostly on static events, which would
        /// otherwise keep this instance reachable and still handling events. It also disposes the
        /// selection template before the base class runs.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            _geometrySelectTemplateViewModel.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;
            _geometrySelectTemplateViewModel.Dispose();

            InteractiveCommand.GeometrySelectingWasStarted -= CADCommand_GeometrySelectingWasStarted;
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;

            _firstPointXViewModel.ValueOrExpressionWasChanged -= firstPointViewModel_ValueOrExpressionWasChanged;
            _firstPointYViewModel.ValueOrExpressionWasChanged -= firstPointViewModel_ValueOrExpressionWasChanged;
            _firstPointZViewModel.ValueOrExpressionWasChanged -= firstPointViewModel_ValueOrExpressionWasChanged;

            _secondPointXViewModel.ValueOrExpressionWasChanged -= secondPointViewModel_ValueOrExpressionWasChanged;
            _secondPointYViewModel.ValueOrExpressionWasChanged -= secondPointViewModel_ValueOrExpressionWasChanged;
            _secondPointZViewModel.ValueOrExpressionWasChanged -= secondPointViewModel_ValueOrExpressionWasChanged;

            _thirdPointXViewModel.ValueOrExpressionWasChanged -= thirdPointViewModel_ValueOrExpressionWasChanged;
            _thirdPointYViewModel.ValueOrExpressionWasChanged -= thirdPointViewModel_ValueOrExpressionWasChanged;
            _thirdPointZViewModel.ValueOrExpressionWasChanged -= thirdPointViewModel_ValueOrExpressionWasChanged;


            EntitiesRotateCommand.FirstPointLocatingWasStarted -= EntitiesRotateCommand_FirstPointLocatingWasStarted;
            EntitiesRotateCommand.FirstPointWasSet -= EntitiesRotateCommand_FirstPointWasSet;

            EntitiesRotateCommand.SecondPointLocatingWasStarted -= EntitiesRotateCommand_SecondPointLocatingWasStarted;
            EntitiesRotateCommand.SecondPointWasSet -= EntitiesRotateCommand_SecondPointLocationWasSet;

            EntitiesRotateCommand.ThirdPointLocatingWasStarted -= EntitiesRotateCommand_ThirdPointLocatingWasStarted;
            EntitiesRotateCommand.ThirdPointWasSet -= EntitiesRotateCommand_ThirdPointLocationWasSet;

            EntitiesRotateCommand.FirstPointWasSelected -= EntitiesRotateCommand_FirstPointWasSelected;
            EntitiesRotateCommand.SecondPointWasSelected -= EntitiesRotateCommand_SecondPointWasSelected;
            EntitiesRotateCommand.ThirdPointWasSelected -= EntitiesRotateCommand_ThirdPointWasSelected;

            InteractiveCommand.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;

            base.Dispose(dispose);
        }

        #endregion
    }

    #endregion
}
