using Telerik.BlackDragon.Client.Mobile.Simulator.Services;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
	using System.ComponentModel.Composition;

	/// <summary>
	/// Extends the configuration required to start the simulator.
	/// </summary>
	[Export(typeof(ISimulatorConfigurationProvider))]
	internal class SimulatorConfigurationProvider : SimulatorConfigurationProviderBase
	{
		/// <inheritdoc/>
		protected override string GetProjectBasePath(Mobile.IWelmelinProject project)
		{
			// The simulator's base path is the project's folder on the file system.
			return project.FileSystemReference.Path;
		}
	}
}
