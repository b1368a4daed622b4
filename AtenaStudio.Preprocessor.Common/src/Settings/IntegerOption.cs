using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Integer setting with optional inclusive bounds. The defaults are the whole int range, so a
    /// value checks as valid unless a bound is given.
    /// </summary>
    public sealed class IntegerOption : SettingsOption<int>
    {
        /// <summary>
        /// Copies the bounds, label and help of another option but takes a new default. The enabled
        /// flag is inverted because the chained constructor expects "disabled".
        /// </summary>
        public IntegerOption(int defaultValue, IntegerOption option) : this(defaultValue, option._minValue, option._maxValue, !option._isEnabled, option._itemLabel, option._itemHelp)
        {

        }

        private int _minValue = int.MinValue;
        private int _maxValue = int.MaxValue;

        public IntegerOption(int defaultValue, string itemLabel, string itemHelp) : 
            base(defaultValue, itemLabel, itemHelp)
        { 
        }

        public IntegerOption(int defaultValue, bool disabled, string itemLabel, string itemHelp)
            : base(defaultValue, disabled, itemLabel, itemHelp)
        {
        }

        public IntegerOption(int defaultValue, int minValue, string itemLabel, string itemHelp) :
                    base(defaultValue, itemLabel, itemHelp)
        {
            _minValue = minValue;
        }

        public IntegerOption(int defaultValue, int minValue, int maxValue, string itemLabel, string itemHelp)
            : base(defaultValue, itemLabel, itemHelp)
        {
            _minValue = minValue;
            _maxValue = maxValue;
        }

        public IntegerOption(int defaultValue, int minValue, bool disabled, string itemLabel, string itemHelp)
            : base(defaultValue, disabled, itemLabel, itemHelp)
        {
            _minValue = minValue;
        }

        public IntegerOption(int defaultValue, int minValue, int maxValue, bool disabled, string itemLabel, string itemHelp)
            : base(defaultValue, disabled, itemLabel, itemHelp)
        {
            _minValue = minValue;
            _maxValue = maxValue;
        }


        public override int Value
        {
            get { return _value; }
            set 
            {
                // The value is stored even when it is out of range. IsValid reports the result of
                // the check.
                SetProperty(ref _value, value , "Value");

                string message = null;

                if (value < _minValue)
                {
                    // Bounds are inclusive, so the message names minValue - 1. For example, a
                    // minimum of 1 gives "greater than 0".
                    message = "Value must be greater than " + (_minValue - 1).ToString();
                }
                else if (value > _maxValue)
                {
                    message = "Value must be lesser than " + (_maxValue + 1).ToString();
                }

                if (message == null)
                {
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
