/*
 * Settings panel for the point-creation command, combining a point name box, a PointPlaceTemplate2
 * for the coordinates, and an apply button. Focus moves in a cycle: name, coordinate boxes, apply,
 * then back to name, and in reverse for backward moves. A false return from the template marks
 * when focus leaves it. On load the X box gets focus, after a command update the last active
 * coordinate box does, and after apply the name box does.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for PointsCreateCSControl.xaml
    /// </summary>
    public partial class PointsCreateCSControl : CommandSettingsBaseControl
    {
        #region Constructor

        public PointsCreateCSControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        protected override void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus();
            selectPointName.FocusFirstElement();
        }
        protected override void Command_WasUpdated(object sender, EventArgs e)
        {
            selectPointName.FocusActiveOfFirstElement();
        }
        public override void FocusNextElement()
        {
            if (pointName.IsFocused)
            {
                // FocusFirstElement leaves focus where it is when X is locked.
                selectPointName.FocusFirstElement();
                return;
            }

            if (selectPointName.IsFocusedAnyElement)
            {
                if (!selectPointName.FocusNextElement())
                {
                    applyCommandName.Focus();
                    return;
                }
            }
            else if (applyCommandName.IsFocused)
            {
                pointName.Focus();
            }
        }
        public override void FocusPrevElement()
        {
            if (pointName.IsFocused)
            {
                applyCommandName.Focus();
                return;
            }

            if (selectPointName.IsFocusedAnyElement)
            {
                if (!selectPointName.FocusPrevElement())
                {
                    pointName.Focus();
                    return;
                }
            }
            else if (applyCommandName.IsFocused)
            {
                selectPointName.FocusLastElement();
            }
        }
        protected override void Command_WasApplied(object sender, EventArgs e)
        {
            pointName.Focus();
        }
        protected override void Command_WasEscaped(object sender, EventArgs e) { }

        protected override TextBox GetFocusedParametricTextBox()
        {
            return this.selectPointName.GetFocusedParametricTextBox();
        }
        /// <summary>
        /// Disposes the coordinate template, which detaches its focus handlers, then runs the base
        /// cleanup.
        /// </summary>
        public override void Dispose()
        {
            selectPointName.Dispose();
            base.Dispose();
        }
        #endregion
    }
}
