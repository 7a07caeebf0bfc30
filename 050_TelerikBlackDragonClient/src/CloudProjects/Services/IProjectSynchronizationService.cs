/*
 * Declares one awaitable operation that synchronizes a Welmelin project node.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.WelmelinProject;

namespace Telerik.BlackDragon.Client.CloudProjects.Services
{
    public interface IProjectSynchronizationService
    {
        Task Synchronize(WelmelinProjectNode project);
    }
}
