/*
 * Code-behind for a command settings form that creates NURBS curves through sample points. It
 * routes keyboard focus around a curve name field, a degree field, a sample point selector with
 * its own inner elements, an add button and an apply button. The overrides decide where focus
 * lands after command updates, applies and escapes. A static command event is subscribed on load
 * and removed in Dispose. It sends focus back to the selector's first element whenever the sample
 * point list changes.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class NurbsCurvesThroughSPsCreateCSControl : CommandSettingsBaseControl
    {
        public NurbsCurvesThroughSPsCreateCSControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Subscribes to a static event, which holds a reference to this control until Dispose
        /// removes the handler.
        /// </summary>
        protected override void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            NurbsCurvesThroughSPsCreateCommand.SamplePointsCollectionWasChanged += NurbsCurvesThroughSPsCreateCommand_SamplePointsCollectionWasChanged;
            this.Focus();
            this.selectSamplePointName.FocusFirstElement();
        }

        private void NurbsCurvesThroughSPsCreateCommand_SamplePointsCollectionWasChanged()
        {
            this.selectSamplePointName.FocusFirstElement();
        }

        protected override void Command_WasUpdated(object sender, EventArgs e)
        {
            this.selectSamplePointName.FocusActiveOfFirstElement();
        }

        /// <summary>
        /// Forward order is curve name, degree, each selector element, add button, apply button,
        /// then back to curve name.
        /// </summary>
        public override void FocusNextElement()
        {
            if (this.curveName.IsFocused == true)
            {
                this.degreeName.Focus();
            }
            else if (this.degreeName.IsFocused == true || this.degreeName.IsKeyboardFocused == true)
            {
                this.selectSamplePointName.FocusFirstElement();
            }
            else if (this.selectSamplePointName.IsFocusedAnyElement == true)
            {
                // False from the selector means focus could not move further within it, so focus
                // passes to the add button.
                if (this.selectSamplePointName.FocusNextElement() == false)
                {
                    this.addSamplePointName.Focus();
                }
            }
            else if (this.addSamplePointName.IsFocused == true)
            {
                this.applyCommandName.Focus();
            }
            else if (this.applyCommandName.IsFocused == true)
            {
                this.curveName.Focus();
            }
        }

        /// <summary>
        /// Runs the same cycle backwards; from the add button focus enters the selector at its last
        /// element, and leaving the selector's first element goes to degree.
        /// </summary>
        public override void FocusPrevElement()
        {
            if (this.curveName.IsFocused == true)
            {
                this.applyCommandName.Focus();
            }
            else if (this.selectSamplePointName.IsFocusedAnyElement == true)
            {
                if (this.selectSamplePointName.FocusPrevElement() == false)
                {
                    this.degreeName.Focus();
                }
            }
            else if (this.degreeName.IsFocused == true)
            {
                this.curveName.Focus();
            }
            else if (this.addSamplePointName.IsFocused == true)
            {
                this.selectSamplePointName.FocusLastElement();
            }
            else if (this.applyCommandName.IsFocused == true)
            {
                this.addSamplePointName.Focus();
            }
        }

        /// <summary>
        /// The lookup is delegated entirely to the sample point selector.
        /// </summary>
        protected override TextBox GetFocusedParametricTextBox()
        {
            return this.selectSamplePointName.GetFocusedParametricTextBox();
        }

        /// <summary>
        /// After the command is applied or escaped, focus returns to the curve name field to start
        /// the next entry.
        /// </summary>
        protected override void Command_WasApplied(object sender, EventArgs e)
        {
            this.curveName.Focus();
        }

        protected override void Command_WasEscaped(object sender, EventArgs e)
        {
            this.curveName.Focus();
        }

        public override void Dispose()
        {
            NurbsCurvesThroughSPsCreateCommand.SamplePointsCollectionWasChanged -= NurbsCurvesThroughSPsCreateCommand_SamplePointsCollectionWasChanged;
            this.selectSamplePointName.Dispose();
            base.Dispose();
        }
    }
}
