/*
 * Non-generic abstract window base; TemplateSubGenerateWindow<T> implements the OK and Cancel
 * click handlers declared here.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public abstract partial class TemplateSubGenerateWindow : Window
    {
        protected abstract void CancelButton_Click(object sender, RoutedEventArgs e);

        protected abstract void OKButton_Click(object sender, RoutedEventArgs e);
    }
}
