/*
 * Declares asynchronous creation of a dev tools view for a cloud code debug session's socket URL.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator
{
    using System.Threading.Tasks;
    using UI.DevTools;

    public interface ICloudCodeDebugViewFactory
    {
        Task<IDevToolsView> Create(string debugSessionSocketUrl);
    }
}
