/*
 * Collects change items and reduces them to one entry per path, with the newest item winning.
 * Items go on a stack, so ResolveChanges visits the last-added item first and drops older items
 * whose path was already claimed. HasChanges, GetChanges and GetPaths filter the pending items by
 * change type without removing them. ResolveChanges empties the stack, so queries made after it
 * see nothing until more changes are added.
 */
namespace Telerik.BlackDragon.Common.VersionControl.Providers
{
    using System.Collections.Generic;
    using System.Linq;
    using Telerik.BlackDragon.Common.Data.VersionControlService;

    public class PendingChangesResolver
    {
        /// <summary>
        /// Last in, first out: the most recently added item is resolved first and takes precedence.
        /// </summary>
        private readonly Stack<ChangeItemData> changeItems;

        public PendingChangesResolver()
        {
            this.changeItems = new Stack<ChangeItemData>();
        }

        public void AddChanges(IEnumerable<ChangeItemData> changeItems)
        {
            foreach (var changeItem in changeItems)
            {
                this.changeItems.Push(changeItem);
            }
        }

        /// <summary>
        /// Any stops at the first match, so this does not scan the whole stack when a match is near
        /// the top.
        /// </summary>
        public bool HasChanges(ChangeType changeType)
        {
            var targetChanges = FindChanges(changeType);

            return targetChanges.Any();
        }

        /// <summary>
        /// ToArray copies the matches, so later AddChanges or ResolveChanges calls do not alter the
        /// returned sequence.
        /// </summary>
        public IEnumerable<ChangeItemData> GetChanges(ChangeType changeType)
        {
            var targetChanges = FindChanges(changeType);

            return targetChanges.ToArray();
        }

        public IEnumerable<string> GetPaths(ChangeType changeType)
        {
            var targetPaths = FindPaths(changeType);

            return targetPaths.ToArray();
        }

        private IEnumerable<ChangeItemData> FindChanges(ChangeType changeType)
        {
            return changeItems.Where(changeItem => changeItem.ChangeType == changeType);
        }

        private IEnumerable<string> FindPaths(ChangeType changeType)
        {
            var targetChanges = FindChanges(changeType);

            return targetChanges.Select(changeItem => changeItem.FilePath);
        }

        public IEnumerable<ChangeItemData> ResolveChanges()
        {
            var allChanges = ResolveCore();

            // ToArray runs the lazy iterator to the end at this call, so the stack is drained now
            // rather than whenever the caller enumerates.
            return allChanges.ToArray();
        }

        private IEnumerable<ChangeItemData> ResolveCore()
        {
            // Destination paths (add, update, rename target) and source paths (delete,
            // rename source) are tracked apart, so a delete of a path does not hide an add of it.
            var processedNewPaths = new HashSet<string>();
            var processedOldPaths = new HashSet<string>();

            while (this.changeItems.Count > 0)
            {
                // Pop removes each item, so a second ResolveChanges without new AddChanges returns
                // an empty array.
                var changeItem = this.changeItems.Pop();

                var changeType = changeItem.ChangeType;
                var filePath = changeItem.FilePath;
                var lastPath = changeItem.LastPath;

                switch (changeType)
                {
                    case ChangeType.Added:
                    case ChangeType.Modified:
                        // Example: if "a.txt" Added is pushed and then "a.txt" Modified, Modified
                        // is popped first and kept, and the Added is dropped.
                        if (processedNewPaths.Add(filePath))
                        {
                            yield return changeItem;
                        }

                        break;
                    case ChangeType.Deleted:
                        if (processedOldPaths.Add(filePath))
                        {
                            yield return changeItem;
                        }

                        break;
                    case ChangeType.Renamed:
                        // Short-circuit: if filePath was already claimed, lastPath is not
                        // recorded. If filePath is new but lastPath was claimed, filePath stays
                        // marked even though the rename is dropped. Change types not listed in
                        // this switch are popped and never returned.
                        if (processedNewPaths.Add(filePath) && processedOldPaths.Add(lastPath))
                        {
                            yield return changeItem;
                        }

                        break;
                }
            }
        }
    }
}
