/*
 * Adds a Show Log command, ordered after the Files page command and before Properties, that asks
 * an ApplicationNode to output its cloud code log; usage of the command is tracked under the
 * CloudCode category.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Commands
{
	[CommandExport("DataNavigator.Everlive.OutputCloudCodeLog", Before = "DataNavigator.OpenDataItemProperties", After = "DataNavigator.Everlive.NavigateToFilesPage", Text = "Show Log", ImageUri = "Log.png", ToolTip = "Show the cloud code log", TrackUsage = true, TrackCategory = "CloudCode")]
	class OutputCloudCodeLogCommand : DataNavigatorNodeCommandBase<ApplicationNode>
	{
		protected override void ExecuteCore(ApplicationNode applicationNode)
		{
			applicationNode.OutputCloudCodeLog();
		}
	}
}
