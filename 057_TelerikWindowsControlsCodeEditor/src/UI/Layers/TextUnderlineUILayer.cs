/*
 * Draws a decoration, such as a wave or dash line, just below tagged text. Each decoration is
 * built by the format definition's Underline, sized from the part's width and the editor font
 * size. It is then placed at the part's bottom-left corner on the canvas. These elements are
 * created fresh each time and never recycled.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Documents.Code.Tagging;
using Telerik.Windows.Documents.Code.Text;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers
{
	public class TextUnderlineUILayer : LineBasedUILayer<UnderlineTag>
	{
		public override string Name
		{
			get { return "TextUnderline"; }
		}

		#region Line based UILayer overrides

		/// <summary>
		/// Returns null when the tag's definition has no Underline, so no element is produced for
		/// that part.
		/// </summary>
		protected override FrameworkElement GetLinePartUIElement(
			UnderlineTag tag, Span span, UIUpdateContext updateContext)
		{
			TextFormatDefinition textFormatDefinition =
				updateContext.Editor.TextFormatDefinitions.GetTextFormatDefinition(tag.FormatDefinitionKey);
			var spanBounds = updateContext.Editor.EditorLayout.GetLinePartBoundingRectangle(span, true);

			// Thickness scales with the font: FontSize 16 gives 1.0, and FontSize 32 gives 2.0.
			Rect availableSize = new Rect()
			{
				Width	= spanBounds.Width,
				Height	= updateContext.Editor.FontSize / 16.0,
			};

			FrameworkElement underlineElement = null;

			if (textFormatDefinition.Underline != null)
			{
				underlineElement = textFormatDefinition.Underline.CreateUnderline(availableSize);
			}

			return underlineElement;
		}

		protected override void ArrangeLinePartUIElement(
			FrameworkElement uiElement, Span span, UIUpdateContext updateContext)
		{
			var spanBounds = updateContext.Editor.EditorLayout.GetLinePartBoundingRectangle(span, true);

			// No explicit size is required. Layout system will determine the size, if right margins etc. are not specified.
			Canvas.SetLeft(uiElement, spanBounds.Left);
			// The top edge is set to the text's bottom edge, so the decoration sits directly under
			// the glyphs.
			Canvas.SetTop(uiElement, spanBounds.Bottom);
		}

		/// <summary>
		/// Elements are never returned to the pool, so ResetPooledElementProperties should never be
		/// reached.
		/// </summary>
		protected override bool CanRecycle(object element)
		{
			return false;
		}

		protected override void ResetPooledElementProperties(object element)
		{
			// Not needed, because we don't poll them
			throw new System.InvalidOperationException("Underlines cannot be recycled.");
		}
		#endregion Line based UILayer overrides
	}
}
