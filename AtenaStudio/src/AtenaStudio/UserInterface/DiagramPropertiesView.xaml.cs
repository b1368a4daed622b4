/*
 * Code-behind for a user control that only loads its XAML layout; PropertiesDialog places it in
 * its content border for diagram view models.
 */
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using RennoVex;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for DiagramPropertiesView.xaml
    /// </summary>
    public partial class DiagramPropertiesView : UserControl
    {
        public DiagramPropertiesView()
        {
            InitializeComponent();
        }
    }
}
