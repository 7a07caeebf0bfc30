/*
 * Adds UI helpers to IPackageJsonModel. They convert VariableViewModel lists to and from a
 * dependency's NativeScript variables and save the model after changes. Setting defaults saves
 * only when the model reports a change, while updating always saves.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Common.Data.DependencyVariables;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
    public static class PackageJsonModelExtensions
    {
        public static IPackageJsonModel AddDependency(this IPackageJsonModel packageJsonModel, string package, string version)
        {
            // Forwards null as the third argument of the instance AddDependency and returns that
            // method's result.
            return packageJsonModel.AddDependency(package, version, null);
        }

        public static async Task SetDefaultNativeScriptVariablesAsync(this IPackageJsonModel packageJsonModel, 
                                                                      string dependencyName, 
                                                                      IEnumerable<VariableViewModel> variableViewModels)
        {
            IDependencyVariables variables = GetVariables(variableViewModels);

            // SaveAsync runs only when SetDefaultNativeScriptVariables returns true; otherwise
            // nothing is written.
            if (packageJsonModel.SetDefaultNativeScriptVariables(dependencyName, variables))
            {
                await packageJsonModel.SaveAsync();
            }
        }

        public static async Task UpdateNativeScriptVariablesAsync(this IPackageJsonModel packageJsonModel, 
                                                                  string dependencyName, 
                                                                  IEnumerable<VariableViewModel> variableViewModels)
        {
            IDependencyVariables variables = GetVariables(variableViewModels);

            packageJsonModel.UpdateNativeScriptVariables(dependencyName, variables);

            // Saves unconditionally, even if the update left the contents unchanged.
            await packageJsonModel.SaveAsync();

        }

        public static IEnumerable<VariableViewModel> GetVariableViewModels(this IPackageJsonModel packageJsonModel, string dependencyName)
        {
            // Select is deferred, so a new set of VariableViewModel objects is built each time the
            // result is enumerated.
            return packageJsonModel.Contents.NativeScriptVariables.GetVariables(dependencyName)
                                                        .Data.Select(v => new VariableViewModel(v.Key, v.Value));
        }

        private static IDependencyVariables GetVariables(IEnumerable<VariableViewModel> variableViewModels)
        {
            // ToDictionary throws ArgumentException when two view models share a Name, and throws
            // when a Name is null, so names must be unique and non-null.
            IDependencyVariables variables
                = new PackageJsonVariables(variableViewModels.ToDictionary(v => v.Name, v => v.Value));
            return variables;
        }
    }
}
