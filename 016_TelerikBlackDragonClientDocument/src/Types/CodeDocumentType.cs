/*
 * Base for editable text types: each concrete subclass is exported as IDocumentType through
 * InheritedExport, which places it in the register's imported list. Every subclass can be created
 * and viewed.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core.Text;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents.Types
{
    [InheritedExport(typeof(IDocumentType))]
    public abstract class CodeDocumentType: DocumentType
    {
        [Import]
        public IFileSystemService FileSystemService { get; set; }

        public override bool CanCreate
        {
            get { return true; }
        }

        public override bool CanView
        {
            get { return true; }
        }

        /// <summary>
        /// Awaits InitializeAsync before returning, so callers always receive an initialised
        /// CodeDocument, and any exception raised during initialisation reaches the caller's await.
        /// </summary>
        public override async Task<IDocument> OpenDocumentAsync(FileSystemReference fileSystemReference, IServiceProvider serviceProvider)
        {
            var codeDocument = new CodeDocument(fileSystemReference, serviceProvider);

            await codeDocument.InitializeAsync();

            return codeDocument;
        }
    }
}
