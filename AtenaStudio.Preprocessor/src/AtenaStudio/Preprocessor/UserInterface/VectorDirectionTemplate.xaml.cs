/*
 * Code-behind for a control that lets the user pick an axis direction with six buttons. Each sets
 * X, Y and Z to a unit vector along one axis. All six buttons share one RelayCommand, and the
 * parameter a button sends picks the axis and sign.
 */
using AtenaStudio.Preprocessor.Commands;
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for VectorDirectionTemplate.xaml
	/// </summary>
	public partial class VectorDirectionTemplate : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// These use FrameworkPropertyMetadata without BindsTwoWayByDefault. A binding must state
		/// Mode=TwoWay for a button press to reach its source.
		/// </summary>
		public static readonly DependencyProperty XProperty = DependencyProperty.Register(
			nameof(X), typeof(double), typeof(VectorDirectionTemplate), new FrameworkPropertyMetadata((double)0));
		public static readonly DependencyProperty YProperty = DependencyProperty.Register(
			nameof(Y), typeof(double), typeof(VectorDirectionTemplate), new FrameworkPropertyMetadata((double)0));
		public static readonly DependencyProperty ZProperty = DependencyProperty.Register(
			nameof(Z), typeof(double), typeof(VectorDirectionTemplate), new FrameworkPropertyMetadata((double)0));
		public RelayCommand SetDirectionCommand { get; private set; }

		public VectorDirectionTemplate()
		{
			InitializeComponent();
			this.SetDirectionCommand = new RelayCommand((param) => this.setDirectionExecute(param));
			// One command instance serves every button, so the only difference between buttons is
			// the parameter they pass.
			this.xPlusButton.Command = this.SetDirectionCommand;
			this.xMinusButton.Command = this.SetDirectionCommand;
			this.yPlusButton.Command = this.SetDirectionCommand;
			this.yMinusButton.Command = this.SetDirectionCommand;
			this.zPlusButton.Command = this.SetDirectionCommand;
			this.zMinusButton.Command = this.SetDirectionCommand;
		}
		private void setDirectionExecute(object param)
		{
			// All three components are zeroed first so that at most one stays non-zero. For
			// example, "y-" gives (0, -1, 0). A parameter matching no case leaves (0, 0, 0).
			this.X = 0; this.Y = 0; this.Z = 0;
			string coordinate = param.ToString();
			switch (coordinate)
			{
				case "x+": this.X = 1;  break;
				case "x-": this.X = -1; break;
				case "y+": this.Y = 1;  break;
				case "y-": this.Y = -1; break;
				case "z+": this.Z = 1;  break;
				case "z-": this.Z = -1; break;
			}
		}

		public double X
		{
			get => (double)GetValue(XProperty);
			set => SetValue(XProperty, value);
		}
		public double Y
		{
			get => (double)GetValue(YProperty);
			set => SetValue(YProperty, value);
		}
		public double Z
		{
			get => (double)GetValue(ZProperty);
			set => SetValue(ZProperty, value);
		}
	}
}
