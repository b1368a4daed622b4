/*
 * Shows a number as invariant-culture text in the project's view format, and parses edited text
 * back to a double.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.UserInterface
{
    [ValueConversion(typeof(double), typeof(string))]
    public class ViewValuesConverter : MarkupExtension, IValueConverter
    {
        private ViewValuesConverter _instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The format is read from ProjectSettings on each call, so a changed setting applies
            // on the next binding update.
            return value.ToInvariantString(ProjectSettings.Instance.ViewValuesFormat);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result;
            // Commas become dots, so "1,5" parses as 1.5. If parsing fails, the original text is
            // returned unchanged.
            if (ParserHelper.TryParse(value.ToString().Replace(",", "."), out result, MessageDisplayType.Box, true))
                return result;
            else
                return value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
                _instance = new ViewValuesConverter();

            return _instance;
        }
    }
}
