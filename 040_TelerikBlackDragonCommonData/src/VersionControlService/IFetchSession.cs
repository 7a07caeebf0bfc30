/*
 * Session returned by Fetch. Fetch takes no arguments because the application is given when the
 * session is opened.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.ClientCallback;
using Telerik.BlackDragon.Common.ServiceModel.Http.Duplex;

namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    public interface IFetchSession : IOperationSession<IClientCallback>
    {
        Task Fetch();
    }
}
