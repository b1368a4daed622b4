using System.Windows.Controls;
namespace AtenaStudio.UserInterface
{
  /// <summary>
  /// Interaction logic for ActivitiesDomainView.xaml
  /// </summary>
  public partial class ActivitiesDomainView : UserControl
  {
    /// <summary>
    /// Named elements from the XAML are null before this call.
    /// </summary>
    public ActivitiesDomainView()
    {
      InitializeComponent();
    }
  }
}
