/*
 * Drives a dialog that moves, copies or extrudes selected geometric entities. It keeps almost no
 * state of its own and wraps the shared EntitiesTranslateCommand instance, passing each setting
 * straight through to it. It reflects the command's three phases: selecting geometry, locating the
 * start point and locating the end point. Six coordinate inputs and one distance input edit the
 * command's start point, end point and distance, and two toggles start point picks in the
 * viewport. Events raised through the command types refresh the bindings, so Dispose has to detach
 * each handler the constructor attached.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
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
    public class EntitiesTranslateCSViewModel : PreDialogViewModel
    {
        #region Fields

        /// <summary>
        /// Coordinate inputs for the command's StartDirectionVectorPoint: the start point in the
        /// start-and-end method, or the vector in the other methods. The same three objects serve
        /// every method; only the visibility properties change.
        /// </summary>
        private ParametricInputViewModel _startVectorDirectionXViewModel;
        private ParametricInputViewModel _startVectorDirectionYViewModel;
        private ParametricInputViewModel _startVectorDirectionZViewModel;

        /// <summary>
        /// Coordinate inputs for the command's EndPoint. They are shown only in the
        /// StartAndEndPoint method.
        /// </summary>
        private ParametricInputViewModel _endPointXViewModel;
        private ParametricInputViewModel _endPointYViewModel;
        private ParametricInputViewModel _endPointZViewModel;

        private ParametricInputViewModel _distanceViewModel;
        /// <summary>
        /// The shared command instance, which is the single source of truth for every property
        /// below. This view model only forwards values to it and raises notifications.
        /// </summary>
        private EntitiesTranslateCommand _cadCommand;
        private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel;
        private RichCommand _selectStartPointCommand;
        private RichCommand _selectEndPointCommand;
        /// <summary>
        /// One instance shared by the start and end picks. It keeps the selection limit in force
        /// before a pick began, so CADCommand_GeometrySelectingWasStarted can restore it when the
        /// pick is abandoned.
        /// </summary>
        private SelectPointProperties _savedSelectPointProperties;

        #endregion Fields

        #region Construct/Destruct

        public EntitiesTranslateCSViewModel()
        {
            // The command is taken first because the template and every input below are built from
            // its point and distance objects.
            _cadCommand = EntitiesTranslateCommand.Instance;
            _geometrySelectTemplateViewModel = new GeometrySelectTemplateViewModel(_cadCommand);
            // In the planar space types, the solid and 3D-interface selection options of the
            // template are hidden.
            if (PreProject.Instance.SpaceType == SpaceType.Atena2D || PreProject.Instance.SpaceType == SpaceType.Axisymmetric)
            {
                _geometrySelectTemplateViewModel.SelectSolidsVisibility = Visibility.Collapsed;
                _geometrySelectTemplateViewModel.SelectInterfaces3dVisibility = Visibility.Collapsed;
            }
            // The same handler is also attached to InteractiveCommand.GeometrySelectionWasChanged
            // below, so template changes and command-level changes both refresh the pick toggles.
            _geometrySelectTemplateViewModel.GeometrySelectionWasChanged += EntitiesTranslateCommand_GeometrySelectionWasChanged;
            // Each input wraps the command's own ValueOrExpression object for one axis, so edits
            // reach the command directly, with no copy-back step.
            _startVectorDirectionXViewModel = new ParametricInputViewModel(_cadCommand.StartDirectionVectorPoint.ValueOrExpressionX, false);
            _startVectorDirectionYViewModel = new ParametricInputViewModel(_cadCommand.StartDirectionVectorPoint.ValueOrExpressionY, false);
            _startVectorDirectionZViewModel = new ParametricInputViewModel(_cadCommand.StartDirectionVectorPoint.ValueOrExpressionZ, false);

            _endPointXViewModel = new ParametricInputViewModel(_cadCommand.EndPoint.ValueOrExpressionX, false);
            _endPointYViewModel = new ParametricInputViewModel(_cadCommand.EndPoint.ValueOrExpressionY, false);
            _endPointZViewModel = new ParametricInputViewModel(_cadCommand.EndPoint.ValueOrExpressionZ, false);

            // All three axes share one handler, because any axis edit moves the point in the same
            // way.
            _startVectorDirectionXViewModel.ValueOrExpressionWasChanged += startVectorDirectionViewModel_ValueOrExpressionWasChanged;
            _startVectorDirectionYViewModel.ValueOrExpressionWasChanged += startVectorDirectionViewModel_ValueOrExpressionWasChanged;
            _startVectorDirectionZViewModel.ValueOrExpressionWasChanged += startVectorDirectionViewModel_ValueOrExpressionWasChanged;

            _endPointXViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;
            _endPointYViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;
            _endPointZViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;

            // Distance is edited in place on the command like the coordinates, but its change
            // handler has an empty body.
            _distanceViewModel = new ParametricInputViewModel(_cadCommand.Distance, true);
            _distanceViewModel.ValueOrExpressionWasChanged += distanceViewModel_ValueOrExpressionWasChanged;

            _savedSelectPointProperties = new SelectPointProperties();

            // A toggle can be pressed only while a point is located, and not while the other picks.
            _selectStartPointCommand = new RichCommand(selectStartPointExecute, o => !IsSelectingGeometry && (!_cadCommand.IsSelectingCoordinates || _cadCommand.PickedPoint == _cadCommand.StartDirectionVectorPoint));
            _selectEndPointCommand = new RichCommand(selectEndPointExecute, o => !IsSelectingGeometry && (!_cadCommand.IsSelectingCoordinates || _cadCommand.PickedPoint == _cadCommand.EndPoint));

            // Lists every value of EntitiesTranslateMethods with its localized text, which the
            // Method property is selected from.
            AvailableMethods = LocalizedEnumExtensions.GetLocalized(typeof(EntitiesTranslateMethods)).ToList();

            // These events are reached through the type names, so the subscriptions outlive this
            // instance until Dispose removes them; each one here has a matching removal there.
            InteractiveCommand.GeometrySelectingWasStarted += CADCommand_GeometrySelectingWasStarted;
            InteractiveCommand.WasApplied += CADCommand_WasApplied;
            
            EntitiesTranslateCommand.StartPointLocatingWasStarted += EntitiesTranslateCommand_StartPointLocatingWasStarted;
            EntitiesTranslateCommand.EndPointLocatingWasStarted += EntitiesTranslateCommand_EndPointLocatingWasStarted;
            EntitiesTranslateCommand.StartPointWasSet += EntitiesTranslateCommand_StartPointLocationWasSet;
            EntitiesTranslateCommand.EndPointWasSet += EntitiesTranslateCommand_EndPointLocationWasSet;
            InteractiveCommand.GeometrySelectionWasChanged += EntitiesTranslateCommand_GeometrySelectionWasChanged;
            EntitiesTranslateCommand.StartPointWasSelected += EntitiesTranslateCommand_StartPointWasSelected;
            EntitiesTranslateCommand.EndPointWasSelected += EntitiesTranslateCommand_EndPointWasSelected;
        }

        #endregion Construct/Destruct

        #region Handlers

        private void distanceViewModel_ValueOrExpressionWasChanged()
        {
        }

        /// <summary>
        /// Raised after the command sets the start point, for example from a pick. It re-reads the
        /// inputs so the dialog shows the new values.
        /// </summary>
        private void EntitiesTranslateCommand_StartPointLocationWasSet()
        {
            updateStartPoint();
        }

        private void EntitiesTranslateCommand_EndPointLocationWasSet()
        {
            updateEndPoint();
        }

        /// <summary>
        /// A typed coordinate moves the cursor marker to the edited location. It also clears the
        /// point id, because the point no longer has to coincide with an existing geometric point.
        /// </summary>
        private void startVectorDirectionViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.StartDirectionVectorPoint.Location;
            // Goes through the StartPointId setter, so CmdHelperFunctions.ProcessPointId is called
            // with null and a notification follows.
            StartPointId = null;
        }

        private void endPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.EndPoint.Location;
            EndPointId = null;
        }

        /// <summary>
        /// The phase flags are refreshed before the point inputs, so the dialog shows the locating
        /// phase together with the current values.
        /// </summary>
        private void EntitiesTranslateCommand_StartPointLocatingWasStarted(object sender, EventArgs e)
        {
            updateTranslationPhases();
            updateStartPoint();
        }

        private void EntitiesTranslateCommand_EndPointLocatingWasStarted(object sender, EventArgs e)
        {
            updateTranslationPhases();
            updateEndPoint();
        }

        private void CADCommand_GeometrySelectingWasStarted(object sender, EventArgs e)
        {
            // Back to selection (Escape, Apply) with a point pick still pressed: the pick ends and
            // its one-point limit goes; selection sets its own mode and filter.
            if (_cadCommand.IsSelectingCoordinates)
            {
                _selectStartPointCommand.IsChecked = _selectEndPointCommand.IsChecked = _cadCommand.IsSelectingCoordinates = false;
                Graphics.SelectionManager.Instance.MaxNumberOfSelectedEntities = _savedSelectPointProperties.MaxNumberOfSelectedEntities;
            }
            // Runs whether or not a pick was pressed, so the phase radio state and the toggles'
            // enabled state follow the return to selection.
            updateTranslationPhases();
            RaisePropertyChanged(() => CanSelectStartPoint);
            RaisePropertyChanged(() => CanSelectEndPoint);
        }

        /// <summary>
        /// After Apply the command may have changed both points, the distance and its phase, so all
        /// of them are re-read before the toggles re-query their state.
        /// </summary>
        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            updateStartPoint();
            updateEndPoint();
            updateTranslationPhases();
            RaisePropertyChanged(() => CanSelectStartPoint);
            RaisePropertyChanged(() => CanSelectEndPoint);
        }

        private void EntitiesTranslateCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
            // This call is made before the toggles re-query, and CanSelectStartPoint and
            // CanSelectEndPoint read DataCenter's selected count.
            DataCenter.Instance.SaveSelectedOnlyTheHighestGeometry();
            RaisePropertyChanged(() => CanSelectStartPoint);
            RaisePropertyChanged(() => CanSelectEndPoint);
        }

        /// <summary>
        /// The helper copies the picked point into the end-point inputs, raises EndPointId through
        /// the callback and works on the end toggle. The start handler below does the same with the
        /// start inputs.
        /// </summary>
        private void EntitiesTranslateCommand_EndPointWasSelected()
        {
            CmdHelperFunctions.ReactOnPointWasSelected(_endPointXViewModel, _endPointYViewModel, _endPointZViewModel, () => RaisePropertyChanged(() => EndPointId), _selectEndPointCommand);
        }

        private void EntitiesTranslateCommand_StartPointWasSelected()
        {
            CmdHelperFunctions.ReactOnPointWasSelected(_startVectorDirectionXViewModel, _startVectorDirectionYViewModel, _startVectorDirectionZViewModel, () => RaisePropertyChanged(() => StartPointId), _selectStartPointCommand);
        }
        #endregion Handlers

        #region methods

        /// <summary>
        /// Apply runs before Exit, so the last values in the inputs are used before the command
        /// ends. The base call then does the dialog's own OK handling.
        /// </summary>
        protected override void OKExecute()
        {
            _cadCommand.Apply();
            _cadCommand.Exit();
            base.OKExecute();
        }

        /// <summary>
        /// Apply keeps the command running, so the dialog stays usable for another translation.
        /// </summary>
        protected override void ApplyExecute()
        {
            _cadCommand.Apply();
            base.ApplyExecute();
        }

        /// <summary>
        /// Exits without Apply, so pending inputs are dropped.
        /// </summary>
        protected override void CancelExecute()
        {
            _cadCommand.Exit();
            base.CancelExecute();
        }

        /// <summary>
        /// The saved pick settings are passed by reference so they carry over between start and end
        /// picks. The toggle names its own point to the command; a pick made in the viewport asks
        /// the toggles again whether they can be pressed.
        /// </summary>
        private void selectStartPointExecute(object param)
        {
            // PickedPoint must be set before the pick starts, because both toggles' can-execute
            // tests compare it with StartDirectionVectorPoint and EndPoint. Only the toggle that
            // began the pick stays enabled.
            _cadCommand.PickedPoint = _cadCommand.StartDirectionVectorPoint;
            CmdHelperFunctions.SelectPointCoordinates(_cadCommand, SelectStartPointCommand, ref _savedSelectPointProperties);
            // Asks the WPF CommandManager to raise RequerySuggested, so commands that listen to it
            // run their can-execute tests again with the new PickedPoint.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void selectEndPointExecute(object param)
        {
            // Same as the start pick, but names EndPoint, so during this pick only the end toggle
            // passes its can-execute test.
            _cadCommand.PickedPoint = _cadCommand.EndPoint;
            CmdHelperFunctions.SelectPointCoordinates(_cadCommand, SelectEndPointCommand, ref _savedSelectPointProperties);
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// All four visibilities depend only on Method, so they are re-raised together whenever it
        /// changes.
        /// </summary>
        private void updateVisibilitiesAccordingToSelectedMethod()
        {
            RaisePropertyChanged(() => StartPointVisibility);
            RaisePropertyChanged(() => EndPointVisibility);
            RaisePropertyChanged(() => VectorVisibility);
            RaisePropertyChanged(() => DistanceDirectionVisibility);
        }

        /// <summary>
        /// UpdateProperties(false) makes each input re-read its wrapped value. Distance is
        /// refreshed here too, so changes to the start point and the distance appear together.
        /// </summary>
        private void updateStartPoint()
        {
            StartVectorDirectionXViewModel.UpdateProperties(false);
            StartVectorDirectionYViewModel.UpdateProperties(false);
            StartVectorDirectionZViewModel.UpdateProperties(false);
            DistanceViewModel.UpdateProperties(false);
            RaisePropertyChanged(() => StartPointId);
        }

        private void updateEndPoint()
        {
            EndPointXViewModel.UpdateProperties(false);
            EndPointYViewModel.UpdateProperties(false);
            EndPointZViewModel.UpdateProperties(false);
            RaisePropertyChanged(() => EndPointId);
        }

        /// <summary>
        /// The three phase flags are read from the command's TranslationPhase, so they are always
        /// raised together. The command requery lets the toggles' IsSelectingGeometry test follow
        /// the phase.
        /// </summary>
        private void updateTranslationPhases()
        {
            RaisePropertyChanged(() => IsSelectingGeometry);
            RaisePropertyChanged(() => IsSelectingStartPoint);
            RaisePropertyChanged(() => IsSelectingEndPoint);
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        #endregion methods

        #region Properties

        /// <summary>
        /// Reads and writes the command's method. The setter does nothing when the value is
        /// unchanged, so it raises no notifications.
        /// </summary>
        public EntitiesTranslateMethods Method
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
                    // Only the StartAndEndPoint method has an end point. Leaving that method while
                    // the end point is being located sends the command back to locating the start
                    // point, so it is not left in a phase the dialog no longer shows.
                    if (_cadCommand.Method != EntitiesTranslateMethods.StartAndEndPoint && IsSelectingEndPoint)
                    {
                        _cadCommand.StartLocatingStartPoint();
                        updateTranslationPhases();
                    }
                    // Called on every real method change, before the visibilities switch.
                    DataCenter.Instance.SaveSelectedOnlyTheHighestGeometry();
                    updateVisibilitiesAccordingToSelectedMethod();
                    RaisePropertyChanged(() => Method);
                }
            }
        }

        public List<LocalizedEnumItem> AvailableMethods { get; private set; }

        /// <summary>
        /// Visible only for StartAndEndPoint. For example, with Method set to TranslationVector
        /// this gives Collapsed, while VectorVisibility gives Visible.
        /// </summary>
        public Visibility StartPointVisibility
        {
            get
            {
                if (Method != EntitiesTranslateMethods.StartAndEndPoint)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility EndPointVisibility
        {
            get
            {
                if (Method != EntitiesTranslateMethods.StartAndEndPoint)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Each method has exactly one input group visible: the start and end points, the vector,
        /// or the distance and direction.
        /// </summary>
        public Visibility VectorVisibility
        {
            get
            {
                if (Method != EntitiesTranslateMethods.TranslationVector)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility DistanceDirectionVisibility
        {
            get
            {
                if (Method != EntitiesTranslateMethods.DistanceDirection)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Both toggles are enabled on the same test, at least one selected geometric object. With
        /// nothing selected there is nothing to translate, so neither point can be picked.
        /// </summary>
        public bool CanSelectStartPoint
        {
            get
            {
                return DataCenter.Instance.SelectedGmObjectsCount > 0;
            }
        }

        public bool CanSelectEndPoint
        {
            get
            {
                return DataCenter.Instance.SelectedGmObjectsCount > 0;
            }
        }

        public bool RespectLayers
        {
            get
            {
                return _cadCommand.RespectLayers;
            }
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
        /// Unlike most setters here, this one raises its notification by string name, which must
        /// match the property name exactly.
        /// </summary>
        public bool IsCollapsing
        {
            get { return _cadCommand.IsCollapsing; }
            set
            {
                if (_cadCommand.IsCollapsing != value)
                {
                    _cadCommand.IsCollapsing = value;
                    RaisePropertyChanged("IsCollapsing");
                }
            }
        }


        /// <summary>
        /// The three Assign properties are bits of one AssignItems value. Each setter raises all
        /// three because they share storage, and it has no equality check, so setting an unchanged
        /// value still notifies.
        /// </summary>
        public bool AssignElementTypes
        {
            get { return _cadCommand.AssignItems.HasFlag(AssignItemsEnum.ElementTypes); }
            set
            {
                // OR sets the bit and AND with the complement clears it, leaving the other flags
                // as they were. For example, ElementTypes|Analysis with false gives Analysis.
                if (value)
                    _cadCommand.AssignItems |= AssignItemsEnum.ElementTypes;
                else
                    _cadCommand.AssignItems &= ~AssignItemsEnum.ElementTypes;
                RaisePropertyChanged(() => AssignElementTypes);
                RaisePropertyChanged(() => AssignFEMeshParams);
                RaisePropertyChanged(() => AssignAnalysisItems);
            }
        }
        
        public bool AssignFEMeshParams
        {
            get { return _cadCommand.AssignItems.HasFlag(AssignItemsEnum.FEMeshParams); }
            set
            {
                if (value)
                    _cadCommand.AssignItems |= AssignItemsEnum.FEMeshParams;
                else
                    _cadCommand.AssignItems &= ~AssignItemsEnum.FEMeshParams;
                RaisePropertyChanged(() => AssignElementTypes);
                RaisePropertyChanged(() => AssignFEMeshParams);
                RaisePropertyChanged(() => AssignAnalysisItems);
            }
        }

        public bool AssignAnalysisItems
        {
            get { return _cadCommand.AssignItems.HasFlag(AssignItemsEnum.Analysis); }
            set
            {
                if (value)
                    _cadCommand.AssignItems |= AssignItemsEnum.Analysis;
                else
                    _cadCommand.AssignItems &= ~AssignItemsEnum.Analysis;
                RaisePropertyChanged(() => AssignElementTypes);
                RaisePropertyChanged(() => AssignFEMeshParams);
                RaisePropertyChanged(() => AssignAnalysisItems);
            }
        }

        /// <summary>
        /// Changing copying redraws the viewports and re-raises CanChangeCopiesCount, which depends
        /// on IsCopying.
        /// </summary>
        public bool IsCopying
        {
            get { return _cadCommand.IsCopying; }
            set
            {
                if (_cadCommand.IsCopying != value)
                {
                    _cadCommand.IsCopying = value;
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged("CanChangeCopiesCount");
                    RaisePropertyChanged("IsCopying");
                }
            }
        }

        public int CopiesCount
        {
            get
            {
                return _cadCommand.CopiesCount;
            }
            set
            {
                // The comparison uses the raw value but stores at least 1. For example, entering 0
                // while the count is 3 stores 1, and entering 0 again while it is 1 stores 1 and
                // redraws again.
                if (_cadCommand.CopiesCount != value)
                {
                    _cadCommand.CopiesCount = Math.Max(1, value);
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged("CopiesCount");
                }
            }
        }

        /// <summary>
        /// Copying cannot be switched while extruding, because IsExtruding forces IsCopying to
        /// true.
        /// </summary>
        public bool CanChangeIsEnabledCopying
        {
            get { return !IsExtruding; }
        }

        public bool IsExtruding
        {
            get { return _cadCommand.IsExtruding; }
            set
            {
                if (_cadCommand.IsExtruding != value)
                {
                    // The command flag is set first, so the notifications raised by the IsCopying
                    // and CopiesCount setters below already see the new extrude state.
                    _cadCommand.IsExtruding = value;
                    if (value)
                    {
                        // Extruding needs copying with exactly one copy. These go through this
                        // class's own setters, so each raises its own notification and redraw.
                        IsCopying = true;
                        CopiesCount = 1;
                        // Refreshes every property of the geometry template once the extrude mode
                        // is turned on.
                        GeometrySelectTemplateViewModel.UpdateAllProperties();
                    }
                    else
                    {
                        // Turning extrude off also turns copying off, but CopiesCount keeps its
                        // value.
                        IsCopying = false;
                    }
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    // These dependents read IsExtruding, so they are raised after it changes: the
                    // solids option, the copying toggle and the copies count.
                    RaisePropertyChanged("IsEnabledCreatingSolidsAfterExtruding");
                    RaisePropertyChanged("CanChangeIsEnabledCopying");
                    RaisePropertyChanged("CanChangeCopiesCount");
                    RaisePropertyChanged("IsExtruding");
                }
            }
        }

        /// <summary>
        /// The count is editable only for a plain copy. For example, copying without extruding
        /// gives true, while extruding gives false.
        /// </summary>
        public bool CanChangeCopiesCount
        {
            get { return !IsExtruding && IsCopying; }
        }

        public bool IsCreatingSolidsAfterExtruding
        {
            get { return _cadCommand.IsCreatingSolidsAfterExtruding; }
            set
            {
                if (_cadCommand.IsCreatingSolidsAfterExtruding != value)
                {
                    _cadCommand.IsCreatingSolidsAfterExtruding = value;
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged("IsCreatingSolidsAfterExtruding");
                }
            }
        }

        /// <summary>
        /// Solids can be chosen only when surfaces are being made from an extrusion.
        /// </summary>
        public bool IsEnabledCreatingSolidsAfterExtruding
        {
            get { return IsCreatingSurfacesAfterExtruding && IsExtruding; }
        }

        public bool IsCreatingSurfacesAfterExtruding
        {
            get { return _cadCommand.IsCreatingSurfacesAfterExtruding; }
            set
            {
                if (_cadCommand.IsCreatingSurfacesAfterExtruding != value)
                {
                    _cadCommand.IsCreatingSurfacesAfterExtruding = value;
                    // Switching surfaces off also clears solids on the command, so the combination
                    // of solids without surfaces never stays set.
                    if (!_cadCommand.IsCreatingSurfacesAfterExtruding)
                    {
                        _cadCommand.IsCreatingSolidsAfterExtruding = false;
                        RaisePropertyChanged("IsCreatingSolidsAfterExtruding");
                    }
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged("IsEnabledCreatingSolidsAfterExtruding");
                    RaisePropertyChanged("IsCreatingSurfacesAfterExtruding");
                }
            }
        }

        public bool IsKeepingParametric
        {
            get { return _cadCommand.IsKeepingParametric; }
            set
            {
                if (_cadCommand.IsKeepingParametric != value)
                {
                    _cadCommand.IsKeepingParametric = value;
                    RaisePropertyChanged("IsKeepingParametric");
                }
            }
        }

        public GeometrySelectTemplateViewModel GeometrySelectTemplateViewModel
        {
            get { return _geometrySelectTemplateViewModel; }
        }

        /// <summary>
        /// Setting the phase to false does nothing. A phase ends only when another one is set to
        /// true, which starts it on the command.
        /// </summary>
        public bool IsSelectingGeometry
        {
            get { return _cadCommand.TranslationPhase == EntitiesTranslatePhases.SelectingGeometry; }
            set
            {
                if (value)
                {
                    _cadCommand.StartSelectingGeometry();
                    updateTranslationPhases();
                }
            }
        }

        /// <summary>
        /// Starts locating the start point on the command and then refreshes all phase flags and
        /// toggles.
        /// </summary>
        public bool IsSelectingStartPoint
        {
            get { return _cadCommand.TranslationPhase == EntitiesTranslatePhases.LocatingStartPoint; }
            set
            {
                if (value)
                {
                    _cadCommand.StartLocatingStartPoint();
                    updateTranslationPhases();
                }
            }
        }

        /// <summary>
        /// Starts locating the end point. The Method setter undoes this phase when the method no
        /// longer has an end point.
        /// </summary>
        public bool IsSelectingEndPoint
        {
            get { return _cadCommand.TranslationPhase == EntitiesTranslatePhases.LocatingEndPoint; }
            set
            {
                if (value)
                {
                    _cadCommand.StartLocatingEndPoint();
                    updateTranslationPhases();
                }
            }
        }

        public ParametricInputViewModel StartVectorDirectionXViewModel
        {
            get { return _startVectorDirectionXViewModel; }
        }

        public ParametricInputViewModel StartVectorDirectionYViewModel
        {
            get { return _startVectorDirectionYViewModel; }
        }

        public ParametricInputViewModel StartVectorDirectionZViewModel
        {
            get { return _startVectorDirectionZViewModel; }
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

        public ParametricInputViewModel DistanceViewModel
        {
            get { return _distanceViewModel; }
        }

        /// <summary>
        /// Gives the id of the existing geometric point the start coincides with, or null when the
        /// start is a free location.
        /// </summary>
        public string StartPointId
        {
            get
            {
                if (_cadCommand.StartDirectionVectorPoint.GmPoint == null)
                    return null;
                return _cadCommand.StartDirectionVectorPoint.GmPoint.Id.ToString();
            }
            set
            {
                // The helper gets the point, the typed id, the command and the three inputs so it
                // can update the point and its shown coordinates together. The property is raised
                // again afterwards with whatever id results.
                CmdHelperFunctions.ProcessPointId(_cadCommand.StartDirectionVectorPoint, value, _cadCommand, StartVectorDirectionXViewModel, StartVectorDirectionYViewModel, StartVectorDirectionZViewModel);
                RaisePropertyChanged(() => StartPointId);
            }
        }

        public string EndPointId
        {
            get
            {
                if (_cadCommand.EndPoint.GmPoint == null)
                    return null;
                return _cadCommand.EndPoint.GmPoint.Id.ToString();
            }
            set
            {
                // Same as StartPointId, but works on EndPoint and the end-point inputs.
                CmdHelperFunctions.ProcessPointId(_cadCommand.EndPoint, value, _cadCommand, EndPointXViewModel, EndPointYViewModel, EndPointZViewModel);
                RaisePropertyChanged(() => EndPointId);
            }
        }

        /// <summary>
        /// Visible only when the project's space type offers solids, so the solids option is
        /// collapsed in the space types where solids are not available.
        /// </summary>
        public Visibility CreateSolidsVisibility
        {
            get
            {
                var visibleTypes = GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType);
                if (!visibleTypes.Contains(GmObjectType.Solid))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Bound toggle for the start pick. Its IsChecked is cleared by
        /// CADCommand_GeometrySelectingWasStarted when the pick ends.
        /// </summary>
        public RichCommand SelectStartPointCommand
        {
            get
            {
                return _selectStartPointCommand;
            }
        }

        public RichCommand SelectEndPointCommand
        {
            get
            {
                return _selectEndPointCommand;
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Detaches the template handler before disposing the template. Each subscription made in
        /// the constructor has exactly one matching removal here, and it must, since the events
        /// reached through the type names would otherwise keep calling into this instance after the
        /// dialog closes.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            _geometrySelectTemplateViewModel.GeometrySelectionWasChanged -= EntitiesTranslateCommand_GeometrySelectionWasChanged;
            _geometrySelectTemplateViewModel.Dispose();
            _startVectorDirectionXViewModel.ValueOrExpressionWasChanged -= startVectorDirectionViewModel_ValueOrExpressionWasChanged;
            _startVectorDirectionYViewModel.ValueOrExpressionWasChanged -= startVectorDirectionViewModel_ValueOrExpressionWasChanged;
            _startVectorDirectionZViewModel.ValueOrExpressionWasChanged -= startVectorDirectionViewModel_ValueOrExpressionWasChanged;

            _endPointXViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
            _endPointYViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
            _endPointZViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;

            _distanceViewModel.ValueOrExpressionWasChanged -= distanceViewModel_ValueOrExpressionWasChanged;
            InteractiveCommand.GeometrySelectingWasStarted -= CADCommand_GeometrySelectingWasStarted;
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;
            EntitiesTranslateCommand.StartPointLocatingWasStarted -= EntitiesTranslateCommand_StartPointLocatingWasStarted;
            EntitiesTranslateCommand.EndPointLocatingWasStarted -= EntitiesTranslateCommand_EndPointLocatingWasStarted;
            EntitiesTranslateCommand.StartPointWasSet -= EntitiesTranslateCommand_StartPointLocationWasSet;
            EntitiesTranslateCommand.EndPointWasSet -= EntitiesTranslateCommand_EndPointLocationWasSet;
            InteractiveCommand.GeometrySelectionWasChanged -= EntitiesTranslateCommand_GeometrySelectionWasChanged;
            EntitiesTranslateCommand.StartPointWasSelected -= EntitiesTranslateCommand_StartPointWasSelected;
            EntitiesTranslateCommand.EndPointWasSelected -= EntitiesTranslateCommand_EndPointWasSelected;
            base.Dispose(dispose);
        }
        #endregion Methods
    }
}
