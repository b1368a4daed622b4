/*
 * Extends a function series with a display color and a visibility flag. The color is picked by
 * index from a fixed palette of eight, and a copied series carries both the color and the flag
 * over.
 */
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    public class AmFunctionVerticalSeries : AmFunctionSeries
    {
        private static readonly Color[] colorCache = new[] {
            Colors.Red,
            Colors.Green,
            Colors.Blue,
            Colors.Magenta,
            Colors.Orange,
            Colors.Brown,
            Colors.DarkGreen,
            Colors.Gray
        };

        private Color _color;
        private bool _isShown;

        public AmFunctionVerticalSeries(string name, int colorIndex) : base(name)
        {
            // The index wraps around the palette, so index 10 gives 10 % 8 = 2, which is Blue. A
            // negative index leaves a negative remainder, and the array access throws.
            Color = colorCache[colorIndex % colorCache.Length];
            IsShown = true;
        }

        /// <summary>
        /// The base fields are copied first, then the source's color and visibility are taken
        /// instead of choosing a new palette entry.
        /// </summary>
        public AmFunctionVerticalSeries(AmFunctionVerticalSeries series) : base(series)
        {
            IsShown = series.IsShown;
            Color = series.Color;
        }

        #region Properties

        public Color Color
        {
            get => _color;
            set
            {
                if (_color != value)
                {
                    _color = value;
                    RaisePropertyChanged(() => Color);
                }
            }
        }

        public bool IsShown
        {
            get => _isShown;
            set
            {
                if (_isShown != value)
                {
                    _isShown = value;
                    RaisePropertyChanged(() => IsShown);
                }
            }
        }

        #endregion
    }
}
