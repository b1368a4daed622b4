using AtenaStudio.Preprocessor.Settings;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Cancels the running assignment: runs the command its view sets, or, when none is set, escapes the
    /// active interactive command as the Escape key does.
    /// </summary>
    public partial class CancelButton : Button
    {
        public CancelButton()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (Command == null && ActiveState.ActiveInteractiveCommand != null)
            {
                ActiveState.ActiveInteractiveCommand.Escape();
            }
        }
    }
}
