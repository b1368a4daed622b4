/*
 * Code-behind for a settings panel that changes shell vectors of solids, with every focus hook
 * left empty, so tabbing, apply and escape never move focus. GetFocusedParametricTextBox returns
 * null, so no focused parametric text box is ever reported to CommandSettingsBaseControl.
 */
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.UserInterface;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Логика взаимодействия для SolidsShellVectorsChangeCSControl.xaml
    /// </summary>
    public partial class SolidsShellVectorsChangeCSControl : CommandSettingsBaseControl
    {
        public SolidsShellVectorsChangeCSControl( )
        {
            InitializeComponent( );
        }

        public override void FocusNextElement( )
        {
        }

        public override void FocusPrevElement( )
        {
        }

        protected override System.Windows.Controls.TextBox GetFocusedParametricTextBox( )
        {
            return null;
        }

        protected override void Command_WasApplied( object sender , System.EventArgs e )
        {
        }

        protected override void Command_WasEscaped( object sender , System.EventArgs e )
        {
        }
    }
}
