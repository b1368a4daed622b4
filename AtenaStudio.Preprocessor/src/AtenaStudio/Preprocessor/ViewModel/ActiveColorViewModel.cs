using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.ColorSystem;
using AtenaStudio.Preprocessor.UColor;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Colours offered by the active colour picker: the loaded palette of the colour table as the
    /// predefined colours, and the table's custom colours as the user colours.
    /// </summary>
    public class ActiveColorViewModel : ObservableObject
    {
        public ActiveColorViewModel()
        {
            ColorTableItems = new ObservableCollection<ColorItem>(
                ColorTable.C3.Where(c => c.Key < ColorIndex.CustomMin).Select(c => toColorItem(c.Value)));
            UserColorItems = new ObservableCollection<ColorItem>(
                ColorTable.C3.Where(c => c.Key >= ColorIndex.CustomMin).Select(c => toColorItem(c.Value)));
        }

        public ObservableCollection<ColorItem> ColorTableItems { get; private set; }

        public ObservableCollection<ColorItem> UserColorItems { get; private set; }

        /// <summary>
        /// The picker's text of the selected colour: a colour name or "#AARRGGBB".
        /// </summary>
        public string SelectedColorText { get; set; }

        /// <summary>
        /// Adds the selected colour to the user colours and to the colour table's custom colours,
        /// unless it is already offered.
        /// </summary>
        public void AddUserColor()
        {
            if (string.IsNullOrWhiteSpace(SelectedColorText))
                return;

            Color color;
            try
            {
                color = (Color)ColorConverter.ConvertFromString(SelectedColorText);
            }
            catch (System.FormatException)
            {
                return;
            }

            if (ColorTableItems.Concat(UserColorItems).Any(i => i.Color == color))
                return;

            ColorTable.AddCustomColor(color);
            UserColorItems.Add(new ColorItem(color, SelectedColorText));
        }

        private static ColorItem toColorItem(Color3 color)
        {
            return new ColorItem(Color.FromRgb(color.R, color.G, color.B), color.Name);
        }
    }
}
