/*
 * Carries the old and new file system references of a renamed document; both properties have
 * public setters, so handlers can change them after construction.
 */
using System;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents
{
    public class DocumentRenamedEventArgs : EventArgs
    {
        public FileSystemReference OldName { get; set; }

        public FileSystemReference NewName { get; set; }

        public DocumentRenamedEventArgs(
            FileSystemReference oldName,
            FileSystemReference newName)
        {
            this.OldName = oldName;
            this.NewName = newName;
        }
    }
}
