/*
 * Adds the solution's new name as a string to the ApplicationInfo kept by ServerSolutionEventArgs;
 * both are set once at construction.
 */
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
	public class ServerSolutionRenamedEventArgs : ServerSolutionEventArgs
	{
		private readonly string newSolutionName;

		public string NewSolutionName { get { return this.newSolutionName; } }

		public ServerSolutionRenamedEventArgs(ApplicationInfo applicationInfo, string newSolutionName) : base(applicationInfo)
		{
			this.newSolutionName = newSolutionName;
		}
	}
}
