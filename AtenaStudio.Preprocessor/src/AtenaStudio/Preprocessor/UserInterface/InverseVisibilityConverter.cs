/*
 * Written inline in XAML as a markup extension. ProvideValue hands each usage the same lazily
 * created instance, which works because the converter keeps no per-binding state.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;


namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Данный конвертер инвертирует значение <see cref="Visibility"/>.
    /// Если значение равно <see cref="Visibility.Visible"/>, то возвращается
    /// <see cref="Visibility.Collapsed"/>. Иначе возвращается <see cref="Visibility.Visible"/>.
    /// </summary>
    [ValueConversion(typeof(Visibility), typeof(Visibility))]
    public sealed class InverseVisibilityConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared by all markup usages; created on the first ProvideValue call and kept in a static
        /// field.
        /// </summary>
        private static InverseVisibilityConverter _instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast requires a Visibility: null or another type throws instead of
            // converting. Hidden, like Collapsed, maps to Visible.
            return (Visibility)value == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a two-way binding fails when it writes back.
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
            {
                _instance = new InverseVisibilityConverter();
            }

            return _instance;
        }
    }
}
