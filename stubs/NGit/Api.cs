// Stand-in for NGit.Api: the Git porcelain (init, open, clone, fetch, pull, push, add, rm, commit, checkout,
// reset, log, merge, branches) with the command objects and results the code uses; each command runs the
// git program.
namespace NGit.Api
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using NGit.Api.Errors;
    using NGit.Errors;
    using NGit.Revwalk;
    using NGit.Transport;

    public class Git
    {
        private readonly Repository repository;

        private Git(Repository repository)
        {
            this.repository = repository;
        }

        public static InitCommand Init() => new InitCommand();

        public static CloneCommand CloneRepository() => new CloneCommand();

        /// <summary>
        /// Opens the repository whose working tree is the folder.
        /// </summary>
        public static Git Open(string directory)
        {
            var dotGit = Path.Combine(directory, Constants.DOT_GIT);
            if (!Directory.Exists(dotGit) && !File.Exists(dotGit))
            {
                throw new RepositoryNotFoundException(directory);
            }

            return new Git(new Repository(directory));
        }

        public Repository GetRepository() => this.repository;

        public FetchCommand Fetch() => new FetchCommand(this.repository);

        public PullCommand Pull() => new PullCommand(this.repository);

        public PushCommand Push() => new PushCommand(this.repository);

        public AddCommand Add() => new AddCommand(this.repository);

        public RmCommand Rm() => new RmCommand(this.repository);

        public CommitCommand Commit() => new CommitCommand(this.repository);

        public CheckoutCommand Checkout() => new CheckoutCommand(this.repository);

        public ResetCommand Reset() => new ResetCommand(this.repository);

        public LogCommand Log() => new LogCommand(this.repository);

        public MergeCommand Merge() => new MergeCommand(this.repository);

        public ListBranchCommand BranchList() => new ListBranchCommand(this.repository);

        public CreateBranchCommand BranchCreate() => new CreateBranchCommand(this.repository);

        public DeleteBranchCommand BranchDelete() => new DeleteBranchCommand(this.repository);
    }

    public class InitCommand
    {
        private string directory;

        public void SetDirectory(string directory)
        {
            this.directory = directory;
        }

        /// <summary>
        /// Makes the folder a repository; an existing repository is opened as it is.
        /// </summary>
        public Git Call()
        {
            Directory.CreateDirectory(this.directory);
            GitProgram.Check(GitProgram.Run(this.directory, new[] { "init", "-q" }));
            return Git.Open(this.directory);
        }
    }

    /// <summary>
    /// A command that talks to a remote: progress goes to the monitor, and when the remote refuses access the
    /// credentials provider is asked for a user name and password and the command runs once more with them.
    /// </summary>
    public abstract class TransportCommand
    {
        private const string CredentialHelper = "!f() { echo \"username=${NGIT_USERNAME}\"; echo \"password=${NGIT_PASSWORD}\"; }; f";
        private CredentialsProvider credentialsProvider;
        private ProgressMonitor progressMonitor;

        public void SetCredentialsProvider(CredentialsProvider credentialsProvider)
        {
            this.credentialsProvider = credentialsProvider;
        }

        public void SetProgressMonitor(ProgressMonitor progressMonitor)
        {
            this.progressMonitor = progressMonitor;
        }

        internal GitResult RunRemote(Func<IEnumerable<string>, IDictionary<string, string>, ProgressMonitor, GitResult> run, string uri, IEnumerable<string> args)
        {
            var result = run(new[] { "-c", "credential.helper=" }.Concat(args), null, this.progressMonitor);
            if (result.ExitCode == 0 || !GitProgram.IsAuthFailure(result.Error) || this.credentialsProvider == null || !uri.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                return result;
            }

            var username = new CredentialItem.Username();
            var password = new CredentialItem.Password();
            if (!this.credentialsProvider.Get(new URIish(uri), username, password))
            {
                return result;
            }

            var environment = new Dictionary<string, string>
            {
                { "NGIT_USERNAME", username.GetValue() ?? string.Empty },
                { "NGIT_PASSWORD", new string(password.GetValue() ?? new char[0]) },
            };
            return run(new[] { "-c", "credential.helper=", "-c", "credential.helper=" + CredentialHelper }.Concat(args), environment, this.progressMonitor);
        }

        internal GitResult RunRemote(Repository repository, string remote, IEnumerable<string> args)
        {
            var uri = new RemoteConfig(repository.GetConfig(), remote).URIs.FirstOrDefault()?.ToString() ?? remote;
            return this.RunRemote((a, e, m) => repository.Run(a, null, m, e), uri, args);
        }

        internal void Fetch(Repository repository, string remote, bool prune)
        {
            var result = this.RunRemote(repository, remote, new[] { "fetch", "--progress", prune ? "--prune" : "--no-prune", remote });
            if (result.ExitCode != 0)
            {
                throw GitProgram.RemoteFailure(remote, result);
            }
        }
    }

    public class CloneCommand : TransportCommand
    {
        private string uri;
        private string directory;

        public void SetURI(string uri)
        {
            this.uri = uri;
        }

        public void SetDirectory(string directory)
        {
            this.directory = directory;
        }

        public Git Call()
        {
            var target = Path.GetFullPath(this.directory);
            var result = this.RunRemote((a, e, m) => GitProgram.Run(Path.GetTempPath(), a.ToList(), null, m, e), this.uri, new[] { "clone", "--progress", "--", this.uri, target });
            if (result.ExitCode != 0)
            {
                throw GitProgram.RemoteFailure(this.uri, result);
            }

            return Git.Open(target);
        }
    }

    public class FetchCommand : TransportCommand
    {
        private readonly Repository repository;
        private bool removeDeletedRefs;

        internal FetchCommand(Repository repository)
        {
            this.repository = repository;
        }

        public void SetRemoveDeletedRefs(bool removeDeletedRefs)
        {
            this.removeDeletedRefs = removeDeletedRefs;
        }

        /// <summary>
        /// Returns nothing in this stub, unlike NGit, whose FetchCommand.Call returns a FetchResult
        /// describing the fetched ref updates.
        /// </summary>
        public void Call()
        {
            this.Fetch(this.repository, Constants.DEFAULT_REMOTE_NAME, this.removeDeletedRefs);
        }
    }

    /// <summary>
    /// Fetches the current branch's remote, then merges its upstream, or rebases onto it when the branch is
    /// set to rebase.
    /// </summary>
    public class PullCommand : TransportCommand
    {
        private readonly Repository repository;

        internal PullCommand(Repository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// The PullResult built here carries no fetch result, unlike NGit, whose PullResult also
        /// holds the FetchResult of the fetch step.
        /// </summary>
        public PullResult Call()
        {
            var branch = this.repository.GetBranch();
            var config = this.repository.GetConfig();
            this.Fetch(this.repository, config.GetString(ConfigConstants.CONFIG_BRANCH_SECTION, branch, ConfigConstants.CONFIG_KEY_REMOTE) ?? Constants.DEFAULT_REMOTE_NAME, false);

            var upstream = this.repository.Resolve("@{upstream}");
            if (upstream == null)
            {
                // A branch with no upstream gets a JGitInternalException in this stub, unlike
                // NGit, which throws InvalidConfigurationException when the branch's merge setting
                // is missing.
                throw new JGitInternalException("The branch " + branch + " has no upstream to pull from.");
            }

            if (config.GetString(ConfigConstants.CONFIG_BRANCH_SECTION, branch, ConfigConstants.CONFIG_KEY_REBASE) == "true")
            {
                var result = this.repository.Run(new[] { "rebase", upstream.Name });
                var status = result.ExitCode != 0 ? RebaseResult.Status.STOPPED
                    : result.Text.Contains("is up to date") ? RebaseResult.Status.UP_TO_DATE
                    : result.Text.Contains("Fast-forwarded") ? RebaseResult.Status.FAST_FORWARD
                    : RebaseResult.Status.OK;
                return new PullResult(new RebaseResult(status), null);
            }

            var merge = this.repository.Run(new[] { "merge", "--no-edit", upstream.Name });
            return new PullResult(null, new MergeCommandResult(MergeCommand.StatusOf(merge)));
        }
    }

    public class PullResult
    {
        private readonly RebaseResult rebaseResult;
        private readonly MergeCommandResult mergeResult;

        internal PullResult(RebaseResult rebaseResult, MergeCommandResult mergeResult)
        {
            this.rebaseResult = rebaseResult;
            this.mergeResult = mergeResult;
        }

        /// <summary>
        /// True when the rebase or merge went through.
        /// </summary>
        public bool IsSuccessful()
        {
            if (this.rebaseResult != null)
            {
                var status = this.rebaseResult.GetStatus();
                return status == RebaseResult.Status.OK || status == RebaseResult.Status.UP_TO_DATE || status == RebaseResult.Status.FAST_FORWARD;
            }

            var mergeStatus = this.mergeResult.GetMergeStatus();
            return mergeStatus != MergeCommandResult.MergeStatus.CONFLICTING && mergeStatus != MergeCommandResult.MergeStatus.FAILED;
        }

        /// <summary>
        /// Null unless the pull rebased.
        /// </summary>
        public RebaseResult GetRebaseResult() => this.rebaseResult;

        /// <summary>
        /// Null unless the pull merged.
        /// </summary>
        public MergeCommandResult GetMergeResult() => this.mergeResult;
    }

    public class RebaseResult
    {
        private readonly Status status;

        internal RebaseResult(Status status)
        {
            this.status = status;
        }

        public enum Status
        {
            OK,
            UP_TO_DATE,
            FAST_FORWARD,
            STOPPED
        }

        public Status GetStatus() => this.status;
    }

    public class MergeCommandResult
    {
        private readonly MergeStatus mergeStatus;

        internal MergeCommandResult(MergeStatus mergeStatus)
        {
            this.mergeStatus = mergeStatus;
        }

        public enum MergeStatus
        {
            FAST_FORWARD,
            ALREADY_UP_TO_DATE,
            MERGED,
            CONFLICTING,
            FAILED
        }

        public MergeStatus GetMergeStatus() => this.mergeStatus;
    }

    public class MergeCommand
    {
        private readonly Repository repository;
        private readonly List<ObjectId> commits = new List<ObjectId>();

        internal MergeCommand(Repository repository)
        {
            this.repository = repository;
        }

        public void Include(ObjectId commit)
        {
            this.commits.Add(commit);
        }

        public MergeCommandResult Call()
        {
            var result = this.repository.Run(new[] { "merge", "--no-edit" }.Concat(this.commits.Select(c => c.Name)));
            return new MergeCommandResult(StatusOf(result));
        }

        internal static MergeCommandResult.MergeStatus StatusOf(GitResult result)
        {
            if (result.ExitCode != 0)
            {
                return result.Text.Contains("CONFLICT") ? MergeCommandResult.MergeStatus.CONFLICTING : MergeCommandResult.MergeStatus.FAILED;
            }

            return result.Text.Contains("Already up to date") ? MergeCommandResult.MergeStatus.ALREADY_UP_TO_DATE
                : result.Text.Contains("Fast-forward") ? MergeCommandResult.MergeStatus.FAST_FORWARD
                : MergeCommandResult.MergeStatus.MERGED;
        }
    }

    /// <summary>
    /// Pushes the current branch, or the given refspecs, to a remote (origin when none is set).
    /// </summary>
    public class PushCommand : TransportCommand
    {
        private readonly Repository repository;
        private readonly List<string> refSpecs = new List<string>();
        private string remote = Constants.DEFAULT_REMOTE_NAME;
        private bool force;

        internal PushCommand(Repository repository)
        {
            this.repository = repository;
        }

        public void SetRemote(string remote)
        {
            this.remote = remote;
        }

        public void SetForce(bool force)
        {
            this.force = force;
        }

        /// <summary>
        /// Replaces the refspecs given so far.
        /// </summary>
        public void SetRefSpecs(params RefSpec[] refSpecs)
        {
            this.refSpecs.Clear();
            this.refSpecs.AddRange(refSpecs.Select(s => s.ToString()));
        }

        /// <summary>
        /// Adds a ref to push under its own name.
        /// </summary>
        public void Add(string name)
        {
            this.refSpecs.Add(name);
        }

        public IEnumerable<PushResult> Call()
        {
            var args = new[] { "push", "--progress", "--porcelain", this.force ? "--force" : "--no-force", "--", this.remote };
            var result = this.RunRemote(this.repository, this.remote, args.Concat(this.refSpecs.Count > 0 ? this.refSpecs : new List<string> { Constants.HEAD }));
            var updates = result.Text.Split('\n').Where(l => l.Length > 2 && l[1] == '\t').Select(RemoteRefUpdate.Parse).ToList();
            if (updates.Count == 0 && result.ExitCode != 0)
            {
                if (GitProgram.IsHungUp(result.Error))
                {
                    throw new JGitInternalException(result.FirstErrorLine, new Sharpen.EOFException(result.Error.Trim()));
                }

                throw GitProgram.RemoteFailure(this.remote, result);
            }

            return new[] { new PushResult(updates) };
        }
    }

    /// <summary>
    /// Stages files; a pattern is a path, a folder path takes in the files below it, "." is everything.
    /// Ignored files are left out.
    /// </summary>
    public class AddCommand
    {
        private readonly Repository repository;
        private readonly List<string> patterns = new List<string>();

        internal AddCommand(Repository repository)
        {
            this.repository = repository;
        }

        public void AddFilepattern(string pattern)
        {
            this.patterns.Add(pattern);
        }

        /// <summary>
        /// A pattern that matches no file on disk adds nothing.
        /// </summary>
        public void Call()
        {
            // When no pattern has been added, this stub stages nothing and raises no error, unlike
            // NGit, which throws NoFilepatternException because at least one pattern is required.
            var existing = this.patterns.Where(p => File.Exists(Path.Combine(this.repository.WorkTree, p)) || Directory.Exists(Path.Combine(this.repository.WorkTree, p))).ToList();
            if (existing.Count == 0)
            {
                return;
            }

            var result = this.repository.Run(new[] { "add", "--ignore-removal", "--" }.Concat(existing));
            if (!result.Error.Contains("The following paths are ignored"))
            {
                GitProgram.Check(result);
            }
        }
    }

    /// <summary>
    /// Removes files from the index, and from the disk unless cached.
    /// </summary>
    public class RmCommand
    {
        private readonly Repository repository;
        private readonly List<string> patterns = new List<string>();
        private bool cached;

        internal RmCommand(Repository repository)
        {
            this.repository = repository;
        }

        public void SetCached(bool cached)
        {
            this.cached = cached;
        }

        public void AddFilepattern(string pattern)
        {
            this.patterns.Add(pattern);
        }

        public void Call()
        {
            var args = new List<string> { "rm", "-r", "-f", "-q", "--ignore-unmatch" };
            if (this.cached)
            {
                args.Add("--cached");
            }

            this.repository.Check(args.Concat(new[] { "--" }).Concat(this.patterns).ToArray());
        }
    }

    /// <summary>
    /// Commits the index, or with "only" paths just those paths as they are in the working tree.
    /// </summary>
    public class CommitCommand
    {
        private readonly Repository repository;
        private readonly List<string> only = new List<string>();
        private readonly Dictionary<string, string> identity = new Dictionary<string, string>();
        private string message;

        internal CommitCommand(Repository repository)
        {
            this.repository = repository;
        }

        public void SetAuthor(string name, string email)
        {
            this.identity["GIT_AUTHOR_NAME"] = name;
            this.identity["GIT_AUTHOR_EMAIL"] = email;
        }

        public void SetCommitter(string name, string email)
        {
            this.identity["GIT_COMMITTER_NAME"] = name;
            this.identity["GIT_COMMITTER_EMAIL"] = email;
        }

        public void SetMessage(string message)
        {
            this.message = message;
        }

        public void SetOnly(string path)
        {
            this.only.Add(path);
        }

        public void Call()
        {
            // A null message is committed as an empty one in this stub, unlike NGit, which throws
            // NoMessageException. Call also returns nothing here, where NGit returns the new
            // RevCommit.
            var args = new[] { "commit", "-q", "--no-verify", "--allow-empty", "--allow-empty-message", "--cleanup=verbatim", "-F", "-" }
                .Concat(this.only.Count > 0 ? new[] { "--only", "--" }.Concat(this.only) : new string[0]);
            GitProgram.Check(this.repository.Run(args, System.Text.Encoding.UTF8.GetBytes(this.message ?? string.Empty), null, this.identity));
        }
    }

    /// <summary>
    /// Checks out paths from a commit (or the index), or switches to a branch, making it first when asked.
    /// </summary>
    public class CheckoutCommand
    {
        private readonly Repository repository;
        private readonly List<string> paths = new List<string>();
        private string name;
        private string startPoint;
        private bool createBranch;

        internal CheckoutCommand(Repository repository)
        {
            this.repository = repository;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        public void SetStartPoint(string startPoint)
        {
            this.startPoint = startPoint;
        }

        public void SetCreateBranch(bool createBranch)
        {
            this.createBranch = createBranch;
        }

        public void AddPath(string path)
        {
            this.paths.Add(path);
        }

        public void Call()
        {
            // Returns nothing in this stub, unlike NGit, whose CheckoutCommand.Call returns the
            // Ref that was checked out.
            IEnumerable<string> args;
            if (this.paths.Count > 0)
            {
                args = new[] { "checkout", "-q" }.Concat(this.startPoint == null ? new string[0] : new[] { this.startPoint }).Concat(new[] { "--" }).Concat(this.paths);
            }
            else if (this.createBranch)
            {
                args = new[] { "checkout", "-q", "-b", this.name, this.startPoint ?? Constants.HEAD };
            }
            else
            {
                args = new[] { "checkout", "-q", this.name, "--" };
            }

            this.repository.Check(args.ToArray());
        }
    }

    public class ResetCommand
    {
        private readonly Repository repository;
        private string reference = Constants.HEAD;
        private ResetType mode = ResetType.MIXED;

        internal ResetCommand(Repository repository)
        {
            this.repository = repository;
        }

        public enum ResetType
        {
            SOFT,
            MIXED,
            HARD
        }

        public void SetRef(string reference)
        {
            this.reference = reference ?? Constants.HEAD;
        }

        public void SetMode(ResetType mode)
        {
            this.mode = mode;
        }

        public void Call()
        {
            // Returns nothing in this stub, unlike NGit, whose ResetCommand.Call returns the Ref
            // that was reset.
            this.repository.Check("reset", "-q", "--" + this.mode.ToString().ToLowerInvariant(), this.reference, "--");
        }
    }

    /// <summary>
    /// The commits reachable from HEAD, newest first.
    /// </summary>
    public class LogCommand
    {
        private readonly Repository repository;

        internal LogCommand(Repository repository)
        {
            this.repository = repository;
        }

        public IEnumerable<RevCommit> Call()
        {
            var head = this.repository.Resolve(Constants.HEAD);
            if (head == null)
            {
                // The message is NGit's, but NGit throws it as a NoHeadException, while this stub
                // throws JGitInternalException.
                throw new JGitInternalException("No HEAD exists and no explicit starting revision was specified.");
            }

            var walk = new RevWalk(this.repository);
            walk.MarkStart(walk.ParseCommit(head));
            // The whole history is read into a list before Call returns, unlike NGit, which hands
            // back the RevWalk to be iterated lazily.
            var commits = new List<RevCommit>();
            for (var commit = walk.Next(); commit != null; commit = walk.Next())
            {
                commits.Add(commit);
            }

            return commits;
        }
    }

    /// <summary>
    /// The local branches, and with ListMode.ALL the remote-tracking branches too.
    /// </summary>
    public class ListBranchCommand
    {
        private readonly Repository repository;
        private bool all;

        internal ListBranchCommand(Repository repository)
        {
            this.repository = repository;
        }

        /// <summary>Without a mode only the local branches are listed.</summary>
        public enum ListMode
        {
            /// <summary>
            /// Only ALL is defined in this stub, unlike NGit, whose ListMode also has REMOTE for
            /// listing just the remote-tracking branches.
            /// </summary>
            ALL,
        }

        public ListBranchCommand SetListMode(ListMode mode)
        {
            this.all = mode == ListMode.ALL;
            return this;
        }

        public IList<Ref> Call()
        {
            var lines = this.repository.Check("for-each-ref", "--format=%(objectname) %(symref) %(refname)", "refs/heads", this.all ? "refs/remotes" : "refs/heads").Text.Split('\n');
            return lines.Select(l => l.Split(new[] { ' ' }, 3)).Where(f => f.Length == 3 && f[1].Length == 0)
                .Select(f => new Ref(f[2], new ObjectId(f[0]))).ToList();
        }
    }

    public class CreateBranchCommand
    {
        private readonly Repository repository;
        private string name;
        private string startPoint;

        internal CreateBranchCommand(Repository repository)
        {
            this.repository = repository;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        public void SetStartPoint(string startPoint)
        {
            this.startPoint = startPoint;
        }

        public Ref Call()
        {
            this.repository.Check("branch", "--", this.name, this.startPoint ?? Constants.HEAD);
            return this.repository.RefDatabase.GetRef(Constants.R_HEADS + this.name);
        }
    }

    public class DeleteBranchCommand
    {
        private readonly Repository repository;
        private string[] names = new string[0];
        private bool force;

        internal DeleteBranchCommand(Repository repository)
        {
            this.repository = repository;
        }

        public void SetBranchNames(params string[] names)
        {
            this.names = names;
        }

        public void SetForce(bool force)
        {
            this.force = force;
        }

        /// <summary>
        /// A branch not merged is kept, and NotMergedException tells so, unless forced.
        /// </summary>
        public void Call()
        {
            // Returns nothing in this stub, unlike NGit, whose DeleteBranchCommand.Call returns
            // the names of the branches it deleted.
            var result = this.repository.Run(new[] { "branch", this.force ? "-D" : "-d", "--" }.Concat(this.names));
            if (result.ExitCode != 0 && result.Error.Contains("not fully merged"))
            {
                throw new NotMergedException(result.FirstErrorLine);
            }

            GitProgram.Check(result);
        }
    }
}
