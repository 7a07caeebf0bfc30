/*
 * Adds the project's new name as a plain string, while the base keeps the ApplicationProjectInfo
 * passed by the caller.
 */
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
	public class ServerProjectRenamedEventArgs : ServerProjectEventArgs
	{
		private readonly string newProjectName;

		public string NewProjectName { get { return this.newProjectName; } }

		public ServerProjectRenamedEventArgs(ApplicationProjectInfo projectInfo, string newProjectName) : base(projectInfo)
		{
			this.newProjectName = newProjectName;
		}
	}
}
