/*
 * Code-behind for a user control whose constructor only loads the content defined in its XAML.
 */
using RennoVex;
using System.Windows;
using System.Windows.Controls;
namespace AtenaStudio.UserInterface
{
  public partial class CutPlanesEditor : UserControl
  {
    public CutPlanesEditor()
    {
      InitializeComponent();
    }
  }
}
