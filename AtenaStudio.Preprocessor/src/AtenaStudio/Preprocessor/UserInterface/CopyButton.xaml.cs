using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Copies the selected items through the command its view sets.
    /// </summary>
    public partial class CopyButton : Button
    {
        public CopyButton()
        {
            InitializeComponent();
        }
    }
}
