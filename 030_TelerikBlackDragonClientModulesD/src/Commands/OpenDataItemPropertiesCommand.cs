/*
 * Registers the Properties command for data navigator nodes; when it runs, it hands the target
 * node to OpenDataItemProperties so the node opens its own properties pane.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Commands
{
	[CommandExport("DataNavigator.OpenDataItemProperties", Text = "Properties", ImageUri = "PropertiesLight.png", ToolTip = "Open the properties pane")]
	class OpenDataItemPropertiesCommand : DataNavigatorNodeCommandBase
	{
		protected override void ExecuteCore(DataNavigatorNode dataNavigatorNode)
		{
			dataNavigatorNode.OpenDataItemProperties();
		}
	}
}
