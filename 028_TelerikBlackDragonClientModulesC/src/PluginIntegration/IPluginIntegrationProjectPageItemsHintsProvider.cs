/*
 * Declares four sequences of hint strings for plugin-integration project pages. They cover
 * creating and selecting a project, each split between AppFeedback and Eqatec.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Modules.Cordova.Services;
using Telerik.BlackDragon.Common.Data.DependencyVariables;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    public interface IPluginIntegrationProjectPageItemsHintsProvider
    {
        IEnumerable<string> AppFeedbackProjectCreationHints { get; }
        IEnumerable<string> EqatecProjectCreationHints { get; }

        IEnumerable<string> AppFeedbackProjectSelectionHints { get; }
        IEnumerable<string> EqatecProjectSelectionHints { get; }
    }
}
