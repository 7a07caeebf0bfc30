/*
 * Declares events for a buildable item's build starting, finishing, being canceled or failing, and
 * exposes the item of the last build.
 */
using System;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Services
{
	public interface IBuildService
	{
		event EventHandler<BuildingEventArgs<IBuildableItem>> Building;

		event EventHandler<EventArgs<Exception>> BuildFailed;

		event EventHandler<BuiltEventArgs<IBuildableItem>> Built;

		event EventHandler<BuildCanceledEventArgs<IBuildableItem>> BuildCanceled;

		IBuildableItem LastBuildItem { get; }
	}
}
