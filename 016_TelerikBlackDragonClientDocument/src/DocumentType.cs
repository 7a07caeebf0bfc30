using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents
{
    /// <summary>
    /// Holds the defaults shared by every document type: it cannot be created or viewed, has no
    /// image or colour, claims no file extensions and has no item properties. Subclasses override
    /// only what differs and must supply an identifier and a way to open documents.
    /// </summary>
    public abstract class DocumentType: IDocumentType
    {
        public abstract string Identifier { get; }

        public virtual bool CanCreate
        {
            get { return false;  }
        }

        public virtual bool CanView
        {
            get { return false; }
        }

        public virtual string ImageUri
        {
            get { return string.Empty; }
        }

        public virtual string ColorCode
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// DocumentTypeRegister stores a type under each extension returned here, so a type left
        /// with this empty default is never found by extension lookup.
        /// </summary>
        public virtual IEnumerable<string> FileExtensions
        {
            get { return Enumerable.Empty<string>(); }
        }

        /// <summary>
        /// Null means the type offers no item properties, so callers must check for it.
        /// </summary>
        public virtual IItemProperties GetItemProperties(IProjectItem projectItem)
        {
            return null;
        }

        public abstract Task<IDocument> OpenDocumentAsync(FileSystemReference fileSystemReference, IServiceProvider serviceProvider);
    }
}
