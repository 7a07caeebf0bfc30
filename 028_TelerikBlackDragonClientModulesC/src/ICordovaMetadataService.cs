using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.CordovaPlugins;

namespace Telerik.BlackDragon.Client.Modules.Cordova
{
    /// <summary>
    /// The framework metadata service of Cordova projects: the versions, platforms and plugins that each Cordova
    /// version supports.
    /// </summary>
    public interface ICordovaMetadataService : IFrameworkMetadataService<ICordovaVersionsMetadata>
    {
    }
}
