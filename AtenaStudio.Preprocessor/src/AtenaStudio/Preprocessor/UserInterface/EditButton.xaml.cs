using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Edits the selected item through the command its view sets.
    /// </summary>
    public partial class EditButton : Button
    {
        public EditButton()
        {
            InitializeComponent();
        }
    }
}
