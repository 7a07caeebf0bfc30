/*
 * Holds back menu commands that need a signed-in user or an active subscription until those
 * conditions can be checked. OnCommandExecuting cancels such a command for a user who is not
 * signed in, stores it as the one pending command and may start authentication. After login,
 * InitializeUserDataAsync picks a usable account, shows any subscription warning and runs the
 * pending command. The update-check handler resumes a command that was held because the client and
 * server API looked incompatible. A 404 or 500 from an HTTP request sets a flag that never resets;
 * together with an outstanding update, it marks the client as out of date.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Services;
using Telerik.BlackDragon.Client.Properties;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Services.Implementation;
using Telerik.BlackDragon.Client.UI.Extensions;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Authentication.Controllers
{
    [Export(typeof(IController))]
    public class AuthorizationController : IController, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// These two fields hold the single postponed command and its metadata. They are set
        /// together in PostponeCommand and cleared together, so a newer postponed command replaces
        /// an older one.
        /// </summary>
        private MenuCommandBase pendingCommand;
        private IMenuCommandMetadata pendingCommandMetadata;

        /// <summary>
        /// SwitchAccount sets this to show whether a usable account is active. It stays false until
        /// the first login has run SwitchAccount, so before then subscription-requiring commands
        /// fail ValidateAccount.
        /// </summary>
        private bool hasValidVSAccount;
        /// <summary>
        /// Once set, this flag is never cleared, because the error handler unsubscribes itself
        /// after setting it.
        /// </summary>
        private bool hasFailedHttpRequest;

        [Import]
        public IMenuCommandSource MenuCommandSource { get; set; }

        [Import]
        public INotificationService NotificationService { get; set; }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        [Import]
        public IUpdateService UpdateService { get; set; }

        [Import]
        public IAccountEligibilityService AccountEligibilityService { get; set; }

        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        /// <summary>
        /// MEF calls this after the imports are assigned, so every property used here has been set.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.MenuCommandSource.CommandExecuting += this.OnCommandExecuting;
            this.AuthenticationService.LoggedIn += this.OnLoggedIn;
            this.UpdateService.CheckForUpdatesCompleted += this.OnUpdateServiceCheckForUpdatesCompleted;
            this.HttpServiceContext.RequestError += this.OnHttpServiceContextRequestError;
        }

        private void OnHttpServiceContextRequestError(object sender, HttpRequestErrorEventArgs args)
        {
            // Errors with no response object leave the flag unchanged.
            if (args.Response != null)
            {
                if (args.Response.StatusCode == HttpStatusCode.NotFound || args.Response.StatusCode == HttpStatusCode.InternalServerError)
                {
                    this.hasFailedHttpRequest = true;
                    // The handler detaches itself, since the flag can only go from false to true.
                    this.HttpServiceContext.RequestError -= this.OnHttpServiceContextRequestError;
                }
            }
        }

        private void OnCommandExecuting(object sender, CancelMenuCommandEventArgs eventArgs)
        {
            // reset pending command as soon as the execution detonator has been triggered, this way
            // invoking subsequent commands will not be affected
            this.pendingCommand = null;
            this.pendingCommandMetadata = null;

            // A command that needs neither authentication nor a subscription is left alone and
            // runs normally.
            if (eventArgs.Metadata.RequiresAuthentication || eventArgs.Metadata.RequiresActiveSubscription)
            {
                if (!this.AuthenticationService.IsUserAuthenticated())
                {
                    // The command is cancelled and stored before the compatibility check. So even
                    // when authentication is not started here, it stays pending for
                    // OnUpdateServiceCheckForUpdatesCompleted to resume.
                    this.PostponeCommand(eventArgs);

                    if (this.IsCompatibleWithServerApi())
                    {
                        this.AuthenticationService.Authenticate();
                        return;
                    }
                }
                else
                {
                    // An available update plus an earlier 404 or 500 means the server may reject
                    // this client. The command is dropped here, not postponed.
                    if (this.UpdateService.HasUpdates() && this.hasFailedHttpRequest)
                    {
                        this.NotificationService.Push(Resources.AppBuilder, Resources.ExtensionNotUpToDate, NotificationImage.Warning);
                        eventArgs.Cancel = true;
                        return; // sync with the server is needed for user authorization
                    }

                    if (!this.ValidateCommandCanExecute(eventArgs.Metadata))
                    {
                        eventArgs.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// The account chosen is the first eligible one that is neither soft-expired nor trial,
        /// then one that is not soft-expired, then any eligible one. For example, with eligible
        /// accounts [trial A, soft-expired paid B], nothing passes the first test and A is picked
        /// as not soft-expired.
        /// </summary>
        private async Task SwitchAccount()
        {
            // The flag is assumed true up front; only the branch with no eligible account clears
            // it.
            this.hasValidVSAccount = true;

            var servicesClient = this.AuthenticationService;
            var activeTenant = servicesClient.GetTenant();
            // When the active account already meets the strictest test, it is kept and the account
            // list is never fetched.
            if (this.AccountEligibilityService.IsAccountEligible(activeTenant) && !activeTenant.IsSoftExpired() && !activeTenant.IsTrial())
            {
                return;
            }

            var tenants = await servicesClient.GetAccounts();

            var validTenants = tenants.Where(this.AccountEligibilityService.IsAccountEligible);
            var tenant = validTenants.FirstOrDefault(t => !t.IsSoftExpired() && !t.IsTrial());
            if (tenant == null)
            {
                var valid = validTenants.FirstOrDefault(t => !t.IsSoftExpired());
                tenant = valid ?? validTenants.FirstOrDefault();
            }

            if (tenant == null)
            {
                this.hasValidVSAccount = false;
                return;
            }

            // The best candidate is already active, so no server call is made.
            if (tenant == activeTenant)
            {
                return;
            }

            this.Logger.LogMessage("Account with sufficient subscription found. Switching to account {0}...", tenant.Name);

            await servicesClient.SetActiveAccount(tenant.Id);

            this.Logger.LogMessage("Switched to account {0}.", tenant.Name);
        }

        private void PostponeCommand(CancelMenuCommandEventArgs eventArgs)
        {
            eventArgs.Cancel = true;
            this.pendingCommand = eventArgs.Command;
            this.pendingCommandMetadata = eventArgs.Metadata;
        }

        private void OnLoggedIn(object sender, EventArgs eventArgs)
        {
            // The returned task is not awaited, so this handler returns before the account switch
            // and the pending command finish.
            this.InitializeUserDataAsync();
        }

        private async Task InitializeUserDataAsync()
        {
            await this.SwitchAccount();

            var activeTenant = this.AuthenticationService.GetTenant();

            // An expiration notice takes priority; the insufficient-account error appears only
            // when no expiration notice is due.
            if (activeTenant.ShouldShowExpirationNotification())
            {
                var message = SubscriptionNotificationsHelper.GetExpirationMessageForYesNoAction(activeTenant);
                this.NotificationService.PushSubscriptionExpiredNotification(message, activeTenant.GetAccountUri());
            }
            else if (!this.hasValidVSAccount)
            {
                var message = string.Format(Resources.UnsufficientAccountFormat, activeTenant.EditionType);

                this.NotificationService.Push(
                    Resources.AppBuilder,
                    message,
                    NotificationImage.Error,
                    () => Process.Start(activeTenant.GetAccountUri()));
            }

            // The pending command is tried even after a warning; ValidateCommandCanExecute then
            // decides and pushes its own notification if it refuses.
            this.ExecutePendingCommand();
        }

        private void OnUpdateServiceCheckForUpdatesCompleted(object sender, EventArgs e)
        {
            // This handler only acts when a command is pending. If the client still counts as
            // incompatible, the command stays pending.
            if (this.pendingCommand != null && this.IsCompatibleWithServerApi())
            {
                if (!this.AuthenticationService.IsUserAuthenticated())
                {
                    // The command stays pending and InitializeUserDataAsync runs it after login.
                    this.AuthenticationService.Authenticate();
                    return;
                }

                this.ExecutePendingCommand();
            }
        }

        /// <summary>
        /// This returns false only when the extension is not up to date and a 404 or 500 has been
        /// seen. Not being up to date without a failed request still counts as compatible.
        /// </summary>
        private bool IsCompatibleWithServerApi()
        {
            return this.UpdateService.IsUpToDate() || !this.hasFailedHttpRequest;
        }

        private void ExecutePendingCommand()
        {
            // Null metadata, as when nothing is pending, fails validation, so Execute is skipped.
            if (this.ValidateCommandCanExecute(this.pendingCommandMetadata))
            {
                this.pendingCommand.Execute();
            }

            // The pending command is cleared whether it ran or not, so a refused command is never
            // retried.
            this.pendingCommand = null;
            this.pendingCommandMetadata = null;
        }

        private bool ValidateCommandCanExecute(IMenuCommandMetadata metadata)
        {
            if (metadata == null)
                return false;

            // This reads as !RequiresActiveSubscription || (notExpired && accountValid). Because
            // && short-circuits, an expired subscription shows only the expiration notice and not
            // the account error as well.
            return !metadata.RequiresActiveSubscription || this.ValidateSubscriptionNotExpired() && this.ValidateAccount();
        }

        private bool ValidateSubscriptionNotExpired()
        {
            var tenant = this.AuthenticationService.GetTenant();
            if (tenant.IsExpired())
            {
                // The message depends on whether the expired tenant was a trial or a paid
                // subscription.
                var message = tenant.IsTrial() ? Resources.NonExpiredTrialRequiredMessage : Resources.NonExpiredSubscriptionRequiredMessage;
                this.NotificationService.PushSubscriptionExpiredNotification(message, tenant.GetAccountUri());
                return false;
            }

            return true;
        }

        private bool ValidateAccount()
        {
            if (!this.hasValidVSAccount)
            {
                this.NotificationService.Push(
                    Resources.AppBuilder,
                    Resources.UnsifficientAccoutForCommandExecution,
                    NotificationImage.Error);
            }

            // The flag is returned after the notification, so the caller sees false whenever the
            // error was shown.
            return this.hasValidVSAccount;
        }
    }
}
