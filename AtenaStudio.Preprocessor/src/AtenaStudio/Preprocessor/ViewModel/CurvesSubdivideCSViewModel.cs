/*
 * Edits the settings of the shared CurvesSubdivideCommand for a dialog that subdivides curves,
 * reading and writing the command's parameters directly instead of keeping copies. Each numeric
 * setter clamps its input, calls UpdateDBO and redraws the viewports, so the preview follows every
 * change. Three ParametricInputViewModel objects edit the near point's coordinates, and choosing
 * the NearPoint method switches the command into near-point picking. The constructor subscribes to
 * events of the command, of the static InteractiveCommand and of the three editors so it can raise
 * property changes, and Dispose removes those subscriptions. OK applies and then exits, Apply only
 * applies, and Cancel only exits.
 */
using System;
using System.Linq;
using CALMENO.GeometryLibrary;
using System.Windows;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Utils;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class CurvesSubdivideCSViewModel : PreDialogViewModel
    {
        #region Members

        /// <summary>
        /// The singleton command. Every parameter, flag and near-point value shown by this view
        /// model is read from it and written back to it.
        /// </summary>
        CurvesSubdivideCommand _cadCommand;
        /// <summary>
        /// Editors for the near point's X, Y and Z. Each one wraps the matching ValueOrExpression
        /// of the command's NearPoint.
        /// </summary>
        ParametricInputViewModel _nearPointXViewModel;
        ParametricInputViewModel _nearPointYViewModel;
        ParametricInputViewModel _nearPointZViewModel;

        #endregion Members

        #region Constructors
        public CurvesSubdivideCSViewModel()
        {
            _cadCommand = CurvesSubdivideCommand.Instance;
            // Every method but the two the helper is given (None and Parameter) is offered.
            AvailableMethods = HelperFunctions.GetValuesOfEnum<CcSubdivisionMethod_Curves>(CcSubdivisionMethod_Curves.None,
                CcSubdivisionMethod_Curves.Parameter);

            // Only the X editor gets the extra argument from
            // GmObjectConstants.CanAcceptOnlyNotNegativeCoordinates(). Y and Z are built without
            // it.
            _nearPointXViewModel = new ParametricInputViewModel(_cadCommand.NearPoint.ValueOrExpressionX, GmObjectConstants.CanAcceptOnlyNotNegativeCoordinates());
            _nearPointYViewModel = new ParametricInputViewModel(_cadCommand.NearPoint.ValueOrExpressionY);
            _nearPointZViewModel = new ParametricInputViewModel(_cadCommand.NearPoint.ValueOrExpressionZ);

            // All three editors share one handler, so typing in any coordinate has the same
            // effect.
            _nearPointXViewModel.ValueOrExpressionWasChanged += new Action(NearPointViewModel_ValueOrExpressionWasChanged);
            _nearPointYViewModel.ValueOrExpressionWasChanged += new Action(NearPointViewModel_ValueOrExpressionWasChanged);
            _nearPointZViewModel.ValueOrExpressionWasChanged += new Action(NearPointViewModel_ValueOrExpressionWasChanged);

            // Every handler added here and below is removed in Dispose with the same method and
            // target, which is how delegate removal matches them.
            CurvesSubdivideCommand.Instance.SelectingCurvesStarted += new Action(Instance_SelectingCurvesStarted);
            CurvesSubdivideCommand.Instance.SelectingNearPointStarted += new Action(Instance_SelectingNearPointStarted);
            CurvesSubdivideCommand.Instance.NearPointLocationWasSet += new Action(Instance_NearPointLocationWasSet);

            // These events are reached through the type name, so they are static. Their handlers
            // only re-read the selection text.
            InteractiveCommand.WasApplied += new EventHandler(CADCommand_WasApplied);
            InteractiveCommand.GeometrySelectionWasChanged += new EventHandler(CADCommand_GeometrySelectionWasChanged);
            InteractiveCommand.WasEscaped += new EventHandler(CADCommand_WasEscaped);
        }
        #endregion Constructors

        /// <summary>
        /// Once a coordinate is typed, the cursor point in ActiveState moves to the near point's
        /// new location. Null then goes through the NearPointId setter, so the near point is
        /// handled as no longer given by a point id.
        /// </summary>
        private void NearPointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.NearPoint.Location;
            NearPointId = null;
        }

        void CADCommand_WasApplied(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => SelectedCurvesLabel);
            RaisePropertyChanged(() => SelectedCurveIds);
        }

        /// <summary>
        /// Besides the selection text, this also refreshes IsSelectingNearPoint, which the apply
        /// and selection-change handlers do not do.
        /// </summary>
        void CADCommand_WasEscaped(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => IsSelectingNearPoint);
            RaisePropertyChanged(() => SelectedCurvesLabel);
            RaisePropertyChanged(() => SelectedCurveIds);
        }

        void CADCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => SelectedCurvesLabel);
            RaisePropertyChanged(() => SelectedCurveIds);
        }

        /// <summary>
        /// Runs when the command itself sets the near point. The editors re-read their values, the
        /// id text is refreshed, and UpdateDBO rebuilds the preview from the new location.
        /// </summary>
        void Instance_NearPointLocationWasSet()
        {
            _nearPointXViewModel.UpdateProperties(false);
            _nearPointYViewModel.UpdateProperties(false);
            _nearPointZViewModel.UpdateProperties(false);

            RaisePropertyChanged(() => NearPointId);
            _cadCommand.UpdateDBO();
        }

        void Instance_SelectingNearPointStarted()
        {
            RaisePropertyChanged(() => IsSelectingNearPoint);
            RaisePropertyChanged(() => NearPointId);
        }

        private void Instance_SelectingCurvesStarted()
        {
            RaisePropertyChanged(() => IsSelectingNearPoint);
        }

        #region Public properties
        /// <summary>
        /// Numbered only for the NearPoint method, which is also the only method that shows the
        /// near-point inputs (see NearPointVisibility).
        /// </summary>
        public string SelectCurvesHeader
        {
            get { return (SelectedMethod == CcSubdivisionMethod_Curves.NearPoint) ? "2. Curves to subdivide" : "Curves to subdivide"; }
        }

        public CcSubdivisionParameters_Curves Parameters
        {
            get { return _cadCommand.Parameters; }
        }

        /// <summary>
        /// Writes through and notifies only on a real change, so setting the same value raises
        /// nothing.
        /// </summary>
        public bool CollapseNewPoints
        {
            get { return _cadCommand.CollapseNewPoints; }
            set
            {
                if (_cadCommand.CollapseNewPoints != value)
                {
                    _cadCommand.CollapseNewPoints = value;
                    RaisePropertyChanged(() => CollapseNewPoints);
                }
            }
        }

        public CcSubdivisionMethod_Curves[] AvailableMethods { get; private set; }

        /// <summary>
        /// Changing the method also changes the interactive mode. Moving to NearPoint starts
        /// near-point picking unless it is already running, and moving away returns to curve
        /// selection only if near-point picking was active. The preview is then rebuilt. All six
        /// visibility properties and the header are raised again, because each getter is derived
        /// from Method. For example, going from Divisions to NearPoint makes NearPointVisibility
        /// Visible, DivisionsVisibility Collapsed and the header "2. Curves to subdivide".
        /// </summary>
        public CcSubdivisionMethod_Curves SelectedMethod
        {
            get { return Parameters.Method; }
            set
            {
                if (Parameters.Method != value)
                {
                    Parameters.Method = value;
                    if (Parameters.Method == CcSubdivisionMethod_Curves.NearPoint && !IsSelectingNearPoint)
                        _cadCommand.StartSelectingNearPoint();
                    else if (Parameters.Method != CcSubdivisionMethod_Curves.NearPoint && IsSelectingNearPoint)
                        _cadCommand.StartSelectingCurvesToSubdivide();

                    _cadCommand.UpdateDBO();
                    PreWindowManager.Instance.RedrawAllViewports();

                    RaisePropertyChanged(() => NearPointVisibility);
                    RaisePropertyChanged(() => DivisionsVisibility);
                    RaisePropertyChanged(() => ParameterVisibility);
                    RaisePropertyChanged(() => RelativeLengthVisibility);
                    RaisePropertyChanged(() => LengthVisibility);
                    RaisePropertyChanged(() => StepLengthVisibility);

                    RaisePropertyChanged(() => SelectCurvesHeader);
                    RaisePropertyChanged(() => SelectedMethod);
                }
            }
        }

        /// <summary>
        /// Each of the six visibility getters compares SelectedMethod with a single method, so at
        /// most one input panel is visible at a time.
        /// </summary>
        public Visibility NearPointVisibility
        {
            get { return (SelectedMethod == CcSubdivisionMethod_Curves.NearPoint) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility DivisionsVisibility
        {
            get { return (SelectedMethod == CcSubdivisionMethod_Curves.Divisions) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility ParameterVisibility
        {
            get { return (SelectedMethod == CcSubdivisionMethod_Curves.NormalizedParameter) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility RelativeLengthVisibility
        {
            get { return (SelectedMethod == CcSubdivisionMethod_Curves.RelativeLength) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility LengthVisibility
        {
            get { return (SelectedMethod == CcSubdivisionMethod_Curves.Length) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility StepLengthVisibility
        {
            get { return (SelectedMethod == CcSubdivisionMethod_Curves.StepLength) ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// The command's flag is set before the matching Start method is called. Setting true
        /// starts near-point picking, and setting false goes back to selecting curves.
        /// </summary>
        public bool IsSelectingNearPoint
        {
            get { return _cadCommand.IsSelectingNearPoint; }
            set
            {
                if (_cadCommand.IsSelectingNearPoint != value)
                {
                    _cadCommand.IsSelectingNearPoint = value;

                    if (value)
                        _cadCommand.StartSelectingNearPoint();
                    else _cadCommand.StartSelectingCurvesToSubdivide();

                    RaisePropertyChanged(() => IsSelectingNearPoint);
                }
            }
        }

        /// <summary>
        /// Counts the curves currently selected in DataCenter, for example "Curves (3):".
        /// </summary>
        public string SelectedCurvesLabel
        {
            get { return "Curves (" + DataCenter.Instance.SelectedGmCurves.Count() + "):"; }
        }

        /// <summary>
        /// The setter replaces the whole curve selection. It first unselects every selected curve
        /// and then selects the curves whose ids are in the text.
        /// </summary>
        public string SelectedCurveIds
        {
            get { return ActiveCommandSettingsViewModel.GetIdsFromSelectedEntitiesAsText(GmObjectType.Curve); }
            set
            {
                // While the flag is true, the command is meant to skip the many intermediate
                // selection changes caused by the unselect and reselect below. It is cleared again
                // before the redraw.
                _cadCommand.DontReactOnSelectionChange = true;

                // Iterates over a copy taken with ToArray, so unselecting cannot alter the
                // sequence being enumerated.
                foreach (GmCurve curve in DataCenter.Instance.SelectedGmCurves.ToArray())
                    curve.Unselect();

                ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(GmObjectType.Curve, value);

                _cadCommand.DontReactOnSelectionChange = false;
                PreWindowManager.Instance.RedrawAllViewports(false, true);
                RaisePropertyChanged(() => SelectedCurveIds);
                RaisePropertyChanged(() => SelectedCurvesLabel);
            }
        }

        public int Divisions
        {
            get { return _cadCommand.Parameters.Divisions; }
            set
            {
                if (_cadCommand.Parameters.Divisions != value)
                {
                    // Values below 2 are raised to 2, so 0 or 1 is stored as 2. The change check
                    // compares the raw input, so entering 1 while 2 is stored still re-raises
                    // Divisions, and the control then shows 2.
                    _cadCommand.Parameters.Divisions = Math.Max(2, value);
                    _cadCommand.UpdateDBO();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => Divisions);
                }
            }
        }

        public ParametricInputViewModel NearPointXViewModel
        {
            get { return _nearPointXViewModel; }
        }

        public ParametricInputViewModel NearPointYViewModel
        {
            get { return _nearPointYViewModel; }
        }

        public ParametricInputViewModel NearPointZViewModel
        {
            get { return _nearPointZViewModel; }
        }

        public string NearPointId
        {
            // Null when the near point is not tied to an existing GmPoint, for example after a
            // coordinate has been typed.
            get { return _cadCommand.NearPoint.GmPoint == null ? null : _cadCommand.NearPoint.GmPoint.Id.ToString(); }
            set
            {
                // The id text and the three coordinate editors are passed to the helper, which
                // updates the near point from the id.
                CmdHelperFunctions.ProcessPointId(_cadCommand.NearPoint, value, _cadCommand, NearPointXViewModel, NearPointYViewModel, NearPointZViewModel);
                RaisePropertyChanged(() => NearPointId);
            }
        }

        public double Parameter
        {
            get { return _cadCommand.Parameters.NormalizedParameter; }
            set
            {
                if (_cadCommand.Parameters.NormalizedParameter != value)
                {
                    // Keeps the value strictly inside 0 and 1. For example, 1.0 becomes 0.999999
                    // and -0.5 becomes 0.000001.
                    if (value < 0.000001)
                        value = 0.000001;
                    else if (value > 0.999999)
                        value = 0.999999;

                    _cadCommand.Parameters.NormalizedParameter = value;
                    _cadCommand.UpdateDBO();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => Parameter);
                }
            }
        }

        public double RelativeLength
        {
            get { return _cadCommand.Parameters.RelativeLength; }
            set
            {
                if (_cadCommand.Parameters.RelativeLength != value)
                {
                    // The same clamp as Parameter, keeping the relative length strictly between 0
                    // and 1.
                    if (value < 0.000001)
                        value = 0.000001;
                    else if (value > 0.999999)
                        value = 0.999999;

                    _cadCommand.Parameters.RelativeLength = value;
                    _cadCommand.UpdateDBO();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => RelativeLength);
                }
            }
        }

        public double Length
        {
            get { return _cadCommand.Parameters.Length; }
            set
            {
                if (_cadCommand.Parameters.Length != value)
                {
                    // Only a lower bound applies here, so 0 or a negative length becomes 0.000001
                    // and large lengths are kept as entered.
                    if (value < 0.000001)
                        value = 0.000001;

                    _cadCommand.Parameters.Length = value;
                    _cadCommand.UpdateDBO();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => Length);
                }
            }
        }

        public double StepLength
        {
            get { return _cadCommand.Parameters.StepLength; }
            set
            {
                if (_cadCommand.Parameters.StepLength != value)
                {
                    // Same lower bound as Length, with no upper limit.
                    if (value < 0.000001)
                        value = 0.000001;

                    _cadCommand.Parameters.StepLength = value;
                    _cadCommand.UpdateDBO();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => StepLength);
                }
            }
        }
        #endregion Public properties

        #region Overriden methods
        protected override void OKExecute()
        {
            // Apply must come before Exit so the subdivision is carried out while the command is
            // still active.
            _cadCommand.Apply();
            _cadCommand.Exit();
            base.OKExecute();
        }

        protected override void ApplyExecute()
        {
            // Unlike OK, the command is not exited, so the dialog stays usable after applying.
            _cadCommand.Apply();
            base.ApplyExecute();
        }

        protected override void CancelExecute()
        {
            // Exits without calling Apply, so the current settings are not applied.
            _cadCommand.Exit();
            base.CancelExecute();
        }

        protected override void Dispose(bool dispose)
        {
            // Removes every handler the constructor added before base disposal, for the static
            // InteractiveCommand events, the command's events and the three editors.
            InteractiveCommand.WasApplied -= new EventHandler(CADCommand_WasApplied);
            InteractiveCommand.GeometrySelectionWasChanged -= new EventHandler(CADCommand_GeometrySelectionWasChanged);
            InteractiveCommand.WasEscaped -= new EventHandler(CADCommand_WasEscaped);

            CurvesSubdivideCommand.Instance.SelectingCurvesStarted -= new Action(Instance_SelectingCurvesStarted);
            CurvesSubdivideCommand.Instance.SelectingNearPointStarted -= new Action(Instance_SelectingNearPointStarted);
            CurvesSubdivideCommand.Instance.NearPointLocationWasSet -= new Action(Instance_NearPointLocationWasSet);

            _nearPointXViewModel.ValueOrExpressionWasChanged -= new Action(NearPointViewModel_ValueOrExpressionWasChanged);
            _nearPointYViewModel.ValueOrExpressionWasChanged -= new Action(NearPointViewModel_ValueOrExpressionWasChanged);
            _nearPointZViewModel.ValueOrExpressionWasChanged -= new Action(NearPointViewModel_ValueOrExpressionWasChanged);

            base.Dispose(dispose);
        }
        #endregion Overriden methods
    }
}
