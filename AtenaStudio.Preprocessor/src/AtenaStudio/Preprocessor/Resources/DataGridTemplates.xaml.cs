/*
 * Adds a code-behind class to a resource dictionary; its constructor adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace AtenaStudio.Preprocessor.Resources
{
  public partial class DataGridTemplates : ResourceDictionary
  {
    public DataGridTemplates()
    {
    }
  }
}
