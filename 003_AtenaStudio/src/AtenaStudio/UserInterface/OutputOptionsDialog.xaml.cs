using AtenaStudio.UserInterface;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;
using AtenaStudio.ViewModel;
using RennoVex;
using System.Windows;

namespace AtenaStudio.UserInterface
{
	/// <summary>
	/// Interaction logic for OutputOptionsDialog.xaml
	/// </summary>
	public partial class OutputOptionsDialog : Window
	{
		public OutputOptionsDialog()
		{
			InitializeComponent();

			MainWindow.SetOwnerAndIconOf(this);
			this.DataContext = new OutputOptionsViewModel();
		}
	}
}
