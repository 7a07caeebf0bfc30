
/*
 * View bound to one document, taking its caption and tooltip from the document's file reference.
 * It subscribes to Renamed in the constructor so bindings re-read those values after a rename, and
 * removes the subscription in Dispose(true).
 */
namespace Telerik.BlackDragon.Client.Documents
{
    public abstract class DocumentView : View, IDocumentView
    {
        private readonly IDocument document;

        public virtual IDocument Document
        {
            get
            {
                return this.document;
            }
        }

        public override string ToolTip
        {
            get
            {
                // Read through the current reference on every access, so after a rename the new
                // path is returned.
                return this.document.FileSystemReference.Path;
            }
        }

        public override string Caption
        {
            get
            {
                return this.document.FileSystemReference.DisplayName;
            }
        }

        protected DocumentView(IDocument document)
        {
            this.document = document;
            // The document's event now references this view; Dispose removes the handler.
            this.document.Renamed += this.OnDocumentRenamed;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.document.Renamed -= this.OnDocumentRenamed;
            }

            base.Dispose(disposing);
        }

        private void OnDocumentRenamed(object sender, DocumentRenamedEventArgs e)
        {
            // Only announces the names; bindings then re-read the values from the document's
            // updated reference.
            this.RaisePropertyChanged("ColorCode");
            this.RaisePropertyChanged("Caption");
            this.RaisePropertyChanged("ToolTip");
        }     
    }
}
