using System.Windows.Controls;

namespace TelreZa.Preprocessor.UserInterface {
    public partial class AnalysesTreeView : UserControl {
        public AnalysesTreeView() {
            this.InitializeComponent();
        }
    }
}
