namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    using System;

    /// <summary>
    /// One commit: its version name, message and who wrote and committed it when.
    /// </summary>
    public class ChangeSetData
    {
        public string VersionName { get; set; }

        public string ShortText { get; set; }

        public string CommentText { get; set; }

        public DateTimeOffset CommitTime { get; set; }

        public string AuthorName { get; set; }

        public string AuthorEmail { get; set; }

        public string CommitterName { get; set; }

        public string CommitterEmail { get; set; }
    }
}
