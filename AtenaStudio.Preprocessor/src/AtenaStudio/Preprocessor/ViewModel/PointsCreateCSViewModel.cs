/*
 * Backs the single-point creation dialog by binding three coordinate inputs to the current point
 * of the PointsCreateCommand singleton and forwarding the name, id, pick toggle and the OK, Apply
 * and Cancel actions to it. Typing a coordinate moves the cursor marker and clears the point id, a
 * viewport pick returns through PointWasSelected, and CurrentPointLocationWasSet refreshes the
 * inputs. Dispose detaches the static and input handlers added in the constructor.
 */
using System;

using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.UserInterface;
using AtenaStudio.Localization;


namespace AtenaStudio.Preprocessor.ViewModel
{
    public class PointsCreateCSViewModel : PreDialogViewModel
    {
        private PointsCreateCommand           _cadCommand;
        private ParametricInputViewModel      _pointXViewModel;
        private ParametricInputViewModel      _pointYViewModel;
        private ParametricInputViewModel      _pointZViewModel;
        private RichCommand                   _selectPointCommand;
        /// <summary>
        /// Pick state kept between calls and passed by reference to SelectPointCoordinates.
        /// </summary>
        private SelectPointProperties          _savedSelectPointProperties;

        public PointsCreateCSViewModel()
        {
            _cadCommand = PointsCreateCommand.Instance;
            // Only X receives the constraint from CanAcceptOnlyNotNegativeCoordinates; Y and Z use
            // the plain constructor.
            _pointXViewModel = new ParametricInputViewModel(_cadCommand.CurrentPoint.ValueOrExpressionX, Data.GeometricModel.GmObjectConstants.CanAcceptOnlyNotNegativeCoordinates());
            _pointYViewModel = new ParametricInputViewModel(_cadCommand.CurrentPoint.ValueOrExpressionY);
            _pointZViewModel = new ParametricInputViewModel(_cadCommand.CurrentPoint.ValueOrExpressionZ);
            _pointXViewModel.ValueOrExpressionWasChanged += _pointViewModel_ValueOrExpressionWasChanged;
            _pointYViewModel.ValueOrExpressionWasChanged += _pointViewModel_ValueOrExpressionWasChanged;
            _pointZViewModel.ValueOrExpressionWasChanged += _pointViewModel_ValueOrExpressionWasChanged;
            _savedSelectPointProperties = new SelectPointProperties();
            // Built without a can-execute predicate, so the toggle can always be pressed.
            _selectPointCommand = new RichCommand(selectPointExecute);

            InteractiveCommand.WasApplied += CADCommand_WasApplied;
            PointsCreateCommand.CurrentPointLocationWasSet += PointsCreateCommand_CurrentPointLocationWasSet;
            PointsCreateCommand.PointWasSelected += PointsCreateCommand_PointWasSelected;
        }

        /// <summary>
        /// Forwards to the command's name and raises a change only when the text differs.
        /// </summary>
        public string PointName
        {

            get { return _cadCommand.CurrentPointName; }
            set
            {
                if (_cadCommand.CurrentPointName != value)
                {
                    _cadCommand.CurrentPointName = value;
                    RaisePropertyChanged(() => PointName);
                }
            }
        }

        public ParametricInputViewModel PointXViewModel
        {
            get { return _pointXViewModel; }
        }

        public ParametricInputViewModel PointYViewModel
        {
            get { return _pointYViewModel; }
        }

        public ParametricInputViewModel PointZViewModel
        {
            get { return _pointZViewModel; }
        }

        public RichCommand SelectPointCommand
        {
            get { return _selectPointCommand; }
        }


        /// <summary>
        /// Null when the current point is not linked to a model point, otherwise its Id as text;
        /// the setter passes the text and the three inputs to ProcessPointId and then raises the
        /// change.
        /// </summary>
        public string PointId
        {
            get { return _cadCommand.CurrentPoint.GmPoint == null ? null : _cadCommand.CurrentPoint.GmPoint.Id.ToString(); }
            set
            {
                CmdHelperFunctions.ProcessPointId(_cadCommand.CurrentPoint, value, _cadCommand, PointXViewModel, PointYViewModel, PointZViewModel);
                RaisePropertyChanged(() => PointId);
            }
        }


        /// <summary>
        /// Any axis edit lands here: the cursor marker follows the command's new location, and
        /// assigning null to PointId runs ProcessPointId with null.
        /// </summary>
        private void _pointViewModel_ValueOrExpressionWasChanged()
        {
            ActiveState.PointUnderCursor = _cadCommand.CurrentPoint.Location;
            PointId = null;
        }

        /// <summary>
        /// Hands the three inputs, a callback that raises PointId and the toggle to
        /// ReactOnPointWasSelected after a viewport pick.
        /// </summary>
        private void PointsCreateCommand_PointWasSelected()
        {
            CmdHelperFunctions.ReactOnPointWasSelected(_pointXViewModel, _pointYViewModel, _pointZViewModel,
               () =>
               {
                   RaisePropertyChanged(() => PointId);
               }, _selectPointCommand);
        }

        /// <summary>
        /// The sender is not checked, so any raise of the static event runs this; it refreshes the
        /// inputs from the command, unchecks the toggle and clears PointName through its setter.
        /// </summary>
        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            _pointXViewModel.UpdateProperties();
            _pointYViewModel.UpdateProperties();
            _pointZViewModel.UpdateProperties();


            _selectPointCommand.IsChecked = false;
            PointName = null;
        }

        private void PointsCreateCommand_CurrentPointLocationWasSet()
        {
            _pointXViewModel.UpdateProperties();
            _pointYViewModel.UpdateProperties();
            _pointZViewModel.UpdateProperties();
        }


        /// <summary>
        /// Apply comes before Exit, so the current input is applied before the command ends and the
        /// base closes.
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
        /// The toggle passes itself and the saved pick state, by reference, to the helper.
        /// </summary>
        private void selectPointExecute(object param)
        {
            CmdHelperFunctions.SelectPointCoordinates(_cadCommand, SelectPointCommand, ref _savedSelectPointProperties);
        }

        /// <summary>
        /// Detaches every handler added in the constructor; those on the static events would
        /// otherwise keep this instance reachable.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;
            PointsCreateCommand.CurrentPointLocationWasSet -= PointsCreateCommand_CurrentPointLocationWasSet;
            PointsCreateCommand.PointWasSelected -= PointsCreateCommand_PointWasSelected;
            _pointXViewModel.ValueOrExpressionWasChanged -= _pointViewModel_ValueOrExpressionWasChanged;
            _pointYViewModel.ValueOrExpressionWasChanged -= _pointViewModel_ValueOrExpressionWasChanged;
            _pointZViewModel.ValueOrExpressionWasChanged -= _pointViewModel_ValueOrExpressionWasChanged;
            base.Dispose(dispose);
        }
    }
}
