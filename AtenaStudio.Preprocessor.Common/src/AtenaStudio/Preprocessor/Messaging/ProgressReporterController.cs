/*
 * Holds the shared state a progress display binds to: range, value, indeterminate flag, text, text
 * visibility and a cancel command, all on one static instance. Callers choose a display mode with
 * one of the Start methods, each of which calls Reset first, then push values through SetValue or
 * text through SetText. Stop returns to defaults. The mode decides whether and how SetValue
 * rewrites Text. Cancellation reads and sets flags on ActiveState, and RefreshCancelCommand raises
 * change notices for the command and the two cancel properties derived from those flags.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using System;
using System.Windows;
using System.Windows.Threading;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Messaging
{
    public sealed class ProgressReporterController : ObservableObject
    {
        /// <summary>
        /// Priority handed to EventsHelper.DoEvents by Update; Reset calls DoEvents without it.
        /// </summary>
        private readonly DispatcherPriority Priority = DispatcherPriority.Loaded;

        private static readonly ProgressReporterController _instance;
        /// <summary>
        /// Only Numeric, Percentage and PercentageDefault let SetValue write Text, and only
        /// NumericCustom and IndeterminateCustom let SetText write it; the Quiet modes,
        /// Indeterminate and None leave Text as it is.
        /// </summary>
        private enum Mode
        {
            None,
            Indeterminate,
            IndeterminateCustom,
            Numeric,
            NumericCustom,
            NumericQuiet,
            Percentage,
            PercentageQuiet,
            PercentageDefault,
            PercentageQuietDefault
        }

        /// <summary>
        /// Runs once before first use, so Instance always returns the same object; the private
        /// constructor stops other code creating more.
        /// </summary>
        static ProgressReporterController()
        {
            _instance = new ProgressReporterController();
        }
        public static ProgressReporterController Instance
        {
            get { return _instance; }
        }

        private Mode _mode;
        private int _minimum;
        private int _maximum = 100;
        private int _value;
        private string _text = "";
        private bool _isIndeterminate;
        private Visibility _textVisibility = Visibility.Hidden;
        /// <summary>
        /// Width of one percent of the range, set only by StartPercentage and not cleared by Reset;
        /// min 0 and max 200 give 2.0.
        /// </summary>
        private double _onePercent;
        /// <summary>
        /// When true, SetValue clamps into Minimum..Maximum; when false it stores the value as
        /// given and appends an overflow note to the text.
        /// </summary>
        private bool _silentOverflow = true;

        private ProgressReporterController()
        {
            CancelCommand = new RelayCommand(cancelExecute, cancelCanExecute);
        }

        public int Minimum
        {
            get { return _minimum; }
            private set { SetProperty(ref _minimum, value); }
        }
        public int Maximum
        {
            get { return _maximum; }
            private set { SetProperty(ref _maximum, value); }
        }
        public int Value
        {
            get { return _value; }
            private set { SetProperty(ref _value, value); }
        }
        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            private set { SetProperty(ref _isIndeterminate, value); }
        }
        public string Text
        {
            get { return _text; }
            private set { SetProperty(ref _text, value); }
        }
        public Visibility TextVisibility
        {
            get { return _textVisibility; }
            private set { SetProperty(ref _textVisibility, value); }
        }
        public bool SilentOverflow
        {
            get { return _silentOverflow; }
            set { _silentOverflow = value; }
        }

        public RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// Computed from ActiveState on each read, so bindings see a change only when
        /// RefreshCancelCommand raises PropertyChanged.
        /// </summary>
        public Visibility CancelButtonVisibility
        {
            get
            {
                if (ActiveState.Importing || ActiveState.Deserializing || ActiveState.BuildingFEMeshPreview)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        public string CancelButtonLabel
        {
            get
            {
                if (ActiveState.CancellingImportDeserialization || ActiveState.CancellingBuildFEMeshPreview)
                {
                    return "Cancelling...";
                }
                return "Cancel process";
            }
        }

        /// <summary>
        /// The cancelling flag is set and the command refreshed before the cancel request, so
        /// cancelCanExecute turns false and the label reads "Cancelling..." at once, blocking a
        /// second request. Import/deserialization is tried first and returns; if its worker is
        /// null, control falls through to the mesh preview check.
        /// </summary>
        private void cancelExecute(object param)
        {
            if (ActiveState.Importing || ActiveState.Deserializing)
            {
                if (ActiveState.DeserializingImportingWorker != null)
                {
                    ActiveState.CancellingImportDeserialization = true;
                    RefreshCancelCommand();

                    ActiveState.DeserializingImportingWorker.CancelAsync();
                    return;
                }
            }
            if (ActiveState.BuildingFEMeshPreview)
            {
                if (ActiveState.CancelBuildingFEMeshPreview != null)
                {
                    ActiveState.CancellingBuildFEMeshPreview = true;
                    RefreshCancelCommand();

                    ActiveState.CancelBuildingFEMeshPreview?.Invoke();
                }
            }
        }
        /// <summary>
        /// Disabled while either cancellation is pending, enabled in every other state, even when
        /// nothing is running.
        /// </summary>
        private bool cancelCanExecute(object param)
        {
            if (ActiveState.CancellingBuildFEMeshPreview || ActiveState.CancellingImportDeserialization)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Offset from the minimum divided by one percent, rounded. With min 0, max 200 and value
        /// 50: 50 / 2.0 = 25. Math.Round without a mode rounds halves to even, so 2.5 gives 2.
        /// </summary>
        private int GetPercent(int value)
        {
            return (int)Math.Round((double)(value - _minimum) / _onePercent, 0);
        }
        /// <summary>
        /// Restores range 0..100, value 0, empty hidden text and mode None; _onePercent and
        /// SilentOverflow keep their values.
        /// </summary>
        private void Reset()
        {
            Minimum = 0;
            Maximum = 100;
            Value = 0;
            IsIndeterminate = false;
            Text = "";
            TextVisibility = Visibility.Hidden;
            _mode = Mode.None;

            EventsHelper.DoEvents();
        }
        public void RefreshCancelCommand()
        {
            CancelCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => CancelButtonVisibility);
            RaisePropertyChanged(() => CancelButtonLabel);
        }
        /// <summary>
        /// Clamped example with max 200 in Percentage mode: 250 stores 200 and shows "100%".
        /// Unclamped in Numeric mode, 250 stores 250 and shows "250 overflowed!". In other modes
        /// only Value changes.
        /// </summary>
        public void SetValue(int value)
        {
            if (_silentOverflow)
            {
                if (value > _maximum)
                {
                    Value = _maximum;
                }
                else if (value < _minimum)
                {
                    Value = _minimum;
                }
                else
                {
                    Value = value;
                }
                if (_mode == Mode.Numeric)
                {
                    Text = Value.ToString();
                }
                else if (_mode == Mode.Percentage)
                {
                    Text = String.Format("{0}%", GetPercent(Value));
                }
                else if (_mode == Mode.PercentageDefault)
                {
                    // Shows Value itself as the percent, which matches a percentage only with the
                    // 0..100 range Reset leaves.
                    Text = String.Format("{0}%", Value);
                }
            }
            else
            {
                var overflow = "";
                Value = value;
                if (value > _maximum)
                {
                    overflow = " overflowed!";
                }
                else if (value < _minimum)
                {
                    overflow = " underflowed!";
                }
                if (_mode == Mode.Numeric)
                {
                    Text = Value.ToString() + overflow;
                }
                else if (_mode == Mode.Percentage)
                {
                    Text = String.Format("{0}%{1}", GetPercent(Value), overflow);
                }
                else if (_mode == Mode.PercentageDefault)
                {
                    Text = String.Format("{0}%{1}", Value, overflow);
                }
            }
        }
        /// <summary>
        /// Ignored in every mode without its own text, so calls during a numeric or percentage run
        /// cannot overwrite the formatted value.
        /// </summary>
        public void SetText(string text)
        {
            if (_mode == Mode.NumericCustom || _mode == Mode.IndeterminateCustom)
            {
                Text = text;
            }
        }
        public void StartIndeterminate()
        {
            Reset();
            _mode = Mode.Indeterminate;
            IsIndeterminate = true;
        }
        public void StartIndeterminateCustom(string text)
        {
            Reset();
            _mode = Mode.IndeterminateCustom;
            TextVisibility = Visibility.Visible;
            Text = text;
            IsIndeterminate = true;
        }
        /// <summary>
        /// Reuses StartNumericQuiet for the range, then switches mode before SetValue; in
        /// NumericQuiet mode SetValue would leave Text empty.
        /// </summary>
        public void StartNumeric(int min, int max)
        {
            StartNumericQuiet(min, max);

            _mode = Mode.Numeric;

            SetValue(_minimum); //sets the text

            TextVisibility = Visibility.Visible;
        }
        public void StartNumericCustom(int min, int max, string text)
        {
            Reset();
            _mode = Mode.NumericCustom;
            Minimum = min;
            Maximum = max;
            TextVisibility = Visibility.Visible;
            Text = text;
        }
        public void StartNumericQuiet(int min, int max)
        {
            Reset();
            _mode = Mode.NumericQuiet;
            Minimum = min;
            Maximum = max;
            Value = min;
        }
        public void StartPercentage(int min, int max)
        {
            Reset();
            _mode = Mode.Percentage;
            // Must be set before SetValue below, since its Percentage branch divides by
            // _onePercent; Minimum is also set first because SetValue and GetPercent read
            // _minimum.
            _onePercent = (max - min) / 100d;
            Minimum = min;
            Maximum = max;
            SetValue(_minimum); //sets the text
            TextVisibility = Visibility.Visible;
        }
        public void StartPercentageDefault()
        {
            Reset();
            _mode = Mode.PercentageDefault;
            SetValue(0); //sets the text
            TextVisibility = Visibility.Visible;
        }
        /// <summary>
        /// Text stays empty and hidden, so SetValue only moves the bar in this mode.
        /// </summary>
        public void StartPercentageDefaultQuiet()
        {
            Reset();
            _mode = Mode.PercentageQuietDefault;
        }
        public void Stop()
        {
            Reset();
        }
        /// <summary>
        /// Meant to be called from long-running work so pending dispatcher items at Loaded priority
        /// or higher get processed.
        /// </summary>
        public void Update()
        {
            EventsHelper.DoEvents(Priority);
        }
    }
}
