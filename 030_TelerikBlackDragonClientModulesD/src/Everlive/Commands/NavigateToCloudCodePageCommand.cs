/*
 * Exports a command that opens the Cloud Code page for a type node. Its export places it after the
 * Edit Permissions command and before Open Data Item Properties. The command is disabled when
 * neither the parameter nor the current selection is a TypeNode.
 */
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Commands
{
    /// <summary>
    /// Command for navigating to the specific page for an Everlive type.
    /// </summary>
    [CommandExport(
        "DataNavigator.Everlive.NavigateToCloudCodePage",
        Before = "DataNavigator.OpenDataItemProperties",
        After = "DataNavigator.Everlive.NavigateToPermissionsPage",
        Text = "Edit Cloud Code",
        ToolTip = "Open the Cloud Code page in the Telerik Platform Portal",
        ImageUri = Constants.NavigateImageUri,
        TrackCategory = "CloudCode",
        TrackUsage = true)]
    internal class NavigateToCloudCodePageCommand : DataNavigatorNodeCommandBase<TypeNode>
    {
        /// <inheritdoc />
        protected override void ExecuteCore(TypeNode typeNode)
        {
            // The base ExecuteCore(object) silently skips this call when the parameter does not
            // cast to TypeNode, so a wrong parameter does nothing rather than throwing.
            typeNode.NavigateToCloudCodePage();
        }
    }
}
