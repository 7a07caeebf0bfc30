/*
 * Declares asynchronous retrieval of plugin view models for a project's metadata. It returns
 * either the integrated plugins or the plugins found under a file-system root reference.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Modules.Cordova.ViewModels
{
    public interface IPluginViewModelProvider
    {
        Task<IEnumerable<PluginViewModel>> GetIntegratedPluginsAsync(IProjectMetadata projectMetadata);

        Task<IEnumerable<PluginViewModel>> GetPluginsAsync(IProjectMetadata projectMetadata, FileSystemReference rootReference);
    }
}
