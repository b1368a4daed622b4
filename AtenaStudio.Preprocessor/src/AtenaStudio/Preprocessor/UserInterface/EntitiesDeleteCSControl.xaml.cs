/*
 * Hosts the XAML-defined layout; the constructor only loads its components.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class EntitiesDeleteCSControl : UserControl
    {
        public EntitiesDeleteCSControl()
        {
            this.InitializeComponent();
        }
    }
}
