using System.Linq;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile
{
    public static class LiveSyncRegistryExtensions
    {
        /// <summary>
        /// Gets the live sync context for the given root web dir reference.
        /// </summary>
        public static ILiveSyncContext GetLiveSyncContext(this ILiveSyncRegistry liveSyncRegistry, FileSystemReference rootReference)
        {
            // Returns null when no registered context has this root; if several match, the first
            // one in Items wins.
            return liveSyncRegistry.Items.FirstOrDefault(liveSyncContext => liveSyncContext.RootReference == rootReference);
        }

        /// <summary>
        /// Gets the live sync context whose root holds the given file or folder; null when none does.
        /// </summary>
        public static ILiveSyncContext GetContext(this ILiveSyncRegistry liveSyncRegistry, FileSystemReference reference)
        {
            return liveSyncRegistry.Items.FirstOrDefault(liveSyncContext => liveSyncContext.RootReference.IsAncestorOf(reference));
        }
    }
}
