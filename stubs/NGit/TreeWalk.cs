// Stand-in for NGit.Treewalk (tree iterators, TreeWalk), NGit.Treewalk.Filter (path filters), NGit.Dircache and
// NGit.Diff (DiffFormatter, DiffEntry): a scan hands the two sides to "git diff-tree", "git diff-index" or
// "git diff-files" and reads their raw output.
namespace NGit.Treewalk
{
    using NGit.Revwalk;

    /// <summary>
    /// One side of a diff: a tree, the index or the working tree.
    /// </summary>
    public abstract class AbstractTreeIterator
    {
        /// <summary>
        /// The tree id of this side; null for the index and the working tree.
        /// </summary>
        internal virtual string TreeId(Repository repository) => null;
    }

    public class CanonicalTreeParser : AbstractTreeIterator
    {
        private string tree;

        public void Reset(ObjectReader reader, ObjectId tree)
        {
            this.tree = tree.Name;
        }

        internal override string TreeId(Repository repository) => this.tree;
    }

    /// <summary>
    /// A tree with no entries.
    /// </summary>
    public class EmptyTreeIterator : AbstractTreeIterator
    {
        internal override string TreeId(Repository repository) => repository.EmptyTree;
    }

    public abstract class WorkingTreeIterator : AbstractTreeIterator
    {
        public virtual void Reset()
        {
        }
    }

    /// <summary>
    /// The files of the working tree, ignored files left out.
    /// </summary>
    public class FileTreeIterator : WorkingTreeIterator
    {
        public FileTreeIterator(Repository repository)
        {
        }
    }

    public class TreeWalk
    {
        private readonly Repository repository;
        private readonly System.Collections.Generic.List<ObjectId> trees = new System.Collections.Generic.List<ObjectId>();

        public TreeWalk(Repository repository)
        {
            this.repository = repository;
        }

        public void AddTree(ObjectId tree)
        {
            this.trees.Add(tree);
        }

        public T GetTree<T>(int index)
            where T : AbstractTreeIterator
        {
            var parser = new CanonicalTreeParser();
            parser.Reset(this.repository.NewObjectReader(), this.trees[index]);
            return parser as T;
        }

        public ObjectId GetObjectId(int index) => this.trees[index];

        /// <summary>
        /// A walk standing on the entry at the path in the tree, or null when the tree has no such entry.
        /// </summary>
        public static TreeWalk ForPath(Repository repository, string path, RevTree tree)
        {
            var id = repository.Resolve(tree.Name + ":" + path);
            if (id == null)
            {
                return null;
            }

            var walk = new TreeWalk(repository);
            walk.AddTree(id);
            return walk;
        }
    }
}

namespace NGit.Treewalk.Filter
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Limits a diff to paths (a folder path takes in the files below it).
    /// </summary>
    public abstract class TreeFilter
    {
        protected TreeFilter(string[] paths)
        {
            this.Paths = paths;
        }

        internal string[] Paths { get; }
    }

    public class PathFilter : TreeFilter
    {
        private PathFilter(string path)
            : base(new[] { path })
        {
        }

        public static PathFilter Create(string path) => new PathFilter(path);
    }

    public class PathFilterGroup : TreeFilter
    {
        private PathFilterGroup(string[] paths)
            : base(paths)
        {
        }

        public static TreeFilter CreateFromStrings(IEnumerable<string> paths) => new PathFilterGroup(paths.ToArray());
    }
}

namespace NGit.Dircache
{
    using NGit.Treewalk;

    /// <summary>
    /// The index of a repository.
    /// </summary>
    public class DirCache
    {
        internal DirCache()
        {
        }
    }

    public class DirCacheIterator : AbstractTreeIterator
    {
        public DirCacheIterator(DirCache dirCache)
        {
        }
    }
}

namespace NGit.Diff
{
    using System.Collections.Generic;
    using System.Linq;
    using NGit.Dircache;
    using NGit.Revwalk;
    using NGit.Treewalk;
    using NGit.Treewalk.Filter;
    using Sharpen;

    public class DiffEntry
    {
        private readonly ChangeType changeType;
        private readonly string oldPath;
        private readonly string newPath;

        internal DiffEntry(ChangeType changeType, string oldPath, string newPath)
        {
            this.changeType = changeType;
            this.oldPath = oldPath;
            this.newPath = newPath;
        }

