using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Starts assigning geometry through the command its view sets; its Tag holds the caption (Item1).
    /// </summary>
    public partial class AssignGeometryButton : Button
    {
        public AssignGeometryButton()
        {
            InitializeComponent();
        }
    }
}
