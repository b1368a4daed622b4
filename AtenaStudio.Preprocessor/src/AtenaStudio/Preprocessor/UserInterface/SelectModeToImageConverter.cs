/*
 * WPF value converter that turns a SelectionMode into the source of an Image held in application
 * resources; it converts one way only.
 */
using AtenaStudio.Preprocessor.Graphics;
using SelectionMode = AtenaStudio.Preprocessor.Graphics.SelectionMode;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Converts SelectionMode to its icon.
    /// </summary>
    [ValueConversion(typeof(SelectionMode), typeof(ImageSource))]
    public sealed class SelectModeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SelectionMode mode;

            // A direct cast, so a null or non-SelectionMode value throws instead of reaching the
            // default branch.
            mode = (SelectionMode)value;

            switch (mode)
            {
                case SelectionMode.Invert:
                    // Each known mode looks up its Image resource by key and returns its Source;
                    // the resource must exist and be an Image, or the as-cast yields null and
                    // reading Source throws.
                    return (Application.Current.Resources["SelectionModeInvertIcon"] as System.Windows.Controls.Image).Source;
                case SelectionMode.Add:
                    return (Application.Current.Resources["SelectionModeAddIcon"] as System.Windows.Controls.Image).Source;
                case SelectionMode.Remove:
                    return (Application.Current.Resources["SelectionModeRemoveIcon"] as System.Windows.Controls.Image).Source;
                // Any other mode shows no icon.
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
