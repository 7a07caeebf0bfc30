/*
 * Flags for which version control actions are available, plus a merging state and comment text.
 */
namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    public class VersionControlData
    {
        public bool CanCommit { get; set; }

        public bool CanCheckout { get; set; }

        public bool CanRevert { get; set; }

        public bool CanReset { get; set; }

        public bool IsMerging { get; set; }

        public string CommentText { get; set; }
    }
}
