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
			// A new view model per dialog; OnClosed disposes this instance, so each opening gets
			// its own.
			this.DataContext = new OutputOptionsViewModel();
		}

		/// <summary>
		/// The view model listens to the analysis; disposing it on close stops a later output
		/// command from setting the result of this closed dialog.
		/// </summary>
		protected override void OnClosed(System.EventArgs e)
		{
			(this.DataContext as OutputOptionsViewModel)?.Dispose();
			base.OnClosed(e);
		}
	}
}
