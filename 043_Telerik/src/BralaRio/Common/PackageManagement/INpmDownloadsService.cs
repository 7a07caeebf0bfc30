/*
 * Declares an asynchronous lookup that returns a package's download count.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Common.PackageManagement
{
    public interface INpmDownloadsService
    {
        Task<int> GetNumberOfDownloads(string packageName);
    }
}
