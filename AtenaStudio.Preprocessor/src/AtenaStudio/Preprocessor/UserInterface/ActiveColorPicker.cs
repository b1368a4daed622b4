/*
 * Extends the toolkit color picker so its palettes come from an ActiveColorViewModel that is also
 * its data context. The picker keeps the view model's selected-color text equal to its own. It
 * replaces non-opaque colors whenever the color mode changes. On each close it switches back to
 * palette mode before asking the view model to add a user color.
 */
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.ViewModel;
using Xceed.Wpf.Toolkit;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Color picker with predefined and user defined colors.
    /// </summary>
    public sealed class ActiveColorPicker : ColorPicker
    {
        private ActiveColorViewModel _viewModel;

        /// <summary>
        /// Consrtuctor
        /// </summary>
        public ActiveColorPicker()
        {
            _viewModel = new ActiveColorViewModel();

            base.DataContext = _viewModel;
            base.ShowRecentColors = false;
            base.ShowStandardColors = true;
            base.DisplayColorAndName = true;
            base.UsingAlphaChannel = false;
            base.StandardColors = _viewModel.ColorTableItems;
            base.AvailableColors = _viewModel.UserColorItems;
            base.AvailableColorsSortingMode = ColorSortingMode.Alphabetical;
            base.AdvancedTabHeader = "New custom color";
            base.StandardTabHeader = "Color palette";
            base.AvailableColorsHeader = "Custom colors";
            base.StandardColorsHeader = "Predefined colors";
            base.ShowDropDownButton = false;

            base.Background = Brushes.Transparent;

            base.SelectedColorChanged += ActiveColorPicker_SelectedColorChanged;
            base.Closed += ActiveColorPicker_Closed;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Name == "ColorMode")
            {
                // Any color that is not fully opaque is replaced on a mode change. For example,
                // alpha 0 or 128 becomes White, and that change raises SelectedColorChanged, which
                // refreshes the view model text.
                if (this.SelectedColor.HasValue && this.SelectedColor.Value.A != 255)
                    base.SelectedColor = Colors.White;
            }

            base.OnPropertyChanged(e);
        }
        /// <summary>
        /// Leaving canvas mode runs OnPropertyChanged first, so a non-opaque color is already White
        /// before AddUserColor runs.
        /// </summary>
        private void ActiveColorPicker_Closed(object sender, RoutedEventArgs e)
        {
            // change mode if opened in custom color - make sure color is not transparent cause this mode doesn't support it
            if (base.ColorMode == ColorMode.ColorCanvas)
                base.ColorMode = ColorMode.ColorPalette;

            //Add new user color
            _viewModel.AddUserColor();
        }

        /// <summary>
        /// Copies the picker's display text into the view model after every selection change,
        /// including the reset to White on a mode change.
        /// </summary>
        private void ActiveColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            _viewModel.SelectedColorText = this.SelectedColorText;
        }
    }
}
