/*
 * Code-behind for a WPF user control that exposes a Header dependency property, defaulting to
 * "<noname>", and opens clicked hyperlinks outside the application.
 */
using AtenaStudio.Preprocessor.Commands;
using System.Windows;
using System.Windows.Navigation;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for HyperlinkTemplateParameterView.xaml
	/// </summary>
	public partial class HyperlinkTemplateParameterView : System.Windows.Controls.UserControl
	{
		public HyperlinkTemplateParameterView()
		{
			InitializeComponent();
		}

		public string Header {
			get => (string)GetValue(HeaderProperty);
			set => SetValue(HeaderProperty, value);
		}

		/// <summary>
		/// Starts the link's absolute URI through the shell so the system's default handler opens
		/// it, because a bare URL is not an executable. Setting Handled stops other handlers from
		/// acting on the same request.
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
			e.Handled = true;
		}

		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
			nameof(Header), typeof(string), typeof(HyperlinkTemplateParameterView), new PropertyMetadata("<noname>"));
	}
}
