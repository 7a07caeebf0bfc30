/*
 * Maps file extensions to document types and answers which type handles a given file. It is a
 * single shared instance: once its imports are set, OnImportsSatisfied registers each imported
 * IDocumentType that is not yet present, storing it under every extension it declares in a
 * case-insensitive dictionary. Directories resolve to the imported DirectoryDocumentType without
 * touching the dictionary. Every lookup that fails falls back to the imported UnknownDocumentType.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.Documents.Types;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents
{
	[Export(typeof(IDocumentTypeRegister))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class DocumentTypeRegister : IDocumentTypeRegister, IPartImportsSatisfiedNotification
	{
		private readonly IDictionary<string, IDocumentType> documentTypesByExtension;

		[ImportMany(AllowRecomposition = true)]
		public IEnumerable<IDocumentType> DefaultDocumentTypeImports { get; set; }

		[Import]
		public DirectoryDocumentType DirectoryDocumentType { get; set; }

		[Import]
		public UnknownDocumentType UnknownDocumentType { get; set; }

        public DocumentTypeRegister()
        {
            // OrdinalIgnoreCase lets ".HTML" find the type registered under ".html".
            this.documentTypesByExtension = new Dictionary<string, IDocumentType>(System.StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A type is stored once for each of its extensions, so Distinct keeps HtmlDocumentType,
        /// with two entries, from being listed twice; a type with no extensions never appears.
        /// </summary>
        public IEnumerable<IDocumentType> DocumentTypes => this.documentTypesByExtension.Values.Distinct();

        /// <summary>
        /// Dictionary.Add throws ArgumentException when an extension is already taken, so a type
        /// registered twice, or two types sharing an extension, fail here, and entries added before
        /// the throw remain.
        /// </summary>
        public void Register(IDocumentType documentType)
        {
            foreach (var supportedExtension in documentType.FileExtensions)
            {
                this.documentTypesByExtension.Add(supportedExtension, documentType);
            }
        }

        public IDocumentType GetDocumentTypeByFileReference(FileSystemReference reference)
        {
            // Checks run in a fixed order: directory, then virtual, then a missing extension, then
            // the dictionary; an unmatched extension also yields UnknownDocumentType.
            if (reference.IsDirectory)
            {
                return DirectoryDocumentType;
            }

            if (reference.IsVirtual)
            {
                return UnknownDocumentType;
            }

            var extension = reference.Extension;

            if (string.IsNullOrEmpty(extension))
            {
                return UnknownDocumentType;
            }

            IDocumentType fileType;

            return this.documentTypesByExtension.TryGetValue(extension, out fileType) ? fileType : UnknownDocumentType;
        }

        /// <summary>
        /// This has no empty check: a null extension makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public IDocumentType GetDocumentTypeByFileExtension(string extension)
        {
            IDocumentType fileType;

            return this.documentTypesByExtension.TryGetValue(extension, out fileType) ? fileType : UnknownDocumentType;
        }

        public IDocumentType GetDirectoryDocumentType()
        {
            return DirectoryDocumentType;
        }

        public void OnImportsSatisfied()
        {
            // The reference comparison skips types already stored, so recomposition does not
            // re-add them and hit the duplicate-key exception in Add; a type with no extensions is
            // never stored, so it passes this filter every time but adds nothing.
            var typesNotRegisteredYet =
                DefaultDocumentTypeImports.Where(type => !this.documentTypesByExtension.Values.Any(registeredType => registeredType == type));

            foreach (var type in typesNotRegisteredYet)
            {
                Register(type);
            }
        }
    }
}
