/*
 * Session returned by Push. force defaults to false, and remote and branch default to null, so a
 * bare Push() call is allowed.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.ClientCallback;
using Telerik.BlackDragon.Common.ServiceModel.Http.Duplex;

namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    public interface IPushSession : IOperationSession<IClientCallback>
    {
        Task Push(bool force = false, string remote = null, string branch = null);
    }
}
