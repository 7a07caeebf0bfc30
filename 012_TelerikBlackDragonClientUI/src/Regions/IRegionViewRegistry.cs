/*
 * Maps region names to view content: it registers by view type or by a content factory delegate,
 * looks content up by region name, and raises an event when content is registered.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.UI.Regions {
	public interface IRegionViewRegistry {
		event EventHandler<ViewRegisteredEventArgs> ContentRegistered;
		IEnumerable<object> GetContents(string regionName);
		void RegisterViewWithRegion(string regionName, Type viewType);
		void RegisterViewWithRegion(string regionName, Func<object> getContentDelegate);
	}
}
