/*
 * Checks that the service reports every non-virtual file in an item's subtree, the item included,
 * as available.
 */
using System.Linq;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Project
{
    public static class IFileAvailabilityServiceExtensions
    {
        public static bool IsItemHeirarchyAvailable(
            this IFileAvailabilityService fileAvailabilityService,
            IDocumentItem item)
        {
            // Directories and virtual references are skipped. If nothing is left, All returns
            // true.
            var items = item.Descendants
                .Where(descendant => !descendant.FileSystemReference.IsVirtual && descendant.IsFile());

            if (!item.FileSystemReference.IsVirtual && item.IsFile())
            {
                items = items.Concat(new[] { item });
            }

            return items
                .All(descendant => fileAvailabilityService.IsFileAvailable(descendant.FileSystemReference));
        }
    }
}
