/*
 * Base arguments carrying ApplicationInfo for solution-level events;
 * ServerSolutionRenamedEventArgs extends it with the new name.
 */
using Telerik.BlackDragon.Common.Data;
using System;

namespace Telerik.BlackDragon.Client.Services
{
	public class ServerSolutionEventArgs : EventArgs
	{
		private readonly ApplicationInfo applicationInfo;

		public ApplicationInfo ApplicationInfo { get { return this.applicationInfo; } }

		public ServerSolutionEventArgs(ApplicationInfo applicationInfo)
		{
			this.applicationInfo = applicationInfo;
		}
	}
}
