/*
 * Handles keyboard focus for a boundary-rotation panel: forward and backward steps stay inside the
 * geometry selector until it reports no further element, then focus moves to the apply button.
 * Applying or escaping returns focus to the selector's first element so the next pick starts from
 * the beginning.
 */
using System;
using RennoVex;
using AtenaStudio.Localization;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows;
using AtenaStudio.Common;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for SurfacesBoundaryRotateCSControl.xaml
	/// </summary>
	public partial class SurfacesBoundaryRotateCSControl
	{
		public SurfacesBoundaryRotateCSControl()
		{
			InitializeComponent();
		}

		public override void FocusNextElement()
		{
			// FocusNextElement is attempted only while some selector element is focused; a false
			// result, such as from its last element, hands focus to the apply button.
			if (selectGeometryName.IsFocusedAnyElement && !selectGeometryName.FocusNextElement())
			{
				applyCommandName.Focus();
			}
		}

		public override void FocusPrevElement()
		{
			// The backward path ends on the same apply button as the forward one.
			if (selectGeometryName.IsFocusedAnyElement && !selectGeometryName.FocusPrevElement())
			{
				applyCommandName.Focus();
			}
		}

		/// <summary>
		/// Returns null; no parametric text box is exposed as focused.
		/// </summary>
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
