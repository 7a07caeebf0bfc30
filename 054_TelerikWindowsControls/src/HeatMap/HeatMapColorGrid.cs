/*
 * Renders a heat map as a grid of colored cells in a WriteableBitmap and tracks which cell the
 * pointer is over. A resize creates a bitmap at the control's pixel size. Any change to the
 * definition, its selection or a border setting then repaints the whole grid: a byte buffer is
 * filled with the border color, each cell's inner rectangle is painted over it, selection frames
 * are drawn last, and the buffer is written to the bitmap in one call. Pointer moves map the
 * position to a row and column, restore the previously hovered cell and draw a hover frame inside
 * the new one. Two timers then open and close a single reused tooltip for the hovered cell.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telerik.Windows;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.WriteableBitmapExtensions;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents a control that draws a color grid.
    /// </summary>
    public sealed class HeatMapColorGrid : Control
    {
        #region Fields

        /// <summary>
        /// Identifies the Definition dependency property.
        /// </summary>
        public static readonly DependencyProperty DefinitionProperty =
            DependencyProperty.Register(
            "Definition",
            typeof(HeatMapDefinition),
            typeof(HeatMapColorGrid),
            new PropertyMetadata(null, DefinitionPropertyChanged));

        /// <summary>
        /// Identifies the CellBorderThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty CellBorderThicknessProperty =
            DependencyProperty.Register(
            "CellBorderThickness",
            typeof(int),
            typeof(HeatMapColorGrid),
            new PropertyMetadata(0, CellBorderThicknessPropertyChanged, CoerceCellBorderThickness));

        /// <summary>
        /// Identifies the Bitmap dependency property.
        /// </summary>
        public static readonly DependencyProperty BitmapProperty;

        /// <summary>
        /// Identifies the HoveredCellDataPoint dependency property.
        /// </summary>
        public static readonly DependencyProperty HoveredCellDataPointProperty =
            DependencyProperty.Register(
            "HoveredCellDataPoint",
            typeof(HeatMapCellDataPoint),
            typeof(HeatMapColorGrid),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the ShowToolTips dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowToolTipsProperty =
            DependencyProperty.Register(
            "ShowToolTips",
            typeof(bool),
            typeof(HeatMapColorGrid),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the CellBorderColor dependency property.
        /// </summary>
        public static readonly DependencyProperty CellBorderColorProperty =
            DependencyProperty.Register(
            "CellBorderColor",
            typeof(Color),
            typeof(HeatMapColorGrid),
            new PropertyMetadata(Colors.Transparent, CellBorderColorPropertyChanged));

        /// <summary>
        /// Identifies the HoveredCellBorderColor dependency property.
        /// </summary>
        public static readonly DependencyProperty HoveredCellBorderColorProperty =
            DependencyProperty.Register(
            "HoveredCellBorderColor",
            typeof(Color),
            typeof(HeatMapColorGrid),
            new PropertyMetadata(Colors.Transparent, HoveredCellBorderColorPropertyChanged));

        /// <summary>
        /// Identifies the SelectedCellBorderColor dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedCellBorderColorProperty =
            DependencyProperty.Register(
            "SelectedCellBorderColor",
            typeof(Color),
            typeof(HeatMapColorGrid),
            new PropertyMetadata(Colors.Transparent, SelectedCellBorderColorPropertyChanged));

        /// <summary>
        /// Identifies the HoveredCellBorderThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty HoveredCellBorderThicknessProperty = DependencyPropertyExtensions.Register(
            "HoveredCellBorderThickness",
            typeof(int),
            typeof(HeatMapColorGrid),
            new PropertyMetadata(0, HoveredCellBorderThicknessPropertyChanged, CoerceCellBorderThickness));

        /// <summary>
        /// Identifies the SelectedCellBorderThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedCellBorderThicknessProperty = DependencyPropertyExtensions.Register(
            "SelectedCellBorderThickness",
            typeof(int),
            typeof(HeatMapColorGrid),
            new PropertyMetadata(0, SelectedCellBorderThicknessPropertyChanged, CoerceCellBorderThickness));

        /// <summary>
        /// Identifies the ToolTipSettings dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipSettingsProperty =
            DependencyProperty.Register(
            "ToolTipSettings",
            typeof(HeatMapToolTipSettings),
            typeof(HeatMapColorGrid),
            new PropertyMetadata(null, ToolTipSettingsPropertyChanged));

        /// <summary>
        /// Read-only key for Bitmap, so only this class can set the value, which it does in the
        /// resize handler. The changed callback copies each new value into bitmapCache, and the
        /// Bitmap getter returns that cache.
        /// </summary>
        private static readonly DependencyPropertyKey BitmapPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
            "Bitmap",
            typeof(WriteableBitmap),
            typeof(HeatMapColorGrid),
            new PropertyMetadata(new PropertyChangedCallback(BitmapPropertyChanged)));

        /// <summary>
        /// One tooltip is created in the constructor and reused for every hovered cell; only its
        /// content, template, position and open state change.
        /// </summary>
        private RadToolTip toolTip;
        /// <summary>
        /// Closes the tooltip once ShowDuration has elapsed after it opened. The shower tick starts
        /// it, and it is stopped whenever the tooltip is hidden.
        /// </summary>
        private DispatcherTimer toolTipHiderTimer;
        /// <summary>
        /// Delays opening the tooltip by InitialShowDelay, or by 200 ms after the pointer has
        /// entered the tooltip. Each change of hovered cell restarts it.
        /// </summary>
        private DispatcherTimer toolTipShowerTimer;

        /// <summary>
        /// Set when the pointer enters the tooltip. The next move inside the same cell re-shows the
        /// tooltip with the short delay, and OnMouseMove then clears the flag.
        /// </summary>
        private bool mouseEnteredToolTip;

        /// <summary>
        /// Border colors are converted once to the packed integer form that drawing uses, so
        /// drawing reads a ready integer instead of the Color property. Each of the three is
        /// written only by its property's changed callback.
        /// </summary>
        private int cellBorderColorInt;
        private int hoveredCellBorderColorInt;
        private int selectedCellBorderColorInt;

        /// <summary>
        /// Backs the Definition getter. OnDefinitionChanged sets it before subscribing to the new
        /// definition's events, so code there already sees the new value through the getter.
        /// </summary>
        private HeatMapDefinition definitionCache;
        /// <summary>
        /// These caches back the three thickness getters and start at 0, matching the registered
        /// defaults. The changed callbacks store the coerced value, so a cache never holds a
        /// negative number.
        /// </summary>
        private int cellBorderThicknessCache = 0;
        private int hoveredCellBorderThicknessCache = 0;
        private int selectedCellBorderThicknessCache = 0;

        /// <summary>
        /// Null until the control has a non-zero size, and set back to null when either dimension
        /// becomes 0. RedrawAllCells returns early while it is null.
        /// </summary>
        private WriteableBitmap bitmapCache;
        /// <summary>
        /// Cached by the first bitmap creation that finds the control connected to a presentation
        /// source; it supplies the DPI for every later bitmap.
        /// </summary>
        private PresentationSource presentationSource;
        #endregion

        #region Initializations

        /// <summary>
        /// Initializes the <see cref="HeatMapColorGrid"/>.
        /// </summary>
        static HeatMapColorGrid()
        {
            // Static field initializers run in textual order before this body, so the key
            // registered further up is already set here and its public DependencyProperty can be
            // exposed.
            BitmapProperty = BitmapPropertyKey.DependencyProperty;

            DefaultStyleKeyProperty.OverrideMetadata(typeof(HeatMapColorGrid), new FrameworkPropertyMetadata(typeof(HeatMapColorGrid)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HeatMapColorGrid"/> class.
        /// </summary>
        public HeatMapColorGrid()
        {
            // Every size change replaces the bitmap. Drawing cannot start until the first non-zero
            // size arrives.
            this.SizeChanged += this.ColorGrid_SizeChanged;

            this.toolTip = new RadToolTip();
            this.toolTip.Owner = this;
            // Entering the tooltip only raises a flag; OnMouseMove and ShowToolTipAndStartTimer
            // act on it.
            this.toolTip.MouseEnter += this.ToolTip_MouseEnter;

            this.toolTipHiderTimer = new DispatcherTimer();
            this.toolTipShowerTimer = new DispatcherTimer();

            // The two timers hand over to each other: the shower tick opens the tooltip and starts
            // the hider, and the hider tick closes the tooltip and stops both timers.
            this.toolTipHiderTimer.Tick += this.ToolTipHiderTimer_Tick;
            this.toolTipShowerTimer.Tick += this.ToolTipShowerTimer_Tick;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the bitmap used to draw cells.
        /// </summary>
        public WriteableBitmap Bitmap
        {
            get
            {
                return this.bitmapCache;
            }
        }

        /// <summary>
        /// Gets or sets the definition of the color grid.
        /// </summary>
        public HeatMapDefinition Definition
        {
            get
            {
                // Returns the cache kept by OnDefinitionChanged rather than reading the dependency
                // property, so inside that method the getter already returns the new definition
                // once the cache is set.
                return this.definitionCache;
            }
            set
            {
                this.SetValue(DefinitionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the currently hovered cell data point. Null if none is hovered.
        /// </summary>
        public HeatMapCellDataPoint HoveredCellDataPoint
        {
            get
            {
                return (HeatMapCellDataPoint)this.GetValue(HoveredCellDataPointProperty);
            }
            set
            {
                this.SetValue(HoveredCellDataPointProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the toolTip settings.
        /// </summary>
        public HeatMapToolTipSettings ToolTipSettings
        {
            get
            {
                return (HeatMapToolTipSettings)this.GetValue(ToolTipSettingsProperty);
            }
            set
            {
                this.SetValue(ToolTipSettingsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the hovered cell border.
        /// </summary>
        public Color HoveredCellBorderColor
        {
            get
            {
                return (Color)this.GetValue(HoveredCellBorderColorProperty);
            }
            set
            {
                this.SetValue(HoveredCellBorderColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the selected cell border.
        /// </summary>
        public Color SelectedCellBorderColor
        {
            get
            {
                return (Color)this.GetValue(SelectedCellBorderColorProperty);
            }
            set
            {
                this.SetValue(SelectedCellBorderColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the cell border.
        /// </summary>
        public Color CellBorderColor
        {
            get
            {
                return (Color)this.GetValue(CellBorderColorProperty);
            }
            set
            {
                this.SetValue(CellBorderColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="System.Boolean"/> indicating whether tool tips are shown.
        /// </summary>
        public bool ShowToolTips
        {
            get
            {
                return (bool)this.GetValue(ShowToolTipsProperty);
            }
            set
            {
                this.SetValue(ShowToolTipsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the thickness of the cell border in pixels.
        /// </summary>
        public int CellBorderThickness
        {
            get
            {
                // Returns the coerced value that the changed callback cached. The drawing loops
                // read it many times per redraw.
                return this.cellBorderThicknessCache;
            }
            set
            {
                this.SetValue(CellBorderThicknessProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the thickness of the hovered cell border in pixels.
        /// </summary>
        public int HoveredCellBorderThickness
        {
            get
            {
                return this.hoveredCellBorderThicknessCache;
            }
            set
            {
                this.SetValue(HoveredCellBorderThicknessProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the thickness of the selected cell border in pixels.
        /// </summary>
        public int SelectedCellBorderThickness
        {
            get
            {
                return this.selectedCellBorderThicknessCache;
            }
            set
            {
                this.SetValue(SelectedCellBorderThicknessProperty, value);
            }
        }

        #endregion

        #region Overrides methods
        /// <summary>
        /// Columns and rows share one formula, so the X variant passes the column values to the Y
        /// variant. The same holds for every other X helper below.
        /// </summary>
        internal static double CalculateCellInnerStartX(int columnIndex, int columnsCount, int pixelWidth, int cellBorderThickness)
        {
            return CalculateCellInnerStartY(columnIndex, columnsCount, pixelWidth, cellBorderThickness);
        }

        /// <summary>
        /// Returns the first pixel inside a row's border band. The first row's outer border is a
        /// full thickness, and between rows each neighbour owns half of the shared border. Example:
        /// height 100, 3 rows and thickness 4 give slot starts 0, 34 and 66, and inner starts 4, 36
        /// and 68. Min clamps the result to the bitmap when the borders are wider than the space
        /// allows.
        /// </summary>
        internal static double CalculateCellInnerStartY(int rowIndex, int rowsCount, int pixelHeight, int cellBorderThickness)
        {
            double result = CalculateCellStartY(rowIndex, rowsCount, pixelHeight, cellBorderThickness);
            result += rowIndex == 0 ? cellBorderThickness : cellBorderThickness / 2.0;
            result = Math.Min(result, pixelHeight);
            return result;
        }

        /// <inheritdoc />
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(HeatMapColorGrid));
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new HeatMapColorGridAutomationPeer(this);
        }
        #endregion

        #region Override methods

        /// <inheritdoc />
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // A definition with no rows or columns has no cell to hover, and the clamping below
            // would yield index -1.
            if (this.Definition != null && 
                this.Definition.ColumnsCount != 0 &&
                this.Definition.RowsCount != 0)
            {
                Point position = e.GetPosition(this);

                // Maps the pointer to a cell by its proportion of the control's size, then clamps
                // to the last index, because a position on the far edge gives exactly RowsCount.
                // Example: Y of 75 in a height of 100 with 3 rows gives 2.25, truncated to row 2;
                // Y of 100 gives 3, clamped to 2.
                int rowIndex = (int)(position.Y / this.ActualHeight * this.Definition.RowsCount);
                rowIndex = rowIndex < this.Definition.RowsCount ? rowIndex : this.Definition.RowsCount - 1;
                int columnIndex = (int)(position.X / this.ActualWidth * this.Definition.ColumnsCount);
                columnIndex = columnIndex < this.Definition.ColumnsCount ? columnIndex : this.Definition.ColumnsCount - 1;

                Point mousePosition = e.GetPosition(this);
                // The tooltip position follows every move, even within the same cell.
                this.toolTip.MousePosition = mousePosition;
                // Only a change of cell redraws. Moves within the same cell reach the else branch,
                // which re-shows the tooltip once after the pointer has entered it.
                if (this.HoveredCellDataPoint == null || 
                    this.HoveredCellDataPoint.RowIndex != rowIndex || 
                    this.HoveredCellDataPoint.ColumnIndex != columnIndex)
                {
                    this.UpdateMouseOverCell(rowIndex, columnIndex);
                }
                else
                {
                    if (this.HoveredCellDataPoint != null && this.mouseEnteredToolTip)
                    {
                        // UpdateToolTip must run before the flag is cleared, because
                        // ShowToolTipAndStartTimer reads the flag to choose the 200 ms delay.
                        this.UpdateToolTip();
                        this.mouseEnteredToolTip = false;
                    }
                }
            }
        }

        /// <inheritdoc />
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Indices of -1 mean no cell. The old hover frame is removed, HoveredCellDataPoint
            // becomes null and the tooltip is hidden.
            this.UpdateMouseOverCell(-1, -1);
        }
        #endregion
        #region Private methods

        private static double CalculateCellStartX(int columnIndex, int columnsCount, int pixelWidth, int cellBorderThickness)
        {
            return CalculateCellStartY(columnIndex, columnsCount, pixelWidth, cellBorderThickness);
        }

        private static double CalculateCellEndX(int columnIndex, int columnsCount, int pixelWidth, int cellBorderThickness)
        {
            return CalculateCellEndY(columnIndex, columnsCount, pixelWidth, cellBorderThickness);
        }

        /// <summary>
        /// Returns where a row's slot begins, including half of the border above it. Each row gets
        /// an equal share of the height left after rows + 1 borders. Example: height 100, 3 rows
        /// and thickness 4 leave 84, so each row is 28 high and row 1 starts at 2 + 1 × 32 = 34.
        /// Row 0 starts at 0, so the outer border belongs to its slot.
        /// </summary>
        private static double CalculateCellStartY(int rowIndex, int rowsCount, int pixelHeight, int cellBorderThickness)
        {
            if (rowIndex == 0)
            {
                return 0;
            }

            // With borders wider than the space, the share goes negative. Example: height 10, 2
            // rows and thickness 8 give a share of -7, so row 1 has an inner start of 9 and an
            // inner end of 2, and callers then skip it through their x1 < x2 and y1 < y2 checks.
            double sumCellBorderHeight = pixelHeight - (rowsCount + 1) * cellBorderThickness;
            double cellHeight = sumCellBorderHeight / rowsCount;
            double yStart = cellBorderThickness / 2.0 + rowIndex * (cellHeight + cellBorderThickness);
            return yStart;
        }

        /// <summary>
        /// Mirrors CalculateCellStartY for the far edge. The last row ends exactly at the bitmap
        /// edge, and every other row ends halfway through the next border. Example: height 100, 3
        /// rows and thickness 4 give ends of 34, 66 and 100.
        /// </summary>
        private static double CalculateCellEndY(int rowIndex, int rowsCount, int pixelHeight, int cellBorderThickness)
        {
            if (rowIndex == rowsCount - 1)
            {
                return pixelHeight;
            }

            double sumCellBorderHeight = pixelHeight - (rowsCount + 1) * cellBorderThickness;
            double cellHeight = sumCellBorderHeight / rowsCount;
            double yEnd = cellBorderThickness / 2.0 + (rowIndex + 1) * (cellHeight + cellBorderThickness);
            return yEnd;
        }

        /// <summary>
        /// The inner end removes a full thickness for the last row and half a thickness otherwise.
        /// The example above gives inner ends 32, 64 and 96, so every cell is 28 pixels high with
        /// 4-pixel borders around it. Max keeps the result from going below 0.
        /// </summary>
        private static double CalculateCellInnerEndY(int rowIndex, int rowsCount, int pixelHeight, int cellBorderThickness)
        {
            double result = CalculateCellEndY(rowIndex, rowsCount, pixelHeight, cellBorderThickness);
            result -= rowIndex == rowsCount - 1 ? cellBorderThickness : cellBorderThickness / 2.0;
            result = Math.Max(0, result);
            return result;
        }

        private static double CalculateCellInnerEndX(int columnIndex, int columnsCount, int pixelWidth, int cellBorderThickness)
        {
            return CalculateCellInnerEndY(columnIndex, columnsCount, pixelWidth, cellBorderThickness);
        }

        private static void DefinitionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Skips the work when the same instance is set again, which would otherwise
            // unsubscribe, resubscribe and repaint for nothing.
            if (e.OldValue == e.NewValue)
            {
                return;
            }
            HeatMapColorGrid colorGrid = (HeatMapColorGrid)sender;

            colorGrid.OnDefinitionChanged(e.OldValue as HeatMapDefinition, e.NewValue as HeatMapDefinition);
        }

        /// <summary>
        /// Thickness changes the geometry of every cell, so the whole grid is repainted. The cache
        /// is updated first because drawing reads it through the getter.
        /// </summary>
        private static void CellBorderThicknessPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapColorGrid colorGrid = (HeatMapColorGrid)sender;
            colorGrid.cellBorderThicknessCache = (int)e.NewValue;
            colorGrid.RedrawAllCellsAndInvalidate();
        }

        private static void CellBorderColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapColorGrid colorGrid = (HeatMapColorGrid)sender;

            // The stored colour is updated and the whole frame is redrawn with it.
            colorGrid.cellBorderColorInt = ((Color)e.NewValue).ToColorInt();
            colorGrid.RedrawAllCellsAndInvalidate();
        }

        /// <summary>
        /// Only the stored color changes here. The new color appears the next time a hovered cell
        /// is drawn.
        /// </summary>
        private static void HoveredCellBorderColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapColorGrid colorGrid = (HeatMapColorGrid)sender;

            colorGrid.hoveredCellBorderColorInt = ((Color)e.NewValue).ToColorInt();
        }

        /// <summary>
        /// The selected color is painted during full redraws, so a change repaints the grid.
        /// </summary>
        private static void SelectedCellBorderColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapColorGrid colorGrid = (HeatMapColorGrid)sender;

            colorGrid.selectedCellBorderColorInt = ((Color)e.NewValue).ToColorInt();
            colorGrid.RedrawAllCellsAndInvalidate();
        }

        /// <summary>
        /// Like the hovered color, the hovered thickness is only stored and takes effect on the
        /// next hover drawing.
        /// </summary>
        private static void HoveredCellBorderThicknessPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapColorGrid colorGrid = (HeatMapColorGrid)sender;
            colorGrid.hoveredCellBorderThicknessCache = (int)e.NewValue;
        }

        /// <summary>
        /// Selection frames come from the full redraw, so a new selected thickness repaints the
        /// grid.
        /// </summary>
        private static void SelectedCellBorderThicknessPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapColorGrid colorGrid = (HeatMapColorGrid)sender;
            colorGrid.selectedCellBorderThicknessCache = (int)e.NewValue;
            colorGrid.RedrawAllCellsAndInvalidate();
        }

        private static void ToolTipSettingsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapColorGrid colorGrid = (HeatMapColorGrid)sender;

            colorGrid.OnToolTipSettingsChanged();
        }

        private static void BitmapPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapColorGrid colorGrid = (HeatMapColorGrid)sender;
            // The as cast turns the null that the resize handler sets into a null cache.
            colorGrid.bitmapCache = e.NewValue as WriteableBitmap;
        }

        /// <summary>
        /// Shared by all three thickness properties: negative values become 0, so -3 is stored as 0
        /// while 5 stays 5.
        /// </summary>
        private static object CoerceCellBorderThickness(DependencyObject element, object baseValue)
        {
            int thickness = (int)baseValue;
            int result = Math.Max(0, thickness);
            return result;
        }

        private void ColorGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var newSize = e.NewSize;
            // Sizes are truncated to whole pixels, so a width of 150.7 gives a 150-pixel bitmap. A
            // new bitmap starts blank, so it is painted right away.
            int pixelWidth = (int)newSize.Width;
            int pixelHeight = (int)e.NewSize.Height;

            if (pixelWidth != 0 && pixelHeight != 0)
            {
                var newBitmap = this.CreateNewBitmap(pixelWidth, pixelHeight);
                this.SetValue(BitmapPropertyKey, newBitmap);
                this.RedrawAllCells();
            }
            else
            {
                // We need to clear the value because otherwise it is kept and pixelWidth or pixelHeight = 0 cause exception.
                // For example when switching between Windows Visual Styles but not Aero, total reinit may happen, but the size of the control stays the same.
                this.SetValue(BitmapPropertyKey, null); 
            }
        }

        private void RedrawAllCells()
        {
            // Nothing can be drawn without a bitmap and a definition that has a data source.
            if (this.Bitmap == null || this.Definition == null || this.Definition.Source == null)
            {
                return;
            }

            if (this.Definition.Source.ColumnsCount != 0 && this.Definition.Source.RowsCount != 0)
            {
                // Pbgra32 has 32 bits per pixel, so sizeOfColor is 4 and a 200 × 100 bitmap needs
                // 80,000 bytes. The whole frame is composed in this array before it is written.
                int sizeOfColor = this.Bitmap.Format.BitsPerPixel / 8;
                byte[] bufferedPixels = new byte[(this.Bitmap.PixelWidth * this.Bitmap.PixelHeight * sizeOfColor)];
                // Filling the buffer with the border color first means every pixel that no cell
                // covers ends up as border, both the outer frame and the gaps between cells.
                byte[] cellBorderColorArray = this.cellBorderColorInt.ToColorBytesPbgra32();
                cellBorderColorArray.FastCopyRepeat(bufferedPixels);

                this.DrawAllCellsIntoBuffer(bufferedPixels, sizeOfColor);

                Int32Rect rect = new Int32Rect(0, 0, this.Bitmap.PixelWidth, this.Bitmap.PixelHeight);
                // The stride is one row in bytes, PixelWidth × 4, and the rectangle covers the
                // full bitmap.
                this.Bitmap.WritePixels(rect, bufferedPixels, this.Bitmap.PixelWidth * sizeOfColor, 0);
            }
        }

        /// <summary>
        /// Paints cells and selection frames into the caller's buffer in three passes. First every
        /// cell gets its own color and, when selected, its frame. Then frames go around selected
        /// rows, and last around selected columns, so column frames cover row frames where they
        /// cross.
        /// </summary>
        private void DrawAllCellsIntoBuffer(byte[] bufferedPixels, int sizeOfColor)
        {
            byte[] colorArray;
            byte[] pixels = null;
            int intColor, x1, x2, y1, y2, rectWidth, rectHeight, offset;
            int pixelHeight = this.Bitmap.PixelHeight, pixelWidth = this.Bitmap.PixelWidth;
            var definition = this.Definition;
            int cellBorderThickness = this.CellBorderThickness;

            int columnsCount = definition.Source.ColumnsCount, rowsCount = definition.Source.RowsCount;
            // Inner edges depend only on the index along one axis, so they are computed once per
            // column and once per row instead of once per cell, and are truncated to whole pixels.
            List<int> x1Ranges = new List<int>(columnsCount);
            List<int> x2Ranges = new List<int>(columnsCount);
            List<int> y1Ranges = new List<int>(rowsCount);
            List<int> y2Ranges = new List<int>(rowsCount);

            for (int i = 0; i < columnsCount; i++)
            {
                x1Ranges.Add((int)CalculateCellInnerStartX(i, columnsCount, pixelWidth, cellBorderThickness));
                x2Ranges.Add((int)CalculateCellInnerEndX(i, columnsCount, pixelWidth, cellBorderThickness));
            }

            for (int i = 0; i < rowsCount; i++)
            {
                y1Ranges.Add((int)CalculateCellInnerStartY(i, rowsCount, pixelHeight, cellBorderThickness));
                y2Ranges.Add((int)CalculateCellInnerEndY(i, rowsCount, pixelHeight, cellBorderThickness));
            }

            for (int rowIndex = 0; rowIndex < rowsCount; rowIndex++)
            {
                y1 = y1Ranges[rowIndex];
                y2 = y2Ranges[rowIndex];
                for (int columnIndex = 0; columnIndex < columnsCount; columnIndex++)
                {
                    x1 = x1Ranges[columnIndex];
                    x2 = x2Ranges[columnIndex];

                    // Cells squeezed out by thick borders have x1 >= x2 or y1 >= y2 and are
                    // skipped, leaving only the border color there.
                    if (y1 < y2 && x1 < x2)
                    {
                        intColor = definition.GetColor(rowIndex, columnIndex);
                        colorArray = intColor.ToColorBytesPbgra32();
                        rectWidth = x2 - x1;
                        rectHeight = y2 - y1;

                        // The scratch array is reused as long as the next rectangle needs the same
                        // number of bytes, and is reallocated when the size changes.
                        if (pixels == null
                            || pixels.Length != rectWidth * rectHeight * sizeOfColor)
                        {
                            pixels = new byte[rectWidth * rectHeight * sizeOfColor];
                        }

                        // Fill the rectangle with the required color
                        colorArray.FastCopyRepeat(pixels);

                        // Copy each row of the rectangle at once because this is faster.
                        offset = y1 * pixelWidth + x1;
                        // offset counts pixels, and multiplying by 4 gives bytes. Example: x1 of
                        // 4, y1 of 36 and width 200 give pixel 7,204 and byte 28,816. Each
                        // following line of the cell starts pixelWidth pixels later.
                        for (int i = 0; i < rectHeight; i++)
                        {
                            System.Buffer.BlockCopy(pixels, 0, bufferedPixels, (offset + (i * pixelWidth)) * sizeOfColor, rectWidth * sizeOfColor);
                        }

                        // Select logic
                        if (this.Definition.IsCellSelected(rowIndex, columnIndex))
                        {
                            // The frame is drawn inside the cell's rectangle, over the color just
                            // copied. DrawSelectBorder overwrites the scratch array with the frame
                            // color, but the next cell refills it before copying.
                            this.DrawSelectBorder(x1, y1, pixelWidth, rectWidth, rectHeight, bufferedPixels, sizeOfColor, pixels);
                        }
                    }
                }
            }

            for (int rowIndex = 0; rowIndex < rowsCount; rowIndex++)
            {
                // A selected row gets one frame spanning all of its cells, from the left inner
                // edge at the border thickness to the right inner edge. The borders between its
                // cells stay unchanged inside that frame.
                if (this.Definition.IsRowSelected(rowIndex))
                {
                    y1 = y1Ranges[rowIndex];
                    y2 = y2Ranges[rowIndex];
                    rectHeight = y2 - y1;

                    // The array is sized for the full bitmap width, more than the frame needs,
                    // because DrawSelectBorder copies at most rectWidth pixels per line from it.
                    if (pixels == null ||
                        pixels.Length != pixelWidth * rectHeight * sizeOfColor)
                    {
                        pixels = new byte[pixelWidth * rectHeight * sizeOfColor];
                    }

                    this.DrawSelectBorder(this.cellBorderThicknessCache, y1, pixelWidth, pixelWidth - (2 * this.cellBorderThicknessCache), rectHeight, bufferedPixels, sizeOfColor, pixels);
                }
            }

            for (int columnIndex = 0; columnIndex < columnsCount; columnIndex++)
            {
                // A selected column gets one frame from the top inner edge to the bottom inner
                // edge, spanning all rows.
                if (this.Definition.IsColumnSelected(columnIndex))
                {
                    x1 = x1Ranges[columnIndex];
                    x2 = x2Ranges[columnIndex];
                    rectWidth = x2 - x1;

                    if (pixels == null ||
                        pixels.Length != rectWidth * pixelHeight * sizeOfColor)
                    {
                        pixels = new byte[rectWidth * pixelHeight * sizeOfColor];
                    }

                    this.DrawSelectBorder(x1, this.cellBorderThicknessCache, pixelWidth, rectWidth, pixelHeight - (2 * this.cellBorderThicknessCache), bufferedPixels, sizeOfColor, pixels);
                }
            }
        }

        private void DrawSelectBorder(int x1, int y1, int bitmapWidth, int rectWidth, int rectHeight, byte[] bufferedPixels, int sizeOfColor, byte[] pixels)
        {
            byte[] colorArray = this.selectedCellBorderColorInt.ToColorBytesPbgra32();
            // pixels must hold at least rectWidth × 4 bytes. Only its start is copied, so the
            // larger arrays passed for rows and columns also work.
            colorArray.FastCopyRepeat(pixels);

            int selectedThickness1 = Math.Min(this.selectedCellBorderThicknessCache, rectWidth);
            int selectedThickness2 = Math.Min(this.selectedCellBorderThicknessCache, rectHeight);
            int offset = y1 * bitmapWidth + x1;

            for (int i = selectedThickness1; i < rectHeight - selectedThickness1; i++)
            {
                System.Buffer.BlockCopy(pixels, 0, bufferedPixels, (offset + (i * bitmapWidth)) * sizeOfColor, selectedThickness1 * sizeOfColor);
                System.Buffer.BlockCopy(pixels, 0, bufferedPixels, (offset + (i * bitmapWidth) + (rectWidth - selectedThickness1)) * sizeOfColor, selectedThickness1 * sizeOfColor);
            }

            for (int i = 0; i < rectHeight; i++)
            {
                if (i < selectedThickness1 || i >= rectHeight - selectedThickness2)
                {
                    System.Buffer.BlockCopy(pixels, 0, bufferedPixels, (offset + (i * bitmapWidth)) * sizeOfColor, rectWidth * sizeOfColor);
                }
            }
        }

        /// <summary>
        /// Repaints one cell directly in the bitmap with its plain color, covering the whole inner
        /// rectangle along with any hover frame drawn there. It restores an unselected cell when
        /// the pointer leaves it.
        /// </summary>
        private void RedrawCell(int rowIndex, int columnIndex, int intColor)
        {
            int y1 = (int)CalculateCellInnerStartY(rowIndex, this.Definition.RowsCount, this.Bitmap.PixelHeight, this.CellBorderThickness);
            int y2 = (int)CalculateCellInnerEndY(rowIndex, this.Definition.RowsCount, this.Bitmap.PixelHeight, this.CellBorderThickness);
            int x1 = (int)CalculateCellInnerStartX(columnIndex, this.Definition.ColumnsCount, this.Bitmap.PixelWidth, this.CellBorderThickness);
            int x2 = (int)CalculateCellInnerEndX(columnIndex, this.Definition.ColumnsCount, this.Bitmap.PixelWidth, this.CellBorderThickness);

            if (y1 < y2 && x1 < x2)
            {
                this.Bitmap.DrawFilledRectangle(x1, y1, x2, y2, intColor);
            }
        }

        /// <summary>
        /// Draws a hover frame by filling the inner rectangle with the hovered border color, then
        /// filling the area inset by the hovered thickness with the cell color. Example: an inner
        /// span of 4–32 with thickness 3 leaves the cell color on 7–29. With thickness 0, only the
        /// cell color is drawn.
        /// </summary>
        private void DrawHoveredCell(int rowIndex, int columnIndex, int intColor)
        {
            int y1 = (int)CalculateCellInnerStartY(rowIndex, this.Definition.RowsCount, this.Bitmap.PixelHeight, this.CellBorderThickness);
            int y2 = (int)CalculateCellInnerEndY(rowIndex, this.Definition.RowsCount, this.Bitmap.PixelHeight, this.CellBorderThickness);
            int x1 = (int)CalculateCellInnerStartX(columnIndex, this.Definition.ColumnsCount, this.Bitmap.PixelWidth, this.CellBorderThickness);
            int x2 = (int)CalculateCellInnerEndX(columnIndex, this.Definition.ColumnsCount, this.Bitmap.PixelWidth, this.CellBorderThickness);

            if (this.HoveredCellBorderThickness != 0 && y1 < y2 && x1 < x2)
            {
                this.Bitmap.DrawFilledRectangle(x1, y1, x2, y2, this.hoveredCellBorderColorInt);
            }

            x1 += this.HoveredCellBorderThickness;
            y1 += this.HoveredCellBorderThickness;
            x2 -= this.HoveredCellBorderThickness;
            y2 -= this.HoveredCellBorderThickness;
            // When the inset leaves no area, the frame color covers the whole cell.
            bool valid = true;
            if (x1 >= x2 || y1 >= y2)
            {
                valid = false;
            }
            if (valid && y1 < y2 && x1 < x2)
            {
                this.Bitmap.DrawFilledRectangle(x1, y1, x2, y2, intColor);
            }
        }

        /// <summary>
        /// Repaints a selected cell with its selection frame and without a hover frame, using the
        /// same color and thickness as the full redraw. This restores a selected cell after the
        /// pointer leaves it.
        /// </summary>
        private void DrawSelectedCell(int rowIndex, int columnIndex, int intColor)
        {
            int y1 = (int)CalculateCellInnerStartY(rowIndex, this.Definition.RowsCount, this.Bitmap.PixelHeight, this.CellBorderThickness);
            int y2 = (int)CalculateCellInnerEndY(rowIndex, this.Definition.RowsCount, this.Bitmap.PixelHeight, this.CellBorderThickness);
            int x1 = (int)CalculateCellInnerStartX(columnIndex, this.Definition.ColumnsCount, this.Bitmap.PixelWidth, this.CellBorderThickness);
            int x2 = (int)CalculateCellInnerEndX(columnIndex, this.Definition.ColumnsCount, this.Bitmap.PixelWidth, this.CellBorderThickness);

            if (this.selectedCellBorderThicknessCache != 0 && y1 < y2 && x1 < x2)
            {
                this.Bitmap.DrawFilledRectangle(x1, y1, x2, y2, this.selectedCellBorderColorInt);
            }

            x1 += this.selectedCellBorderThicknessCache;
            y1 += this.selectedCellBorderThicknessCache;
            x2 -= this.selectedCellBorderThicknessCache;
            y2 -= this.selectedCellBorderThicknessCache;
            bool valid = true;
            if (x1 >= x2 || y1 >= y2)
            {
                valid = false;
            }
            if (valid && y1 < y2 && x1 < x2)
            {
                this.Bitmap.DrawFilledRectangle(x1, y1, x2, y2, intColor);
            }
        }

        /// <summary>
        /// Nests three layers: the selected frame, a hover frame inside it, and the cell color
        /// inside both. Example: an inner span of 4–32 with selected thickness 2 and hovered
        /// thickness 3 gives the selected color on 4–6, the hovered color on 6–9 and the cell color
        /// on 9–27 along each axis.
        /// </summary>
        private void DrawHoveredSelectedCell(int rowIndex, int columnIndex, int intColor)
        {
            // The border
            int y1 = (int)CalculateCellInnerStartY(rowIndex, this.Definition.RowsCount, this.Bitmap.PixelHeight, this.CellBorderThickness);
            int y2 = (int)CalculateCellInnerEndY(rowIndex, this.Definition.RowsCount, this.Bitmap.PixelHeight, this.CellBorderThickness);
            int x1 = (int)CalculateCellInnerStartX(columnIndex, this.Definition.ColumnsCount, this.Bitmap.PixelWidth, this.CellBorderThickness);
            int x2 = (int)CalculateCellInnerEndX(columnIndex, this.Definition.ColumnsCount, this.Bitmap.PixelWidth, this.CellBorderThickness);

            if (this.selectedCellBorderThicknessCache != 0 && y1 < y2 && x1 < x2)
            {
                this.Bitmap.DrawFilledRectangle(x1, y1, x2, y2, this.selectedCellBorderColorInt);
            }

            x1 += this.selectedCellBorderThicknessCache;
            y1 += this.selectedCellBorderThicknessCache;
            x2 -= this.selectedCellBorderThicknessCache;
            y2 -= this.selectedCellBorderThicknessCache;
            // valid carries over, so once the selected frame fills the cell, neither the hover
            // frame nor the cell color is drawn.
            bool valid = true;
            if (x1 >= x2 || y1 >= y2)
            {
                valid = false;
            }
            if (valid && y1 < y2 && x1 < x2)
            {
                this.Bitmap.DrawFilledRectangle(x1, y1, x2, y2, this.hoveredCellBorderColorInt);
            }

            // The cell
            x1 += this.HoveredCellBorderThickness;
            y1 += this.HoveredCellBorderThickness;
            x2 -= this.HoveredCellBorderThickness;
            y2 -= this.HoveredCellBorderThickness;

            if (x1 >= x2 || y1 >= y2)
            {
                valid = false;
            }
            if (valid && y1 < y2 && x1 < x2)
            {
                this.Bitmap.DrawFilledRectangle(x1, y1, x2, y2, intColor);
            }
        }

        /// <summary>
        /// A row's selection frame runs along the top and bottom of every cell in the row but has
        /// sides only at the row's two ends. The hover frame is therefore always inset from top and
        /// bottom, and from the left or right only in the first or last column, which keeps the row
        /// frame visible around the hovered cell.
        /// </summary>
        private void DrawHoveredCellInSelectedRow(int rowIndex, int columnIndex, int intColor)
        {
            int y1 = (int)CalculateCellInnerStartY(rowIndex, this.Definition.RowsCount, this.Bitmap.PixelHeight, this.CellBorderThickness);
            int y2 = (int)CalculateCellInnerEndY(rowIndex, this.Definition.RowsCount, this.Bitmap.PixelHeight, this.CellBorderThickness);
            int x1 = (int)CalculateCellInnerStartX(columnIndex, this.Definition.ColumnsCount, this.Bitmap.PixelWidth, this.CellBorderThickness);
            int x2 = (int)CalculateCellInnerEndX(columnIndex, this.Definition.ColumnsCount, this.Bitmap.PixelWidth, this.CellBorderThickness);

            x1 += columnIndex == 0 ? this.selectedCellBorderThicknessCache : 0;
            y1 += this.selectedCellBorderThicknessCache;
            x2 -= columnIndex == this.Definition.ColumnsCount - 1 ? this.selectedCellBorderThicknessCache : 0;
            y2 -= this.selectedCellBorderThicknessCache;

            if (this.HoveredCellBorderThickness != 0 && y1 < y2 && x1 < x2)
            {
                this.Bitmap.DrawFilledRectangle(x1, y1, x2, y2, this.hoveredCellBorderColorInt);
            }

            x1 += this.HoveredCellBorderThickness;
            y1 += this.HoveredCellBorderThickness;
            x2 -= this.HoveredCellBorderThickness;
            y2 -= this.HoveredCellBorderThickness;

            bool valid = true;
            if (x1 >= x2 || y1 >= y2)
            {
                valid = false;
            }
            if (valid && y1 < y2 && x1 < x2)
            {
                this.Bitmap.DrawFilledRectangle(x1, y1, x2, y2, intColor);
            }
        }

        /// <summary>
        /// Same as the row case turned sideways: always inset from left and right, and from the top
        /// or bottom only in the first or last row.
        /// </summary>
        private void DrawHoveredCellInSelectedColumn(int rowIndex, int columnIndex, int intColor)
        {
            int y1 = (int)CalculateCellInnerStartY(rowIndex, this.Definition.RowsCount, this.Bitmap.PixelHeight, this.CellBorderThickness);
            int y2 = (int)CalculateCellInnerEndY(rowIndex, this.Definition.RowsCount, this.Bitmap.PixelHeight, this.CellBorderThickness);
            int x1 = (int)CalculateCellInnerStartX(columnIndex, this.Definition.ColumnsCount, this.Bitmap.PixelWidth, this.CellBorderThickness);
            int x2 = (int)CalculateCellInnerEndX(columnIndex, this.Definition.ColumnsCount, this.Bitmap.PixelWidth, this.CellBorderThickness);

            x1 += this.selectedCellBorderThicknessCache;
            y1 += rowIndex == 0 ? this.selectedCellBorderThicknessCache : 0;
            x2 -= this.selectedCellBorderThicknessCache;
            y2 -= rowIndex == this.Definition.RowsCount - 1 ? this.selectedCellBorderThicknessCache : 0;

            if (this.HoveredCellBorderThickness != 0 && y1 < y2 && x1 < x2)
            {
                this.Bitmap.DrawFilledRectangle(x1, y1, x2, y2, this.hoveredCellBorderColorInt);
            }

            x1 += this.HoveredCellBorderThickness;
            y1 += this.HoveredCellBorderThickness;
            x2 -= this.HoveredCellBorderThickness;
            y2 -= this.HoveredCellBorderThickness;

            bool valid = true;
            if (x1 >= x2 || y1 >= y2)
            {
                valid = false;
            }
            if (valid && y1 < y2 && x1 < x2)
            {
                this.Bitmap.DrawFilledRectangle(x1, y1, x2, y2, intColor);
            }
        }

        /// <summary>
        /// Moves the event subscriptions from the old definition to the new one, so changes in a
        /// replaced definition no longer repaint this grid, and then repaints. definitionCache is
        /// set before subscribing because the code below reads the new definition through the
        /// getter.
        /// </summary>
        private void OnDefinitionChanged(HeatMapDefinition oldDefinition, HeatMapDefinition newDefinition)
        {
            if (oldDefinition != null)
            {
                oldDefinition.ColorChanged -= this.Definition_ColorChanged;
                oldDefinition.RowsChanging -= this.Definition_RowsChanging;
                oldDefinition.RowsChanged -= this.Definition_RowsChanged;
                oldDefinition.ColumnsChanging -= this.Definition_ColumnsChanging;
                oldDefinition.ColumnsChanged -= this.Definition_ColumnsChanged;
                oldDefinition.Resetting -= this.Definition_Resetting;
                oldDefinition.Reset -= this.Definition_Reset;
                oldDefinition.SelectedItemsChanged -= this.Definition_SelectedItemsChanged;
            }

            // The hovered indices may not exist in the new definition, so the hover is cleared.
            this.HoveredCellDataPoint = null;

            this.definitionCache = newDefinition;

            if (this.Definition != null)
            {
                this.Definition.ColorChanged += this.Definition_ColorChanged;
                this.Definition.RowsChanging += this.Definition_RowsChanging;
                this.Definition.RowsChanged += this.Definition_RowsChanged;
                this.Definition.ColumnsChanging += this.Definition_ColumnsChanging;
                this.Definition.ColumnsChanged += this.Definition_ColumnsChanged;
                this.Definition.Resetting += this.Definition_Resetting;
                this.Definition.Reset += this.Definition_Reset;
                this.Definition.SelectedItemsChanged += this.Definition_SelectedItemsChanged;
            }

            // Runs for a null definition too; RedrawAllCells then returns without drawing.
            this.RedrawAllCellsAndInvalidate();
        }

        /// <summary>
        /// Only performs the full redraw; writing the pixels is what updates the visible bitmap.
        /// </summary>
        private void RedrawAllCellsAndInvalidate()
        {
            this.RedrawAllCells();
        }

        /// <summary>
        /// Binds the tooltip's placement properties to the matching properties of the settings
        /// object. With no settings, the local values are cleared and the tooltip's own defaults
        /// apply.
        /// </summary>
        private void OnToolTipSettingsChanged()
        {
            if (this.ToolTipSettings != null)
            {
                this.toolTip.SetBinding(RadToolTip.PlacementProperty, new Binding("Placement") { Source = this.ToolTipSettings });
                this.toolTip.SetBinding(RadToolTip.PlacementRectangleProperty, new Binding("PlacementRectangle") { Source = this.ToolTipSettings });
                this.toolTip.SetBinding(RadToolTip.PlacementTargetProperty, new Binding("PlacementTarget") { Source = this.ToolTipSettings });
                this.toolTip.SetBinding(RadToolTip.HorizontalOffsetProperty, new Binding("HorizontalOffset") { Source = this.ToolTipSettings });
                this.toolTip.SetBinding(RadToolTip.VerticalOffsetProperty, new Binding("VerticalOffset") { Source = this.ToolTipSettings });
            }
            else
            {
                this.toolTip.ClearValue(RadToolTip.PlacementProperty);
                this.toolTip.ClearValue(RadToolTip.PlacementRectangleProperty);
                this.toolTip.ClearValue(RadToolTip.PlacementTargetProperty);
                this.toolTip.ClearValue(RadToolTip.HorizontalOffsetProperty);
                this.toolTip.ClearValue(RadToolTip.VerticalOffsetProperty);
            }
        }

        /// <summary>
        /// Resetting and the row and column changing events clear the hover before the data
        /// changes, because the stored indices may not exist afterwards. The matching completed
        /// events repaint the grid.
        /// </summary>
        private void Definition_Resetting(object sender, EventArgs e)
        {
            this.HoveredCellDataPoint = null;
        }

        private void Definition_Reset(object sender, EventArgs e)
        {
            this.RedrawAllCellsAndInvalidate();
        }

        // Event handler for the Definition's RowsChanging event.
        private void Definition_RowsChanging(object sender, EventArgs e)
        {
            this.HoveredCellDataPoint = null;
        }

        // Event handler for the Definition's RowsChanged event.
        private void Definition_RowsChanged(object sender, TableChangedEventArgs e)
        {
            this.RedrawAllCellsAndInvalidate();
        }

        // Event handler for the Definition's ColumnsChanging event.
        private void Definition_ColumnsChanging(object sender, EventArgs e)
        {
            this.HoveredCellDataPoint = null;
        }

        // Event handler for the Definition's ColumnsChanged event.
        private void Definition_ColumnsChanged(object sender, TableChangedEventArgs e)
        {
            this.RedrawAllCellsAndInvalidate();
        }

        // Event handler for the Definition's ColorChanged event.
        private void Definition_ColorChanged(object sender, ColorChangedEventArgs e)
        {
            this.RedrawAllCellsAndInvalidate();
        }

        /// <summary>
        /// A full redraw paints selection frames but no hover, so the hovered cell is drawn again
        /// with the variant that matches its new selection state. The checks run in the same order
        /// as in UpdateMouseOverCell: cell, then row, then column.
        /// </summary>
        private void Definition_SelectedItemsChanged(object sender, EventArgs e)
        {
            if (this.Bitmap != null)
            {
                this.RedrawAllCells();

                var oldCell = this.HoveredCellDataPoint;
                if (oldCell != null)
                {
                    int colorOfCell = this.Definition.GetColor(oldCell.RowIndex, oldCell.ColumnIndex);

                    if (this.Definition.IsCellSelected(oldCell.RowIndex, oldCell.ColumnIndex))
                    {
                        this.DrawHoveredSelectedCell(oldCell.RowIndex, oldCell.ColumnIndex, colorOfCell);
                    }
                    else if (this.Definition.IsRowSelected(oldCell.RowIndex))
                    {
                        this.DrawHoveredCellInSelectedRow(oldCell.RowIndex, oldCell.ColumnIndex, colorOfCell);
                    }
                    else if (this.Definition.IsColumnSelected(oldCell.ColumnIndex))
                    {
                        this.DrawHoveredCellInSelectedColumn(oldCell.RowIndex, oldCell.ColumnIndex, colorOfCell);
                    }
                    else
                    {
                        this.DrawHoveredCell(oldCell.RowIndex, oldCell.ColumnIndex, colorOfCell);
                    }
                }
            }
        }
        /// <summary>
        /// Moves the hover from the stored cell to the given indices, where negative indices mean
        /// no cell. Nothing happens when the cell is unchanged, or when there was no hover and none
        /// is requested.
        /// </summary>
        private void UpdateMouseOverCell(int rowIndex, int columnIndex)
        {
            HeatMapCellDataPoint newCell = null;
            var oldCell = this.HoveredCellDataPoint;

            bool shouldUpdate = false;
            if (oldCell == null)
            {
                if (rowIndex >= 0 && columnIndex >= 0)
                {
                    shouldUpdate = true;
                }
            }
            else
            {
                if (rowIndex != oldCell.RowIndex || columnIndex != oldCell.ColumnIndex)
                {
                    shouldUpdate = true;
                }
            }

            if (shouldUpdate)
            {
                if (rowIndex >= 0 && columnIndex >= 0)
                {
                    // The data point captures the color, value and data item at the time the cell
                    // is hovered.
                    var color = this.Definition.GetColor(rowIndex, columnIndex).ToColor();
                    var cellValue = this.Definition.GetValue(rowIndex, columnIndex);
                    var dataItem = this.Definition.GetDataItem(rowIndex, columnIndex);

                    newCell = new HeatMapCellDataPoint(rowIndex, columnIndex, cellValue, color, dataItem);
                }

                // The old cell is restored before the new one is drawn, since restoring can
                // repaint the whole grid and would wipe a hover frame drawn earlier.
                if (oldCell != null)
                {
                    if (this.Definition.IsCellSelected(oldCell.RowIndex, oldCell.ColumnIndex))
                    {
                        this.DrawSelectedCell(oldCell.RowIndex, oldCell.ColumnIndex, this.Definition.GetColor(oldCell.RowIndex, oldCell.ColumnIndex));
                    }
                    else if (this.Definition.IsRowSelected(oldCell.RowIndex) || this.Definition.IsColumnSelected(oldCell.ColumnIndex))
                    {
                        // A row or column frame extends beyond the old cell, so restoring only
                        // that cell would cut the frame; the whole grid is repainted instead.
                        this.RedrawAllCells();
                    }
                    else
                    {
                        this.RedrawCell(oldCell.RowIndex, oldCell.ColumnIndex, this.Definition.GetColor(oldCell.RowIndex, oldCell.ColumnIndex));
                    }
                }

                if (newCell != null)
                {
                    int colorOfCell = this.Definition.GetColor(rowIndex, columnIndex);

                    if (this.Definition.IsCellSelected(rowIndex, columnIndex))
                    {
                        this.DrawHoveredSelectedCell(newCell.RowIndex, newCell.ColumnIndex, colorOfCell);
                    }
                    else if (this.Definition.IsRowSelected(newCell.RowIndex))
                    {
                        this.DrawHoveredCellInSelectedRow(newCell.RowIndex, newCell.ColumnIndex, colorOfCell);
                    }
                    else if (this.Definition.IsColumnSelected(newCell.ColumnIndex))
                    {
                        this.DrawHoveredCellInSelectedColumn(newCell.RowIndex, newCell.ColumnIndex, colorOfCell);
                    }
                    else
                    {
                        this.DrawHoveredCell(newCell.RowIndex, newCell.ColumnIndex, colorOfCell);
                    }
                }

                // Stored only after drawing, and UpdateToolTip reads it to build the content.
                this.HoveredCellDataPoint = newCell;
                this.UpdateToolTip();
            }
        }

        private void UpdateToolTip()
        {
            // The current tooltip is closed and both timers are stopped first, so a pending show
            // for the previous cell cannot open. The shower timer restarts only when tooltips are
            // on and a cell is hovered.
            this.HideToolTipAndStopTimers();

            if (this.ShowToolTips && this.HoveredCellDataPoint != null)
            {
                var settings = this.ToolTipSettings;
                // A custom template receives the data point itself; otherwise the content is the
                // value as formatted text.
                if (settings != null && settings.ToolTipTemplate != null)
                {
                    this.toolTip.Content = this.HoveredCellDataPoint;
                }
                else
                {
                    this.toolTip.Content = this.GetFormattedToolTipString();
                }

                this.UpdateToolTipTemplate();
                this.ShowToolTipAndStartTimer();
            }
        }

        private void UpdateToolTipTemplate()
        {
            var settings = this.ToolTipSettings;
            // The template changes only when it differs from the settings. With no settings at
            // all, the current template is kept.
            if (settings != null && settings.ToolTipTemplate != this.toolTip.ContentTemplate)
            {
                if (settings.ToolTipTemplate != null)
                {
                    this.toolTip.ContentTemplate = settings.ToolTipTemplate;
                }
                else
                {
                    this.toolTip.ClearValue(ContentControl.ContentTemplateProperty);
                }
            }
        }

        private void ShowToolTipAndStartTimer()
        {
            // The delay in milliseconds is InitialShowDelay from the settings, or the default when
            // no settings exist, replaced by 200 once the pointer has entered the tooltip.
            int interval = (this.ToolTipSettings != null) ? this.ToolTipSettings.InitialShowDelay : HeatMapToolTipSettings.DefaultInitialShowDelay;

            if (this.mouseEnteredToolTip)
            {
                interval = 200;
            }

            this.toolTipShowerTimer.Interval = TimeSpan.FromMilliseconds(interval);
            this.toolTipShowerTimer.Start();
        }

        private void HideToolTipAndStopTimers()
        {
            this.toolTipShowerTimer.Stop();
            this.toolTipHiderTimer.Stop();
            this.toolTip.IsOpen = false;
        }

        private object GetFormattedToolTipString()
        {
            string format = null;
            if (this.ToolTipSettings != null)
            {
                format = this.ToolTipSettings.ToolTipFormat;
            }

            // Builds a composite format around the settings' format and uses the current thread
            // culture. Example: a format of N2 gives {0:N2}, so 3.14159 shows as 3.14 under en-US.
            string toolTipString = string.Format(Thread.CurrentThread.CurrentCulture, "{0:" + format + "}", this.HoveredCellDataPoint.Value);
            return toolTipString;
        }

        private void ToolTipShowerTimer_Tick(object sender, EventArgs e)
        {
            // The shower is stopped first so it fires once per show. The hider then starts with
            // ShowDuration, or with the default when no settings exist.
            this.toolTipShowerTimer.Stop();
            this.toolTip.IsOpen = true;
            int duration = (this.ToolTipSettings != null) ? this.ToolTipSettings.ShowDuration : HeatMapToolTipSettings.DefaultShowDuration;

            this.toolTipHiderTimer.Interval = TimeSpan.FromMilliseconds(duration);
            this.toolTipHiderTimer.Start();
        }

        private void ToolTipHiderTimer_Tick(object sender, EventArgs e)
        {
            this.HideToolTipAndStopTimers();
        }

        /// <summary>
        /// Creates a new instance of the <see cref="WriteableBitmap"/> class.
        /// </summary>
        private WriteableBitmap CreateNewBitmap(int width, int height)
        {
            // The DPI comes from the device transform's scale: at 150% scaling M11 is 1.5, so dpiX
            // becomes 144. While the control is not connected, the DPI stays 0 and the lookup is
            // repeated on the next creation.
            if (this.presentationSource == null)
            {
                this.presentationSource = PresentationSource.FromVisual(this);
            }
            double dpiX = 0;
            double dpiY = 0;
            if (this.presentationSource != null)
            {
                dpiX = 96 * this.presentationSource.CompositionTarget.TransformToDevice.M11;
                dpiY = 96 * this.presentationSource.CompositionTarget.TransformToDevice.M22;
            }

            // Pbgra32 matches the 4-byte-per-pixel buffers that RedrawAllCells builds.
            return new WriteableBitmap(width, height, dpiX, dpiY, PixelFormats.Pbgra32, null);
        }

        private void ToolTip_MouseEnter(object sender, MouseEventArgs e)
        {
            // Read by OnMouseMove and ShowToolTipAndStartTimer, and cleared only in OnMouseMove.
            this.mouseEnteredToolTip = true;
        }
        #endregion
    }
}
