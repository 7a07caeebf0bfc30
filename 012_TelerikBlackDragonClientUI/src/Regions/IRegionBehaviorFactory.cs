/*
 * A registry of behavior types by key; it creates a behavior from its key and enumerates its keys.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);
        bool ContainsKey(string behaviorKey);
        IRegionBehavior CreateFromKey(string key);
    }
}
