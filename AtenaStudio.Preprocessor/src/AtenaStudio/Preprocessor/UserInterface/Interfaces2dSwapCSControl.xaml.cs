/*
 * Routes keyboard focus for a swap panel: forward and backward moves step through the geometry
 * selector's elements and fall through to the apply button at either end. Apply and escape both
 * put focus back on the selector's first element.
 */
using System;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Common;
using AtenaStudio.ObjectModel;
using System.Windows;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for Interfaces2dSwapCSControl.xaml
	/// </summary>
	public partial class Interfaces2dSwapCSControl
	{
		public Interfaces2dSwapCSControl()
		{
			InitializeComponent();
		}

		public override void FocusNextElement()
		{
			// When focus is outside the selector, for example on the apply button, this does
			// nothing and focus stays put.
			if (selectGeometryName.IsFocusedAnyElement && !selectGeometryName.FocusNextElement())
			{
				applyCommandName.Focus();
			}
		}

		public override void FocusPrevElement()
		{
			// Stepping backward past the selector's first element also ends on the apply button
			// rather than wrapping inside the selector.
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
