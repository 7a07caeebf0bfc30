/*
 * Describes JSON files as a code document type with one extension. It uses the same image path and
 * colour string as JavaScriptDocumentType, and opens documents through CodeDocumentType.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Core.Text;

namespace Telerik.BlackDragon.Client.Documents.Types
{
    public class JsonDocumentType: CodeDocumentType
    {
        /// <summary>
        /// As a constant, this identifier can be compared at compile time without an instance;
        /// Identifier returns it, so the two always agree.
        /// </summary>
        public const string TypeIdentifier = "Json";

        public override IEnumerable<string> FileExtensions
        {
            get { yield return ".json"; }
        }

        public override string Identifier
        {
            get { return TypeIdentifier; }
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
