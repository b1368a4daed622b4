// Stand-in for NumericUpDownLib.NumericUpDown: an integer box with up/down buttons, kept within MinValue..MaxValue.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace NumericUpDownLib
{
    /// <summary>
    /// An integer spin box: the text box binds two-way to Value, and the buttons step it by one but
    /// stop at the int limits. Value is coerced into MinValue..MaxValue whenever it or either limit
    /// is set.
    /// </summary>
    public class NumericUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(int), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, Coerce));
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(nameof(MinValue), typeof(int), typeof(NumericUpDown),
            new PropertyMetadata(0, Recoerce));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(nameof(MaxValue), typeof(int), typeof(NumericUpDown),
            new PropertyMetadata(int.MaxValue, Recoerce));

        public int Value { get => (int)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public int MinValue { get => (int)GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }
        public int MaxValue { get => (int)GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }

        private static object Coerce(DependencyObject d, object value)
        {
            var n = (NumericUpDown)d;
            return Math.Max(n.MinValue, Math.Min(n.MaxValue, (int)value));
        }

        private static void Recoerce(DependencyObject d, DependencyPropertyChangedEventArgs e) => d.CoerceValue(ValueProperty);

        public NumericUpDown()
        {
            var box = new TextBox { MinWidth = 40, VerticalContentAlignment = VerticalAlignment.Center };
            box.SetBinding(TextBox.TextProperty, new Binding(nameof(Value)) { Source = this, Mode = BindingMode.TwoWay });
            var up = new Button { Content = "▲", FontSize = 7, Padding = new Thickness(2, 0, 2, 0) };
            var down = new Button { Content = "▼", FontSize = 7, Padding = new Thickness(2, 0, 2, 0) };
            up.Click += (s, e) => Value = Value == int.MaxValue ? Value : Value + 1;
            down.Click += (s, e) => Value = Value == int.MinValue ? Value : Value - 1;
            var buttons = new StackPanel();
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            panel.Children.Add(buttons);
            panel.Children.Add(box);
            Content = panel;
        }
    }
}
