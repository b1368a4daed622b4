/*
 * Code-behind that only loads the control's XAML layout, where its content and bindings are
 * defined.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcPrestressingByStrainControl : UserControl
    {
        public BcPrestressingByStrainControl()
        {
            InitializeComponent();
        }
    }
}
