using System;
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Closes a dialog window when the DialogResult of its view model (bound to this attached property) is set:
    /// a modal window ends ShowDialog with that result, a modeless one is closed.
    /// </summary>
    public static class DialogCloser
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(DialogCloser), new PropertyMetadata(null, DialogResultChanged));

        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }

        public static bool? GetDialogResult(Window target)
        {
            return (bool?)target.GetValue(DialogResultProperty);
        }

        private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window == null || e.NewValue == null || !window.IsVisible)
                return;

            try
            {
                window.DialogResult = (bool?)e.NewValue;
            }
            catch (InvalidOperationException)
            {
                // DialogResult can be set only on a window shown by ShowDialog.
                window.Close();
            }
        }
    }
}
