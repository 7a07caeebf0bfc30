/*
 * Draws one legend entry: a marker rectangle plus min and max text labels taken from the control
 * template, placed according to the owning legend's orientation, label location and label layout.
 * MeasureOverride reports the marker size plus the max label's height in a row or its width in a
 * column. ArrangeOverride shifts the rectangle to make room for labels on the top or left. It then
 * places the max label alone for centred layout, or both labels on the marker's edges for between
 * layout. The parent canvas sets the legend, which must be present, with the template applied,
 * before arrange.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// An item in the MapLegendCanvas.
    /// </summary>
    [TemplatePart(Name = MinLabelPartName, Type = typeof(TextBlock))]
    [TemplatePart(Name = MaxLabelPartName, Type = typeof(TextBlock))]
    [TemplatePart(Name = RectanglePartName, Type = typeof(Rectangle))]
    public class MapLegendCanvasItem : Control
    {
        /// <summary>
        /// Names of the template parts that the label and rectangle properties look up. A template
        /// must use these names, or the lookups return null.
        /// </summary>
        const string MinLabelPartName = "PART_MinLabel";
        const string MaxLabelPartName = "PART_MaxLabel";
        const string RectanglePartName = "PART_Rectangle";

        #region Dependecy Properties

        /// <summary>
        /// Gets or sets the Min text of the item
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register(
            "Min",
            typeof(string),
            typeof(MapLegendCanvasItem),
            new PropertyMetadata(null)
            );

        /// <summary>
        /// Gets or sets the Max text of the item
        /// </summary>
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
            "Max",
            typeof(string),
            typeof(MapLegendCanvasItem),
            new PropertyMetadata(null)
            );

        /// <summary>
        /// Gets or sets the MarkerHeight of the item
        /// </summary>
        public static readonly DependencyProperty MarkerHeightProperty = DependencyProperty.Register(
            "MarkerHeight",
            typeof(double),
            typeof(MapLegendCanvasItem),
            new PropertyMetadata(40d)
            );

        /// <summary>
        /// Gets or sets the MarkerWidth of the item
        /// </summary>
        public static readonly DependencyProperty MarkerWidthProperty = DependencyProperty.Register(
            "MarkerWidth",
            typeof(double),
            typeof(MapLegendCanvasItem),
            new PropertyMetadata(40d)
            );

        /// <summary>
        /// Gets or sets the radiusX of the item
        /// </summary>
        public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register(
            "RadiusX",
            typeof(double),
            typeof(MapLegendCanvasItem),
            new PropertyMetadata(0d)
            );

        /// <summary>
        /// Gets or sets the radiusY of the item
        /// </summary>
        public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register(
            "RadiusY",
            typeof(double),
            typeof(MapLegendCanvasItem),
            new PropertyMetadata(0d)
            );

        /// <summary>
        /// Gets or sets the fill of the item
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            "Fill",
            typeof(Brush),
            typeof(MapLegendCanvasItem),
            new PropertyMetadata(null)
            );

        /// <summary>
        /// Gets or sets the stroke of the item
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            "Stroke",
            typeof(Brush),
            typeof(MapLegendCanvasItem),
            new PropertyMetadata(null)
            );

        /// <summary>
        /// Gets or sets the strokeThickness of the item
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            "StrokeThickness",
            typeof(double),
            typeof(MapLegendCanvasItem),
            new PropertyMetadata()
            );

        #endregion

        #region Fields

        /// <summary>
        /// Spacing between a marker and its labels, used throughout ArrangeOverride.
        /// </summary>
        internal static readonly double TextRectGap = 2;
        /// <summary>
        /// Held weakly so an item does not keep its legend alive; Legend returns null once the
        /// legend is gone.
        /// </summary>
        WeakReference mapLegend;

        #endregion

        #region Constructor

        static MapLegendCanvasItem()
        {
            // Points the default style lookup at this type, so its own template is used instead of
            // the base Control style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MapLegendCanvasItem), new FrameworkPropertyMetadata(typeof(MapLegendCanvasItem)));
        }

        #endregion

        #region Properties

        #region Public Properties

        /// <summary>
        /// See <see cref="MapLegendCanvasItem.FillProperty"/>
        /// </summary>
        public Brush Fill
        {
            get { return (Brush)this.GetValue(MapLegendCanvasItem.FillProperty); }
            set { this.SetValue(MapLegendCanvasItem.FillProperty, value); }
        }

        /// <summary>
        /// See <see cref="MapLegendCanvasItem.MinProperty"/>
        /// </summary>
        public string Min
        {
            get { return (string)this.GetValue(MapLegendCanvasItem.MinProperty); }
            set { this.SetValue(MapLegendCanvasItem.MinProperty, value); }
        }

        /// <summary>
        /// See <see cref="MapLegendCanvasItem.MaxProperty"/>
        /// </summary>
        public string Max
        {
            get { return (string)this.GetValue(MapLegendCanvasItem.MaxProperty); }
            set { this.SetValue(MapLegendCanvasItem.MaxProperty, value); }
        }

        /// <summary>
        /// See <see cref="MapLegendCanvasItem.MarkerHeightProperty"/>
        /// </summary>
        public double MarkerHeight
        {
            get { return (double)this.GetValue(MapLegendCanvasItem.MarkerHeightProperty); }
            set { this.SetValue(MapLegendCanvasItem.MarkerHeightProperty, value); }
        }

        /// <summary>
        /// See <see cref="MapLegendCanvasItem.MarkerWidthProperty"/> 
        /// </summary>
        public double MarkerWidth
        {
            get { return (double)this.GetValue(MapLegendCanvasItem.MarkerWidthProperty); }
            set { this.SetValue(MapLegendCanvasItem.MarkerWidthProperty, value); }
        }

        /// <summary>
        /// See <see cref="MapLegendCanvasItem.RadiusXProperty"/>
        /// </summary>
        public double RadiusX
        {
            get { return (double)this.GetValue(MapLegendCanvasItem.RadiusXProperty); }
            set { this.SetValue(MapLegendCanvasItem.RadiusXProperty, value); }
        }

        /// <summary>
        /// See <see cref="MapLegendCanvasItem.RadiusYProperty"/> 
        /// </summary>
        public double RadiusY
        {
            get { return (double)this.GetValue(MapLegendCanvasItem.RadiusYProperty); }
            set { this.SetValue(MapLegendCanvasItem.RadiusYProperty, value); }
        }
        
        /// <summary>
        /// See <see cref="MapLegendCanvasItem.StrokeProperty"/>
        /// </summary>
        public Brush Stroke
        {
            get { return (Brush)this.GetValue(MapLegendCanvasItem.StrokeProperty); }
            set { this.SetValue(MapLegendCanvasItem.StrokeProperty, value); }
        }

        /// <summary>
        /// See <see cref="MapLegendCanvasItem.StrokeThicknessProperty"/>
        /// </summary>
        public double StrokeThickness
        {
            get { return (double)this.GetValue(MapLegendCanvasItem.StrokeThicknessProperty); }
            set { this.SetValue(MapLegendCanvasItem.StrokeThicknessProperty, value); }
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// In between layout, true places the max label centred on the marker's trailing edge, not
        /// half a MarkerSpacing further out in the gap before the next marker.
        /// </summary>
        internal bool IsLast { get; set; }

        internal MapLegend Legend
        {
            get
            {
                if (this.mapLegend != null && this.mapLegend.IsAlive)
                {
                    return this.mapLegend.Target as MapLegend;
                } 

                return null;
            }
            set
            {
                this.mapLegend = value != null ? new WeakReference(value) : null;
            }
        }

        /// <summary>
        /// Looked up from the applied template on every access. It is null before the template is
        /// applied or if the part is missing.
        /// </summary>
        internal TextBlock MinLabel
        {
            get { return this.GetTemplateChild(MapLegendCanvasItem.MinLabelPartName) as TextBlock; }
        }

        internal TextBlock MaxLabel
        {
            get { return this.GetTemplateChild(MapLegendCanvasItem.MaxLabelPartName) as TextBlock; }
        }

        internal Rectangle Rectangle
        {
            get { return this.GetTemplateChild(MapLegendCanvasItem.RectanglePartName) as Rectangle; }
        }

        #endregion

        #endregion

        #region OverridesProperties

        /// <summary>
        /// <see cref="System.Windows.Controls.Control.ArrangeOverride"/>
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);
            // Max label sizes come from the last measure pass; MinLabel sizes are read later and
            // only for between layout.
            double labelWidth = MaxLabel.DesiredSize.Width;
            double labelHeight = MaxLabel.DesiredSize.Height;

            // In a row with labels above, the rectangle is pushed down by the label height plus
            // the gap, for example 16 + 2 = 18. Labels below, or a column, leave it at 0.
            double textRectBottomShift = this.Legend.Orientation == Orientation.Horizontal ? this.Legend.LabelLocation == LabelLocationMode.TopLeft ? labelHeight + (TextRectGap) : 0 : 0;
            // In a column with labels on the left, the rectangle is pushed right by the legend's
            // MaxLabelSize width plus the gap; otherwise it stays at 0.
            double textRectRightShift = this.Legend.Orientation == Orientation.Horizontal ? 0 : this.Legend.LabelLocation == LabelLocationMode.TopLeft ? this.Legend.MaxLabelSize.Width + (TextRectGap) : 0;

            // Positions are stored as Canvas attached values, which take effect when the part's
            // parent panel is a Canvas.
            Canvas.SetLeft(this.Rectangle, textRectRightShift);
            Canvas.SetTop(this.Rectangle, textRectBottomShift);

            // Centred layout places only the max label; the min label is not arranged in this
            // branch.
            if (this.Legend.LabelLayout == LabelLayoutMode.Center)
            {
                // Example, a row with MarkerWidth 40, MarkerHeight 40 and a label 20 by 16: x =
                // (40 - 20) / 2 = 10, and y is 0 for labels above or 40 + 2 = 42 for labels below.
                double x = this.Legend.Orientation == Orientation.Horizontal ? (MarkerWidth - labelWidth) / 2 : this.Legend.LabelLocation == LabelLocationMode.BottomRight ? MarkerWidth + TextRectGap : 0;
                double y = this.Legend.Orientation == Orientation.Horizontal ? this.Legend.LabelLocation == LabelLocationMode.TopLeft ? 0 : MarkerHeight + TextRectGap : (MarkerHeight - labelHeight) / 2;

                // Arrange places the label now, and the Canvas values record the same point.
                MaxLabel.Arrange(new Rect(x, y, labelWidth, labelHeight));
                Canvas.SetLeft(MaxLabel, x);
                Canvas.SetTop(MaxLabel, y);
            }
            else
            {
                // In between layout the max label is centred on the marker's trailing edge, moved
                // half a spacing further unless this is the last item. Example, a row with
                // MarkerWidth 40, a 20-wide label and MarkerSpacing 10: x = 40 - 10 + 5 = 35,
                // centring the label at 45, midway into the gap. For the last item x = 30.
                double x = this.Legend.Orientation == Orientation.Horizontal ? MarkerWidth - (labelWidth / 2) + (this.IsLast ? 0 : this.Legend.MarkerSpacing * 0.5) : this.Legend.LabelLocation == LabelLocationMode.BottomRight ? MarkerWidth + TextRectGap : 0;
                double y = this.Legend.Orientation == Orientation.Horizontal ? this.Legend.LabelLocation == LabelLocationMode.TopLeft ? 0 : MarkerHeight + TextRectGap : MarkerHeight - (labelHeight / 2) + (this.IsLast ? 0 : this.Legend.MarkerSpacing * 0.5);

                MaxLabel.Arrange(new Rect(x, y, labelWidth, labelHeight));
                Canvas.SetLeft(MaxLabel, x);
                Canvas.SetTop(MaxLabel, y);

                // The min label may differ in size, so its own desired size is used.
                labelWidth = MinLabel.DesiredSize.Width;
                labelHeight = MinLabel.DesiredSize.Height;

                // The min label is centred on the leading edge, so in a row a 20-wide label starts
                // at x = -10.
                x = this.Legend.Orientation == Orientation.Horizontal ? -(labelWidth / 2) : this.Legend.LabelLocation == LabelLocationMode.BottomRight ? MarkerWidth + TextRectGap : 0;
                y = this.Legend.Orientation == Orientation.Horizontal ? this.Legend.LabelLocation == LabelLocationMode.TopLeft ? 0 : MarkerHeight + TextRectGap : -(labelHeight / 2);
                MinLabel.Arrange(new Rect(x, y, labelWidth, labelHeight));

                Canvas.SetLeft(MinLabel, x);
                Canvas.SetTop(MinLabel, y);
            }

            // The whole final size is claimed, whatever the labels' extents.
            return finalSize;
        }

        /// <summary>
        /// <see cref="System.Windows.Controls.Control.MeasureOverride"/>
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The base measure runs first so the template parts, including MaxLabel, have current
            // desired sizes.
            Size resultSize = base.MeasureOverride(availableSize);

            // Without a legend the base result is kept, since there is no orientation to size for.
            if (this.Legend != null)
            {
                resultSize = new Size();

                if (this.Legend.Orientation == Orientation.Horizontal)
                {
                    double labelHeight = MaxLabel.DesiredSize.Height;
                        // A row item is one marker wide and tall enough for the marker plus the
                        // max label, for example 40 by 40 + 16 = 56.
                        resultSize = new Size(this.MarkerWidth, this.MarkerHeight + labelHeight);
                }
                else
                {
                    double labelWidth = MaxLabel.DesiredSize.Width;
                        // A column item is wide enough for the marker plus the max label's width,
                        // and one marker tall.
                        resultSize = new Size(this.MarkerWidth + labelWidth, this.MarkerHeight);
                }
            }

            return resultSize;
        }

        /// <summary>
        /// <see cref="System.Windows.FrameworkElement.Initialized"/>
        /// </summary>
        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Also sets the default style key through StyleManager, passing this item's type.
            StyleManager.SetDefaultStyleKey(this, typeof(MapLegendCanvasItem));
        }

        #endregion
    }
}
