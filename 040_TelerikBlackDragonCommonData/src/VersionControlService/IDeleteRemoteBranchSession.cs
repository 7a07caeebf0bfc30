/*
 * Session returned by DeleteRemoteBranch. The branch name is supplied here, not when the session
 * is opened.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.ClientCallback;
using Telerik.BlackDragon.Common.ServiceModel.Http.Duplex;

namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    public interface IDeleteRemoteBranchSession : IOperationSession<IClientCallback>
    {
        Task DeleteRemoteBranch(string branchName);
    }
}
