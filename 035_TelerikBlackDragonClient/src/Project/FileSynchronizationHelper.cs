using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
	/// <summary>
	/// Provides helper methods for file synchronization.
	/// </summary>
	public static class FileSynchronizationHelper
	{
		/// <summary>
		/// Gets the file paths of a specific <see cref="IDocumentItem"/>.
		/// If the item is an <see cref="IDocumentItemContainer{T}"/>
		/// returns the file paths of all its descendants.
		/// </summary>
		/// <param name="documentItem">The document item.</param>
		/// <returns>A collection of file paths.</returns>
		public static IEnumerable<string> GetFilePathsForSynchronizing(IDocumentItem documentItem)
		{
			var fileReferences = GetFilesForSynchronizing(documentItem);
			return fileReferences.Select(fileReference => fileReference.Path);
		}

		/// <summary>
		/// Gets the files for synchronizing of a specific <see cref="IDocumentItem"/>.
		/// If the item is an <see cref="IDocumentItemContainer{T}"/>
		/// returns all its descendants' files.
		/// </summary>
		/// <param name="documentItem">The document item.</param>
		/// <returns>A collection of <see cref="FileSystemReference"/></returns>
		public static IEnumerable<FileSystemReference> GetFilesForSynchronizing(IDocumentItem documentItem)
		{
			// A project item yields its own file first, then its children's files follow, giving a
			// depth-first pre-order list.
			var projectItem = documentItem as IProjectItem;

			if (projectItem != null)
			{
				var fileSystemReference = projectItem.FileSystemReference;
				// Directories and virtual items have no file content of their own, so only their
				// descendants can contribute paths.
				if (!fileSystemReference.IsDirectory && !fileSystemReference.IsVirtual)
				{
					yield return fileSystemReference;
				}
			}

			// An item that is not a container ends the walk here, so a leaf yields at most its own
			// file.
			var documentItemContainer = documentItem as IDocumentItemContainer;
			if (documentItemContainer == null)
			{
				yield break;
			}

			foreach (var child in documentItemContainer.Children)
			{
				// Recursion is lazy, so nothing is walked until the caller enumerates, and the
				// tree is read again on each enumeration.
				foreach (var item in GetFilesForSynchronizing(child))
				{
					yield return item;
				}
			}
		}
	}
}
