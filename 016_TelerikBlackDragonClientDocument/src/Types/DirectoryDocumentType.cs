/*
 * Describes folders. It is exported under its own type rather than IDocumentType, so the register
 * imports it directly and returns it for directory references.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Core.Text;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents.Types
{
    [Export(typeof(DirectoryDocumentType))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class DirectoryDocumentType : DocumentType
    {
        public override string Identifier
        {
            get { return "Folder"; }
        }

        public override bool CanCreate
        {
            get { return true; }
        }

        /// <summary>
        /// The empty extension is never reached through file lookups, because
        /// GetDocumentTypeByFileReference returns UnknownDocumentType for an empty extension before
        /// it searches the dictionary.
        /// </summary>
        public override IEnumerable<string> FileExtensions
        {
            get {
                yield return string.Empty;
            }
        }
    }
}
