/*
 * Declares the operations a version control provider offers. These cover setup and teardown (Init,
 * Deinit, Close, Dispose) and remote operations (Clone, Fetch, Pull, Push, remote branch
 * deletion). They also cover working tree edits (Add, Remove, Move, Commit, Revert, Resolve,
 * Checkout, Reset), branch management, and queries for status, commits, changes, history and file
 * contents. Versions and branches are named by strings, and file sets are passed as path
 * sequences.
 */
namespace Telerik.BlackDragon.Common.VersionControl.Providers
{
    using System;
    using System.Collections.Generic;
    using Telerik.BlackDragon.Common.Data.ClientCallback;
    using Telerik.BlackDragon.Common.Data.VersionControlService;

    public interface IVersionControlProvider : IDisposable
    {
        IVersionControlContext ProviderContext { get; }

        void Init();

        void Deinit();

        void Close();

        /// <summary>
        /// Network operations take an IClientCallback, the same callback ClientProgressMonitor
        /// sends subtask progress through, and return a bool.
        /// </summary>
        bool Clone(string remoteUrl, IClientCallback clientCallback);

        bool Fetch(IClientCallback clientCallback);

        bool Pull(IClientCallback clientCallback);

        bool Push(IClientCallback clientCallback, bool force, string remote, string branch);

        string GetRemote();

        void SetRemote(string remoteUrl, string remoteName);

        void Add(IEnumerable<string> filePaths);

        void Remove(IEnumerable<string> filePaths);

        void Move(IEnumerable<string> oldPaths, IEnumerable<string> newPaths);

        void Commit(IEnumerable<string> filePaths, string commentText);

        void Revert(string versionName);

        /// <summary>
        /// Overload of the Revert above that also takes a set of file paths.
        /// </summary>
        void Revert(string versionName, IEnumerable<string> filePaths);

        void Resolve(string versionName, IEnumerable<string> filePaths);

        void Checkout(string versionName, IEnumerable<string> filePaths);

        void Reset(string versionName, ResetMode resetMode);

        BranchItemData Merge(string versionName);

        IEnumerable<BranchItemData> GetBranches();

        BranchItemData GetCurrentBranch();

        /// <summary>
        /// A single call both checks out and, when createBranch is true, creates the named branch
        /// from versionName; it returns the resulting branch.
        /// </summary>
        BranchItemData CheckoutBranch(string branchName, string versionName, bool createBranch);

        BranchItemData CreateBranch(string branchName, string versionName);

        void DeleteBranch(string branchName, bool forceDelete);

        bool DeleteRemoteBranch(string branchName, IClientCallback clientCallback);

        VersionControlData GetInfo();

        IEnumerable<ChangeItemData> GetStatus();

        /// <summary>
        /// Overload of GetStatus above that takes a set of file paths.
        /// </summary>
        IEnumerable<ChangeItemData> GetStatus(IEnumerable<string> filePaths);

        IEnumerable<ChangeSetData> GetCommits();

        ChangeSetData GetCommit(string versionName);

        IEnumerable<ChangeItemData> GetChanges(string versionName);

        IEnumerable<HistoryItemData> GetHistory(string versionName, string filePath);

        string GetContents(string versionName, string filePath);
    }
}
