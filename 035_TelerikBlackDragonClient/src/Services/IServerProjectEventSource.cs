/*
 * Declares events for server project creation, deletion and renaming, solution renaming, and
 * project item creation, each with its own event argument type.
 */
using System;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Services
{
	public interface IServerProjectEventSource
	{
		event EventHandler<ServerProjectEventArgs> ProjectCreated;

		event EventHandler<ServerProjectEventArgs> ProjectDeleted;

		event EventHandler<ServerProjectRenamedEventArgs> ProjectRenamed;

		event EventHandler<ServerSolutionRenamedEventArgs> SolutionRenamed;

		event EventHandler<ServerProjectItemEventArgs> ProjectItemCreated;
	}
}
