/*
 * Describes a kind of document: whether it can be created or viewed, its image and color, which
 * file extensions belong to it, and how a file reference is opened as an IDocument.
 */
using Telerik.BlackDragon.Client.Documents;
using Telerik.BlackDragon.Common.IO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Project
{
	public interface IDocumentType
	{
		bool CanCreate { get; }
		bool CanView { get; }

		string Identifier { get; }

		string ImageUri { get; }

		string ColorCode { get; }

		IItemProperties GetItemProperties(IProjectItem prijectItem);

		IEnumerable<string> FileExtensions { get; }

		Task<IDocument> OpenDocumentAsync(FileSystemReference fileSystemReference, System.IServiceProvider serviceProvider);
	}
}
