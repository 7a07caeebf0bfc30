using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Telerik.BlackDragon.Client.Extensions;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Provides methods for listing all paths in a directory.
    /// </summary>
    public interface IFileEnumerationService
    {
        /// <summary>
        /// Gets all files in a path (recursively).
        /// </summary>
        /// <param name="rootReference">The root path.</param>
        IEnumerable<FileSystemReference> GetFiles(FileSystemReference rootReference);
    }
}
