/*
 * Draws the code-folding gutter. Each folding region whose first line is visible gets a toggle
 * button that sets the region's IsFolded. Each expanded region gets a gray vertical guide through
 * its visible lines, and a short tick where its last line is visible. UpdateUIOverride gathers the
 * regions that touch any visible line and compares them, and the visible line numbers, with the
 * sets cached at the last rebuild. If both match, it only repositions the existing buttons.
 * Otherwise it returns every child to the pool and rebuilds. TranslateChildren then shifts
 * children by the viewport top and scales the canvas by the editor's scale factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls.CodeEditor.Folding;
using Telerik.Windows.Documents.Code.Core.CompressedList;
using Telerik.Windows.Documents.Code.Text;

namespace Telerik.Windows.Controls.CodeEditor.UI.Margins
{
    public class FoldingMargin : CodeEditorMargin
    {
        /// <summary>
        /// Fixed gutter width in device-independent units. Guides are drawn at its middle (7.5) and
        /// ticks run to three quarters of it (11.25).
        /// </summary>
        static readonly double TotalMarginWidth = 15;
        static readonly Color LineColor = Colors.Gray;
        /// <summary>
        /// Reuses Line and FoldingToggleButton instances across rebuilds instead of allocating new
        /// ones each time.
        /// </summary>
        readonly ObjectPool pool;
        /// <summary>
        /// Lets the click handler find the region for a button. It is filled during a rebuild and
        /// cleared whenever the canvas children go back to the pool.
        /// </summary>
        readonly Dictionary<FoldingToggleButton, FoldingRegion> buttonToFoldingRegion;
        Canvas canvas;

        /// <summary>
        /// Visible line numbers and regions from the last rebuild. UpdateUIOverride compares
        /// against them to decide whether only a reposition is needed.
        /// </summary>
        HashSet<int> visibleLineNumbersCache;
        HashSet<FoldingRegion> foldingsCache;

        public FoldingMargin( RadCodeEditor textEditor )
            : base( textEditor )
        {
            this.pool = new ObjectPool();
            this.buttonToFoldingRegion = new Dictionary<FoldingToggleButton, FoldingRegion>();

            this.visibleLineNumbersCache = new HashSet<int>();
            this.foldingsCache = new HashSet<FoldingRegion>();

            this.InitializeContent();
        }

        private void InitializeContent()
        {
            this.canvas = new Canvas();

            this.Content = this.canvas;
        }

        /// <summary>
        /// A pooled Line may carry settings from earlier use, so stroke, thickness and snapping are
        /// set again on every call. The caller sets the coordinates.
        /// </summary>
        Line GetOrCreateLine()
        {
            var line = this.pool.CreateObject<Line>();

            line.IsHitTestVisible = false;
            line.Stroke = new SolidColorBrush( FoldingMargin.LineColor );
            line.StrokeThickness = 1.0;
            line.SnapsToDevicePixels = true;

            return line;
        }

        /// <summary>
        /// The rebuild subscribes Click each time it takes a button from the pool. Unsubscribing
        /// here before release keeps a reused button from calling the handler more than once per
        /// click.
        /// </summary>
        void ResetPooledElementProperties( UIElement element )
        {
            var button = element as FoldingToggleButton;
            if( button != null )
            {
                button.Click -= this.FoldingToggleButton_Click;
            }
        }

        /// <summary>
        /// A checked button folds its region. Unchecked or indeterminate (null) unfolds it.
        /// </summary>
        void FoldingToggleButton_Click( object sender, RoutedEventArgs e )
        {
            var button = ( FoldingToggleButton )sender;

            var correspondingFolding = this.buttonToFoldingRegion[ button ];
            correspondingFolding.IsFolded = button.IsChecked == true;
        }

        /// <summary>
        /// Runs on each UI update and rebuilds the gutter only when the visible lines or the set of
        /// touching regions changed since the last rebuild.
        /// </summary>
        protected override void UpdateUIOverride( UIUpdateContext updateContext )
        {
            double width = FoldingMargin.TotalMarginWidth;
            double height = this.Editor.Viewport.Height;

            this.canvas.Width = width;
            this.canvas.Height = height;
            // Clips to the viewport-sized canvas, so guides that run past the visible lines are
            // not drawn outside the margin.
            this.canvas.Clip = new RectangleGeometry()
                {
                    Rect = new Rect( 0, 0, width, height )
                };

            HashSet<int> visibleLineNumbers = new HashSet<int>( updateContext.VisibleLineNumbers );

            HashSet<FoldingRegion> currentFoldingsCache = new HashSet<FoldingRegion>();
            // The HashSet holds a region only once, even when it contains many visible lines.
            foreach( var visibleLineNumber in visibleLineNumbers )
            {
                currentFoldingsCache.UnionWith( updateContext.Editor.FoldingManager.GetFoldingsContainingLine( visibleLineNumber ) );
            }

            List<FoldingRegion> currentFoldingsCacheAsList = new List<FoldingRegion>( currentFoldingsCache );
            // Orders regions by span start, so buttons and line marks are produced from top to
            // bottom.
            currentFoldingsCacheAsList.Sort( ( a, b ) => a.Span.Start.CompareTo( b.Span.Start ) );

            bool areVisibleLinesSame = visibleLineNumbers.SequenceEqual( this.visibleLineNumbersCache );
            bool areFoldingsSame = currentFoldingsCacheAsList.SequenceEqual( this.foldingsCache );
            // Fast path for scrolling or relayout without structural change. Positions come from
            // fresh line rectangles, and the transforms are reapplied.
            if( areVisibleLinesSame && areFoldingsSame )
            {
                foreach( var pair in this.buttonToFoldingRegion )
                {
                    this.UpdateButtonLocation( pair.Key, pair.Value, updateContext );
                }

                this.TranslateChildren();

                return;
            }

            this.visibleLineNumbersCache = visibleLineNumbers;
            this.foldingsCache = currentFoldingsCache;

            // Walks backwards so RemoveAt does not shift the indices still to be visited.
            for( int i = this.canvas.Children.Count - 1; i >= 0; i-- )
            {
                UIElement element = this.canvas.Children[ i ];

                this.ResetPooledElementProperties( element );
                this.pool.ReleaseObject( element );

                this.canvas.Children.RemoveAt( i );
            }
            this.buttonToFoldingRegion.Clear();

            // Holds one bool per visible line, from the first to the last visible line number. It
            // marks which lines lie inside an expanded region, and each range whose value is true
            // is drawn as one vertical guide.
            CompressedList<bool> lines = new CompressedList<bool>( updateContext.FirstVisibleLineNumber, updateContext.LastVisibleLineNumber );

            HashSet<int> firstVisibleLinesOfTheCollapsedLines = new HashSet<int>();
            foreach( FoldingRegion folding in currentFoldingsCacheAsList )
            {
                // A button is placed only when the region's first line is on screen. Regions that
                // start above the viewport still contribute guides.
                if( visibleLineNumbers.Contains( folding.FirstLineNumber ) )
                {
                    var toggleButton = this.pool.CreateObject<FoldingToggleButton>();
                    toggleButton.IsChecked = folding.IsFolded;
                    this.canvas.Children.Add( toggleButton );

                    // Measuring with unlimited size fills DesiredSize, which UpdateButtonLocation
                    // needs to centre the button vertically.
                    toggleButton.Measure( new Size( double.PositiveInfinity, double.PositiveInfinity ) );

                    this.buttonToFoldingRegion.Add( toggleButton, folding );

                    toggleButton.Click += this.FoldingToggleButton_Click;

                    this.UpdateButtonLocation( toggleButton, folding, updateContext );
                }

                // Folded regions get a button but no guide or tick.
                if( !folding.IsFolded )
                {
                    int startLine = Math.Max( folding.FirstLineNumber, updateContext.FirstVisibleLineNumber );
                    int endLine = Math.Min( folding.LastLineNumber, updateContext.LastVisibleLineNumber );
                    lines.SetValue( startLine, endLine, true );

                    // A tick is added only for an expanded region whose last line is visible.
                    if( visibleLineNumbers.Contains( folding.LastLineNumber ) )
                    {
                        firstVisibleLinesOfTheCollapsedLines.Add( folding.LastLineNumber );
                    }
                }
            }

            foreach( Range<long, bool> range in lines )
            {
                if( range.Value )
                {
                    Rect firstLineOfRangeRectangle = updateContext.Editor.GetLineBoundingRectangleByLineNumber( ( int )range.Start, false );
                    Rect lastLineOfRangeRectangle = updateContext.Editor.GetLineBoundingRectangleByLineNumber( ( int )range.End, false );

                    // The guide starts at the vertical middle of the range's first line, where the
                    // button is centred, and ends at the bottom of its last line.
                    double halfHeight = firstLineOfRangeRectangle.Top +
                                        ( firstLineOfRangeRectangle.Height / 2 );

                    Line line = this.GetOrCreateLine();
                    line.X1 = ( width / 2.0 );
                    line.X2 = line.X1;
                    line.Y1 = halfHeight;
                    line.Y2 = lastLineOfRangeRectangle.Bottom;

                    // Z-index 1 keeps guides and ticks beneath the buttons, which use 2.
                    Canvas.SetZIndex( line, 1 );

                    this.canvas.Children.Add( line );
                }
            }

            foreach( int lineNumber in firstVisibleLinesOfTheCollapsedLines )
            {
                Rect firstLineOfRangeRectangle = updateContext.Editor.GetLineBoundingRectangleByLineNumber( lineNumber, false );

                Line line = this.GetOrCreateLine();
                line.X1 = ( width / 2.0 );
                // A horizontal tick from the gutter middle to three quarters of its width, at the
                // bottom of the region's last line.
                line.X2 = line.X1 + ( width / 4 );
                line.Y1 = firstLineOfRangeRectangle.Bottom;
                line.Y2 = line.Y1;

                Canvas.SetZIndex( line, 1 );

                this.canvas.Children.Add( line );
            }

            // The new children need the translate transform before they render.
            this.TranslateChildren();
        }

        /// <summary>
        /// Centres the button on the region's first line. For example, line top 40 and height 16
        /// give a middle of 48; with a button height of 10, Top is 43. The button must already be
        /// measured.
        /// </summary>
        void UpdateButtonLocation( FoldingToggleButton button, FoldingRegion region, UIUpdateContext updateContext )
        {
            Rect lineRectangle = updateContext.Editor.GetLineBoundingRectangleByLineNumber( region.FirstLineNumber, false );

            double halfHeight = lineRectangle.Top + ( lineRectangle.Height / 2 );
            double buttonHeight = button.DesiredSize.Height;

            Canvas.SetTop( button, halfHeight - ( buttonHeight / 2.0 ) );
            Canvas.SetLeft( button, 0.0 );
            Canvas.SetZIndex( button, 2 );
        }

        /// <summary>
        /// Line rectangles are in document coordinates, so every child shares one translate by
        /// minus the viewport top. The canvas itself is scaled by the editor's scale factor. The
        /// scale is centred on the canvas middle only along an axis whose factor exceeds 1;
        /// otherwise it scales from the origin.
        /// </summary>
        void TranslateChildren()
        {
            var translateTransform = new TranslateTransform()
            {
                Y = -this.Editor.Viewport.Top
            };

            var scaleTransform = new ScaleTransform()
            {
                ScaleX = this.Editor.ScaleFactor.Width,
                ScaleY = this.Editor.ScaleFactor.Height
            };

            if( this.Editor.ScaleFactor.Width > 1 )
            {
                scaleTransform.CenterX = this.canvas.Width / 2.0;
            }

            if( this.Editor.ScaleFactor.Height > 1 )
            {
                scaleTransform.CenterY = this.canvas.Height / 2.0;
            }

            this.canvas.RenderTransform = scaleTransform;
            foreach( UIElement child in this.canvas.Children )
            {
                child.RenderTransform = translateTransform;
            }
        }

        /// <summary>
        /// Fills all of a finite available height. Width is the canvas width times the horizontal
        /// scale factor. Canvas.Width stays NaN until the first UpdateUIOverride, so until then the
        /// base measurement is kept.
        /// </summary>
        protected override System.Windows.Size MeasureOverride( System.Windows.Size availableSize )
        {
            Size desiredSize = base.MeasureOverride( availableSize );
            if( !double.IsNaN( availableSize.Height ) && !double.IsInfinity( availableSize.Height ) )
            {
                desiredSize.Height = availableSize.Height;
            }

            if( !double.IsNaN( this.canvas.Width ) )
            {
                desiredSize.Width = this.canvas.Width * this.Editor.ScaleFactor.Width;
            }

            return desiredSize;
        }
    }
}
