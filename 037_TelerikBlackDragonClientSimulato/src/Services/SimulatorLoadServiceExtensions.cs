using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
	/// <summary>
	/// Extensions for the Simulator.Load service.
	/// </summary>
	public static class SimulatorLoadServiceExtensions
	{
		/// <summary>
		/// Tries to get the simulator of the service.
		/// </summary>
		/// <returns>True if the simulator is present, false otherwise</returns>
		public static bool TryGetSimulator(this ISimulatorLoadService simulatorLoadService, out IWebBrowser simulator)
		{
			simulator = null;

			// An uninitialized view counts as absent, and the out value is then null.
			if (simulatorLoadService.Simulator != null && simulatorLoadService.Simulator.IsInitialized)
			{
				simulator = simulatorLoadService.Simulator;
				return true;
			}

			return false;
		}
	}
}
