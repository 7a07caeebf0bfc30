/*
 * Members shared by the tutorial services: a base path for web resources, an async getter for a
 * web view, and a call that runs a script.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Tutorials.Services
{
    public interface ITutorialsServiceBase
    {
        string TutorialsWebResourcesBasePath { get; }

        Task<IWebBrowser> GetWebViewAsync();

        Task ExecuteScript(string script);
    }
}
