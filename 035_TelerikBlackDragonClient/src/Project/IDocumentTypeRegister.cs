/*
 * Keeps the registered document types and finds one by file reference or extension, or returns the
 * type used for directories.
 */
using Telerik.BlackDragon.Common.IO;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Project
{
	public interface IDocumentTypeRegister
	{
		IEnumerable<IDocumentType> DocumentTypes { get; }
		void Register(IDocumentType documentType);
		IDocumentType GetDocumentTypeByFileReference(FileSystemReference reference);
		IDocumentType GetDocumentTypeByFileExtension(string extension);
		IDocumentType GetDirectoryDocumentType();
	}
}
