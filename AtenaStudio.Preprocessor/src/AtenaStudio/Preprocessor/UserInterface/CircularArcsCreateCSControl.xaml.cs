/*
 * Code-behind for the settings panel of a circular-arc creation command that moves keyboard focus
 * among the arc name box, three point selectors, a radius box, an angle box and the apply button.
 * Static events of CircularArcsCreateCommand are subscribed on load and removed in Dispose, and
 * Command_WasUpdated reads the command's Phase, so focus follows the point being placed.
 * FocusNextElement and FocusPrevElement first let the focused selector move within itself and
 * leave it only when it returns false, setting the view model's IsPlacing flags as focus crosses
 * to another point. For the StartEndRadius and CenterStartAngle methods the third input is the
 * radius or angle box instead of the third selector.
 */
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.UserInterface;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Логика взаимодействия для CircularArcsCreateCSControl.xaml
    /// </summary>
    public partial class CircularArcsCreateCSControl : CommandSettingsBaseControl
    {
        public CircularArcsCreateCSControl( )
        {
            InitializeComponent( );
        }

        /// <summary>
        /// The events are static, so these subscriptions keep this control reachable until Dispose
        /// removes them. After subscribing, focus starts on the first selector so that input begins
        /// with the first point.
        /// </summary>
        protected override void UserControl_Loaded( object sender , RoutedEventArgs e )
        {
            CircularArcsCreateCommand.FirstPointPlacingWasStarted += CircularArcsCreateCommand_FirstPointPlacingWasStarted;
            CircularArcsCreateCommand.SecondPointPlacingWasStarted += CircularArcsCreateCommand_SecondPointPlacingWasStarted;
            CircularArcsCreateCommand.ThirdPointPlacingWasStarted += CircularArcsCreateCommand_ThirdPointPlacingWasStarted;

            this.Focus( );
            selectFirstPointName.FocusFirstElement( );
        }

        /// <summary>
        /// The creation method decides the third input: StartEndRadius focuses the radius box,
        /// CenterStartAngle the angle box, and any other method the third selector.
        /// </summary>
        private void CircularArcsCreateCommand_ThirdPointPlacingWasStarted( object sender , System.EventArgs e )
        {
            if ( CircularArcsCreateCommand.Instance.Method == CircularArcsCreateMethods.StartEndRadius ) {
                parametricRadiusName.FocusTextBox( );
            }
            else if ( CircularArcsCreateCommand.Instance.Method == CircularArcsCreateMethods.CenterStartAngle ) {
                parametricAngleName.FocusTextBox( );
            }
            else {
                selectThirdPointName.FocusActiveOfFirstElement( );
            }
        }

        private void CircularArcsCreateCommand_SecondPointPlacingWasStarted( object sender , System.EventArgs e )
        {
            selectSecondPointName.FocusActiveOfFirstElement( );
        }

        private void CircularArcsCreateCommand_FirstPointPlacingWasStarted( object sender , System.EventArgs e )
        {
            selectFirstPointName.FocusActiveOfFirstElement( );
        }

        /// <summary>
        /// Phases not listed leave focus unchanged because the switch has no default branch. In the
        /// third phase a third selector that already has focus keeps it; otherwise the method picks
        /// the input as in the third-point event handler.
        /// </summary>
        protected override void Command_WasUpdated( object sender , System.EventArgs e )
        {
            switch ( CircularArcsCreateCommand.Instance.Phase )
            {
            case CircularArcsCreatePhases.PlacingFirstPoint:
                selectFirstPointName.FocusActiveOfFirstElement( );
                break;
            case CircularArcsCreatePhases.PlacingSecondPoint:
                selectSecondPointName.FocusActiveOfFirstElement( );
                break;
            case CircularArcsCreatePhases.PlacingThirdPoint:
                if ( selectThirdPointName.IsFocusedAnyElement ) {
                    selectThirdPointName.FocusActiveOfFirstElement( );
                }
                else {
                    if ( CircularArcsCreateCommand.Instance.Method == CircularArcsCreateMethods.StartEndRadius ) {
                        parametricRadiusName.FocusTextBox( );
                    }
                    else if ( CircularArcsCreateCommand.Instance.Method == CircularArcsCreateMethods.CenterStartAngle ) {
                        parametricAngleName.FocusTextBox( );
                    }
                    else {
                        selectThirdPointName.FocusActiveOfFirstElement( );
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Forward order is arc name, first selector, second selector, then the radius box, angle
        /// box or third selector, then apply, and from apply back to the arc name. The view model
        /// comes from an as-cast, so the flag assignments need DataContext to be a
        /// CircularArcsCreateCSViewModel.
        /// </summary>
        public override void FocusNextElement( )
        {
            var viewModel = DataContext as CircularArcsCreateCSViewModel;

            if ( arcName.IsFocused ) {
                viewModel.IsPlacingFirstPoint = true;
                selectFirstPointName.FocusFirstElement( );
            }
            else if ( selectFirstPointName.IsFocusedAnyElement ) {
                // A false result means the selector has no further element, so focus passes to the
                // second point and the view model switches to placing it.
                if ( !selectFirstPointName.FocusNextElement( ) ) {
                    viewModel.IsPlacingSecondPoint = true;
                    selectSecondPointName.FocusFirstElement( );
                }
            }
            else if ( selectSecondPointName.IsFocusedAnyElement ) {
                if ( !selectSecondPointName.FocusNextElement( ) ) {
                    viewModel.IsPlacingThirdPoint = true;

                    // Unlike the event handlers, this branch reads the method from the view model
                    // rather than from CircularArcsCreateCommand.Instance.
                    if ( viewModel.Method == CircularArcsCreateMethods.StartEndRadius ) {
                        parametricRadiusName.FocusTextBox( );
                    }
                    else if ( viewModel.Method == CircularArcsCreateMethods.CenterStartAngle ) {
                        parametricAngleName.FocusTextBox( );
                    }
                    else {
                        selectThirdPointName.FocusFirstElement( );
                    }
                }
            }
            else if ( selectThirdPointName.IsFocusedAnyElement ) {
                if ( !selectThirdPointName.FocusNextElement( ) ) {
                    applyCommandName.Focus( );
                }
            }
            else if ( parametricAngleName.textBoxName.IsFocused || parametricRadiusName.textBoxName.IsFocused ) {
                applyCommandName.Focus( );
            }
            else if ( applyCommandName.IsFocused ) {
                // Wrapping from apply to the arc name also resets placement to the first point.
                viewModel.IsPlacingFirstPoint = true;
                arcName.Focus( );
            }
        }

        /// <summary>
        /// Reverse order mirrors FocusNextElement: the arc name wraps to apply, and leaving a
        /// selector at its start lands on the last element of the previous selector with the
        /// matching placing flag set.
        /// </summary>
        public override void FocusPrevElement( )
        {
            var viewModel = DataContext as CircularArcsCreateCSViewModel;


            if ( arcName.IsFocused ) {
                applyCommandName.Focus( );
            }
            else if ( selectFirstPointName.IsFocusedAnyElement ) {
                if ( !selectFirstPointName.FocusPrevElement( ) ) {
                    arcName.Focus( );
                }
            }
            else if ( selectSecondPointName.IsFocusedAnyElement ) {
                if ( !selectSecondPointName.FocusPrevElement( ) ) {
                    viewModel.IsPlacingFirstPoint = true;
                    selectFirstPointName.FocusLastElement( );
                }
            }
            else if ( selectThirdPointName.IsFocusedAnyElement ) {
                if ( !selectThirdPointName.FocusPrevElement( ) ) {
                    viewModel.IsPlacingSecondPoint = true;
                    selectSecondPointName.FocusLastElement( );
                }
            }
            else if ( applyCommandName.IsFocused ) {
                // Going back from apply re-enters third-point placement; here the radius and angle
                // controls get Focus rather than FocusTextBox.
                viewModel.IsPlacingThirdPoint = true;

                if ( viewModel.Method == CircularArcsCreateMethods.StartEndRadius ) {
                    parametricRadiusName.Focus( );
                }
                else if ( viewModel.Method == CircularArcsCreateMethods.CenterStartAngle ) {
                    parametricAngleName.Focus( );
                }
                else {
                    selectThirdPointName.FocusLastElement( );
                }
            }

            else if ( parametricAngleName.IsFocusedTextBox || parametricRadiusName.IsFocusedTextBox ) {
                viewModel.IsPlacingSecondPoint = true;
                selectSecondPointName.FocusLastElement( );
            }
        }


        /// <summary>
        /// Returns the first non-null result, in this order: the selectors' text boxes, then the
        /// radius box if focused, then the angle box if focused.
        /// </summary>
        protected override TextBox GetFocusedParametricTextBox( )
        {
            return selectFirstPointName.GetFocusedParametricTextBox( )
                    ?? selectSecondPointName.GetFocusedParametricTextBox( )
                    ?? selectThirdPointName.GetFocusedParametricTextBox( )
                    ?? ( parametricRadiusName.textBoxName.IsFocused ? parametricRadiusName.textBoxName : null )
                    ?? ( parametricAngleName.textBoxName.IsFocused ? parametricAngleName.textBoxName : null );
        }

        /// <summary>
        /// After apply, focus returns to the arc name box, ready for the next arc.
        /// </summary>
        protected override void Command_WasApplied( object sender , System.EventArgs e )
        {
            arcName.Focus( );
        }

        /// <summary>
        /// Escape refocuses the first element of the point currently being placed; the second point
        /// is checked first, so it wins if both flags are set, and with neither flag set focus
        /// stays unchanged.
        /// </summary>
        protected override void Command_WasEscaped( object sender , System.EventArgs e )
        {
            var viewModel = DataContext as CircularArcsCreateCSViewModel;

            if ( viewModel.IsPlacingSecondPoint ) {
                selectSecondPointName.FocusFirstElement( );
            }
            else if ( viewModel.IsPlacingFirstPoint ) {
                selectFirstPointName.FocusFirstElement( );
            }
        }

        /// <summary>
        /// Removing the static handlers releases this control from the command's events; the three
        /// selectors are disposed before the base class.
        /// </summary>
        public override void Dispose( )
        {
            CircularArcsCreateCommand.FirstPointPlacingWasStarted -= CircularArcsCreateCommand_FirstPointPlacingWasStarted;
            CircularArcsCreateCommand.SecondPointPlacingWasStarted -= CircularArcsCreateCommand_SecondPointPlacingWasStarted;
            CircularArcsCreateCommand.ThirdPointPlacingWasStarted -= CircularArcsCreateCommand_ThirdPointPlacingWasStarted;

            selectFirstPointName.Dispose( );
            selectSecondPointName.Dispose( );
            selectThirdPointName.Dispose( );

            base.Dispose( );
        }
    }
}
