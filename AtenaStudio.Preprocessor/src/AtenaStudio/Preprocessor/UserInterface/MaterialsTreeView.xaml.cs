/*
 * Code-behind that only loads the XAML layout of the materials tree view.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for MaterialsTreeView.xaml
    /// </summary>
    public partial class MaterialsTreeView : UserControl
    {
        public MaterialsTreeView()
        {
            InitializeComponent();
        }
    }
}
