/*
 * Turns an enum value into display text for WPF bindings. Convert accepts only enum inputs bound
 * to string targets. ConvertValue, which is also public and static for use outside bindings, reads
 * the DisplayAttribute on the enum member's field. It prefers the attribute's Name, then its
 * Description, and otherwise falls back to the member's ToString name. The private constructor
 * leaves the static Instance field as the only way to obtain the converter.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Windows.Data;


namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Конвертер, используемый глобально, подставляет DisplayName
    /// вместо варианта значения Enum-а.
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(string))]
    public class EnumToStringConverter : IValueConverter
    {
        private EnumToStringConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Enum))
                return null;

            if (targetType != typeof(string))
                return null;

            return ConvertValue(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a binding that writes back through this converter throws.
            throw new NotImplementedException();
        }

        public static string ConvertValue(object enumValue)
        {
            if (enumValue == null)
                return null;

            // Example: a member marked [Display(Name = "Open")] yields GetName's result. A member
            // without the attribute, or a combined flags value whose ToString matches no field,
            // makes the lookup null and yields ToString.
            return getDisplayStringValue(enumValue.GetType().GetField(enumValue.ToString())?.GetCustomAttributes(typeof(DisplayAttribute), false).FirstOrDefault() as DisplayAttribute)
                ?? enumValue.ToString();
        }

        private static string getDisplayStringValue(DisplayAttribute dsa)
        {
            if (dsa == null)
                return null;

            // An empty Name falls through to Description; if that is null as well, ConvertValue
            // falls back to ToString.
            if (!string.IsNullOrEmpty(dsa.Name))
                return dsa.GetName();

            return dsa.Description;
        }

        public static readonly EnumToStringConverter Instance = new EnumToStringConverter();
    }
}
