/*
 * Abstract gauge scale built on ItemsControl that hosts indicators, ranges and custom items and
 * places each one on the scale panel. During measure, items are sized from their relative width
 * and height against a cached cell size. During arrange, each item is positioned in one of two
 * ways: from relative X/Y fractions of the parent size, or from a value that the derived scale
 * maps through GetObjectPosition. The result is shifted so that a hot spot or alignment point
 * lands on the target. The cell, original and parent sizes are computed together by
 * CalculateCellSize and cached until the control's size changes. Collection change handlers push
 * custom items and ranges into Items, track them and pass templates down, while a nested template
 * selector picks a template per item type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.Gauge
{
    using System.Windows.Data;

    public abstract class ScaleBase : ItemsControl, IThemable
    {
        /// <summary>
        /// Identifies the <see cref="CustomItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomItemsProperty = DependencyProperty.Register("CustomItems", typeof(GaugeCustomItemCollection), typeof(ScaleBase), new PropertyMetadata(null, CustomItemsPropertyChangedHandler));

        /// <summary>
        /// Identifies the <see cref="CustomItemTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomItemTemplateProperty = DependencyProperty.Register("CustomItemTemplate", typeof(DataTemplate), typeof(ScaleBase), new PropertyMetadata(null, CustomItemTemplatePropertyChangedHandler));

        /// <summary>
        /// Identifies the <see cref="CustomItemTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomItemTemplateSelectorProperty = DependencyProperty.Register("CustomItemTemplateSelector", typeof(DataTemplateSelector), typeof(ScaleBase), new PropertyMetadata(null, CustomItemTemplatePropertyChangedHandler));

        /// <summary>
        /// Identifies the <see cref="Max"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(double), typeof(ScaleBase), new PropertyMetadata(100.0, MaxPropertyChangedHandler));

        /// <summary>
        /// Identifies the <see cref="Min"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(double), typeof(ScaleBase), new PropertyMetadata(0.0, MinPropertyChangedHandler));

        /// <summary>
        /// Identifies the <see cref="Multiplier"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MultiplierProperty = DependencyProperty.Register("Multiplier", typeof(double), typeof(ScaleBase), new PropertyMetadata(1.0, MultiplierPropertyChangedHandler));

        /// <summary>
        /// Identifies the <see cref="Ranges"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangesProperty = DependencyProperty.Register("Ranges", typeof(GaugeRangeCollection), typeof(ScaleBase), new PropertyMetadata(null, RangesPropertyChangedHandler));

        /// <summary>
        /// Identifies the <see cref="RangeTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeTemplateProperty = DependencyProperty.Register("RangeTemplate", typeof(DataTemplate), typeof(ScaleBase), new PropertyMetadata(null));

        /// <summary>
        /// Z order given to the default indicator group so it is drawn above item containers that
        /// keep a lower z index.
        /// </summary>
        private const int IndicatorGroupZIndex = 400;
        private const string ItemsPanelName = "PART_ScalePanel";

        /// <summary>
        /// Size of the whole area that indicator groups and path items are arranged into; only
        /// CalculateCellSize writes it, so the lazy getters below trigger that calculation first.
        /// </summary>
        private Size originalSize = Size.Empty;
        /// <summary>
        /// Size that relative X/Y fractions are multiplied by in PositionObject; written together
        /// with cellSize by CalculateCellSize.
        /// </summary>
        private Size parentSize = Size.Empty;
        /// <summary>
        /// Cached cell size before CellSizeMultiplier is applied; Size.Empty means "not computed
        /// yet", which is why every lazy getter tests IsEmpty and InvalidateCellSize resets it to
        /// Empty.
        /// </summary>
        private Size cellSize = Size.Empty;

        /// <summary>
        /// Custom items that this scale inserted into Items, kept so they can be removed again
        /// without touching indicator groups, ranges or other items that share the same Items
        /// collection.
        /// </summary>
        private List<DependencyObject> addedCustomItems;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScaleBase"/> class.
        /// </summary>
        protected ScaleBase()
        {
            // The selector keeps a reference to this scale and reads its templates at selection
            // time, so later template changes are seen without replacing the selector.
            this.ItemTemplateSelector = new ScaleObjectTemplateSelector(this);

            // The range group must exist and be owned before RangesProperty is set below, because
            // setting it runs RangesPropertyChangedHandler, which writes the collection into
            // DefaultRangeGroup.
            this.DefaultRangeGroup = new GaugeRangeGroup();
            ScaleObject.SetOwner(this.DefaultRangeGroup, this);
            // A fresh collection per instance is set here instead of a metadata default, since a
            // reference-type default in property metadata would be one object shared by every
            // scale.
            this.SetValue(RangesProperty, new GaugeRangeCollection());

            // Setting the collection runs CustomItemsPropertyChangedHandler, which subscribes to
            // it and creates addedCustomItems; PrepareCustomItem relies on that list being
            // non-null.
            this.SetValue(CustomItemsProperty, new GaugeCustomItemCollection());

            this.DefaultIndicatorGroup = new IndicatorGroup();
            // The high z index keeps indicators above other scale content that has a lower z
            // index.
            Panel.SetZIndex(this.DefaultIndicatorGroup, ScaleBase.IndicatorGroupZIndex);
            ScaleObject.SetOwner(this.DefaultIndicatorGroup, this);
            // Indicators share the scale's default range group, and the group becomes the first
            // entry in Items; the Indicators property exposes its Children.
            this.DefaultIndicatorGroup.Ranges = this.DefaultRangeGroup;
            this.Items.Add(this.DefaultIndicatorGroup);

            // A 1x1 multiplier makes CellSize equal to the computed cell until internal code
            // scales it.
            this.CellSizeMultiplier = new Size(1, 1);

            // Any size change clears the cached cell so the next CellSize, OriginalSize or
            // ParentSize read recomputes all three sizes.
            this.SizeChanged += this.ScaleBase_SizeChanged;
        }

        /// <summary>
        /// Gets the size of the single element from the grid that surrounds the whole scale.
        /// </summary>
        /// <value>The size of the cell.</value>
        public Size CellSize
        {
            get
            {
                // Computed lazily on first read; if the calculation still yields Size.Empty (no
                // parent yet, or a zero size), every later read tries again.
                if (this.cellSize.IsEmpty)
                {
                    this.cellSize = this.CalculateCellSize();
                }
                if (!this.cellSize.IsEmpty)
                {
                    // The cached cell is scaled per axis, e.g. a 50x50 cell with multiplier (2, 1)
                    // returns 100x50.
                    return new Size(this.cellSize.Width * this.CellSizeMultiplier.Width, this.cellSize.Height * this.CellSizeMultiplier.Height);
                }
                return this.cellSize;
            }
        }

        /// <summary>
        /// Gets or sets the GaugeCustomItemCollection that holds all CustomItems for the scale.
        /// </summary>
        /// <value>The custom items.</value>
        public GaugeCustomItemCollection CustomItems
        {
            get
            {
                return (GaugeCustomItemCollection)this.GetValue(CustomItemsProperty);
            }
            set
            {
                this.SetValue(CustomItemsProperty, value);
            }
        }

        /// <summary>
        /// Allows you to define a template for CustomItem objects.
        /// </summary>
        /// <value>The custom item template.</value>
        public DataTemplate CustomItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(CustomItemTemplateProperty);
            }
            set
            {
                this.SetValue(CustomItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// ‬Gets or sets the TemplateSelector for the CustomItems.
        /// </summary>
        /// <value>The custom item template selector.</value>
        public DataTemplateSelector CustomItemTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(CustomItemTemplateSelectorProperty);
            }
            set
            {
                this.SetValue(CustomItemTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Gets the children of the indicators.
        /// </summary>
        /// <value>The indicators.</value>
        public UIElementCollection Indicators
        {
            get
            {
                return this.DefaultIndicatorGroup.Children;
            }
        }

        /// <summary>
        /// Gets or sets the maximum value of the scale.
        /// </summary>
        /// <value>The max.</value>
        public double Max
        {
            get
            {
                return (double)this.GetValue(MaxProperty);
            }
            set
            {
                this.SetValue(MaxProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the minimum value of the scale.
        /// </summary>
        /// <value>The min.</value>
        public double Min
        {
            get
            {
                return (double)this.GetValue(MinProperty);
            }
            set
            {
                this.SetValue(MinProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the multiplier.
        /// </summary>
        /// <value>The multiplier.</value>
        public double Multiplier
        {
            get
            {
                return (double)this.GetValue(MultiplierProperty);
            }
            set
            {
                this.SetValue(MultiplierProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the ranges.
        /// </summary>
        /// <value>The ranges.</value>
        public GaugeRangeCollection Ranges
        {
            get
            {
                return (GaugeRangeCollection)this.GetValue(RangesProperty);
            }
            set
            {
                this.SetValue(RangesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the range template.
        /// </summary>
        /// <value>The range template.</value>
        public DataTemplate RangeTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(RangeTemplateProperty);
            }
            set
            {
                this.SetValue(RangeTemplateProperty, value);
            }
        }

        internal Size CellSizeMultiplier { get; set; }

        internal Size OriginalSize
        {
            get
            {
                // originalSize is only refreshed as a side effect of CalculateCellSize, so an
                // empty cache forces that calculation before the field is returned.
                if (this.cellSize.IsEmpty)
                {
                    this.cellSize = this.CalculateCellSize();
                }
                return this.originalSize;
            }
        }

        internal Size ParentSize
        {
            get
            {
                // Same lazy trigger as OriginalSize, since parentSize is filled by the same
                // calculation.
                if (this.cellSize.IsEmpty)
                {
                    this.cellSize = this.CalculateCellSize();
                }
                return this.parentSize;
            }
        }

        internal IndicatorGroup DefaultIndicatorGroup { get; private set; }

        /// <summary>
        /// Gets or sets the default range group to which the scale ObjectRanges are inserted by default.
        /// </summary>
        /// <value>The default range group.</value>
        protected GaugeRangeGroup DefaultRangeGroup { get; private set; }

        /// <summary>
        /// When overridden in a derived class, calculates the <see cref="P:System.Windows.Point"/> for the object that should be added.
        /// </summary>
        /// <param name="element">The element for which the position should be calculated.</param>
        /// <param name="location">The location.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        /// The calculated <see cref="T:System.Windows.Point"/>.
        /// </returns>
        protected abstract Point GetObjectPosition(FrameworkElement element, ScaleObjectLocation location, GaugeMeasure offset, double value);

        /// <summary>
        /// Invoked whenever the template of the control is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // RangeTemplate has no change handler and is usually still null when the constructor
            // assigns Ranges, so a template set by style or markup is copied into the range
            // collection here, but only if that collection has no template of its own.
            if (this.Ranges != null && this.Ranges.ItemTemplate == null)
            {
                this.Ranges.ItemTemplate = this.RangeTemplate;
            }
        }

        /// <summary>
        /// Positions the object in the canvas.
        /// </summary>
        /// <param name="scaleObject">The scale object.</param>
        public void PositionObject(DependencyObject scaleObject)
        {
            // Bar indicators are skipped entirely; this method never sets their canvas position.
            if (scaleObject is BarIndicator)
            {
                return;
            }
            // Reading CellSize also refreshes parentSize when the cache is empty, and the relative
            // branch below reads the parentSize field directly.
            var cellSizeCache = this.CellSize;

            // Items get ContentPresenter containers, but ContainerFromItem returns null until a
            // container has been generated, so the object itself is used when it is already a
            // FrameworkElement.
            var element = this.ItemContainerGenerator.ContainerFromItem(scaleObject) as FrameworkElement;
            if (element == null)
            {
                element = scaleObject as FrameworkElement;
            }
            // Nothing is placed until a cell size is known and there is an element to move;
            // ScaleObjectChanged is also only raised inside this check.
            if (!(cellSizeCache.IsEmpty) && element != null)
            {
                var x = ScaleObject.GetRelativeX(scaleObject);
                var y = ScaleObject.GetRelativeY(scaleObject);
                // Relative placement wins when both RelativeX and RelativeY are set; otherwise the
                // object is placed by its value along the scale.
                if (!double.IsNaN(x) && !double.IsNaN(y))
                {
                    element.ClearValue(Canvas.LeftProperty);
                    element.ClearValue(Canvas.TopProperty);
                    var shift = ScaleBase.GetFrameworkElementShift(element);
                    // Relative fractions are scaled by the parent size and moved back by the hot
                    // spot or alignment shift, e.g. parent 200x100, x=0.5, y=0.25 and shift (20,
                    // 10) give left 80 and top 15.
                    var left = this.parentSize.Width * x - shift.X;
                    var top = this.parentSize.Height * y - shift.Y;

                    // Positions that are infinite or NaN, such as those from an infinite parent
                    // size, leave the element without Canvas.Left/Top, since these were cleared
                    // above.
                    if (!double.IsInfinity(left) && !double.IsInfinity(top) && !double.IsNaN(left) && !double.IsNaN(top))
                    {
                        var point = new Point(left, top);
                        var rect = new Rect(point, element.DesiredSize);
                        // Arrange is only called for an element that has been measured to a
                        // non-zero size; the canvas attached properties are written in either case
                        // and ArrangeOverride uses them later.
                        if (element.DesiredSize.Width != 0 && element.DesiredSize.Height != 0)
                        {
                            element.Arrange(rect);
                        }
                        Canvas.SetLeft(element, left);
                        Canvas.SetTop(element, top);
                    }
                }
                else
                {
                    // Value-based placement: location, offset and value are read from the scale
                    // object and handed to the derived scale's GetObjectPosition.
                    var location = ScaleObject.GetLocation(scaleObject);
                    var offset = ScaleObject.GetOffset(scaleObject);
                    var value = ScaleObject.GetValueFromObject(scaleObject);

                    // A NaN value means the object has no position on the scale, so its current
                    // canvas position is left as it is.
                    if (!double.IsNaN(value))
                    {
                        element.ClearValue(Canvas.LeftProperty);
                        element.ClearValue(Canvas.TopProperty);

                        // Rotation settings are copied from the data object to the container
                        // element because GetObjectPosition receives the element, not the object;
                        // they are written only when they differ so an unchanged value is not set
                        // again.
                        var rotationMode = RadialScale.GetRotationMode(scaleObject);
                        var elementRotationMode = RadialScale.GetRotationMode(element);
                        if (rotationMode != elementRotationMode)
                        {
                            RadialScale.SetRotationMode(element, rotationMode);
                        }

                        var rotateForVertical = LinearScale.GetRotateForVertical(scaleObject);
                        var rotateForVerticalElement = LinearScale.GetRotateForVertical(element);
                        if (rotateForVertical != rotateForVerticalElement)
                        {
                            LinearScale.SetRotateForVertical(element, rotateForVertical);
                        }

                        // The derived scale turns the value into a top-left point for this
                        // element, e.g. a radial scale along its arc or a linear scale along its
                        // bar.
                        var position = this.GetObjectPosition(element, location, offset, value);

                        if (!double.IsInfinity(position.X) && !double.IsInfinity(position.Y) && !double.IsNaN(position.X) && !double.IsNaN(position.Y))
                        {
                            var rect = new Rect(position, element.DesiredSize);
                            if (element.DesiredSize.Width != 0 && element.DesiredSize.Height != 0)
                            {
                                element.Arrange(rect);
                            }
                            Canvas.SetLeft(element, position.X);
                            Canvas.SetTop(element, position.Y);
                        }
                    }
                }

                // Derived scales get a chance to adjust the element after each positioning,
                // whichever branch ran.
                this.ScaleObjectChanged(element);
            }
        }

        /// <summary>
        /// Resizes the graphic indicator associated with the scale object.
        /// </summary>
        /// <param name="scaleObject">The scale object.</param>
        public void ResizeObject(DependencyObject scaleObject)
        {
            var cellSizeCache = this.CellSize;
            var element = this.ItemContainerGenerator.ContainerFromItem(scaleObject) as FrameworkElement;
            if (element == null)
            {
                element = scaleObject as FrameworkElement;
            }
            if (!(cellSizeCache.IsEmpty) && element != null)
            {
                var width = ScaleObject.GetRelativeWidth(scaleObject);
                // Auto width leaves the element's own Width untouched; otherwise an absolute
                // measure is used as pixels and a relative one as a fraction of the cell width.
                if (!width.IsAuto)
                {
                    double val = 0;
                    // The result is clamped to at least 1, e.g. relative 0.5 on a 60 wide cell
                    // gives 30, and an absolute 0.4 becomes 1.
                    val = Math.Max(1, width.IsAbsolute ? width.Value : width.Value * cellSizeCache.Width);

                    element.Width = val;
                }


                var height = ScaleObject.GetRelativeHeight(scaleObject);
                if (!height.IsAuto)
                {
                    // Height follows the same rule against the cell height, including the minimum
                    // of 1.
                    var val = Math.Max(1, height.IsAbsolute ? height.Value : height.Value * cellSizeCache.Height);
                    element.Height = val;
                }

                // The element is measured against the parent size so its DesiredSize is current
                // before PositionObject arranges it.
                element.Measure(this.ParentSize);

                this.ScaleObjectChanged(element);
            }
        }

        /// <summary>
        /// Updates the appearance of the <see cref="ScaleBase"/> by applying a new theme.
        /// </summary>
        public void ResetTheme()
        {
            Theme theme = StyleManager.GetTheme(this);
            var parentTheme = GaugeHelper.GetParentTheme(this);
            // A parent theme overrides this scale's own theme when the two differ; only when
            // neither exists is the element-level theme looked up.
            if (parentTheme != null && theme != parentTheme)
            {
                theme = parentTheme;
            }
            else if (theme == null && parentTheme == null)
            {
                theme = GaugeHelper.GetElementTheme(this);
            }

            // The default style key is only replaced when some theme was found; with no theme the
            // current key is kept.
            if (theme != null)
            {
                this.DefaultStyleKey = new ThemeResourceKey(theme.GetType(), this.GetType());
            }

            // The chosen theme is pushed to every themable item in Items, which includes the
            // default indicator group if it implements IThemable.
            foreach (var item in this.Items)
            {
                var themable = item as IThemable;
                if (themable != null)
                {
                    themable.ResetTheme();
                }
            }
        }

        /// <summary>
        /// Gets the size of the element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The size of the element.</returns>
        internal static Size GetFrameworkElementSize(FrameworkElement element)
        {
            Size value = new Size();

            // Gauges and scales prefer the arranged ActualWidth/Height over DesiredSize, while
            // other elements prefer DesiredSize; an explicit positive Width/Height always comes
            // first, and an unset (NaN) Width fails the > 0 test and falls through.
            if (element is GaugeBase || element is ScaleBase)
            {
                if (element.Width > 0)
                {
                    value.Width = element.Width;
                }
                else if (element.ActualWidth > 0)
                {
                    value.Width = element.ActualWidth;
                }
                else if (element.DesiredSize.Width > 0)
                {
                    value.Width = element.DesiredSize.Width;
                }

                if (element.Height > 0)
                {
                    value.Height = element.Height;
                }
                else if (element.ActualHeight > 0)
                {
                    value.Height = element.ActualHeight;
                }
                else if (element.DesiredSize.Height > 0)
                {
                    value.Height = element.DesiredSize.Height;
                }
            }
            else
            {
                if (element.Width > 0)
                {
                    value.Width = element.Width;
                }
                else if (element.DesiredSize.Width > 0)
                {
                    value.Width = element.DesiredSize.Width;
                }
                else if (element.ActualWidth > 0)
                {
                    value.Width = element.ActualWidth;
                }

                if (element.Height > 0)
                {
                    value.Height = element.Height;
                }
                else if (element.DesiredSize.Height > 0)
                {
                    value.Height = element.DesiredSize.Height;
                }
                else if (element.ActualHeight > 0)
                {
                    value.Height = element.ActualHeight;
                }
            }
            // Any dimension with no positive source stays 0, so an unmeasured element with no
            // explicit size returns 0x0.
            return value;
        }

        internal void PositionObjectBeginInvoke(DependencyObject scaleObject)
        {
            // Positioning is queued on the element's dispatcher instead of running immediately, so
            // it runs after the current work on that thread.
            this.Dispatcher.BeginInvoke(new Action<DependencyObject>(this.PositionObject), scaleObject);
        }

        internal void InvalidateCellSize()
        {
            // Only cellSize is reset; originalSize and parentSize are rewritten on the next lazy
            // read, because that read runs CalculateCellSize.
            this.cellSize = Size.Empty;
        }

        internal virtual TooltipParameters GetTooltipParameter(DependencyObject scaleObject)
        {
            // Only graphic indicators supply tooltip settings here, and every other object yields
            // null; derived scales can override this to supply their own.
            TooltipParameters result = null;
            var graphicIndicator = scaleObject as GraphicIndicator;
            if (graphicIndicator != null)
            {
                result = new TooltipParameters();
                result.Format = graphicIndicator.TooltipFormat;
                result.Style = graphicIndicator.ToolTipStyle;
                result.Template = graphicIndicator.ToolTipTemplate;
            }
            return result;
        }

        internal void PrepareTooltipForScaleObject(DependencyObject scaleObject, FrameworkElement element)
        {
            // For a graphic indicator the tooltip describes its Data object, so the tooltip check
            // and the content use that object instead of the indicator.
            var graphicIndicator = scaleObject as GraphicIndicator;
            if (graphicIndicator != null)
            {
                scaleObject = graphicIndicator.Data;
            }

            var scaleObjectWithTooltip = scaleObject as IScaleObjectWithTooltip;
            if (scaleObjectWithTooltip != null)
            {
                var toolTip = new ToolTip();
                // The settings are still read from the indicator itself, not from its Data, when a
                // graphic indicator was passed in.
                var parameters = graphicIndicator != null ? this.GetTooltipParameter(graphicIndicator) : this.GetTooltipParameter(scaleObject);

                // Precedence is template, then format string, then style alone; with none of the
                // three set, no tooltip is attached.
                if (parameters.Template != null)
                {
                    toolTip.Content = scaleObject;
                    toolTip.ContentTemplate = parameters.Template;
                }
                else if (parameters.Format != null)
                {
                    // A format string binds the tooltip content to the object's Data through the
                    // converter, with the format as converter parameter, so the text follows later
                    // Data changes.
                    var binding = new Binding()
                    {
                        Converter = new ScaleObjectDataConverter(),
                        ConverterParameter = parameters.Format,
                        Source = scaleObject,
                        Path = new PropertyPath("Data"),
                    };
                    toolTip.SetBinding(System.Windows.Controls.ToolTip.ContentProperty, binding);
                }
                else if (parameters.Style != null)
                {
                    // With only a style, the raw object becomes the content and the style decides
                    // how it is shown.
                    toolTip.Content = scaleObject;
                }
                else
                {
                    toolTip = null;
                }

                if (toolTip != null)
                {
                    // The style is applied whichever content branch was taken, and may be null.
                    toolTip.Style = parameters.Style;
                    ToolTipService.SetToolTip(element, toolTip);
                }
            }
        }

        /// <summary>
        /// Returns class-specific instances of System.Windows.Automation.Peers.AutomationPeer subclasses.
        /// </summary>
        /// <returns>The class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to return.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ScaleBaseAutomationPeer(this);
        }

        /// <summary>
        /// Positions the child elements and determines the size of this element.
        /// </summary>
        /// <param name="finalSize">The final size.</param>
        /// <returns>The <see cref="Size"/> that represents the arranged size of this element and its children.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The default indicator group is arranged at the origin over the full original size,
            // but only once the parent size is known.
            var cellSize = this.ParentSize;
            if (!cellSize.IsEmpty)
            {
                this.DefaultIndicatorGroup.InvalidateArrange();
                this.DefaultIndicatorGroup.Arrange(new Rect(new Point(0, 0), this.OriginalSize));
            }

            // Every item is positioned first so that its Canvas.Left/Top are up to date before its
            // container is arranged below.
            foreach (var item in this.Items)
            {
                var scaleObject = item as DependencyObject;
                this.PositionObject(scaleObject);
                var element = this.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                if (element == null)
                {
                    element = item as FrameworkElement;
                }
                if (element != null)
                {
                    var path = item as System.Windows.Shapes.Path;
                    var group = item as IndicatorGroup;
                    // Paths and indicator groups fill the whole original area, so their own
                    // geometry decides where they draw; every other item is arranged at its canvas
                    // position with its desired size.
                    if (path != null || group != null)
                    {
                        if (!this.ParentSize.IsEmpty)
                        {
                            element.Arrange(new Rect(new Point(0, 0), this.OriginalSize));
                        }
                    }
                    else
                    {
                        var rect = new Point(Canvas.GetLeft(element), Canvas.GetTop(element));
                        element.Arrange(new Rect(rect, element.DesiredSize));
                    }
                }
            }
            return base.ArrangeOverride(finalSize);
        }

        protected virtual Size CalculateCellSize()
        {
            Size value = Size.Empty;
            // Inside a gauge, the scale takes the gauge's cell and original size; outside one, any
            // FrameworkElement parent makes the scale use its own size for both.
            var gauge = this.GetParent<GaugeBase>();
            if (gauge != null)
            {
                value = gauge.CellSize;
                this.originalSize = gauge.OriginalSize;
            }
            else
            {
                // Without any parent, value stays Size.Empty and originalSize keeps its previous
                // value, so the lazy getters retry on the next read.
                var parentElement = this.GetParent<FrameworkElement>();
                if (parentElement != null)
                {
                    value = GetFrameworkElementSize(this);
                    this.originalSize = value;
                }
            }
            // A 0x0 result is treated as unknown rather than as a real size, so CellSize stays
            // empty and PositionObject and ResizeObject skip their work.
            if (value.Width == 0 && value.Height == 0)
            {
                value = Size.Empty;
                this.originalSize = Size.Empty;
            }
            // Parent size always equals the returned, unmultiplied cell value, so relative X/Y
            // ignore CellSizeMultiplier.
            this.parentSize = value;
            return value;
        }

        /// <summary>
        /// Undoes the effects of preparing the container for the specified item.
        /// </summary>
        /// <param name="element">The container element used to display the specified item.</param>
        /// <param name="item">The specified item.</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            // The presenter's size handler and owner link are removed so that a container which is
            // dropped or reused for another item no longer reports to this scale.
            var el = element as ContentPresenter;
            if (el != null)
            {
                el.SizeChanged -= this.PresenterSizeChanged;
            }
            ScaleObject.SetOwner(element, null);
        }

        /// <summary>
        /// When overridden in a derived class, creates or identifies the element that is used to display the given item.
        /// </summary>
        /// <returns>
        /// The element that is used to display the given item.
        /// </returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every item gets a ContentPresenter container, including items that are already
            // elements; see IsItemItsOwnContainerOverride.
            return new ContentPresenter();
        }

        /// <summary>
        /// When overridden in a derived class, is used to determine whether the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <param name="item">The object to check.</param>
        /// <returns>
        /// True if the item is (or is eligible to be) its own container; otherwise, false.
        /// </returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Returning false for all items forces a ContentPresenter around each one, which is
            // why positioning and tooltips work on containers found with ContainerFromItem.
            return false;
        }

        /// <summary>
        /// Handles the SizeChanged event of the presenter control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void PresenterSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var containerElement = sender as ContentPresenter;
            if (containerElement != null)
            {
                var zIdex = Panel.GetZIndex(containerElement);
                // Only containers whose z index is below 1 (the default is 0) and that already
                // have a visual child get bound, so an explicitly raised container z index is
                // kept; the container then follows the Canvas.ZIndex set on its content.
                if (zIdex < 1 && VisualTreeHelper.GetChildrenCount(containerElement) > 0)
                {
                    var child = VisualTreeHelper.GetChild(containerElement, 0) as FrameworkElement;
                    if (child != null)
                    {
                        var binding = new Binding();
                        binding.Path = new PropertyPath("(Canvas.ZIndex)");
                        binding.Source = child;
                        BindingOperations.SetBinding(containerElement, Panel.ZIndexProperty, binding);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the ticks and labels.
        /// </summary>
        protected virtual void UpdateTicksAndLabels()
        {
        }

        /// <summary>
        /// Method which is called when a scale object is changed. Until now it is used from <see cref="RadialScale"/> for the scale objects with rotations mode - <c>RotationToMin</c>.
        /// </summary>
        /// <param name="element">The scale object.</param>
        protected virtual void ScaleObjectChanged(FrameworkElement element)
        {
        }

        /// <summary>
        /// Measures the child elements in anticipation of arranging them during the arrange pass.
        /// </summary>
        /// <param name="availableSize">The available size that this element can give to child elements. Infinity can be specified as a value to indicate that the element will size to whatever content is available.</param>
        /// <returns>
        /// The size that this element determines it needs during layout, based on its calculations of child element sizes.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Every item is claimed by this scale before sizing, so scale objects can reach their
            // owner during layout.
            foreach (var item in this.Items)
            {
                var scaleObject = item as DependencyObject;
                ScaleObject.SetOwner(scaleObject, this);

                var group = item as IndicatorGroup;
                var scaleRange = item as GaugeRange;
                // Indicator groups take the full original size once the parent size is known, and
                // skip per-object resizing; while the size is unknown they are left alone.
                if (group != null)
                {
                    var cellSize = this.ParentSize;
                    if (!cellSize.IsEmpty)
                    {
                        group.Width = this.OriginalSize.Width;
                        group.Height = this.OriginalSize.Height;
                        continue;
                    }
                }
                // Ranges and indicator groups are never resized through relative width/height; all
                // other items are.
                if (group == null && scaleRange == null)
                {
                    this.ResizeObject(scaleObject);
                }
            }

            // The base measure generates and measures item containers, so the second resize pass
            // reaches containers that ContainerFromItem could not return in the first pass.
            Size calculatedSize = base.MeasureOverride(availableSize);
            foreach (var item in this.Items)
            {
                var scaleObject = item as DependencyObject;

                var group = item as IndicatorGroup;
                var scaleRange = item as GaugeRange;
                if (group == null && scaleRange == null)
                {
                    this.ResizeObject(scaleObject);
                }
            }

            return calculatedSize;
        }

        private static Point GetAlignmentShift(FrameworkElement element)
        {
            // Builds the offset from an element's top-left corner to its anchor point from its
            // alignment; Stretch and Right/Bottom give 0.
            var point = new Point(0, 0);
            var size = ScaleBase.GetFrameworkElementSize(element);
            // Center anchors at the middle and Left at the right edge, e.g. a 40 wide element
            // gives 20 when centered and 40 when left aligned.
            switch (element.HorizontalAlignment)
            {
                case HorizontalAlignment.Center:
                    point.X = size.Width / 2;
                    break;
                case HorizontalAlignment.Left:
                    point.X = size.Width;
                    break;
            }
            switch (element.VerticalAlignment)
            {
                case VerticalAlignment.Center:
                    point.Y = size.Height / 2;
                    break;
                case VerticalAlignment.Top:
                    point.Y = size.Height;
                    break;
            }
            return point;
        }

        private static Point GetFrameworkElementShift(FrameworkElement element)
        {
            var point = new Point(0, 0);
            // A hot spot, when one is found, takes precedence over alignment for deciding which
            // point of the element sits on the target position.
            var hotSpot = ScaleBase.GetHotSpotFromElement(element);
            if (hotSpot != null)
            {
                point = ScaleBase.GetHotSpotShift(element, hotSpot);
                // GetHotSpotShift builds the negative of the hot spot's location inside the
                // element, so negating it yields the distance PositionObject subtracts from the
                // target point.
                point.X = -point.X;
                point.Y = -point.Y;
            }
            else
            {
                point = ScaleBase.GetAlignmentShift(element);
            }
            return point;
        }

        private static HotSpot GetHotspotFromContentPresenter(ContentPresenter presenter)
        {
            HotSpot hotSpot = null;
            if (presenter != null)
            {
                // The hot spot is searched on the presenter, then its first visual child, then
                // that child's first child; deeper levels and siblings are not examined.
                hotSpot = ScaleObject.GetHotSpot(presenter);
                if (hotSpot == null && VisualTreeHelper.GetChildrenCount(presenter) > 0)
                {
                    var child = VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement;
                    if (child != null)
                    {
                        hotSpot = ScaleObject.GetHotSpot(child);
                        if (hotSpot == null && VisualTreeHelper.GetChildrenCount(child) > 0)
                        {
                            child = VisualTreeHelper.GetChild(child, 0) as FrameworkElement;
                            hotSpot = ScaleObject.GetHotSpot(child);
                        }
                    }
                }
            }
            return hotSpot;
        }

        private static HotSpot GetHotSpotFromElement(FrameworkElement element)
        {
            // Containers are searched through their visual children, while a plain element only
            // has its own attached hot spot checked.
            HotSpot hotSpot = null;
            var presenter = element as ContentPresenter;
            if (presenter != null)
            {
                hotSpot = ScaleBase.GetHotspotFromContentPresenter(presenter);
            }
            else if (element != null)
            {
                hotSpot = ScaleObject.GetHotSpot(element);
            }
            return hotSpot;
        }

        private static Point GetHotSpotShift(FrameworkElement element, HotSpot hotSpot)
        {
            Point point = new Point(0, 0);
            FrameworkElement hotSpotElement = element;
            // A named hot spot element is looked up by name scope first and then by walking
            // children; with no name, the element itself is the reference.
            if (!string.IsNullOrEmpty(hotSpot.ElementName))
            {
                hotSpotElement = element.FindName(hotSpot.ElementName) as FrameworkElement;
                if (hotSpotElement == null)
                {
                    hotSpotElement = element.GetChildByName(hotSpot.ElementName);
                }
            }
            // When the named element cannot be found, the element's alignment point is used in
            // place of the hot spot.
            if (hotSpotElement != null)
            {
                point = ScaleBase.GetHotSpotShift(element, hotSpot, hotSpotElement);
            }
            else
            {
                point = GetAlignmentShift(element);
            }
            return point;
        }

        private static Point GetHotSpotShift(FrameworkElement element, HotSpot hotSpot, FrameworkElement hotSpotElement)
        {
            Point point = new Point(0, 0);
            // A hot spot element that has not been measured to a positive size gives no shift at
            // all, so the element is placed by its top-left corner.
            if (element != null && hotSpotElement != null && hotSpotElement.DesiredSize.Width > 0 && hotSpotElement.DesiredSize.Height > 0)
            {
                // Transforming the origin into the hot spot element's coordinates gives the
                // negative of that element's offset inside the outer element, e.g. an inner offset
                // of (10, 5) yields (-10, -5).
                var trans = element.TransformToVisual(hotSpotElement);
                Point tovPoint = trans.Transform(new Point(0, 0));

                point = new Point(point.X + tovPoint.X, point.Y + tovPoint.Y);

                double value = 0;

                // Fraction scales the width (explicit, then actual, then desired) by X; Pixels
                // contributes -X; InsetPixels contributes the width minus X. Example: offset 10,
                // Fraction 0.5 on a width of 20 gives -10 - 10 = -20, which the caller negates to
                // a shift of 20.
                switch (hotSpot.XUnits)
                {
                    case HotSpotUnit.Fraction:
                        if (hotSpotElement.Width > 0)
                        {
                            value = hotSpotElement.Width * hotSpot.X;
                        }
                        else if (hotSpotElement.ActualWidth > 0)
                        {
                            value = hotSpotElement.ActualWidth * hotSpot.X;
                        }
                        else
                        {
                            value = hotSpotElement.DesiredSize.Width * hotSpot.X;
                        }
                        break;
                    case HotSpotUnit.Pixels:
                        value = -hotSpot.X;
                        break;
                    case HotSpotUnit.InsetPixels:
                        if (hotSpotElement.Width > 0)
                        {
                            value = hotSpotElement.Width - hotSpot.X;
                        }
                        else if (hotSpotElement.ActualWidth > 0)
                        {
                            value = hotSpotElement.ActualWidth - hotSpot.X;
                        }
                        else
                        {
                            value = hotSpotElement.DesiredSize.Width - hotSpot.X;
                        }
                        break;
                }
                point.X -= value;

                value = 0;

                // The vertical component is taken from YUnits and the height measures, with the
                // same explicit, actual, desired fallback order used for Fraction.
                switch (hotSpot.YUnits)
                {
                    case HotSpotUnit.Fraction:
                        if (hotSpotElement.Height > 0)
                        {
                            value = hotSpotElement.Height * hotSpot.Y;
                        }
                        else if (hotSpotElement.ActualHeight > 0)
                        {
                            value = hotSpotElement.ActualHeight * hotSpot.Y;
                        }
                        else
                        {
                            value = hotSpotElement.DesiredSize.Height * hotSpot.Y;
                        }
                        break;
                    case HotSpotUnit.Pixels:
                        value = -hotSpot.Y;
                        break;
                    case HotSpotUnit.InsetPixels:
                        value = hotSpot.Y;
                        break;
                }
                point.Y -= value;

            }
            return point;
        }

        private static void MaxPropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var context = source as ScaleBase;
            if (context != null)
            {
                var graphicContext = context as GraphicScale;
                if (graphicContext != null)
                {
                    // For graphic scales the scale bar is rebuilt only when Min is at or above the
                    // old Max or above the new Max, e.g. Min 0 with Max going from 100 to 50 skips
                    // it, while Min 120 with Max going from 100 to 200 rebuilds it; indicators are
                    // re-measured either way.
                    if (context.Min >= (double)eventArgs.OldValue || context.Min >= context.Max)
                    {
                        graphicContext.UpdateScaleBar();
                    }
                    context.DefaultIndicatorGroup.InvalidateMeasure();
                }
                // Ticks and labels are refreshed on every Max change, for graphic and non-graphic
                // scales alike.
                context.UpdateTicksAndLabels();
            }
        }

        private static void MinPropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var context = source as ScaleBase;
            if (context != null)
            {
                var graphicContext = context as GraphicScale;
                if (graphicContext != null)
                {
                    // Mirror of the Max handler: the bar is rebuilt only when the old Min was at
                    // or above Max or Min now reaches Max.
                    if (context.Max <= (double)eventArgs.OldValue || context.Min >= context.Max)
                    {
                        graphicContext.UpdateScaleBar();
                    }
                    context.DefaultIndicatorGroup.InvalidateMeasure();
                }
                context.UpdateTicksAndLabels();
            }
        }

        private static void MultiplierPropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var context = source as ScaleBase;
        }

        private static void CustomItemsPropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Setting the same collection again returns early, so it is not unsubscribed and its
            // items are not removed and added again.
            if (eventArgs.OldValue == eventArgs.NewValue)
            {
                return;
            }
            var context = source as ScaleBase;
            if (context != null)
            {
                var oldScaleRangeCollection = eventArgs.OldValue as GaugeCustomItemCollection;
                // The old collection is unsubscribed before its items are removed, so the removals
                // cannot trigger this scale's handler.
                if (oldScaleRangeCollection != null)
                {
                    ((INotifyCollectionChanged)oldScaleRangeCollection).CollectionChanged -= context.OnCustomItemCollectionChanged;
                    context.ClearCustomItems(oldScaleRangeCollection);
                }
                var newScaleRangeCollection = eventArgs.NewValue as GaugeCustomItemCollection;
                if (newScaleRangeCollection != null)
                {
                    ((INotifyCollectionChanged)newScaleRangeCollection).CollectionChanged += context.OnCustomItemCollectionChanged;
                    // Scale-level templates are copied in only when the collection has neither a
                    // template nor a selector, so a collection with its own templates keeps them.
                    if (newScaleRangeCollection.ItemTemplate == null && newScaleRangeCollection.ItemTemplateSelector == null)
                    {
                        newScaleRangeCollection.ItemTemplate = context.CustomItemTemplate;
                        newScaleRangeCollection.ItemTemplateSelector = context.CustomItemTemplateSelector;
                    }
                    // A new tracking list is created for each new collection, and only after the
                    // old items were removed through the previous list.
                    context.addedCustomItems = new List<DependencyObject>();
                    context.AddCustomItems(newScaleRangeCollection);
                }
                else
                {
                    // With no collection, the tracking list is dropped; any later change to
                    // CustomItemTemplate then finds CustomItems null and does nothing.
                    context.addedCustomItems = null;
                }
            }
        }

        private static void CustomItemTemplatePropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var scale = source as ScaleBase;
            // CustomItemTemplate and CustomItemTemplateSelector share this handler: both values
            // are pushed into the collection and all custom items are removed and added again so
            // their containers pick templates anew.
            if (scale != null && scale.CustomItems != null)
            {
                scale.CustomItems.ItemTemplate = scale.CustomItemTemplate;
                scale.CustomItems.ItemTemplateSelector = scale.CustomItemTemplateSelector;
                scale.ResetCustomItems(scale.CustomItems);
            }
        }

        private static void RangesPropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (eventArgs.OldValue == eventArgs.NewValue)
            {
                return;
            }
            var context = source as ScaleBase;
            if (context != null)
            {
                var newRangeCollection = eventArgs.NewValue as GaugeRangeCollection;
                // A range collection without a template inherits RangeTemplate, which is often
                // still null at this point; OnApplyTemplate covers that case later.
                if (newRangeCollection != null && newRangeCollection.ItemTemplate == null)
                {
                    newRangeCollection.ItemTemplate = context.RangeTemplate;
                }
                // The group's current children are cleared before the new collection is attached
                // to it.
                context.DefaultRangeGroup.Children = null;
                context.DefaultRangeGroup.ScaleRanges = newRangeCollection;
            }
        }

        private static void ArangeAction(FrameworkElement element, Rect arangeRect)
        {
            element.InvalidateArrange();
            element.Arrange(arangeRect);
        }

        private void OnCustomItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var templatedCollection = sender as ITemplatedCollection;

            // Removed items are dropped first, so a Replace removes the old item before the new
            // one is added.
            if (e.OldItems != null)
            {
                this.ClearCustomItems(e.OldItems);
            }

            // Items are prepared in the order the event lists them, and only if they are
            // DependencyObjects.
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    var scaleObject = item as DependencyObject;
                    if (scaleObject != null)
                    {
                        this.PrepareCustomItem(scaleObject);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A Reset carries no item lists, so every tracked custom item is removed and the
                // whole collection is enumerated and added again.
                this.ResetCustomItems(templatedCollection);
            }
        }

        private void ResetCustomItems(ITemplatedCollection templatedCollection)
        {
            // The full tracking list is cleared rather than the collection's contents, because
            // after a Reset the collection no longer holds the removed items.
            this.ClearCustomItems(this.addedCustomItems);
            this.AddCustomItems(templatedCollection);
        }

        private void AddCustomItems(ITemplatedCollection templatedCollection)
        {
            if (templatedCollection != null)
            {
                // The collection is enumerated through IEnumerable; entries that are not
                // DependencyObjects are skipped and never tracked.
                var en = templatedCollection as IEnumerable;
                foreach (var item in en)
                {
                    var scaleObject = item as DependencyObject;
                    if (scaleObject != null)
                    {
                        this.PrepareCustomItem(scaleObject);
                    }
                }
            }
        }

        private void ClearCustomItems(IList itemsToRemove)
        {
            if (itemsToRemove != null)
            {
                // Matching entries are copied to an array first because removing from Items while
                // enumerating it would throw.
                var itemsCache = this.Items.Cast<object>().Where(item => itemsToRemove.Contains(item)).ToArray();
                foreach (var el in itemsCache)
                {
                    this.Items.Remove(el);
                }

                // When the list being removed is the tracking list itself, it is cleared in one
                // step, since removing from it while iterating over it would throw.
                if (itemsToRemove == this.addedCustomItems)
                {
                    this.addedCustomItems.Clear();
                }
                else
                {
                    foreach (var item in itemsToRemove)
                    {
                        this.addedCustomItems.Remove((DependencyObject)item);
                    }
                }
            }
        }

        private void PrepareCustomItem(DependencyObject scaleObject)
        {
            // Tracking comes before insertion so that the item already counts as a custom item
            // when the Items change starts container generation.
            this.addedCustomItems.Add(scaleObject);
            this.Items.Add(scaleObject);
        }

        private void ScaleBase_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.InvalidateCellSize();
        }

        private class ScaleObjectTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Both references are fixed when the scale is constructed; graphicScale is null for
            /// scales that are not graphic scales.
            /// </summary>
            private ScaleBase scale;
            private GraphicScale graphicScale;

            public ScaleObjectTemplateSelector(ScaleBase scale)
            {
                this.scale = scale;
                this.graphicScale = this.scale as GraphicScale;
            }

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // Returning null leaves the item to the default templating, which applies to the
                // indicator group and any other item not matched below.
                if (item != null && this.scale != null)
                {
                    // Ticks, labels and ranges get their templates from the graphic scale's own
                    // lists, and these checks run before the custom item check.
                    if (this.graphicScale != null)
                    {
                        var tick = item as TickMark;
                        var label = item as TickLabel;
                        var range = item as GaugeRange;

                        if (tick != null)
                        {
                            // Tick marks are delegated to the tick list's selector so that
                            // different tick kinds can get different templates.
                            return this.graphicScale.TickList.ItemTemplateSelector.SelectTemplate(item, container);
                        }
                        else if (label != null)
                        {
                            return this.graphicScale.LabelList.ItemTemplate;
                        }
                        else if (range != null)
                        {
                            return this.graphicScale.DefaultRangeGroup.WorkCollection.ItemTemplate;
                        }
                    }

                    // An item counts as a custom item only while it is in CustomItems; a selector
                    // on the scale wins over a plain template, and with neither set the method
                    // returns null.
                    var customItem = item as DependencyObject;
                    if (customItem != null && this.scale.CustomItems.Contains(customItem))
                    {
                        if (this.scale.CustomItemTemplateSelector != null)
                        {
                            return this.scale.CustomItemTemplateSelector.SelectTemplate(item, container);
                        }
                        else if (this.scale.CustomItemTemplate != null)
                        {
                            return this.scale.CustomItemTemplate;
                        }
                    }
                }

                return null;
            }
        }
    }
}
