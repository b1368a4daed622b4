using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Double setting that validates each assigned value. The check uses either a sign range
    /// (NumberRange) or explicit bounds with optional inclusion, and the result goes to IsValid.
    /// </summary>
    public sealed class DoubleOption : SettingsOption<double>
    {
        private NumberRange _validRange;

        /// <summary>
        /// Default bounds are the full double range with both ends exclusive, so only
        /// double.MinValue and double.MaxValue themselves fail the bounds check.
        /// </summary>
        private double _minValue = double.MinValue;
        private double _maxValue = double.MaxValue;

        private bool _minInclude = false, _maxInclude = false;

        public DoubleOption(double defaultValue, string itemLabel, string itemHelp)
            : base(defaultValue, itemLabel, itemHelp)
        {
            // NumberRange.Infinity imposes no sign rule. Only the min/max checks below still
            // apply.
            _validRange = NumberRange.Infinity;
        }

        public DoubleOption(double defaultValue, bool disabled, string itemLabel, string itemHelp)
            : base(defaultValue, disabled, itemLabel, itemHelp)
        {
            _validRange = NumberRange.Infinity;
        }

        public DoubleOption(double defaultValue, NumberRange range, string itemLabel, string itemHelp)
            : base(defaultValue, itemLabel, itemHelp)
        {
            _validRange = range;
        }

        public DoubleOption(double defaultValue, NumberRange range, bool disabled, string itemLabel, string itemHelp)
            : base(defaultValue, disabled, itemLabel, itemHelp)
        {
            _validRange = range;
        }

        /// <summary>
        /// Explicit bounds, for example min 0 inclusive and max 1 exclusive accept 0 and 0.5 but
        /// reject 1. This constructor leaves _validRange at its default enum value.
        /// </summary>
        public DoubleOption(double defaultValue, double minValue, bool minInclude, double maxValue, bool maxInclude, string itemLabel, string itemHelp)
            : base(defaultValue, itemLabel, itemHelp)
        {
            _minValue = minValue;
            _minInclude = minInclude;

            _maxValue = maxValue;
            _maxInclude = maxInclude;
        }

        public override double Value
        {
            get { return _value; }
            set 
            {
                // The value is stored before it is validated, so an invalid value is kept and only
                // IsValid reports the problem.
                SetProperty(ref _value, value, "Value");

                string message = null;

                switch (_validRange)
                {
                    case NumberRange.Infinity :
                        break;
                    case NumberRange.Negative :
                        if (value >= 0)
                        {
                            message = "Value must be negative";
                        }
                        break;
                    case NumberRange.NonNegative :
                        if (value < 0)
                        {
                            message = "Value must be either positive or zero";
                        }
                        break;
                    case NumberRange.NonPositive :
                        if (value > 0)
                        {
                            message = "Value must be either negative or zero";
                        }
                        break;
                    case NumberRange.NonZero :
                        if (value == 0)
                        {
                            message = "Zero value is not allowed";
                        }
                        break;
                    case NumberRange.Positive :
                        if (value <= 0)
                        {
                            message = "Value must be positive";
                        }
                        break;
                }
                // Bound messages are checked after the sign rule and overwrite its message. A
                // value that breaks both rules therefore reports the bound.
                if (value < _minValue && _minInclude)
                {
                    message = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Value must be greater than or equal to {0}", _minValue);
                }
                else if (value <= _minValue && !_minInclude)
                {
                    message = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Value must be greater than {0}", _minValue);
                }
                else if (value > _maxValue && _maxInclude)
                {
                    message = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Value must be lesser than or equal to {0}", _maxValue);
                }
                else if (value >= _maxValue && !_maxInclude)
                {
                    message = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Value must be lesser than {0}", _maxValue);
                }

                if (message == null)
                {
                    // IsValid depends only on whether some rule produced a message.
                    IsValid = true;
                }
                else
                {
                    IsValid = false;
                }
            }
        }
        
        public override bool IsDefault
        {
            get { return _value == _defaultValue; }
        }
    }
}