        public enum ChangeType
        {
            ADD,
            MODIFY,
            DELETE,
            RENAME,
            COPY
        }

        internal string Path => this.newPath ?? this.oldPath;

        public ChangeType GetChangeType() => this.changeType;

        /// <summary>
        /// Null for an added file.
        /// </summary>
        public string GetOldPath() => this.oldPath;

        /// <summary>
        /// Null for a deleted file.
        /// </summary>
        public string GetNewPath() => this.newPath;

        /// <summary>
        /// Reads "git diff-* -z" raw output: ":modes ids STATUS\0path\0" or, for a rename or copy,
        /// ":modes ids R090\0old path\0new path\0".
        /// </summary>
        internal static List<DiffEntry> Parse(GitResult result)
        {
            var fields = result.Fields;
            var entries = new List<DiffEntry>();
            for (var i = 0; i < fields.Length; i++)
            {
                if (!fields[i].StartsWith(":"))
                {
                    continue;
                }

                var status = fields[i].Split(' ')[4][0];
                var path = fields[++i];
                switch (status)
                {
                    case 'A':
                        entries.Add(new DiffEntry(ChangeType.ADD, null, path));
                        break;
                    case 'D':
                        entries.Add(new DiffEntry(ChangeType.DELETE, path, null));
                        break;
                    case 'R':
                    case 'C':
                        entries.Add(new DiffEntry(status == 'R' ? ChangeType.RENAME : ChangeType.COPY, path, fields[++i]));
                        break;
                    default:
                        entries.Add(new DiffEntry(ChangeType.MODIFY, path, path));
                        break;
                }
            }

            return entries;
        }
    }

    /// <summary>
    /// Lists the files that differ between two sides.
    /// </summary>
    public class DiffFormatter
    {
        private Repository repository;
        private TreeFilter filter;
        private bool detectRenames;

        public DiffFormatter(OutputStream output)
        {
        }

        public void SetRepository(Repository repository)
        {
            this.repository = repository;
        }

        public void SetPathFilter(TreeFilter filter)
        {
            this.filter = filter;
        }

        public void SetDetectRenames(bool detectRenames)
        {
            this.detectRenames = detectRenames;
        }

        /// <summary>
        /// Entries that turn the old side into the new side. The index and the working tree stand only on
        /// the new side; files of the working tree that the index lacks are added files.
        /// </summary>
        public IList<DiffEntry> Scan(AbstractTreeIterator oldSide, AbstractTreeIterator newSide)
        {
            var follow = this.filter as FollowFilter;
            var paths = new[] { "--" }.Concat(follow == null ? this.filter?.Paths ?? new string[0] : new string[0]);
            var renames = this.detectRenames || follow != null ? "-M" : "--no-renames";
            var oldTree = oldSide.TreeId(this.repository);
            string[] command;
            if (newSide is WorkingTreeIterator)
            {
                this.repository.Run(new[] { "update-index", "-q", "--refresh" });
                command = oldSide is DirCacheIterator ? new[] { "diff-files" } : new[] { "diff-index", oldTree };
            }
            else if (newSide is DirCacheIterator)
            {
                command = new[] { "diff-index", "--cached", oldTree };
            }
            else
            {
                command = new[] { "diff-tree", "-r", oldTree, newSide.TreeId(this.repository) };
            }

            var entries = DiffEntry.Parse(this.repository.Check(new[] { command[0], "-z", renames }.Concat(command.Skip(1)).Concat(paths).ToArray()));
            if (newSide is WorkingTreeIterator)
            {
                var untracked = this.repository.Check(new[] { "ls-files", "-z", "--others", "--exclude-standard" }.Concat(paths).ToArray()).Fields;
                entries.AddRange(untracked.Select(p => new DiffEntry(DiffEntry.ChangeType.ADD, null, p)));
            }

            if (follow != null)
            {
                entries = entries.Where(e => e.GetNewPath() == follow.Path || (e.GetNewPath() == null && e.GetOldPath() == follow.Path)).ToList();
                foreach (var entry in entries.Where(e => e.GetChangeType() == DiffEntry.ChangeType.RENAME || e.GetChangeType() == DiffEntry.ChangeType.COPY))
                {
                    follow.Path = entry.GetOldPath();
                }
            }

            return entries;
        }
    }
}
