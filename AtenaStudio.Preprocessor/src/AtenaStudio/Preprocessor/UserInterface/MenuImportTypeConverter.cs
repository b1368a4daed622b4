/*
 * Wraps any value's text in a TextBlock for use as menu item content, creating a new TextBlock on
 * each conversion.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class MenuImportTypeConverter : System.Windows.Markup.MarkupExtension, IValueConverter
    {
        private MenuImportTypeConverter _instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The negative margins let the text extend 1 unit past the left edge and 7 units past
            // the right edge of its slot. A null value throws on ToString.
            return new TextBlock()
            {
                Text = value.ToString(),
                Margin = new Thickness(-1, 0, -7, 0),
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
                _instance = new MenuImportTypeConverter();

            return _instance;
        }
    }
}
