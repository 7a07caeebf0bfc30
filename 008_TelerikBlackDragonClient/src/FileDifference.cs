using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// One entry in a local-versus-remote comparison. Which references are filled depends on
    /// DifferenceType.
    /// </summary>
    public class FileDifference
    {
        /// <summary>
        /// Gets or sets the type of difference between the local and remote
        /// file.
        /// </summary>
        public DifferenceType DifferenceType { get; set; }

        /// <summary>
        /// Gets or sets the reference for the local file. For
        /// <see cref="DifferenceType.Deleted"/> will be empty.
        /// </summary>
        public FileSystemReference LocalFileReference { get; set; }

        /// <summary>
        /// Gets or sets the reference for the remote file. For
        /// <see cref="DifferenceType.Added"/> will be empty.
        /// </summary>
        public FileSystemReference RemoteFileReference { get; set; }

        /// <summary>
        /// Gets or sets the reference for the cached version of the remote file.
        /// For <see cref="DifferenceType.Added"/> will be empty.
        /// </summary>
        public FileSystemReference CachedRemoteFileReference { get; set; }

        /// <summary>
        /// Returns a string representation or the reference and the difference type.
        /// </summary>
        /// <returns>Text that represents the difference.</returns>
        public override string ToString()
        {
            // Uses the remote reference, which is empty for Added, so added files print only
            // "-Added".
            return string.Format("{0}-{1}", this.RemoteFileReference, this.DifferenceType);
        }
    }
}
