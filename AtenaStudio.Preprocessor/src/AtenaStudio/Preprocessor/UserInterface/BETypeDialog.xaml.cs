/*
 * Code-behind for a dialog window that loads its XAML layout and then passes itself to
 * MainWindow.SetOwnerAndIconOf; it holds no other logic.
 */
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for BETypeDialog.xaml
	/// </summary>
	public partial class BETypeDialog : Window
	{
		public BETypeDialog()
		{
			InitializeComponent();
			MainWindow.SetOwnerAndIconOf( this );
		}
	}
}
