/*
 * Holds the outcome of filtering a completion list: an exact match and a closest match, either of
 * which may be null. The single-argument constructor sets only the exact match.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI.IntelliPrompt.Completion
{
    public class CompletionFilterResult
    {
        public CompletionInfo ClosestMatch
        {
            get;
            set;
        }

        public CompletionInfo ExactMatch
        {
            get;
            set;
        }

        public CompletionFilterResult()
        {

        }

        public CompletionFilterResult(CompletionInfo exactMatch)
            : this(exactMatch, null)
        {

        }

        public CompletionFilterResult(CompletionInfo exactMatch, CompletionInfo closestMatch)
        {
            this.ExactMatch = exactMatch;
            this.ClosestMatch = closestMatch;
        }
    }
}
