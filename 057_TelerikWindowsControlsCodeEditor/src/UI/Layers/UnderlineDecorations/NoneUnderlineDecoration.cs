/*
 * Stands for no underline: CreateUnderline returns null for any rectangle and brush, so no element
 * is created.
 */
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers.UnderlineDecorations
{
    public class NoneUnderlineDecoration : IUnderlineDecoration
    {
        internal NoneUnderlineDecoration()
        {
        }

        public FrameworkElement CreateUnderline(Rect rect, Brush brush)
        {
            return null;
        }
    }

    
}
