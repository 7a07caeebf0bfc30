using Telerik.Windows.Documents.Code.Text;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.Indentation
{
    /// <summary>
    /// Dumb indent provider. Keeps indetation level.
    /// </summary>
    public class DefaultIndentProvider : ISmartIndentProvider
    {
        private readonly RadCodeEditor associatedEditor;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultIndentProvider"/> class.
        /// </summary>
        /// <param name="associatedEditor">The associated editor.</param>
        public DefaultIndentProvider(RadCodeEditor associatedEditor)
        {
            Guard.ThrowExceptionIfNull(associatedEditor, "associatedEditor");

            this.associatedEditor = associatedEditor;
        }

        /// <summary>
        /// Gets the desired line indentation.
        /// </summary>
        /// <param name="line">The line.</param>
        public int? GetDesiredIndentation(TextSnapshotLine line)
        {
            var previousLine = line.Snapshot.GetLineFromLineNumber(line.LineNumber - 1);
            // A null previous line gives no desired indentation.
            if (previousLine == null)
            {
                return null;
            }

            // The previous line's indentation is measured with the editor's TabSize, so the result
            // follows the current tab setting.
            int lineIndentationLength = previousLine.GetLineIndentationLength(associatedEditor.Properties.TabSize);
            // Zero indentation returns null rather than 0, so an unindented previous line requests
            // no indentation.
            if (lineIndentationLength == 0)
            {
                return null;
            }

            return lineIndentationLength;
        }
    }
}
