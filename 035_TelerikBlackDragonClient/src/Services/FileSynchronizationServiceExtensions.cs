/*
 * Adds convenience overloads to IFileSynchronizationService. The item-based methods first turn a
 * document item into file paths with FileSynchronizationHelper. That helper walks containers
 * recursively and keeps only project items that are neither directories nor virtual. The
 * path-based overloads fill in missing arguments, such as Progress<Percentage>.None for progress
 * and a null handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Services
{
	public static class FileSynchronizationServiceExtensions
	{
		/// <summary>
		/// Returns true if the service reports any collected path as synchronizing. Any stops at
		/// the first match, and the path walk is lazy, so the tree walk stops there too. An item
		/// with no files gives false.
		/// </summary>
		public static bool IsItemSynchronizing(this IFileSynchronizationService synchronizationService, IDocumentItem documentItem)
		{
			var relativePaths = FileSynchronizationHelper.GetFilePathsForSynchronizing(documentItem);

			return relativePaths.Any(synchronizationService.IsFileSynchronizing);
		}

		/// <summary>
		/// Passes null as the synchronization handler.
		/// </summary>
		public static Task SynchronizeFilesAsync(this IFileSynchronizationService synchronizationService, ApplicationInfo applicationInfo, IEnumerable<string> relativePaths, IProgress<Percentage> progressResolver)
		{
			return synchronizationService.SynchronizeFilesAsync(applicationInfo, relativePaths, progressResolver, null);
		}

		/// <summary>
		/// Supplies Progress&lt;Percentage&gt;.None as the progress argument.
		/// </summary>
		public static Task SynchronizeFilesAsync(this IFileSynchronizationService synchronizationService, ApplicationInfo applicationInfo, IEnumerable<string> relativePaths)
		{
			return synchronizationService.SynchronizeFilesAsync(applicationInfo, relativePaths, Telerik.BlackDragon.Client.Progress<Percentage>.None);
		}

		/// <summary>
		/// With the params form, a call such as SynchronizeFilesAsync(info, "a.js", "b.css")
		/// arrives as a two-element array.
		/// </summary>
		public static Task SynchronizeFilesAsync(this IFileSynchronizationService synchronizationService, ApplicationInfo applicationInfo, params string[] relativePaths)
		{
			return synchronizationService.SynchronizeFilesAsync(applicationInfo, relativePaths, Telerik.BlackDragon.Client.Progress<Percentage>.None);
		}

		/// <summary>
		/// Synchronizes every eligible file under the item. Paths come parent first, then each
		/// child's subtree in order, and directory references themselves are never sent.
		/// </summary>
		public static Task SynchronizeDescendantsAsync(this IFileSynchronizationService synchronizationService, ApplicationInfo applicationInfo, IDocumentItem documentItem)
		{
			var relativePaths = FileSynchronizationHelper.GetFilePathsForSynchronizing(documentItem);

			return synchronizationService.SynchronizeFilesAsync(applicationInfo, relativePaths, Telerik.BlackDragon.Client.Progress<Percentage>.None);
		}

		/// <summary>
		/// Same as the overload above, but forwards a handler supplied by the caller together with
		/// the collected paths.
		/// </summary>
		public static Task SynchronizeDescendantsAsync(this IFileSynchronizationService synchronizationService, ApplicationInfo applicationInfo, IDocumentItem documentItem, IFileSynchronizationHandler synchronizationHandler)
		{
			var relativePaths = FileSynchronizationHelper.GetFilePathsForSynchronizing(documentItem);

			return synchronizationService.SynchronizeFilesAsync(applicationInfo, relativePaths, Telerik.BlackDragon.Client.Progress<Percentage>.None, synchronizationHandler);
		}
	}
}
