using System;
using System.Globalization;
using System.Windows.Data;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Places a reinforcement layer in the shell drawing. The value is the canvas height; the
    /// parameter is { layer distance / reference thickness, drawn layer height }. The result is the
    /// offset of the layer's rectangle from the face opposite to the one its distance is measured
    /// from (Canvas.Bottom for a top layer, Canvas.Top for a bottom layer), so the rectangle's middle
    /// lies at that distance from its own face.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public sealed class ShellReinfToCanvasConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double height && parameter is double[] layer && layer.Length >= 2)
            {
                return height * (1.0 - layer[0]) - layer[1] / 2.0;
            }

            return 0.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
