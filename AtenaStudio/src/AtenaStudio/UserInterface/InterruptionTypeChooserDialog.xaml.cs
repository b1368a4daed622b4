/*
 * Code-behind that only loads the XAML layout; it sets no owner, icon or data context.
 */
using System.Windows;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for InterruptionTypeChooserDialog.xaml
    /// </summary>
    public partial class InterruptionTypeChooserDialog : Window
    {
        public InterruptionTypeChooserDialog()
        {
            InitializeComponent();
        }
    }
}
