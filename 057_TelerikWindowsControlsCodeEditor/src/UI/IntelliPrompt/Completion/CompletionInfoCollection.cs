/*
 * Filters completion entries by typed prefix and reports either an exact match or a closest match
 * for the presenter to highlight. Matching is a case-insensitive test on the start of Text, and
 * the first entry in collection order wins.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.CodeEditor.UI.IntelliPrompt.Completion
{
    public class CompletionInfoCollection : ObservableCollection<CompletionInfo>, ICompletionInfoCollection
    {
        public CompletionFilterResult Filter(string filter)
        {
            // An empty or null filter has no exact match; the first entry, or null for an empty
            // collection, becomes the closest match.
            if (string.IsNullOrEmpty(filter))
            {
                return new CompletionFilterResult()
                {
                    ClosestMatch = this.FirstOrDefault()
                };
            }

            return this.FilterByNonEmptyInput(filter);
        }

        private CompletionFilterResult FilterByNonEmptyInput(string filter)
        {
            CompletionFilterResult result;
            // "Exact" means the first entry whose Text starts with the filter, not equal text:
            // "co" matches "Count".
            CompletionInfo exactMatch = this.ItemsStartingWith(filter).FirstOrDefault();
            if (exactMatch != null)
            {
                result = new CompletionFilterResult()
                {
                    ExactMatch = exactMatch
                };
            }
            else
            {
                // Without a prefix hit, the last character is dropped and ever shorter prefixes
                // are tried: for entries "Count" and "Contains" and filter "Cox", "Co" yields
                // "Count". A one-character filter leaves an empty prefix, so the loop is skipped
                // and the first entry is returned.
                CompletionInfo closestMatch = this.GetClosestMatch(filter.Remove(filter.Length - 1));
                result = new CompletionFilterResult()
                {
                    ClosestMatch = closestMatch
                };
            }

            return result;
        }

        private CompletionInfo GetClosestMatch(string filter)
        {
            for (; filter.Length > 0; filter = filter.Remove(filter.Length - 1))
            {
                CompletionInfo item;
                if (this.TryFilterItems(filter, out item))
                {
                    return item;
                }
            }

            return this.FirstOrDefault();
        }

        private bool TryFilterItems(string filter, out CompletionInfo closestMatch)
        {
            closestMatch = null;
            IEnumerable<CompletionInfo> closestItems = this.ItemsStartingWith(filter);
            CompletionInfo closestItem = closestItems.FirstOrDefault();
            if (closestItem != null)
            {
                closestMatch = closestItem;
                return true;
            }

            return false;
        }

        private IEnumerable<CompletionInfo> ItemsStartingWith(string filter)
        {
            return this.Where(item => item.Text.StartsWith(filter, StringComparison.OrdinalIgnoreCase));
        }
    }
}
