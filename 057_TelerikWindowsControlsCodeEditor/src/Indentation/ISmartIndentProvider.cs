/*
 * Contract that returns a desired indentation for a snapshot line, or null.
 */
using Telerik.Windows.Documents.Code.Text;

namespace Telerik.Windows.Controls.CodeEditor.Indentation
{
    public interface ISmartIndentProvider
    {
        int? GetDesiredIndentation(TextSnapshotLine line);
    }
}
