/*
 * Draws a Border over each tagged text part, sized to the part's bounding rectangle from the
 * editor layout. The border's thickness and brush come from the tag's text format definition.
 * Elements are taken from the base layer's pool, and LineBasedUILayer positions them after
 * creation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Documents.Code.Tagging;
using Telerik.Windows.Documents.Code.Text;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers
{
    /// <summary>
    /// Text border UI layer.
    /// </summary>
    public class TextBorderUILayer : LineBasedUILayer<TextBorderTag>
    {
        public override string Name
        {
            get
            {
                return "TextBorder";
            }
        }

        /// <summary>
        /// Gets the text border UI element.
        /// </summary>
        protected override FrameworkElement GetLinePartUIElement(TextBorderTag tag, Span span, UIUpdateContext updateContext)
        {
            TextFormatDefinition textFormatDefinition = updateContext.Editor.TextFormatDefinitions.GetTextFormatDefinition(tag.FormatDefinitionKey);
            var bounding = updateContext.Editor.EditorLayout.GetLinePartBoundingRectangle(span, false);

            Border element = this.GetElementFromPool<Border>();
            // When the definition has no Border, the pooled element keeps the defaults that
            // ResetPooledElementProperties restored.
            if (textFormatDefinition.Border != null)
            {
                element.BorderThickness = textFormatDefinition.Border.Thickness;
                element.BorderBrush = textFormatDefinition.Border.Brush;
            }

            element.Width = bounding.Width;
            element.Height = bounding.Height;
            return element;
        }

        /// <summary>
        /// Clearing both local values means a Border reused from the pool cannot keep another tag's
        /// thickness or brush.
        /// </summary>
        protected override void ResetPooledElementProperties(object element)
        {
            Border border = (Border)element;
            border.ClearValue(Border.BorderThicknessProperty);
            border.ClearValue(Border.BorderBrushProperty);
        }
    }
}
