using System;
using System.Globalization;
using System.Windows.Data;

namespace AtenaStudio.Preprocessor.UserInterface.Converters
{
    /// <summary>
    /// Passes numbers to the view unchanged (the binding's StringFormat formats them) and reads
    /// edited text back with either a dot or a comma as the decimal point.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public sealed class DotToDecimalPointConverter : IValueConverter
    {
        public static readonly DotToDecimalPointConverter Instance = new DotToDecimalPointConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Text that does not read as a number is returned as it is, for the binding's validation.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text &&
                double.TryParse(text.Trim().Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
            {
                return result;
            }

            return value;
        }
    }
}
