using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Exposes PasswordBox.Password, which is not a dependency property, as the bindable
    /// BoundPassword. It has effect only when BindPassword is true on the same box.
    /// </summary>
    public static class PasswordBoxPassword
    {
        // Password dependency property
        public static readonly DependencyProperty BoundPassword =
            DependencyProperty.RegisterAttached("BoundPassword",
            typeof(string),
            typeof(PasswordBoxPassword),
            new PropertyMetadata(string.Empty, OnBoundPasswordChanged));

        // BindPassword dependency property
        public static readonly DependencyProperty BindPassword =
            DependencyProperty.RegisterAttached("BindPassword", typeof(bool),
            typeof(PasswordBoxPassword),
            new PropertyMetadata(false, OnBindPasswordChanged));

        // UpdatingPassword dependency property
        private static readonly DependencyProperty UpdatingPassword =
            DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool),typeof(PasswordBoxPassword), new PropertyMetadata(false));

        // Handles changes to the BoundPassword dependency property
        private static void OnBoundPasswordChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = d as PasswordBox;

            // Prevent changes if BindPassword isn't set
            if (d == null || !GetBindPassword(d)) return;

            // Unsubscribe from event to prevent recursive updates
            passwordBox.PasswordChanged -= HandlePasswordChanged;

            // A null binding value reaches Password as null.
            string newPassword = (string)e.NewValue;

            // Update the Password property only if updating password is false
            if (!GetUpdatingPassword(passwordBox))
            {
                // Skipped while HandlePasswordChanged is pushing the box's own text out, so the
                // box is not rewritten with the value it just produced.
                passwordBox.Password = newPassword;
            }

            // Resubscribe to password changed
            passwordBox.PasswordChanged += HandlePasswordChanged;
        }

        // Handles changes to the BindPassword dependency property
        private static void OnBindPasswordChanged(DependencyObject dp,
        DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = dp as PasswordBox;

            if (passwordBox == null) return;

            // Removing before adding leaves at most one handler however often BindPassword is
            // toggled.
            bool wasBound = (bool)(e.OldValue);
            bool needToBind = (bool)(e.NewValue);

            // Unsubscribe to PasswordChanged to prevent recursive updates
            if (wasBound)
            {
                passwordBox.PasswordChanged -= HandlePasswordChanged;
            }

            if (needToBind)
            {
                passwordBox.PasswordChanged += HandlePasswordChanged;
            }
        }
        // Handles PasswordChanged event
        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            // UpdatingPassword is stored per box, so concurrent boxes do not suppress each other's
            // updates.
            PasswordBox passwordBox = sender as PasswordBox;
            // UpdatingPassword must be true to prevent recursive updates
            SetUpdatingPassword(passwordBox, true);
            // Writes to the binding source; OnBoundPasswordChanged then sees the flag and leaves
            // Password as typed.
            SetBoundPassword(passwordBox, passwordBox.Password);
            SetUpdatingPassword(passwordBox, false);
        }

        //The getter and setter methods of BindPassword attached dependency property
        public static void SetBindPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(BindPassword, value);
        }

        public static bool GetBindPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(BindPassword);
        }

        //The getter and setter methods of BoundPassword attached dependency property
        public static string GetBoundPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(BoundPassword);
        }

        public static void SetBoundPassword(DependencyObject dp, string value)
        {
            dp.SetValue(BoundPassword, value);
        }

        //The getter and setter methods of UpdatingPassword attached dependency property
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
