/*
 * Code-behind that only loads its XAML layout; unlike the neighbouring panels it overrides no
 * focus or command hooks, so whatever its base class does for them applies unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using RennoVex;
using AtenaStudio.Localization;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.ViewModel;
using GShark.Geometry;
using CALMENO.GeometryLibrary;
using AtenaStudio.Common;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for HoleInSolidCreateCSControl.xaml
	/// </summary>
	public partial class HoleInSolidCreateCSControl
	{
		public HoleInSolidCreateCSControl()
		{
			InitializeComponent();
		}
	}
}
