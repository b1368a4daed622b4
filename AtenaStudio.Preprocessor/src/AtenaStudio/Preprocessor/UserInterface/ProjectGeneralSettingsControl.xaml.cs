/*
 * Code-behind for a user control that only loads its XAML layout and adds no behaviour of its own.
 */
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for ProjectGeneralSettingsControl.xaml
	/// </summary>
	public partial class ProjectGeneralSettingsControl : UserControl
	{
		public ProjectGeneralSettingsControl()
		{
			InitializeComponent();
		}
	}
}
