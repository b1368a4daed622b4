/*
 * Code-behind for a WPF user control that registers two dependency properties, Header and
 * HeaderWidth, so a parent view can set or bind them. Header reads "<noname>" until assigned, and
 * HeaderWidth starts as NaN.
 */
using AtenaStudio.Preprocessor.Commands;
using System;
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for VectorTemplateParameterView.xaml
	/// </summary>
	public partial class VectorTemplateParameterView : System.Windows.Controls.UserControl
	{
		public VectorTemplateParameterView()
		{
			InitializeComponent();
		}

		public string Header {
			get => (string)GetValue(HeaderProperty);
			set => SetValue(HeaderProperty, value);
		}

		/// <summary>
		/// NaN is the value WPF layout treats as automatic sizing when it is bound to a Width, so
		/// the header sizes to its content until a fixed width is given.
		/// </summary>
		public double HeaderWidth {
			get => (double)GetValue(HeaderWidthProperty);
			set => SetValue(HeaderWidthProperty, value);
		}

		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
			nameof(Header), typeof(string), typeof(VectorTemplateParameterView), new PropertyMetadata("<noname>"));
		public static readonly DependencyProperty HeaderWidthProperty = DependencyProperty.Register(
			nameof(HeaderWidth), typeof(double), typeof(VectorTemplateParameterView), new PropertyMetadata(Double.NaN));
	}
}
