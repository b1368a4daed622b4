/*
 * Code-behind for a user control that loads its XAML layout and adds one dependency property,
 * Header, for the markup to bind or style.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// LinkTemplateParameterView.xaml의 상호 작용 논리
    /// </summary>
    public partial class LinkTemplateParameterView : UserControl
    {
        public LinkTemplateParameterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to "&lt;noname&gt;" when no Header is assigned, matching the other parameter
        /// views.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = 
            DependencyProperty.Register("Header", typeof(string), typeof(LinkTemplateParameterView), new PropertyMetadata("<noname>"));
        
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }
}
