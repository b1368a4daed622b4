/*
 * Combines a custom-direction flag, a label and a direction vector from three bindings into one
 * text, which is shown only when the flag is set.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class SpringDirectionToStringConverter : System.Windows.Markup.MarkupExtension, IMultiValueConverter
    {
        private SpringDirectionToStringConverter _instance;

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values must hold a bool, a string and a CcVector3d, in that order. The casts run
            // before the flag is checked, so they throw on other types even when the result would
            // be null.
            bool customDirection = (bool)values[0];
            string spdString = values[1] as string;
            CALMENO.GeometryLibrary.CcVector3d spd = (CALMENO.GeometryLibrary.CcVector3d)values[2];

            if (customDirection == false)
            {
                return null;
            }
            else
            {
                return string.Format("{0} ({1})", spdString, spd);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
                _instance = new SpringDirectionToStringConverter();

            return _instance;
        }
    }
}
