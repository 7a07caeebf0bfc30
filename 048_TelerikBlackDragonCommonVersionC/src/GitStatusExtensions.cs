namespace Telerik.BlackDragon.Common.VersionControl.Extensions
{
    using NGit;
    using NGit.Api;

    /// <summary>
    /// What the states and results reported by Git allow: whether an operation went through, and what may
    /// be done in the repository's current state.
    /// </summary>
    public static class GitStatusExtensions
    {
        public static bool IsSuccessful(this RebaseResult.Status status)
        {
            return status == RebaseResult.Status.OK || status == RebaseResult.Status.UP_TO_DATE || status == RebaseResult.Status.FAST_FORWARD;
        }

        public static bool IsSuccessful(this MergeCommandResult.MergeStatus status)
        {
            return status != MergeCommandResult.MergeStatus.CONFLICTING && status != MergeCommandResult.MergeStatus.FAILED;
        }

        /// <summary>
        /// A commit is refused while conflicts are open or a rebase, cherry-pick or revert is under way.
        /// </summary>
        public static bool CanCommit(this RepositoryState state)
        {
            return state == RepositoryState.SAFE || state == RepositoryState.MERGING_RESOLVED || state == RepositoryState.BISECTING;
        }

        /// <summary>
        /// Switching or checking out is safe only when no operation is under way.
        /// </summary>
        public static bool CanCheckout(this RepositoryState state)
        {
            return state == RepositoryState.SAFE || state == RepositoryState.BISECTING;
        }

        /// <summary>
        /// A reset also ends a merge, cherry-pick or revert; only a rebase must be finished or aborted first.
        /// </summary>
        public static bool CanResetHead(this RepositoryState state)
        {
            return state != RepositoryState.REBASING;
        }
    }
}
