/*
 * Turns a sequence of element types into a text listing the cable-geometry curve types with their
 * bond strength function label, for one-way display from XAML. Other element types are left out.
 * Any value that is not an element-type sequence throws NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.Templating;
using System.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;

namespace AtenaStudio.Preprocessor.UserInterface
{
    [ValueConversion(typeof(List<FunctionTemplateParameter<ElementType>>), typeof(string))]
    public sealed class ElementTypesToStringConverter : MarkupExtension, IValueConverter
    {
        private ElementTypesToStringConverter _instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<REType> elementTypes)
            {
                var text = string.Empty;
                // The loop walks the sequence by index, and Count and ElementAt re-enumerate it on
                // each step.
                for (int i = 0; i < elementTypes.Count(); i++)
                {
                    var elementType = elementTypes.ElementAt(i);
                    if (elementType is RECurveType && (elementType as RECurveType).Geometry is GeometryCable)
                    {
                        // Each entry reads "(Id, label)", where the label is stored under
                        // FunctionForBondStrength in the cable geometry's PropertyLabels.
                        string functionValue = elementType.GeometryCable.PropertyLabels["FunctionForBondStrength"];
                        text += $"({elementType.Id}, {functionValue})";
                        // The separator depends on position in the whole sequence, so it follows a
                        // written entry whenever any element, cable or not, comes after it.
                        if (i != elementTypes.Count() - 1)
                        {
                            text += ", ";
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
                _instance = new ElementTypesToStringConverter();

            return _instance;
        }
    }
}
