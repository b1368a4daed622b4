using AtenaStudio.Preprocessor.Base;
using System;
using System.Globalization;
using System.Windows.Data;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Turns the property name given as converter parameter into the label the bound object
    /// holds for it; a name with no label shows as it is.
    /// </summary>
    public class PropertyNameToLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string propertyName = parameter as string;
            return (value as ObservableObject)?.GetLabel(propertyName) ?? propertyName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
