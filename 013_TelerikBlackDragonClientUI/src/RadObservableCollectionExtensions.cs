using Telerik.BlackDragon.Client.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Telerik.Windows.Data;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class RadObservableCollectionExtensions
{
    /// <summary>
    /// Clears and refills with notifications suspended, so listeners get a reset at the end rather
    /// than one event per item.
    /// </summary>
    public static void ReplaceAll<TItem>(this RadObservableCollection<TItem> collection, IEnumerable<TItem> items)
    {
        // Suspends a second time outside the using scope, so it is resumed explicitly after
        // the scope ends.
        collection.SuspendNotifications();

        using (collection.BeginSuspendNotifications())
        {
            collection.Clear();
            collection.AddRange(items);
        }

        collection.ResumeNotifications();
    }
}
