/*
 * Code-behind for a user control with no logic of its own; the constructor only loads the layout
 * from the paired XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// ImageTemplateParameterView.xaml의 상호 작용 논리
    /// </summary>
    public partial class ImageTemplateParameterView : UserControl
    {
        public ImageTemplateParameterView()
        {
            InitializeComponent();
        }
    }
}
