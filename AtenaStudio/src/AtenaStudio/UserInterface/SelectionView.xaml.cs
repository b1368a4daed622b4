/*
 * A user control whose DataContext is set to a new EmptyViewModel of SelectionViewModel as soon as
 * its XAML is loaded.
 */
using System.Windows.Controls;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
	/// <summary>
	/// Interaction logic for SelectionView.xaml
	/// </summary>
	public partial class SelectionView : UserControl
	{
		public SelectionView()
		{
			InitializeComponent();

			this.DataContext = new EmptyViewModel<SelectionViewModel>();
		}
	}
}
