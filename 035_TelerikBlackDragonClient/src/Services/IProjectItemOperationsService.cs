/*
 * Declares synchronous operations that move or copy a project item into a container, add external
 * file system entries to a container, and create or update one item from an entry.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
	public interface IProjectItemOperationsService
	{
		void MoveItem(IProjectItem item, IProjectItemContainer target);

		void CopyItem(IProjectItem item, IProjectItemContainer target);

		void AddExternalItems(IProjectItemContainer target, IEnumerable<IFileSystemEntry> items);

		void CreateOrUpdateItem(IProjectItemContainer target, IFileSystemEntry fileSystemEntry);
	}
}
