/*
 * Exports a command that opens a type node's permissions page, placed after the structure page
 * command. Other node types disable it through the base CanExecute check.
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
        "DataNavigator.Everlive.NavigateToPermissionsPage",
        After = "DataNavigator.Everlive.NavigateToStructurePage",
        Text = "Edit Permissions",
        ToolTip = "Open the Permissions page in the Telerik Platform Portal",
        ImageUri = Constants.NavigateImageUri)]
    internal class NavigateToPermissionsPageCommand : DataNavigatorNodeCommandBase<TypeNode>
    {
        /// <inheritdoc />
        protected override void ExecuteCore(TypeNode typeNode)
        {
            // The node comes from the parameter, or from the selected item when the parameter is
            // null.
            typeNode.NavigateToPermissionsPage();
        }
    }
}
