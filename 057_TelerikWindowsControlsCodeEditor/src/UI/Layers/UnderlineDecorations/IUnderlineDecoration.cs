/*
 * Contract that builds an underline element for a rectangle, using a given brush.
 */
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers.UnderlineDecorations
{
    public interface IUnderlineDecoration
    {
        FrameworkElement CreateUnderline(Rect rect, Brush brush);
    }
}
