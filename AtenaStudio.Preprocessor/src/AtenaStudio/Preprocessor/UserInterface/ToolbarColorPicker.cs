namespace AtenaStudio.Preprocessor.UserInterface
{
    using System.Windows;
    using System.Windows.Media;
    using Xceed.Wpf.Toolkit;

    //! [Toolbar color picker class]
    /// <summary>
    /// Special color picker for toolbar
    /// </summary>
    public sealed class ToolbarColorPicker : ColorPicker
    {
        // default constructor
        public ToolbarColorPicker() : base()
        {
            // Border and background are cleared on Loaded rather than here, so they override
            // values the base control's template or style sets after construction.
            this.Loaded += this.ToolbarColorPicker_Loaded;
        }

        // called when color picker is loaded, removes border and background
        private void ToolbarColorPicker_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is ToolbarColorPicker)
            {
                this.BorderThickness = new Thickness(0.0);
                this.Background = Brushes.Transparent;
                // Arrange and visual are invalidated so the zero border and transparent background
                // show without waiting for another layout pass.
                this.InvalidateArrange();
                this.InvalidateVisual();
            }
        }
    }
    //! [Toolbar color picker class]
}
