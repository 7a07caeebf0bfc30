/*
 * Synchronizes chosen application files by relative path, reporting progress as a Percentage and
 * handing per-file work to a caller-supplied IFileSynchronizationHandler; FilesSynchronized
 * carries the synchronized paths.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Provides file synchronization functionality.
    /// </summary>
    public interface IFileSynchronizationService
    {
        bool IsSynchronizing { get; }

        event EventHandler<EventArgs<IEnumerable<string>>> FilesSynchronized;

        /// <summary>
        /// Per-path counterpart to IsSynchronizing, which reports on the service as a whole.
        /// </summary>
        bool IsFileSynchronizing(string relativePath);
        /// <summary>
        /// Synchronizes the specified files of the application.
        /// </summary>
        Task SynchronizeFilesAsync(
            ApplicationInfo applicationInfo,
            IEnumerable<string> relativePaths,
            IProgress<Percentage> progressResolver, IFileSynchronizationHandler synchronizationHandler);
    }
}
