/*
 * Carries the solution an event concerns; SolutionClosingEventArgs builds on it to collect closing
 * tasks.
 */
using Telerik.BlackDragon.Client.Project;
using System;

namespace Telerik.BlackDragon.Client.Services
{
	public class SolutionEventArgs : EventArgs
	{
		private readonly ISolution solution;

		public ISolution Solution { get { return this.solution; } }

		public SolutionEventArgs(ISolution solution)
		{
			this.solution = solution;
		}
	}
}
