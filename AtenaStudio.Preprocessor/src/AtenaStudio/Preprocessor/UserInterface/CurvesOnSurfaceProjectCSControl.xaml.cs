/*
 * Code-behind for a command panel that only loads its XAML layout; every focus and command hook it
 * overrides is left empty, so Tab navigation, apply and escape move no focus here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Common;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.UserInterface
{
		/// <summary>
		/// Interaction logic for CurvesOnSurfaceProjectCSControl.xaml
		/// </summary>
		public partial class CurvesOnSurfaceProjectCSControl
		{
				public CurvesOnSurfaceProjectCSControl()
				{
						InitializeComponent();
				}


				public override void FocusNextElement()
				{
				}

				public override void FocusPrevElement()
				{
				}

				/// <summary>
				/// Returns null, so this panel never reports a focused parametric text box.
				/// </summary>
				protected override TextBox GetFocusedParametricTextBox()
				{
						return null;
				}

				protected override void Command_WasApplied(object sender, EventArgs e)
				{
				}

				protected override void Command_WasEscaped(object sender, EventArgs e)
				{
				}
		}
}
