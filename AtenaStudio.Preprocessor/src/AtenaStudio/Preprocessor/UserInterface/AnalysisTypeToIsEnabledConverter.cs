/*
 * Enables a control only when the analysis type it is bound to is among the types that the active
 * settings state lists as available.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace AtenaStudio.Preprocessor.UserInterface
{

    [ValueConversion(typeof(AtenaStudio.Common.AnalysisType), typeof(bool))]
    public class AnalysisTypeToIsEnabledConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Shared instance; the private constructor makes it the only one.
        /// </summary>
        public static readonly AnalysisTypeToIsEnabledConverter Instance = new AnalysisTypeToIsEnabledConverter();

        private AnalysisTypeToIsEnabledConverter() { }

        public object Convert(object value, Type targetType, object parameter,
    CultureInfo culture)
        {
            // The cast throws for any value that is not an AnalysisType.
            var analysisType = (AtenaStudio.Common.AnalysisType)value;
            if (Preprocessor.Settings.ActiveState.AvailableAnalysisTypes.Contains(analysisType))
                return true;
            else
                return false;
        }

        public object ConvertBack(object value, Type targetType,
        object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
