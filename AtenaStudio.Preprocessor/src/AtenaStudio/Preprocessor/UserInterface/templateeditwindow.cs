using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Resources;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Abstract class that does preliminary setup for the templating edit window.
    /// </summary>
    public abstract partial class TemplateEditWindow : Window
    {
        /// <summary>
        /// Handler of the generator button's Click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected abstract void GeneratorButton_Click(object sender, RoutedEventArgs e);

        /// <summary>
        /// Handler of the cancel button's Click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected abstract void CancelButton_Click(object sender, RoutedEventArgs e);

        /// <summary>
        /// Handler of the OK button's Click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected abstract void OKButton_Click(object sender, RoutedEventArgs e);
    }
}
