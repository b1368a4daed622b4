/*
 * Code-behind for the messages control; its constructor only builds the visual tree declared in
 * the matching XAML.
 */
using AtenaStudio.Preprocessor.Data;
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.Data.Common;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for MessagesControl.xaml
    /// </summary>
    public partial class MessagesControl : UserControl
    {
        public MessagesControl()
        {
            InitializeComponent();
        }
    }
}
