/*
 * Has the same shape as IApplicationCloneSession, but Clone yields a plain Task with no
 * TapApplication result.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.ClientCallback;
using Telerik.BlackDragon.Common.ServiceModel.Http.Duplex;

namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    public interface ICloneSession : IOperationSession<IClientCallback>
    {
        Task Clone(string remoteUrl, bool reinit);
    }
}
