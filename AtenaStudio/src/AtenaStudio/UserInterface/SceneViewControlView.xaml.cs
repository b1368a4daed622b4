using System.Windows.Controls;
namespace AtenaStudio.UserInterface
{
  /// <summary>
  /// Interaction logic for SceneViewControlView.xaml
  /// </summary>
  public partial class SceneViewControlView : UserControl
  {
    /// <summary>
    /// Named elements from the XAML are null before this call.
    /// </summary>
    public SceneViewControlView()
    {
      InitializeComponent();
    }
  }
}
