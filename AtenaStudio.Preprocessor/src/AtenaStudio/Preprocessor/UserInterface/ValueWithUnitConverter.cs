using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;


namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Converts values in default units to displayed units.
    /// Parameter should be string to recognize unit to display.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class ValueWithUnitConverter : MarkupExtension, IValueConverter
    {
        private ValueWithUnitConverter _instance;

        /// <summary>
        /// Convert values from default units to specified.
        /// From value should be double.
        /// Parameter should be string to recognize unit to display.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a double with a unit name as parameter is converted. Anything else passes
            // through unchanged.
            if (value is double && parameter is string)
            {
                double valueInDefaultUnit = (double)value;
                var unit = (string)parameter;
                var quantity = UnitsConverter.GetQuantityFor(unit);
                var defaultUnit = UnitsConverter.GetDefaultUnitsFor(quantity);
                // The unit's quantity gives its default unit, and the value is converted from that
                // default unit to the requested one.
                return UnitsConverter.Convert(quantity, defaultUnit, unit, valueInDefaultUnit);
            }

            return value;
        }

        /// <summary>
        /// Convert from displayed values to default values.
        /// From value should be string.
        /// To value should be double.
        /// Parameter should be string to recognize unit to display.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only text with a unit name as parameter is converted back. Anything else passes
            // through unchanged.
            if (value is string && parameter is string)
            {
                double valueInUnit;
                // Commas become dots, so "2,5" and "2.5" reach the parser alike.
                var isSucess = ParserHelper.TryParse((value.ToString()).Replace(",", "."), out valueInUnit);
                // Text that does not parse is returned as the same string.
                if (!isSucess)
                    return value;

                var unit = (string)parameter;
                var quantity = UnitsConverter.GetQuantityFor(unit);
                var defaultUnit = UnitsConverter.GetDefaultUnitsFor(quantity);
                // Reverse direction: from the displayed unit back to the default unit.
                return UnitsConverter.Convert(quantity, unit, defaultUnit, valueInUnit);
            }

            return value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
            {
                _instance = new ValueWithUnitConverter();
            }

            return _instance;
        }
    }
}
