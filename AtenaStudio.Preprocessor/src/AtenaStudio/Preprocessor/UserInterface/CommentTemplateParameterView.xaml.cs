/*
 * A XAML-defined user control with one extra Header string dependency property, loaded by
 * InitializeComponent in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for CommentTemplateParameterView.xaml
    /// </summary>
    public partial class CommentTemplateParameterView : UserControl
    {
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        /// <summary>
        /// Per-instance storage for Header; an instance whose Header is never assigned or bound
        /// shows the "&lt;noname&gt;" default.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(CommentTemplateParameterView), new PropertyMetadata("<noname>"));

        public CommentTemplateParameterView()
		{
			InitializeComponent();
        }
    }
}
