/*
 * Adds the relative path of one item within the project described by the base
 * ApplicationProjectInfo.
 */
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
	public class ServerProjectItemEventArgs : ServerProjectEventArgs
	{
		private readonly string relativePath;

		public string RelativePath { get { return this.relativePath; } }

		public ServerProjectItemEventArgs(ApplicationProjectInfo projectInfo, string relativePath) : base(projectInfo)
		{
			this.relativePath = relativePath;
		}
	}
}
