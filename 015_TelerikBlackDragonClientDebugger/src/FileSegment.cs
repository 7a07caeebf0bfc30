/*
 * Carries a piece of script text together with the line it starts on and its script id, all fixed
 * once constructed.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public class FileSegment
    {
        public string ScriptId { get; private set; }

        public int StartLine { get; private set; }

        public string Text { get; private set; }

        public FileSegment(string text, int startLine, string scriptId)
        {
            this.Text = text;
            this.StartLine = startLine;
            this.ScriptId = scriptId;
        }
    }
}
