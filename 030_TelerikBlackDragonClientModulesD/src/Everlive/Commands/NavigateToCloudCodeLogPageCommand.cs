/*
 * Exports a menu command that opens the Cloud Code log page of an application node. The node is
 * either the command parameter or, when that is null, the navigator's current selection. The base
 * class disables the command for anything that is not an ApplicationNode and re-checks that
 * whenever the selection changes.
 */
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Commands
{
    /// <summary>
    /// Command for navigating to the specific page for an Everlive application.
    /// </summary>
    [CommandExport(
        "DataNavigator.Everlive.NavigateToCloudCodeLogPage",
        Before = "DataNavigator.OpenDataItemProperties",
        After = "DataNavigator.Everlive.NavigateToFilesPage",
        Text = "Show Log",
        ToolTip = "Open the Logs page in the Telerik Platform Portal",
        ImageUri = Constants.NavigateImageUri,
        TrackCategory = "CloudCode",
        TrackUsage = true)]
    internal class NavigateToCloudCodeLogPageCommand : DataNavigatorNodeCommandBase<ApplicationNode>
    {
        /// <inheritdoc />
        protected override void ExecuteCore(ApplicationNode applicationNode)
        {
            // Reached only after the base class cast the resolved parameter to a non-null
            // ApplicationNode, so no null check is needed here.
            applicationNode.NavigateToCloudCodeLogPage();
        }
    }
}
