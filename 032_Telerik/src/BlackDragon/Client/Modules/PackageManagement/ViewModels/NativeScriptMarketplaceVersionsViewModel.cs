/*
 * Extends the marketplace versions view model for NativeScript plugins with a lookup of the
 * plugin's TypeScript definitions package in the npm registry. The lookup starts on the first call
 * to GetTypeScriptDefinitionsAsync. Its task is cached by a Lazy, so later calls share one task,
 * and any failure yields null.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.NpmService;
using Telerik.BlackDragon.Common.PackageManagement;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    public class NativeScriptMarketplaceVersionsViewModel : MarketplaceVersionsViewModel
    {
        private readonly INpmRegistryService npmRegistryService;
        private readonly Lazy<Task<NpmPackage>> getTypeScriptDefinitionsLazyTask;
        public NativeScriptMarketplaceVersionsViewModel(MarketplacePluginVersionsDataBase pluginVersionsData, INpmRegistryService npmRegistryService) : base(pluginVersionsData)
        {
            this.npmRegistryService = npmRegistryService;
            // The Lazy uses its default thread-safe mode, so concurrent first calls still start
            // only one registry request.
            this.getTypeScriptDefinitionsLazyTask = new Lazy<Task<NpmPackage>>(this.GetTypeScriptDefinitionsCoreAsync);
        }
        public Task<NpmPackage> GetTypeScriptDefinitionsAsync()
        {
            return this.getTypeScriptDefinitionsLazyTask.Value;
        }
        private Task<NpmPackage> GetTypeScriptDefinitionsCoreAsync()
        {
            // The searched name combines the "types" scope with this plugin's identifier.
            var name = NpmScopedModulesHelper.ConstructNpmSearchableModuleName("types", this.Identifier);
            return this.GetPackageInfo(name);
        }
        private async Task<NpmPackage> GetPackageInfo(string name)
        {
            // Every exception is swallowed and turned into a null result. Because the task is
            // cached, a failed lookup is not retried.
            try
            {
                var result = await this.npmRegistryService.GetPackageInfo(name);
                return result;
            }
            catch
            {
            }

            return null;
        }
    }
}
