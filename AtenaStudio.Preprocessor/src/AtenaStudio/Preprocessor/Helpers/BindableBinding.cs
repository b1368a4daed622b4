/*
 * Builds a MultiBinding when the markup is evaluated, with three child bindings that feed a
 * private multi-value converter: the value at index 0, the converter parameter at 1 and the format
 * at 2. The converter runs the wrapped IValueConverter with the bound parameter, then applies the
 * format. On the way back it reuses the parameter seen in the last forward conversion and writes
 * only the value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// A binding whose converter parameter and string format come from bindings themselves. It
    /// provides a MultiBinding of the value, the parameter and the format; the value is converted
    /// with the parameter, then formatted.
    /// </summary>
    public class BindableBinding : MarkupExtension
    {
        public PropertyPath Path { get; set; }

        public BindingMode Mode { get; set; } = BindingMode.TwoWay;

        public UpdateSourceTrigger UpdateSourceTrigger { get; set; } = UpdateSourceTrigger.LostFocus;

        public IValueConverter Converter { get; set; }

        public BindingBase ConverterParameterBinding { get; set; }

        public BindingBase StringFormatBinding { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var multiBinding = new MultiBinding
            {
                Mode = Mode,
                UpdateSourceTrigger = UpdateSourceTrigger,
                Converter = new ParameterConverter(Converter)
            };
            multiBinding.Bindings.Add(new Binding { Path = Path, Mode = Mode });
            // A missing parameter or format binding is still added, so the parameter always sits
            // at index 1 and the format at index 2.
            multiBinding.Bindings.Add(ConverterParameterBinding ?? new Binding { Source = null });
            multiBinding.Bindings.Add(StringFormatBinding ?? new Binding { Source = null });
            return multiBinding;
        }

        private class ParameterConverter : IMultiValueConverter
        {
            private readonly IValueConverter converter;
            /// <summary>
            /// Kept from the latest Convert because ConvertBack receives no bound values; before
            /// any Convert it is null.
            /// </summary>
            private object lastParameter;

            public ParameterConverter(IValueConverter converter)
            {
                this.converter = converter;
            }

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                lastParameter = values.Length > 1 ? values[1] : null;
                object value = values[0];
                // An unresolved value passes through untouched, skipping both the converter and
                // the format.
                if (value == DependencyProperty.UnsetValue)
                    return value;
                if (converter != null)
                    value = converter.Convert(value, targetType, lastParameter, culture);

                var format = values.Length > 2 ? values[2] as string : null;
                // A format containing a brace is a composite format, so "{0:F2} m" turns 1.5 into
                // "1.50 m". Otherwise it is a format string, so "F2" gives "1.50", with the
                // culture's decimal separator in both cases.
                if (!string.IsNullOrEmpty(format) && value is IFormattable formattable)
                    return format.Contains("{") ? string.Format(culture, format, value) : formattable.ToString(format, culture);
                return value;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                object result = converter != null
                    ? converter.ConvertBack(value, targetTypes[0], lastParameter, culture)
                    : value;
                // Only the value binding is written back; DoNothing leaves the parameter and
                // format sources unchanged.
                return new[] { result, Binding.DoNothing, Binding.DoNothing };
            }
        }
    }
}
