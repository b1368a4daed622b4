using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for RETypeDialog.xaml
	/// </summary>
	public partial class RETypeDialog : Window
	{
		public RETypeDialog()
		{
			InitializeComponent();
			// Same owner and icon setup as BETypeDialog.
			MainWindow.SetOwnerAndIconOf( this );
		}
	}
}
