/*
 * Describes one plugin's integration. It gives flags and a title for the configure step, default
 * and simple variable sets, and descriptions of each variable. It also applies variables and
 * resolves a project key from an app id.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.DependencyVariables;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    public interface IPluginIntegrationService
    {
        bool CanAutoConfigure { get; }
        bool SupportsAppId { get; }
        string ConfigureTitle { get; }
        Task<IDependencyVariables> GetDefaultVariablesAsync(string projectKey);
        IDependencyVariables GetSimpleConfigurableVariables();
        string GetVariableDescription(string variableName);
        void Configure(IDependencyVariables variables);
        Task<string> GetProjectKeyAsync(string appId, bool isNewApp);
    }
}
