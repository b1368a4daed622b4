/*
 * Code-behind for a user control that loads its XAML layout and adds two dependency properties,
 * Header and HeaderWidth. Markup that uses the control can bind or style the header text and its
 * width through them.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// EnumTemplateParameterView.xaml의 상호 작용 논리
    /// </summary>
    public partial class EnumTemplateParameterView : UserControl
    {
        public EnumTemplateParameterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with a default of "&lt;noname&gt;", so a view whose Header is never assigned
        /// reads that text instead of null.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = 
            DependencyProperty.Register("Header", typeof(string), typeof(EnumTemplateParameterView), new PropertyMetadata("<noname>"));
        
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// In WPF a width of NaN means automatic sizing, so if the layout binds this to a Width,
        /// leaving it unset lets the header size itself.
        /// </summary>
        public static readonly DependencyProperty HeaderWidthProperty =
            DependencyProperty.Register("HeaderWidth", typeof(double), typeof(EnumTemplateParameterView), new PropertyMetadata(double.NaN));

        public double HeaderWidth
        {
            get { return (double)GetValue(HeaderWidthProperty); }
            set { SetValue(HeaderWidthProperty, value); }
        }
    }
}
