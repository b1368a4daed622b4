using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Class to select the visual style of tabs. Used for styling the Avalon UI Container
    /// </summary>
    public class AvalonStyleSelector: StyleSelector
    {
        /// <summary>
        /// Gets or sets the anchorable style.
        /// </summary>
        /// <value>
        /// The anchorable style.
        /// </value>
        public Style AnchorableStyle
        {
            // Style for ordinary anchorable tool windows.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the main pane anchorable style.
        /// </summary>
        /// <value>
        /// The main pane anchorable style.
        /// </value>
        public Style MainPaneAnchorableStyle
        {
            // Style for views that are shown in the main document pane.
            get;
            set;
        }

        /// <summary>
        /// Overrides <see cref="SelectStyle"/> to supply your own strategy for selecting styles.
        /// </summary>
        /// <param name="item">The content.</param>
        /// <param name="container">The element to which the style will be applied.</param>
        /// <returns>
        /// Returns an instance of <see cref="T:System.Windows.Style"/> that is appropriate for the type of item and its intended presentation.
        /// </returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // These four view models are tested first because the main pane views must get the
            // main pane style even if they also derive from AnchorableViewModel.
            if (item is ViewModel.ModelViewViewModel ||
                item is ViewModel.SourceViewModel ||
                item is ViewModel.InpPreviewViewModel ||
                item is ViewModel.DebugViewerViewModel)
            {
                return MainPaneAnchorableStyle;
            }
            else if (item is ViewModel.AnchorableViewModel)
            {
                return AnchorableStyle;
            }

            // Content of any other type falls back to the default StyleSelector result.
            return base.SelectStyle(item, container);
        }
    }
}
