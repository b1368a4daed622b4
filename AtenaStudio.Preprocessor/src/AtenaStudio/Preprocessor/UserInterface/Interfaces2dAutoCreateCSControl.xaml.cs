/*
 * A UserControl whose only behavior is loading its XAML layout when it is constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for Interfaces2dAutoCreateCSControl.xaml
	/// </summary>
	public partial class Interfaces2dAutoCreateCSControl : UserControl
	{
		public Interfaces2dAutoCreateCSControl()
		{
			InitializeComponent();
		}
	}
}
