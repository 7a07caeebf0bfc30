/*
 * Keeps a project's Cordova plugin variables as JSON text in the "CordovaPluginVariables" project
 * property, optionally per build configuration, and converts between that text and the variables
 * object.
 */
using Newtonsoft.Json;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.DependencyVariables;

namespace Telerik.BlackDragon.Client.Modules.Cordova
{
    public static class CordovaProjectMetadataExtensions
    {
        public static IDependencyProjectVariables GetPluginVariables(this IProjectMetadata projectMetadata, string buildConfiguration = null)
        {
            var pluginVariablesStr = projectMetadata.GetProperty("CordovaPluginVariables", buildConfiguration);
            // A missing or empty property gives an empty variables object, so callers never
            // receive null here.
            if (string.IsNullOrEmpty(pluginVariablesStr))
            {
                return new DependencyProjectVariables();
            }

            var pluginVariables = JsonConvert.DeserializeObject<DependencyProjectVariables>(pluginVariablesStr);
            return pluginVariables;
        }

        public static void SetPluginVariables(this IProjectMetadata projectMetadata, IDependencyProjectVariables pluginVariables, string buildConfiguration = null)
        {
            string pluginVariablesStr = null;
            // Empty variables are written as null instead of serialized JSON, which makes reading
            // them back take the empty-object path above.
            if (!pluginVariables.IsEmpty)
            {
                pluginVariablesStr = JsonConvert.SerializeObject(pluginVariables);
            }

            projectMetadata.SetProperty("CordovaPluginVariables", pluginVariablesStr, buildConfiguration);
        }

        public static void ResetPluginVariables(this IProjectMetadata projectMetadata)
        {
            // Removes the property without a build configuration argument, unlike the getter and
            // setter.
            projectMetadata.RemoveProperty("CordovaPluginVariables");
        }
    }
}
