/*
 * Fetches notification data for the signed-in tenant from the remote service contract. Each public
 * method hands a lambda to RemoteExecuteAsync, which gets an executor for the contract, looks up
 * the current tenant and runs the lambda with the tenant's Id as the account id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data.TapService;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Services
{
	[Export(typeof(IPlatformNotificationService))]
	internal class PlatformNotificationService : IPlatformNotificationService
	{
        [Import]
		public IHttpServiceContext HttpServiceContext { get; set; }

		[Import]
		public IAuthenticationService AuthenticationService { get; set; }

		public Task<TapNotificationSummaryData> GetNotificationSummaryAsync()
		{
			return RemoteExecuteAsync((serviceContract, accountId) => serviceContract.GetNotificationSummary(accountId));
		}

		public Task<IEnumerable<TapNotificationData>> GetUnreadNotificationsAsync()
		{
            return this.RemoteExecuteAsync((serviceContract, accountId) => serviceContract.GetUnreadNotifications(accountId));
		}

		public Task<IEnumerable<TapNotificationData>> GetReadNotificationsAsync(DateTime fromDate)
		{
            return this.RemoteExecuteAsync((serviceContract, accountId) => serviceContract.GetReadNotifications(accountId, fromDate));
		}

        private Task<TResult> RemoteExecuteAsync<TResult>(Func<ITapServiceContract, string, Task<TResult>> remoteFunc)
        {
            var serviceExecutor = HttpServiceContext.GetExecutor<ITapServiceContract>();
            // The tenant is looked up once per call, before the executor runs; its Id is read only
            // inside the lambda, so a null tenant fails there rather than here.
            var currentAccount = AuthenticationService.GetTenant();
            return serviceExecutor.ExecuteAsync(serviceContract => remoteFunc(serviceContract, currentAccount.Id));
        }
	}
}
