/*
 * Declares the remote version-control API for a solution as one interface whose attributes map
 * each member to a route under "versioncontrol". Five members (Clone, Fetch, Pull, Push,
 * DeleteRemoteBranch) are asynchronous, carry no routing attributes, and return session objects.
 * Every other member is synchronous and carries the X-Welmelin-SolutionSpace request header and a
 * {solutionName} route. Many members share a route and differ only by HTTP verb, several of them
 * custom verbs such as INIT, COMMIT or XGET.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Diff.Models;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    /// <summary>
    /// Member routes such as {solutionName}/files are written relative to this versioncontrol
    /// prefix.
    /// </summary>
    [Route("versioncontrol")]
    public interface IVersionControlServiceContract
    {
        /// <summary>
        /// Clone is the only session operation that takes extra arguments: a workspace id and
        /// whether the clone is shared.
        /// </summary>
        Task<ICloneSession> Clone(SolutionInfo solutionInfo, string workspaceId, bool isShared);

        Task<IFetchSession> Fetch(SolutionInfo solutionInfo);

        Task<IPullSession> Pull(SolutionInfo solutionInfo);

        Task<IPushSession> Push(SolutionInfo solutionInfo);

        Task<IDeleteRemoteBranchSession> DeleteRemoteBranch(SolutionInfo solutionInfo);

        [Route("{solutionName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("INIT")]
        void Init(SolutionInfo solutionInfo);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{solutionName}")]
        [HttpMethod("COMMIT")]
        void Commit(SolutionInfo solutionInfo, IEnumerable<string> filePaths, [FromBody] string commentText);

        [HttpMethod("ROLLBACK")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{solutionName}")]
        void Rollback(SolutionInfo solutionInfo, [FromQuery] string versionName);

        /// <summary>
        /// Revert, Resolve and Checkout share the {solutionName}/files route and the same
        /// parameters, so the verb alone tells them apart.
        /// </summary>
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("REVERT")]
        [Route("{solutionName}/files")]
        void Revert(SolutionInfo solutionInfo, [FromQuery] string versionName, IEnumerable<string> filePaths);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{solutionName}/files")]
        [HttpMethod("RESOLVE")]
        void Resolve(SolutionInfo solutionInfo, [FromQuery] string versionName, IEnumerable<string> filePaths);

        [Route("{solutionName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("RESET")]
        void Reset(SolutionInfo solutionInfo, [FromQuery] string versionName, [FromQuery] ResetMode resetMode);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("CHECKOUT")]
        [Route("{solutionName}/files")]
        void Checkout(SolutionInfo solutionInfo, [FromQuery] string versionName, IEnumerable<string> filePaths);

        /// <summary>
        /// Unlike the other write operations at this level, Merge returns branch data rather than
        /// void.
        /// </summary>
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{solutionName}")]
        [HttpMethod("MERGE")]
        BranchItemData Merge(SolutionInfo solutionInfo, [FromQuery] string versionName);

        [Route("{solutionName}/branches")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        IEnumerable<BranchItemData> GetBranches(SolutionInfo solutionInfo);

        [Route("{solutionName}/branch")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        BranchItemData GetCurrentBranch(SolutionInfo solutionInfo);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("CHECKOUT")]
        [Route("{solutionName}/branches/{*branchName}")]
        BranchItemData CheckoutBranch(SolutionInfo solutionInfo, string branchName, [FromQuery] string versionName, [FromQuery] bool createBranch);

        [Route("{solutionName}/branches/{*branchName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        BranchItemData CreateBranch(SolutionInfo solutionInfo, string branchName, [FromQuery] string versionName);

        [Route("{solutionName}/branches/{*branchName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("DELETE")]
        void DeleteBranch(SolutionInfo solutionInfo, string branchName, [FromQuery] bool forceDelete);

        [HttpMethod("ADD")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{solutionName}/files")]
        void Add(SolutionInfo solutionInfo, IEnumerable<string> filePaths);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("REMOVE")]
        [Route("{solutionName}/files")]
        void Remove(SolutionInfo solutionInfo, IEnumerable<string> filePaths);

        [Route("{solutionName}/files")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("MOVE")]
        void Move(SolutionInfo solutionInfo, IEnumerable<string> oldPaths, IEnumerable<string> newPaths);

        /// <summary>
        /// GetRemote is the only member marked AllowExpiredTenantAccess and Pure.
        /// </summary>
        [AllowExpiredTenantAccess]

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{solutionName}/remote")]
        [Pure]
        string GetRemote(SolutionInfo solutionInfo);

        /// <summary>
        /// SetRemote posts a GitRemoteData body to the same remote route that GetRemote reads.
        /// </summary>
        [HttpMethod("POST")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{solutionName}/remote")]
        void SetRemote(SolutionInfo solutionInfo, [FromBody] GitRemoteData remoteData);

        [Route("{solutionName}/info")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        VersionControlData GetInfo(SolutionInfo solutionInfo);

        /// <summary>
        /// Track reads the whole status with an explicit GET, while GetStatus narrows it to given
        /// file paths under status/files.
        /// </summary>
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("GET")]
        [Route("{solutionName}/status")]
        IEnumerable<ChangeItemData> Track(SolutionInfo solutionInfo);

        [Route("{solutionName}/status/files")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("XGET")]
        IEnumerable<ChangeItemData> GetStatus(SolutionInfo solutionInfo, IEnumerable<string> filePaths);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{solutionName}/{versionName}/diff/files")]
        [HttpMethod("XGET")]
        IEnumerable<DiffLineResultData> GetDiff(SolutionInfo solutionInfo, string versionName, [FromQuery] string otherVersionName, [FromQuery] int contextSize, IEnumerable<string> filePaths);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("XGET")]
        [Route("{solutionName}/conflicts/files")]
        IEnumerable<DiffLineResultData> GetConflicts(SolutionInfo solutionInfo, [FromQuery] int contextSize, IEnumerable<string> filePaths);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{solutionName}/commits")]
        IEnumerable<ChangeSetData> GetCommits(SolutionInfo solutionInfo, [FromQuery] DateTimeOffset? startDate = null, [FromQuery] DateTimeOffset? endDate = null);

        [Route("{solutionName}/commit")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        ChangeSetData GetCommit(SolutionInfo solutionInfo, [FromQuery] string versionName);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{solutionName}/{versionName}/changes")]
        IEnumerable<ChangeItemData> GetChanges(SolutionInfo solutionInfo, string versionName);

        [Route("{solutionName}/{versionName}/contents/{*filePath}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        string GetContents(SolutionInfo solutionInfo, string versionName, string filePath);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{solutionName}/{versionName}/history/{*filePath}")]
        IEnumerable<HistoryItemData> GetHistory(SolutionInfo solutionInfo, string versionName, string filePath);
    }
}
