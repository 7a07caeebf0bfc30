/*
 * Asynchronously gets a resource's contents by its relative file path.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    public interface IRemoteResourceService
    {
        Task<IFileContents> GetRemoteResourceContentsAsync(string resourceRelativeFilePath);
    }
}
