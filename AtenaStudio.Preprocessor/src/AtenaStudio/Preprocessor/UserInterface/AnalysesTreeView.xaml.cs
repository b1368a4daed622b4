/*
 * Loads the XAML-defined analyses tree control; it holds no logic of its own.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface {
    public partial class AnalysesTreeView : UserControl {
        public AnalysesTreeView() {
            this.InitializeComponent();
        }
    }
}
