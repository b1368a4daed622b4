/*
 * Label that toggles an associated check box when pressed with the left mouse button, so clicking
 * the caption acts like clicking the box.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public sealed class CheckLabel : Label
    {
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            // IsChecked is nullable, so an indeterminate (null) box stays null when negated. When
            // no check box is found, nothing happens.
            var checkBox = FindCheckBox();
            if(checkBox != null)
                checkBox.IsChecked = !checkBox.IsChecked;
        }

        /// <summary>
        /// Prefers a CheckBox stored in Tag; otherwise uses the first CheckBox among the children
        /// of a StackPanel parent.
        /// </summary>
        private CheckBox FindCheckBox()
        {
            CheckBox checkBox = null;
            if (this.Tag is CheckBox)
            {
                checkBox = this.Tag as CheckBox;
            }
            else
            {
                var parent = VisualTreeHelper.GetParent(this);
                if (parent is StackPanel stackPanel)
                {
                    foreach (var child in stackPanel.Children)
                    {
                        if (child is CheckBox)
                        {
                            checkBox = child as CheckBox;
                            break;
                        }
                    }
                }
            }

            return checkBox;
        }
    }
}
