/*
 * Exports as an IDocumentType a code document type for plain-text files, with the identifier
 * "Text", a colour code, an icon resource and the extensions .txt and .log.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Documents.Types;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Documents.Types
{
    [Export(typeof(IDocumentType))]
    public class TextDocumentType : CodeDocumentType
    {
        public override IEnumerable<string> FileExtensions
        {
            get
            {
                // Extensions are yielded lazily in this order each time the property is
                // enumerated.
                yield return ".txt"; yield return ".log";
            }
        }

        public override string Identifier
        {
            get { return "Text"; }
        }

        public override string ColorCode
        {
            get { return "#FFADADAD"; }
        }

        public override string ImageUri
        {
            get
            {
                return "/Telerik.BlackDragon.Client.Documents.Core;component/Resources/TextDocument.png";
            }
        }
    }
}
