/*
 * Wraps a combo box in a user control that exposes Unit, Value and Quantity as two-way dependency
 * properties. The constructor creates a ValuesWithUnitViewModel for this control and makes it the
 * combo box's DataContext. Each property's change callback copies the new value into the matching
 * view model property, so bindings set on the control reach the combo box through the view model.
 */
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows.Controls;
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for ValuesWithUnitComboBox.xaml
	/// </summary>
	public partial class ValuesWithUnitComboBox : UserControl
	{
		/// <summary>
		/// BindsTwoWayByDefault means a binding to these properties writes changes back to its
		/// source even when the binding declares no Mode.
		/// </summary>
		public static readonly DependencyProperty UnitProperty = DependencyProperty.Register(
			"Unit", typeof(string), typeof(ValuesWithUnitComboBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, Unit_PropertyChanged));
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
			"Value", typeof(double), typeof(ValuesWithUnitComboBox), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, Value_PropertyChanged));
		public static readonly DependencyProperty QuantityProperty = DependencyProperty.Register(
			"Quantity", typeof(string), typeof(ValuesWithUnitComboBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, Quantity_PropertyChanged));
		
		public ValuesWithUnitComboBox( )
		{
			InitializeComponent();
			// The combo box's bindings resolve against the view model rather than whatever
			// DataContext the control inherits from its parent.
			this.comboBoxName.DataContext = this.ViewModel = new ValuesWithUnitViewModel(this);
		}

		public AtenaStudio.Preprocessor.ViewModel.ValuesWithUnitViewModel ViewModel { get; private set; }
		public string Unit
		{
			get => (string)GetValue(UnitProperty);
			set => SetValue(UnitProperty, value);
		}
		public double Value
		{
			get => (double)GetValue(ValueProperty);
			set => SetValue(ValueProperty, value);
		}
		public string Quantity
		{
			get => (string)GetValue(QuantityProperty);
			set => SetValue(QuantityProperty, value);
		}

		/// <summary>
		/// WPF calls these callbacks only when the value actually changes. Setting Value to 0, its
		/// default, therefore leaves ViewModel.Value untouched.
		/// </summary>
		private static void Unit_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
		{
			(dobj as ValuesWithUnitComboBox).ViewModel.Unit = (string)e.NewValue;
		}
		private static void Value_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
		{
			(dobj as ValuesWithUnitComboBox).ViewModel.Value = (double)e.NewValue;
		}
		private static void Quantity_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
		{
			(dobj as ValuesWithUnitComboBox).ViewModel.Quantity = (string)e.NewValue;
		}
	}
}
