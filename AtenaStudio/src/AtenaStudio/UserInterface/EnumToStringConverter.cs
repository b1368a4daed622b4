/*
 * Turns an enum value into display text for one-way bindings. The text comes from the
 * DisplayStringAttribute on the value's field: a resource string when ResourceKey is set,
 * otherwise the attribute's Value. When there is no attribute, the value's ToString is used.
 * ConvertValue can also be called directly, without a binding.
 */
using System;
using System.Linq;
using System.Windows.Data;
using RennoVex;

namespace AtenaStudio.UserInterface
{
	[ValueConversion(typeof(Enum), typeof(String))]
	public class EnumToStringConverter : IValueConverter
	{
		private EnumToStringConverter()
		{ }

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (!(value is Enum))
				return null;
			if (targetType != typeof(String))
				return null;
			return ConvertValue(value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion

		public static string ConvertValue(object enumValue)
		{
			if (enumValue == null)
				return null;

			// The field is looked up by the ToString name. A combined flags value such as "A, B",
			// or an undefined number, finds no field. The ?. then yields null and the raw ToString
			// text is returned.
			return getDisplayStringValue(enumValue.GetType().GetField(enumValue.ToString())
				?.GetCustomAttributes(typeof(DisplayStringAttribute), false)
				.FirstOrDefault() as DisplayStringAttribute) ?? enumValue.ToString();
		}

		private static string getDisplayStringValue(DisplayStringAttribute dsa)
		{
			if (dsa == null)
				return null;

			// When the resource key is not found, the lookup returns null and the caller falls
			// back to ToString.
			if (!String.IsNullOrEmpty(dsa.ResourceKey))
				return Properties.Resources.ResourceManager.GetString(dsa.ResourceKey);

			return dsa.Value;
		}

		public static readonly EnumToStringConverter Instance = new EnumToStringConverter();
	}
}
