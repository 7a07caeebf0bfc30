// Stand-in for NGit.Revwalk (RevWalk, RevCommit, RevTree, FollowFilter) and NGit.Revwalk.Filter (RevFilter):
// commits are listed by "git rev-list" / "git merge-base" and read by "git cat-file --batch".
namespace NGit.Revwalk
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using NGit.Api.Errors;
    using NGit.Revwalk.Filter;
    using NGit.Treewalk.Filter;

    public abstract class RevObject : ObjectId
    {
        internal RevObject(string name)
            : base(name)
        {
        }
    }

    public class RevTree : RevObject
    {
        internal RevTree(string name)
            : base(name)
        {
        }
    }

    public class RevCommit : RevObject
    {
        private readonly RevWalk walk;
        private string[] parents;
        private string message;
        private PersonIdent author;
        private PersonIdent committer;

        internal RevCommit(RevWalk walk, string name)
            : base(name)
        {
            this.walk = walk;
        }

        public RevTree Tree { get; private set; }

        public int ParentCount => this.parents.Length;

        /// <summary>
        /// Committer time in seconds since 1970 (UTC).
        /// </summary>
        public int CommitTime => this.committer.When;

        internal bool IsParsed => this.parents != null;

        public RevCommit GetParent(int index) => this.walk.Lookup(this.parents[index]);

        public PersonIdent GetAuthorIdent() => this.author;

        public PersonIdent GetCommitterIdent() => this.committer;

        public string GetFullMessage() => this.message;

        /// <summary>
        /// The first paragraph of the message on one line.
        /// </summary>
        public string GetShortMessage()
        {
            var paragraph = this.message.Replace("\r", string.Empty).Split(new[] { "\n\n" }, StringSplitOptions.None)[0];
            return string.Join(" ", paragraph.Split('\n').Select(l => l.Trim())).Trim();
        }

        /// <summary>
        /// Reads the raw commit: header lines, a blank line, then the message.
        /// </summary>
        internal void Parse(string raw)
        {
            var end = raw.IndexOf("\n\n", StringComparison.Ordinal);
            var parentList = new List<string>();
            foreach (var line in (end < 0 ? raw : raw.Substring(0, end)).Split('\n'))
            {
                var space = line.IndexOf(' ');
                var value = line.Substring(space + 1);
                switch (space < 0 ? line : line.Substring(0, space))
                {
                    case "tree":
                        this.Tree = new RevTree(value);
                        break;
                    case "parent":
                        parentList.Add(value);
                        break;
                    case "author":
                        this.author = PersonIdent.Parse(value);
                        break;
                    case "committer":
                        this.committer = PersonIdent.Parse(value);
                        break;
                }
            }

            this.message = end < 0 ? string.Empty : raw.Substring(end + 2);
            this.parents = parentList.ToArray();
        }
    }

    /// <summary>
    /// Walks commits from the marked starts, newest first; one walk gives one object per commit.
    /// </summary>
    public class RevWalk
    {
        private readonly Repository repository;
        private readonly Dictionary<string, RevCommit> commits = new Dictionary<string, RevCommit>();
        private readonly List<RevCommit> starts = new List<RevCommit>();
        private RevFilter filter = RevFilter.ALL;
        private Queue<RevCommit> pending;

        public RevWalk(Repository repository)
        {
            this.repository = repository;
        }

        public RevWalk(ObjectReader reader)
            : this(reader.Repository)
        {
        }

        public RevCommit ParseCommit(ObjectId id)
        {
            RevCommit commit;
            return this.commits.TryGetValue(id.Name, out commit) && commit.IsParsed ? commit : this.Parse(new[] { id.Name })[0];
        }

        public void MarkStart(RevCommit commit)
        {
            this.starts.Add(commit);
        }

        public void MarkStart(IEnumerable<RevCommit> commits)
        {
            this.starts.AddRange(commits);
        }

        public void SetRevFilter(RevFilter filter)
        {
            this.filter = filter;
        }

        /// <summary>
        /// Forgets the starts and the walk done; the filter stays.
        /// </summary>
        public void Reset()
        {
            this.starts.Clear();
            this.pending = null;
        }

        public RevCommit Next()
        {
            if (this.pending == null)
            {
                var names = this.starts.Select(s => s.Name).ToArray();
                var result = this.repository.Run(new[] { this.filter == RevFilter.MERGE_BASE ? "merge-base" : "rev-list" }.Concat(names));
                if (result.ExitCode != 0 && this.filter != RevFilter.MERGE_BASE)
                {
                    GitProgram.Check(result);
                }

                var list = result.Text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(n => this.Lookup(n.Trim())).ToList();
                this.Parse(list.Where(c => !c.IsParsed).Select(c => c.Name));
                this.pending = new Queue<RevCommit>(list);
            }

            return this.pending.Count > 0 ? this.pending.Dequeue() : null;
        }

        internal RevCommit Lookup(string name)
        {
            RevCommit commit;
            if (!this.commits.TryGetValue(name, out commit))
            {
                commit = new RevCommit(this, name);
                this.commits.Add(name, commit);
            }

            return commit;
        }

        /// <summary>
        /// Reads commits with one "git cat-file --batch"; each answer is "id type size", the bytes, a newline.
        /// A tag or branch name gives the commit it points at.
        /// </summary>
        private List<RevCommit> Parse(IEnumerable<string> names)
        {
            var input = string.Concat(names.Select(n => n + "^{commit}\n"));
            var output = input.Length == 0 ? new byte[0] : this.repository.Check(new[] { "cat-file", "--batch" }, input).Output;
            var parsed = new List<RevCommit>();
            for (var position = 0; position < output.Length;)
            {
                var headerEnd = Array.IndexOf(output, (byte)'\n', position);
                var header = Encoding.UTF8.GetString(output, position, headerEnd - position).Split(' ');
                if (header.Length < 3)
                {
                    throw new JGitInternalException("Missing commit " + header[0]);
                }

                var size = int.Parse(header[2]);
                var commit = this.Lookup(header[0]);
                commit.Parse(Encoding.UTF8.GetString(output, headerEnd + 1, size));
                parsed.Add(commit);
                position = headerEnd + size + 2;
            }

            return parsed;
        }
    }

    /// <summary>
    /// Limits a diff to one file and follows it to its earlier name when a diff shows it renamed.
    /// </summary>
    public class FollowFilter : TreeFilter
    {
        private FollowFilter(string path)
            : base(new[] { path })
        {
        }

        internal string Path
        {
            get { return this.Paths[0]; }
            set { this.Paths[0] = value; }
        }

        public static FollowFilter Create(string path) => new FollowFilter(path);
    }
}

namespace NGit.Revwalk.Filter
{
    public class RevFilter
    {
        /// <summary>
        /// Every commit.
        /// </summary>
        public static readonly RevFilter ALL = new RevFilter();

        /// <summary>
        /// The common ancestor of the two starts.
        /// </summary>
        public static readonly RevFilter MERGE_BASE = new RevFilter();

        private RevFilter()
        {
        }
    }
}
