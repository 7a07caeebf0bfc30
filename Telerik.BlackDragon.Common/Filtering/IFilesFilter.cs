namespace Telerik.BlackDragon.Common.Filtering
{
    using System.Collections.Generic;
    using Telerik.BlackDragon.Common.IO;

    /// <summary>
    /// Picks the files that take part (in a build, a live sync or a cloud sync).
    /// </summary>
    public interface IFilesFilter
    {
        /// <summary>
        /// The files that pass, in their order.
        /// </summary>
        IEnumerable<FileSystemReference> Apply(IEnumerable<FileSystemReference> files);

        /// <summary>
        /// True when the file passes.
        /// </summary>
        bool IsMatch(FileSystemReference file);
    }
}
