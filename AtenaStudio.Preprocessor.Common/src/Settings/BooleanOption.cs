/*
 * Specializes the generic settings option for true/false values, passing both constructors to the
 * base and reporting default status by comparing current and default flags.
 */
namespace AtenaStudio.Preprocessor.Settings
{
    public sealed class BooleanOption : SettingsOption<bool>
    {
        public BooleanOption(bool defaultValue, string itemLabel, string itemHelp)
            : base(defaultValue, itemLabel, itemHelp)
        {
        }

        public BooleanOption(bool defaultValue, bool disabled, string itemLabel, string itemHelp)
            : base(defaultValue, disabled, itemLabel, itemHelp)
        {
        }



        public override bool IsDefault
        {
            // Plain equality is enough for bool, so both true and both false count as default.
            get { return _value == _defaultValue; }
        }
    }
}
