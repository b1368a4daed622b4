/*
 * Backs the dialog that scales selected geometry, holding the shared scale command and exposing
 * its centre, factors, assign flags, copy settings and phase as bindable properties. Each centre
 * and factor axis gets a parametric input built from the command's matching ValueOrExpression
 * member. Static command events report that locating started, a centre or factor was set, a point
 * was picked, selection changed or an apply ran, and the handlers refresh the inputs and raise
 * property changes. A centre pick narrows the selection manager's limit, and that limit is
 * restored when selection restarts. OK applies then exits, Apply only applies, Cancel only exits,
 * and Dispose detaches the static and template handlers.
 */
#pragma warning disable IDE1006

using System;
using System.Linq;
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
    public class EntitiesScaleCSViewModel : PreDialogViewModel
    {
        /// <summary>
        /// When true, editing any one factor axis copies its value or expression into the other
        /// two; the dialog starts locked.
        /// </summary>
        private bool _isLockedScaleFactor;
        private RelayCommand _lockScaleFactorCommand;
        /// <summary>
        /// The shared command instance; most bindable properties below read and write its state
        /// rather than keeping fields of their own.
        /// </summary>
        private EntitiesScaleCommand _cadCommand;
        private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel;
        private ParametricInputViewModel _scaleCenterXViewModel;
        private ParametricInputViewModel _scaleCenterYViewModel;
        private ParametricInputViewModel _scaleCenterZViewModel;
        private ParametricInputViewModel _scaleFactorXViewModel;
        private ParametricInputViewModel _scaleFactorYViewModel;
        private ParametricInputViewModel _scaleFactorZViewModel;
        private RichCommand _selectScaleCenterCommand;
        /// <summary>
        /// Passed by ref into the point-pick helper, so the helper can replace it; its
        /// MaxNumberOfSelectedEntities is written back to the selection manager when selection
        /// restarts during a pick.
        /// </summary>
        private SelectPointProperties _savedSelectPointProperties;

        public EntitiesScaleCSViewModel()
        {
            _cadCommand = EntitiesScaleCommand.Instance;
            _geometrySelectTemplateViewModel = new GeometrySelectTemplateViewModel(_cadCommand);
            // Only these two space types collapse the solid and 3D interface selectors; every
            // other space type keeps the template's defaults.
            if (PreProject.Instance.SpaceType == SpaceType.Atena2D || PreProject.Instance.SpaceType == SpaceType.Axisymmetric)
            {
                _geometrySelectTemplateViewModel.SelectSolidsVisibility = System.Windows.Visibility.Collapsed;
                _geometrySelectTemplateViewModel.SelectInterfaces3dVisibility = System.Windows.Visibility.Collapsed;
            }
            // The same handler is also attached to the static InteractiveCommand event below, so
            // pick availability is re-raised whichever source reports the change.
            _geometrySelectTemplateViewModel.GeometrySelectionWasChanged += EntitiesScaleCommand_GeometrySelectionWasChanged;
            _lockScaleFactorCommand = new RelayCommand(lockScaleFactorExecute);
            // The field is set directly because the property setter would copy X into Y and Z
            // through the factor inputs, which are only created below.
            _isLockedScaleFactor = true;
            // The three centre inputs share one handler, since an edit on any axis turns the
            // centre into typed coordinates.
            _scaleCenterXViewModel = new ParametricInputViewModel(_cadCommand.ScaleCenter.ValueOrExpressionX);
            _scaleCenterYViewModel = new ParametricInputViewModel(_cadCommand.ScaleCenter.ValueOrExpressionY);
            _scaleCenterZViewModel = new ParametricInputViewModel(_cadCommand.ScaleCenter.ValueOrExpressionZ);
            _scaleCenterXViewModel.ValueOrExpressionWasChanged += scaleCenterViewModel_ValueOrExpressionWasChanged;
            _scaleCenterYViewModel.ValueOrExpressionWasChanged += scaleCenterViewModel_ValueOrExpressionWasChanged;
            _scaleCenterZViewModel.ValueOrExpressionWasChanged += scaleCenterViewModel_ValueOrExpressionWasChanged;
            _scaleFactorXViewModel = new ParametricInputViewModel(_cadCommand.ScaleFactor.ValueOrExpressionX);
            _scaleFactorYViewModel = new ParametricInputViewModel(_cadCommand.ScaleFactor.ValueOrExpressionY);
            _scaleFactorZViewModel = new ParametricInputViewModel(_cadCommand.ScaleFactor.ValueOrExpressionZ);
            // Each factor axis has its own handler because the edited axis is the source copied
            // into the other two when locked.
            _scaleFactorXViewModel.ValueOrExpressionWasChanged += scaleFactorXViewModel_ValueOrExpressionWasChanged;
            _scaleFactorYViewModel.ValueOrExpressionWasChanged += scaleFactorYViewModel_ValueOrExpressionWasChanged;
            _scaleFactorZViewModel.ValueOrExpressionWasChanged += scaleFactorZViewModel_ValueOrExpressionWasChanged;
            _savedSelectPointProperties = new SelectPointProperties();
            // The centre is picked only while it is located, so its toggle is pressed only then.
            _selectScaleCenterCommand = new RichCommand(selectScaleCenterExecute, o => IsSelectingScaleCenter);
            // These are static events, so they keep referencing this instance until Dispose
            // removes them.
            InteractiveCommand.GeometrySelectingWasStarted += CADCommand_GeometrySelectingWasStarted;
            InteractiveCommand.WasApplied += CADCommand_WasApplied;
            EntitiesScaleCommand.ScaleCenterLocatingWasStarted += EntitiesScaleCommand_ScaleCenterLocatingWasStarted;
            EntitiesScaleCommand.ScaleCenterWasSet += EntitiesScaleCommand_ScaleCenterLocationWasSet;
            EntitiesScaleCommand.ScaleFactorWasSet += EntitiesScaleCommand_ScaleFactorWasSet;
            InteractiveCommand.GeometrySelectionWasChanged += EntitiesScaleCommand_GeometrySelectionWasChanged;
            EntitiesScaleCommand.ScaleCenterWasSelected += EntitiesScaleCommand_ScaleCenterWasSelected;
        }

        /// <summary>
        /// CanSelectScaleCenter depends on the selected object count, so every selection change
        /// re-raises it.
        /// </summary>
        private void EntitiesScaleCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => CanSelectScaleCenter);
        }

        private void EntitiesScaleCommand_ScaleCenterLocationWasSet()
        {
            UpdateScaleCenter();
        }

        private void EntitiesScaleCommand_ScaleFactorWasSet()
        {
            UpdateScaleFactor();
        }

        /// <summary>
        /// Entering the locating phase changes both phase flags and the toggle's predicate, and the
        /// centre inputs are reloaded from the command before pick availability is re-raised.
        /// </summary>
        private void EntitiesScaleCommand_ScaleCenterLocatingWasStarted(object sender, EventArgs e)
        {
            updateScalePhases();
            UpdateScaleCenter();
            RaisePropertyChanged(() => CanSelectScaleCenter);
        }

        private void CADCommand_GeometrySelectingWasStarted(object sender, EventArgs e)
        {
            // Back to selection (Escape, Apply) with a point pick still pressed: the pick ends and
            // its one-point limit goes; selection sets its own mode and filter.
            if (_cadCommand.IsSelectingCoordinates)
            {
                // The chained assignment clears both the toggle's checked state and the command's
                // coordinate picking in one step.
                _selectScaleCenterCommand.IsChecked = _cadCommand.IsSelectingCoordinates = false;
                // Restores the limit that was saved when the point pick began, so multi-object
                // selection works again.
                Graphics.SelectionManager.Instance.MaxNumberOfSelectedEntities = _savedSelectPointProperties.MaxNumberOfSelectedEntities;
            }
            updateScalePhases();
        }

        /// <summary>
        /// Reloads the centre from the command after each apply and re-raises both phase flags and
        /// pick availability.
        /// </summary>
        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            UpdateScaleCenter();
            updateScalePhases();
            RaisePropertyChanged(() => CanSelectScaleCenter);
        }

        /// <summary>
        /// Typing a coordinate moves the cursor marker to the command's centre location, and
        /// clearing the id through its setter runs ProcessPointId with null and re-raises
        /// ScaleCenterId.
        /// </summary>
        private void scaleCenterViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.ScaleCenter.Location;
            ScaleCenterId = null;
        }

        /// <summary>
        /// For example, with the lock on, entering 2 in X also sets Y and Z to 2; with it off only
        /// X changes.
        /// </summary>
        private void scaleFactorXViewModel_ValueOrExpressionWasChanged()
        {
            if (IsLockedScaleFactor)
            {
                ScaleFactorYViewModel.ValueOrExpression = ScaleFactorXViewModel.ValueOrExpression;
                ScaleFactorZViewModel.ValueOrExpression = ScaleFactorXViewModel.ValueOrExpression;
            }
        }

        private void scaleFactorYViewModel_ValueOrExpressionWasChanged()
        {
            if (IsLockedScaleFactor)
            {
                ScaleFactorXViewModel.ValueOrExpression = ScaleFactorYViewModel.ValueOrExpression;
                ScaleFactorZViewModel.ValueOrExpression = ScaleFactorYViewModel.ValueOrExpression;
            }
        }

        private void scaleFactorZViewModel_ValueOrExpressionWasChanged()
        {
            if (IsLockedScaleFactor)
            {
                ScaleFactorXViewModel.ValueOrExpression = ScaleFactorZViewModel.ValueOrExpression;
                ScaleFactorYViewModel.ValueOrExpression = ScaleFactorZViewModel.ValueOrExpression;
            }
        }

        /// <summary>
        /// The helper receives the three centre inputs, a callback that re-raises ScaleCenterId and
        /// the toggle command, and applies the selected point through them.
        /// </summary>
        private void EntitiesScaleCommand_ScaleCenterWasSelected()
        {
            CmdHelperFunctions.ReactOnPointWasSelected(_scaleCenterXViewModel, _scaleCenterYViewModel, _scaleCenterZViewModel, delegate() { RaisePropertyChanged(() => ScaleCenterId); }, _selectScaleCenterCommand);
        }

        /// <summary>
        /// Unlike Cancel, OK applies the scaling before exiting the command; Apply leaves the
        /// command running for further use.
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

        /// <summary>
        /// Turning the lock back on goes through the setter, which aligns Y and Z with X.
        /// </summary>
        private void lockScaleFactorExecute(object param)
        {
            IsLockedScaleFactor = !IsLockedScaleFactor;
        }

        private void selectScaleCenterExecute(object param)
        {
            // The ref argument lets the helper store the selection settings it overrides, which
            // the selection-restart handler later restores.
            CmdHelperFunctions.SelectPointCoordinates(_cadCommand, SelectScaleCenterCommand, ref _savedSelectPointProperties);
        }

        /// <summary>
        /// The select command's predicate reads IsSelectingScaleCenter, so RaiseCanExecuteChanged
        /// makes it re-evaluate whenever the phase may have moved.
        /// </summary>
        private void updateScalePhases()
        {
            this.RaisePropertyChanged("IsSelectingGeometry", true);
            this.RaisePropertyChanged("IsSelectingScaleCenter", true);
            _selectScaleCenterCommand.RaiseCanExecuteChanged();
        }

        #region public methods

        /// <summary>
        /// Reloads the three centre inputs from the command and re-raises the point id, for when
        /// the command sets or moves the centre itself.
        /// </summary>
        public void UpdateScaleCenter()
        {
            ScaleCenterXViewModel.UpdateProperties(false);
            ScaleCenterYViewModel.UpdateProperties(false);
            ScaleCenterZViewModel.UpdateProperties(false);
            this.RaisePropertyChanged("ScaleCenterId", true);
        }

        /// <summary>
        /// Same reload for the factor inputs; no id is involved, so nothing else is raised.
        /// </summary>
        public void UpdateScaleFactor()
        {
            ScaleFactorXViewModel.UpdateProperties(false);
            ScaleFactorYViewModel.UpdateProperties(false);
            ScaleFactorZViewModel.UpdateProperties(false);
        }

        #endregion

        #region public properties

        /// <summary>
        /// False while nothing is selected; one or more selected objects allow the centre pick.
        /// </summary>
        public bool CanSelectScaleCenter
        {
            get
            {
                return DataCenter.Instance.SelectedGmObjectsCount > 0;
            }
        }

        public GeometrySelectTemplateViewModel GeometrySelectTemplateViewModel
        {
            get
            {
                return _geometrySelectTemplateViewModel;
            }
        }

        /// <summary>
        /// Turning the lock on makes X win: with X = 2, Y = 3 and Z = 1 all three become 2, while
        /// turning it off leaves the values as they are; the setter does nothing if the value is
        /// unchanged.
        /// </summary>
        public bool IsLockedScaleFactor
        {
            get
            {
                return _isLockedScaleFactor;
            }
            set
            {
                if (_isLockedScaleFactor != value)
                {
                    _isLockedScaleFactor = value;
                    if (_isLockedScaleFactor)
                    {
                        ScaleFactorYViewModel.ValueOrExpression = ScaleFactorXViewModel.ValueOrExpression;
                        ScaleFactorZViewModel.ValueOrExpression = ScaleFactorXViewModel.ValueOrExpression;
                    }
                    this.RaisePropertyChanged("IsLockedScaleFactor", true);
                }
            }
        }
        
        /// <summary>
        /// Each assign property toggles one bit of the command's shared AssignItems flags; e.g.
        /// with ElementTypes and Analysis set, setting FEMeshParams true adds that bit and keeps
        /// the other two, and all three properties are re-raised since they read the same field.
        /// </summary>
        public bool AssignElementTypes
        {
            get
            {
                return _cadCommand.AssignItems.HasFlag(AssignItemsEnum.ElementTypes);
            }
            set
            {
                if (value == true)
                    _cadCommand.AssignItems |= AssignItemsEnum.ElementTypes;
                else
                    _cadCommand.AssignItems &= ~AssignItemsEnum.ElementTypes;

                RaisePropertyChanged(() => AssignElementTypes);
                RaisePropertyChanged(() => AssignFEMeshParams);
                RaisePropertyChanged(() => AssignAnalysisItems);
            }
        }
        
        /// <summary>
        /// Same pattern as AssignElementTypes, on the FEMeshParams bit.
        /// </summary>
        public bool AssignFEMeshParams
        {
            get
            {
                return _cadCommand.AssignItems.HasFlag(AssignItemsEnum.FEMeshParams);
            }
            set
            {
                if (value == true)
                    _cadCommand.AssignItems |= AssignItemsEnum.FEMeshParams;
                else
                    _cadCommand.AssignItems &= ~AssignItemsEnum.FEMeshParams;

                RaisePropertyChanged(() => AssignElementTypes);
                RaisePropertyChanged(() => AssignFEMeshParams);
                RaisePropertyChanged(() => AssignAnalysisItems);
            }
        }
        
        /// <summary>
        /// Same pattern as AssignElementTypes, on the Analysis bit.
        /// </summary>
        public bool AssignAnalysisItems
        {
            get
            {
                return _cadCommand.AssignItems.HasFlag(AssignItemsEnum.Analysis);
            }
            set
            {
                if (value == true)
                    _cadCommand.AssignItems |= AssignItemsEnum.Analysis;
                else
                    _cadCommand.AssignItems &= ~AssignItemsEnum.Analysis;

                RaisePropertyChanged(() => AssignElementTypes);
                RaisePropertyChanged(() => AssignFEMeshParams);
                RaisePropertyChanged(() => AssignAnalysisItems);
            }
        }

        public System.Windows.Input.ICommand LockScaleFactorCommand
        {
            get
            {
                return _lockScaleFactorCommand;
            }
        }

        /// <summary>
        /// Forwards to the command and raises a change only when the value differs.
        /// </summary>
        public bool CanCollapse
        {
            get
            {
                return _cadCommand.CanCollapse;
            }
            set
            {
                if (_cadCommand.CanCollapse != value)
                {
                    _cadCommand.CanCollapse = value;
                    this.RaisePropertyChanged("CanCollapse", true);
                }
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
                    this.RaisePropertyChanged(() => RespectLayers);
                }
            }
        }
        
        /// <summary>
        /// Unlike CanCollapse and RespectLayers, a change here also redraws every viewport before
        /// raising the property.
        /// </summary>
        public bool CanCopy
        {
            get
            {
                return _cadCommand.CanCopy;
            }
            set
            {
                if (_cadCommand.CanCopy != value)
                {
                    _cadCommand.CanCopy = value;
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    this.RaisePropertyChanged("CanCopy", true);
                }
            }
        }
        
        /// <summary>
        /// The stored count is never below 1: entering 0 when the count is 1 still differs from it,
        /// so 1 is stored again, viewports redraw and the raise makes the bound field show 1.
        /// </summary>
        public int CopiesCount
        {
            get
            {
                return _cadCommand.CopiesCount;
            }
            set
            {
                if (_cadCommand.CopiesCount != value)
                {
                    _cadCommand.CopiesCount = Math.Max(1, value);
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    this.RaisePropertyChanged("CopiesCount", true);
                }
            }
        }

        /// <summary>
        /// Only true starts the phase and false is ignored, so leaving a phase happens by setting
        /// the other phase flag to true.
        /// </summary>
        public bool IsSelectingGeometry
        {
            get
            {
                return _cadCommand.ScalePhase == EntitiesScalePhases.SelectingGeometry;
            }
            set
            {
                if (value == true)
                {
                    _cadCommand.StartSelectingGeometry();
                    updateScalePhases();
                }
            }
        }

        /// <summary>
        /// Setting true asks the command to start locating and refreshes both phase flags and the
        /// toggle predicate.
        /// </summary>
        public bool IsSelectingScaleCenter
        {
            get
            {
                return _cadCommand.ScalePhase == EntitiesScalePhases.LocatingScaleCenter;
            }
            set
            {
                if (value == true)
                {
                    _cadCommand.StartLocatingScaleCenter();
                    updateScalePhases();
                }
            }
        }
        
        public ParametricInputViewModel ScaleCenterXViewModel
        {
            get
            {
                return _scaleCenterXViewModel;
            }
        }
       
        public ParametricInputViewModel ScaleCenterYViewModel
        {
            get
            {
                return _scaleCenterYViewModel;
            }
        }
        
        public ParametricInputViewModel ScaleCenterZViewModel
        {
            get
            {
                return _scaleCenterZViewModel;
            }
        }

        public ParametricInputViewModel ScaleFactorXViewModel
        {
            get
            {
                return _scaleFactorXViewModel;
            }
        }
        
        public ParametricInputViewModel ScaleFactorYViewModel
        {
            get
            {
                return _scaleFactorYViewModel;
            }
        }
        
        public ParametricInputViewModel ScaleFactorZViewModel
        {
            get
            {
                return _scaleFactorZViewModel;
            }
        }
        
        /// <summary>
        /// Null while the centre is not tied to a geometric point; otherwise the point's Id as
        /// text.
        /// </summary>
        public string ScaleCenterId
        {
            get
            {
                if (_cadCommand.ScaleCenter.GmPoint == null)
                    return null;
                return _cadCommand.ScaleCenter.GmPoint.Id.ToString();
            }
            // The helper applies the typed id to the command's centre and the three inputs, and
            // the property is re-raised so the bound field shows the resulting id.
            set
            {
                CmdHelperFunctions.ProcessPointId(_cadCommand.ScaleCenter, value, _cadCommand, ScaleCenterXViewModel, ScaleCenterYViewModel, ScaleCenterZViewModel);
                RaisePropertyChanged(() => ScaleCenterId);
            }
        }
        
        public RichCommand SelectScaleCenterCommand
        {
            get
            {
                return _selectScaleCenterCommand;
            }
        }

        #endregion

        #region overriden protected methods
        /// <summary>
        /// Removes every handler the constructor attached to the static command events and to the
        /// template, then disposes the template, so the shared commands stop calling into this
        /// closed dialog.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            _geometrySelectTemplateViewModel.GeometrySelectionWasChanged -= EntitiesScaleCommand_GeometrySelectionWasChanged;
            _geometrySelectTemplateViewModel.Dispose();
            InteractiveCommand.GeometrySelectingWasStarted -= CADCommand_GeometrySelectingWasStarted;
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;
            EntitiesScaleCommand.ScaleCenterLocatingWasStarted -= EntitiesScaleCommand_ScaleCenterLocatingWasStarted;
            EntitiesScaleCommand.ScaleCenterWasSet -= EntitiesScaleCommand_ScaleCenterLocationWasSet;
            EntitiesScaleCommand.ScaleFactorWasSet -= EntitiesScaleCommand_ScaleFactorWasSet;
            InteractiveCommand.GeometrySelectionWasChanged -= EntitiesScaleCommand_GeometrySelectionWasChanged;
            EntitiesScaleCommand.ScaleCenterWasSelected -= EntitiesScaleCommand_ScaleCenterWasSelected;
            base.Dispose(dispose);
        }
        #endregion
    }
}
