/*
 * Event data for a document being opened: the file's reference, a task that completes with the
 * document, and an optional way to cancel.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Documents;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
    public class DocumentOpeningEventArgs : EventArgs
    {
        private readonly Action cancelAction;
        private readonly FileSystemReference fileSystemReference;
        private readonly Task<IDocument> documentTask;

        public DocumentOpeningEventArgs(
            FileSystemReference fileSystemReference,
            Action cancelAction,
            Task<IDocument> documentTask)
        {
            this.fileSystemReference = fileSystemReference;
            this.cancelAction = cancelAction;
            this.documentTask = documentTask;
        }

        public FileSystemReference FileSystemReference
        {
            get
            {
                return this.fileSystemReference;
            }
        }

        /// <summary>
        /// Handlers can await this task to get the document once it is ready.
        /// </summary>
        public Task<IDocument> DocumentTask
        {
            get
            {
                return this.documentTask;
            }
        }

        public void Cancel()
        {
            // With a null cancel action, Cancel does nothing, so callers can call it without
            // checking.
            if (this.cancelAction != null)
            {
                this.cancelAction();
            }
        }
    }
}
