/*
 * Keeps keyboard focus in the line-creation settings panel in step with the line-creation command
 * and its view model. There are three alternative end-point input groups, and the Method value
 * picks which one is live: selectEndPointName, selectVectorName or distanceDirectionName. Every
 * focus switch, next/previous step and focused-text-box lookup branches on Method in that same
 * way. Forward order runs lineName, the start-point group, the live end group, applyCommandName,
 * then wraps to lineName. Crossing between the start and end groups also sets the view model's
 * IsPlacingStartPoint or IsPlacingEndPoint flag. Handlers for the command's two static placing
 * events are attached on load and detached in Dispose.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.ObjectModel;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// A 'CommandSettings' panel for the Lines creating.
    /// </summary>
    public partial class LinesCreateCSControl : CommandSettingsBaseControl
    {
        #region Events handlers.

        /// <summary>
        /// Called when the LinesCreateCommand raise the StartPointPlacingWasStarted.
        /// </summary>
        /// <param name="sender">Instance of event source.</param>
        /// <param name="e">A System.EventArgs that contains no event data.</param>
        private void LinesCreateCommand_StartPointPlacingWasStarted(object sender, System.EventArgs e)
        {
            // The start-point group takes focus at its first element whenever start placing
            // begins, whatever the Method.
            selectStartPointName.FocusFirstElement();
        }

        /// <summary>
        /// Called when the LinesCreateCommand raise the EndPointPlacingWasStarted.
        /// </summary>
        /// <param name="sender">Instance of event source.</param>
        /// <param name="e">A System.EventArgs that contains no event data.</param>
        private void LinesCreateCommand_EndPointPlacingWasStarted(object sender, System.EventArgs e)
        {
            // Only the end group that matches the current Method gets focus. For a Method value
            // none of the cases name, nothing is focused.
            switch (LinesCreateCommand.Instance.Method)
            {
                case LinesCreateMethods.StartAndEndPoint:
                    selectEndPointName.FocusFirstElement();
                    break;

                case LinesCreateMethods.StartAndVector:
                    selectVectorName.FocusFirstElement();
                    break;

                case LinesCreateMethods.StartPointAndDistanceDirection:
                    distanceDirectionName.FocusFirstElement();
                    break;
            }
        }

        #endregion Events handlers.
        #region Constructors.

        /// <summary>
        /// Initializes a new instance of the <see cref="LinesCreateCSControl"/> class.
        /// </summary>
        public LinesCreateCSControl()
        {
            InitializeComponent();
        }

        #endregion Constructors.
        #region Methods.


        /// <summary>
        /// Called just after the control is loaded.
        /// </summary>
        /// <param name="sender">Instance of event source.</param>
        /// <param name="e">The System.Windows.RoutedEventArgs that contains the event data.</param>
        protected override void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // These events are static on LinesCreateCommand, so the type itself holds a reference
            // to this control until Dispose removes both handlers. Until then the control keeps
            // reacting to placing events and stays reachable.
            LinesCreateCommand.StartPointPlacingWasStarted += LinesCreateCommand_StartPointPlacingWasStarted;
            LinesCreateCommand.EndPointPlacingWasStarted += LinesCreateCommand_EndPointPlacingWasStarted;

            // The panel is focused first, then the first start-point input, so a freshly loaded
            // panel starts at the start point.
            Focus();
            selectStartPointName.FocusFirstElement();
        }

        /// <summary>
        /// Called when the Command raise the WasUpdated.
        /// </summary>
        /// <param name="sender">Instance of event source.</param>
        /// <param name="e">A System.EventArgs that contains no event data.</param>
        protected override void Command_WasUpdated(object sender, System.EventArgs e)
        {
            // The phase is read from the command singleton, not from the view model. Every phase
            // other than PlacingStartPoint treats the end group for the current Method as active.
            if (LinesCreateCommand.Instance.LinesCreatePhase == Enums.LinesCreatePhases.PlacingStartPoint)
            {
                selectStartPointName.FocusActiveOfFirstElement();
            }
            else
            {
                switch (LinesCreateCommand.Instance.Method)
                {
                    case LinesCreateMethods.StartAndEndPoint:
                        selectEndPointName.FocusActiveOfFirstElement();
                        break;

                    case LinesCreateMethods.StartAndVector:
                        selectVectorName.FocusActiveOfFirstElement();
                        break;

                    case LinesCreateMethods.StartPointAndDistanceDirection:
                        distanceDirectionName.FocusActiveOfFirstElement();
                        break;
                }
            }
        }
        #region IParametric elements.

        /// <summary>
        /// Gets focused ParametricTextBox.
        /// </summary>
        /// <returns>The focused ParametricTextBox. Otherwise return null</returns>
        protected override TextBox GetFocusedParametricTextBox()
        {
            // Null is returned when DataContext is missing or is not a LinesCreateCSViewModel, and
            // also for a Method value that no case handles.
            LinesCreateCSViewModel viewModel = DataContext as LinesCreateCSViewModel;
            if (viewModel == null)
            {
                return null;
            }
            // While the start point is being placed, only the start-point group is asked,
            // regardless of Method.
            if (viewModel.IsPlacingStartPoint)
            {
                return selectStartPointName.GetFocusedParametricTextBox();
            }

            switch (viewModel.Method)
            {
                case LinesCreateMethods.StartAndEndPoint:
                    return selectEndPointName.GetFocusedParametricTextBox();

                case LinesCreateMethods.StartAndVector:
                    return selectVectorName.GetFocusedParametricTextBox();

                case LinesCreateMethods.StartPointAndDistanceDirection:
                    return distanceDirectionName.GetFocusedParametricTextBox();
            }

            return null;
        }

        /// <summary>
        /// Focuses element of control which is next in tab order.
        /// </summary>
        public override void FocusNextElement()
        {
            // The view model flags change as focus crosses from one group to the next, so the
            // placing phase follows the keyboard.
            LinesCreateCSViewModel viewModel = DataContext as LinesCreateCSViewModel;

            if (lineName.IsFocused)
            {
                // Entering the start group from the name box puts the view model back into
                // start-point placing.
                viewModel.IsPlacingStartPoint = true;
                selectStartPointName.FocusFirstElement();
            }
            else if (selectStartPointName.IsFocusedAnyElement)
            {
                // A false result is treated as having stepped past the group's last element. Focus
                // then crosses into the end group, and the phase switches to end-point placing.
                // Example: with StartAndVector and focus on the last start-point input, focus
                // moves to the first input of selectVectorName.
                if (!selectStartPointName.FocusNextElement())
                {
                    viewModel.IsPlacingEndPoint = true;
                    switch (viewModel.Method)
                    {
                        case LinesCreateMethods.StartAndEndPoint:
                            selectEndPointName.FocusFirstElement();
                            break;

                        case LinesCreateMethods.StartAndVector:
                            selectVectorName.FocusFirstElement();
                            break;

                        case LinesCreateMethods.StartPointAndDistanceDirection:
                            distanceDirectionName.FocusFirstElement();
                            break;

                    }
                }
            }
            else // defining of end point is started
            {
                // isCurrentFocused records whether focus is inside the Method's end group at all.
                // nextElementSucceed records whether that group could move forward within itself.
                bool isCurrentFocused = false;
                bool nextElementSucceed = false;
                switch (viewModel.Method)
                {
                    case LinesCreateMethods.StartAndEndPoint:
                        isCurrentFocused = selectEndPointName.IsFocusedAnyElement;
                        if (isCurrentFocused)
                        {
                            nextElementSucceed = selectEndPointName.FocusNextElement();
                        }
                        break;

                    case LinesCreateMethods.StartAndVector:
                        isCurrentFocused = selectVectorName.IsFocusedAnyElement;
                        if (isCurrentFocused)
                        {
                            nextElementSucceed = selectVectorName.FocusNextElement();
                        }
                        break;

                    case LinesCreateMethods.StartPointAndDistanceDirection:
                        isCurrentFocused = distanceDirectionName.IsFocusedAnyElement;
                        if (isCurrentFocused)
                        {
                            nextElementSucceed = distanceDirectionName.FocusNextElement();
                        }
                        break;
                }

                // Focus outside the end group is acted on only when it rests on applyCommandName.
                // In that case it wraps to the name box and restarts start-point placing; any
                // other position is left unchanged.
                if (!isCurrentFocused)
                {
                    if (applyCommandName.IsFocused)
                    {
                        viewModel.IsPlacingStartPoint = true;
                        lineName.Focus();
                    }
                }
                else if (!nextElementSucceed)
                {
                    // Stepping past the end group's last element lands on the apply button, and
                    // the placing flags stay as they were.
                    applyCommandName.Focus();
                }
            }
        }

        /// <summary>
        /// Focuses element of control which is prev in tab order.
        /// </summary>
        public override void FocusPrevElement()
        {
            // Reverse order mirrors FocusNextElement. The name box goes back to applyCommandName,
            // the start group to the name box, the end group to the last start-point input, and
            // the apply button to the end group's last element.
            LinesCreateCSViewModel viewModel = DataContext as LinesCreateCSViewModel;

            if (lineName.IsFocused)
            {
                // Stepping back from the name box wraps round to the apply button without touching
                // the placing flags.
                applyCommandName.Focus();
            }
            else if (selectStartPointName.IsFocusedAnyElement)
            {
                // Leaving the start group backwards reaches the name box, and the view model flags
                // are not changed.
                if (!selectStartPointName.FocusPrevElement())
                {
                    lineName.Focus();
                }
            }
            else
            {
                // Same bookkeeping as in FocusNextElement: whether focus is in the Method's end
                // group, and whether it could step back inside it.
                bool isCurrentFocused = false;
                bool prevElementSucceed = false;
                switch (viewModel.Method)
                {
                    case LinesCreateMethods.StartAndEndPoint:
                        isCurrentFocused = selectEndPointName.IsFocusedAnyElement;
                        if (isCurrentFocused)
                        {
                            prevElementSucceed = selectEndPointName.FocusPrevElement();
                        }
                        break;

                    case LinesCreateMethods.StartAndVector:
                        isCurrentFocused = selectVectorName.IsFocusedAnyElement;
                        if (isCurrentFocused)
                        {
                            prevElementSucceed = selectVectorName.FocusPrevElement();
                        }
                        break;

                    case LinesCreateMethods.StartPointAndDistanceDirection:
                        isCurrentFocused = distanceDirectionName.IsFocusedAnyElement;
                        if (isCurrentFocused)
                        {
                            prevElementSucceed = distanceDirectionName.FocusPrevElement();
                        }
                        break;
                }

                if (!isCurrentFocused)
                {
                    if (applyCommandName.IsFocused)
                    {
                        // From the apply button, focus re-enters the end group at its last
                        // element, and the view model switches to end-point placing to match.
                        viewModel.IsPlacingEndPoint = true;
                        switch (viewModel.Method)
                        {
                            case LinesCreateMethods.StartAndEndPoint:
                                selectEndPointName.FocusLastElement();
                                break;

                            case LinesCreateMethods.StartAndVector:
                                selectVectorName.FocusLastElement();
                                break;

                            case LinesCreateMethods.StartPointAndDistanceDirection:
                                distanceDirectionName.FocusLastElement();
                                break;
                        }
                    }
                }
                else if (!prevElementSucceed)
                {
                    // Stepping back past the end group's first element returns to start-point
                    // placing and to the last start-point input. Example: with StartAndEndPoint
                    // and focus on the first end-point input, focus moves to the start group's
                    // final input.
                    viewModel.IsPlacingStartPoint = true;
                    selectStartPointName.FocusLastElement();
                }
            }
        }

        #endregion IParametric elements.
        #region Basic CommandsSettings handlers.

        /// <summary>
        /// Called when the Command raise the WasApplied.
        /// </summary>
        /// <param name="sender">Instance of event source.</param>
        /// <param name="e">A System.EventArgs that contains no event data.</param>
        protected override void Command_WasApplied(object sender, System.EventArgs e)
        {
            // A missing DataContext, or one of another type, leaves focus where it was.
            LinesCreateCSViewModel viewModel = DataContext as LinesCreateCSViewModel;

            if (viewModel == null)
            {
                return;
            }
            // After an apply, focus goes to the first element of the Method's end group and skips
            // the start-point group.
            switch (viewModel.Method)
            {
                case LinesCreateMethods.StartAndEndPoint:
                    selectEndPointName.FocusFirstElement();
                    break;

                case LinesCreateMethods.StartAndVector:
                    selectVectorName.FocusFirstElement();
                    break;

                case LinesCreateMethods.StartPointAndDistanceDirection:
                    distanceDirectionName.FocusFirstElement();
                    break;
            }
        }

        /// <summary>
        /// Called when the Command raise the WasEscaped.
        /// </summary>
        /// <param name="sender">Instance of event source.</param>
        /// <param name="e">A System.EventArgs that contains no event data.</param>
        protected override void Command_WasEscaped(object sender, System.EventArgs e)
        {
            // Focus is reset only while the view model is placing the start point. During
            // end-point placing, an escape leaves focus alone.
            if ((DataContext as LinesCreateCSViewModel).IsPlacingStartPoint)
            {
                selectStartPointName.FocusFirstElement();
            }
        }

        #endregion Basic CommandsSettings handlers.

        /// <summary>
        /// Releases all resources taken by this instance.
        /// </summary>
        public override void Dispose()
        {
            // Detaches the handlers added in UserControl_Loaded, so the static events on
            // LinesCreateCommand stop referring to this control.
            LinesCreateCommand.StartPointPlacingWasStarted -= LinesCreateCommand_StartPointPlacingWasStarted;
            LinesCreateCommand.EndPointPlacingWasStarted -= LinesCreateCommand_EndPointPlacingWasStarted;


            // All four input groups are disposed, including those the current Method does not use,
            // before the base class releases its own resources.
            selectStartPointName.Dispose();
            selectEndPointName.Dispose();
            selectVectorName.Dispose();
            distanceDirectionName.Dispose();

            base.Dispose();
        }

        #endregion Methods.

    }
}
