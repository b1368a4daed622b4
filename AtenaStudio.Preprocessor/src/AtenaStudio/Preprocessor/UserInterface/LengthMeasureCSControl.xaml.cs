/*
 * Code-behind for a length measurement panel with a start point selector, an end point selector
 * and an apply button. Forward focus runs start, end, apply and wraps back to start, and backward
 * runs the reverse. The view model's IsSelectingStartPoint flag is set true whenever focus enters
 * the start selector from outside and false whenever it enters the end selector. After apply or
 * escape, focus returns to the start selector.
 */
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.UserInterface;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Логика взаимодействия для LengthMeasureCSControl.xaml
    /// </summary>
    public partial class LengthMeasureCSControl : CommandSettingsBaseControl
    {
        public LengthMeasureCSControl( )
        {
            InitializeComponent( );
        }

        /// <summary>
        /// As in the other panels, the as-cast requires DataContext to be a
        /// LengthMeasureCSViewModel before the flag can be set.
        /// </summary>
        public override void FocusNextElement( )
        {
            var viewModel = DataContext as LengthMeasureCSViewModel;

            if ( selectStartPointName.IsFocusedAnyElement ) {
                if ( !selectStartPointName.FocusNextElement( ) ) {
                    // Leaving the start selector switches selection mode to the end point before
                    // its first element is focused.
                    viewModel.IsSelectingStartPoint = false;
                    selectEndPointName.FocusFirstElement( );
                }
            }
            else if ( selectEndPointName.IsFocusedAnyElement ) {
                if ( !selectEndPointName.FocusNextElement( ) ) {
                    applyCommandName.Focus( );
                }
            }
            else if ( applyCommandName.IsFocused ) {
                // From the apply button, the selection mode and focus go back to the start point.
                viewModel.IsSelectingStartPoint = true;
                selectStartPointName.FocusFirstElement( );
            }
        }

        /// <summary>
        /// Backward from the start selector wraps to apply; backward from apply enters the end
        /// selector at its last element.
        /// </summary>
        public override void FocusPrevElement( )
        {
            var viewModel = DataContext as LengthMeasureCSViewModel;

            if ( selectStartPointName.IsFocusedAnyElement ) {
                if ( !selectStartPointName.FocusPrevElement( ) ) {
                    applyCommandName.Focus( );
                }
            }
            else if ( selectEndPointName.IsFocusedAnyElement ) {
                if ( !selectEndPointName.FocusPrevElement( ) ) {
                    viewModel.IsSelectingStartPoint = true;
                    selectStartPointName.FocusLastElement( );
                }
            }
            else if ( applyCommandName.IsFocused ) {
                viewModel.IsSelectingStartPoint = false;
                selectEndPointName.FocusLastElement( );
            }
        }

        /// <summary>
        /// The start selector is asked first, so its text box is returned whenever it has one, and
        /// null results when neither selector supplies one.
        /// </summary>
        protected override TextBox GetFocusedParametricTextBox( )
        {
            return selectStartPointName.GetFocusedParametricTextBox( )
                    ?? selectEndPointName.GetFocusedParametricTextBox( );
        }

        protected override void Command_WasApplied( object sender , System.EventArgs e )
        {
            selectStartPointName.FocusFirstElement( );
        }

        /// <summary>
        /// Escape restarts input from the start point, as apply does, without touching
        /// IsSelectingStartPoint.
        /// </summary>
        protected override void Command_WasEscaped( object sender , System.EventArgs e )
        {
            selectStartPointName.FocusFirstElement( );
        }
    }
}
