/*
 * View that pairs a code editor with the code document it displays.
 */
using System.ComponentModel;
using Telerik.BlackDragon.Client.Documents;

namespace Telerik.BlackDragon.Client.UI.Editor
{
    public interface ICodeView : IView
    {
        ICodeEditor CodeEditor { get; }

        ICodeDocument CodeDocument { get; }
    }
}
