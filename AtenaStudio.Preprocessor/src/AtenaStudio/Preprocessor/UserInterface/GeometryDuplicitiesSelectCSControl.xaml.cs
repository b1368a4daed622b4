/*
 * A UserControl whose code-behind does nothing beyond loading its XAML layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for GeometryDuplicitiesSelectCSControl.xaml
	/// </summary>
	public partial class GeometryDuplicitiesSelectCSControl : UserControl
	{
		public GeometryDuplicitiesSelectCSControl()
		{
			InitializeComponent();
		}
	}
}
