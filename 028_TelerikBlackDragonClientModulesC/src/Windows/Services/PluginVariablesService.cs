using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.DependencyVariables;

namespace Telerik.BlackDragon.Client.Modules.Cordova.Windows.Services
{
    /// <summary>
    /// Service that saves the plugin variables in a Cordova project.
    /// </summary>
    [Export(typeof(IPluginVariablesService))]
    public class PluginVariablesService : IPluginVariablesService
    {
        /// <summary>
        /// Saves the specified variables to the project metadata.
        /// </summary>
        /// <param name="identifier">The plugin identifier.</param>
        /// <param name="variables">Plugins variables.</param>
        /// <param name="projectMetadata">Project metadata.</param>
        public void SaveVariables(
            string identifier,
            IDependencyVariables variables,
            IProjectMetadata projectMetadata)
        {
            // When configurations hold different variable values, each is saved separately so
            // their differences are kept. Otherwise one project-level value serves them all.
            if (HasDistinctVariables(projectMetadata))
            {
                // WP8 global Cordova plugin variables must not exist when the build configurations have local setting.
                projectMetadata.SetPluginVariables(DependencyProjectVariables.Empty);

                foreach (var buildConfiguration in projectMetadata.GetConfigurations())
                {
                    this.SaveVariablesCore(identifier, variables, projectMetadata, buildConfiguration);
                }
            }
            else
            {
                // A null build configuration targets the project-level variables.
                this.SaveVariablesCore(identifier, variables, projectMetadata);
            }
        }

        private void SaveVariablesCore(
            string identifier,
            IDependencyVariables variables,
            IProjectMetadata projectMetadata,
            string buildConfiguration = null)
        {
            // Read-modify-write: only this plugin's variables are replaced, and other plugins'
            // variables in the same store are kept.
            var dependencyProjectVariables = projectMetadata.GetPluginVariables(buildConfiguration);
            dependencyProjectVariables.SetVariables(identifier, variables);

            projectMetadata.SetPluginVariables(dependencyProjectVariables, buildConfiguration);
        }

        /// <summary>
        /// True when at least two configurations hold different raw CordovaPluginVariables values.
        /// Null counts as a value of its own, so one null and one set value count as distinct. Zero
        /// or one configuration gives false.
        /// </summary>
        private bool HasDistinctVariables(IProjectMetadata projectMetadata)
        {
            var result =
                from buildConfiguration in projectMetadata.GetConfigurations()
                select projectMetadata.GetProperty("CordovaPluginVariables", buildConfiguration);

            return result.Distinct().Count() > 1;
        }
    }
}
