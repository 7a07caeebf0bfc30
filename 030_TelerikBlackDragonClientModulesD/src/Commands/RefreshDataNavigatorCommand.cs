/*
 * Registers a Refresh command, ordered after the Properties command, that asks the imported data
 * navigator service to reload its nodes; the async load is started but not awaited.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Services;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Commands
{
	[CommandExport("DataNavigator.RefreshDataNavigator", After = "DataNavigator.OpenDataItemProperties", Text = "Refresh", ImageUri = "Refresh.png", ToolTip = "Refresh Data Navigator")]
	class RefreshDataNavigatorCommand : ParameterlessCommandBase
	{
		/// <summary>
		/// Filled in by composition before the command can run; ExecuteCore calls it with no null
		/// check.
		/// </summary>
		[Import]
		public IDataNavigatorService DataNavigatorService { get; set; }

		protected override void ExecuteCore()
		{
			DataNavigatorService.LoadNavigatorNodesAsync();
		}
	}
}
