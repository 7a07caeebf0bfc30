/*
 * Adds an Edit Fields command, ordered after the Items page command, whose ExecuteCore receives a
 * TypeNode and asks that node to open its Structure page in the Telerik Platform Portal.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Commands
{
	[CommandExport("DataNavigator.Everlive.NavigateToStructurePage", After = "DataNavigator.Everlive.NavigateToItemsPage", Text = "Edit Fields", ImageUri = "Navigate.png", ToolTip = "Open the Structure page in the Telerik Platform Portal")]
	class NavigateToStructurePageCommand : DataNavigatorNodeCommandBase<TypeNode>
	{
		protected override void ExecuteCore(TypeNode typeNode)
		{
			typeNode.NavigateToStructurePage();
		}
	}
}
