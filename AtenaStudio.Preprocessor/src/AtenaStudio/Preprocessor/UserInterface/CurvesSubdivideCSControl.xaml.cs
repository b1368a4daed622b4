/*
 * Steers keyboard focus through a curve-subdivision panel with three stops: the curve selector,
 * the apply button and, only when the view model's SelectedMethod is NearPoint, a near-point
 * selector with several inner elements. Forward moves cycle near-point selector, curve selector,
 * apply button, and backward moves run that cycle in reverse. Both keep the view model's
 * IsSelectingNearPoint flag matching whether the near-point selector holds focus. After apply or
 * escape, focus goes back to the near-point selector's first element when that method is chosen.
 */
using RennoVex;
using System;
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.ObjectModel;
using CALMENO.GeometryLibrary;
using AtenaStudio.Common;

namespace AtenaStudio.Preprocessor.UserInterface
{
		public partial class CurvesSubdivideCSControl
		{
				public CurvesSubdivideCSControl()
				{
						InitializeComponent();
				}

				public override void FocusNextElement()
				{
						var vm = DataContext as CurvesSubdivideCSViewModel;
						// Inside the near-point selector, its own FocusNextElement steps through
						// its elements; false means it ran past the last one, so focus leaves for
						// the curve selector and the flag is cleared.
						if (selectNearPointName.IsFocusedAnyElement)
						{
								if (!selectNearPointName.FocusNextElement())
								{
										selectCurvesName.Focus();
										vm.IsSelectingNearPoint = false;
								}
						}
						else if (selectCurvesName.IsFocused)
						{
								applyName.Focus();
						}
						else if (applyName.IsFocused)
						{
								// With any other method, forward from the apply button leaves
								// focus where it is.
								if (vm.SelectedMethod == CcSubdivisionMethod_Curves.NearPoint)
								{
										selectNearPointName.FocusFirstElement();
										vm.IsSelectingNearPoint = true;
								}
						}
				}

				public override void FocusPrevElement()
				{
						var vm = DataContext as CurvesSubdivideCSViewModel;
						if (selectNearPointName.IsFocusedAnyElement)
						{
								if (!selectNearPointName.FocusPrevElement())
								{
										applyName.Focus();
										vm.IsSelectingNearPoint = false;
								}
						}
						else if (selectCurvesName.IsFocused)
						{
								// Backward from the curve selector enters the near-point selector
								// at its last element, setting the flag first.
								if (vm.SelectedMethod == CcSubdivisionMethod_Curves.NearPoint)
								{
										vm.IsSelectingNearPoint = true;
										selectNearPointName.FocusLastElement();
								}
						}
						else if (applyName.IsFocused)
						{
								selectCurvesName.Focus();
						}
				}

				protected override void Command_WasApplied(object sender, EventArgs e)
				{
						var vm = DataContext as CurvesSubdivideCSViewModel;
						if (vm.SelectedMethod == CcSubdivisionMethod_Curves.NearPoint)
						{
								selectNearPointName.FocusFirstElement();
						}
				}

				protected override void Command_WasEscaped(object sender, EventArgs e)
				{
						var vm = DataContext as CurvesSubdivideCSViewModel;
						if (vm.SelectedMethod == CcSubdivisionMethod_Curves.NearPoint)
						{
								selectNearPointName.FocusFirstElement();
						}
				}

				protected override TextBox GetFocusedParametricTextBox()
				{
						return selectNearPointName.GetFocusedParametricTextBox();
				}
		}
}
