/*
 * Code-behind that only loads the view's XAML and leaves its data context to be inherited.
 */
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
	public partial class DataRequestDefinitionView : UserControl
	{
		public DataRequestDefinitionView()
		{
			this.InitializeComponent();

        }
    }
}
