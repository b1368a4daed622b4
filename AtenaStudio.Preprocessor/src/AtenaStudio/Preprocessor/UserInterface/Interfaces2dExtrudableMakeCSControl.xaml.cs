/*
 * Keeps keyboard focus inside a panel's geometry selector while the selector can still advance,
 * then passes it to the apply button. Applying or escaping the command resets focus to the
 * selector's first element, ready for the next selection.
 */
using AtenaStudio.Common;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
		public partial class Interfaces2dExtrudableMakeCSControl
		{
				public Interfaces2dExtrudableMakeCSControl()
				{
						InitializeComponent();
				}

				public override void FocusNextElement()
				{
						// The selector reports false when no element remains after the focused
						// one; only then does the apply button get focus, and only if focus was
						// inside the selector.
						if (selectGeometryName.IsFocusedAnyElement && !selectGeometryName.FocusNextElement())
						{
								applyCommandName.Focus();
						}
				}

				public override void FocusPrevElement()
				{
						if (selectGeometryName.IsFocusedAnyElement && !selectGeometryName.FocusPrevElement())
						{
								applyCommandName.Focus();
						}
				}

				protected override TextBox GetFocusedParametricTextBox()
				{
						return null;
				}

				/// <summary>
				/// Reset to the first selector element after the command runs.
				/// </summary>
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
