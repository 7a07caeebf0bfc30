/*
 * Draws the editor's selection as one Path in its UI layer and rebuilds the geometry on each
 * UpdateUI call from the visible line layout boxes. Each selected visible line gives one
 * rectangle, trimmed at the selection's start and end in simple mode. SelectionUiPathBuilder then
 * merges touching rectangles into closed figures. The path sits in the owning layer's container
 * only while there is something to draw, so Owner must be set before the first update that has a
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls.CodeEditor.Layout;
using Telerik.Windows.Controls.CodeEditor.Measurement;
using Telerik.Windows.Controls.CodeEditor.UI.Layers;
using Telerik.Windows.Documents.Code.Text;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
	internal class SelectionUI : IUIProvider
	{
		/// <summary>
		/// Tracks whether selectionUI is currently a child of the layer container, so Add and
		/// Remove are called only when that changes.
		/// </summary>
		private bool isSelectionAddedToUI;

		private ICodeEditorPresenter codeEditorPresenter;
		private Path selectionUI;

		private PathGeometry selectionGeometry;

		public UILayer Owner { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="SelectionUI"/> class.
		/// </summary>
		public SelectionUI(ICodeEditorPresenter codeEditorPresenter)
		{
			this.codeEditorPresenter = codeEditorPresenter;
			this.selectionUI = new Path();
			this.InitializeUI();
		}

		public Geometry SelectionGeometry
		{
			get { return this.selectionGeometry; }
		}

		internal void InitializeUI()
		{
			RenderOptions.SetEdgeMode(this.selectionUI, EdgeMode.Aliased);

			// Fill and stroke are read here once. Later changes to the editor's SelectionFill or
			// SelectionStroke reach this path only if InitializeUI runs again.
			this.selectionUI.Fill = this.codeEditorPresenter.Editor.SelectionFill;
			this.selectionUI.Stroke = this.codeEditorPresenter.Editor.SelectionStroke;

			this.selectionUI.Cursor = Cursors.Arrow;
		}

		public void UpdateUI(UIUpdateContext updateContext)
		{
			if (this.codeEditorPresenter.Editor.Selection.IsEmpty)
			{
				if (this.isSelectionAddedToUI)
				{
					this.Owner.Container.Children.Remove(this.selectionUI);
					this.isSelectionAddedToUI = false;
				}

				return;
			}

			this.selectionGeometry = this.CreateSelectionGeometry(updateContext);
			// A selection lying entirely outside the viewport yields no figures, and the path is
			// removed just as for an empty selection.
			if (this.selectionGeometry.Figures.Count > 0)
			{
				this.selectionUI.Data = this.selectionGeometry;
				if (!this.isSelectionAddedToUI)
				{
					this.Owner.Container.Children.Add(this.selectionUI);
					this.isSelectionAddedToUI = true;
				}
			}
			else
			{
				if (this.isSelectionAddedToUI)
				{
					this.Owner.Container.Children.Remove(this.selectionUI);
					this.isSelectionAddedToUI = false;
				}
			}
		}

		private Rect? GetLineRect(TextLineSpanLayoutBox lineLayoutBox)
		{
			Selection selection = this.codeEditorPresenter.Editor.Selection;

			// In simple mode the whole line box is returned and CreateSelectionGeometry trims the
			// first and last lines. In any other mode, the first selected span on the line gives
			// the rectangle. A line with no selected span returns null, which breaks the figure.
			if (selection.Mode == TextSelectionMode.Simple)
			{
				return lineLayoutBox.BoundingRectangle;
			}

			List<Span> selectedSpans = selection.GetSelectedSpans(lineLayoutBox.ParentLineBox.LineNumber, lineLayoutBox.ParentLineBox.LineNumber);

			if (selectedSpans.Count == 0)
			{
				return null;
			}

			return this.codeEditorPresenter.Editor.EditorLayout.GetLinePartBoundingRectangle(selectedSpans[0], false);
		}

		private IList<TextLineSpanLayoutBox> FilterVisibleLines(IEnumerable<TextLineSpanLayoutBox> visibleLines, CaretPosition startPosition, CaretPosition endPosition)
		{
			List<TextLineSpanLayoutBox> result = new List<TextLineSpanLayoutBox>();
			foreach (TextLineSpanLayoutBox layoutBox in visibleLines)
			{
				// Keeps boxes whose line number lies between the selection's start and end lines,
				// both included.
				if (layoutBox.ParentLineBox.LineNumber >= startPosition.LineNumber && layoutBox.ParentLineBox.LineNumber <= endPosition.LineNumber)
				{
					result.Add(layoutBox);
				}
			}

			return result;
		}

		private PathGeometry CreateSelectionGeometry(UIUpdateContext updateContext)
		{
			Rect viewport = updateContext.Viewport;
			PathGeometry geometry = new PathGeometry();

			RadCodeEditor editor = this.codeEditorPresenter.Editor;
			SelectionUiPathBuilder builder = new SelectionUiPathBuilder(geometry);
			builder.CreateRectangleFigure();

			Point selectionStartPoint = this.codeEditorPresenter.GetDocumentPointFromPosition(editor.Selection.StartPosition);
			Point selectionEndPoint = this.codeEditorPresenter.GetDocumentPointFromPosition(editor.Selection.EndPosition);

			Rect selectionBoundingBox = new Rect(selectionStartPoint, selectionEndPoint);

			double lineHeight = RadTextMeasurer.MeasureLineHeight(editor.EditorLayout.Properties.ToFontProperties()).Size.Height;

			// The selection is skipped when its bottom plus one line height is still above the
			// viewport top, or when its top is below the viewport bottom.
			if ((selectionBoundingBox.Bottom + lineHeight < viewport.Top) || (selectionBoundingBox.Top > viewport.Bottom))
			{
				return geometry;
			}

			int lineIndex = 0;
			IList<TextLineSpanLayoutBox> visibleLines = this.FilterVisibleLines(updateContext.VisibleLines, editor.Selection.StartPosition, editor.Selection.EndPosition);

			foreach (TextLineSpanLayoutBox lineLayoutBox in visibleLines)
			{
				Rect? lineRect = this.GetLineRect(lineLayoutBox);

				if (lineRect.HasValue)
				{
					Rect realLineRect = lineRect.Value;

					// The rectangle is made taller by the layout's line spacing, so it also spans
					// that spacing.
					realLineRect.Height += CodeEditorLayout.LINE_SPACING;

					if (editor.Selection.Mode == TextSelectionMode.Simple)
					{
						// On the start line in simple mode, the left edge moves to the start point
						// and the right edge stays put. For example, a line box at X 0 with width
						// 200 and a start at X 40 becomes X 40 with width 160.
						if (lineIndex == 0 && editor.Selection.StartPosition.LineNumber == lineLayoutBox.ParentLineBox.LineNumber)
						{
							realLineRect.X = selectionStartPoint.X;
							realLineRect.Width -= selectionStartPoint.X;
						}

						if (lineLayoutBox.ParentLineBox.LineNumber == editor.Selection.EndPosition.LineNumber)
						{
							if (selectionEndPoint.Y - realLineRect.Height <= viewport.Bottom)
							{
								// On the end line, the width shrinks by the distance from the end
								// point to the line box's right edge. Width 200 with an end at X
								// 120 loses 80. On a one-line selection starting at 40, that
								// leaves X 40 and width 80, covering 40 to 120.
								realLineRect.Width -= lineLayoutBox.BoundingRectangle.Width - selectionEndPoint.X;
							}
						}
					}

					// The width is at least one unit, so a selected empty line still shows.
					realLineRect.Width = Math.Max(1, realLineRect.Width);

					builder.CreateLineSegmentInSelectionFigure(realLineRect);
				}
				else
				{
					builder.CloseAndCommitCurrentFigure();
				}

				lineIndex++;
			}

			// Commits the last figure, which the loop leaves open.
			builder.CloseAndCommitCurrentFigure();
			
			return geometry;
		}
	}
}
