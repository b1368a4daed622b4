/*
 * Code-behind for a clipping-plane editor control that only loads its XAML and sets no data
 * context of its own.
 */
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for ClippingPlanesEditor.xaml
    /// </summary>
    public partial class ClippingPlanesEditor : UserControl
    {
        public ClippingPlanesEditor()
        {
            InitializeComponent();
        }
    }
}
