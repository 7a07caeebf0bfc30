/*
 * Asynchronously checks Bower prerequisites, returning a validation result, and installs a Bower
 * package into a given project node.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Client.WelmelinProject;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    public interface IBowerLocalService
    {
        Task<ValidationResultInfo> ValidatePrerequisitesAsync();

        Task InstallAsync(BowerPackageData package, WelmelinProjectNode projectNode);
    }
}
