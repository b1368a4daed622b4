using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;


namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Адаптирует последовательность значений Binding'а к обычному конвертеру.
    /// Для этого первые два значения используются как значение и параметр. Дополнительный третий объект
    /// используется как конвертер для ConvertBack.
    /// Если он не задан, используется конвертер из свойства Converter.
    /// </summary>
    [ContentProperty("Converter")]
    public class MultiValueConverterAdapter : IMultiValueConverter
    {
        private object lastParameter;
        private IValueConverter lastConverter;

        public IValueConverter Converter
        {
            get;
            set;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] is the value and values[1] the parameter. The optional values[2] converter
            // only affects ConvertBack; Convert always uses Converter.
            lastConverter = Converter;
            if (values.Length > 1)
                lastParameter = values[1];

            if (values.Length > 2)
                lastConverter = (IValueConverter)values[2];

            // Without Converter the first value passes through unchanged.
            if (Converter == null)
                return values[0];

            return Converter.Convert(values[0], targetType, lastParameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Reuses the parameter and converter remembered by the latest Convert, and returns a
            // value for the first source only.
            if (lastConverter == null)
                return new[] { value };

            return new[]{ lastConverter.ConvertBack(value, targetTypes[0], lastParameter, culture) };
        }
    }
}
