/*
 * Declares how to apply dependency variables to a plugin in the current project, and how to look
 * up a plugin's version.
 */
using System;
using Telerik.BlackDragon.Common.Data.DependencyVariables;

namespace Telerik.BlackDragon.Client.Modules.Cordova
{
    public interface IPluginVariablesHelper
    {
        void SetVariablesOnCurrentProject(string pluginIdentifier, IDependencyVariables variables);
        bool TryGetPluginVersion(string pluginIdentifier, out Version version);
    }
}
