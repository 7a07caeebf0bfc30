/*
 * Declares a source of file paths, given as an enumerable of strings.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Project.Services
{
    public interface IFilePathProvider
    {
        IEnumerable<string> FilePaths { get; }
    }
}
