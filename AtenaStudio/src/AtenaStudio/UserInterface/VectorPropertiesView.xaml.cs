/*
 * Code-behind for a view whose only logic selects all text in a SubmitTextBox when it is
 * double-clicked.
 */
using System.Windows.Controls;
using System.Windows.Input;
namespace AtenaStudio.UserInterface
{
  /// <summary>
  /// Interaction logic for VectorPropertiesView.xaml
  /// </summary>
  public partial class VectorPropertiesView : UserControl
  {
    public VectorPropertiesView()
    {
      InitializeComponent();
    }

    private void SubmitTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // For any other sender, the type check skips the call.
      if ( sender is SubmitTextBox )
      {
        (sender as SubmitTextBox).SelectAll();
      }
    }
  }
}
