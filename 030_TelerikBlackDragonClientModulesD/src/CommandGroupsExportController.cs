using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator
{
    /// <summary>
    /// Controller class for exported command groups defined in the current module.
    /// </summary>
    public class CommandGroupsExportController : IController
    {
        /// <summary>
        /// The command group definition for the Debug Cloud Code group.
        /// </summary>
        [CommandGroupExport(
            "DataNavigator.Everlive.DebugCloudCode",
            Before = "DataNavigator.OpenDataItemProperties",
            After = "DataNavigator.Everlive.NavigateToFilesPage",
            Text = "Debug Cloud Code",
            ImageUri = "Debug.png")]
        public CommandGroupDefinition DebugCloudCode;
    }
}
