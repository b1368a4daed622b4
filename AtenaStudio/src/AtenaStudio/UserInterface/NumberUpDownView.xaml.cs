/*
 * Numeric spinner control whose up and down buttons step Value by Increment and then clamp it to
 * Max or Min. Each button is enabled only while Value has not yet reached the bound in its
 * direction, and the control uses itself as its binding source.
 */
using System.Windows.Controls;

namespace AtenaStudio.UserInterface
{
    public partial class NumberUpDownView : UserControl
    {
        public static readonly System.Windows.DependencyProperty ValueProperty = System.Windows.DependencyProperty.Register("Value", typeof(double), typeof(NumberUpDownView), new System.Windows.PropertyMetadata(0.0d));
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty IncrementProperty = System.Windows.DependencyProperty.Register("Increment", typeof(double), typeof(NumberUpDownView), new System.Windows.PropertyMetadata(0.1d));
        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>
        /// Max and Min default to the full double range, so with the defaults no step is ever
        /// clamped.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MaxProperty = System.Windows.DependencyProperty.Register("Max", typeof(double), typeof(NumberUpDownView), new System.Windows.PropertyMetadata(double.MaxValue));
        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty MinProperty = System.Windows.DependencyProperty.Register("Min", typeof(double), typeof(NumberUpDownView), new System.Windows.PropertyMetadata(double.MinValue));
        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public NumberUpDownView()
        {
            InitializeComponent();
            // Pointing DataContext at the control lets its own XAML bind to Value and the other
            // properties; it also replaces any DataContext inherited from the parent.
            this.DataContext = this;
            button_up.Command = new RelayCommand(upExecute, upCanExecute);
            button_down.Command = new RelayCommand(downExecute, downCanExecute);
        }

        /// <summary>
        /// Steps first and clamps after: a Value of 0.95 with Increment 0.1 and Max 1 becomes 1.05,
        /// then 1.
        /// </summary>
        private void upExecute(object param)
        {
            Value += Increment;
            if (Value > Max) { Value = Max; }
        }
        private void downExecute(object param)
        {
            Value -= Increment;
            if (Value < Min) { Value = Min; }
        }
        /// <summary>
        /// Serves as CanExecute for the up command, so the up button is disabled once Value reaches
        /// Max; the down check mirrors this with Min.
        /// </summary>
        private bool upCanExecute(object param)
        {
            return Value < Max;
        }
        private bool downCanExecute(object param)
        {
            return Value > Min;
        }
    }
}
