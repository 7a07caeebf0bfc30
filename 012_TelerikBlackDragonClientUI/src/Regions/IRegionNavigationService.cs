/*
 * Asynchronous navigation bound to one region, with a journal and with Navigating, Navigated and
 * NavigationFailed events.
 */
using System;

namespace Telerik.BlackDragon.Client.UI.Regions
{
	public interface IRegionNavigationService : INavigateAsync
    {
        IRegion Region { get; set; }

        IRegionNavigationJournal Journal { get; }

        event EventHandler<RegionNavigationEventArgs> Navigating;
        event EventHandler<RegionNavigationEventArgs> Navigated;
        event EventHandler<RegionNavigationFailedEventArgs> NavigationFailed;
    }
}
