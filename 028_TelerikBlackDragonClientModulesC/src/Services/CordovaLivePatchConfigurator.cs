using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Core.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Modules.Cordova.Services
{
    /// <summary>
    /// Represents LivePatch configurator for Apache Cordova projects.
    /// </summary>
    [Export(typeof(ILivePatchConfigurator))]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    [TenantFeature(ServiceType = "appbuilder", UserQuota = "AppManagerLiveSync")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class CordovaLivePatchConfigurator : ILivePatchConfigurator
    {
        /// <summary>
        /// Determines whether LivePatch functionality is enabled for the provided project.
        /// </summary>
        /// <param name="project">The project of interest.</param>
        /// <param name="configuration">The project's configuration.</param>
        /// <returns>True if the project is enabled; otherwise false.</returns>
        public Task<bool> IsLivePatchEnabledAsync(IWelmelinProject project, string configuration)
        {
            // Checks the given configuration only; LivePatch can be on in one build configuration
            // and off in another.
            return TaskHelpers.FromResult(project.Metadata.IsPluginInstalled("com.telerik.LivePatch", configuration));
        }

        /// <summary>
        /// Enables the LivePatch functionality.
        /// </summary>
        /// <param name="project">The project in which the LivePatch functionality should be enabled.</param>
        /// <param name="configuration">The project's configuration.</param>
        public Task EnableLivePatchAsync(IWelmelinProject project, string configuration)
        {
            // Runs the metadata change on a thread-pool thread so the caller is not blocked while
            // the project metadata is written.
            return Task.Run(() => project.Metadata.InstallPlugin("com.telerik.LivePatch", configuration));
        }

        /// <summary>
        /// Disables the LivePatch functionality.
        /// </summary>
        /// <param name="project">The project in which the LivePatch functionality should be disabled.</param>
        /// <param name="configuration">The project's configuration.</param>
        public Task DisableLivePatchAsync(IWelmelinProject project, string configuration)
        {
            // Removes the plugin only from the given configuration; other configurations keep
            // their own setting.
            return Task.Run(() => project.Metadata.UninstallPlugin("com.telerik.LivePatch", configuration));
        }
    }
}
