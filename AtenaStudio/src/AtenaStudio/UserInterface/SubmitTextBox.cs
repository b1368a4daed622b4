/*
 * A text box whose Return key writes its text into the bound source and whose Escape key reloads
 * its text from that source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.UserInterface
{
    public class SubmitTextBox : TextBox
    {
        public SubmitTextBox()
        {
            // PreviewKeyDown tunnels, so this handler sees the key before the TextBox's own key
            // handling.
            this.PreviewKeyDown += SubmitTextBox_PreviewKeyDown;
        }

        void SubmitTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var binding = this.GetBindingExpression(TextBox.TextProperty);
                if (binding != null)
                {
                    // With no binding on Text, neither key has any effect.
                    binding.UpdateSource();
                    // Places the caret after the last character with nothing selected.
                    this.Select(this.Text.Length, 0);
                }
            }
            else if (e.Key == Key.Escape)
            {
                var binding = this.GetBindingExpression(TextBox.TextProperty);
                if (binding != null)
                {
                    // Discards unsubmitted edits by re-reading the bound value into Text.
                    binding.UpdateTarget();
                    this.Select(this.Text.Length, 0);
                }
            }
        }
    }
}
