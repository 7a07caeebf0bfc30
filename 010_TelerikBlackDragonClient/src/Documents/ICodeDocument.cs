/*
 * Document that exposes the text buffer holding its editable code.
 */
using Telerik.BlackDragon.Client.Text;

namespace Telerik.BlackDragon.Client.Documents
{
    public interface ICodeDocument : IDocument
    {
        ITextBuffer TextBuffer { get; }
    }
}
