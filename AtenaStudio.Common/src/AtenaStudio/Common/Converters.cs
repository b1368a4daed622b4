/*
 * Two WPF value converters pass values to the view unchanged and rewrite only strings on the way
 * back to the binding source. CommaToDotConverter replaces every comma with a dot, and
 * TrimSpacesConverter removes leading and trailing white space. Each class builds one instance in
 * its static constructor and exposes it through Instance. Values that are not strings, including
 * null, come back as they are.
 */
using System;
using System.Windows.Data;

namespace AtenaStudio.Common
{
    [ValueConversion(typeof(string), typeof(string))]
    public sealed class CommaToDotConverter : IValueConverter
    {
        private static readonly CommaToDotConverter _instance;

        static CommaToDotConverter()
        {
            _instance = new CommaToDotConverter();
        }

        public static CommaToDotConverter Instance
        {
            get { return _instance; }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the write-back direction changes text, for example "3,14" becomes "3.14" and
            // "1,000,5" becomes "1.000.5"; a non-string value is returned untouched.
            if (value is string)
            {
                return (value as string).Replace(',', '.');
            }

            return value;
        }
    }

    [ValueConversion(typeof(string), typeof(string))]
    public sealed class TrimSpacesConverter : IValueConverter
    {
        private static readonly TrimSpacesConverter _instance;

        static TrimSpacesConverter()
        {
            _instance = new TrimSpacesConverter();
        }

        public static TrimSpacesConverter Instance
        {
            get { return _instance; }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example "  abc " goes back to the source as "abc"; a value that is not a string,
            // including null, is returned as it is.
            if (value is string)
            {
                return (value as string).Trim();
            }

            return value;
        }
    }
}
