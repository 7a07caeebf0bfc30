/*
 * Carries the project an event concerns; it is set at construction and exposed read-only.
 */
using System;

namespace Telerik.BlackDragon.Client.Project
{
	public class ProjectEventArgs : EventArgs
	{
		private readonly IProject project;

		public IProject Project { get { return this.project; } }

		public ProjectEventArgs(IProject project)
		{
			this.project = project;
		}
	}
}
