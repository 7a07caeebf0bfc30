/*
 * Thin client over remote plugin services. Each call gets an executor for a service contract from
 * the imported HTTP service context and runs one contract method asynchronously. Most calls go to
 * the Cordova contract, and only the marketplace listing for NativeScript projects goes to the
 * NativeScript contract. HttpServiceContext must be set by MEF import before any call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ServerClient;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;
using System.IO;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    /// <summary>
    /// A service that allows communication with the Cordova plugins repository.
    /// </summary>
    [Export(typeof(IRemotePluginsService))]
    internal class RemotePluginsService : IRemotePluginsService
    {
        #region IRemotePluginsService Members

        /// <summary>
        /// Gets the remote service http service context.
        /// </summary>        
        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        public Task<Stream> GetPluginsPackage()
        {
            // Asynchronously call the cordova service
            return this.HttpServiceContext.GetExecutor<ICordovaServiceContract>().ExecuteAsync(o => o.GetPluginsPackage());
        }

        public Task<IEnumerable<CordovaPluginData>> GetPlugins(Version version)
        {
            // Asynchronously call the cordova service
            return this.HttpServiceContext.GetExecutor<ICordovaServiceContract>().ExecuteAsync(o => o.GetPlugins(version));
        }

        /// <summary>
        /// Any framework other than NativeScript, including values not named in the switch, falls
        /// through to the Cordova marketplace listing.
        /// </summary>
        public async Task<IEnumerable<MarketplacePluginVersionsDataBase>> GetMarketplacePlugins(ProjectFramework framework)
        {
            switch (framework)
            {
                case ProjectFramework.NativeScript:
                    // Awaiting lets the result be returned as a sequence of the base type even if
                    // the contract yields a more specific element type, which a Task could not be
                    // returned as directly.
                    var nativeScriptResult = await this.HttpServiceContext.GetExecutor<INativeScriptServiceContract>().ExecuteAsync(o => o.GetMarketplacePluginVersionsData());
                    return nativeScriptResult;
                default:
                    var cordovaResult = await this.HttpServiceContext.GetExecutor<ICordovaServiceContract>().ExecuteAsync(o => o.GetMarketplacePluginVersionsData());
                    return cordovaResult;
            }
        }

        /// <summary>
        /// This single-plugin lookup always goes to the Cordova contract, whatever the project
        /// framework.
        /// </summary>
        public Task<CordovaPluginData> GetMarketplacePluginData(string pluginId, string version)
        {
            // Asynchronously call the cordova service
            return this.HttpServiceContext.GetExecutor<ICordovaServiceContract>().ExecuteAsync(o => o.GetMarketplacePluginData(pluginId, version));
        }

        #endregion
    }
}
