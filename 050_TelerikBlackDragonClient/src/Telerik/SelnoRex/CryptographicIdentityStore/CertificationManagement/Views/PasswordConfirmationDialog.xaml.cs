/*
 * A password dialog exported as a new instance for each import. Its OK command is enabled only
 * while both password boxes are non-empty and equal, and a validation block is shown otherwise.
 * The entered password is exposed as a SecureString.
 */
using System.ComponentModel.Composition;
using System.Security;
using System.Windows;
using Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.Commands;

namespace Telerik.SelnoRex.CryptographicIdentityStore.CertificationManagement.Views
{
    /// <summary>
    /// Interaction logic for PasswordConfirmationDialog.xaml
    /// </summary>
    [Export(typeof(IPasswordConfirmationDialog))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PasswordConfirmationDialog : OkCancelDialog, IPasswordConfirmationDialog
    {
        private readonly DelegateCommand okCommand;

        public SecureString SecurePassword { get { return PasswordBox.SecurePassword; } }

        public PasswordConfirmationDialog()
        {
            InitializeComponent();
            // The command's action does nothing; the command exists so that HasMatchingPasswords
            // can enable or disable OK.
            okCommand = new DelegateCommand(() => { }, HasMatchingPasswords);
            OkCommand = okCommand;
        }

        private void OnPasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            validationBlock.Visibility = HasMatchingPasswords() ? Visibility.Collapsed : Visibility.Visible;
            // Without this call, bound controls would not re-query HasMatchingPasswords, and OK
            // would keep its old enabled state.
            okCommand.RaiseCanExecuteChanged();
        }

        private bool HasMatchingPasswords()
        {
            // For example, "abc" and "abc" give true, "abc" and "abd" give false, and two empty
            // boxes give false, so an empty password can never be confirmed.
            return
                !string.IsNullOrEmpty(PasswordBox.Password) &&
                !string.IsNullOrEmpty(PasswordConfirmBox.Password) &&
                PasswordBox.Password == PasswordConfirmBox.Password;
        }
    }

}
