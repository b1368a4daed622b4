using System.Windows.Controls;

namespace AtenaStudio.UserInterface
{
	/// <summary>
	/// Interaction logic for MonitorsView.xaml
	/// </summary>
	public partial class MonitorsView : UserControl
	{
		/// <summary>
		/// Only loads the XAML.
		/// </summary>
		public MonitorsView()
		{
			this.InitializeComponent();
		}
	}
}
