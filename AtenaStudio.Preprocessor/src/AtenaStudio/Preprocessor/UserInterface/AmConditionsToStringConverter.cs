/*
 * Turns a sequence of analytic-model conditions into a text listing each condition slot that uses
 * a named function, for one-way display from XAML. Convert checks three numbered slots per
 * condition by reflection, because a condition type may or may not declare the ActivateFunctionN
 * and FunctionN properties. It appends an entry for each active slot whose function Name equals
 * the converter parameter. ConvertBack is not supported, and ProvideValue hands XAML a converter
 * object kept in a field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Markup;

using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public sealed class AmConditionsToStringConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Converter object returned by ProvideValue, created on its first call and reused after
        /// that.
        /// </summary>
        private AmConditionsToStringConverter _instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<AmCondition> conditions)
            {
                // Entries are joined with no separator, and each label comes from the condition's
                // PropertyLabels under the key FunctionN. For example, condition 3 using the
                // function in slots 1 and 3 gives "(3, label1)(3, label3)".
                var text = string.Empty;
                // The parameter carries the function name to match and must not be null.
                var functionName = parameter.ToString();
                // Last Id written for each slot. An entry is skipped only when the same condition
                // Id was the previous one written for that slot, and because the trackers start at
                // 0, a condition with Id 0 is never written.
                int function1Id = 0;
                int function2Id = 0;
                int function3Id = 0;
                foreach (var condition in conditions)
                {
                    // When a type has no ActivateFunction1 property, the slot is skipped;
                    // otherwise its value is cast to bool, and Function1 is read only when that
                    // value is true.
                    PropertyInfo pi = condition.GetType().GetProperty("ActivateFunction1");
                    if (pi != null)
                    {
                        if ((bool)pi?.GetValue(condition))
                        {
                            if ((condition.GetType().GetProperty("Function1")?.GetValue(condition) as AmFunction)?.Name == functionName)
                            {
                                if (function1Id != condition.Id)
                                {
                                    text += $"({condition.Id}, {condition.PropertyLabels["Function1"]})";
                                    function1Id = condition.Id;
                                }
                            }
                        }
                    }
                    pi = condition.GetType().GetProperty("ActivateFunction2");
                    if (pi != null)
                    {
                        if ((bool)pi?.GetValue(condition))
                        {
                            if ((condition.GetType().GetProperty("Function2")?.GetValue(condition) as AmFunction)?.Name == functionName)
                            {
                                if (function2Id != condition.Id)
                                {
                                    text += $"({condition.Id}, {condition.PropertyLabels["Function2"]})";
                                    function2Id = condition.Id;
                                }
                            }
                        }
                    }
                    pi = condition.GetType().GetProperty("ActivateFunction3");
                    if (pi != null)
                    {
                        if ((bool)pi?.GetValue(condition))
                        {
                            if ((condition.GetType().GetProperty("Function3")?.GetValue(condition) as AmFunction)?.Name == functionName)
                            {
                                if (function3Id != condition.Id)
                                {
                                    text += $"({condition.Id}, {condition.PropertyLabels["Function3"]})";
                                    function3Id = condition.Id;
                                }
                            }
                        }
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
                _instance = new AmConditionsToStringConverter();

            return _instance;
        }
    }
}
