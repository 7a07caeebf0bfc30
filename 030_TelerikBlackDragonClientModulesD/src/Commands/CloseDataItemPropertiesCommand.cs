using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Commands
{
    /// <summary>
    /// Command for closing the properties pane for a data navigator node.
    /// </summary>
    [CommandExport(
        "DataNavigator.CloseDataItemProperties",
        Text = "Close Properties",
        ToolTip = "Close the properties pane")]
    internal class CloseDataItemPropertiesCommand : DataNavigatorNodeCommandBase
    {
        /// <inheritdoc />
        protected override void ExecuteCore(DataNavigatorNode dataNavigatorNode)
        {
            // Available for every DataNavigatorNode type, because this command uses the
            // non-generic base.
            dataNavigatorNode.CloseDataItemProperties();
        }
    }
}
