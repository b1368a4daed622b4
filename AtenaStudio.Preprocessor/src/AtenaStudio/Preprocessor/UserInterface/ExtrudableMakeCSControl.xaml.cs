/*
 * Moves keyboard focus inside an extrusion panel's geometry selector and, once the selector
 * reports it has no further element, onto the apply button. Apply and escape both return focus to
 * the selector's first element.
 */
using AtenaStudio.Common;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
		public partial class ExtrudableMakeCSControl
		{
				public ExtrudableMakeCSControl()
				{
						InitializeComponent();
				}

				public override void FocusNextElement()
				{
						// For example, with the selector's last element focused, FocusNextElement
						// returns false and the apply button takes focus; outside the selector
						// nothing happens.
						if (selectGeometryName.IsFocusedAnyElement && !selectGeometryName.FocusNextElement())
						{
								applyCommandName.Focus();
						}
				}

				public override void FocusPrevElement()
				{
						// Running off the selector backward also lands on the apply button, the
						// same target as forward.
						if (selectGeometryName.IsFocusedAnyElement && !selectGeometryName.FocusPrevElement())
						{
								applyCommandName.Focus();
						}
				}

				protected override TextBox GetFocusedParametricTextBox()
				{
						return null;
				}

				protected override void Command_WasApplied(object sender, EventArgs e)
				{
						selectGeometryName.FocusFirstElement();
				}

				protected override void Command_WasEscaped(object sender, EventArgs e)
				{
						selectGeometryName.FocusFirstElement();
				}
		}
}
