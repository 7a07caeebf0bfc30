/*
 * Contract for a drop target. It can be asked whether it accepts a set of file system entries, and
 * it is handed entries that were dropped.
 */
namespace Telerik.BlackDragon.Client.UI
{
    using System.Collections.Generic;
    using Telerik.BlackDragon.Common.IO;

    public interface IFileDropTarget
    {
        bool CanAcceptDrop(IEnumerable<IFileSystemEntry> items);

        void OnItemsDropped(IEnumerable<IFileSystemEntry> items);
    }
}
