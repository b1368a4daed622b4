/*
 * Backs the dialog that creates circular arcs by binding its fields to the shared
 * CircularArcsCreateCommand instance, which holds the three points, the radius, the angle, the
 * method and the creation options. Each coordinate, radius and angle box is a
 * ParametricInputViewModel wrapping a value on that command, so edits in the dialog go into the
 * command. Changes also flow the other way: static events raised by the command (placing started,
 * point set, point selected, radius or angle set, applied) make this view model reread the
 * matching boxes and raise property changes. Three toggle commands let the user pick a point's
 * coordinates in a viewport, and they share one saved set of selection settings. Dispose must run
 * to detach the handlers from the static events.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// The method selector decides what each of the three point slots means; the label and
    /// visibility properties below are computed from Method on every read, so they only need a
    /// change notification when Method changes.
    /// </summary>
    public class CircularArcsCreateCSViewModel : PreDialogViewModel
    {
        /// <summary>
        /// Shared instance taken from CircularArcsCreateCommand.Instance; every bound property
        /// reads and writes its state rather than keeping its own.
        /// </summary>
        private CircularArcsCreateCommand _cadCommand;
        private ParametricInputViewModel _firstPointXViewModel;
        private ParametricInputViewModel _firstPointYViewModel;
        private ParametricInputViewModel _firstPointZViewModel;
        private ParametricInputViewModel _secondPointXViewModel;
        private ParametricInputViewModel _secondPointYViewModel;
        private ParametricInputViewModel _secondPointZViewModel;
        private ParametricInputViewModel _thirdPointXViewModel;
        private ParametricInputViewModel _thirdPointYViewModel;
        private ParametricInputViewModel _thirdPointZViewModel;
        private ParametricInputViewModel _radiusViewModel;
        private ParametricInputViewModel _angleViewModel;
        private RichCommand _selectFirstPointCommand;
        private RichCommand _selectSecondPointCommand;
        private RichCommand _selectThirdPointCommand;
        private RelayCommand _setAngleCommand;

        /// <summary>
        /// One instance is shared by all three pick toggles and passed by ref to
        /// SelectPointCoordinates, so whichever toggle starts or ends a pick works on the same
        /// saved settings.
        /// </summary>
        private SelectPointProperties _savedSelectPointProperties;

        public CircularArcsCreateCSViewModel()
        {
            _cadCommand = CircularArcsCreateCommand.Instance;
            // Only the X boxes take their second argument from
            // GmObjectConstants.CanAcceptOnlyNotNegativeCoordinates(); the Y and Z boxes pass
            // false, the radius box passes true and the angle box passes false.
            _firstPointXViewModel = new ParametricInputViewModel(_cadCommand.FirstPoint.ValueOrExpressionX, GmObjectConstants.CanAcceptOnlyNotNegativeCoordinates());
            _firstPointYViewModel = new ParametricInputViewModel(_cadCommand.FirstPoint.ValueOrExpressionY, false);
            _firstPointZViewModel = new ParametricInputViewModel(_cadCommand.FirstPoint.ValueOrExpressionZ, false);
            // All three coordinate boxes of a point share one handler, so an edit to X, Y or Z
            // moves the cursor marker to that point and clears its Id.
            _firstPointXViewModel.ValueOrExpressionWasChanged += firstPointViewModel_ValueOrExpressionWasChanged;
            _firstPointYViewModel.ValueOrExpressionWasChanged += firstPointViewModel_ValueOrExpressionWasChanged;
            _firstPointZViewModel.ValueOrExpressionWasChanged += firstPointViewModel_ValueOrExpressionWasChanged;

            _secondPointXViewModel = new ParametricInputViewModel(_cadCommand.SecondPoint.ValueOrExpressionX, GmObjectConstants.CanAcceptOnlyNotNegativeCoordinates());
            _secondPointYViewModel = new ParametricInputViewModel(_cadCommand.SecondPoint.ValueOrExpressionY, false);
            _secondPointZViewModel = new ParametricInputViewModel(_cadCommand.SecondPoint.ValueOrExpressionZ, false);
            _secondPointXViewModel.ValueOrExpressionWasChanged += secondPointViewModel_ValueOrExpressionWasChanged;
            _secondPointYViewModel.ValueOrExpressionWasChanged += secondPointViewModel_ValueOrExpressionWasChanged;
            _secondPointZViewModel.ValueOrExpressionWasChanged += secondPointViewModel_ValueOrExpressionWasChanged;

            _thirdPointXViewModel = new ParametricInputViewModel(_cadCommand.ThirdPoint.ValueOrExpressionX, GmObjectConstants.CanAcceptOnlyNotNegativeCoordinates());
            _thirdPointYViewModel = new ParametricInputViewModel(_cadCommand.ThirdPoint.ValueOrExpressionY, false);
            _thirdPointZViewModel = new ParametricInputViewModel(_cadCommand.ThirdPoint.ValueOrExpressionZ, false);
            _thirdPointXViewModel.ValueOrExpressionWasChanged += thirdPointViewModel_ValueOrExpressionWasChanged;
            _thirdPointYViewModel.ValueOrExpressionWasChanged += thirdPointViewModel_ValueOrExpressionWasChanged;
            _thirdPointZViewModel.ValueOrExpressionWasChanged += thirdPointViewModel_ValueOrExpressionWasChanged;

            _radiusViewModel = new ParametricInputViewModel(_cadCommand.Radius, true);
            _angleViewModel = new ParametricInputViewModel(_cadCommand.Angle, false);

            _savedSelectPointProperties = new SelectPointProperties();

            // The localized items of the CircularArcsCreateMethods values, in the order
            // GetLocalized yields them, feed the method selector.
            AvailableMethods = typeof(CircularArcsCreateMethods).GetLocalized().ToList();

            // While one toggle picks, the others cannot be pressed: a click fills one point.
            _selectFirstPointCommand = new RichCommand(selectStartPointExecute, o => !_cadCommand.IsSelectingCoordinates || _cadCommand.PickedPoint == _cadCommand.FirstPoint);
            _selectSecondPointCommand = new RichCommand(selectSecondPointExecute, o => !_cadCommand.IsSelectingCoordinates || _cadCommand.PickedPoint == _cadCommand.SecondPoint);
            _selectThirdPointCommand = new RichCommand(selectEndPointExecute, o => !_cadCommand.IsSelectingCoordinates || _cadCommand.PickedPoint == _cadCommand.ThirdPoint);
            _setAngleCommand = new RelayCommand(setAngleExecute);

            // These events are subscribed through the type name, so they are static: they keep
            // this instance reachable and its handlers running until Dispose removes each one.
            InteractiveCommand.WasApplied += CADCommand_WasApplied;
            CircularArcsCreateCommand.FirstPointPlacingWasStarted += CircularArcsCreateCommand_FirstPointPlacingWasStarted;
            CircularArcsCreateCommand.SecondPointPlacingWasStarted += CircularArcsCreateCommand_SecondPointPlacingWasStarted;
            CircularArcsCreateCommand.ThirdPointPlacingWasStarted += CircularArcsCreateCommand_ThirdPointPlacingWasStarted;
            CircularArcsCreateCommand.FirstPointWasSet += CircularArcsCreateCommand_FirstPointWasSet;
            CircularArcsCreateCommand.SecondPointWasSet += CircularArcsCreateCommand_SecondPointWasSet;
            CircularArcsCreateCommand.ThirdPointWasSet += CircularArcsCreateCommand_ThirdPointWasSet;
            CircularArcsCreateCommand.FirstPointWasSelected += CircularArcsCreateCommand_FirstPointWasSelected;
            CircularArcsCreateCommand.SecondPointWasSelected += CircularArcsCreateCommand_SecondPointWasSelected;
            CircularArcsCreateCommand.ThirdPointWasSelected += CircularArcsCreateCommand_ThirdPointWasSelected;
            CircularArcsCreateCommand.RadiusOrAngleWasSet += CircularArcsCreateCommand_RadiusOrAngleWasSet;
        }

        /// <summary>
        /// Rereads the three coordinate boxes from the command's first point and notifies the Id
        /// field so that it shows the attached point's Id or stays empty.
        /// </summary>
        private void updateFirstPoint()
        {
            FirstPointXViewModel.UpdateProperties();
            FirstPointYViewModel.UpdateProperties();
            FirstPointZViewModel.UpdateProperties();
            RaisePropertyChanged(() => FirstPointId);
        }

        private void updateSecondPoint()
        {
            SecondPointXViewModel.UpdateProperties();
            SecondPointYViewModel.UpdateProperties();
            SecondPointZViewModel.UpdateProperties();
            RaisePropertyChanged(() => SecondPointId);
        }

        private void updateThirdPoint()
        {
            ThirdPointXViewModel.UpdateProperties();
            ThirdPointYViewModel.UpdateProperties();
            ThirdPointZViewModel.UpdateProperties();
            RaisePropertyChanged(() => ThirdPointId);
        }

        /// <summary>
        /// Each phase flag is computed from the command's Phase, so all three are notified together
        /// and every radio button rereads its state.
        /// </summary>
        private void updatePhases()
        {
            RaisePropertyChanged(() => IsPlacingFirstPoint);
            RaisePropertyChanged(() => IsPlacingSecondPoint);
            RaisePropertyChanged(() => IsPlacingThirdPoint);
        }

        /// <summary>
        /// The command changed the radius or the angle itself, so both boxes reload from it.
        /// </summary>
        void CircularArcsCreateCommand_RadiusOrAngleWasSet()
        {
            _angleViewModel.UpdateProperties();
            _radiusViewModel.UpdateProperties();
        }

        void CircularArcsCreateCommand_ThirdPointWasSelected()
        {
            // Passes the third point's boxes, a callback that notifies ThirdPointId, and the third
            // toggle to the shared helper that handles a point picked in a viewport.
            CmdHelperFunctions.ReactOnPointWasSelected(_thirdPointXViewModel, _thirdPointYViewModel, _thirdPointZViewModel,
                                                 () => RaisePropertyChanged(() => ThirdPointId), _selectThirdPointCommand);
        }

        void CircularArcsCreateCommand_SecondPointWasSelected()
        {
            CmdHelperFunctions.ReactOnPointWasSelected(_secondPointXViewModel, _secondPointYViewModel, _secondPointZViewModel,
                                                 () => RaisePropertyChanged(() => SecondPointId), _selectSecondPointCommand);
        }

        void CircularArcsCreateCommand_FirstPointWasSelected()
        {
            CmdHelperFunctions.ReactOnPointWasSelected(_firstPointXViewModel, _firstPointYViewModel, _firstPointZViewModel,
                                                 () => RaisePropertyChanged(() => FirstPointId), _selectFirstPointCommand);
        }

        /// <summary>
        /// The command set the first point itself, so only its fields need rereading; the phase and
        /// the toggles are left as they are.
        /// </summary>
        void CircularArcsCreateCommand_FirstPointWasSet()
        {
            updateFirstPoint();
        }

        void CircularArcsCreateCommand_SecondPointWasSet()
        {
            updateSecondPoint();
        }

        void CircularArcsCreateCommand_ThirdPointWasSet()
        {
            updateThirdPoint();
        }

        /// <summary>
        /// The pick is ended first so the toggle is released before the phase flags and the first
        /// point's fields are refreshed.
        /// </summary>
        private void CircularArcsCreateCommand_FirstPointPlacingWasStarted(object sender, EventArgs e)
        {
            endPointPick();
            updatePhases();
            updateFirstPoint();
        }

        private void CircularArcsCreateCommand_SecondPointPlacingWasStarted(object sender, EventArgs e)
        {
            endPointPick();
            updatePhases();
            updateSecondPoint();
        }

        private void CircularArcsCreateCommand_ThirdPointPlacingWasStarted(object sender, EventArgs e)
        {
            endPointPick();
            updatePhases();
            updateThirdPoint();
        }

        /// <summary>
        /// A phase entered while a pick toggle is still pressed (Escape steps back one phase)
        /// releases it and restores the saved selection settings, as the lines panel does.
        /// </summary>
        private void endPointPick()
        {
            // When no coordinate pick is running there is nothing to release, so a phase change
            // from normal placement leaves the toggles alone.
            if (!_cadCommand.IsSelectingCoordinates)
                return;
            // All three are cleared because any of them may be the pressed one; the first-point
            // execute path then passes an unchecked toggle and the shared saved settings to
            // SelectPointCoordinates, and PickedPoint ends up as the first point.
            SelectFirstPointCommand.IsChecked = SelectSecondPointCommand.IsChecked = SelectThirdPointCommand.IsChecked = false;
            selectStartPointExecute(null);
        }

        /// <summary>
        /// After an apply, every bound value is reread from the command; ArcName is set to null
        /// through its setter, which writes null into the command only if it held a name and then
        /// notifies the field.
        /// </summary>
        void CADCommand_WasApplied(object sender, EventArgs e)
        {
            updateFirstPoint();
            updateSecondPoint();
            updateThirdPoint();
            updatePhases();
            ArcName = null;
            RadiusViewModel.UpdateProperties();
            AngleViewModel.UpdateProperties();
        }

        void firstPointViewModel_ValueOrExpressionWasChanged()
        {
            // The edited point's location becomes the point under the cursor; assigning null to
            // FirstPointId runs its setter, which passes null to ProcessPointId with the three
            // boxes and notifies the field.
            ActiveState.PointUnderCursor = _cadCommand.FirstPoint.Location;
            FirstPointId = null;
        }

        void secondPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.SecondPoint.Location;
            SecondPointId = null;
        }

        void thirdPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.ThirdPoint.Location;
            ThirdPointId = null;
        }

        /// <summary>
        /// The command is written and the field notified only when the text differs, so a repeated
        /// value from the binding raises no notification.
        /// </summary>
        public string ArcName
        {
            get
            {
                return _cadCommand.ArcName;
            }
            set
            {
                if (_cadCommand.ArcName != value)
                {
                    _cadCommand.ArcName = value;
                    RaisePropertyChanged(() => ArcName);
                }
            }
        }

        /// <summary>
        /// Changing the method sets all three points to zero and restarts at first-point placement,
        /// because each method gives the slots a different meaning; for example, switching from
        /// StartEndRadius to CenterStartAngle turns the first slot from a start point into a
        /// center. Setting the same method again does nothing.
        /// </summary>
        public CircularArcsCreateMethods Method
        {
            get
            {
                return _cadCommand.Method;
            }
            set
            {
                if (_cadCommand.Method != value)
                {
                    _cadCommand.Method = value;
                    _cadCommand.FirstPoint.SetAsZero();
                    _cadCommand.SecondPoint.SetAsZero();
                    _cadCommand.ThirdPoint.SetAsZero();
                    _cadCommand.StartPlacingFirstPoint();
                    RaisePropertyChanged(() => FirstPointLabel);
                    RaisePropertyChanged(() => SecondPointLabel);
                    RaisePropertyChanged(() => ThirdPointLabel);
                    RaisePropertyChanged(() => RadiusVisibility);
                    RaisePropertyChanged(() => AngleVisibility);
                    RaisePropertyChanged(() => Method);
                }
            }
        }

        /// <summary>
        /// Filled once in the constructor; the private setter keeps the list from being replaced
        /// from outside.
        /// </summary>
        public List<Localization.LocalizedEnumItem> AvailableMethods { get; private set; }

        /// <summary>
        /// Every listed method that treats the first slot as a start point shares one label; only
        /// CenterStartAngle calls it the center, and a method not listed gives null.
        /// </summary>
        public string FirstPointLabel
        {
            get
            {
                switch (Method)
                {
                    case CircularArcsCreateMethods.CenterStartAngle:
                        return Localization.Commands.CenterPoint;
                    case CircularArcsCreateMethods.StartInteriorEnd:
                    case CircularArcsCreateMethods.StartEndRadius:
                    case CircularArcsCreateMethods.StartDirectionAtStartEnd:
                    case CircularArcsCreateMethods.StartEndDirectionAtStart:
                    case CircularArcsCreateMethods.StartEndInterior:
                        return Localization.Commands.StartPoint;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// For example, StartDirectionAtStartEnd labels the second slot as the direction at start,
        /// while StartEndDirectionAtStart puts the end point here and moves the direction to the
        /// third slot.
        /// </summary>
        public string SecondPointLabel
        {
            get
            {
                switch (Method)
                {
                    case CircularArcsCreateMethods.StartInteriorEnd:
                        return Localization.Commands.InteriorPoint;
                    case CircularArcsCreateMethods.StartEndRadius:
                    case CircularArcsCreateMethods.StartEndInterior:
                    case CircularArcsCreateMethods.StartEndDirectionAtStart:
                        return Localization.Commands.EndPoint;
                    case CircularArcsCreateMethods.StartDirectionAtStartEnd:
                        return Localization.Commands.DirectionAtStart;
                    case CircularArcsCreateMethods.CenterStartAngle:
                        return Localization.Commands.StartPoint;

                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// For StartEndRadius and CenterStartAngle, the third slot's label pairs the point with the
        /// radius or the angle, whose boxes the visibility properties below show only for those
        /// methods.
        /// </summary>
        public string ThirdPointLabel
        {
            get
            {
                switch (Method)
                {
                    case CircularArcsCreateMethods.StartInteriorEnd:
                    case CircularArcsCreateMethods.StartDirectionAtStartEnd:
                        return Localization.Commands.EndPoint;
                    case CircularArcsCreateMethods.StartEndDirectionAtStart:
                        return Localization.Commands.DirectionAtStart;
                    case CircularArcsCreateMethods.StartEndInterior:
                        return Localization.Commands.InteriorPoint;
                    case CircularArcsCreateMethods.StartEndRadius:
                        return Localization.Commands.RadiusAndPoint;
                    case CircularArcsCreateMethods.CenterStartAngle:
                        return Localization.Commands.AngleAndPoint;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// A false value, such as a radio button sends when it is unchecked, is ignored; only true
        /// starts the phase. The viewports are then redrawn and all three flags are notified,
        /// because one change moves the others.
        /// </summary>
        public bool IsPlacingFirstPoint
        {
            get { return _cadCommand.Phase == CircularArcsCreatePhases.PlacingFirstPoint; }
            set
            {
                if (value)
                {
                    _cadCommand.StartPlacingFirstPoint();
                    PreWindowManager.Instance.RedrawAllViewports();
                    RaisePropertyChanged(() => IsPlacingFirstPoint);
                    RaisePropertyChanged(() => IsPlacingSecondPoint);
                    RaisePropertyChanged(() => IsPlacingThirdPoint);
                }
            }
        }

        /// <summary>
        /// Same pattern as IsPlacingFirstPoint, starting the second placement phase.
        /// </summary>
        public bool IsPlacingSecondPoint
        {
            get { return _cadCommand.Phase == CircularArcsCreatePhases.PlacingSecondPoint; }
            set
            {
                if (value)
                {
                    _cadCommand.StartPlacingSecondPoint();
                    PreWindowManager.Instance.RedrawAllViewports();
                    RaisePropertyChanged(() => IsPlacingFirstPoint);
                    RaisePropertyChanged(() => IsPlacingSecondPoint);
                    RaisePropertyChanged(() => IsPlacingThirdPoint);
                }
            }
        }

        /// <summary>
        /// Same pattern, starting the third placement phase.
        /// </summary>
        public bool IsPlacingThirdPoint
        {
            get { return _cadCommand.Phase == CircularArcsCreatePhases.PlacingThirdPoint; }
            set
            {
                if (value)
                {
                    _cadCommand.StartPlacingThirdPoint();
                    PreWindowManager.Instance.RedrawAllViewports();
                    RaisePropertyChanged(() => IsPlacingFirstPoint);
                    RaisePropertyChanged(() => IsPlacingSecondPoint);
                    RaisePropertyChanged(() => IsPlacingThirdPoint);
                }
            }
        }

        /// <summary>
        /// The viewports are redrawn right after the flag changes so the display follows it; an
        /// unchanged value does nothing.
        /// </summary>
        public bool CreateCircle
        {
            get
            {
                return _cadCommand.CreateCircle;
            }
            set
            {
                if (_cadCommand.CreateCircle != value)
                {
                    _cadCommand.CreateCircle = value;
                    PreWindowManager.Instance.RedrawAllViewports();
                    RaisePropertyChanged(() => CreateCircle);
                }
            }
        }

        /// <summary>
        /// Same rule as CreateCircle, applied to the surface option.
        /// </summary>
        public bool CreateCircularSurface
        {
            get
            {
                return _cadCommand.CreateCircularSurface;
            }
            set
            {
                if (_cadCommand.CreateCircularSurface != value)
                {
                    _cadCommand.CreateCircularSurface = value;
                    PreWindowManager.Instance.RedrawAllViewports();
                    RaisePropertyChanged(() => CreateCircularSurface);
                }
            }
        }

        /// <summary>
        /// The coordinate, radius and angle boxes are exposed read-only; each instance is created
        /// once in the constructor, so a binding can keep hold of it.
        /// </summary>
        public ParametricInputViewModel FirstPointXViewModel
        {
            get
            {
                return _firstPointXViewModel;
            }
        }

        public ParametricInputViewModel FirstPointYViewModel
        {
            get
            {
                return _firstPointYViewModel;
            }
        }

        public ParametricInputViewModel FirstPointZViewModel
        {
            get
            {
                return _firstPointZViewModel;
            }
        }

        public ParametricInputViewModel SecondPointXViewModel
        {
            get
            {
                return _secondPointXViewModel;
            }
        }

        public ParametricInputViewModel SecondPointYViewModel
        {
            get
            {
                return _secondPointYViewModel;
            }
        }

        public ParametricInputViewModel SecondPointZViewModel
        {
            get
            {
                return _secondPointZViewModel;
            }
        }

        public ParametricInputViewModel ThirdPointXViewModel
        {
            get
            {
                return _thirdPointXViewModel;
            }
        }

        public ParametricInputViewModel ThirdPointYViewModel
        {
            get
            {
                return _thirdPointYViewModel;
            }
        }

        public ParametricInputViewModel ThirdPointZViewModel
        {
            get
            {
                return _thirdPointZViewModel;
            }
        }

        public ParametricInputViewModel RadiusViewModel
        {
            get
            {
                return _radiusViewModel;
            }
        }

        public ParametricInputViewModel AngleViewModel
        {
            get
            {
                return _angleViewModel;
            }
        }

        /// <summary>
        /// Only StartEndRadius shows the radius box; every other method collapses it so that it
        /// takes no layout space.
        /// </summary>
        public Visibility RadiusVisibility
        {
            get
            {
                switch (Method)
                {
                    case CircularArcsCreateMethods.StartEndRadius:
                        return Visibility.Visible;
                    default:
                        return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Only CenterStartAngle shows the angle box; every other method collapses it.
        /// </summary>
        public Visibility AngleVisibility
        {
            get
            {
                switch (Method)
                {
                    case CircularArcsCreateMethods.CenterStartAngle:
                        return Visibility.Visible;
                    default:
                        return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Shows the Id of the geometric point attached to the first slot as text, for example Id
        /// 12 gives "12"; with no attached point the field is empty.
        /// </summary>
        public string FirstPointId
        {
            get
            {
                if (_cadCommand.FirstPoint.GmPoint == null)
                {
                    return null;
                }
                int id = _cadCommand.FirstPoint.GmPoint.Id;
                return id.ToString();
            }
            // Typed text goes to ProcessPointId along with the first point and its three boxes;
            // the field is then notified so that it rereads the Id the command now holds.
            set
            {
                CmdHelperFunctions.ProcessPointId(_cadCommand.FirstPoint, value, _cadCommand, FirstPointXViewModel, FirstPointYViewModel, FirstPointZViewModel);
                RaisePropertyChanged(() => FirstPointId);
            }
        }
        
        /// <summary>
        /// Same as FirstPointId, for the second slot.
        /// </summary>
        public string SecondPointId
        {
            get
            {
                if (_cadCommand.SecondPoint.GmPoint == null)
                {
                    return null;
                }
                int id = _cadCommand.SecondPoint.GmPoint.Id;
                return id.ToString();
            }
            set
            {
                CmdHelperFunctions.ProcessPointId(_cadCommand.SecondPoint, value, _cadCommand, SecondPointXViewModel, SecondPointYViewModel, SecondPointZViewModel);
                RaisePropertyChanged(() => SecondPointId);
            }
        }

        /// <summary>
        /// Same as FirstPointId, for the third slot.
        /// </summary>
        public string ThirdPointId
        {
            get
            {
                if (_cadCommand.ThirdPoint.GmPoint == null)
                {
                    return null;
                }
                int id = _cadCommand.ThirdPoint.GmPoint.Id;
                return id.ToString();
            }
            set
            {
                CmdHelperFunctions.ProcessPointId(_cadCommand.ThirdPoint, value, _cadCommand, ThirdPointXViewModel, ThirdPointYViewModel, ThirdPointZViewModel);
                RaisePropertyChanged(() => ThirdPointId);
            }
        }

        /// <summary>
        /// Bound toggle commands; their can-execute tests, set in the constructor, read the
        /// command's picking state and PickedPoint.
        /// </summary>
        public RichCommand SelectFirstPointCommand
        {
            get
            {
                return _selectFirstPointCommand;
            }
        }

        public RichCommand SelectSecondPointCommand
        {
            get
            {
                return _selectSecondPointCommand;
            }
        }

        public RichCommand SelectThirdPointCommand
        {
            get
            {
                return _selectThirdPointCommand;
            }
        }

        /// <summary>
        /// Bound with a command parameter that carries the angle to set.
        /// </summary>
        public RelayCommand SetAngleCommand
        {
            get
            {
                return _setAngleCommand;
            }
        }

        /// <summary>
        /// Apply runs before Exit so the arc is created from the current inputs, and the base
        /// handler runs last.
        /// </summary>
        protected override void OKExecute()
        {
            _cadCommand.Apply();
            _cadCommand.Exit();
            base.OKExecute();
        }

        /// <summary>
        /// Calls Apply without Exit, so the command keeps running and the dialog can create another
        /// arc.
        /// </summary>
        protected override void ApplyExecute()
        {
            _cadCommand.Apply();
            base.ApplyExecute();
        }

        /// <summary>
        /// Calls Exit without Apply, so nothing is created from the current inputs.
        /// </summary>
        protected override void CancelExecute()
        {
            _cadCommand.Exit();
            base.CancelExecute();
        }

        /// <summary>
        /// First point picking uses the first select command; the third point uses the third,
        /// despite the start and end method names. Each toggle names its own point to the command;
        /// a pick made in the viewport asks the toggles again whether they can be pressed.
        /// </summary>
        private void selectStartPointExecute(object param)
        {
            // PickedPoint is set before the helper runs so the can-execute tests know which slot
            // is being picked; InvalidateRequerySuggested then asks WPF to rerun those tests right
            // away.
            _cadCommand.PickedPoint = _cadCommand.FirstPoint;
            CmdHelperFunctions.SelectPointCoordinates(_cadCommand, SelectFirstPointCommand, ref _savedSelectPointProperties);
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void selectEndPointExecute(object param)
        {
            // Same steps as the first point, using the third slot and the third toggle.
            _cadCommand.PickedPoint = _cadCommand.ThirdPoint;
            CmdHelperFunctions.SelectPointCoordinates(_cadCommand, SelectThirdPointCommand, ref _savedSelectPointProperties);
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void selectSecondPointExecute(object param)
        {
            // Same steps, using the second slot and the second toggle.
            _cadCommand.PickedPoint = _cadCommand.SecondPoint;
            CmdHelperFunctions.SelectPointCoordinates(_cadCommand, SelectSecondPointCommand, ref _savedSelectPointProperties);
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void setAngleExecute(object param)
        {
            // The parameter is turned into text and parsed as a double in the current culture, for
            // example "90" gives 90; a null expression leaves a plain value in the box, which is
            // then locked.
            AngleViewModel.SetValueAndExpression(double.Parse(param.ToString()), null);
            AngleViewModel.IsLocked = true;

            // Redraws so the viewports show the new angle.
            PreWindowManager.Instance.RedrawAllViewports();
        }

        protected override void Dispose(bool dispose)
        {
            // Each subscription made in the constructor is removed here, the static ones included,
            // before the base disposal runs.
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
            CircularArcsCreateCommand.FirstPointPlacingWasStarted -= CircularArcsCreateCommand_FirstPointPlacingWasStarted;
            CircularArcsCreateCommand.SecondPointPlacingWasStarted -= CircularArcsCreateCommand_SecondPointPlacingWasStarted;
            CircularArcsCreateCommand.ThirdPointPlacingWasStarted -= CircularArcsCreateCommand_ThirdPointPlacingWasStarted;
            CircularArcsCreateCommand.FirstPointWasSet -= CircularArcsCreateCommand_FirstPointWasSet;
            CircularArcsCreateCommand.SecondPointWasSet -= CircularArcsCreateCommand_SecondPointWasSet;
            CircularArcsCreateCommand.ThirdPointWasSet -= CircularArcsCreateCommand_ThirdPointWasSet;
            CircularArcsCreateCommand.FirstPointWasSelected -= CircularArcsCreateCommand_FirstPointWasSelected;
            CircularArcsCreateCommand.SecondPointWasSelected -= CircularArcsCreateCommand_SecondPointWasSelected;
            CircularArcsCreateCommand.ThirdPointWasSelected -= CircularArcsCreateCommand_ThirdPointWasSelected;
            CircularArcsCreateCommand.RadiusOrAngleWasSet -= CircularArcsCreateCommand_RadiusOrAngleWasSet;
            base.Dispose(dispose);
        }
    }
}
