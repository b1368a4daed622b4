/*
 * User control with no behaviour of its own; its constructor only loads the content declared in
 * its markup.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for EmptyCommandSettingsControl.xaml
    /// </summary>
    public partial class EmptyCommandSettingsControl : UserControl
    {
        public EmptyCommandSettingsControl()
        {
            this.InitializeComponent();
        }
    }
}
