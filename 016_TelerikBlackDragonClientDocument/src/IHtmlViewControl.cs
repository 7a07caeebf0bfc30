/*
 * Exposes an editor element and is set up from a code editor.
 */
namespace Telerik.BlackDragon.Client.Documents
{
    using UI.Editor;

    public interface IHtmlViewControl
    {
        object EditorElement { get; }

        void Initialize(ICodeEditor codeEditor);
    }
}
