/*
 * A shared fallback document type, exported under its own type, that reports it can view and
 * create any file and picks the document by content. Text files become initialized code documents,
 * and everything else, directories included, becomes a binary document.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents.Types
{
	[Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
	public class UnknownDocumentType : DocumentType
	{
		[Import]
		public IFileSystemService FileSystemService
		{
			get;
			set;
		}

		public override bool CanView
		{
			get
			{
				return true;
			}
		}

		public override string Identifier
		{
			get
			{
				return "Unknown";
			}
		}

		public override string ImageUri
		{
			get
			{
				return "/Telerik.BlackDragon.Client.Documents.Core;component/Resources/UnknownDocument.png";
			}
		}

		public override bool CanCreate
		{
			get
			{
				return true;
			}
		}

		public async override Task<IDocument> OpenDocumentAsync(FileSystemReference fileSystemReference, IServiceProvider serviceProvider)
		{
            // The text check is awaited before the directory test, so it runs even for
            // directories.
            bool isTextFile = await FileSystemService.IsTextFileAsync(fileSystemReference);

            if (!fileSystemReference.IsDirectory && isTextFile)
            {
                var document = new CodeDocument(fileSystemReference, serviceProvider);
                // Only the code document is initialized before being returned, while the binary
                // document is returned as constructed.
                await document.InitializeAsync();

                return document;
            }
            else
            {
                return new BinaryDocument(fileSystemReference, serviceProvider);
            }
		}
	}
}
