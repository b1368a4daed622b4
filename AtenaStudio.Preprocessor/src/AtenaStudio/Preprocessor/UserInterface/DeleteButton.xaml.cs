using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Deletes the selected items through the command its view sets.
    /// </summary>
    public partial class DeleteButton : Button
    {
        public DeleteButton()
        {
            InitializeComponent();
        }
    }
}
