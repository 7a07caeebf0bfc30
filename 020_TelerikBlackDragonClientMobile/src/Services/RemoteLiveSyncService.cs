/*
 * Internal ILiveSyncService export that answers each call by running one operation on a remote
 * Cordova contract. The executor is obtained per call from the imported HTTP service context.
 */
namespace Telerik.BlackDragon.Client.Mobile.Services
{
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using ServerClient;
    using Common.Data;

    [Export(typeof(ILiveSyncService))]
    internal class RemoteLiveSyncService : ILiveSyncService
    {
        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        /// <summary>
        /// The token depends on the project, so it goes through the application-scoped contract.
        /// </summary>
        public Task<string> GetLiveSyncToken(ApplicationProjectInfo projectInfo)
        {
            IOperationExecutor<IApplicationCordovaServiceContract> remoteExecutor = this.GetApplicationRemoteExecutor();

            return remoteExecutor.ExecuteAsync<IApplicationCordovaServiceContract, string>(c => c.GetLiveSyncToken(projectInfo));
        }

        /// <summary>
        /// Needs no project, so the plain Cordova contract handles it, and the string comes back
        /// through the executor's task.
        /// </summary>
        public Task<string> GetLiveSyncUrl(string longUrl)
        {
            IOperationExecutor<ICordovaServiceContract> remoteExecutor = this.GetRemoteExecutor();

            return remoteExecutor.ExecuteAsync<ICordovaServiceContract, string>(c => c.GetLiveSyncUrl(longUrl));
        }

        private IOperationExecutor<ICordovaServiceContract> GetRemoteExecutor()
        {
            return this.HttpServiceContext.GetExecutor<ICordovaServiceContract>();
        }

        private IOperationExecutor<IApplicationCordovaServiceContract> GetApplicationRemoteExecutor()
        {
            return this.HttpServiceContext.GetExecutor<IApplicationCordovaServiceContract>();
        }
    }
}
