/*
 * Declares something that builds asynchronously and returns BuildResultData. It has events for
 * start, success, failure and cancellation, and keeps its most recent result.
 */
using Telerik.BlackDragon.Common.Data;
using System;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Project
{
	public interface IBuildableItem
	{
		event EventHandler<BuildingEventArgs> Building;
		event EventHandler<BuiltEventArgs> Built;
		event EventHandler<EventArgs<Exception>> BuildFailed;
		event EventHandler<BuildCanceledEventArgs> BuildCanceled;

		BuildResultData LastBuildResult { get; }

		Task<BuildResultData> Build(BuildRequestData buildRequest);
	}
}
