/*
 * Performs remote lookup and cloning of an application through a server service contract, using
 * executors obtained from an injected HTTP service context. The remote lookup is a single request.
 * Cloning takes two steps: a duplex call that carries the client callback opens a clone session,
 * and that session then clones from the remote URL. Each clone gets its own callback, and its
 * credentials are confirmed only after both steps succeed and are discarded on any failure.
 */
namespace Telerik.BlackDragon.Client.Modules.VersionControl.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Modules.VersionControl.Properties;
    using Telerik.BlackDragon.Client.ServerClient;
    using Telerik.BlackDragon.Client.ServerClient.Duplex;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.Data.ClientCallback;
    using Telerik.BlackDragon.Common.Data.VersionControlService;

    [Export(typeof(IRemoteVersionControlService))]
    internal class RemoteVersionControlService : IRemoteVersionControlService
    {
        [Import]
        public IHttpServiceContext ServiceContext { get; set; }

        [Import]
        public ExportFactory<ClientCallback> CallbackFactory { get; set; }

        public Task<string> GetRemoteAsync(ApplicationInfo applicationInfo)
        {
            var remoteExecutor = this.GetRemoteExecutor();
            return remoteExecutor.ExecuteAsync(serviceContract => serviceContract.GetRemote(applicationInfo));
        }

        public async Task<TapApplication> CloneAsync(ApplicationCloneData cloneData, string remoteUrl)
        {
            using (var callbackExport = this.CallbackFactory.CreateExport())
            {
                var clientCallback = callbackExport.Value;
                clientCallback.BeginProgress(Resources.CloneProgress);

                try
                {
                    // The session is disposed when this block ends, whether the clone result was
                    // returned or an exception left the block.
                    using (var session = await this.CloneCoreAsync(cloneData, clientCallback).OnDefaultScheduler())
                    {
                        var clone = await session.Clone(remoteUrl, false).OnDefaultScheduler();
                        clientCallback.ConfirmCredentials();
                        return clone;
                    }
                }
                catch
                {
                    // Failures from opening the session and from the clone itself both end up here
                    // before being rethrown unchanged.
                    clientCallback.DiscardCredentials();
                    throw;
                }
            }
        }

        private Task<IApplicationCloneSession> CloneCoreAsync(
            ApplicationCloneData cloneData,
            Common.Data.ClientCallback.IClientCallback clientCallback)
        {
            var duplexExecutor = this.GetDuplexExecutor();
            // The duplex executor takes clientCallback along with the operation, which the plain
            // executor used by GetRemoteAsync does not.
            return duplexExecutor.Execute(serviceContract => serviceContract.Clone(cloneData, false), clientCallback);
        }

        private IOperationExecutor<IApplicationVersionControlServiceContract> GetRemoteExecutor()
        {
            return this.ServiceContext.GetExecutor<IApplicationVersionControlServiceContract>();
        }

        private IDuplexOperationExecutor<IApplicationVersionControlServiceContract> GetDuplexExecutor()
        {
            return this.ServiceContext.GetDuplexExecutor<IApplicationVersionControlServiceContract>();
        }
    }
}
