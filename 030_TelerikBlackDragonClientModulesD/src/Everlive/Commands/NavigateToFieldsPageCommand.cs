/*
 * Exports a command that opens the fields page for a field node, placed before Open Data Item
 * Properties. The base class resolves a null parameter to the navigator's selected item.
 */
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Commands
{
    /// <summary>
    /// Command for navigating to the specific page for an Everlive field.
    /// </summary>
    [CommandExport(
        "DataNavigator.Everlive.NavigateToFieldsPage",
        Before = "DataNavigator.OpenDataItemProperties",
        Text = "Edit Fields",
        ToolTip = "Open the Structure page in the Telerik Platform Portal",
        ImageUri = Constants.NavigateImageUri)]
    internal class NavigateToFieldsPageCommand : DataNavigatorNodeCommandBase<FieldNode>
    {
        /// <inheritdoc />
        protected override void ExecuteCore(FieldNode fieldNode)
        {
            // Only FieldNode parameters reach this method; any other node type makes the base
            // CanExecute return false.
            fieldNode.NavigateToFieldsPage();
        }
    }
}
