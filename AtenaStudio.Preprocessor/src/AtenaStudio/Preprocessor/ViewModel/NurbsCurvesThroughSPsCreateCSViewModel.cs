/*
 * Backs the dialog for building a NURBS curve through sample points, acting as a live front end to
 * the shared NurbsCurvesThroughSPsCreateCommand. The curve name, degree and current sample point
 * are stored on that command, and the dialog edits them through properties and three coordinate
 * input view models. Static events raised by the command, plus InteractiveCommand.WasApplied,
 * drive two refresh paths: one reloads the coordinate editors, the other rebuilds the read-only
 * summary text. When there are more sample points than the degree, that summary includes a trial
 * curve's knot vector and control points. Dispose detaches every handler that the constructor
 * attached.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.UserInterface;

using System;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class NurbsCurvesThroughSPsCreateCSViewModel : PreDialogViewModel
    {
        #region Properties

        private RelayCommand _addSamplePointCommand;

        /// <summary>
        /// Taken from NurbsCurvesThroughSPsCreateCommand.Instance. CurveName, Degree and
        /// SamplePointId hold no value of their own and read and write straight through to this
        /// object.
        /// </summary>
        private NurbsCurvesThroughSPsCreateCommand _cadCommand;

        /// <summary>
        /// Each coordinate editor wraps one ValueOrExpression object of the command's SamplePoint,
        /// so an edit here changes the command's point directly.
        /// </summary>
        private ParametricInputViewModel _samplePointXViewModel;
        private ParametricInputViewModel _samplePointYViewModel;
        private ParametricInputViewModel _samplePointZViewModel;

        private RichCommand _selectSamplePointCommand;
        /// <summary>
        /// Passed by ref to CmdHelperFunctions.SelectPointCoordinates on every run of the select
        /// command, so the helper can keep or replace it between runs.
        /// </summary>
        private SelectPointProperties _savedSelectPointProperties;

        /// <summary>Name of created curve.</summary>
        public string CurveName
        {
            get
            {
                return _cadCommand.CurveName;
            }
            set
            {
                // Writes and notifies only on a real change, so re-setting the same name raises
                // nothing.
                if (_cadCommand.CurveName != value)
                {
                    _cadCommand.CurveName = value;
                    RaisePropertyChanged(() => CurveName);
                }
            }
        }

        public int Degree
        {
            get
            {
                return _cadCommand.Degree;
            }
            set
            {
                if (_cadCommand.Degree != value)
                {
                    _cadCommand.Degree = value;
                    // A new degree changes which curve, if any, can be built, so the viewports are
                    // redrawn and the knot and control-point summary is rebuilt.
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                    RaisePropertyChanged(() => Degree);
                    updateInformationText();
                }
            }
        }

        public ICommand AddSamplePointCommand { get => _addSamplePointCommand; }

        /// <summary>[OP] X-coordinate of sample point.</summary>
        public ParametricInputViewModel SamplePointXViewModel { get => _samplePointXViewModel; }

        /// <summary>[OP] Y-coordinate of sample point.</summary>
        public ParametricInputViewModel SamplePointYViewModel { get => _samplePointYViewModel; }

        /// <summary>[OP] Z-coordinate of sample point.</summary>
        public ParametricInputViewModel SamplePointZViewModel { get => _samplePointZViewModel; }

        public string SamplePointId
        {
            // Yields null when the sample point is not tied to a geometric point, leaving the id
            // box empty.
            get { return _cadCommand.SamplePoint.GmPoint?.Id.ToString(); }
            set
            {
                // The helper receives the sample point, the command and all three coordinate
                // editors. Notification follows on every set, even when the value is unchanged.
                CmdHelperFunctions.ProcessPointId(_cadCommand.SamplePoint, value, _cadCommand, SamplePointXViewModel, SamplePointYViewModel, SamplePointZViewModel);
                RaisePropertyChanged(() => SamplePointId);
            }
        }

        public string KnotsVectorLabel { get; private set; }
        public string ControlPointsLabel { get; private set; }
        public string SamplePointsLabel { get; private set; }

        public string KnotsVectorText { get; private set; }
        public string SamplePointsText { get; private set; }
        public string ControlPointsText { get; private set; }

        public RichCommand SelectSamplePointCommand
        {
            get => _selectSamplePointCommand;
        }

        #endregion // Properties

        #region Methods

        #region Constructors

        public NurbsCurvesThroughSPsCreateCSViewModel()
        {
            _cadCommand = NurbsCurvesThroughSPsCreateCommand.Instance;
            _addSamplePointCommand = new RelayCommand(addSamplePointExecute);

            // Only X takes its non-negative restriction from GmObjectConstants; Y and Z accept any
            // sign.
            _samplePointXViewModel = new ParametricInputViewModel(
                valueOrExpressionObject: _cadCommand.SamplePoint.ValueOrExpressionX,
                acceptOnlyNotNegativeValues: GmObjectConstants.CanAcceptOnlyNotNegativeCoordinates());
            _samplePointYViewModel = new ParametricInputViewModel(
                valueOrExpressionObject: _cadCommand.SamplePoint.ValueOrExpressionY,
                acceptOnlyNotNegativeValues: false);
            _samplePointZViewModel = new ParametricInputViewModel(
                valueOrExpressionObject: _cadCommand.SamplePoint.ValueOrExpressionZ,
                acceptOnlyNotNegativeValues: false);

            // All three coordinates share one handler, because any coordinate edit has the same
            // effect.
            _samplePointXViewModel.ValueOrExpressionWasChanged += samplePointViewModel_ValueOrExpressionWasChanged;
            _samplePointYViewModel.ValueOrExpressionWasChanged += samplePointViewModel_ValueOrExpressionWasChanged;
            _samplePointZViewModel.ValueOrExpressionWasChanged += samplePointViewModel_ValueOrExpressionWasChanged;

            _savedSelectPointProperties = new SelectPointProperties();
            _selectSamplePointCommand = new RichCommand(selectSamplePointExecute);

            // These are static events, so each subscription must be matched by the removal in
            // Dispose.
            InteractiveCommand.WasApplied += CADCommand_WasApplied;

            NurbsCurvesThroughSPsCreateCommand.SamplePointWasSet += NurbsCurvesThroughSPsCreateCommand_SPLocationWasSet;
            NurbsCurvesThroughSPsCreateCommand.SamplePointsCollectionWasChanged += NurbsCurvesThroughSPsCreateCommand_SPCollectionWasChanged;
            NurbsCurvesThroughSPsCreateCommand.SamplePointWasSelected += NurbsCurvesThroughSPsCreateCommand_SamplePointWasSelected;
            // Fills the labels at once so they show counts, e.g. "Sample points (0):", before any
            // event arrives.
            updateInformationText();
        }

        #endregion // Constructors

        #region EventHandlers

        private void NurbsCurvesThroughSPsCreateCommand_SamplePointWasSelected()
        {
            // The callback lets the helper trigger the SamplePointId notification when a picked
            // point sets the coordinates.
            CmdHelperFunctions.ReactOnPointWasSelected(_samplePointXViewModel, _samplePointYViewModel, _samplePointZViewModel,
                () => { RaisePropertyChanged(() => SamplePointId); }, _selectSamplePointCommand);
        }

        private void samplePointViewModel_ValueOrExpressionWasChanged()
        {
            // Moves the cursor marker to the edited location. It then clears the id through the
            // property setter, so ProcessPointId runs with a null id.
            ActiveState.PointUnderCursor = _cadCommand.SamplePoint.Location;
            SamplePointId = null;
        }

        /// <summary>
        /// Called when the command changes the sample point from outside, so the editors and id
        /// show the command's data.
        /// </summary>
        private void updateSamplePoint()
        {
            _samplePointXViewModel.UpdateProperties();
            _samplePointYViewModel.UpdateProperties();
            _samplePointZViewModel.UpdateProperties();
            RaisePropertyChanged(() => SamplePointId);
        }

        private void updateInformationText()
        {
            // Clears the texts first so stale values vanish when points are removed or the curve
            // can no longer be built.
            KnotsVectorText = string.Empty;
            ControlPointsText = string.Empty;
            SamplePointsText = string.Empty;

            // Coordinates are formatted with G4, in 3D projects as "[x, y, z]" and otherwise as
            // "[x, y]". Entries are joined by ", ", e.g. two 2D points (0,0) and (1,2.5) give "[0,
            // 0], [1, 2.5]".
            string gFormat = "G4";
            if (_cadCommand.SamplePoints.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (PointExpressionsCmdData point in _cadCommand.SamplePoints)
                {
                    if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                    {
                        sb.AppendFormat("[{0}, {1}, {2}]", point.ValueOrExpressionX.Result.ToInvariantString(gFormat),
                            point.ValueOrExpressionY.Result.ToInvariantString(gFormat),
                            point.ValueOrExpressionZ.Result.ToInvariantString(gFormat));
                    }
                    else
                    {
                        sb.AppendFormat("[{0}, {1}]", point.ValueOrExpressionX.Result.ToInvariantString(gFormat),
                            point.ValueOrExpressionY.Result.ToInvariantString(gFormat));
                    }

                    sb.Append(", ");
                }
                // Strips the ", " left after the last point; the Count > 0 guard ensures at least
                // one entry exists.
                sb.Remove(sb.Length - 2, 2);

                SamplePointsText = sb.ToString();
            }
            SamplePointsLabel = string.Format("Sample points ({0}):", _cadCommand.SamplePoints.Count);
            int knotsCount = 0;
            int controlPontsCount = 0;
            // A curve is attempted only with at least Degree + 1 points, e.g. degree 3 needs 4.
            // Below that, both counts stay 0 and their texts stay empty.
            if (_cadCommand.SamplePoints.Count > _cadCommand.Degree)
            {
                // The first and last sample locations are also passed as separate CcPoint
                // arguments, in addition to the full location sequence.
                CALMENO.GeometryLibrary.CcNurbsCurve curve = CALMENO.GeometryLibrary.CcNurbsCurve.CreateThroughPoints(_cadCommand.Degree,
                    _cadCommand.SamplePoints.Select(p => p.Location), new CALMENO.GeometryLibrary.CcPoint(_cadCommand.SamplePoints.First().Location),
                    new CALMENO.GeometryLibrary.CcPoint(_cadCommand.SamplePoints.Last().Location), 0, null, true);

                // A null result leaves knot and control-point texts empty and their counts at 0.
                if (curve != null)
                {
                    KnotsVectorText = ConvertHelper.ToStringSeparatedByComma(curve.Knots.ToArray(), null, null, true, -1, gFormat);

                    StringBuilder sb = new StringBuilder();
                    foreach (CALMENO.GeometryLibrary.CcControlPoint controlPoint in curve.ControlPoints)
                    {
                        if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                        {
                            sb.AppendFormat("[{0}, {1}, {2}]", controlPoint.X.ToInvariantString(gFormat), controlPoint.Y.ToInvariantString(gFormat),
                                controlPoint.Z.ToInvariantString(gFormat));
                        }
                        else
                        {
                            sb.AppendFormat("[{0}, {1}]", controlPoint.X.ToInvariantString(gFormat), controlPoint.Y.ToInvariantString(gFormat));
                        }

                        sb.Append(", ");
                    }
                    // Drops the separator after the last control point, as for the sample points
                    // above.
                    sb.Remove(sb.Length - 2, 2);
                    ControlPointsText = sb.ToString();

                    knotsCount = curve.KnotsCount;
                    controlPontsCount = curve.ControlPointsCount;
                }
            }
            ControlPointsLabel = string.Format("Control points ({0}):", controlPontsCount);
            KnotsVectorLabel = string.Format("Knot vector ({0}):", knotsCount);
            // The six properties have private setters that raise nothing, so every one is
            // announced here after rebuilding.
            RaisePropertyChanged(() => SamplePointsLabel);
            RaisePropertyChanged(() => ControlPointsLabel);
            RaisePropertyChanged(() => KnotsVectorLabel);
            RaisePropertyChanged(() => KnotsVectorText);
            RaisePropertyChanged(() => SamplePointsText);
            RaisePropertyChanged(() => ControlPointsText);
        }

        private void NurbsCurvesThroughSPsCreateCommand_SPCollectionWasChanged()
        {
            // A change to the point list alters both the summary and the current sample point.
            updateInformationText();
            updateSamplePoint();
        }

        private void NurbsCurvesThroughSPsCreateCommand_SPLocationWasSet()
        {
            updateSamplePoint();
        }

        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            updateSamplePoint();
            // CurveName is re-read from the command after any interactive command applies.
            updateInformationText();

            RaisePropertyChanged(() => CurveName);
        }

        #endregion // EventHandlers

        #region ICommand Methods

        protected override void OKExecute()
        {
            // OK applies and then exits the command, while Apply keeps it running and Cancel exits
            // without applying.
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

        private void addSamplePointExecute(object param)
        {
            _cadCommand.AddSamplePoint();
        }

        private void selectSamplePointExecute(object param)
        {
            CmdHelperFunctions.SelectPointCoordinates(_cadCommand, SelectSamplePointCommand, ref _savedSelectPointProperties);
        }

        #endregion // ICommand Methods

        protected override void Dispose(bool dispose)
        {
            // The command events are static and would otherwise keep referencing this instance
            // after the dialog closes.
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;
            NurbsCurvesThroughSPsCreateCommand.SamplePointWasSet -= NurbsCurvesThroughSPsCreateCommand_SPLocationWasSet;
            NurbsCurvesThroughSPsCreateCommand.SamplePointsCollectionWasChanged -= NurbsCurvesThroughSPsCreateCommand_SPCollectionWasChanged;
            NurbsCurvesThroughSPsCreateCommand.SamplePointWasSelected -= NurbsCurvesThroughSPsCreateCommand_SamplePointWasSelected;

            _samplePointXViewModel.ValueOrExpressionWasChanged -= samplePointViewModel_ValueOrExpressionWasChanged;
            _samplePointYViewModel.ValueOrExpressionWasChanged -= samplePointViewModel_ValueOrExpressionWasChanged;
            _samplePointZViewModel.ValueOrExpressionWasChanged -= samplePointViewModel_ValueOrExpressionWasChanged;

            base.Dispose(dispose);
        }

        #endregion // Methods
    }
}
