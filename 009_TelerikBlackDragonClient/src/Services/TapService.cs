/*
 * Exported through MEF as ITapService, this class routes each request to one of two back ends.
 * Collaborator, application-list, single-application and user-settings calls are forwarded to the
 * imported ITapRemoteClient. Remote URL, shared-repository and service-application calls go
 * through executors obtained from the imported HttpServiceContext, for either
 * IApplicationTapServiceContract or ITapServiceContract. Both imports must be set before use, and
 * every returned task is passed back without awaiting or wrapping.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.TapService;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof (ITapService))]
    internal class TapService : ITapService
    {
        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        [Import]
        public ITapRemoteClient TapRemoteClient { get; set; }


        #region Application Methods

        /// <summary>
        /// Reads the remote URL kept for the application through the application-scoped contract.
        /// </summary>
        public Task<string> GetRemote(ApplicationInfo applicationInfo)
        {
            IOperationExecutor<IApplicationTapServiceContract> apiTapExecutor = GetApplicationRemoteExecutor();
            return apiTapExecutor.ExecuteAsync(serviceContract => serviceContract.GetRemote(applicationInfo));
        }

        /// <summary>
        /// Paired with GetRemote; the URL string goes to the contract as given, with no checks in
        /// this method.
        /// </summary>
        public Task SetRemote(ApplicationInfo applicationInfo, string remoteUrl)
        {
            IOperationExecutor<IApplicationTapServiceContract> apiTapExecutor = GetApplicationRemoteExecutor();
            return apiTapExecutor.ExecuteAsync(serviceContract => serviceContract.SetRemote(applicationInfo, remoteUrl));
        }

        public Task<IEnumerable<Collaborator>> GetUsers(string accountId)
        {
            return TapRemoteClient.GetUsers(accountId);
        }

        public Task<bool> InitCurrentUserSharedRepository(ApplicationInfo applicationInfo)
        {
            IOperationExecutor<IApplicationTapServiceContract> apiTapExecutor = GetApplicationRemoteExecutor();
            return apiTapExecutor.ExecuteAsync(serviceContract => serviceContract.InitCurrentUserSharedRepository(applicationInfo));
        }
        #endregion

        #region User Methods

        public Task<IEnumerable<TapApplication>> GetApplications(string accountId)
        {
            return TapRemoteClient.GetApplications(accountId);
        }

        /// <summary>
        /// Unlike the other executor-based calls, this one uses the account-level
        /// ITapServiceContract instead of the application contract, so it takes only a service name
        /// and an account id.
        /// </summary>
        public Task<IEnumerable<TapSolutionData>> GetServiceApplications(string serviceName, string accountId)
        {
            IOperationExecutor<ITapServiceContract> remoteExecutor = GetRemoteExecutor();
            return
                remoteExecutor.ExecuteAsync(
                    serviceContract => serviceContract.GetServiceApplications(serviceName, accountId));
        }

        #endregion

        #region App Methods

        public Task<TapApplication> GetApplication(string appId)
        {
            return TapRemoteClient.GetApplication(appId);
        }

        public Task UpdateApplication(TapApplication application)
        {
            return TapRemoteClient.UpdateApplication(application);
        }

        public Task DeleteApplication(string appId)
        {
            return TapRemoteClient.DeleteApplication(appId);
        }

        public Task<TapUserSettings> GetUserSettings()
        {
            return TapRemoteClient.GetUserSettings();
        }

        #endregion

        /// <summary>
        /// This helper and the one below it cast the same HttpServiceContext to
        /// IHttpOperationContext and differ only in the contract type they request; a context
        /// lacking that interface makes the cast throw.
        /// </summary>
        private IOperationExecutor<ITapServiceContract> GetRemoteExecutor()
        {
            var httpOperationContext = (IHttpOperationContext) HttpServiceContext;
            return httpOperationContext.GetExecutor<ITapServiceContract>();
        }

        private IOperationExecutor<IApplicationTapServiceContract> GetApplicationRemoteExecutor()
        {
            var httpOperationContext = (IHttpOperationContext)HttpServiceContext;
            return httpOperationContext.GetExecutor<IApplicationTapServiceContract>();
        }
    }
}
