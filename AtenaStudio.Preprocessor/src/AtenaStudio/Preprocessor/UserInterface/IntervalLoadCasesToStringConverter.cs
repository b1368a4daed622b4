/*
 * Turns a sequence of interval load cases into a text of "(task, interval, load case)" name
 * triples, for one-way display from XAML. A case is not written when it lacks an interval, a task,
 * a function or a load case. Other input types throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Data.ElementTypes;

namespace AtenaStudio.Preprocessor.UserInterface
{
    [ValueConversion(typeof(List<FunctionTemplateParameter<ElementType>>), typeof(string))]
    public sealed class IntervalLoadCasesToStringConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Converter object returned by ProvideValue, created on its first call.
        /// </summary>
        private IntervalLoadCasesToStringConverter _instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<Data.AnalyticModel.AmIntervalLoadCase> intervalLoadCases)
            {
                var text = string.Empty;
                // Count and ElementAt re-enumerate the sequence on each step of the loop.
                for (int i = 0; i < intervalLoadCases.Count(); i++)
                {
                    var intervalLoadCase = intervalLoadCases.ElementAt(i);
                    if (intervalLoadCase.Interval != null && intervalLoadCase.Interval.Task != null && intervalLoadCase.Function != null && intervalLoadCase.LoadCase != null)
                    {
                        // LoadCase is also checked for null above.
                        text += $"({intervalLoadCase.Interval.Task.Name}, {intervalLoadCase.Interval.Name}, {intervalLoadCase.LoadCase.Name})";
                    }
                    // The separator is added by position, whether or not the case was written.
                    // With three cases where only the middle one is incomplete, the result is "(T,
                    // I1, L1), , (T, I3, L3)".
                    if(i != intervalLoadCases.Count() -1)
                    {
                        text += ", ";
                    }
                }
                return text;
            }
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
                _instance = new IntervalLoadCasesToStringConverter();

            return _instance;
        }
    }
}
