/*
 * Asynchronously builds a live sync files filter from a root file system reference.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Filtering;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    public interface ILiveSyncFilesFilterFactory
    {
        Task<IFilesFilter> Create(FileSystemReference rootReference);
    }
}
