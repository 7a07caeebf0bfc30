/*
 * Declares async lookup of a remote and cloning from a remote URL, by file path.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Modules.VersionControl.Services
{
    public interface ILocalVersionControlService
    {
        Task<string> GetRemoteAsync(string filePath);

        Task CloneAsync(string filePath, string remoteUrl);
    }
}
