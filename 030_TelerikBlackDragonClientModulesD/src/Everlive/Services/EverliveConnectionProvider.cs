/*
 * Keeps one cached EverliveAccount, built from the user's authorization header and the remote
 * Everlive configuration section. After composition, OnImportsSatisfied hooks log-in and log-out
 * events so the cache is cleared and the next request builds a fresh account. A one-slot semaphore
 * makes building and resetting take turns.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Everlive.Configuration;
using Telerik.Everlive.Sdk.Core;
using Telerik.Ice.Client.Configuration;
using System.Threading;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    [Export]
    public class EverliveConnectionProvider : IPartImportsSatisfiedNotification
    {
        private EverliveAccount everliveAccount;
        private string everliveAuthorizationHeader;
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

        [Import]
        public IEverliveService EverliveService { get; set; }

        [Import]
        public IConfigurationService ConfigurationService { get; set; }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        public void OnImportsSatisfied()
        {
            this.AuthenticationService.LoggedIn += (s, _) => this.ResetAccountConnection();
            this.AuthenticationService.LoggedOut += (s, _) => this.ResetAccountConnection();
        }

        public Task<EverliveAccount> GetEverliveAccount()
        {
            // StartNew with an async lambda yields a task of a task; Unwrap gives a task that
            // completes with the account once the inner work ends.
            return TaskFactories.DefaultFactory.StartNew(async () =>
            {
                try
                {
                    // The semaphore is held across both awaits, so concurrent callers block until
                    // the first one finishes building. If fetching throws, the finally block
                    // releases it and the field stays null, so the next call tries again.
                    semaphore.Wait();

                    if (this.everliveAccount == null)
                    {
                        this.everliveAuthorizationHeader = await this.EverliveService.GetEverliveAuthorizationHeader();
                        this.everliveAccount = await this.CreateAccountConnection(this.everliveAuthorizationHeader);
                    }
                }
                finally
                {
                    semaphore.Release();
                }

                return this.everliveAccount;
            }).Unwrap<EverliveAccount>();
        }

        public void ResetAccountConnection()
        {
            // Waiting here makes a reset queue behind any build in progress instead of being
            // overwritten by it.
            semaphore.Wait();
            this.everliveAccount = null;
            semaphore.Release();
        }

        private async Task<EverliveAccount> CreateAccountConnection(string everliveAuthorizationHeader)
        {
            var everliveAccountSettings = await this.CreateAccountSettings(everliveAuthorizationHeader);

            return new EverliveAccount(everliveAccountSettings);
        }

        private async Task<EverliveAccountSettings> CreateAccountSettings(string everliveAuthorizationHeader)
        {
            var everliveSection = await this.ConfigurationService.GetRemoteSectionAsync<IEverliveSection>();
            var configurationElement = everliveSection.ServiceElement;

            // The header is split on spaces and the second piece is used as the token; for example
            // "Bearer abc123" gives "abc123". A header with no space throws
            // IndexOutOfRangeException.
            var authorizationHeader = everliveAuthorizationHeader.Split(' ');
            var accessToken = authorizationHeader[1];

            // The access token is passed as master key authorization data, and the host, API
            // version and HTTPS flag come from the configuration element.
            var everliveAccountSettings = new EverliveAccountSettings
            {
                ServiceUrl = configurationElement.ServiceHost,
                ApiVersion = configurationElement.ApiVersion,
                UseHttps = configurationElement.UseHttps(),
                AuthorizationStrategy = AuthorizationStrategy.MasterKey,
                AuthorizationData = accessToken
            };

            return everliveAccountSettings;
        }
    }
}
