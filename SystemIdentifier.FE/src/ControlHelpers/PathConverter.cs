/*
 * A one-way binding converter that shows the name of a path's parent folder. For example,
 * "data/projA/model.inp" becomes "projA".
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace SystemIdentifier.FE.ControlHelpers
{

    public class PathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            // A null value throws at ToString. A bare file name has no directory, so it yields an
            // empty or null result.
            return Path.GetFileName(Path.GetDirectoryName(value.ToString()));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}
