/*
 * Declares asynchronous calls that check, enable and disable live patching for a project and a
 * configuration string. The service form adds a flag that reports whether live patching is
 * supported at all.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.Core.Services;
using Telerik.BlackDragon.Client.Mobile.DebugOnDevice.ResourcesCache;

namespace Telerik.BlackDragon.Client.Mobile.Core.Services
{
    public interface ILivePatchConfigurator
    {
        Task<bool> IsLivePatchEnabledAsync(IWelmelinProject project, string configuration);

        Task EnableLivePatchAsync(IWelmelinProject project, string configuration);

        Task DisableLivePatchAsync(IWelmelinProject project, string configuration);
    }

    public interface ILivePatchService : ILivePatchConfigurator
    {
        bool IsLivePatchSupported { get; }
    }
}
