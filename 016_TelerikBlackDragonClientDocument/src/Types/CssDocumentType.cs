/*
 * Describes CSS files as a code document type with one extension, an identifier, and an image path
 * and colour string for display. It opens and initialises documents through CodeDocumentType.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Core.Text;

namespace Telerik.BlackDragon.Client.Documents.Types
{
    public class CssDocumentType: CodeDocumentType
    {
        /// <summary>
        /// Because the register compares keys without regard to case, ".CSS" also resolves to this
        /// type.
        /// </summary>
        public override IEnumerable<string> FileExtensions
        {
            get { yield return ".css"; }
        }

        public override string Identifier
        {
            get { return "Css"; }
        }

        public override string ImageUri
        {
            get { return @"/Telerik.BlackDragon.Client.Documents.Core;component/Resources/css.png"; }
        }

        public override string ColorCode
        {
            get { return "#FFD76060"; }
        }
    }
}
