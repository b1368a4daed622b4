using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Shows what a layer holds; its fields bind to LayerInformationViewModel.
    /// </summary>
    public partial class LayerInformationDialog : Window
    {
        public LayerInformationDialog()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }
    }
}
