// Stand-in for NGit's repository core (NGit namespace: Repository, refs, object ids, configuration,
// progress, index status); reads and writes through the git program.
namespace NGit
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using NGit.Diff;
    using NGit.Dircache;
    using NGit.Storage.File;
    using NGit.Treewalk;
    using NGit.Treewalk.Filter;

    public static class Constants
    {
        public const string HEAD = "HEAD";
        public const string MERGE_HEAD = "MERGE_HEAD";
        public const string R_HEADS = "refs/heads/";
        public const string R_REMOTES = "refs/remotes/";
        public const string DEFAULT_REMOTE_NAME = "origin";
        public const string DOT_GIT = ".git";
        public const string DOT_GIT_EXT = ".git";
        public const string DOT_GIT_IGNORE = ".gitignore";
    }

    public static class ConfigConstants
    {
        public const string CONFIG_CORE_SECTION = "core";
        public const string CONFIG_USER_SECTION = "user";
        public const string CONFIG_BRANCH_SECTION = "branch";
        public const string CONFIG_KEY_COMPRESSION = "compression";
        public const string CONFIG_KEY_AUTOCRLF = "autocrlf";
        public const string CONFIG_KEY_NAME = "name";
        public const string CONFIG_KEY_EMAIL = "email";
        public const string CONFIG_KEY_REMOTE = "remote";
        public const string CONFIG_KEY_MERGE = "merge";
        public const string CONFIG_KEY_REBASE = "rebase";
    }

    public enum RepositoryState
    {
        SAFE,
        MERGING,
        MERGING_RESOLVED,
        CHERRY_PICKING,
        REVERTING,
        REBASING,
        BISECTING
    }

    /// <summary>
    /// Receives the progress of a long operation, task by task.
    /// </summary>
    public abstract class ProgressMonitor
    {
        public const int UNKNOWN = 0;

        public abstract void Start(int totalTasks);

        public abstract void BeginTask(string title, int totalWork);

        /// <summary>
        /// Units done since the last call.
        /// </summary>
        public abstract void Update(int completed);

        public abstract void EndTask();

        public abstract bool IsCancelled();
    }

    /// <summary>
    /// An object id, given by its hex name.
    /// </summary>
    public class ObjectId
    {
        internal ObjectId(string name)
        {
            this.Name = name;
        }

        public string Name { get; }

        public override bool Equals(object obj) => obj is ObjectId other && other.Name == this.Name;

        public override int GetHashCode() => this.Name.GetHashCode();

        public override string ToString() => this.Name;
    }

    public class Ref
    {
        private readonly string name;
        private readonly ObjectId objectId;

        internal Ref(string name, ObjectId objectId)
        {
            this.name = name;
            this.objectId = objectId;
        }

        public string GetName() => this.name;

        public ObjectId GetObjectId() => this.objectId;
    }

    public class RefDatabase
    {
        private readonly Repository repository;

        internal RefDatabase(Repository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// The ref of that full name, or null when it does not exist.
        /// </summary>
        public Ref GetRef(string name)
        {
            // Any failure gives null here, and so does a ref whose object is not a commit. A ref
            // to an annotated tag gets the peeled commit id. The ref keeps the name exactly as it
            // was given. JGit's GetRef returns the tag object's id, and for a short name such as
            // "master" it returns the full name, "refs/heads/master".
            var id = this.repository.Resolve(name + "^{commit}");
            return id == null ? null : new Ref(name, id);
        }
    }

    public class PersonIdent
    {
        private readonly string name;
        private readonly string emailAddress;

        internal PersonIdent(string name, string emailAddress, int when)
        {
            this.name = name;
            this.emailAddress = emailAddress;
            this.When = when;
        }

        internal int When { get; }

        public string GetName() => this.name;

        public string GetEmailAddress() => this.emailAddress;

        /// <summary>
        /// Reads "Name &lt;email&gt; seconds zone" as a commit header holds it.
        /// </summary>
        internal static PersonIdent Parse(string value)
        {
            var open = value.LastIndexOf('<');
            var close = value.LastIndexOf('>');
            var time = value.Substring(close + 1).Trim().Split(' ')[0];
            return new PersonIdent(value.Substring(0, Math.Max(open, 0)).Trim(), value.Substring(open + 1, close - open - 1), int.Parse(time));
        }
    }

    public class ObjectReader
    {
        internal ObjectReader(Repository repository)
        {
            this.Repository = repository;
        }

        internal Repository Repository { get; }
    }

    public class ObjectLoader
    {
        private readonly Repository repository;
        private readonly ObjectId id;

        internal ObjectLoader(Repository repository, ObjectId id)
        {
            this.repository = repository;
            this.id = id;
        }

        /// <summary>
        /// The object's raw content.
        /// </summary>
        public byte[] GetBytes() => this.repository.Check("cat-file", "-p", this.id.Name).Output;
    }

    /// <summary>
    /// A repository with a working tree; the git program does the work in its root folder.
    /// </summary>
    public class Repository
    {
        private readonly string gitDir;
        private FileBasedConfig config;
        private string emptyTree;

        internal Repository(string workTree)
        {
            this.WorkTree = Path.GetFullPath(workTree);
            this.gitDir = this.Check("rev-parse", "--absolute-git-dir").Text.Trim();
            this.RefDatabase = new RefDatabase(this);
        }

        public RefDatabase RefDatabase { get; }

        internal string WorkTree { get; }

        /// <summary>
        /// The id of the empty tree, in the repository's hash format.
        /// </summary>
        internal string EmptyTree => this.emptyTree ?? (this.emptyTree = this.Check("hash-object", "-t", "tree", "--stdin").Text.Trim());

        /// <summary>
        /// Stays the same object, so settings held in memory apply to later operations.
        /// </summary>
        public StoredConfig GetConfig() => this.config ?? (this.config = new FileBasedConfig(Path.Combine(this.gitDir, "config")));

        /// <summary>
        /// The id a revision names, or null when it names nothing.
        /// </summary>
        public ObjectId Resolve(string revision)
        {
            // Any failure of git gives null here, including bad syntax or an ambiguous short id.
            // JGit's Resolve throws for these instead.
            var result = this.Run(new[] { "rev-parse", "--verify", "-q", revision });
            return result.ExitCode == 0 ? new ObjectId(result.Text.Trim()) : null;
        }

        public DirCache ReadDirCache() => new DirCache();

        public ObjectReader NewObjectReader() => new ObjectReader(this);

        public ObjectLoader Open(ObjectId id) => new ObjectLoader(this, id);

        /// <summary>
        /// The short name of the current branch, or the commit id when HEAD is detached.
        /// </summary>
        public string GetBranch()
        {
            var result = this.Run(new[] { "symbolic-ref", "-q", "--short", Constants.HEAD });
            return result.ExitCode == 0 ? result.Text.Trim() : this.Resolve(Constants.HEAD)?.Name;
        }

        public string GetFullBranch()
        {
            var result = this.Run(new[] { "symbolic-ref", "-q", Constants.HEAD });
            return result.ExitCode == 0 ? result.Text.Trim() : this.Resolve(Constants.HEAD)?.Name;
        }

        public RepositoryState GetRepositoryState()
        {
            var conflicts = this.Check("ls-files", "-u").Output.Length > 0;
            // Both rebase folders give REBASING here, and cherry-pick and revert have no resolved
            // state. JGit tells apart rebase-apply, interactive and merge rebases and reports
            // CHERRY_PICKING_RESOLVED and REVERTING_RESOLVED.
            if (Directory.Exists(Path.Combine(this.gitDir, "rebase-merge")) || Directory.Exists(Path.Combine(this.gitDir, "rebase-apply")))
            {
                return RepositoryState.REBASING;
            }

            if (File.Exists(Path.Combine(this.gitDir, Constants.MERGE_HEAD)))
            {
                return conflicts ? RepositoryState.MERGING : RepositoryState.MERGING_RESOLVED;
            }

            if (File.Exists(Path.Combine(this.gitDir, "CHERRY_PICK_HEAD")))
            {
                return RepositoryState.CHERRY_PICKING;
            }

            if (File.Exists(Path.Combine(this.gitDir, "REVERT_HEAD")))
            {
                return RepositoryState.REVERTING;
            }

            return File.Exists(Path.Combine(this.gitDir, "BISECT_LOG")) ? RepositoryState.BISECTING : RepositoryState.SAFE;
        }

        /// <summary>
        /// The prepared message of a merge in progress, or null.
        /// </summary>
        public string ReadMergeCommitMsg()
        {
            var path = Path.Combine(this.gitDir, "MERGE_MSG");
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>
        /// This stub holds nothing open, so Close does nothing. JGit's Close releases the object
        /// and ref databases once the repository's use count reaches zero.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Runs git in the working tree; settings changed in memory and not saved yet are handed on with -c.
        /// </summary>
        internal GitResult Run(IEnumerable<string> args, byte[] input = null, ProgressMonitor monitor = null, IDictionary<string, string> environment = null)
        {
            var overrides = this.config == null ? Enumerable.Empty<string>() : this.config.Overrides().SelectMany(o => new[] { "-c", o });
            return GitProgram.Run(this.WorkTree, overrides.Concat(args).ToList(), input, monitor, environment);
        }

        internal GitResult Check(params string[] args) => GitProgram.Check(this.Run(args));

        internal GitResult Check(IEnumerable<string> args, string input) => GitProgram.Check(this.Run(args, Encoding.UTF8.GetBytes(input)));
    }

    /// <summary>
    /// Lists how the index differs from a commit and from the working tree; each Diff adds to the lists.
    /// </summary>
    public class IndexDiff
    {
        private readonly Repository repository;
        private readonly string revision;
        private readonly HashSet<string> added = new HashSet<string>();
        private readonly HashSet<string> changed = new HashSet<string>();
        private readonly HashSet<string> removed = new HashSet<string>();
        private readonly HashSet<string> missing = new HashSet<string>();
        private readonly HashSet<string> modified = new HashSet<string>();
        private readonly HashSet<string> untracked = new HashSet<string>();
        private readonly HashSet<string> conflicting = new HashSet<string>();
        private TreeFilter filter;

        /// <summary>
        /// The working tree iterator is ignored here, and git scans the working tree itself. JGit's
        /// IndexDiff compares against the iterator it is given.
        /// </summary>
        public IndexDiff(Repository repository, string revision, WorkingTreeIterator workingTree)
        {
            this.repository = repository;
            this.revision = revision;
        }

        public void SetFilter(TreeFilter filter)
        {
            this.filter = filter;
        }

        public bool Diff()
        {
            var paths = new[] { "--" }.Concat(this.filter?.Paths ?? new string[0]).ToArray();
            var tree = this.repository.Resolve(this.revision + "^{tree}")?.Name ?? this.repository.EmptyTree;
            this.repository.Run(new[] { "update-index", "-q", "--refresh" });
            foreach (var entry in DiffEntry.Parse(this.repository.Check(new[] { "diff-index", "--cached", "-z", "--no-renames", tree }.Concat(paths).ToArray())))
            {
                (entry.GetChangeType() == DiffEntry.ChangeType.ADD ? this.added : entry.GetChangeType() == DiffEntry.ChangeType.DELETE ? this.removed : this.changed).Add(entry.Path);
            }

            foreach (var entry in DiffEntry.Parse(this.repository.Check(new[] { "diff-files", "-z", "--no-renames" }.Concat(paths).ToArray())))
            {
                (entry.GetChangeType() == DiffEntry.ChangeType.DELETE ? this.missing : this.modified).Add(entry.Path);
            }

            this.untracked.UnionWith(this.repository.Check(new[] { "ls-files", "-z", "--others", "--exclude-standard" }.Concat(paths).ToArray()).Fields);
            foreach (var entry in this.repository.Check(new[] { "ls-files", "-z", "-u" }.Concat(paths).ToArray()).Fields)
            {
                this.conflicting.Add(entry.Substring(entry.IndexOf('\t') + 1));
            }

            // A conflicting path is reported as conflicting only.
            foreach (var set in new[] { this.added, this.changed, this.removed, this.missing, this.modified })
            {
                set.ExceptWith(this.conflicting);
            }

            return new[] { this.added, this.changed, this.removed, this.missing, this.modified, this.untracked, this.conflicting }.Any(s => s.Count > 0);
        }

        public ICollection<string> GetAdded() => this.added;

        public ICollection<string> GetChanged() => this.changed;

        public ICollection<string> GetRemoved() => this.removed;

        public ICollection<string> GetMissing() => this.missing;

        public ICollection<string> GetModified() => this.modified;

        public ICollection<string> GetUntracked() => this.untracked;

        public ICollection<string> GetConflicting() => this.conflicting;
    }
}
