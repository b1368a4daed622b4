/*
 * Builds a small UI element for a log entry, made of a dot and a "See log" hyperlink, so a list
 * item can link to its log. The markup is assembled as a XAML string and parsed with XamlReader on
 * each conversion, which gives a fresh element tree every time. Values that are not a Log yield
 * null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml;

using AtenaStudio.Preprocessor.Logging;

namespace AtenaStudio.Preprocessor.UserInterface
{
    [ValueConversion(typeof(string), typeof(object))]
    public class LogToXamlConverter : MarkupExtension, IValueConverter
    {
        private LogToXamlConverter _instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var log = value as Log;
            if (log != null)
            {
                StringBuilder sb = new StringBuilder();

                // Every element repeats the default presentation namespace declaration, and the
                // Hyperlink also declares the x prefix that x:Type needs.
                sb.AppendLine("<StackPanel xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" Orientation=\"Horizontal\">");
                sb.AppendLine("<TextBlock xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">. </TextBlock>");

                sb.AppendLine("<TextBlock xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" Margin=\"4,0,0,0\">");
                // The command binding resolves only once the element sits under a ListView. It
                // takes SwitchToLogCommand from that ListView's DataContext and passes the log Id
                // as a string parameter.
                sb.AppendLine("<Hyperlink xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" Command=\"{Binding"
                    + " DataContext.SwitchToLogCommand, RelativeSource={RelativeSource AncestorType={x:Type ListView}}}\" CommandParameter=\""
                    + log.Id.ToString() + "\">");
                sb.AppendLine("<TextBlock xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">See log</TextBlock>");
                sb.AppendLine("</Hyperlink>");
                sb.AppendLine("</TextBlock>");

                sb.AppendLine("</StackPanel>");

                using (StringReader stringReader = new StringReader(sb.ToString()))
                using (XmlReader xmlReader = XmlReader.Create(stringReader))
                {
                    // XamlReader.Load throws if the assembled markup is not well-formed.
                    return XamlReader.Load(xmlReader);
                }
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("This converter cannot be used in two-way binding.");
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
                _instance = new LogToXamlConverter();

            return _instance;
        }
    }
}
