/*
 * An open document bound to a FileSystemReference. It tracks unsaved changes through IsDirty and
 * reports each save through Saving, Saved, SaveCanceled and SaveFailed; because Saving passes
 * CancelEventArgs, a handler can cancel the save. INotifyDataErrorInfo here resolves to the
 * interface declared in the enclosing Telerik.BlackDragon.Client namespace, which wins over the
 * using directive.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents
{
    public interface IDocument : INotifyPropertyChanged, IDisposable, INotifyDataErrorInfo
    {
        event EventHandler<DocumentRenamedEventArgs> Renamed;
        event EventHandler IsDirtyChanged;
        event EventHandler IsSavingChanged;
        event EventHandler Saved;
        event EventHandler<CancelEventArgs> Saving;
        event EventHandler SaveCanceled;
        event EventHandler SaveFailed;

        FileSystemReference FileSystemReference { get; }
        bool IsDirty { get; }
        bool IsSaving { get; }
        IDictionary<string, object> Properties { get; }

        void ProjectItemRenamed(FileSystemReference oldReference, FileSystemReference newReference);
        IDocumentView CreateDefaultView();
        Task<bool> Save();
        Task ReloadAsync();
    }
}
