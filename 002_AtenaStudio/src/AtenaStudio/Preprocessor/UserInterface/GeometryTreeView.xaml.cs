using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
  public partial class GeometryTreeView : UserControl
  {
    /// <summary>
    /// Code-behind only loads the XAML; the tree has no logic here.
    /// </summary>
    public GeometryTreeView()
    {
      InitializeComponent();
    }
  }
}
