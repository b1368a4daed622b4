using System.Windows.Controls;
using TelreZa.ViewModel;

namespace TelreZa.UserInterface
{
    /// <summary>
    /// Interaction logic for LabelsSignalView.xaml
    /// </summary>
    public partial class LabelsSignalView : UserControl
    {


        public LabelsSignalView()
        {
            InitializeComponent();

            // A local DataContext here overrides any context inherited from the parent.
            DataContext = new EmptyViewModel<LabelsSignalViewModel>();
        }
    }
}
