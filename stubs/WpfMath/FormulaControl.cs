// Stand-in for WpfMath (FormulaControl) and XamlMath (TexException): a formula renderer is not rebuilt;
// the control shows the formula's LaTeX source as text.
using System;
using System.Windows;
using System.Windows.Controls;

namespace WpfMath.Controls
{
    public class FormulaControl : TextBlock
    {
        public static readonly DependencyProperty FormulaProperty = DependencyProperty.Register(
            nameof(Formula), typeof(string), typeof(FormulaControl),
            new PropertyMetadata(null, (d, e) => ((FormulaControl)d).Text = (string)e.NewValue));

        public string Formula
        {
            get => (string)GetValue(FormulaProperty);
            set => SetValue(FormulaProperty, value);
        }
    }
}

namespace XamlMath.Exceptions
{
    public class TexException : Exception
    {
        public TexException(string message) : base(message) { }
    }
}
