/*
 * Exports a command that opens the files page for an application node. Other exports refer to its
 * identifier as an After anchor, so renaming it shifts their position.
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
        "DataNavigator.Everlive.NavigateToFilesPage",
        After = "DataNavigator.Everlive.NavigateToRolesPage",
        Text = "Edit Files",
        ToolTip = "Open the Files page in the Telerik Platform Portal",
        ImageUri = Constants.NavigateImageUri)]
    internal class NavigateToFilesPageCommand : DataNavigatorNodeCommandBase<ApplicationNode>
    {
        /// <inheritdoc />
        protected override void ExecuteCore(ApplicationNode applicationNode)
        {
            // The node here is the explicit parameter, or the selected item when the parameter was
            // null.
            applicationNode.NavigateToFilesPage();
        }
    }
}
