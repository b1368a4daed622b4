/*
 * Lets a PasswordBox's Password take part in data binding through attached properties, since
 * Password is not a dependency property. BindPassword turns the link on by subscribing to the
 * box's PasswordChanged event, and BoundPassword carries the value both ways. The private
 * UpdatingPassword flag marks changes that started in the box, so text written back to
 * BoundPassword is not pushed into the box again.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public static class PasswordBoxAttach
    {
        /// <summary>
        /// Bindable copy of the password. Its change callback writes to the box only while
        /// BindPassword is true, and it runs only when the value actually changes, so the default
        /// empty string causes no write.
        /// </summary>
        public static readonly DependencyProperty BoundPassword =
            DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordBoxAttach), new PropertyMetadata(string.Empty, OnBoundPasswordChanged));
        public static readonly DependencyProperty BindPassword =
            DependencyProperty.RegisterAttached("BindPassword", typeof(bool), typeof(PasswordBoxAttach), new PropertyMetadata(false, OnBindPasswordChanged));

        private static readonly DependencyProperty UpdatingPassword =
            DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PasswordBoxAttach), new PropertyMetadata(false));

        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = d as PasswordBox;

            if (d == null)
                return;
            if (!GetBindPassword(d))
                return;

            // odebrani handleru pro nastaveni se nezmeni prazdne z backingu aplikovani hodnoty nam to rozbiji 
            box.PasswordChanged -= HandlePasswordChanged;

            string newPassword = (string)e.NewValue;

            // The flag is set only while HandlePasswordChanged is writing the box's own text back,
            // which keeps that text from being assigned to the box again.
            if (!GetUpdatingPassword(box))
            {
                box.Password = newPassword;
            }

            // znovu pripojeni handleru
            box.PasswordChanged += HandlePasswordChanged;
        }

        private static void OnBindPasswordChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = dp as PasswordBox;

            if (box == null)
                return;

            // Removing by the old value and adding by the new one keeps at most one subscription
            // per box.
            bool wasBound = (bool)(e.OldValue);
            bool needToBind = (bool)(e.NewValue);

            if (wasBound)
                box.PasswordChanged -= HandlePasswordChanged;

            if (needToBind)
                box.PasswordChanged += HandlePasswordChanged;
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox box = sender as PasswordBox;

            // nastaveni priznak pro signalizaci aktualizace
            SetUpdatingPassword(box, true);
            // This write raises OnBoundPasswordChanged synchronously, which sees the flag and
            // leaves the box alone. The flag must be cleared afterwards, or later binding updates
            // would never reach the box.
            SetBoundPassword(box, box.Password);
            SetUpdatingPassword(box, false);
        }

        // nasledujici metody pro pristup k prilohe vlastnosti
        public static void SetBindPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(BindPassword, value);
        }

        public static bool GetBindPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(BindPassword);
        }

        public static string GetBoundPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(BoundPassword);
        }

        public static void SetBoundPassword(DependencyObject dp, string value)
        {
            dp.SetValue(BoundPassword, value);
        }

        private static bool GetUpdatingPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(UpdatingPassword);
        }

        private static void SetUpdatingPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(UpdatingPassword, value);
        }
    }
}
