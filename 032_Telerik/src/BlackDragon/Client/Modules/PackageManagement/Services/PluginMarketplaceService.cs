/*
 * Gets marketplace plugin lists for a project framework and narrows each plugin's versions to
 * those that support a given framework version. The remote list for each framework is shared
 * through a map of lazy tasks, and a failed fetch is removed from the map so it can be tried
 * again. Filtering builds a new collection of plugin entries from the shared data. Any failure
 * while filtering is logged, and the unfiltered list is returned. A supported-version range that
 * cannot be evaluated counts as supported.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Helpers;
using IMarketplacePlugin = Telerik.BlackDragon.Common.Data.IMarketplacePluginData;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
    [Export(typeof(IPluginMarketplaceService))]
    public class PluginMarketplaceService : IPluginMarketplaceService
    {
        /// <summary>
        /// There is one lazily started fetch per framework. Every caller shares the same task, so
        /// the remote service is asked once per framework for the life of this service. A failed
        /// task is removed from the map, so the next call asks again.
        /// </summary>
        private readonly ConcurrentDictionary<ProjectFramework, Lazy<Task<IEnumerable<MarketplacePluginVersionsDataBase>>>>
            frameworkGetMarketplacePluginsTasksMap;

        [Import]
        public IRemotePluginsService RemotePluginsService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public PluginMarketplaceService()
        {
            this.frameworkGetMarketplacePluginsTasksMap = new ConcurrentDictionary<ProjectFramework, Lazy<Task<IEnumerable<MarketplacePluginVersionsDataBase>>>>();
        }

        public async Task<IEnumerable<MarketplacePluginVersionsDataBase>> GetPluginsAsync(ProjectFramework framework, Version frameworkVersion)
        {
            IEnumerable<MarketplacePluginVersionsDataBase> plugins;
            try
            {
                // Every caller for the same framework awaits the same stored fetch.
                // GetPluginsInternal supplies the fetch for a framework that is not yet in the
                // map.
                plugins = await this.frameworkGetMarketplacePluginsTasksMap.GetOrAddSafe(framework, this.GetPluginsInternal);
            }
            catch
            {
                Lazy<Task<IEnumerable<MarketplacePluginVersionsDataBase>>> removed;
                // The entry is removed before the exception is rethrown, so a failed fetch is not
                // cached and the next call starts a new one.
                this.frameworkGetMarketplacePluginsTasksMap.TryRemove(framework, out removed);
                throw;
            }

            return this.FilterPluginsByFrameworkVersion(framework, frameworkVersion, plugins);
        }

        private IEnumerable<MarketplacePluginVersionsDataBase> FilterPluginsByFrameworkVersion(ProjectFramework framework, Version frameworkVersion, IEnumerable<MarketplacePluginVersionsDataBase> plugins)
        {
            // Without a framework version, nothing is filtered and the shared list is returned.
            if (frameworkVersion == null)
            {
                return plugins;
            }

            try
            {
                SemanticVersioning.Version semanticFrameworkVersion = frameworkVersion.ToSemanticVersion();
                List<MarketplacePluginVersionsDataBase> filteredPlugins = new List<MarketplacePluginVersionsDataBase>();

                foreach (MarketplacePluginVersionsDataBase plugin in plugins)
                {
                    // The filtered entry comes from the helper by framework name and then copies
                    // the identifier, default version and framework from the source plugin.
                    MarketplacePluginVersionsDataBase filteredPlugin = MarketplacePluginVersionsHelper.GetMarketplacePluginVersions(framework.ToString());

                    filteredPlugin.Identifier = plugin.Identifier;
                    filteredPlugin.DefaultVersion = plugin.DefaultVersion;
                    filteredPlugin.Framework = plugin.Framework;

                    IEnumerable<IMarketplacePlugin> versions = plugin.Versions;
                    // For framework 3.0.0, a version whose range is ">=2.0.0" is kept and one
                    // whose range is "<3.0.0" is dropped.
                    filteredPlugin.Versions = versions.Where(version => this.IsFrameworkVersionSupported(semanticFrameworkVersion, version.SupportedVersion)).ToArray();

                    if (filteredPlugin.Versions.Any())
                    {
                        // If the default version was filtered out, the first remaining version
                        // becomes the default. Plugins with no remaining versions are left out of
                        // the result entirely.
                        if (!filteredPlugin.Versions.Any(version => version.Version == filteredPlugin.DefaultVersion))
                        {
                            filteredPlugin.DefaultVersion = filteredPlugin.Versions.First().Version;
                        }

                        filteredPlugins.Add(filteredPlugin);
                    }
                }

                return filteredPlugins;
            }
            catch (Exception e)
            {
                // Any exception during filtering falls back to the complete, unfiltered list.
                this.Logger.LogException(e);
                return plugins;
            }
        }

        private bool IsFrameworkVersionSupported(SemanticVersioning.Version frameworkVersion, string supportedVersion)
        {
            try
            {
                return SemVer.SemanticVersionExtensions.Satisfies(frameworkVersion, supportedVersion);
            }
            catch (Exception e)
            {
                // A range that cannot be evaluated keeps the version visible instead of hiding it.
                this.Logger.LogSilently(e);

                return true;
            }
        }

        private Task<IEnumerable<MarketplacePluginVersionsDataBase>> GetPluginsInternal(ProjectFramework f)
        {
            return this.RemotePluginsService.GetMarketplacePlugins(f);
        }
    }
}
