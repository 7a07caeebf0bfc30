using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    public interface IPluginsLoadService
    {
        /// <summary>
        /// Local folder where the plugin assets are cached.
        /// </summary>
        string CachePath { get; }

        /// <summary>
        /// Loads the locally stored assets required by the Cordova plugins.
        /// If there are no cached assets, or they are outdated when compared with version on the build server, 
        /// the assets are first downloaded from a package on the build server.
        /// </summary>
        Task LoadPluginsAssets();
    }
}
