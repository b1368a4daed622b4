using System.Windows;
using System.Windows.Controls;
using TelreZa.Common;
using TelreZa.ObjectModel;
using TelreZa.Preprocessor.Localization;

namespace TelreZa.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for ViewportsGridSettingsControl.xaml
	/// </summary>
	public partial class ViewportsGridSettingsControl : UserControl
	{
		#region Constructors

		/// <summary>
		/// This control has no code-behind logic beyond loading its XAML.
		/// </summary>
		public ViewportsGridSettingsControl()
		{
			InitializeComponent();
		}
		#endregion Constructors
	}
}
