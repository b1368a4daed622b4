/*
 * Code-behind for a settings panel with one geometry selector and an apply button. Focus steps
 * within the selector and moves to apply once the selector has no element left in either
 * direction; with apply focused, FocusNextElement and FocusPrevElement do nothing. After apply or
 * escape, focus returns to the selector's first element, and no parametric text box is ever
 * reported.
 */
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.UserInterface;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Логика взаимодействия для CurvesFromMeshReleaseCSControl.xaml
    /// </summary>
    public partial class CurvesFromMeshReleaseCSControl : CommandSettingsBaseControl
    {
        public CurvesFromMeshReleaseCSControl( )
        {
            InitializeComponent( );
        }

        public override void FocusNextElement( )
        {
            if ( selectGeometryName.IsFocusedAnyElement ) {
                if ( !selectGeometryName.FocusNextElement( ) ) {
                    applyCommandName.Focus( );
                }
            }
        }

        public override void FocusPrevElement( )
        {
            if ( selectGeometryName.IsFocusedAnyElement ) {
                if ( !selectGeometryName.FocusPrevElement( ) ) {
                    applyCommandName.Focus( );
                }
            }
        }

        protected override TextBox GetFocusedParametricTextBox( )
        {
            return null;
        }

        protected override void Command_WasApplied( object sender , System.EventArgs e )
        {
            selectGeometryName.FocusFirstElement( );
        }

        protected override void Command_WasEscaped( object sender , System.EventArgs e )
        {
            selectGeometryName.FocusFirstElement( );
        }
    }
}
