/*
 * Launches a project by delegating to whichever debug launcher the selection service currently
 * holds. LaunchFile does not use its file argument and always returns 0, so LaunchProject's
 * index.html is not used either.
 */
using Microsoft.VisualStudioTools.Project;
using Telerik.SelnoRex.DebugTarget;

namespace Telerik.BlackDragon.Client.Simulator
{
	public class WelmelinProjectLauncher : IProjectLauncher
	{
		private readonly IDebugLauncherSelectionService launcherSelectionService;

		public WelmelinProjectLauncher(IDebugLauncherSelectionService launcherSelectionService)
		{
			this.launcherSelectionService = launcherSelectionService;
		}

		public int LaunchFile(string file, bool debug)
		{
			IDebugLauncher launcher = this.launcherSelectionService.CurrentDebugLauncher;
			launcher.Launch(debug);
			return 0;
		}

		public int LaunchProject(bool debug)
		{
			return this.LaunchFile("index.html", debug);
		}
	}
}
