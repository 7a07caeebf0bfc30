using System.Threading.Tasks;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Client.StartPage.Services
{
    public interface IGettingStartedService
    {
        /// <summary>
        /// Documentation links come back as raw JSON that the caller must parse.
        /// </summary>
        Task<string> GetDocumentationLinksJson();
    }
}
