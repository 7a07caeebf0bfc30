/*
 * Completion set shown under the '{N} HTML' tab. It holds a fixed list of completions with no
 * builder items and filters them against each item's insertion text instead of its display text.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;

namespace Telerik.BlackDragon.Client.Intellisense
{
    public class NativeScriptCompletionSet : CompletionSet
    {
        internal const string SetMoniker = "NativeScriptHTMLCompletion";
        internal const string SetDisplayText = "{N} HTML";

        public NativeScriptCompletionSet(
            ITrackingSpan applicableTo,
            IEnumerable<Completion> completions)
            : base(SetMoniker, SetDisplayText, applicableTo, completions, Enumerable.Empty<Completion>())
        {
        }

        public override void Filter()
        {
            // Element items insert '<' plus the name, so typed text such as '<Lab' still matches
            // them; false makes the match case-insensitive.
            this.Filter(CompletionMatchType.MatchInsertionText, false);
        }
    }
}
