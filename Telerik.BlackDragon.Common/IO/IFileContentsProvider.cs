namespace Telerik.BlackDragon.Common.IO
{
    using System.Threading.Tasks;

    /// <summary>
    /// Gives the contents of the file a reference points at.
    /// </summary>
    public interface IFileContentsProvider
    {
        Task<IFileContents> GetContentsAsync(FileSystemReference reference);
    }
}
