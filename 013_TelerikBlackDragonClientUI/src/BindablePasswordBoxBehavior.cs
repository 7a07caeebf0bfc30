/*
 * Mirrors a PasswordBox's SecurePassword into a bindable Password property and a HasPassword flag.
 * Attaching takes an initial copy, and each PasswordChanged replaces it with a fresh one.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Telerik.BlackDragon.Client.UI
{
    public class BindablePasswordBoxBehavior : Behavior<PasswordBox>
    {
        public static readonly DependencyProperty PasswordProperty =
        DependencyProperty.Register("Password", typeof(SecureString), typeof(BindablePasswordBoxBehavior));

        public static readonly DependencyProperty HasPasswordProperty =
            DependencyProperty.Register("HasPassword", typeof(bool), typeof(BindablePasswordBoxBehavior));

        public SecureString Password
        {
            get { return this.GetValue(PasswordProperty) as SecureString; }
            set { this.SetValue(PasswordProperty, value); }
        }

        public bool HasPassword
        {
            get { return (bool)this.GetValue(HasPasswordProperty); }
            set { this.SetValue(HasPasswordProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PasswordChanged += OnPasswordChanged;
            // Stores a copy made by SecureString.Copy, so the bound value is a separate
            // SecureString from the one the box returns.
            this.Password = this.AssociatedObject.SecurePassword.Copy();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.PasswordChanged -= OnPasswordChanged;
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            this.Password = this.AssociatedObject.SecurePassword.Copy();
            // HasPassword is set only here, so after attaching it stays false until the first
            // change, even when the box already holds text.
            this.HasPassword = this.Password.Length > 0;
        }
    }
}
