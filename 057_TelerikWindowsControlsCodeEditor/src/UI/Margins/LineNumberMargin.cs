/*
 * Draws a right-aligned column of line numbers beside the editor, separated from the text by a
 * dashed vertical line, and turns clicks and drags in it into whole-line selections. Each
 * UpdateUIOverride pass sizes the canvas from the digit count of the line total. It then either
 * rebuilds the number blocks when the visible lines change or restyles them when font, brush or
 * culture change, and finally records that styling and reapplies the scroll and zoom transforms.
 * Number blocks are recycled between passes and returned to an ObjectPool, and two dictionaries
 * keep each block paired with exactly one line number. A mouse press stores the starting line,
 * captures the mouse and attaches move and release handlers that extend the selection until the
 * button is released.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls.CodeEditor.Layout;
using Telerik.Windows.Controls.CodeEditor.UI.TextRendering;
using Telerik.Windows.Controls.CodeEditor.Utilities;
using Telerik.Windows.Documents.Code.Text;

namespace Telerik.Windows.Controls.CodeEditor.UI.Margins
{
    public class LineNumberMargin : CodeEditorMargin
    {
        /// <summary>
        /// Record of the styling last applied to the number blocks. MarginPropertiesChanged
        /// compares it with the current values to decide whether existing blocks need restyling.
        /// </summary>
        private class LineNumberMarginPropertiesCache
        {
            public Brush Foreground
            {
                get;
                set;
            }

            public double FontSize
            {
                get;
                set;
            }

            public FontFamily FontFamily
            {
                get;
                set;
            }

            public CultureInfo Culture
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Brush for the numbers. It has no change callback, so a new value reaches the blocks only
        /// on the next update pass, when MarginPropertiesChanged sees the difference.
        /// </summary>
        public static readonly DependencyProperty NumbersBrushProperty =
            DependencyProperty.Register("NumbersBrush", typeof(Brush), typeof(LineNumberMargin),
            new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 43, 145, 175))));

        /// <summary>
        /// Background of the margin. The callback copies each new value onto the canvas, which is
        /// the element that actually paints it.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(LineNumberMargin),
            new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 245, 245, 245)),
                new PropertyChangedCallback(OnBackgroundChanged)));

        /// <summary>
        /// Stroke of the dashed separator, forwarded to the line shape by its callback.
        /// </summary>
        public static readonly DependencyProperty LineBrushProperty =
           DependencyProperty.Register("LineBrush", typeof(Brush), typeof(LineNumberMargin),
           new PropertyMetadata(Brushes.Gray, new PropertyChangedCallback(OnLineBrushChanged)));

        /// <summary>
        /// Gap in pixels kept to the right of the numbers, with the separator at half of it. For
        /// example, with a total width of 50 the numbers end at 40 and the line sits at 45.
        /// </summary>
        private static readonly int rightMargin = 10;

        /// <summary>
        /// Supplies number blocks when none can be recycled, and takes back the surplus ones.
        /// </summary>
        private readonly ObjectPool pool;
        /// <summary>
        /// Block used only to measure a string of zeros for CalculateWidth; it is never added to
        /// the canvas.
        /// </summary>
        private readonly RadTextBlock measureBlock;
        /// <summary>
        /// Kept in step with lineNumberToTextBlock. Every canvas child after index 0 appears in
        /// both maps, paired with the zero-based line number it shows.
        /// </summary>
        private readonly Dictionary<RadTextBlock, int> textBlockToLineNumber;
        private readonly Dictionary<int, RadTextBlock> lineNumberToTextBlock;
        /// <summary>
        /// Distinct line numbers shown after the last rebuild, used to detect when the visible
        /// range changes.
        /// </summary>
        private readonly HashSet<int> visibleLinesCache;

        private Canvas canvas;
        /// <summary>
        /// The separator, always the canvas's first child. AddOrRemoveLineNumberTextBlocks relies
        /// on that position.
        /// </summary>
        private Line line;
        /// <summary>
        /// Line where the current mouse selection started. It is set on press and read by
        /// SetSelection while dragging.
        /// </summary>
        private TextSnapshotLine selectionStartSnaphotLine;
        private LineNumberMarginPropertiesCache lineNumberPropertiesCache = new LineNumberMarginPropertiesCache();

        public Brush NumbersBrush
        {
            get
            {
                return (Brush)this.GetValue(LineNumberMargin.NumbersBrushProperty);
            }
            set
            {
                this.SetValue(LineNumberMargin.NumbersBrushProperty, value);
            }
        }

        public Brush Background
        {
            get
            {
                return (Brush)this.GetValue(LineNumberMargin.BackgroundProperty);
            }
            set
            {
                this.SetValue(LineNumberMargin.BackgroundProperty, value);
            }
        }

        public Brush LineBrush
        {
            get
            {
                return (Brush)this.GetValue(LineNumberMargin.LineBrushProperty);
            }
            set
            {
                this.SetValue(LineNumberMargin.LineBrushProperty, value);
            }
        }

        public LineNumberMargin(RadCodeEditor codeEditor)
            : base(codeEditor)
        {
            // The canvas and separator exist from construction on, but no numbers are drawn until
            // the first UpdateUI pass.
            this.InitializeContent();

            this.measureBlock = new RadTextBlock()
                {
                    FontSize = this.Editor.FontSize,
                    FontFamily = this.Editor.FontFamily,
                    Foreground = this.NumbersBrush
                };

            this.measureBlock.Culture = CultureInfo.CurrentCulture;

            this.pool = new ObjectPool();
            this.textBlockToLineNumber = new Dictionary<RadTextBlock, int>();
            this.lineNumberToTextBlock = new Dictionary<int, RadTextBlock>();
            this.visibleLinesCache = new HashSet<int>();
        }

        /// <summary>
        /// Dashed one-pixel separator. Hit testing is off, so clicks on it reach the canvas
        /// handler.
        /// </summary>
        private Line BuildLine()
        {
            return new Line()
            {
                IsHitTestVisible = false,
                Stroke = this.LineBrush,
                StrokeThickness = 1,
                StrokeDashArray = new DoubleCollection() { 2, 2 }
            };
        }

        /// <summary>
        /// Makes the canvas the margin's content, with the separator as child 0 and the press
        /// handler that starts a line selection.
        /// </summary>
        private void InitializeContent()
        {
            this.canvas = new Canvas();
            this.canvas.MouseLeftButtonDown += new MouseButtonEventHandler(Canvas_MouseLeftButtonDown);
            this.canvas.Background = this.Background;

            this.line = this.BuildLine();
            this.canvas.Children.Add(this.line);

            this.Content = this.canvas;
        }

        /// <summary>
        /// The canvas paints the background, so each change is copied there once the canvas exists.
        /// </summary>
        private static void OnBackgroundChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            LineNumberMargin margin = sender as LineNumberMargin;
            if (margin.canvas != null)
            {
                margin.canvas.Background = (Brush)e.NewValue;
            }
        }

        private static void OnLineBrushChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            LineNumberMargin margin = sender as LineNumberMargin;
            if (margin.line != null)
            {
                margin.line.Stroke = (Brush)e.NewValue;
            }
        }

        /// <summary>
        /// Line total whose digit count sets the margin width. Subclasses can override it to
        /// reserve room for a different count.
        /// </summary>
        protected virtual int GetMaxLineCount()
        {
            return this.Editor.Document.CurrentSnapshot.LineCount;
        }

        /// <summary>
        /// Width is the measured width of as many zeros as the line total has digits, but never
        /// fewer than five, plus the right gap. For example, 123456 lines measure "000000" and 42
        /// lines measure "00000", so short documents share one width.
        /// </summary>
        private double CalculateWidth()
        {
            int lineNumbercount = this.GetMaxLineCount().ToString().Length;
            lineNumbercount = Math.Max(lineNumbercount, 5);
            this.measureBlock.Text = new string('0', lineNumbercount);

            double width = this.measureBlock.GetWidth() + LineNumberMargin.rightMargin;
            return width;
        }

        protected virtual string GetActualLineNumber(int lineNumber)
        {
            return (lineNumber + 1).ToString();
        }

        protected override void UpdateUIOverride(UIUpdateContext updateContext)
        {
            // Recomputed every pass, so the margin widens once the line count passes five digits.
            double totalWidth = this.CalculateWidth();

            // We need to add/remove TextBlocks
            if (this.visibleLinesCache.Count != updateContext.VisibleLines.Count ||
                !this.visibleLinesCache.IsSupersetOf(updateContext.VisibleLineNumbers))
            {
                this.AddOrRemoveLineNumberTextBlocks(updateContext, totalWidth);
            }
            else if (this.MarginPropertiesChanged())
            {
                // Same lines as before but changed styling: existing blocks are restyled and
                // repositioned, and their text stays because each still shows the same line.
                this.UpdateExistingLineNumberTextBlocks(updateContext, totalWidth);
            }

            // When neither branch runs, blocks keep their document positions and scrolling is
            // handled entirely by TranslateChildren.
            double height = this.Editor.Viewport.Height;

            // Integer division makes the offset 5, which puts the separator in the middle of the
            // right gap.
            this.line.X1 = totalWidth - LineNumberMargin.rightMargin / 2;
            this.line.X2 = this.line.X1;

            this.line.Y1 = 0;
            this.line.Y2 = height;

            this.canvas.Width = totalWidth;
            this.canvas.Height = height;

            // Clipping to the margin rectangle hides blocks whose position falls outside it.
            this.canvas.Clip = new RectangleGeometry()
            {
                Rect = new Rect(0, 0, totalWidth, height)
            };

            // Recording the styling here, after either branch, is what lets the next pass detect a
            // change.
            this.UpdateMarginPropertiesCache();

            // Blocks are placed at document-space tops. The transforms applied here shift them by
            // the viewport offset and apply the editor's zoom.
            this.TranslateChildren();
        }

        /// <summary>
        /// Only blocks already mapped to a visible line are touched, and lines without a block are
        /// skipped.
        /// </summary>
        private void UpdateExistingLineNumberTextBlocks(UIUpdateContext updateContext, double totalWidth)
        {
            foreach (TextLineSpanLayoutBox spanBox in updateContext.VisibleLines)
            {
                int lineNumber = spanBox.ParentLineBox.LineNumber;
                RadTextBlock textBlock;
                if (this.lineNumberToTextBlock.TryGetValue(lineNumber, out textBlock))
                {
                    this.UpdateTextBlock(textBlock);
                    Canvas.SetTop(textBlock, spanBox.Top);
                    Canvas.SetLeft(textBlock, totalWidth - (textBlock.GetWidth() + LineNumberMargin.rightMargin));
                }
            }
        }

        private void UpdateMarginPropertiesCache()
        {
            this.lineNumberPropertiesCache.Foreground = this.NumbersBrush;
            this.lineNumberPropertiesCache.FontSize = this.Editor.FontSize;
            this.lineNumberPropertiesCache.FontFamily = this.Editor.FontFamily;
            this.lineNumberPropertiesCache.Culture = CultureInfo.CurrentCulture;
        }

        /// <summary>
        /// Compares the editor's current font, the number brush and the current culture with the
        /// values recorded at the end of the last pass.
        /// </summary>
        private bool MarginPropertiesChanged()
        {
            // The blocks are drawn with NumbersBrush, so that is the brush compared here.
            return this.lineNumberPropertiesCache.Foreground != this.NumbersBrush ||
                this.lineNumberPropertiesCache.FontSize != this.Editor.FontSize ||
                this.lineNumberPropertiesCache.Culture != CultureInfo.CurrentCulture ||
                this.lineNumberPropertiesCache.FontFamily != this.Editor.FontFamily;
        }

        /// <summary>
        /// Rebuilds in three steps. It unmaps blocks whose line left the view and sets them aside,
        /// gives each visible line a block (existing, recycled or new), and finally removes and
        /// pools whichever set-aside blocks were not reused.
        /// </summary>
        private void AddOrRemoveLineNumberTextBlocks(UIUpdateContext updateContext, double totalWidth)
        {
            this.visibleLinesCache.Clear();
            this.visibleLinesCache.UnionWith(updateContext.VisibleLineNumbers);

            HashSet<RadTextBlock> blocksCacheForReuse = new HashSet<RadTextBlock>();

            // Every child from index 1 on must be a number block present in textBlockToLineNumber,
            // or the cast or lookup throws.
            for (int i = this.canvas.Children.Count - 1; i >= 1; i--)
            {
                // Exclude the vertical line
                RadTextBlock block = (RadTextBlock)this.canvas.Children[i];
                int lineNumber = this.textBlockToLineNumber[block];
                if (!this.visibleLinesCache.Contains(lineNumber))
                {
                    blocksCacheForReuse.Add(block);
                    this.textBlockToLineNumber.Remove(block);
                    this.lineNumberToTextBlock.Remove(lineNumber);
                }
            }

            foreach (TextLineSpanLayoutBox spanBox in updateContext.VisibleLines)
            {
                int lineNumber = spanBox.ParentLineBox.LineNumber;
                RadTextBlock textBlock;
                // A block already showing this line keeps its text and is only restyled.
                if (this.lineNumberToTextBlock.TryGetValue(lineNumber, out textBlock))
                {
                    this.UpdateTextBlock(textBlock);
                }
                else
                {
                    // Recycled blocks are still canvas children from earlier passes, so only newly
                    // created blocks are added to the canvas.
                    if (blocksCacheForReuse.Count == 0)
                    {
                        textBlock = this.CreateNewTextBlock();
                        this.canvas.Children.Add(textBlock);
                    }
                    else
                    {
                        textBlock = blocksCacheForReuse.First();
                        blocksCacheForReuse.Remove(textBlock);
                        this.UpdateTextBlock(textBlock);
                    }

                    this.textBlockToLineNumber.Add(textBlock, lineNumber);
                    this.lineNumberToTextBlock.Add(lineNumber, textBlock);

                    // Text is set only when a block is assigned to a new line.
                    textBlock.Text = this.GetActualLineNumber(spanBox.ParentLineBox.LineNumber);
                }

                // Top comes from the layout in document coordinates, and left right-aligns the
                // number. For example, a total width of 50 and a 14-wide block give left 26.
                Canvas.SetTop(textBlock, spanBox.Top);
                Canvas.SetLeft(textBlock, totalWidth - (textBlock.GetWidth() + LineNumberMargin.rightMargin));
            }

            // Set-aside blocks that were not reused, e.g. after the view shrinks, leave the canvas
            // and go back to the pool.
            foreach (RadTextBlock blockToRemove in blocksCacheForReuse)
            {
                this.canvas.Children.Remove(blockToRemove);
                this.pool.ReleaseObject(blockToRemove);
            }
        }

        /// <summary>
        /// Pooled block styled like the editor's current font, brush and culture. The caller sets
        /// its text and position.
        /// </summary>
        private RadTextBlock CreateNewTextBlock()
        {
            RadTextBlock textBlock = this.pool.CreateObject<RadTextBlock>();
            textBlock.Foreground = this.NumbersBrush;
            textBlock.FontSize = this.Editor.FontSize;
            textBlock.FontFamily = this.Editor.FontFamily;
            textBlock.Culture = CultureInfo.CurrentCulture;

            return textBlock;
        }

        private void UpdateTextBlock(RadTextBlock block)
        {
            if (block.FontSize != this.Editor.FontSize)
            {
                block.FontSize = this.Editor.FontSize;
            }
            
            if (block.FontFamily != this.Editor.FontFamily)
            {
                block.FontFamily = this.Editor.FontFamily;
            }

            if (block.Foreground != this.NumbersBrush)
            {
                block.Foreground = this.NumbersBrush;
            }

            if (block.Culture != CultureInfo.CurrentCulture)
            {
                block.Culture = CultureInfo.CurrentCulture;
            }
        }

        /// <summary>
        /// Zoom applies to the whole canvas and scales around its centre only when enlarging. The
        /// scroll offset applies only to number blocks, so the separator keeps spanning the visible
        /// height.
        /// </summary>
        private void TranslateChildren()
        {
            var translateTransform = new TranslateTransform();
            // The negative viewport top moves blocks placed at document positions into view. For
            // example, a block at 400 with the view scrolled to 380 appears at 20.
            translateTransform.Y = -this.Editor.Viewport.Top;

            // Scale Transform
            var scaleTransform = new ScaleTransform();
            scaleTransform.ScaleX = this.Editor.ScaleFactor.Width;
            scaleTransform.ScaleY = this.Editor.ScaleFactor.Height;

            if (this.Editor.ScaleFactor.Width > 1)
            {
                scaleTransform.CenterX = this.canvas.Width / 2;
            }

            if (this.Editor.ScaleFactor.Height > 1)
            {
                scaleTransform.CenterY = this.canvas.Height / 2;
            }

            this.canvas.RenderTransform = scaleTransform;

            // Do not apply the transform to the vertical line
            foreach (UIElement child in this.canvas.Children)
            {
                if (child is RadTextBlock)
                {
                    child.RenderTransform = translateTransform;
                }
            }
        }

        /// <summary>
        /// Reports the canvas width scaled by the horizontal zoom, because a render transform does
        /// not affect layout. Before the first update the canvas width is NaN, and the base width
        /// is kept.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size size = base.MeasureOverride(availableSize);

            if (!double.IsNaN(availableSize.Height) && !double.IsInfinity(availableSize.Height))
            {
                // The height is always the height of the editor's viewport.
                size.Height = availableSize.Height;
            }

            if (!double.IsNaN(this.canvas.Width))
            {
                size.Width = this.canvas.Width * this.Editor.ScaleFactor.Width;
            }

            return size;
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks in the right gap around the separator are ignored.
            Point position = e.GetPosition(this.canvas);
            if (position.X >= this.canvas.Width - LineNumberMargin.rightMargin)
            {
                return;
            }

            TextSnapshotLine snapshotLine;
            // Adding the viewport top turns the canvas Y into the document coordinate the layout
            // expects, and X is 0 to pick the line at that height.
            if (!this.TryGetSnaphostLine(new Point(0, this.Editor.Viewport.Top + position.Y), out snapshotLine))
            {
                return;
            }

            // Capture keeps move and release events coming to the canvas when the pointer leaves
            // the margin during a drag.
            this.canvas.CaptureMouse();
            this.selectionStartSnaphotLine = snapshotLine;

            // The caret goes one past the line span's end. On the document's last line that passes
            // the snapshot end, so the caret falls back to the line start.
            int caretIndex = snapshotLine.Span.End + 1;
            if (caretIndex > this.Editor.Document.CurrentSnapshot.Span.End)
            {
                caretIndex = snapshotLine.Span.Start;
            }

            this.Editor.CaretPosition.MoveToIndex(caretIndex);
            this.Editor.EditorPresenter.Caret.Focus();
            // The clicked line becomes the selection, and the handlers attached below extend it
            // while dragging.
            this.Editor.Selection.Select(snapshotLine.Span);

            this.canvas.MouseMove += new MouseEventHandler(Canvas_MouseMove);
            this.canvas.MouseLeftButtonUp += new MouseButtonEventHandler(Canvas_MouseLeftButtonUp);

            e.Handled = true;
        }

        /// <summary>
        /// Detaches the drag handlers attached on press and releases capture, which ends the
        /// gesture.
        /// </summary>
        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.canvas.MouseMove -= new MouseEventHandler(Canvas_MouseMove);
            this.canvas.MouseLeftButtonUp -= new MouseButtonEventHandler(Canvas_MouseLeftButtonUp);
            this.canvas.ReleaseMouseCapture();
        }

        /// <summary>
        /// Each move reselects from the start line to the line under the pointer. Points with no
        /// line under them leave the selection as it was.
        /// </summary>
        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(this.canvas);

            TextSnapshotLine snapshotLine;
            if (!this.TryGetSnaphostLine(new Point(0, this.Editor.Viewport.Top + position.Y), out snapshotLine))
            {
                return;
            }

            this.SetSelection(snapshotLine.LineNumber, snapshotLine.Span.Length);
        }

        private void SetSelection(int lineNumber, int lineColumn)
        {
            int startLineColumn = 0;
            CaretPosition endPosition = new CaretPosition(this.Editor.Document, lineNumber, lineColumn);

            int ensureVisibleLine = Math.Min(this.Editor.Document.CurrentSnapshot.LineCount - 1, lineNumber + 1);
            if (lineNumber < this.selectionStartSnaphotLine.LineNumber)
            {
                // Handle Selection in Reverse direction (from bottom to top)
                startLineColumn = this.selectionStartSnaphotLine.Span.Length;
                endPosition = new CaretPosition(this.Editor.Document, lineNumber, 0);

                ensureVisibleLine = lineNumber;
            }

            this.Editor.CaretPosition.MoveToLine(ensureVisibleLine);
            this.Editor.Selection.Select(
                new CaretPosition(this.Editor.Document, this.selectionStartSnaphotLine.LineNumber, startLineColumn),
                endPosition);
        }

        /// <summary>
        /// Returns false when the layout finds no position at the point; otherwise it maps the
        /// position's index to its snapshot line.
        /// </summary>
        private bool TryGetSnaphostLine(Point relativePoint, out TextSnapshotLine snapshotLine)
        {
            snapshotLine = null;
            var textLine = this.Editor.EditorLayout.GetPositionFromPoint(relativePoint);
            if (textLine != null)
            {
                snapshotLine = this.Editor.Document.CurrentSnapshot.GetLineFromPosition(textLine.Index);
                return true;
            }

            return false;
        }
    }
}
