/*
 * Code-behind of a user control whose constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcFixed2dShellToSolidControl : UserControl
    {
        public BcFixed2dShellToSolidControl()
        {
            InitializeComponent();
        }
    }
}
