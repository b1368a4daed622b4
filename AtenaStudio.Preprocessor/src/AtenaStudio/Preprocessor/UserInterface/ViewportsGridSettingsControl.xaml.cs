/*
 * Hosts the viewport grid settings form; its layout and bindings come entirely from the XAML
 * loaded by InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Common;
using AtenaStudio.ObjectModel;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for ViewportsGridSettingsControl.xaml
	/// </summary>
	public partial class ViewportsGridSettingsControl : UserControl
	{
		#region Constructors

		public ViewportsGridSettingsControl()
		{
			InitializeComponent();
		}
		#endregion Constructors
	}
}
