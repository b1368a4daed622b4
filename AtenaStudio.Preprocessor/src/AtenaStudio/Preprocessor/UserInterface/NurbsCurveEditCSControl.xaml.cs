/*
 * Code-behind for a NURBS curve edit settings panel whose focus hooks are all empty: tabbing,
 * apply and escape leave focus where it is. GetFocusedParametricTextBox returns null, so the panel
 * never reports a focused parametric text box to CommandSettingsBaseControl.
 */
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.UserInterface;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Логика взаимодействия для NurbsCurveEditCSControl.xaml
    /// </summary>
    public partial class NurbsCurveEditCSControl : CommandSettingsBaseControl
    {
        public NurbsCurveEditCSControl( )
        {
            InitializeComponent( );
        }

        public override void FocusNextElement( )
        {
        }

        public override void FocusPrevElement( )
        {
        }

        protected override void Command_WasApplied( object sender , System.EventArgs e )
        {
        }

        protected override void Command_WasEscaped( object sender , System.EventArgs e )
        {
        }

        protected override TextBox GetFocusedParametricTextBox( )
        {
            return null;
        }
    }
}
