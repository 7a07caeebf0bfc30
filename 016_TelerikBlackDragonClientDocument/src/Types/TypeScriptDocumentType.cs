/*
 * Describes TypeScript files as a code document type with one extension, an identifier, and an
 * image path and colour string. It opens and initialises documents through CodeDocumentType.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Core.Text;

namespace Telerik.BlackDragon.Client.Documents.Types
{
    public class TypeScriptDocumentType : CodeDocumentType
    {
        /// <summary>
        /// Registered under ".ts"; another type claiming ".ts" would make Register throw.
        /// </summary>
        public override IEnumerable<string> FileExtensions
        {
            get { yield return ".ts"; }
        }

        public override string Identifier
        {
            get { return "TypeScript"; }
        }

        public override string ImageUri
        {
            get { return @"/Telerik.BlackDragon.Client.Documents.Core;component/Resources/ts.png"; }
        }

        public override string ColorCode
        {
            get { return "#FF007ACC"; }
        }
    }
}
