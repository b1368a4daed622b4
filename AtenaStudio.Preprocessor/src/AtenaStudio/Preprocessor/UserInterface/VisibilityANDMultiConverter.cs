/*
 * Combines several Visibility values into one as a logical AND, where the strongest hiding wins.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Linq;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public sealed class VisibilityANDMultiConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Shared instance; the private constructor makes it the only one.
        /// </summary>
        public static readonly VisibilityANDMultiConverter Instance = new VisibilityANDMultiConverter();

        private VisibilityANDMultiConverter() { }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Collapsed outranks Hidden, so [Visible, Hidden, Collapsed] gives Collapsed. Values
            // that are not Visibility are ignored, and an empty or all-visible list gives Visible.
            if (values.OfType<Visibility>().Any(v => v == Visibility.Collapsed))
                return Visibility.Collapsed;
            if (values.OfType<Visibility>().Any(v => v == Visibility.Hidden))
                return Visibility.Hidden;
            return Visibility.Visible;
        }

        public object[] ConvertBack(object values, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
