using Telerik.Windows.Documents.Code.Text;

namespace Telerik.Windows.Controls.CodeEditor.Utilities
{
    /// <summary>
    /// Encapsulates utility functions for a snapshoot text document.
    /// </summary>
    public static class TextHelper
    {
        /// <summary>
        /// Gets the column number (counted as characters) respecting the tab size and a specific column number in a specific snapshot line.
        /// </summary>
        /// <param name="snapshotLine">The snapshot line.</param>
        /// <param name="columnNumber">The column number (counted as characters).</param>
        /// <param name="tabSize">Size of the tab.</param>
        /// <returns>The column number (counted as characters) in the specified snapshot line that equals the column number in a line separated by spaces.</returns>
        public static int GetColumnNumberRespectingTabSize(TextSnapshotLine snapshotLine, int columnNumber, int tabSize)
        {
            string lineText = snapshotLine.GetText();
            int ret = 0;
            // When the column exceeds the line, the count stops one character short of the end
            // (Length - 1); a column equal to the length counts every character.
            columnNumber = lineText.Length < columnNumber ? lineText.Length - 1 : columnNumber;
            for (int i = 0; i < columnNumber; i++)
            {
                // Each tab adds a full tabSize with no alignment to tab stops: with tab size 4,
                // "\tab" at column 3 gives 4 + 1 + 1 = 6.
                int symbolCount = lineText[i] == '\t' ? tabSize : 1;
                ret += symbolCount;
            }

            return ret;
        }

        /// <summary>
        /// Gets the column number (counted as characters) respecting the tab size and a specific column number in a specific snapshot line.
        /// </summary>
        /// <param name="snapshotLine">The snapshot line.</param>
        /// <param name="characterCount">The number of the characters.</param>
        /// <param name="tabSize">Size of the tab.</param>
        /// <returns>The column number (counted as characters) in the specified snapshot line that equals the column number in a line separated by spaces.</returns>
        public static int GetOriginalColumnNumberRespectingTabSize(TextSnapshotLine snapshotLine, int characterCount, int tabSize)
        {
            string lineText = snapshotLine.GetText();
            int ret = 0;
            int charactersSeen = 0;
            // Inverse of the mapping above: converts a visual column back to a character index,
            // with a tab counting tabSize.
            for (; ret < lineText.Length; ret++)
            {
                int symbolCount = lineText[ret] == '\t' ? tabSize : 1;

                if (charactersSeen + symbolCount > characterCount)
                {
                    // Rounds to the nearer character: a target inside the first half of a tab
                    // stays before it, otherwise it moves past. Tab size 4: targets 1 stays at 0,
                    // 2 moves to 1.
                    int half = (symbolCount + 1) / 2;
                    if (charactersSeen + half > characterCount)
                    {
                        break;
                    }

                    ret++;
                    break;
                }

                charactersSeen += symbolCount;
            }

            // A target past the content returns the line length.
            return ret;
        }
    }
}
