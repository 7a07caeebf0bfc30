/*
 * Snapshot of one branch: its local and remote names, commit counts, and ahead and behind counts.
 * It also holds one commit's version, text, time, author and committer.
 */
namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    using System;

    public class BranchItemData
    {
        public string BranchName { get; set; }

        public string LocalName { get; set; }

        public string RemoteName { get; set; }

        public int CommitsCount { get; set; }

        public int CommitsAhead { get; set; }

        public int CommitsBehind { get; set; }

        public string VersionName { get; set; }

        public string ShortText { get; set; }

        public string CommentText { get; set; }

        /// <summary>
        /// DateTimeOffset keeps the commit's original time zone offset.
        /// </summary>
        public DateTimeOffset CommitTime { get; set; }

        public string AuthorName { get; set; }

        public string AuthorEmail { get; set; }

        public string CommitterName { get; set; }

        public string CommitterEmail { get; set; }
    }
}
