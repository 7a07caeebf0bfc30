/*
 * Menu command base that saves unsaved files, compiles the project's TypeScript, then starts the
 * simulator with a configuration built for the project and begins monitoring simulator
 * notifications for it. The three simulator services are supplied by MEF imports and must be set
 * before ExecuteCommandForProject runs. After the save, the work continues in RunSimulatorAsync,
 * whose steps run strictly in order.
 */
namespace Telerik.BlackDragon.Client.Simulator
{
	using System.ComponentModel.Composition;
	using System.IO;
	using System.Threading.Tasks;
	using Microsoft.VisualStudioTools.Project;
	using Telerik.BlackDragon.Client.Commands;
	using Telerik.BlackDragon.Client.WelmelinProject;
	using Telerik.BlackDragon.Client.Mobile.Simulator.Services;

	/// <summary>
	/// Base command that compiles the current project and runs it in the simulator.
	/// </summary>
	public class RunInSimulatorMenuCommandBase : CurrentProjectMenuCommand
	{
		[Import]
		public ISimulatorService SimulatorService { get; set; }

		[Import]
		public ISimulatorConfigurationService SimulatorConfigurationService { get; set; }

		[Import]
		public ISimulatorNotificationService SimulatorNotificationService { get; set; }

		/// <inheritdoc/>
		protected override string DefaultCaption
		{
			get
			{
				return "Run in &Simulator";
			}
		}

		/// <inheritdoc/>
		protected override void ExecuteCommandForProject(WelmelinProjectNode projectNode)
		{
			Utilities.SaveDirtyFiles();
			// The returned task is not awaited, so the command returns while compilation and
			// launch continue asynchronously.
			this.RunSimulatorAsync(projectNode);
		}

		private async Task RunSimulatorAsync(WelmelinProjectNode projectNode)
		{
			await projectNode.CompileTypeScriptAsync();

			var configuration = await this.SimulatorConfigurationService.GetConfigurationAsync(projectNode).OnDefaultScheduler();
			// Replaces any assembly paths returned by the configuration service with the directory
			// that holds the simulator service's assembly.
			configuration.AssemblyPaths = this.GetStartupAssemblyPaths();

			await this.SimulatorService.RunSimulatorAsync(configuration).OnDefaultScheduler();
			// Monitoring starts only after the simulator launch has completed.
			this.SimulatorNotificationService.StartMonitor(projectNode);
		}

		private string GetStartupAssemblyPaths()
		{
			var simulatorAssembly = this.SimulatorService.GetType().Assembly;
			return Path.GetDirectoryName(simulatorAssembly.Location);
		}
	}
}
