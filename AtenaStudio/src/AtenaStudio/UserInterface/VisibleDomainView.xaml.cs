/*
 * Creates the visible-domain control, loads its XAML, and sets its data context to a new
 * EmptyViewModel of VisibleDomainViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.UserInterface
{
    public partial class VisibleDomainView : UserControl
    {
        public VisibleDomainView()
        {
            InitializeComponent();
            this.DataContext = (new ViewModel.EmptyViewModel<ViewModel.VisibleDomainViewModel>());
        }
    }
}
