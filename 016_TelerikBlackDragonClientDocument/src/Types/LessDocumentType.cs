/*
 * Describes Less files as a code document type with one extension, an identifier, and an image
 * path and colour string. It opens and initialises documents through CodeDocumentType.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Core.Text;

namespace Telerik.BlackDragon.Client.Documents.Types
{
    public class LessDocumentType: CodeDocumentType
    {
        /// <summary>
        /// Registered under ".less"; the case-insensitive lookup also maps ".LESS" here.
        /// </summary>
        public override IEnumerable<string> FileExtensions
        {
            get { yield return ".less"; }
        }

        public override string Identifier
        {
            get { return "Less"; }
        }

        public override string ImageUri
        {
            get { return @"/Telerik.BlackDragon.Client.Documents.Core;component/Resources/less.png"; }
        }

        public override string ColorCode
        {
            get { return "#FF6073FF"; }
        }
    }
}
