/*
 * Code-behind of a user control that just loads its XAML content.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcChloridesControl : UserControl
    {
        public BcChloridesControl()
        {
            InitializeComponent();
        }
    }
}
