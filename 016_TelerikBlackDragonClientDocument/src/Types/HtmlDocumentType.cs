/*
 * Describes HTML files as a code document type with two extensions, an identifier, and an image
 * path and colour string. It opens files as HtmlDocument instead of the CodeDocument used by the
 * base type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core.Text;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents.Types
{
    public class HtmlDocumentType : CodeDocumentType
    {
        /// <summary>
        /// Both extensions map to this one instance, so a file ending in .htm or .html opens the
        /// same way, and a second type claiming either extension makes Register throw.
        /// </summary>
        public override IEnumerable<string> FileExtensions
        {
            get
            {
                yield return ".htm";
                yield return ".html";
            }
        }

        public override string Identifier
        {
            get { return "HTML"; }
        }

        public override string ImageUri
        {
            get { return @"/Telerik.BlackDragon.Client.Documents.Core;component/Resources/html.png"; }
        }

        public override string ColorCode
        {
            get { return "#FFFDAA59"; }
        }

        /// <summary>
        /// Keeps the base type's order of steps: it constructs the document, awaits
        /// InitializeAsync, and only then returns it.
        /// </summary>
        public override async Task<IDocument> OpenDocumentAsync(FileSystemReference fileSystemReference, IServiceProvider serviceProvider)
        {
            var htmlDocument = new HtmlDocument(fileSystemReference, serviceProvider);

            await htmlDocument.InitializeAsync();

            return htmlDocument;
        }
    }
}
