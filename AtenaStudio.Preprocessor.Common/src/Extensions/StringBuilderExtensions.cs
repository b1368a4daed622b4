/*
 * Fluent AppendFormat wrappers that return the same builder so calls can be chained. The Invariant
 * variants format with the invariant culture, while the others use the current culture. The Line
 * variants add a line terminator after the formatted text.
 */
using System.Text;
using System.Globalization;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class StringBuilderExtensions
	{
		public static StringBuilder FormatAppend(this StringBuilder instance, string format, params object[] arguments)
		{
			instance.AppendFormat(format, arguments);
			return instance;
		}

		public static StringBuilder FormatInvariantAppend(this StringBuilder instance, string format, params object[] arguments)
		{
			instance.AppendFormat(CultureInfo.InvariantCulture, format, arguments);
			return instance;
		}

		public static StringBuilder FormatAppendLine(this StringBuilder instance, string format, params object[] arguments)
		{
			instance.AppendFormat(format, arguments);
			instance.AppendLine();
			return instance;
		}

		public static StringBuilder FormatInvariantAppendLine(this StringBuilder instance, string format, params object[] arguments)
		{
			instance.AppendFormat(CultureInfo.InvariantCulture, format, arguments);
			instance.AppendLine();
			return instance;
		}
	}
}
