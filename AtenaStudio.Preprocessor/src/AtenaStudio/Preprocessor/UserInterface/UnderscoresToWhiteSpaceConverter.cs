/*
 * Singleton string converter for bindings that shows underscores as spaces, e.g. "Load_Case_1"
 * becomes "Load Case 1"; it converts one way only.
 */
using System;
using System.Windows.Data;

namespace AtenaStudio.Preprocessor.UserInterface
{
    [ValueConversion(typeof(string), typeof(string))]
    public sealed class UnderscoresToWhiteSpaceConverter : IValueConverter
    {

        /// <summary>
        /// The constructor is private, so bindings use the shared Instance.
        /// </summary>
        private UnderscoresToWhiteSpaceConverter() { }
        public static readonly UnderscoresToWhiteSpaceConverter Instance = new UnderscoresToWhiteSpaceConverter();

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Non-string values and non-string target types both yield null rather than passing
            // the value through.
            if (!(value is string))
            {
                return null;
            }

            if (targetType != typeof(string))
            {
                return null;
            }

            // Every underscore is replaced, so "a__b" becomes "a" and "b" with two spaces between
            // them.
            return value.ToString().Replace("_"," ");
        }

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
