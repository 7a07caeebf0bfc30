/*
 * Runs version-control operations on a Git repository at RootPath through the NGit library. Public
 * methods convert OS paths to Git's forward-slash form and map sentinel version names such as
 * LatestVersion to commit ids. They then run a private Core method inside ExecuteAction,
 * ExecuteFunc or ExecuteRemote, which turn any failure into a VersionControlException. The NGit
 * handle is opened lazily by the Git property and shared by all operations until Close or Dispose
 * drops it. Remote operations share one cancellation source between an interactive credentials
 * provider and a progress monitor that reports to the client callback. Status, history and branch
 * queries build their data from tree diffs and revision walks, then convert paths back to OS
 * separators.
 */
using NGit;
using NGit.Api;
using NGit.Api.Errors;
using NGit.Diff;
using NGit.Dircache;
using NGit.Errors;
using NGit.Internal;
using NGit.Revwalk;
using NGit.Revwalk.Filter;
using NGit.Storage.File;
using NGit.Transport;
using NGit.Treewalk;
using NGit.Treewalk.Filter;
using NGit.Util;
using NGit.Util.IO;
using Sharpen;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Telerik.BlackDragon.Common.Data.ClientCallback;
using Telerik.BlackDragon.Common.Data.VersionControlService;
using Telerik.BlackDragon.Common.VersionControl;
using Telerik.BlackDragon.Common.VersionControl.Extensions;
using Telerik.BlackDragon.Common.VersionControl.Properties;

namespace Telerik.BlackDragon.Common.VersionControl.Providers
{
    /// <summary>
    /// Each instance keeps one lazily opened repository handle. Close or Dispose drops the handle,
    /// and any later call reopens it through the Git property.
    /// </summary>
    public class GitProvider : VersionControlProvider, IVersionControlProvider, IDisposable
    {
        /// <summary>
        /// Names of the Windows environment variables that InitSettings fills in when the process
        /// has none set.
        /// </summary>
        private const string HomeDrive = "HOMEDRIVE";
        private const string HomePath = "HOMEPATH";

        /// <summary>
        /// Cached NGit handle. It is null until first use, is set directly by Init and Clone, and
        /// is reset to null by Close so the next access through Git reopens the repository.
        /// </summary>
        private NGit.Api.Git git;

        #region Git Properties
        /// <summary>
        /// Opens the existing repository at RootPath on first access. Every Core method goes
        /// through this property, so calling one before a repository exists there makes Open fail,
        /// and that failure is wrapped like any other.
        /// </summary>
        private NGit.Api.Git Git
        {
            get 
            {
                if (git == null)
                {
                    git = OpenGit();
                }

                return git; 
            }
        }
        #endregion

        #region Static Ctor

        /// <summary>
        /// Runs once per process before the type is first used, so the environment variables are in
        /// place before any NGit call reads them.
        /// </summary>
        static GitProvider()
        {
            InitSettings();
        }

        /// <summary>
        /// Fills in HOMEDRIVE and HOMEPATH only when they are missing or empty; existing values are
        /// left alone. The values are set for the current process only.
        /// </summary>
        private static void InitSettings()
        {
            string homeDrive = Environment.GetEnvironmentVariable(HomeDrive);
            if (string.IsNullOrEmpty(homeDrive))
            {
                var systemFolder = Environment.SpecialFolder.System;
                var systemPath = Environment.GetFolderPath(systemFolder);
                var drivePath = Path.GetPathRoot(systemPath);
                var dirChar = Path.DirectorySeparatorChar;
                // Drops the trailing separator from the root, so a system folder under C:\ gives a
                // drive name of C:.
                var driveName = drivePath.TrimEnd(dirChar);

                Environment.SetEnvironmentVariable(HomeDrive, driveName);
            }

            string homePath = Environment.GetEnvironmentVariable(HomePath);
            if (string.IsNullOrEmpty(homePath))
            {
                var docsFolder = Environment.SpecialFolder.CommonDocuments;
                var docsPath = Environment.GetFolderPath(docsFolder);
                // Takes the parent of the common documents folder. For example, if that folder is
                // C:\Users\Public\Documents, the parent is C:\Users\Public. The first separator is
                // at index 2, so the Substring below yields \Users\Public, which becomes HOMEPATH.
                var usersPath = Path.GetDirectoryName(docsPath);
                var dirChar = Path.DirectorySeparatorChar;
                int pathIndex = usersPath.IndexOf(dirChar);
                var userName = usersPath.Substring(pathIndex);

                Environment.SetEnvironmentVariable(HomePath, userName);
            }
        }
        #endregion

        #region Git Ctor

        /// <summary>
        /// FS.DETECTED is a static NGit instance shared by the whole process. The home folder set
        /// by the most recently constructed provider is therefore the one every repository in the
        /// process uses.
        /// </summary>
        public GitProvider(IVersionControlContext providerContext)
        : base(providerContext)
        {
            // Set HOME folder, where global .gitconfig file can be found
            FS.DETECTED.SetUserHome(providerContext.HomePath);
        }
        #endregion

        #region Git Methods

        /// <summary>
        /// Creates or reinitialises a repository at RootPath and returns its handle. It is used
        /// only by InitCore, which stores the handle in the git field.
        /// </summary>
        private NGit.Api.Git InitGit()
        {
            var cmd = NGit.Api.Git.Init();
            cmd.SetDirectory(RootPath);

            return cmd.Call();
        }

        private NGit.Api.Git OpenGit()
        {
            return NGit.Api.Git.Open(RootPath);
        }

        /// <summary>
        /// Closes the repository and clears the handle; calling it again, or before any use, does
        /// nothing. Dispose and Deinit both rely on it.
        /// </summary>
        public void Close()
        {
            if (git != null)
            {
                var repository = git.GetRepository();
                repository.Close();

                git = null;
            }
        }

        public void Init()
        {
            ExecuteAction(InitCore);
        }

        /// <summary>
        /// Existing history is kept. The default config, the .gitignore and the first commit are
        /// written only when HEAD does not yet resolve to a commit, so an existing repository is
        /// left with its own config and files.
        /// </summary>
        private void InitCore()
        {
            git = InitGit();

            if (IsEmpty())
            {
                InitConfig();
                InitIgnore();
                InitCommit();
            }
        }

        /// <summary>
        /// HEAD resolves to nothing in a repository with no commits, so a null or empty latest
        /// version means the repository is empty.
        /// </summary>
        private bool IsEmpty()
        {
            var version = GetLatestVersion();

            return string.IsNullOrEmpty(version);
        }

        /// <summary>
        /// Writes the common settings first, then the tracking settings for whatever branch HEAD
        /// currently names. Both are saved to the repository config.
        /// </summary>
        private void InitConfig()
        {
            SetCommonConfig();
            SetBranchConfig();
        }

        /// <summary>
        /// Overwrites any existing .gitignore at the root with three patterns. They keep bin and
        /// obj folders one level below the root, and user settings files, out of the repository.
        /// </summary>
        private void InitIgnore()
        {
            var filePath = PathFromRoot(Constants.DOT_GIT_IGNORE);
            using (var writer = File.CreateText(filePath))
            {
                writer.WriteLine("*/bin");
                writer.WriteLine("*/obj");
                writer.WriteLine("*.user-settings.xml");
            }
        }

        /// <summary>
        /// Commits with no path list. CommitCore's UpdateIndex therefore scans the whole working
        /// tree and stages new files, and the commit is not limited to particular paths.
        /// </summary>
        private void InitCommit()
        {
            IEnumerable<string> filePaths = Enumerable.Empty<string>();
            CommitCore(filePaths, Resources.InitComment);
        }

        /// <summary>
        /// Close comes first so the repository files are released before Clean deletes the .git
        /// folder.
        /// </summary>
        public void Deinit()
        {
            Close();
            Clean();
        }

        /// <summary>
        /// Deletes the .git folder recursively and does nothing if it is absent. Directory.Delete
        /// fails on read-only files, and Git object files can be read-only, so every read-only flag
        /// under the folder is cleared first. Working files outside .git are not touched.
        /// </summary>
        private void Clean()
        {
            var gitPath = PathFromRoot(Constants.DOT_GIT);
            if (Directory.Exists(gitPath))
            {
                // Remove read-only attributes from files
                var gitFiles = Directory.EnumerateFiles(gitPath, "*", SearchOption.AllDirectories);
                foreach (var gitFile in gitFiles)
                {
                    var fileAttributes = File.GetAttributes(gitFile);
                    if (fileAttributes.HasFlag(FileAttributes.ReadOnly))
                    {
                        File.SetAttributes(gitFile, FileAttributes.Normal);
                    }
                }

                Directory.Delete(gitPath, true);
            }
        }

        /// <summary>
        /// Tries the URL as given first. An InvalidRemoteException, raised when no URL is known or
        /// when NGit reports no remote repository, removes any partly created .git folder. The
        /// clone is then retried once with .git appended, so a URL ending in /repo becomes
        /// /repo.git. A URL already ending in .git rethrows instead, and a second failure
        /// propagates.
        /// </summary>
        public bool Clone(string remoteUrl, IClientCallback clientCallback)
        {
            try
            {
                return CloneCore(remoteUrl, clientCallback);
            }
            catch (Data.VersionControlService.InvalidRemoteException)
            {
                Clean();

                if (remoteUrl.EndsWith(Constants.DOT_GIT_EXT))
                {
                    throw;
                }

                remoteUrl += Constants.DOT_GIT_EXT;
                return CloneCore(remoteUrl, clientCallback);
            }
        }

