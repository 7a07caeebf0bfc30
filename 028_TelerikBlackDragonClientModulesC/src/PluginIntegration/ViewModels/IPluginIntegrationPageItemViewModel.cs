/*
 * Declares what a plugin-integration page item exposes: the next page's identifier, a readiness
 * flag and an asynchronous project key.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    public interface IPluginIntegrationPageItemViewModel
    {
        string NextPageIdentifier { get; }
        bool IsReadyToSubmit { get; }
        Task<string> GetProjectKeyAsync();
    }
}
