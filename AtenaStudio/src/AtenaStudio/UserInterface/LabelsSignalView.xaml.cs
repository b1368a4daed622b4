/*
 * A user control that loads its XAML and then sets an EmptyViewModel<LabelsSignalViewModel> as its
 * own data context, replacing any context it would inherit.
 */
using System.Windows.Controls;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for LabelsSignalView.xaml
    /// </summary>
    public partial class LabelsSignalView : UserControl
    {


        public LabelsSignalView()
        {
            InitializeComponent();

            DataContext = new EmptyViewModel<LabelsSignalViewModel>();
        }
    }
}