        /// <summary>
        /// Passes the URL to ExecuteRemote explicitly, because before cloning there is no stored
        /// remote config to read it from. Returns false only when the client cancelled.
        /// </summary>
        public bool CloneCore(string remoteUrl, IClientCallback clientCallback)
        {
            Action<CredentialsProvider, ProgressMonitor> remoteAction = (credentialsProvider, progressMonitor) =>
            {
                CloneCore(remoteUrl, credentialsProvider, progressMonitor);
            };

            return ExecuteRemote(clientCallback, ClientProgressProvider.Clone, remoteAction, remoteUrl);
        }

        /// <summary>
        /// Clones into RootPath and stores the returned handle so later calls use it without
        /// reopening. It then writes the common config and the tracking config for the checked-out
        /// branch.
        /// </summary>
        private void CloneCore(string remoteUrl, CredentialsProvider credentialsProvider, ProgressMonitor progressMonitor)
        {
            var cmd = NGit.Api.Git.CloneRepository();
            cmd.SetURI(remoteUrl);
            cmd.SetDirectory(RootPath);
            cmd.SetCredentialsProvider(credentialsProvider);
            cmd.SetProgressMonitor(progressMonitor);

            git = cmd.Call();
            InitConfig();
        }

        public bool Fetch(IClientCallback clientCallback)
        {
            return ExecuteRemote(clientCallback, ClientProgressProvider.Fetch, FetchCore);
        }

        /// <summary>
        /// SetRemoveDeletedRefs prunes remote-tracking refs whose branches no longer exist on the
        /// remote, so GetBranches stops listing them after a fetch.
        /// </summary>
        private void FetchCore(CredentialsProvider credentialsProvider, ProgressMonitor progressMonitor)
        {
            var cmd = Git.Fetch();
            cmd.SetRemoveDeletedRefs(true);
            cmd.SetCredentialsProvider(credentialsProvider);
            cmd.SetProgressMonitor(progressMonitor);

            cmd.Call();
        }

        public bool Pull(IClientCallback clientCallback)
        {
            return ExecuteRemote(clientCallback, ClientProgressProvider.Pull, PullCore);
        }

        /// <summary>
        /// Pulls into the current branch using the stored remote and tracking config. HandleResult
        /// turns an unsuccessful pull into an exception after the command returns.
        /// </summary>
        protected virtual void PullCore(CredentialsProvider credentialsProvider, ProgressMonitor progressMonitor)
        {
            var cmd = Git.Pull();
            cmd.SetCredentialsProvider(credentialsProvider);
            cmd.SetProgressMonitor(progressMonitor);

            var result = cmd.Call();
            HandleResult(result);
        }

        /// <summary>
        /// Checks the rebase result before the merge result, so a failed rebase reports
        /// RebaseFailure and a failed merge reports MergeConflictsException. If the pull failed but
        /// neither part exists or reports failure, the generic PullFailure is thrown.
        /// </summary>
        private static void HandleResult(PullResult pullResult)
        {
            if (!pullResult.IsSuccessful())
            {
                var rebaseResult = pullResult.GetRebaseResult();
                if (rebaseResult != null)
                {
                    HandleResult(rebaseResult);
                }

                var mergeResult = pullResult.GetMergeResult();
                if (mergeResult != null)
                {
                    HandleResult(mergeResult);
                }

                throw new VersionControlException(Resources.PullFailure, HttpStatusCode.InternalServerError);
            }
        }

