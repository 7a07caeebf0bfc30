/*
 * Base arguments carrying ApplicationProjectInfo, which the server item and rename arguments
 * extend with a relative path or a new name.
 */
using Telerik.BlackDragon.Common.Data;
using System;

namespace Telerik.BlackDragon.Client.Services
{
	public class ServerProjectEventArgs : EventArgs
	{
		private readonly ApplicationProjectInfo projectInfo;

		public ApplicationProjectInfo ProjectInfo { get { return this.projectInfo; } }

		public ServerProjectEventArgs(ApplicationProjectInfo projectInfo)
		{
			this.projectInfo = projectInfo;
		}
	}
}
