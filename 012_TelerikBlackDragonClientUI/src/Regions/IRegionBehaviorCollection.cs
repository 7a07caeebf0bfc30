/*
 * A keyed set of region behaviors with add, key check and indexer, enumerated as key-behavior
 * pairs.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface IRegionBehaviorCollection : IEnumerable<KeyValuePair<string, IRegionBehavior>>
    {
        void Add(string key, IRegionBehavior regionBehavior);
        bool ContainsKey(string key);

        IRegionBehavior this[string key] { get; }
    }
}
