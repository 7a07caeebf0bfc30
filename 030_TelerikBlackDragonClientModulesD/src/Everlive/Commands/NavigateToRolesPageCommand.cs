/*
 * Adds an Edit Roles command, ordered after the Edit Users command, whose ExecuteCore receives an
 * ApplicationNode and asks that node to open the Roles page of the Telerik Platform Portal.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Commands
{
	[CommandExport("DataNavigator.Everlive.NavigateToRolesPage", After = "DataNavigator.Everlive.NavigateToUsersPage", Text = "Edit Roles", ImageUri = "Navigate.png", ToolTip = "Open the Roles page in the Telerik Platform Portal")]
	class NavigateToRolesPageCommand : DataNavigatorNodeCommandBase<ApplicationNode>
	{
		protected override void ExecuteCore(ApplicationNode applicationNode)
		{
			applicationNode.NavigateToRolesPage();
		}
	}
}
