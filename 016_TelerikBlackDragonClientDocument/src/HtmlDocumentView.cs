/*
 * Wraps a code view around an HTML view control taken from an imported MEF export factory. Setting
 * the factory creates one export, and once imports are satisfied the control is initialized with
 * the view's code editor. The control's editor element then serves as the view's editor element,
 * and the export is disposed along with the view.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Documents.Types;

namespace Telerik.BlackDragon.Client.Documents
{
    public class HtmlDocumentView : CodeView, IPartImportsSatisfiedNotification
    {
        private ExportLifetimeContext<IHtmlViewControl> htmlViewControlExport;

        [Import]
        public ExportFactory<IHtmlViewControl> HtmlViewControlFactory
        {
            set
            {
                htmlViewControlExport = value.CreateExport();
            }
        }

        public override object EditorElement
        {
            get
            {
                return this.htmlViewControlExport.Value.EditorElement;
            }
        }

        public HtmlDocumentView(ICodeDocument document) : base(document)
        {
        }

        public void OnImportsSatisfied()
        {
            this.htmlViewControlExport.Value.Initialize(this.CodeEditor);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                htmlViewControlExport.Dispose();
            }
        }
    }
}
