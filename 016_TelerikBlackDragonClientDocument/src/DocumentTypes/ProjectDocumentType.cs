/*
 * Registers, through an MEF export as an IDocumentType, a document type that claims .proj and
 * .abproject files under the identifier "Project" with its own icon. It never opens such files:
 * OpenDocumentAsync throws instead of returning a document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Documents.Types;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents.DocumentTypes
{
    [Export(typeof(IDocumentType))]
    public class ProjectDocumentType : DocumentType
    {
        private const string ProjectIdentifier = "Project";
        private const string ProjectExtension = ".proj";

        private const string ProjectImage = "/Telerik.BlackDragon.Client.Documents.Core;component/Resources/Project.png";

        public override string Identifier
        {
            get { return ProjectIdentifier; }
        }

        public override IEnumerable<string> FileExtensions
        {
            get
            {
                // Extensions are yielded lazily, so .proj always comes before .abproject when the
                // property is enumerated.
                yield return ProjectExtension;
                yield return ".abproject";
            }
        }

        public override string ImageUri
        {
            get { return ProjectImage; }
        }

        public override Task<IDocument> OpenDocumentAsync(FileSystemReference fileSystemReference, IServiceProvider serviceProvider)
        {
            // Throws immediately rather than returning a faulted task, so callers that route a
            // project file here get the exception at the call itself.
            throw new NotSupportedException();
        }
    }
}
