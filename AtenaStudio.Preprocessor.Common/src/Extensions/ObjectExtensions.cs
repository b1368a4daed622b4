/*
 * Formats doubles and floats with the invariant culture, giving a dot decimal separator. Other
 * values fall back to plain ToString, which also ignores the format argument.
 */
using System.Globalization;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class ObjectExtensions
	{
		public static string ToInvariantString(this object value)
		{
			if (value is double) return ((double)value).ToString(CultureInfo.InvariantCulture);
			if (value is float) return ((float)value).ToString(CultureInfo.InvariantCulture);
			return value.ToString();
		}

		public static string ToInvariantString(this object value, string format)
		{
			if (value is double) return ((double)value).ToString(format, CultureInfo.InvariantCulture);
			if (value is float) return ((float)value).ToString(format, CultureInfo.InvariantCulture);
			return value.ToString();
		}
	}
}
