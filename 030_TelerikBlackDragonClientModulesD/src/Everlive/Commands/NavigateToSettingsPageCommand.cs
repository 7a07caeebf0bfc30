/*
 * Adds an Edit Settings command, ordered after the Main page command, whose ExecuteCore receives
 * an ApplicationNode and asks that node to open the Settings page of the Telerik Platform Portal.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Commands
{
	[CommandExport("DataNavigator.Everlive.NavigateToSettingsPage", After = "DataNavigator.Everlive.NavigateToMainPage", Text = "Edit Settings", ImageUri = "Navigate.png", ToolTip = "Open the Settings page in the Telerik Platform Portal")]
	class NavigateToSettingsPageCommand : DataNavigatorNodeCommandBase<ApplicationNode>
	{
		protected override void ExecuteCore(ApplicationNode applicationNode)
		{
			applicationNode.NavigateToSettingsPage();
		}
	}
}
