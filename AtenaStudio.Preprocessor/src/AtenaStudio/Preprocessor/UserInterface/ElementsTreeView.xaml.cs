/*
 * Code-behind for a tree view control that only loads its XAML-defined component.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for ElementsTreeView.xaml
    /// </summary>
    public partial class ElementsTreeView : UserControl
    {
        public ElementsTreeView()
        {
            InitializeComponent();
        }
    }
}
