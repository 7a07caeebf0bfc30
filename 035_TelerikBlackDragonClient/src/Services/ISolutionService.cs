/*
 * Declares the holder of the current solution, which opens and closes it and raises opened, ready,
 * closing and closed events on top of the solution, project and document item events.
 */
using System;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.Services
{
	public interface ISolutionService : ISolutionEventSource, IProjectEventSource, IDocumentItemEventSource
	{
		ISolution CurrentSolution { get; }

		event EventHandler<SolutionEventArgs> SolutionOpened;

		event EventHandler<SolutionEventArgs> SolutionReady;

		event EventHandler<SolutionClosingEventArgs> SolutionClosing;

		/// <summary>
		/// Carries a string rather than the solution object.
		/// </summary>
		event EventHandler<EventArgs<string>> SolutionClosed;

		void OpenSolution(ISolution solution);

		void CloseSolution();
	}
}
