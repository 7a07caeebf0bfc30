using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents.Types
{
    public partial class DirectoryDocumentType
    {
        /// <summary>
        /// A folder has no document to open; CanView is false, so callers do not ask for one.
        /// </summary>
        public override Task<IDocument> OpenDocumentAsync(FileSystemReference fileSystemReference, IServiceProvider serviceProvider)
        {
            throw new NotSupportedException("A folder cannot be opened as a document.");
        }
    }
}
