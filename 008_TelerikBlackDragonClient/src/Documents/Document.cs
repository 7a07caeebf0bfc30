/*
 * Base for an editable document bound to a file-system reference, tracking dirty and saving flags
 * and running a guarded save pipeline. Save proceeds only for a dirty document that is not already
 * saving. It raises Saving, which handlers may cancel, then sets IsSaving, awaits the subclass's
 * SaveCore, clears the dirty flag and raises Saved. A failure resets IsSaving, raises SaveFailed
 * and rethrows. ProjectItemRenamed replaces the stored reference when it matches the renamed item
 * and raises Renamed so views can refresh. The validation members report no errors unless
 * overridden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents
{
    public abstract class Document : NotificationObject, IDocument, INotifyDataErrorInfo
    {
        /// <summary>
        /// Created empty in the constructor and handed out as-is through Properties, so callers add
        /// and remove entries directly; no keys are defined by this class.
        /// </summary>
        private readonly IDictionary<string, object> properties;

        /// <summary>
        /// Not readonly because ProjectItemRenamed swaps in the new reference after a matching
        /// rename.
        /// </summary>
        private FileSystemReference fileSystemReference;

        private bool isDirty;

        private bool isSaving;

        public event EventHandler<DocumentRenamedEventArgs> Renamed;

        public event EventHandler IsDirtyChanged;

        public event EventHandler IsSavingChanged;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public event EventHandler Saved;

        public event EventHandler<CancelEventArgs> Saving;

        public event EventHandler SaveCanceled;

        public event EventHandler SaveFailed;

        public abstract Task ReloadAsync();

        /// <summary>
        /// Saves document content in <see cref="IDocument.FileSystemReference"/>. This method executes if the document is dirty.
        /// W/o calling this method the changes in the document content are not saved.
        /// </summary>
        protected abstract Task SaveCore();

        public FileSystemReference FileSystemReference
        {
            get
            {
                return this.fileSystemReference;
            }
        }

        public bool IsDirty
        {
            get
            {
                return this.isDirty;
            }
            // Notifies only on an actual change, first through the property-changed notification
            // and then through IsDirtyChanged; TrySaveCore clears the flag after a successful
            // SaveCore.
            protected set
            {
                if (this.isDirty != value)
                {
                    this.isDirty = value;

                    this.RaisePropertyChanged("IsDirty");

                    this.RaiseIsDirtyChanged();
                }
            }
        }

        public bool IsSaving
        {
            get
            {
                return this.isSaving;
            }

            // Besides notifying like IsDirty, this flag is the re-entrancy guard checked by Save.
            protected set
            {
                if (this.isSaving != value)
                {
                    this.isSaving = value;
                    this.RaisePropertyChanged("IsSaving"); 
                    this.RaiseIsSavingChanged();
                }
            }
        }

        public IDictionary<string, object> Properties
        {
            get
            {
                return this.properties;
            }
        }

        /// <summary>
        /// Together with GetErrors returning an empty sequence, the document reports no validation
        /// errors by default, and ErrorsChanged is never raised here.
        /// </summary>
        public virtual bool HasErrors
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// A null reference is tolerated by ProjectItemRenamed, which then never matches any
        /// rename.
        /// </summary>
        protected Document(FileSystemReference fileSystemReference)
        {
            this.fileSystemReference = fileSystemReference;
            this.properties = new Dictionary<string, object>();
        }

        /// <summary>
        /// Null means the document has no default view; subclasses that have one override this.
        /// </summary>
        public virtual IDocumentView CreateDefaultView()
        {
            return null;
        }

        /// <summary>
        /// Example: for a document at A, renaming A to B stores B and raises Renamed with (A, B);
        /// renaming C to D leaves the document untouched and raises nothing.
        /// </summary>
        public virtual void ProjectItemRenamed(FileSystemReference oldReference, FileSystemReference newReference)
        {
            if (this.FileSystemReference != null && this.FileSystemReference.Equals(oldReference))
            {
                this.fileSystemReference = newReference;
                this.RaiseRenamed(oldReference, newReference);
            }
        }

        private void RaiseRenamed(FileSystemReference oldReference, FileSystemReference newReference)
        {
            var eventArgs = new DocumentRenamedEventArgs(oldReference, newReference);
            this.OnRenamed(eventArgs);
        }

        protected virtual void OnRenamed(DocumentRenamedEventArgs eventArgs)
        {
            // Copying the delegate to a local keeps a handler removed between the null check and
            // the call from causing a null invocation; the other On methods follow the same
            // pattern.
            var handler = this.Renamed;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Subclasses put their cleanup in Dispose(bool), which this calls with true.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Save the content of a dirty document.
        /// </summary>
        /// <returns>True if document has been saved.</returns>
        public async Task<bool> Save()
        {
            // A clean document, or a second call made while the first is still awaiting SaveCore,
            // returns false without raising any event.
            if (this.IsDirty && !this.IsSaving)
            {
                return await this.TrySaveCore();
            }

            return false;
        }

        /// <summary>
        /// Save the content of a dirty document. The method invokes the <see cref="Saving"/>, <see cref="SaveCanceled"/>, <see cref="Saved"/> and <see cref="SaveFailed"/> events.
        /// </summary>
        /// <returns>True if document has been saved.</returns>
        private async Task<bool> TrySaveCore()
        {
            // False only when a Saving handler set Cancel; the save then stops before IsSaving is
            // touched.
            var saving = this.RaiseSaving();
            if (!saving)
            {
                this.RaiseSaveCanceled();
                return false;
            }

            // Set before awaiting so a concurrent Save call sees it and returns false.
            this.IsSaving = true;

            try
            {
                await this.SaveCore();
                // IsDirty is cleared before IsSaving drops, so handlers of IsSavingChanged already
                // see a clean document, and Saved is raised last.
                this.IsDirty = false;
                this.IsSaving = false;
                this.RaiseSaved();

                return true;
            }
            catch
            {
                // IsDirty stays true on failure, so the document can be saved again; the bare
                // throw rethrows the exception to the caller of Save.
                this.IsSaving = false;
                this.RaiseSaveFailed();
                throw;
            }
        }

        /// <summary>
        /// Inherited classes should overwrite this methods to provide custom implementation of disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        
        private void RaiseIsDirtyChanged()
        {
            var eventArgs = EventArgs.Empty;
            this.OnIsDirtyChanged(eventArgs);
        }

        /// <summary>
        /// Returns all of the validation errors associated with the current object.
        /// </summary>
        /// <param name="propertyName">The property for which to retrieve validation errors. This value can be a null value or an empty string for object-level errors.</param>
        /// <returns>A collection of errors for the specified name. If null is specified for the name parameter, errors are returned at the object level.</returns>
        public virtual IEnumerable GetErrors(string propertyName)
        {
            return Enumerable.Empty<object>();
        }

        protected virtual void OnIsDirtyChanged(EventArgs eventArgs)
        {
            var handler = this.IsDirtyChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        private void RaiseIsSavingChanged()
        {
            var eventArgs = EventArgs.Empty;
            this.OnIsSavingChanged(eventArgs);
        }

        protected virtual void OnIsSavingChanged(EventArgs eventArgs)
        {
            var handler = this.IsSavingChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        private void RaiseSaved()
        {
            var eventArgs = EventArgs.Empty;
            this.OnSaved(eventArgs);
        }

        protected virtual void OnSaved(EventArgs eventArgs)
        {
            var handler = this.Saved;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// All Saving handlers share one CancelEventArgs whose Cancel starts false, so the value
        /// left by the last handler to write it decides whether the save goes ahead.
        /// </summary>
        private bool RaiseSaving()
        {
            var eventArgs = new CancelEventArgs();

            this.OnSaving(eventArgs);

            var cancel = eventArgs.Cancel;
            return !cancel;
        }

        protected virtual void OnSaving(CancelEventArgs eventArgs)
        {
            var handler = this.Saving;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        private void RaiseSaveCanceled()
        {
            var eventArgs = EventArgs.Empty;
            this.OnSaveCanceled(eventArgs);
        }

        protected virtual void OnSaveCanceled(EventArgs eventArgs)
        {
            var handler = this.SaveCanceled;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        private void RaiseSaveFailed()
        {
            var eventArgs = EventArgs.Empty;
            this.OnSaveFailed(eventArgs);
        }

        /// <summary>
        /// Unlike the other On hooks this one is private, so subclasses observe failures only
        /// through the SaveFailed event.
        /// </summary>
        private void OnSaveFailed(EventArgs eventArgs)
        {
            var handler = this.SaveFailed;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }
    }
}
