/*
 * Lets the user pick one of their accounts and make it the active one. Once MEF has set the
 * imports, the accounts are loaded asynchronously under a busy state and passed through the
 * optional eligibility filter. The item matching the current tenant is then preselected. The
 * command is enabled only while something is selected. It switches accounts only when the
 * selection differs from the current tenant.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Services;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ChangeAccountsViewModel : ItemSelectionViewModel<Tenant>, IPartImportsSatisfiedNotification
    {
        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        /// <summary>
        /// With AllowDefault this can stay null, in which case LoadAccounts shows every account
        /// unfiltered.
        /// </summary>
        [Import(AllowDefault = true)]
        public IAccountEligibilityService AccountEligibilityService { get; set; }

        public DelegateCommand SetActiveAccountCommand { get; private set; }

        public ChangeAccountsViewModel()
        {
            SetActiveAccountCommand = new DelegateCommand(SetActiveAccount, CanSetActiveAccount);
        }

        public void OnImportsSatisfied()
        {
            ExecuteBusyActionAsync(InitializeAsync);
        }

        protected override void OnSelectedItemChanged(System.EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);
            // Re-queries CanSetActiveAccount so the command's enabled state follows the selection.
            SetActiveAccountCommand.RaiseCanExecuteChanged();
        }

        private async Task InitializeAsync()
        {
            var accounts = await AuthenticationService.GetAccounts();
            LoadAccounts(accounts);

            var currentAccount = AuthenticationService.GetTenant();
            // If the current tenant was filtered out or is absent, SelectedItem becomes null and
            // the command stays disabled.
            SelectedItem = ProtectedItems.FirstOrDefault(x => TenantEqualityComparer.Default.Equals(x, currentAccount));
        }

        private void LoadAccounts(System.Collections.Generic.IEnumerable<Tenant> accounts)
        {
            var availableAccounts = AccountEligibilityService != null
                ? accounts.Where(AccountEligibilityService.IsAccountEligible)
                : accounts;

            LoadItems(availableAccounts);
        }

        void SetActiveAccount()
        {
            var accountId = SelectedItem.Id;
            var currentAccount = AuthenticationService.GetTenant();

            // Skips the service call when the chosen account is already active.
            if (!TenantEqualityComparer.Default.Equals(this.SelectedItem, currentAccount))
            {
                this.AuthenticationService.SetActiveAccount(accountId);
            }
        }

        bool CanSetActiveAccount()
        {
            return this.SelectedItem != null;
        }
    }
}
