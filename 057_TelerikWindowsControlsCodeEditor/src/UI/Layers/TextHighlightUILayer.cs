/*
 * Paints a filled rectangle behind each tagged part of a line, sized to the part's bounding box on
 * screen and filled with the Background of the tag's format definition. Rectangles come from the
 * element pool, and only their Fill is cleared when they go back.
 */
using System;
using System.Windows;
using System.Windows.Shapes;
using Telerik.Windows.Documents.Code.Tagging;
using Telerik.Windows.Documents.Code.Utilities;
using Telerik.Windows.Controls.CodeEditor.Tagging;
using Telerik.Windows.Documents.Code.Text;
using Telerik.Windows.Controls.CodeEditor.UI.TextRendering;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers
{
	public class TextHighlightUILayer : LineBasedUILayer<TextHighlightTag>
	{
		public override string Name
		{
			get { return "TextHighlight"; }
		}

		#region Line based UILayer overrides

		/// <summary>
		/// Unknown keys resolve to the stack's default definition, which sets only a foreground
		/// brush, so the rectangle's Fill is whatever Background that definition returns.
		/// </summary>
		protected override FrameworkElement GetLinePartUIElement(
			TextHighlightTag tag, Span span, UIUpdateContext updateContext)
		{
			TextFormatDefinition textFormatDefinition =
				updateContext.Editor.TextFormatDefinitions.GetTextFormatDefinition(tag.FormatDefinitionKey);
			var spanBounds = updateContext.Editor.EditorLayout.GetLinePartBoundingRectangle(span, false);

			// A pooled rectangle keeps its old Width and Height, so both are overwritten on every
			// call along with Fill.
			var rectangle = this.GetElementFromPool<Rectangle>();
			{
				rectangle.Width		= spanBounds.Width;
				rectangle.Height	= spanBounds.Height;

				rectangle.Fill		= textFormatDefinition.Background;
			}

			return rectangle;
		}

		/// <summary>
		/// Only Fill is cleared, because Width and Height are always reassigned before a pooled
		/// rectangle is shown again.
		/// </summary>
		protected override void ResetPooledElementProperties(object element)
		{
			var rectangle = (Rectangle)element;

			rectangle.ClearValue(Shape.FillProperty);
		}
		#endregion Line based UILayer overrides
	}
}
