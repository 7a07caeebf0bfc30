/*
 * Places a transparent Rectangle, sized to the part's bounding rectangle, over each tagged text
 * part that has tooltip content, and attaches that content as its tooltip. A tag without content
 * yields null, and LineBasedUILayer skips null elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Documents.Code.Tagging;
using Telerik.Windows.Documents.Code.Text;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers
{
    /// <summary>
    /// Tex tool tip UI layer.
    /// </summary>
    public class TextToolTipUILayer : LineBasedUILayer<ToolTipTag>
    {
        public override string Name
        {
            get
            {
                return "TextToolTip";
            }
        }

        /// <summary>
        /// Gets the text tool tip UI element.
        /// </summary>
        protected override FrameworkElement GetLinePartUIElement(ToolTipTag tag, Span span, UIUpdateContext updateContext)
        {
            if (tag.ToolTipContent == null)
            {
                return null;
            }

            var bounding = updateContext.Editor.EditorLayout.GetLinePartBoundingRectangle(span, false);
            Rectangle toolTipRect = this.GetElementFromPool<Rectangle>();
            toolTipRect.Width = bounding.Width;
            toolTipRect.Height = bounding.Height;
            // A transparent brush, unlike a null Fill, makes the rectangle hit-testable so the
            // mouse can raise its tooltip.
            toolTipRect.Fill = new SolidColorBrush(Colors.Transparent);
            ToolTipService.SetToolTip(toolTipRect, tag.ToolTipContent);

            return toolTipRect;
        }

        /// <summary>
        /// Clears fill and tooltip so a pooled rectangle cannot show the previous tag's content.
        /// </summary>
        protected override void ResetPooledElementProperties(object element)
        {
            Rectangle toolTip = (Rectangle)element;
            toolTip.ClearValue(Shape.FillProperty);
            toolTip.ClearValue(ToolTipService.ToolTipProperty);
        }
    }
}
