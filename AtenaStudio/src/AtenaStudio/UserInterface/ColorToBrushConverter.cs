/*
 * A one-way binding converter that wraps a Color in a new SolidColorBrush on each call. It is
 * shared through the static Instance field, because the constructor is private.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace AtenaStudio.UserInterface
{
	[ValueConversion(typeof(Color), typeof(Brush))]
	public class ColorToBrushConverter : IValueConverter
	{
		private ColorToBrushConverter()
		{ }

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The target type must be exactly Brush. A target of SolidColorBrush or object gets
			// null, as does any value that is not a Color.
			if (targetType != typeof(Brush))
				return null;
			if (!(value is Color))
				return null;

			return new SolidColorBrush((Color)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion

		public static readonly ColorToBrushConverter Instance = new ColorToBrushConverter();
	}
}
