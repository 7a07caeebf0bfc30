/*
 * Adds an Edit Users command, ordered after the Edit Settings command, whose ExecuteCore receives
 * an ApplicationNode and asks that node to open the Users page of the Telerik Platform Portal.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Commands
{
	[CommandExport("DataNavigator.Everlive.NavigateToUsersPage", After = "DataNavigator.Everlive.NavigateToSettingsPage", Text = "Edit Users", ImageUri = "Navigate.png", ToolTip = "Open the Users page in the Telerik Platform Portal")]
	class NavigateToUsersPageCommand : DataNavigatorNodeCommandBase<ApplicationNode>
	{
		protected override void ExecuteCore(ApplicationNode applicationNode)
		{
			applicationNode.NavigateToUsersPage();
		}
	}
}
