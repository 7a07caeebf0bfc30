/*
 * Wraps a code editor, created from an imported export factory, as the view of a code document.
 * The editor exists only after composition sets CodeEditorFactory. CodeEditor, EditorElement and
 * Activated therefore need that import done first, as CodeDocument.CreateDefaultView does.
 */
namespace Telerik.BlackDragon.Client.Documents
{
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Client.UI.Editor;

    public class CodeView : DocumentView, ICodeView
    {
        private ExportLifetimeContext<ICodeEditor> codeEditorExport;

        public ICodeEditor CodeEditor
        {
            get { return this.codeEditorExport.Value; }
        }

        [Import]
        public ExportFactory<ICodeEditor> CodeEditorFactory
        {
            set
            {
                this.codeEditorExport = value.CreateExport();
                // The editor is bound to this view's document as soon as it is created.
                this.codeEditorExport.Value.Document = this.CodeDocument;
            }
        }

        public ICodeDocument CodeDocument
        {
            get { return (ICodeDocument)this.Document; }
        }

        public override object EditorElement
        {
            get { return this.CodeEditor.Element; }
        }

        public override void Activated()
        {
            base.Activated();
            this.CodeEditor.Focus();
        }

        public CodeView(ICodeDocument document)
            : base(document)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // Disposing the export context releases the editor that was created for this view.
                this.codeEditorExport.Dispose();
            }
        }
    }
}
