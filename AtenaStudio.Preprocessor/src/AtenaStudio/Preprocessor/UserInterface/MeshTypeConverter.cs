/*
 * Shows a bool mesh setting as element-order text: false gives ElementTypes.Linear and true gives
 * ElementTypes.Quadratic, both from AtenaStudio.Localization.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.UserInterface
{
    [ValueConversion(typeof(bool), typeof(string))]
    public sealed class MeshTypeConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Static, so one converter object is shared by every XAML use of this extension.
        /// </summary>
        private static MeshTypeConverter _instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a bool throws on the cast.
            return ((bool)value) == false ? ElementTypes.Linear : ElementTypes.Quadratic;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
                _instance = new MeshTypeConverter();

            return _instance;
        }
    }
}
