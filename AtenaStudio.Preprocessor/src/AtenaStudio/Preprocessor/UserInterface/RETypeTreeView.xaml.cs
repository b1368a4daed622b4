/*
 * Code-behind for the RE types tree control, which only loads its XAML and sets no DataContext
 * itself.
 */
using AtenaStudio.Preprocessor.Data.Storage;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for RETypesTreeView.xaml
    /// </summary>
    public partial class RETypeTreeView : UserControl
    {
        public RETypeTreeView()
        {
            InitializeComponent();
        }
    }
}
