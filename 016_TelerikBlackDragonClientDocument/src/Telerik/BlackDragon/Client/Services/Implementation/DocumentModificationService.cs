/*
 * Applies a text replacement to the document for a file reference, opening the document first if
 * needed. TryUpdateDocumentAsync resolves a code document through OpenDocumentAsync, replaces the
 * span in its text buffer and reports whether a code document was found. Resolution prefers the
 * solution's project item and falls back to already opened documents only when the file is not a
 * project item.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Documents;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Text;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services.Implementation
{
    [Export(typeof(IDocumentModificationService))]
    public class DocumentModificationService : IDocumentModificationService
    {
        [Import]
        public ISolutionService SolutionService { get; set; }

        [Import]
        public IViewService ViewService { get; set; }

        public async Task<bool> TryUpdateDocumentAsync(FileSystemReference fileSystemReference, TextSpan span, string newText)
        {
            ICodeDocument codeDocument = await this.OpenDocumentAsync(fileSystemReference);

            if (codeDocument != null)
            {
                codeDocument.TextBuffer.Replace(span, newText);
            }

            // The result is false, and no text is changed, when the file is neither a project item
            // nor an opened document, when its item cannot be viewed, or when the document is not
            // an ICodeDocument.
            return codeDocument != null;
        }

        private async Task<ICodeDocument> OpenDocumentAsync(FileSystemReference fileSystemReference)
        {
            IDocument document = null;
            IProjectItem projectItem;

            if (this.SolutionService.TryGetProjectItem(fileSystemReference, out projectItem))
            {
                if (projectItem.IsOpen)
                {
                    document = projectItem.Document;
                }
                else
                {
                    if (projectItem.CanView())
                    {
                        await projectItem.OpenDocumentAsync();
                        document = projectItem.Document;
                    }
                }
            }
            else
            {
                document = this.ViewService.GetOpenedDocuments().FirstOrDefault(item => item.FileSystemReference == fileSystemReference);
            }

            return document as ICodeDocument;
        }
    }
}
