/*
 * Code-behind for the command-line text box. It turns Return, Escape, Up and Down into calls on
 * the CommandLineViewModel taken from the DataContext: apply, cancel, and move through the command
 * history.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class CommandLineControl : UserControl
    {
        public CommandLineControl()
        {
            InitializeComponent();
        }

        private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The DataContext must be a CommandLineViewModel. If it is anything else, commandLine
            // is null and any of the handled keys causes a NullReferenceException.
            var commandLine = this.DataContext as CommandLineViewModel;

            if (e.Key == Key.Return)
            {
                commandLine.Apply();
                cmdTextBox.Focus();
                // Marking Return as handled stops it from going any further. Escape is not marked,
                // so parent elements still receive it.
                e.Handled = true;
            }

            if (e.Key == Key.Escape)
            {
                commandLine.Escape();
                cmdTextBox.Focus();
            }

            if (e.Key == Key.Up)
            {
                commandLine.MoveToPreviousCommand();
                e.Handled = true;
            }

            if (e.Key == Key.Down)
            {
                commandLine.MoveToNextCommand();
                e.Handled = true;
            }
        }

    }
}
