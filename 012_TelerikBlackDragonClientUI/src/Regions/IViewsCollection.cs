/*
 * A read-only enumeration of views with a membership test and collection-change notifications.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }
}
