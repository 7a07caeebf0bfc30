/*
 * Contract for stack collection elements, each exposing a string Name.
 */
namespace Telerik.Windows.Controls.CodeEditor.Touch.Utils
{
    public interface IStackCollectionElement
    {
        string Name { get; }
    }
}
