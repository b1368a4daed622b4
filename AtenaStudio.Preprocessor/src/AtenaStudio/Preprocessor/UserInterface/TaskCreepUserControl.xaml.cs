/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface {
    public partial class TaskCreepUserControl : UserControl {
        public TaskCreepUserControl() {
            InitializeComponent();
        }
    }
}
