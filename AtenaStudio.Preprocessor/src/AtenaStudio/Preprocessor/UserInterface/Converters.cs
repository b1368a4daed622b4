/*
 * Holds the WPF value converters that turn project data into images or display strings. Several
 * are reused as one instance, either through a static field or through
 * MarkupExtension.ProvideValue, so XAML can use them inline. ChainConverter runs a value through a
 * list of nested converters. Most of these converters work one way only, and their ConvertBack
 * throws. ChainConverter and RuleToStringConverter are the exceptions: RuleToStringConverter
 * parses interval text back into rule objects and reports parse errors through MessageCenter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Common.Validation;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// The private constructor means Instance is the only object of this type, for use with
    /// x:Static. Convert casts the value directly, so a value that is not an AnalysisType throws.
    /// </summary>
    [ValueConversion(typeof(AnalysisType), typeof(ImageSource))]
    public class AnalysisTypeToImageSourceConverter : IValueConverter
    {
        public static readonly AnalysisTypeToImageSourceConverter Instance =
            new AnalysisTypeToImageSourceConverter();

        private AnalysisTypeToImageSourceConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertHelper.AnalysisTypeToBitmapImage((AnalysisType)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// ContentProperty lets converters written as child elements fill Converters. Convert applies
    /// them in declaration order, each taking the previous one's output, and passes the same
    /// targetType and parameter to all of them. An empty collection returns the value unchanged.
    /// </summary>
    [ContentProperty("Converters")]
    [ContentWrapper(typeof(ValueConverterCollection))]
    public class ChainConverter : IValueConverter
    {
        private readonly ValueConverterCollection _converters = new ValueConverterCollection();

        public ValueConverterCollection Converters
        {
            get { return _converters; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Converters.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack walks the converters in reverse and calls each one's ConvertBack
            // method.
            return Converters.Reverse().Aggregate(value, (current, converter) => converter.ConvertBack(current, targetType, parameter, culture));
        }
    }

    public sealed class ValueConverterCollection : Collection<IValueConverter>
    {
    }

    /// <summary>
    /// _instance is an instance field, so the cached converter belongs to this extension object.
    /// ProvideValue returns a second object, created on its first call.
    /// </summary>
    public sealed class IProjectEntitiesToIdsStringConverter : MarkupExtension, IValueConverter
    {
        private IProjectEntitiesToIdsStringConverter _instance;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var origValue = value as IEnumerable<IProjectEntity>;
            // Only a non-empty sequence of IProjectEntity produces text. A null entry becomes -1
            // so that positions still line up. Any non-null parameter sorts the ids in ascending
            // order: Ids 7, null, 3 give 7, -1, 3 without a parameter and -1, 3, 7 with one.
            if (origValue != null && origValue.Count() > 0)
            {
                List<int> origArray = new List<int>();
                foreach (IProjectEntity origObject in origValue)
                {
                    if (origObject != null)
                    {
                        origArray.Add(origObject.Id);
                    }
                    else
                    {
                        origArray.Add(-1);
                    }
                }

                return ConvertHelper.ToStringSeparatedByComma(parameter == null ? origArray.ToArray() : origArray.OrderBy(i => i).ToArray());
            }
            else
            {
                // A null value, a value that is not such a sequence, or an empty sequence ends up
                // here and converts to null.
                if (origValue == null || origValue.Count() == 0)
                {
                    return null;
                }
                else
                {
                    return value;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
            {
                _instance = new IProjectEntitiesToIdsStringConverter();
            }

            return _instance;
        }
    }

    [ValueConversion(typeof(List<FunctionTemplateParameter<Material>>), typeof(string))]
    public sealed class MaterialParametersToStringConverter : MarkupExtension, IValueConverter
    {
        private MaterialParametersToStringConverter _instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each parameter becomes "(ParentObject.Id, Name)", and the entries are joined by ",
            // ". For example, two parameters give "(1, A), (2, B)". An empty list gives an empty
            // string, and a value of any other type throws NotImplementedException.
            if (value is List<FunctionTemplateParameter<Material>> origValue)
            {
                string returnValue = string.Empty;
                for (int i = 0; i < origValue.Count; i++)
                {
                    returnValue += $"({origValue[i].ParentObject.Id}, {origValue[i].Name})";
                    if (i != origValue.Count - 1)
                    {
                        returnValue += ", ";
                    }
                }
                return returnValue;
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
            {
                _instance = new MaterialParametersToStringConverter();
            }

            return _instance;
        }
    }

    [ValueConversion(typeof(Rule), typeof(string))]
    public class RuleToStringConverter : IValueConverter
    {

        /// <summary>
        /// Several disjoint intervals are formatted together, and a single interval is written with
        /// round open brackets. Both use the project's ViewValuesFormat. Any other value, including
        /// null, shows as empty text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is RuleDistinctIntervals<double> distinctInterval)
            {
                return Interval<double>.ToStringIntervals(distinctInterval.Intervals, ProjectSettings.Instance.ViewValuesFormat);
            }
            else if (value is RuleInterval<double> singleInterval)
            {
                return singleInterval.Interval.ToString(OpenBrackets.Round, ProjectSettings.Instance.ViewValuesFormat);
            }
            else
                return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                try
                {
                    List<Interval<double>> intervals = Interval<double>.ParseIntervals(value as string);
                    // The number of parsed intervals decides the result: more than one becomes
                    // RuleDistinctIntervals, exactly one becomes RuleInterval, and none gives
                    // null. This matches the two cases that Convert formats.
                    if (intervals.Count > 1)
                    {
                        return new RuleDistinctIntervals<double>(intervals);
                    }
                    else if (intervals.Count == 1)
                    {
                        return new RuleInterval<double>(intervals[0]);
                    }
                    else
                        return null;
                }
                catch (ArgumentException e)
                {
                    // A parse failure is reported to the user as an error message, and the method
                    // then returns null instead of rethrowing.
                    MessageCenter.Instance.NewMessage(messageType: MessageType.Error,
                                                      shortMessage: "Cannot parse text as interval.",
                                                      detailedMessage: e.InnerException.Message);
                }
            }
            return null;
        }
    }

    [ValueConversion(typeof(ObservableCollection<int>), typeof(string))]
    public class IntCollectionToStringConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// This cache is static, so every XAML use of this extension returns the same converter.
        /// </summary>
        private static IntCollectionToStringConverter _instance;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
            {
                _instance = new IntCollectionToStringConverter();
            }
            return _instance;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string returnValue = string.Empty;
            if (value is ObservableCollection<int>)
            {
                ObservableCollection<int> valueCollection = value as ObservableCollection<int>;
                // The parameter is the separator and must not be null, because ToString is called
                // on it. Only ObservableCollection<int> and List<int> are converted; any other
                // value, including null, gives an empty string.
                returnValue = collectionToString(valueCollection, parameter.ToString());
            }
            if (value is List<int>)
            {
                List<int> valueCollection = value as List<int>;
                returnValue = collectionToString(valueCollection, parameter.ToString());
            }
            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A space follows each separator, so [1, 2, 3] with "," gives "1, 2, 3". An empty sequence
        /// returns null rather than an empty string, because returnValue starts as null.
        /// </summary>
        private string collectionToString(IEnumerable<int> list, string separator)
        {
            string returnValue = null;
            for (int i = 0; i < list.Count(); i++)
            {
                returnValue += list.ElementAt(i).ToString();
                if (i != list.Count() - 1)
                {
                    returnValue += separator + " ";
                }
            }
            return returnValue;
        }
    }
}
