/*
 * Sends NativeScript migration requests to the server: MigrateAsync gets an executor for
 * IApplicationNativeScriptServiceContract from the imported HTTP service context and returns the
 * task of running the contract's Migrate call through it.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Modules.NativeScript.Properties;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Modules.NativeScript
{
    [Export(typeof(IRemoteNativeScriptService))]
    public class RemoteNativeScriptService : IRemoteNativeScriptService
    {
        [Import]
        internal IHttpServiceContext HttpServiceContext { get; set; }


        public Task<MigrationResult> MigrateAsync(ApplicationProjectInfo projectInfo, Version targetVersion)
        {
            return this.GetApplicationRemoteExecutor().ExecuteAsync((client) => client.Migrate(projectInfo, targetVersion));
        }

        /// <summary>
        /// A fresh executor is requested from the context on every call instead of being stored.
        /// </summary>
        private IOperationExecutor<IApplicationNativeScriptServiceContract> GetApplicationRemoteExecutor()
        {
            return this.HttpServiceContext.GetExecutor<IApplicationNativeScriptServiceContract>();
        }
    }
}
