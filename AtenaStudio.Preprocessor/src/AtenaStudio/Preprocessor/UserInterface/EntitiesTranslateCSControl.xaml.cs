/*
 * Keeps keyboard focus in the translate-entities settings panel in step with the command's phase
 * and chosen method. The order is geometry selection, then a start-point, vector or
 * distance/direction group picked by the method, then the end point (start-and-end-point method
 * only), then the apply button, and back to geometry. Child groups report whether they could move
 * focus within themselves, and only when they cannot does this control jump to another group and
 * set the matching selecting flag on the view model. Static command events subscribed on load move
 * focus when a locating phase starts, and Dispose removes those handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class EntitiesTranslateCSControl : CommandSettingsBaseControl
    {
        #region Constructors
        public EntitiesTranslateCSControl()
        {
            InitializeComponent();
        }
        #endregion //Constructors

        #region Methods
        /// <summary>
        /// The command events are static, so the subscribed handlers keep this control reachable
        /// until Dispose removes them; after subscribing, focus starts on the first geometry
        /// selector.
        /// </summary>
        protected override void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            EntitiesTranslateCommand.StartPointLocatingWasStarted += EntitiesTranslateCommand_StartPointLocatingWasStarted;
            EntitiesTranslateCommand.EndPointLocatingWasStarted += EntitiesTranslateCommand_EndPointLocatingWasStarted;

            Focus();
            selectGeometryName.FocusFirstElement();
        }

        /// <summary>
        /// On each command update, refocuses the active element of the group that matches the
        /// current phase, with the method choosing which start group; in any other phase focus is
        /// left as it is.
        /// </summary>
        protected override void Command_WasUpdated(object sender, EventArgs e)
        {
            var method = EntitiesTranslateCommand.Instance.Method;

            if (EntitiesTranslateCommand.Instance.TranslationPhase == EntitiesTranslatePhases.LocatingStartPoint)
            {
                if (method == EntitiesTranslateMethods.StartAndEndPoint)
                {
                    selectStartPointName.FocusActiveOfFirstElement();
                }
                else if (method == EntitiesTranslateMethods.TranslationVector)
                {
                    selectVectorName.FocusActiveOfFirstElement();
                }
                else if (method == EntitiesTranslateMethods.DistanceDirection)
                {
                    distanceDirectionName.FocusActiveOfFirstElement();
                }
                else
                {
                    // Method values other than the three handled here raise
                    // NotImplementedException, so a new method needs its own branch here, in the
                    // start-point handler and in FocusNextElement.
                    throw new NotImplementedException();
                }
            }
            else if(EntitiesTranslateCommand.Instance.TranslationPhase == EntitiesTranslatePhases.LocatingEndPoint)
            {
                // Only the start-and-end-point method reaches this phase through this control's
                // navigation, so the end-point group needs no method switch.
                selectEndPointName.FocusActiveOfFirstElement();
            }
        }

        private void EntitiesTranslateCommand_EndPointLocatingWasStarted(object sender, EventArgs e)
        {
            selectEndPointName.FocusFirstElement();
        }

        /// <summary>
        /// Runs when the command starts locating the start point and moves focus to the first
        /// element of the group the current method uses.
        /// </summary>
        private void EntitiesTranslateCommand_StartPointLocatingWasStarted(object sender, EventArgs e)
        {
            var method = EntitiesTranslateCommand.Instance.Method;
            if (method == EntitiesTranslateMethods.StartAndEndPoint)
            {
                selectStartPointName.FocusFirstElement();
            }
            else if (method == EntitiesTranslateMethods.TranslationVector)
            {
                selectVectorName.FocusFirstElement();
            }
            else if (method == EntitiesTranslateMethods.DistanceDirection)
            {
                distanceDirectionName.FocusFirstElement();
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Moves focus forward and wraps around. Each group's FocusNextElement returns false once
        /// it is already on its last element, and only then does focus leave the group. For
        /// example, with the start-and-end-point method, tabbing past the last start-point field
        /// moves to the end point only if CanSelectEndPoint is true; otherwise focus stays put. The
        /// vector and distance groups have no end-point step, so leaving them goes straight to the
        /// apply button.
        /// </summary>
        public override void FocusNextElement()
        {
            var vm = DataContext as EntitiesTranslateCSViewModel;
            var method = EntitiesTranslateCommand.Instance.Method;

            if (selectGeometryName.IsFocusedAnyElement)
            {
                // Short-circuit order matters: the group is first asked to advance internally, and
                // the view model gate is checked only when that fails.
                if (!selectGeometryName.FocusNextElement() && vm.CanSelectStartPoint)
                {
                    vm.IsSelectingStartPoint = true;
                    if (method == EntitiesTranslateMethods.StartAndEndPoint)
                    {
                        selectStartPointName.FocusFirstElement();
                    }
                    else if (method == EntitiesTranslateMethods.TranslationVector)
                    {
                        selectVectorName.FocusFirstElement();
                    }
                    else if (method == EntitiesTranslateMethods.DistanceDirection)
                    {
                        distanceDirectionName.FocusFirstElement();
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                }
            }
            else if(selectStartPointName.IsFocusedAnyElement 
                    || selectVectorName.IsFocusedAnyElement 
                    || distanceDirectionName.IsFocusedAnyElement)
            {
                // The branch is chosen by the command's method, not by which of the three groups
                // holds focus.
                if (method == EntitiesTranslateMethods.StartAndEndPoint)
                {
                    if(!selectStartPointName.FocusNextElement() && vm.CanSelectEndPoint)
                    {
                        vm.IsSelectingEndPoint = true;
                        selectEndPointName.FocusFirstElement();
                    }
                }
                else if (method == EntitiesTranslateMethods.TranslationVector)
                {
                    if(!selectVectorName.FocusNextElement())
                    {
                        applyCommandName.Focus();
                    }
                }
                else if (method == EntitiesTranslateMethods.DistanceDirection)
                {
                    if(!distanceDirectionName.FocusNextElement())
                    {
                        applyCommandName.Focus();
                    }
                }
            }
            else if(selectEndPointName.IsFocusedAnyElement)
            {
                if(!selectEndPointName.FocusNextElement())
                {
                    applyCommandName.Focus();
                }
            }
            else if(applyCommandName.IsFocused)
            {
                // Wrapping from apply back to geometry also switches the view model into geometry
                // selection mode.
                vm.IsSelectingGeometry = true;
                selectGeometryName.FocusFirstElement();
            }
        }
        
        /// <summary>
        /// Mirrors FocusNextElement backwards. From the first geometry element it wraps to apply.
        /// Leaving any start group returns to the last geometry element. Leaving the end point goes
        /// back to the start point only when CanSelectStartPoint is true. Moving back from apply is
        /// gated by CanSelectEndPoint for every method.
        /// </summary>
        public override void FocusPrevElement()
        {
            var vm = DataContext as EntitiesTranslateCSViewModel;
            var method = EntitiesTranslateCommand.Instance.Method;

            if (selectGeometryName.IsFocusedAnyElement)
            {
                if(!selectGeometryName.FocusPrevElement())
                {
                    applyCommandName.Focus();
                }
            }
            else if (selectStartPointName.IsFocusedAnyElement 
                    || selectVectorName.IsFocusedAnyElement 
                    || distanceDirectionName.IsFocusedAnyElement)
            {
                if (method == EntitiesTranslateMethods.StartAndEndPoint)
                {
                    if (!selectStartPointName.FocusPrevElement())
                    {
                        vm.IsSelectingGeometry = true;
                        selectGeometryName.FocusLastElement();
                    }
                }
                else if (method == EntitiesTranslateMethods.TranslationVector)
                {
                    if (!selectVectorName.FocusPrevElement())
                    {
                        vm.IsSelectingGeometry = true;
                        selectGeometryName.FocusLastElement();
                    }
                }
                else if (method == EntitiesTranslateMethods.DistanceDirection)
                {
                    if(!distanceDirectionName.FocusPrevElement())
                    {
                        vm.IsSelectingGeometry = true;
                        selectGeometryName.FocusLastElement();
                    }
                }
            }
            else if(selectEndPointName.IsFocusedAnyElement)
            {
                if(!selectEndPointName.FocusPrevElement() && vm.CanSelectStartPoint)
                {
                    vm.IsSelectingStartPoint = true;
                    selectStartPointName.FocusLastElement();
                }
            }
            else if(applyCommandName.IsFocused && vm.CanSelectEndPoint)
            {
                if (method == EntitiesTranslateMethods.StartAndEndPoint)
                {
                    vm.IsSelectingEndPoint = true;
                    selectEndPointName.FocusLastElement();
                }
                else if (method == EntitiesTranslateMethods.TranslationVector 
                        || method == EntitiesTranslateMethods.DistanceDirection)
                {
                    // Vector and distance/direction share the start-point selecting flag, because
                    // for them that group is the only locating step.
                    vm.IsSelectingStartPoint = true;
                    if(method == EntitiesTranslateMethods.TranslationVector)
                    {
                        selectVectorName.FocusLastElement();
                    }
                    else if(method == EntitiesTranslateMethods.DistanceDirection)
                    {
                        distanceDirectionName.FocusLastElement();
                    }
                 }
            }
        }

        /// <summary>
        /// Returns the first focused parametric text box, checking the groups in this order; the
        /// geometry group is not consulted.
        /// </summary>
        protected override TextBox GetFocusedParametricTextBox()
        {
            return
                    selectStartPointName.GetFocusedParametricTextBox()
                    ?? distanceDirectionName.GetFocusedParametricTextBox()
                    ?? selectVectorName.GetFocusedParametricTextBox()
                    ?? selectEndPointName.GetFocusedParametricTextBox();
        }

        /// <summary>
        /// After a translation is applied, focus returns to the first geometry selector so the next
        /// selection can begin.
        /// </summary>
        protected override void Command_WasApplied(object sender, EventArgs e)
        {
            selectGeometryName.FocusFirstElement();
        }

        /// <summary>
        /// On escape, refocuses the first element of whichever group the view model flags as
        /// active, checking the start-point flag before geometry; if neither flag is set, focus is
        /// untouched.
        /// </summary>
        protected override void Command_WasEscaped(object sender, EventArgs e)
        {
            var vm = DataContext as EntitiesTranslateCSViewModel;
            var method = EntitiesTranslateCommand.Instance.Method;

            if (vm.IsSelectingStartPoint)
            {
                if (method == EntitiesTranslateMethods.StartAndEndPoint)
                {
                    selectStartPointName.FocusFirstElement();
                }
                else if (method == EntitiesTranslateMethods.DistanceDirection)
                {
                    distanceDirectionName.FocusFirstElement();
                }
                else if (method == EntitiesTranslateMethods.TranslationVector)
                {
                    selectVectorName.FocusFirstElement();
                }
            }
            else if (vm.IsSelectingGeometry)
            {
                selectGeometryName.FocusFirstElement();
            }
        }

        /// <summary>
        /// Mirrors the toggle onto the popup; GetValueOrDefault treats an indeterminate (null)
        /// state as unchecked, so the popup closes.
        /// </summary>
        private void ShowCopySettingsButton_Click(object sender, RoutedEventArgs e)
        {
            if (copySettingsToggleButton.IsChecked.GetValueOrDefault())
            {
                copySettingsPopup.IsOpen = true;
            }
            else
            {
                copySettingsPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Unchecks the toggle whenever the popup closes, so the next click on the toggle opens it
        /// again.
        /// </summary>
        private void copySettingsPopup_Closed(object sender, EventArgs e)
        {
            copySettingsToggleButton.IsChecked = false;
        }

        /// <summary>
        /// Unsubscribes the static handlers before disposing the point, vector and direction groups
        /// and then the base control.
        /// </summary>
        public override void Dispose()
        {
            EntitiesTranslateCommand.StartPointLocatingWasStarted -= EntitiesTranslateCommand_StartPointLocatingWasStarted;
            EntitiesTranslateCommand.EndPointLocatingWasStarted -= EntitiesTranslateCommand_EndPointLocatingWasStarted;

            selectStartPointName.Dispose();
            selectEndPointName.Dispose();
            selectVectorName.Dispose();
            distanceDirectionName.Dispose();
            base.Dispose();
        }
        #endregion //Methods
    }
}
