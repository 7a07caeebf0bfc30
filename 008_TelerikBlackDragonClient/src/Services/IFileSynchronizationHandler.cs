/*
 * Callbacks for a file synchronization run: receive contents or a not-found notice per reference,
 * look up local contents, and run the synchronize step.
 */
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IFileSynchronizationHandler
    {
        void OnFileContentsReceived(FileSystemReference fileReference, Stream contentStream);

        void OnRemoteFileNotFound(FileSystemReference fileReference);

        bool TryGetContents(FileSystemReference reference, out IFileContents contents);

        Task OnSynchronizeFilesAsync();
    }
}
