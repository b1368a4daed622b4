/*
 * User control built from its markup that pulls keyboard focus into its scroll viewer when the
 * mouse hovers over it.
 */
using AtenaStudio.Preprocessor.Base;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for CommandSettingsControl.xaml
    /// </summary>
    public partial class CommandSettingsControl : UserControl
    {
        public CommandSettingsControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Focus moves on mouse entry alone, so no click is needed first.
        /// </summary>
        private void ScrollViewer_MouseEnter(object sender, MouseEventArgs e)
        {
            EnhancedFocusScope.SetFocusOnActiveElementInScope(this.scrollViewerName);
        }
    }
}
