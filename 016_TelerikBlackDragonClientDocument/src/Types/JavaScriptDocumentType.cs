/*
 * Describes JavaScript files as a code document type with one extension, an identifier, and an
 * image path and colour string. It opens and initialises documents through CodeDocumentType.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Core.Text;

namespace Telerik.BlackDragon.Client.Documents.Types
{
    public class JavaScriptDocumentType : CodeDocumentType
    {
        /// <summary>
        /// Registered under ".js"; the case-insensitive lookup also maps ".JS" here.
        /// </summary>
        public override IEnumerable<string> FileExtensions
        {
            get { yield return ".js"; }
        }

        public override string Identifier
        {
            get { return "JavaScript"; }
        }

        public override string ImageUri
        {
            get { return @"/Telerik.BlackDragon.Client.Documents.Core;component/Resources/js.png"; }
        }

        public override string ColorCode
        {
            get { return "#FF51CA4E"; }
        }
    }
}
