/*
 * Hosts the XAML-defined undo and redo settings layout; the constructor only loads its components.
 */
using AtenaStudio.ObjectModel;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class UndoRedoGeneralSettingsControl : UserControl
    {
        public UndoRedoGeneralSettingsControl()
        {
            this.InitializeComponent();
        }
    }
}
