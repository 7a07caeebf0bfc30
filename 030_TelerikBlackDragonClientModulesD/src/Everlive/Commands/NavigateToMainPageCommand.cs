/*
 * Exports a command that opens an application node's main page in the portal. It is enabled only
 * when the parameter or the selection is an ApplicationNode.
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
        "DataNavigator.Everlive.NavigateToMainPage",
        Text = "Show Application",
        ToolTip = "Open the Project in the Telerik Platform Portal",
        ImageUri = Constants.NavigateImageUri)]
    internal class NavigateToMainPageCommand : DataNavigatorNodeCommandBase<ApplicationNode>
    {
        /// <inheritdoc />
        protected override void ExecuteCore(ApplicationNode applicationNode)
        {
            // A parameter of any other node type never reaches this call; the base class drops it
            // after a failed cast.
            applicationNode.NavigateToMainPage();
        }
    }
}
