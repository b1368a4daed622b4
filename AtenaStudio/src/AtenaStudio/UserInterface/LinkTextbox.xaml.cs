using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for LinkTextBox.xaml
    /// </summary>
    public partial class LinkTextBox : UserControl
    {
        // Save the value of the current textbox when clicking on the hyperlink.
        // Later, this value will be restored if the textbox is cancelled.
        private string savedText;

        // Dependency property so the LinkedValue setting can be seen from the outside
        public static readonly DependencyProperty LinkedValueProperty =
            DependencyProperty.Register("LinkedValue", typeof(double), typeof(LinkTextBox), new UIPropertyMetadata(0.0, new PropertyChangedCallback(linkedValueChanged)));

        /// <summary>
        /// Shown and edited through the textbox's Text binding, which converts to and from the
        /// double.
        /// </summary>
        public double LinkedValue
        {
            get { return (double)GetValue(LinkedValueProperty); }
            set { SetValue(LinkedValueProperty, value); }
        }

        private static void linkedValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }

        public LinkTextBox()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Text is saved before editing begins, so Escape or a focus loss can restore it.
            showTextBox(textboxControl);
        }

        /// <summary>
        /// Handle the return/escape keys. Since we might be using a two-way data binding,
        /// the Escape key for canceling wouldn't work since the bound value might have changed.
        /// - 'savedText' stores the value of the linked textbox (set when clicking the hyperlink).
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            var thisTextBox = sender as TextBox;
            if (thisTextBox == null)
                return;

            switch(e.Key)
            {
                case Key.Return:
                    // Hiding the focused textbox raises LostFocus, which writes savedText back
                    // into it. savedText must take the edit first, or Enter would undo it.
                    savedText = thisTextBox.Text;
                    hideTextBox(thisTextBox);
                    break;
                case Key.Escape:
                    // Restores the text captured when the link was clicked.
                    thisTextBox.Text = savedText;
                    hideTextBox(thisTextBox);
                    break;
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var thisTextBox = sender as TextBox;
            if (thisTextBox != null)
            {
                // Ending the edit any way but Enter discards it. Clicking elsewhere restores the
                // saved text.
                thisTextBox.Text = savedText;
                hideTextBox(thisTextBox);
            }
        }






        private void showTextBox(TextBox targetTextbox)
        {
            if (targetTextbox != null)
            {
                targetTextbox.Visibility = Visibility.Visible;
                // Captured before focusing, so a later restore brings back the pre-edit text.
                // SelectAll lets typing replace the whole value.
                savedText = targetTextbox.Text;
                targetTextbox.Focus();
                targetTextbox.SelectAll();
            }
        }

        private void hideTextBox(TextBox targetTextbox)
        {
            if (targetTextbox != null)
            {
                // Collapsing uncovers the hyperlink, whose text is bound to this textbox's Text.
                targetTextbox.Visibility = Visibility.Collapsed;
            }
        }

    }
}
