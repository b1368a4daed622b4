/*
 * A binding converter that maps true to Collapsed and false to Visible, so an element is hidden
 * when a boolean flag is set.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SystemIdentifier.FE.ControlHelpers
{
    public class NegateVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is cast to bool, so a null or non-bool source throws.
            return (bool)value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A reverse conversion always reports false.
            return false;
        }
    }
}
