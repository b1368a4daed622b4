/*
 * Routes keyboard focus for a swap panel in the same way as its 2D counterpart: the geometry
 * selector handles steps among its own elements and hands focus to the apply button when it runs
 * out in either direction. Apply and escape both send focus back to the selector's first element.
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
	/// Interaction logic for Interfaces3dSwapCSControl.xaml
	/// </summary>
	public partial class Interfaces3dSwapCSControl
	{
		public Interfaces3dSwapCSControl()
		{
			InitializeComponent();
		}

		public override void FocusNextElement()
		{
			// The short-circuit matters: FocusNextElement is only called while the selector
			// already holds focus, so pressing forward from the apply button changes nothing.
			if (selectGeometryName.IsFocusedAnyElement && !selectGeometryName.FocusNextElement())
			{
				applyCommandName.Focus();
			}
		}

		public override void FocusPrevElement()
		{
			// Running out backward also ends on the apply button.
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
