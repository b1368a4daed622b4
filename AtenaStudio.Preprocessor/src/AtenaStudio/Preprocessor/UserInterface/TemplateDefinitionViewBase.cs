using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// TemplateDefinitionView.xaml에 대한 상호 작용 논리
    /// </summary>
    public abstract partial class TemplateDefinitionView : UserControl
    {
        /// <summary>
        /// The class is abstract, so only derived views are created.
        /// </summary>
        protected TemplateDefinitionView()
        {
        }
    }
}
