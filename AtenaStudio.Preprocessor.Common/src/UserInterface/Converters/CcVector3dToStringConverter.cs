/*
 * WPF value converter between a CcVector3d and comma-separated text. It shows three coordinates in
 * 3D projects and only X and Y otherwise.
 */
using System;
using System.Windows.Data;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.UserInterface.Converters
{
    public sealed class CcVector3dToStringConverter : IValueConverter
    {
        public static readonly CcVector3dToStringConverter Instance = new CcVector3dToStringConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = (CALMENO.GeometryLibrary.CcVector3d) value;

            // The project's format string is spliced into each placeholder: with "F2", (1, 2, 3)
            // in a 3D project shows "1.00, 2.00, 3.00". The culture argument is not passed on, so
            // the current culture formats the numbers.
            String format = ProjectSettings.Instance.ViewValuesFormat;

            if(PreProject.Instance.SpaceType == SpaceType.Atena3D)
                return String.Format("{0:" + format + "}, {1:" + format + "}, {2:" + format + "}", val.X, val.Y, val.Z);
            else
                return String.Format("{0:" + format + "}, {1:" + format + "}", val.X, val.Y);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is already a vector passes through, and text that fails to parse is
            // returned unchanged.
            if(value is CALMENO.GeometryLibrary.CcVector3d)
            {
                return value;
            }

            CALMENO.GeometryLibrary.CcVector3d parsedVector;
            if (ParserHelper.TryParseVector3d(value.ToString(), out parsedVector))
                return parsedVector;
            else
                return value;
        }
    }
}
