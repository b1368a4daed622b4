/*
 * User control code-behind whose constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcLoadForceUniversallyControl : UserControl
    {
        public BcLoadForceUniversallyControl()
        {
            InitializeComponent();
        }
    }
}
