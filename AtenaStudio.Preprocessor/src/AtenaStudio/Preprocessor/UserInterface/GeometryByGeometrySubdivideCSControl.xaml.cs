/*
 * Code-behind that only loads the panel's XAML layout; its focus-navigation overrides and its
 * apply and escape handlers are all empty, so none of them moves focus.
 */
using System;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Common;
using System.Windows;
using AtenaStudio.ObjectModel;

namespace AtenaStudio.Preprocessor.UserInterface
{
		/// <summary>
		/// Interaction logic for GeometryByGeometrySubdivideCSControl.xaml
		/// </summary>
		public partial class GeometryByGeometrySubdivideCSControl
		{
				public GeometryByGeometrySubdivideCSControl()
				{
						InitializeComponent();
				}

				public override void FocusNextElement()
				{
				}

				public override void FocusPrevElement()
				{
				}

				protected override void Command_WasApplied(object sender, EventArgs e)
				{
				}

				protected override void Command_WasEscaped(object sender, EventArgs e)
				{
				}

				/// <summary>
				/// Returns null, so no parametric text box is ever reported as the focused one.
				/// </summary>
				protected override TextBox GetFocusedParametricTextBox()
				{
						return null;
				}
		}
}
