/*
 * Exports a command that opens the data browser page for a type node. The base class takes the
 * node from the parameter or, if that is null, from the current selection.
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
        "DataNavigator.Everlive.NavigateToItemsPage",
        Text = "Show Data Browser",
        ToolTip = "Open the Data Browser page in the Telerik Platform Portal",
        ImageUri = Constants.NavigateImageUri)]
    internal class NavigateToItemsPageCommand : DataNavigatorNodeCommandBase<TypeNode>
    {
        /// <inheritdoc />
        protected override void ExecuteCore(TypeNode typeNode)
        {
            // The base ExecuteCore(object) reaches this only with a non-null TypeNode.
            typeNode.NavigateToItemsPage();
        }
    }
}
