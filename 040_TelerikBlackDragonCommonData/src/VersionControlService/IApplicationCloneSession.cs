/*
 * Declares a clone session whose Clone takes a remote URL and a reinit flag and returns the
 * resulting TapApplication.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.ClientCallback;
using Telerik.BlackDragon.Common.ServiceModel.Http.Duplex;

namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    public interface IApplicationCloneSession : IOperationSession<IClientCallback>
    {
        Task<TapApplication> Clone(string remoteUrl, bool reinit);
    }
}
