/*
 * A document whose IsDirty follows an undo service. When a subclass assigns UndoService, the
 * document subscribes to that service's IsDirtyChanged and copies its IsDirty on each change.
 */
namespace Telerik.BlackDragon.Client.Documents
{
    using System;

    using Telerik.BlackDragon.Client.Documents;
    using Telerik.BlackDragon.Common.IO;

    public abstract class UndoDocument : Document, IUndoServiceProvider
    {
        private IUndoService undoService;

        protected virtual IUndoService UndoService
        {
            get
            {
                return this.undoService;
            }
            set
            {
                // Reassigning the current instance is ignored, so the handler is not attached
                // twice.
                if (this.undoService != value)
                {
                    this.undoService = value;
                    this.undoService.IsDirtyChanged += this.OnUndoServiceIsDirtyChanged;
                }
            }
        }

        IUndoService IUndoServiceProvider.UndoService
        {
            get
            {
                return this.UndoService;
            }
        }

        public UndoDocument(FileSystemReference fileSystemReference)
            : base(fileSystemReference)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // Detaches from the current service so that it no longer updates a disposed
                // document.
                this.undoService.IsDirtyChanged -= this.OnUndoServiceIsDirtyChanged;
            }
        }

        private void OnUndoServiceIsDirtyChanged(object sender, EventArgs e)
        {
            // Reads the field rather than the sender, so the value always comes from the current
            // service.
            this.IsDirty = this.undoService.IsDirty;
        }
    }
}