        private static void HandleResult(RebaseResult rebaseResult)
        {
            var pullStatus = rebaseResult.GetStatus();
            if (!pullStatus.IsSuccessful())
            {
                throw new VersionControlException(Resources.RebaseFailure, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Any merge status that NGit does not count as successful, not just a conflict, is
        /// reported as MergeConflictsException.
        /// </summary>
        private static void HandleResult(MergeCommandResult mergeResult)
        {
            var mergeStatus = mergeResult.GetMergeStatus();
            if (!mergeStatus.IsSuccessful())
            {
                throw new MergeConflictsException(Resources.MergeConflicts);
            }
        }

        /// <summary>
        /// The remote name is passed as ExecuteRemote's URL argument. A non-empty name skips the
        /// stored URL lookup and check, while an empty one requires a configured default remote
        /// URL.
        /// </summary>
        public bool Push(IClientCallback clientCallback, bool force, string remote, string branch)
        {
            Action<CredentialsProvider, ProgressMonitor> remoteAction = (credentialsProvider, progressMonitor) =>
            {
                PushCore(credentialsProvider, progressMonitor, force, remote, branch);
            };

            return ExecuteRemote(clientCallback, ClientProgressProvider.Push, remoteAction, remote);
        }

        /// <summary>
        /// If the push fails with a JGitInternalException whose text mentions Sharpen.EOFException,
        /// it is retried once with compression turned off; every other failure propagates. The
        /// results of whichever attempt succeeded are then checked for rejected updates.
        /// </summary>
        private void PushCore(CredentialsProvider credentialsProvider, ProgressMonitor progressMonitor, bool force, string remote, string branch)
        {
            IEnumerable<PushResult> results = null;
            try
            {
                results = PushToGit(credentialsProvider, progressMonitor, force, remote, branch);
            }
            catch (JGitInternalException e)
            {
                if (!e.ToString().Contains("Sharpen.EOFException"))
                {
                    throw;
                }

                results = PushWithNoCompression(credentialsProvider, progressMonitor, force, remote, branch);
            }

            HandleResults(results);
        }

        /// <summary>
        /// Reads the configured compression level, using int.MinValue to mark that none was set,
        /// then forces level 0 and pushes again. The change is made on the repository's config
        /// object without Save. The finally block restores the old value or unsets the key, whether
        /// or not the push succeeds. If reading the level fails, compression stays null and nothing
        /// is restored.
        /// </summary>
        private IEnumerable<PushResult> PushWithNoCompression(CredentialsProvider credentialsProvider, ProgressMonitor progressMonitor, bool force, string remote, string branch)
        {
            var config = Git.GetRepository().GetConfig();
            int? compression = null;
            IEnumerable<PushResult> results = null;
            try
            {
                compression = config.GetInt(ConfigConstants.CONFIG_CORE_SECTION, ConfigConstants.CONFIG_KEY_COMPRESSION, int.MinValue);
                config.SetInt(ConfigConstants.CONFIG_CORE_SECTION, null, ConfigConstants.CONFIG_KEY_COMPRESSION, 0);

                // An empty task tells the client that a retry is under way.
                progressMonitor.BeginTask("Retrying push operation", 0);
                progressMonitor.EndTask();

                results = PushToGit(credentialsProvider, progressMonitor, force, remote, branch);
            }
            finally
            {
                if (compression != null)
                {
                    if (compression == int.MinValue)
                    {
                        config.Unset(ConfigConstants.CONFIG_CORE_SECTION, null, ConfigConstants.CONFIG_KEY_COMPRESSION);
                    }
                    else
                    {
                        config.SetInt(ConfigConstants.CONFIG_CORE_SECTION, null, ConfigConstants.CONFIG_KEY_COMPRESSION, compression.Value);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// With a branch given, pushes the current HEAD to that branch name on the remote; for
        /// example, branch dev gives the refspec HEAD:refs/heads/dev. Without a remote or branch,
        /// NGit's defaults apply.
        /// </summary>
        private IEnumerable<PushResult> PushToGit(CredentialsProvider credentialsProvider, ProgressMonitor progressMonitor, bool force, string remote, string branch)
        {
            var cmd = Git.Push();
            cmd.SetCredentialsProvider(credentialsProvider);
            cmd.SetProgressMonitor(progressMonitor);
            cmd.SetForce(force);

            if (!string.IsNullOrEmpty(remote))
            {
                cmd.SetRemote(remote);
            }

            if (!string.IsNullOrEmpty(branch))
            {
                var refSpec = new RefSpec(Constants.HEAD + ":" + Constants.R_HEADS + branch);
                cmd.SetRefSpecs(refSpec);
            }

            return cmd.Call();
        }

        /// <summary>
        /// Each result is checked in turn, so the first rejected ref update in any of them throws
        /// and later results are not examined.
        /// </summary>
        private static void HandleResults(IEnumerable<PushResult> pushResults)
        {
            foreach (var pushResult in pushResults)
            {
                HandleResult(pushResult);
            }
        }

        /// <summary>
        /// OK and UP_TO_DATE pass, and each rejection maps to its own exception. A non-fast-forward
        /// rejection is raised as PushRejectedException so callers can tell it apart. Statuses not
        /// listed in the switch are ignored.
        /// </summary>
        private static void HandleResult(PushResult pushResult)
        {
            var remoteUpdates = pushResult.GetRemoteUpdates();
            foreach (var remoteUpdate in remoteUpdates)
            {
                var updateResult = remoteUpdate.GetStatus();
                switch (updateResult)
                {
                    case RemoteRefUpdate.Status.OK:
                    case RemoteRefUpdate.Status.UP_TO_DATE:
                        break;

                    case RemoteRefUpdate.Status.REJECTED_NODELETE:
                        throw new VersionControlException(Resources.CannotDelete, HttpStatusCode.InternalServerError);

                    case RemoteRefUpdate.Status.REJECTED_REMOTE_CHANGED:
                        throw new VersionControlException(Resources.RemoteChanged, HttpStatusCode.InternalServerError);

                    case RemoteRefUpdate.Status.REJECTED_NONFASTFORWARD:
                        throw new PushRejectedException(Resources.PushConflicts);

                    case RemoteRefUpdate.Status.AWAITING_REPORT:
                    case RemoteRefUpdate.Status.NOT_ATTEMPTED:
                        // Never signaled after push operations
                        break;

                    case RemoteRefUpdate.Status.REJECTED_OTHER_REASON:
                        if (remoteUpdate.IsDelete())
                        {
                            throw new VersionControlException(Resources.DeleteRejected, HttpStatusCode.InternalServerError);
                        }

                        throw new VersionControlException(Resources.PushRejected, HttpStatusCode.InternalServerError);
                }
            }
        }

        /// <summary>
        /// Paths are converted to forward slashes before staging. Each is added as an NGit file
        /// pattern, so a folder path stages everything under it.
        /// </summary>
        public void Add(IEnumerable<string> filePaths)
        {
            ExecuteAction(() =>
            {
                AddCore(NormalizePaths(filePaths));
            });
        }

        private void AddCore(IEnumerable<string> filePaths)
        {
            var cmd = Git.Add();
            foreach (var filePath in filePaths)
            {
                cmd.AddFilepattern(filePath);
            }

            cmd.Call();
        }

        public void Remove(IEnumerable<string> filePaths)
        {
            ExecuteAction(() =>
            {
                RemoveCore(NormalizePaths(filePaths), true);
            });
        }

        /// <summary>
        /// With isCached true the files are only removed from the index and stay on disk; with
        /// false, NGit also deletes them from the working tree. Remove passes true, while
        /// UpdateIndex and RevertCore pass false.
        /// </summary>
        private void RemoveCore(IEnumerable<string> filePaths, bool isCached)
        {
            var cmd = Git.Rm();
            cmd.SetCached(isCached);
            foreach (var filePath in filePaths)
            {
                cmd.AddFilepattern(filePath);
            }

            cmd.Call();
        }

        public void Move(IEnumerable<string> oldPaths, IEnumerable<string> newPaths)
        {
            ExecuteAction(() =>
            {
                MoveCore(NormalizePaths(oldPaths), NormalizePaths(newPaths));
            });
        }

        /// <summary>
        /// Records a move by untracking the old paths while keeping their files, then staging the
        /// new paths. Files on disk are not moved here.
        /// </summary>
        protected virtual void MoveCore(IEnumerable<string> oldPaths, IEnumerable<string> newPaths)
        {
            RemoveCore(oldPaths, true);
            AddCore(newPaths);
        }

        public void Commit(IEnumerable<string> filePaths, string commentText)
        {
            ExecuteAction(() =>
            {
                CommitCore(NormalizePaths(filePaths), commentText);
            });
        }

        /// <summary>
        /// Scans and stages the whole working tree, because an empty path list applies no filter.
        /// </summary>
        protected void UpdateIndex()
        {
            var emptyPaths = Enumerable.Empty<string>();

            UpdateIndex(emptyPaths);
        }

        /// <summary>
        /// Compares the index with the working tree, stages new, copied and renamed files, and
        /// removes deleted ones from the index. Modified files are not staged here. For example, a
        /// working tree with a new a.txt and a missing b.txt adds a.txt and removes b.txt. Adds run
        /// before removals, and each command runs only if it has paths.
        /// </summary>
        private void UpdateIndex(IEnumerable<string> filePaths)
        {
            // Update index
            var diffEntries = ScanChanges(filePaths);
            var addedPaths = new List<string>();
            var removedPaths = new List<string>();


            foreach (var diffEntry in diffEntries)
            {
                var changeType = diffEntry.GetChangeType();
                var oldPath = diffEntry.GetOldPath();
                var newPath = diffEntry.GetNewPath();

                switch (changeType)
                {
                    case DiffEntry.ChangeType.ADD:
                    case DiffEntry.ChangeType.COPY:
                        addedPaths.Add(newPath);
                        break;
                    case DiffEntry.ChangeType.DELETE:
                        removedPaths.Add(oldPath);
                        break;
                    case DiffEntry.ChangeType.RENAME:
                        addedPaths.Add(newPath);
                        removedPaths.Add(oldPath);
                        break;
                }
            }

            if (addedPaths.Count > 0)
            {
                AddCore(addedPaths);
            }

            if (removedPaths.Count > 0)
            {
                RemoveCore(removedPaths, false);
            }
        }

        /// <summary>
        /// Stages additions and deletions for the given paths first, then commits as the provider
        /// user. Each path is passed to SetOnly, which limits the commit to those paths; with no
        /// paths the whole index is committed. The path list is enumerated twice, which is why
        /// callers pass an array from NormalizePaths.
        /// </summary>
        private void CommitCore(IEnumerable<string> filePaths, string commentText)
        {
            UpdateIndex(filePaths);

            // Commit
            var cmd = Git.Commit();
            cmd.SetAuthor(UserName, UserEmail);
            cmd.SetCommitter(UserName, UserEmail);
            cmd.SetMessage(commentText);
            foreach (var filePath in filePaths)
            {
                cmd.SetOnly(filePath);
            }

            cmd.Call();
        }

        /// <summary>
        /// Diffs the index (old side) against the working tree (new side) without writing any diff
        /// text. An empty path list means no filter, so the whole tree is compared.
        /// </summary>
        private IEnumerable<DiffEntry> ScanChanges(IEnumerable<string> filePaths)
        {
            var repository = Git.GetRepository();

            var diffFormatter = new DiffFormatter(DisabledOutputStream.INSTANCE);
            diffFormatter.SetRepository(repository);

            // Set paths
            var filesArray = filePaths.ToArray();
            if (filesArray.Length > 0)
            {
                var pathFilters = PathFilterGroup.CreateFromStrings(filesArray);
                diffFormatter.SetPathFilter(pathFilters);
            }

            var dircache = repository.ReadDirCache();
            var oldTree = new DirCacheIterator(dircache);
            var newTree = new FileTreeIterator(repository);
            return diffFormatter.Scan(oldTree, newTree);
        }

        public void Revert(string versionName)
        {
            var filePaths = Enumerable.Empty<string>();
            Revert(versionName, filePaths);
        }

        /// <summary>
        /// The version is resolved from sentinel names to a commit id before the revert. With no
        /// paths, the whole working tree is reverted.
        /// </summary>
        public void Revert(string versionName, IEnumerable<string> filePaths)
        {
            ExecuteAction(() =>
            {
                RevertCore(GetActualVersion(versionName), NormalizePaths(filePaths));
            });
        }

        /// <summary>
        /// Brings the working tree back to the given version. The diff runs from the version's tree
        /// to the working tree after UpdateIndex has staged new and deleted files. An ADD means the
        /// file did not exist in that version, so it is deleted from disk and index. Deleted,
        /// modified and renamed-away files are checked out from the version. Removals happen before
        /// the checkout.
        /// </summary>
        protected virtual void RevertCore(string versionName, IEnumerable<string> filePaths)
        {
            UpdateIndex(filePaths);

            var diffEntries = ScanChanges(versionName, filePaths);

            var removedPaths = new List<string>();
            var checkoutPaths = new List<string>();

            foreach (var diffEntry in diffEntries)
            {
                var changeType = diffEntry.GetChangeType();
                var oldPath = diffEntry.GetOldPath();
                var newPath = diffEntry.GetNewPath();

                switch (changeType)
                {
                    case DiffEntry.ChangeType.ADD:
                    case DiffEntry.ChangeType.COPY:
                        removedPaths.Add(newPath);
                        break;
                    case DiffEntry.ChangeType.DELETE:
                        checkoutPaths.Add(oldPath);
                        break;
                    case DiffEntry.ChangeType.MODIFY:
                        checkoutPaths.Add(newPath);
                        break;
                    case DiffEntry.ChangeType.RENAME:
                        removedPaths.Add(newPath);
                        checkoutPaths.Add(oldPath);
                        break;
                }
            }

            if (removedPaths.Count > 0)
            {
                RemoveCore(removedPaths, false);
            }

            if (checkoutPaths.Count > 0)
            {
                CheckoutCore(versionName, checkoutPaths);
            }
        }

        /// <summary>
        /// Diffs the tree of the given commit (old side) against the working tree (new side). The
        /// version must resolve to a commit, and rename detection is not enabled here.
        /// </summary>
        private IEnumerable<DiffEntry> ScanChanges(string versionName, IEnumerable<string> filePaths)
        {
            var repository = Git.GetRepository();

            var oldTree = new FileTreeIterator(repository);

            // Extract diff between versions
            var canonTree = new CanonicalTreeParser();
            var reader = repository.NewObjectReader();

            var commitId = repository.Resolve(versionName);
            var commit = new RevWalk(reader).ParseCommit(commitId);
            canonTree.Reset(reader, commit.Tree);

            var diffFormatter = new DiffFormatter(NGit.Util.IO.DisabledOutputStream.INSTANCE);
            diffFormatter.SetRepository(repository);

            // Set paths
            var filesArray = filePaths.ToArray();
            if (filesArray.Length > 0)
            {
                var pathFilters = PathFilterGroup.CreateFromStrings(filesArray);
                diffFormatter.SetPathFilter(pathFilters);
            }

            return diffFormatter.Scan(canonTree, oldTree);
        }

        /// <summary>
        /// WorkspaceVersion keeps the file as it is in the working tree; any other version first
        /// overwrites the files from that version. Staging the files afterwards marks the conflicts
        /// as resolved. The two steps run in separate ExecuteAction calls, so a checkout failure
        /// stops before staging.
        /// </summary>
        public void Resolve(string versionName, IEnumerable<string> filePaths)
        {
            if (versionName != "WorkspaceVersion")
            {
                // Update file from specified version
                ExecuteAction(() =>
                {
                    CheckoutCore(GetActualVersion(versionName), NormalizePaths(filePaths));
                });
            }

            // Mark conflicts as resolved
            ExecuteAction(() =>
            {
                AddCore(NormalizePaths(filePaths));
            });
        }

        public void Checkout(string versionName, IEnumerable<string> filePaths)
        {
            ExecuteAction(() =>
            {
                CheckoutCore(GetActualVersion(versionName), NormalizePaths(filePaths));
            });
        }

        /// <summary>
        /// With paths, restores only those files from the given version into the index and working
        /// tree, leaving the current branch unchanged.
        /// </summary>
        protected virtual void CheckoutCore(string versionName, IEnumerable<string> filePaths)
        {
            var cmd = Git.Checkout();
            cmd.SetStartPoint(versionName);
            foreach (var filePath in filePaths)
            {
                cmd.AddPath(filePath);
            }

            cmd.Call();
        }

        public void Reset(string versionName, ResetMode resetMode)
        {
            ExecuteAction(() =>
            {
                ResetCore(GetActualVersion(versionName), resetMode);
            });
        }

        /// <summary>
        /// Stages working tree additions and deletions first, so they are part of the index the
        /// reset then acts on. Any mode other than Hard maps to a soft reset, because SOFT is the
        /// starting value.
        /// </summary>
        protected virtual void ResetCore(string versionName, ResetMode resetMode)
        {
            UpdateIndex();

            ResetCommand.ResetType resetType = ResetCommand.ResetType.SOFT;

            switch (resetMode)
            {
                case ResetMode.Hard:
                    resetType = ResetCommand.ResetType.HARD;
                    break;
                case ResetMode.Soft:
                    resetType = ResetCommand.ResetType.SOFT;
                    break;
            }

            var cmd = Git.Reset();
            cmd.SetRef(versionName);
            cmd.SetMode(resetType);

            cmd.Call();
        }

        public VersionControlData GetInfo()
        {
            return ExecuteFunc(GetInfoCore);
        }

        /// <summary>
        /// Capabilities come straight from NGit's repository state, and CanRevert uses the same
        /// check as CanCheckout. During a merge, the prepared merge message is returned so the
        /// client can reuse it. Otherwise a default comment is formatted from the user name and
        /// email.
        /// </summary>
        private VersionControlData GetInfoCore()
        {
            var repository = Git.GetRepository();
            var repositoryState = repository.GetRepositoryState();
            var data = new VersionControlData()
            {
                CanCommit = repositoryState.CanCommit(),
                CanCheckout = repositoryState.CanCheckout(),
                CanRevert = repositoryState.CanCheckout(),
                CanReset = repositoryState.CanResetHead()
            };

            if (repositoryState == RepositoryState.MERGING ||
                repositoryState == RepositoryState.MERGING_RESOLVED)
            {
                data.CommentText = repository.ReadMergeCommitMsg();
                data.IsMerging = true;
            }
            else
            {
                data.CommentText = string.Format(Resources.CommentText, UserName, UserEmail);
            }

            return data;
        }

        public IEnumerable<ChangeItemData> GetStatus()
        {
            var filePaths = Enumerable.Empty<string>();
            return GetStatus(filePaths);
        }

        public IEnumerable<ChangeItemData> GetStatus(IEnumerable<string> filePaths)
        {
            return ExecuteFunc(() =>
            {
                return GetStatusCore(Constants.HEAD, NormalizePaths(filePaths));
            });
        }

        /// <summary>
        /// Collects status from IndexDiff, which does not pair renames, so a moved file shows as
        /// one added and one deleted path. Only when both kinds exist are those paths diffed again
        /// with rename detection. The resolver receives both sets of changes before producing the
        /// final list.
        /// </summary>
        protected virtual IEnumerable<ChangeItemData> GetStatusCore(string versionName, IEnumerable<string> filePaths)
        {
            var changeResolver = new PendingChangesResolver();
            ScanChanges(changeResolver, versionName, filePaths);

            // Process diff between versions to resolve renamed conflict changes
            if (changeResolver.HasChanges(ChangeType.Added) && changeResolver.HasChanges(ChangeType.Deleted))
            {
                // Renamed/moved changes will be incorrectly reported as added and deleted
                // In such case, added and deleted changes should be compared between versions to define renamed and moved aliases
                var addedPaths = changeResolver.GetPaths(ChangeType.Added);
                var deletedPaths = changeResolver.GetPaths(ChangeType.Deleted);
                var removedPaths = addedPaths.Concat(deletedPaths);

                // CreateChange stored the resolver's paths with OS separators, so they are
                // converted back to Git's form before being used as a filter.
                var normRemovedPaths = NormalizePaths(removedPaths);
                ScanRenamed(changeResolver, versionName, normRemovedPaths);
            }

            return changeResolver.ResolveChanges();
        }

        /// <summary>
        /// Runs IndexDiff across the given version's tree, the index and the working tree. With
        /// paths, each path gets its own filter and Diff run. The working tree iterator is reset
        /// after each run so the next one starts from the beginning.
        /// </summary>
        private void ScanChanges(PendingChangesResolver changeResolver, string versionName, IEnumerable<string> filePaths)
        {
            // Scan workspace changes
            var repository = Git.GetRepository();

            // Creates Repository Working Tree
            var workspace = new FileTreeIterator(repository);

            // Extract difference between index and workspace
            var indexDiff = new IndexDiff(repository, versionName, workspace);

            // Set paths
            var filesArray = filePaths.ToArray();
            if (filesArray.Length > 0)
            {
                foreach (var filePath in filesArray)
                {
                    var filter = PathFilter.Create(filePath);
                    indexDiff.SetFilter(filter);
                    indexDiff.Diff();
                    workspace.Reset();
                }
            }
            else
            {
                indexDiff.Diff();
            }

            // Process all changes, however rename/move conflicts are going to be incorrectly resolved
            var statusData = Enumerable.Empty<ChangeItemData>()
                .Concat(indexDiff.GetAdded().Union(indexDiff.GetUntracked()).Select(p => CreateChange(p, ChangeType.Added)))
                .Concat(indexDiff.GetModified().Union(indexDiff.GetChanged()).Select(p => CreateChange(p, ChangeType.Modified)))
                .Concat(indexDiff.GetRemoved().Union(indexDiff.GetMissing()).Select(p => CreateChange(p, ChangeType.Deleted)))
                .Concat(indexDiff.GetConflicting().Select(p => CreateChange(p, ChangeType.Conflict)));

            // Added and untracked paths both count as Added, modified and changed as Modified, and
            // removed and missing as Deleted. Union drops duplicates within each pair.
            changeResolver.AddChanges(statusData);
        }

        /// <summary>
        /// Diffs the given version's commit tree against the index with rename detection on, so
        /// only staged renames are paired. The filter limits the scan to the added and deleted
        /// paths found earlier.
        /// </summary>
        private void ScanRenamed(PendingChangesResolver changeResolver, string versionName, IEnumerable<string> filePaths)
        {
            var repository = Git.GetRepository();
            var diffFormatter = new DiffFormatter(DisabledOutputStream.INSTANCE);
            diffFormatter.SetRepository(repository);

            diffFormatter.SetDetectRenames(true);

            var filesArray = filePaths.ToArray();
            if (filesArray.Length > 0)
            {
                var pathFilters = PathFilterGroup.CreateFromStrings(filesArray);
                diffFormatter.SetPathFilter(pathFilters);
            }

            var commitId = repository.Resolve(versionName);
            var revWalk = new RevWalk(repository);
            var commit = revWalk.ParseCommit(commitId);

            var treeWalk = new TreeWalk(repository);
            treeWalk.AddTree(commit.Tree);

            var oldTree = treeWalk.GetTree<CanonicalTreeParser>(0);
            var dircache = repository.ReadDirCache();
            var newTree = new DirCacheIterator(dircache);
            var statusData = diffFormatter.Scan(oldTree, newTree).Select(CreateChangeItem);

            changeResolver.AddChanges(statusData);
        }



        protected static ChangeItemData CreateChange(string filePath, ChangeType changeType)
        {
            return CreateChange(filePath, null, changeType);
        }

        /// <summary>
        /// Converts both paths from Git's forward slashes to OS separators; a null last path stays
        /// null.
        /// </summary>
        protected static ChangeItemData CreateChange(string filePath, string lastPath, ChangeType changeType)
        {
            filePath = FormatPath(filePath);
            lastPath = FormatPath(lastPath);

            return new ChangeItemData()
            {
                FilePath = filePath,
                LastPath = lastPath,
                ChangeType = changeType
            };
        }

        /// <summary>
        /// Maps a diff entry to a change item. Added and copied files use the new path, deleted
        /// files the old path, and renames keep both, with the old path as LastPath. Any other type
        /// becomes None.
        /// </summary>
        private static ChangeItemData CreateChangeItem(DiffEntry diffEntry)
        {
            var newPath = diffEntry.GetNewPath();
            var oldPath = diffEntry.GetOldPath();
            var diffType = diffEntry.GetChangeType();
            switch (diffType)
            {
                case DiffEntry.ChangeType.ADD:
                case DiffEntry.ChangeType.COPY:
                    return CreateChange(newPath, ChangeType.Added);
                case DiffEntry.ChangeType.DELETE:
                    return CreateChange(oldPath, ChangeType.Deleted);
                case DiffEntry.ChangeType.MODIFY:
                    return CreateChange(newPath, ChangeType.Modified);
                case DiffEntry.ChangeType.RENAME:
                    return CreateChange(newPath, oldPath, ChangeType.Renamed);
                default:
                    return CreateChange(newPath, ChangeType.None);
            }
        }

        public IEnumerable<ChangeSetData> GetCommits()
        {
            return ExecuteFunc(GetCommitsCore);
        }

        /// <summary>
        /// Walks history from HEAD. The Select in CreateChangeSets is lazy, so commits are
        /// converted only as the caller enumerates them.
        /// </summary>
        private IEnumerable<ChangeSetData> GetCommitsCore()
        {
            var cmd = Git.Log();
            var revCommits = cmd.Call();

            return CreateChangeSets(revCommits);
        }

        private static IEnumerable<ChangeSetData> CreateChangeSets(IEnumerable<RevCommit> revCommits)
        {
            return revCommits.Select(CreateChangeSet);
        }

        /// <summary>
        /// Copies the id, both messages, the commit time and the author and committer identities of
        /// one commit. The commit time arrives from NGit in seconds.
        /// </summary>
        private static ChangeSetData CreateChangeSet(RevCommit revCommit)
        {
            var versionName = revCommit.Name;
            var shortText = revCommit.GetShortMessage();
            var commentText = revCommit.GetFullMessage();
            var commitTimeSecs = revCommit.CommitTime;
            var commitTime = GetTimeOffset(commitTimeSecs);

            var authorIdent = revCommit.GetAuthorIdent();
            var authorName = authorIdent.GetName();
            var authorEmail = authorIdent.GetEmailAddress();

            var committerIdent = revCommit.GetCommitterIdent();
            var committerName = committerIdent.GetName();
            var committerEmail = committerIdent.GetEmailAddress();

            return new ChangeSetData()
            {
                VersionName = versionName,
                ShortText = shortText,
                CommentText = commentText,
                CommitTime = commitTime,
                AuthorName = authorName,
                AuthorEmail = authorEmail,
                CommitterName = committerName,
                CommitterEmail = committerEmail
            };
        }

        /// <summary>
        /// Treats the value as seconds since the Unix epoch in UTC and returns it at offset zero;
        /// for example, 86400 gives midnight one day after the epoch.
        /// </summary>
        private static DateTimeOffset GetTimeOffset(int timeOffset)
        {
            var dateTimeOffset = new DateTime(1970, 1, 1);
            dateTimeOffset = dateTimeOffset.AddSeconds(timeOffset);
            dateTimeOffset = DateTime.SpecifyKind(dateTimeOffset, DateTimeKind.Utc);

            return new DateTimeOffset(dateTimeOffset);
        }

        public ChangeSetData GetCommit(string versionName)
        {
            return ExecuteFunc(() =>
            {
                return GetCommitCore(GetActualVersion(versionName));
            });
        }

        /// <summary>
        /// Resolves the name to a commit and builds its data. The name can be any ref or id string
        /// that NGit resolves to a commit.
        /// </summary>
        private ChangeSetData GetCommitCore(string versionName)
        {
            Argument.Assert(!string.IsNullOrWhiteSpace(versionName), "Commit version should not be null or empty string");

            var repository = Git.GetRepository();
            var commitId = repository.Resolve(versionName);
            var revWalk = new RevWalk(repository);
            var revCommit = revWalk.ParseCommit(commitId);
            return CreateChangeSet(revCommit);
        }

        public BranchItemData Merge(string versionName)
        {
            return ExecuteFunc(() =>
            {
                return MergeCore(GetActualVersion(versionName));
            });
        }

        /// <summary>
        /// Merges the resolved commit into the current branch. A merge that NGit does not report as
        /// successful throws MergeConflictsException and leaves the repository in whatever state
        /// the merge produced. Otherwise the updated current branch is returned.
        /// </summary>
        protected virtual BranchItemData MergeCore(string versionName)
        {
            var cmd = Git.Merge();

            var repository = Git.GetRepository();
            var objectId = repository.Resolve(versionName);
            cmd.Include(objectId);

            var results = cmd.Call();

            HandleResult(results);

            var data = GetCurrentBranchCore();

            return data;
        }

        public IEnumerable<BranchItemData> GetBranches()
        {
            return ExecuteFunc(GetBranchesCore);
        }

        /// <summary>
        /// Lists all local and remote-tracking refs and pairs them by short name, so refs/heads/x
        /// and refs/remotes/origin/x become one item named x. Refs under other remotes are skipped.
        /// The method is an iterator, so branches are read only as the caller enumerates.
        /// </summary>
        private IEnumerable<BranchItemData> GetBranchesCore()
        {
            // Get Refs Branches
            var cmd = Git.BranchList();
            cmd.SetListMode(ListBranchCommand.ListMode.ALL);
            var refRemoteBranches = cmd.Call();

            // Extract Local and Remote Branches
            var refLocalBranches = new Dictionary<string, Ref>();
            var refRemotesBranches = new Dictionary<string, Ref>();

            foreach (var refBranch in refRemoteBranches)
            {
                string branchName;
                if (TryParseLocalBranch(refBranch, out branchName))
                {
                    // Local Branch
                    refLocalBranches.Add(branchName, refBranch);
                }
                else if (TryParseRemoteBranch(refBranch, out branchName))
                {
                    // Remote Branch
                    refRemotesBranches.Add(branchName, refBranch);
                }
            }

            // Get Data Branches
            var branchNames = refLocalBranches.Keys.Union(refRemotesBranches.Keys);

            // Each name has a local ref, a remote ref or both; TryGetValue leaves the missing one
            // null.
            foreach (var branchName in branchNames)
            {
                Ref refLocalBranch;
                refLocalBranches.TryGetValue(branchName, out refLocalBranch);
                Ref refRemoteBranch;
                refRemotesBranches.TryGetValue(branchName, out refRemoteBranch);

                var itemBranch = GetBranchCore(refLocalBranch, refRemoteBranch);
                
                yield return itemBranch;
            }
        }

        public BranchItemData GetCurrentBranch()
        {
            return ExecuteFunc(GetCurrentBranchCore);
        }

        /// <summary>
        /// GetBranch gives the short name of the branch HEAD points to, such as dev. From it,
        /// refs/heads/dev and refs/remotes/origin/dev are built. GetRef returns null for a ref that
        /// does not exist.
        /// </summary>
        protected BranchItemData GetCurrentBranchCore()
        {
            var repository = Git.GetRepository();
            var branchName = repository.GetBranch();

            var localBranchName = FormatLocalBranch(branchName);
            var remoteBranchName = FormatRemoteBranch(branchName);

            var refDatabase = repository.RefDatabase;
            var localBranch = refDatabase.GetRef(localBranchName);
            var remoteBranch = refDatabase.GetRef(remoteBranchName);

            return GetBranchCore(localBranch, remoteBranch);
        }

        /// <summary>
        /// Looks up the given full ref name and returns it without a remote ref, so the ahead and
        /// behind counts stay at their defaults.
        /// </summary>
        protected BranchItemData GetBranchCore(string localBranchName)
        {
            var repository = Git.GetRepository();
            var refDatabase = repository.RefDatabase;

            var localBranch = refDatabase.GetRef(localBranchName);
            return GetBranchCore(localBranch, null);
        }

        /// <summary>
        /// Describes a branch by its tip commit, taking the local commit when there is one.
        /// CommitsCount is the number of commits reachable from that tip. When both refs exist, the
        /// merge base of the two tips is found, and the walk counts commits from each tip until it
        /// reaches that base.
        /// </summary>
        private BranchItemData GetBranchCore(Ref localBranch, Ref remoteBranch)
        {
            var repository = Git.GetRepository();
            var re = new RevWalk(repository);

            RevCommit revLocalCommit = null;
            if (localBranch != null)
            {
                var localCommitId = localBranch.GetObjectId();
                revLocalCommit = re.ParseCommit(localCommitId);
            }

            RevCommit revRemoteCommit = null;
            if (remoteBranch != null)
            {
                var remoteCommitId = remoteBranch.GetObjectId();
                revRemoteCommit = re.ParseCommit(remoteCommitId);
            }

            var revCommit = revLocalCommit ?? revRemoteCommit;
            var branchItem = CreateBranchItem(localBranch, remoteBranch, revCommit);

            re.MarkStart(revCommit);

            var commit = re.Next();
            while (commit != null)
            {
                branchItem.CommitsCount += 1;
                commit = re.Next();
            }

            // Suppose local has commits L2 and L1 on top of merge base M, and remote has R1 on top
            // of M. The walks count L2 and L1 as two ahead and R1 as one behind. If no merge base
            // is found, each loop runs until Next returns null and counts everything reachable.
            if (revLocalCommit != null && revRemoteCommit != null)
            {
                re.Reset();
                re.MarkStart(new[] { revLocalCommit, revRemoteCommit });
                re.SetRevFilter(RevFilter.MERGE_BASE);
                var revMergeFilter = re.Next();

                re.Reset();
                re.MarkStart(revLocalCommit);
                // The filter is set back to ALL after the merge-base query, and it stays in force
                // for the behind walk below as well.
                re.SetRevFilter(RevFilter.ALL);
                var aheadCommit = re.Next();
                while (aheadCommit != revMergeFilter)
                {
                    branchItem.CommitsAhead += 1;
                    aheadCommit = re.Next();
                }

                re.Reset();
                re.MarkStart(revRemoteCommit);
                var behindCommit = re.Next();
                while (behindCommit != revMergeFilter)
                {
                    branchItem.CommitsBehind += 1;
                    behindCommit = re.Next();
                }
            }

            return branchItem;
        }

        /// <summary>
        /// For example, refs/heads/feature gives feature. Any ref outside refs/heads returns false
        /// with a null name.
        /// </summary>
        private static bool TryParseLocalBranch(Ref refBranch, out string branchName)
        {
            var localName = refBranch.GetName();
            if (localName.StartsWith(Constants.R_HEADS))
            {
                branchName = localName.Substring(Constants.R_HEADS.Length);
                return true;
            }

            branchName = null;
            return false;
        }

        /// <summary>
        /// Strips refs/remotes/, the default remote name and the slash that follows; for example,
        /// refs/remotes/origin/feature gives feature. Refs of other remotes return false.
        /// </summary>
        private static bool TryParseRemoteBranch(Ref refBranch, out string branchName)
        {
            var remoteName = refBranch.GetName();
            if (remoteName.StartsWith(Constants.R_REMOTES))
            {
                var tempName = remoteName.Substring(Constants.R_REMOTES.Length);
                var remote = Constants.DEFAULT_REMOTE_NAME;
                if (tempName.StartsWith(remote))
                {
                    branchName = tempName.Substring(remote.Length + 1);
                    return true;
                }
            }

            branchName = null;
            return false;
        }

        private static string FormatLocalBranch(string branchName)
        {
            return string.Format("{0}{1}", Constants.R_HEADS, branchName);
        }

        private static string FormatRemoteBranch(string branchName)
        {
            return string.Format("{0}{1}/{2}", Constants.R_REMOTES, Constants.DEFAULT_REMOTE_NAME, branchName);
        }

        /// <summary>
        /// The local ref is applied after the remote one, so when both exist the local branch name
        /// is kept. RemoteName and LocalName hold the full ref names.
        /// </summary>
        private static BranchItemData CreateBranchItem(Ref localBranch, Ref remoteBranch, RevCommit revCommit)
        {
            var branchItem = CreateBranchItem(revCommit);

            if (remoteBranch != null)
            {
                string branchName;
                if (TryParseRemoteBranch(remoteBranch, out branchName))
                {
                    branchItem.BranchName = branchName;
                }

                var remoteName = remoteBranch.GetName();
                branchItem.RemoteName = remoteName;
            }

            if (localBranch != null)
            {
                string branchName;
                if (TryParseLocalBranch(localBranch, out branchName))
                {
                    branchItem.BranchName = branchName;
                }

                var localName = localBranch.GetName();
                branchItem.LocalName = localName;
            }

            return branchItem;
        }

        /// <summary>
        /// Reuses the commit data of the branch tip; GetBranchCore fills in the counts afterwards.
        /// </summary>
        private static BranchItemData CreateBranchItem(RevCommit revCommit)
        {
            var changeSet = CreateChangeSet(revCommit);
            
            var branchData = new BranchItemData()
            {
                VersionName = changeSet.VersionName,
                ShortText = changeSet.ShortText,
                CommentText = changeSet.CommentText,
                CommitTime = changeSet.CommitTime,
                AuthorName = changeSet.AuthorName,
                AuthorEmail = changeSet.AuthorEmail,
                CommitterName = changeSet.CommitterName,
                CommitterEmail = changeSet.CommitterEmail
            };

            return branchData;
        }

        public BranchItemData CheckoutBranch(string branchName, string versionName, bool createBranch)
        {
            return ExecuteFunc(() =>
            {
                return CheckoutBranchCore(NormalizePath(branchName), GetActualVersion(versionName), createBranch);
            });
        }

        /// <summary>
        /// The current branch name is read before the checkout, because afterwards the repository
        /// reports the new one. Its config section is then removed and tracking config is written
        /// for the newly checked-out branch. With createBranch true, the branch is first created at
        /// the start point.
        /// </summary>
        protected virtual BranchItemData CheckoutBranchCore(string branchName, string versionName, bool createBranch)
        {
            var repository = Git.GetRepository();
            var currentBranch = repository.GetBranch();

            {
                // Checkout branch
                var cmd = Git.Checkout();
                cmd.SetName(branchName);
                cmd.SetStartPoint(versionName);
                cmd.SetCreateBranch(createBranch);
                cmd.Call();
            }

            // Update repository config for this branch
            ResetBranchConfig(currentBranch);

            SetBranchConfig();

            var data = GetCurrentBranchCore();
            return data;
        }

        public BranchItemData CreateBranch(string branchName, string versionName)
        {
            return ExecuteFunc(() =>
            {
                return CreateBranchCore(NormalizePath(branchName), GetActualVersion(versionName));
            });
        }

        /// <summary>
        /// Creates the branch at the start point without checking it out, and returns its data with
        /// no remote ref.
        /// </summary>
        protected virtual BranchItemData CreateBranchCore(string branchName, string versionName)
        {
            var cmd = Git.BranchCreate();
            cmd.SetName(branchName);
            cmd.SetStartPoint(versionName);
            var refBranch = cmd.Call();

            var data = GetBranchCore(refBranch, null);

            return data;
        }

        public void DeleteBranch(string branchName, bool forceDelete)
        {
            ExecuteAction(() =>
            {
                DeleteBranchCore(NormalizePath(branchName), forceDelete);
            });
        }

        /// <summary>
        /// Without forceDelete, NGit refuses to delete a branch that is not merged into the current
        /// one. WrapException maps that NotMergedException to BranchNotMergedException.
        /// </summary>
        private void DeleteBranchCore(string branchName, bool forceDelete)
        {
            var cmd = Git.BranchDelete();
            cmd.SetBranchNames(branchName);
            cmd.SetForce(forceDelete);
            cmd.Call();
        }

        public bool DeleteRemoteBranch(string branchName, IClientCallback clientCallback)
        {
            Action<CredentialsProvider, ProgressMonitor> remoteAction = (credentialsProvider, progressMonitor) =>
            {
                DeleteRemoteBranchCore(NormalizePath(branchName), credentialsProvider, progressMonitor);
            };

            return ExecuteRemote(clientCallback, ClientProgressProvider.Delete, remoteAction);
        }

        /// <summary>
        /// Pushes an empty source to refs/heads/name on the default remote, which asks the remote
        /// to delete that branch; for example, dev gives the refspec :refs/heads/dev. A rejected
        /// delete is reported through HandleResults.
        /// </summary>
        private void DeleteRemoteBranchCore(string branchName, CredentialsProvider credentialsProvider, ProgressMonitor progressMonitor)
        {
            var remoteName = FormatLocalBranch(branchName);
            var refSpec = new RefSpec();
            refSpec = refSpec.SetSourceDestination(null, remoteName);

            var cmd = Git.Push();
            cmd.Add(remoteName);
            cmd.SetRefSpecs(refSpec);
            cmd.SetRemote(Constants.DEFAULT_REMOTE_NAME);
            cmd.SetCredentialsProvider(credentialsProvider);
            cmd.SetProgressMonitor(progressMonitor);

            var results = cmd.Call();
            HandleResults(results);
        }

        public IEnumerable<ChangeItemData> GetChanges(string versionName)
        {
            return ExecuteFunc(() =>
            {
                return GetChangesCore(GetActualVersion(versionName));
            });
        }

        /// <summary>
        /// Lists the files changed by one commit against its first parent, with rename detection.
        /// The variable oldTree holds the commit and newTree its parent. Scan takes the parent
        /// first, so ADD means a file the commit introduced. A root commit is compared with an
        /// empty tree, so every file appears as added. The array is built eagerly inside
        /// ExecuteFunc.
        /// </summary>
        private IEnumerable<ChangeItemData> GetChangesCore(string versionName)
        {
            var repository = Git.GetRepository();

            var reader = repository.NewObjectReader();
            var re = new RevWalk(reader);

            var commitId = repository.Resolve(versionName);
            var commit = re.ParseCommit(commitId);

            var oldTree = new CanonicalTreeParser();
            oldTree.Reset(reader, commit.Tree);

            // New tree can be created from index tree with arguments (objectReader, dirCache)
            AbstractTreeIterator newTree;
            if(commit.ParentCount > 0)
            {
                var parentCommitId = commit.GetParent(0);
                var parentCommit = re.ParseCommit(parentCommitId);

                var tree = new CanonicalTreeParser();
                tree.Reset(reader, parentCommit.Tree);
                newTree = tree;
            }
            else
            {
                //The initial commit does not have any parents
                newTree = new EmptyTreeIterator();
            }

            var diffFormatter = new DiffFormatter(NGit.Util.IO.DisabledOutputStream.INSTANCE);
            diffFormatter.SetRepository(repository);
            diffFormatter.SetDetectRenames(true);

            var diffEntries = diffFormatter.Scan(newTree, oldTree);
            var changeItems = diffEntries.Select(CreateChangeItem).ToArray();

            return changeItems;
        }

        public IEnumerable<HistoryItemData> GetHistory(string versionName, string filePath)
        {
            return ExecuteFunc(() =>
            {
                return GetHistoryCore(GetActualVersion(versionName), NormalizePath(filePath));
            });
        }

        /// <summary>
        /// Walks history from the version, comparing each commit with the next one the walk returns
        /// and following the file across renames. Each pair whose diff touches the file yields
        /// items for the newer commit and remembers the older one. The last remembered commit is
        /// finally diffed against an empty tree by plain path. The method is an iterator, so
        /// nothing runs until enumeration.
        /// </summary>
        private IEnumerable<HistoryItemData> GetHistoryCore(string versionName, string filePath)
        {
            var repository = Git.GetRepository();
            var rw = new RevWalk(repository);

            var commitId = repository.Resolve(versionName);
            var commit = rw.ParseCommit(commitId);

            var reader = repository.NewObjectReader();

            var follow = FollowFilter.Create(filePath);
            var canonTreeA = new CanonicalTreeParser();
            var canonTreeB = new CanonicalTreeParser();
            var formatter = new DiffFormatter(DisabledOutputStream.INSTANCE);
            formatter.SetRepository(repository);
            formatter.SetPathFilter(follow);

            rw.MarkStart(commit);
            var commitA = rw.Next();
            var commitB = rw.Next();

            // commitA is the newer commit and commitB the older. Scan runs from B's tree to A's
            // tree, so the entries describe what commitA changed.
            while (commitA != null && commitB != null)
            {
                canonTreeA.Reset(reader, commitB.Tree);
                canonTreeB.Reset(reader, commitA.Tree);

                var diffEntries = formatter.Scan(canonTreeA, canonTreeB);
                if (diffEntries.Count > 0)
                {
                    // Detects changes introduced by this commit
                    foreach (var diffEntry in diffEntries)
                    {
                        yield return CreateHistoryItem(commitA, diffEntry);
                    }

                    commit = commitB;
                }

                commitA = commitB;
                commitB = rw.Next();
            }

            // If no pair touched the file, commit is still the starting commit; otherwise it is
            // the older side of the last pair with changes. Comparing it with an empty tree
            // reports the file as added there.
            var canonTree = new EmptyTreeIterator();

            // Limits diff scan to specified file path only
            var filter = PathFilter.Create(filePath);
            formatter.SetPathFilter(filter);

            // Detects changes introduced by last commit
            canonTreeB.Reset(reader, commit.Tree);
            var lastEntries = formatter.Scan(canonTree, canonTreeB);
            foreach(var lastEntry in lastEntries)
            { 
                yield return CreateHistoryItem(commit, lastEntry);
            }
        }

        private static HistoryItemData CreateHistoryItem(RevCommit revCommit, DiffEntry diffEntry)
        {
            var changeSet = CreateChangeSet(revCommit);
            var changeItem = CreateChangeItem(diffEntry);

            var historyItem = new HistoryItemData()
            {
                VersionName = changeSet.VersionName,
                ShortText = changeSet.ShortText,
                CommentText = changeSet.CommentText,
                CommitTime = changeSet.CommitTime,
                AuthorName = changeSet.AuthorName,
                AuthorEmail = changeSet.AuthorEmail,
                CommitterName = changeSet.CommitterName,
                CommitterEmail = changeSet.CommitterEmail,
                ChangeType = changeItem.ChangeType,
                FilePath = changeItem.FilePath,
                LastPath = changeItem.LastPath,
            };

            return historyItem;
        }

        /// <summary>
        /// WorkspaceVersion reads the file from disk and returns an empty string for a missing
        /// file. Any other version reads the blob from that commit.
        /// </summary>
        public string GetContents(string versionName, string filePath)
        {
            if (versionName == "WorkspaceVersion")
            {
                return ExecuteFunc(() =>
                {
                    return GetFileContents(GetWorkspacePath(filePath));
                });
            }

            return ExecuteFunc(() =>
            {
                return GetContentsText(GetActualVersion(versionName), NormalizePath(filePath));
            });
        }

        /// <summary>
        /// Rejects paths that resolve outside the repository root. A separator is appended to both
        /// sides before comparing. With a root of C:\repo, the path C:\repo2\a.txt does not match
        /// the prefix C:\repo\, while the root itself does. The comparison ignores case.
        /// </summary>
        private string GetWorkspacePath(string filePath)
        {
            var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            var rootPath = Path.GetFullPath(RootPath.ToString()).TrimEnd(separators) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(PathFromRoot(filePath));
            var comparePath = fullPath.TrimEnd(separators) + Path.DirectorySeparatorChar;

            if (!comparePath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new VersionControlException("The file path is outside of the repository.", HttpStatusCode.BadRequest);
            }

            return fullPath;
        }

        private static string GetFileContents(string filePath)
        {
            if (File.Exists(filePath))
            {
                return File.ReadAllText(filePath);
            }

            return string.Empty;
        }

        /// <summary>
        /// StreamReader decodes the bytes as UTF-8 by default, unless a byte order mark indicates
        /// another encoding.
        /// </summary>
        private string GetContentsText(string versionName, string filePath)
        {
            var fileContents = GetContentsCore(versionName, filePath);
            using (var stream = new MemoryStream(fileContents))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Returns an empty array when the version is empty or the path is absent from that
        /// commit's tree, so callers get an empty string rather than an error.
        /// </summary>
        private byte[] GetContentsCore(string versionName, string filePath)
        {
            if (!string.IsNullOrEmpty(versionName))
            {
                var repository = Git.GetRepository();

                var commitId = repository.Resolve(versionName);
                var re = new RevWalk(repository);
                var commit = re.ParseCommit(commitId);

                var tree = TreeWalk.ForPath(repository, filePath, commit.Tree);
                if (tree != null)
                {
                    var objectId = tree.GetObjectId(0);
                    var loader = repository.Open(objectId);
                    var contentBytes = loader.GetBytes();

                    return contentBytes;
                }
            }

            return new byte[0];
        }

        /// <summary>
        /// Turns Git's forward slashes into the OS separator. Where the separator is already a
        /// slash the path is returned as is, and null or empty input is unchanged.
        /// </summary>
        private static string FormatPath(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                var dirChar = Path.DirectorySeparatorChar;
                if (dirChar != '/')
                {
                    return filePath.Replace('/', dirChar);
                }
            }

            return filePath;
        }

        /// <summary>
        /// The reverse of FormatPath: OS separators become forward slashes, the form NGit expects
        /// for paths and branch names.
        /// </summary>
        private static string NormalizePath(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                var dirChar = Path.DirectorySeparatorChar;
                if (dirChar != '/')
                {
                    return filePath.Replace(dirChar, '/');
                }
            }

            return filePath;
        }

        /// <summary>
        /// ToArray materialises the paths once, so methods that enumerate the list more than once
        /// see the same values.
        /// </summary>
        private static IEnumerable<string> NormalizePaths(IEnumerable<string> filePaths)
        {
            return filePaths.Select(NormalizePath).ToArray();
        }

        /// <summary>
        /// Maps the client's sentinel names, each to a commit id or null. BaseVersion becomes the
        /// merge base of HEAD and MERGE_HEAD, LatestVersion becomes HEAD, and RemoteVersion becomes
        /// MERGE_HEAD. Any other name passes through for NGit to resolve.
        /// </summary>
        private string GetActualVersion(string versionName)
        {
            switch (versionName)
            {
                case "BaseVersion":
                    return GetBaseVersion();

                case "LatestVersion":
                    return GetLatestVersion();

                case "RemoteVersion":
                    return GetRemoteVersion();

                default:
                    return versionName;
            }
        }

        /// <summary>
        /// Resolves both HEAD and MERGE_HEAD, so it needs a merge in progress. The walk with the
        /// MERGE_BASE filter yields their common ancestor, whose id is returned, or null when the
        /// walk yields nothing.
        /// </summary>
        private string GetBaseVersion()
        {
            var repository = Git.GetRepository();

            var headId = repository.Resolve(Constants.HEAD);
            var mergeHeadId = repository.Resolve(Constants.MERGE_HEAD);

            var rw = new RevWalk(repository);
            var headCommit = rw.ParseCommit(headId);
            var mergeHeadCommit = rw.ParseCommit(mergeHeadId);

            rw.SetRevFilter(RevFilter.MERGE_BASE);
            rw.MarkStart(new[] { mergeHeadCommit, headCommit });
            var mergeBaseCommit = rw.Next();
            if (mergeBaseCommit != null)
            {
                return mergeBaseCommit.Name;
            }

            return null;
        }

        private string GetLatestVersion()
        {
            return GetCommitVersion(Constants.HEAD);
        }

        private string GetRemoteVersion()
        {
            return GetCommitVersion(Constants.MERGE_HEAD);
        }

        /// <summary>
        /// Returns the full id the name resolves to, or null when it does not resolve, as for HEAD
        /// in an empty repository.
        /// </summary>
        private string GetCommitVersion(string versionName)
        {
            var repository = Git.GetRepository();
            var versionId = repository.Resolve(versionName);
            if (versionId != null)
            {
                return versionId.Name;
            }

            return null;
        }

        /// <summary>
        /// Runs the action and converts any exception through WrapException, so callers see only
        /// VersionControlException and its subclasses.
        /// </summary>
        private static void ExecuteAction(Action operationAction)
        {
            try
            {
                operationAction();
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        private static TResult ExecuteFunc<TResult>(Func<TResult> operationFunc)
        {
            try
            {
                return operationFunc();
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Uses the stored URL of the default remote when no URL is passed, and throws
        /// InvalidRemoteException if none is found. One cancellation source is shared by the
        /// credentials provider and the progress monitor. If it has been cancelled when the
        /// operation throws, the method returns false instead of throwing. True means the operation
        /// completed.
        /// </summary>
        private bool ExecuteRemote(IClientCallback clientCallback, IProgressProvider progressProvider, Action<CredentialsProvider, ProgressMonitor> operationAction, string remoteUrl = null)
        {
            if (string.IsNullOrEmpty(remoteUrl))
            {
                remoteUrl = GetRemote();
            }

            if (string.IsNullOrEmpty(remoteUrl))
            {
                throw new Data.VersionControlService.InvalidRemoteException(Resources.InvalidRemote);
            }

            using (var tokenSource = new CancellationTokenSource())
            {
                var credentialsProvider = new InteractiveCredentialsProvider(clientCallback, tokenSource);
                var progressMonitor = new ClientProgressMonitor(clientCallback, progressProvider, tokenSource);

                try
                {
                    operationAction(credentialsProvider, progressMonitor);
                    return true;
                }
                catch (Exception exception)
                {
                    if(tokenSource.IsCancellationRequested)
                    {
                        // Ignore when operation is canceled.
                        return false;
                    }

                    throw WrapException(exception);
                }
            }
        }

        /// <summary>
        /// Unwraps to the innermost exception first, so an outer exception's type and message are
        /// replaced by those of its deepest cause. The dynamic call then picks the
        /// WrapExceptionCore overload matching the runtime type, falling back to the Exception
        /// overload.
        /// </summary>
        private static VersionControlException WrapException(Exception exception)
        {
            var innerException = exception.InnerException;
            if (innerException != null)
            {
                return WrapException(innerException);
            }

            // Use dynamic to find overload methods by runtime type
            dynamic dynamicException = exception;
            return WrapExceptionCore(dynamicException);
        }

        /// <summary>
        /// An exception already of this type, such as the service's InvalidRemoteException, keeps
        /// its type and message.
        /// </summary>
        private static VersionControlException WrapExceptionCore(VersionControlException exception)
        {
            return exception;
        }

        private static VersionControlException WrapExceptionCore(NoRemoteRepositoryException exception)
        {
            return new Data.VersionControlService.InvalidRemoteException(Resources.ConnectionError);
        }

        private static VersionControlException WrapExceptionCore(NGit.Errors.RepositoryNotFoundException exception)
        {
            return new Data.VersionControlService.RepositoryNotFoundException();
        }

        private static VersionControlException WrapExceptionCore(NotMergedException exception)
        {
            return new Data.VersionControlService.BranchNotMergedException(Resources.NotMerged);
        }

        /// <summary>
        /// A message containing NGit's not-authorized text becomes NotAuthorizedException; every
        /// other transport failure is reported as a connection error.
        /// </summary>
        private static VersionControlException WrapExceptionCore(NGit.Errors.TransportException exception)
        {
            var message = exception.Message;
            var jgitText = JGitText.Get();
            if (message.Contains(jgitText.notAuthorized))
            {
                return new NotAuthorizedException(Resources.NotAuthorized);
            }

            return new RemoteConnectionException(Resources.ConnectionError);
        }

        /// <summary>
        /// The two smart HTTP push messages are treated as connection errors. Other unsupported
        /// operations keep their message with a 500 status.
        /// </summary>
        private static VersionControlException WrapExceptionCore(NGit.Errors.NotSupportedException exception)
        {
            var message = exception.Message;
            var jgitText = JGitText.Get();
            if (message == jgitText.smartHTTPPushDisabled ||
                message == jgitText.remoteDoesNotSupportSmartHTTPPush)
            {
                return new RemoteConnectionException(Resources.ConnectionError);
            }

            return new VersionControlException(message, HttpStatusCode.InternalServerError);
        }

        private static VersionControlException WrapExceptionCore(Exception exception)
        {
            var message = exception.Message;
            return new VersionControlException(message, HttpStatusCode.InternalServerError);
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only closes the repository; the .git folder and working files stay in place.
        /// </summary>
        public void Dispose()
        {
            Close();
        }
        #endregion

        #region VersionControlProvider Methods
        /// <summary>
        /// Returns the first URI of the default remote, or null when none is set or the config
        /// cannot be read, such as when no repository exists at RootPath.
        /// </summary>
        public string GetRemote()
        {
            try
            {
                return GetRemoteConfig();
            }
            catch
            {
                return null;
            }
        }

        public void SetRemote(string remoteUrl, string remoteName)
        {
            ExecuteAction(() =>
            {
                SetRemoteCore(remoteUrl, remoteName);
            });
        }

        /// <summary>
        /// An empty URL removes the default remote section; otherwise the URL is stored. In both
        /// cases the current branch's tracking config is rewritten afterwards.
        /// </summary>
        private void SetRemoteCore(string remoteUrl, string remoteName)
        {
            if (string.IsNullOrEmpty(remoteUrl))
            {
                // Reset all remote config. Remote URL will not be available
                ResetRemoteConfig();
            }
            else
            {
                SetRemoteConfig(remoteUrl, remoteName);
            }

            // Set expected branch config
            SetBranchConfig();
        }
        #endregion

        #region Git Config
        private string GetRemoteConfig()
        {
            return GetStoredConfig(storedConfig =>
            {
                var remoteConfig = new RemoteConfig(storedConfig, Constants.DEFAULT_REMOTE_NAME);
                return remoteConfig.URIs.Select(remoteUri => remoteUri.ToString()).FirstOrDefault();
            });
        }

        /// <summary>
        /// The provider user is stored as the repository's user, so commits made outside this class
        /// carry the same identity as those made by CommitCore.
        /// </summary>
        private void SetCommonConfig()
        {
            SetStoredConfig(storedConfig =>
            {
                // Set system properties for cross-platform environment (CRLF OR LF)
                storedConfig.SetBoolean(ConfigConstants.CONFIG_CORE_SECTION, null, ConfigConstants.CONFIG_KEY_AUTOCRLF, true);

                storedConfig.SetString(ConfigConstants.CONFIG_USER_SECTION, null, ConfigConstants.CONFIG_KEY_NAME, UserName);
                storedConfig.SetString(ConfigConstants.CONFIG_USER_SECTION, null, ConfigConstants.CONFIG_KEY_EMAIL, UserEmail);
            });
        }

        private void SetRemoteConfig(string remoteUrl, string remoteName)
        {
            remoteName = remoteName ?? Constants.DEFAULT_REMOTE_NAME;

            SetStoredConfig(storedConfig =>
            {
                // Create Remote config section
                var remoteConfig = new RemoteConfig(storedConfig, remoteName);
                // Remove old remote URIs
                var uris = remoteConfig.URIs.ToArray();
                foreach (var uri in uris)
                {
                    remoteConfig.RemoveURI(uri);
                }

                var remoteUri = new URIish(remoteUrl);
                remoteConfig.AddURI(remoteUri);

                var refHeadsAny = FormatRefsHeads();
                var refRemotesAny = FormatRefsRemotes();

                var refSpec = new RefSpec();
                refSpec = refSpec.SetForceUpdate(true);
                refSpec = refSpec.SetSourceDestination(refHeadsAny, refRemotesAny);
                remoteConfig.AddFetchRefSpec(refSpec);

                remoteConfig.Update(storedConfig);
            });
        }

        private static string FormatRefsHeads()
        {
            return string.Format("{0}*", Constants.R_HEADS);
        }

        private static string FormatRefsRemotes()
        {
            return string.Format("{0}{1}/*", Constants.R_REMOTES, Constants.DEFAULT_REMOTE_NAME);
        }

        /// <summary>
        /// Removes only the default remote's section. Branch sections that still name that remote
        /// remain until SetBranchConfig rewrites the current one.
        /// </summary>
        private void ResetRemoteConfig()
        {
            SetStoredConfig(storedConfig =>
            {
                // Removed Remote config section
                storedConfig.UnsetSection(ConfigConstants.CONFIG_KEY_REMOTE, Constants.DEFAULT_REMOTE_NAME);
            });
        }

        /// <summary>
        /// Makes the current branch track the same-named branch on the default remote. On dev, for
        /// example, it writes branch.dev.remote as origin and branch.dev.merge as refs/heads/dev,
        /// which Pull uses to find what to merge.
        /// </summary>
        protected void SetBranchConfig()
        {
            var repository = Git.GetRepository();
            var branchName = repository.GetBranch();
            var mergePath = repository.GetFullBranch();

            SetStoredConfig(storedConfig =>
            {
                // Set tracking branch
                storedConfig.SetString(ConfigConstants.CONFIG_BRANCH_SECTION, branchName, ConfigConstants.CONFIG_KEY_REMOTE, Constants.DEFAULT_REMOTE_NAME);
                storedConfig.SetString(ConfigConstants.CONFIG_BRANCH_SECTION, branchName, ConfigConstants.CONFIG_KEY_MERGE, mergePath);
            });
        }

        protected void ResetBranchConfig(string branchName)
        {
            SetStoredConfig(storedConfig =>
            {
                // Removed Branch config section
                storedConfig.UnsetSection(ConfigConstants.CONFIG_BRANCH_SECTION, branchName);
            });
        }

        /// <summary>
        /// Reads from the repository's config without saving anything.
        /// </summary>
        private TResult GetStoredConfig<TResult>(Func<StoredConfig, TResult> configFunc)
        {
            var repository = Git.GetRepository();
            var storedConfig = repository.GetConfig();

            return configFunc(storedConfig);
        }

        /// <summary>
        /// Saves the config to disk after the action, so every change made through this method is
        /// persisted at once.
        /// </summary>
        private void SetStoredConfig(Action<StoredConfig> configAction)
        {
            var repository = Git.GetRepository();
            var storedConfig = repository.GetConfig();
            configAction(storedConfig);
            storedConfig.Save();
        }
        #endregion
    }
}
