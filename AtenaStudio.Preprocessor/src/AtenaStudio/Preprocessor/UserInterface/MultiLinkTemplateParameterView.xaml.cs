/*
 * Code-behind for a WPF user control whose only added member is a Header dependency property,
 * defaulting to "<noname>", for a parent view to set or bind.
 */
using AtenaStudio.Preprocessor.Commands;
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for MultiLinkTemplateParameterView.xaml
	/// </summary>
	public partial class MultiLinkTemplateParameterView : System.Windows.Controls.UserControl
	{
		public MultiLinkTemplateParameterView()
		{
			InitializeComponent();
		}

		public string Header {
			get => (string)GetValue(HeaderProperty);
			set => SetValue(HeaderProperty, value);
		}

		/// <summary>
		/// Registered with plain PropertyMetadata and no change callback, so a binding to Header
		/// updates the control's markup but runs no code here.
		/// </summary>
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
			nameof(Header), typeof(string), typeof(MultiLinkTemplateParameterView), new PropertyMetadata("<noname>"));
	}
}
