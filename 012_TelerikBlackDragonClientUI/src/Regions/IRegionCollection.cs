/*
 * Regions stored and found by name, with add, remove and existence checks, raising
 * collection-changed notifications.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Telerik.BlackDragon.Client.UI.Services;

namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface IRegionCollection : IEnumerable<IRegion>, INotifyCollectionChanged
    {
        IRegion this[string regionName] { get; }
        void Add(IRegion region);
        bool Remove(string regionName);
        bool ContainsRegionWithName(string regionName);
    }
}
