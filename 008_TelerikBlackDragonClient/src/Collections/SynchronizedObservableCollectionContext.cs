/*
 * Process-wide context that collection changes are sent through; when it is null they run inline.
 */
using System.Threading;

namespace Telerik.BlackDragon.Client.Collections
{
    public static class SynchronizedObservableCollectionContext
    {
        public static SynchronizationContext DispatcherSynchronizationContext { get; set; }
    }
}
