/*
 * Declares the per-application version-control contract under the versioncontrol app route, with
 * each call keyed by an ApplicationInfo. Synchronous methods cover commit, rollback, revert,
 * branches, file staging, status, diffs, contents and history, mostly through custom HTTP verbs on
 * a few shared routes. The five Task-returning methods at the end instead return operation
 * sessions from the Duplex namespace. The caller opens the session first and then calls its single
 * operation, which takes no ApplicationInfo of its own.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Diff.Models;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    [AppRoute("versioncontrol")]
    public interface IApplicationVersionControlServiceContract
    {
        /// <summary>
        /// Init, Commit, Rollback, Reset and Merge declare no Route of their own and are told apart
        /// only by their custom verbs.
        /// </summary>
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("INIT")]
        void Init(
            ApplicationInfo appInfo);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("COMMIT")]
        void Commit(
            ApplicationInfo appInfo,
            IEnumerable<string> filePaths,
            [FromBody] string commentText);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("ROLLBACK")]
        void Rollback(
            ApplicationInfo appInfo,
            [FromQuery] string versionName);

        /// <summary>
        /// Revert, Resolve, Checkout, Add, Remove and Move all sit on the files route and are
        /// distinguished by verb. Each of them takes a collection of file paths.
        /// </summary>
        [Route("files")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("REVERT")]
        void Revert(
            ApplicationInfo appInfo,
            [FromQuery] string versionName,
            IEnumerable<string> filePaths);

        [Route("files")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("RESOLVE")]
        void Resolve(
            ApplicationInfo appInfo,
            [FromQuery] string versionName,
            IEnumerable<string> filePaths);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("RESET")]
        void Reset(
            ApplicationInfo appInfo,
            [FromQuery] string versionName,
            [FromQuery] ResetMode resetMode);

        [Route("files")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("CHECKOUT")]
        void Checkout(
            ApplicationInfo appInfo,
            [FromQuery] string versionName,
            IEnumerable<string> filePaths);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("MERGE")]
        BranchItemData Merge(ApplicationInfo appInfo, [FromQuery] string versionName);

        /// <summary>
        /// GetBranches uses the plural branches route and GetCurrentBranch uses the singular branch
        /// route. Neither names a verb.
        /// </summary>
        [Route("branches")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        IEnumerable<BranchItemData> GetBranches(
            ApplicationInfo appInfo);

        [Route("branch")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        BranchItemData GetCurrentBranch(
            ApplicationInfo appInfo);

        /// <summary>
        /// CheckoutBranch, CreateBranch and DeleteBranch share the catch-all branches/{*branchName}
        /// route and differ by CHECKOUT, POST and DELETE.
        /// </summary>
        [Route("branches/{*branchName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("CHECKOUT")]
        BranchItemData CheckoutBranch(
            ApplicationInfo appInfo,
            string branchName,
            [FromQuery] string versionName,
            [FromQuery] bool createBranch);

        [Route("branches/{*branchName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        BranchItemData CreateBranch(
            ApplicationInfo appInfo,
            string branchName,
            [FromQuery] string versionName);

        [Route("branches/{*branchName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("DELETE")]
        void DeleteBranch(
            ApplicationInfo appInfo,
            string branchName,
            [FromQuery] bool forceDelete);

        [Route("files")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("ADD")]
        void Add(
            ApplicationInfo appInfo,
            IEnumerable<string> filePaths);

        [Route("files")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("REMOVE")]
        void Remove(
            ApplicationInfo appInfo,
            IEnumerable<string> filePaths);

        [Route("files")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("MOVE")]
        void Move(
            ApplicationInfo appInfo,
            IEnumerable<string> oldPaths,
            IEnumerable<string> newPaths);

        /// <summary>
        /// Returns a plain string. SetRemote, on the same route, uses POST with a GitRemoteData
        /// body rather than the PUT with a URL string used by the tap contracts.
        /// </summary>
        [Route("remote")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [AllowExpiredTenantAccess]
        [Pure]
        string GetRemote(
            ApplicationInfo appInfo);

        [Route("remote")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        void SetRemote(
            ApplicationInfo appInfo,
            [FromBody] GitRemoteData remoteData);

        [Route("info")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        VersionControlData GetInfo(ApplicationInfo appInfo);

        /// <summary>
        /// Track reads status for the whole application with GET, while GetStatus on status/files
        /// narrows it to the given paths using XGET.
        /// </summary>
        [Route("status")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("GET")]
        IEnumerable<ChangeItemData> Track(
            ApplicationInfo appInfo);

        [Route("status/files")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("XGET")]
        IEnumerable<ChangeItemData> GetStatus(
            ApplicationInfo appInfo,
            IEnumerable<string> filePaths);

        /// <summary>
        /// versionName comes from the route, while otherVersionName and contextSize come from the
        /// query. GetConflicts returns the same result type without a second version.
        /// </summary>
        [Route("{versionName}/diff/files")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("XGET")]
        IEnumerable<DiffLineResultData> GetDiff(
            ApplicationInfo appInfo,
            string versionName,
            [FromQuery] string otherVersionName,
            [FromQuery] int contextSize,
            IEnumerable<string> filePaths);

        [Route("conflicts/files")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("XGET")]
        IEnumerable<DiffLineResultData> GetConflicts(
            ApplicationInfo appInfo,
            [FromQuery] int contextSize,
            IEnumerable<string> filePaths);

        /// <summary>
        /// Both date bounds are nullable query values defaulting to null, so a call may pass
        /// neither, one, or both.
        /// </summary>
        [Route("commits")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        IEnumerable<ChangeSetData> GetCommits(
            ApplicationInfo appInfo,
            [FromQuery] System.DateTimeOffset? startDate = null,
            [FromQuery] System.DateTimeOffset? endDate = null);

        [Route("commit")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        ChangeSetData GetCommit(
            ApplicationInfo appInfo,
            [FromQuery] string versionName);

        [Route("{versionName}/changes")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        IEnumerable<ChangeItemData> GetChanges(
            ApplicationInfo appInfo,
            string versionName);

        /// <summary>
        /// filePath is the last, catch-all route segment. GetHistory has the same route shape under
        /// history.
        /// </summary>
        [Route("{versionName}/contents/{*filePath}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        string GetContents(
            ApplicationInfo appInfo,
            string versionName,
            string filePath);

        [Route("{versionName}/history/{*filePath}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        IEnumerable<HistoryItemData> GetHistory(
            ApplicationInfo appInfo,
            string versionName,
            string filePath);

        /// <summary>
        /// Unlike the other session openers, this takes ApplicationCloneData and an isShared flag
        /// rather than an ApplicationInfo. The session's own Clone then takes the remote URL.
        /// </summary>
        Task<IApplicationCloneSession> Clone(ApplicationCloneData appCloneData, bool isShared);

        /// <summary>
        /// Fetch, Pull, Push and DeleteRemoteBranch bind the application here. The returned
        /// session's method then runs the operation with only its own arguments.
        /// </summary>
        Task<IFetchSession> Fetch(ApplicationInfo appInfo);

        Task<IPullSession> Pull(ApplicationInfo appInfo);

        Task<IPushSession> Push(ApplicationInfo appInfo);

        Task<IDeleteRemoteBranchSession> DeleteRemoteBranch(ApplicationInfo appInfo);
    }
}
