/*
 * Exports the command that opens the portal home page, available only when the parameter or the
 * selection is an AccountNode.
 */
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Commands
{
    /// <summary>
    /// Command for navigating to the specific page for an Everlive account.
    /// </summary>
    [CommandExport(
        "DataNavigator.Everlive.NavigateToHomePage",
        Text = "Open Telerik Platform Portal",
        ToolTip = "Open the Telerik Platform Home page",
        ImageUri = Constants.NavigateImageUri)]
    internal class NavigateToHomePageCommand : DataNavigatorNodeCommandBase<AccountNode>
    {
        /// <inheritdoc />
        protected override void ExecuteCore(AccountNode accountNode)
        {
            // The base class raises CanExecuteChanged on every selection change, so this runs only
            // for a currently valid account node.
            accountNode.NavigateToHomePage();
        }
    }
}
