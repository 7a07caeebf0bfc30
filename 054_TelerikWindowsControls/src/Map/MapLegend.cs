/*
 * Shows the ranges of a ColorMeasureScale as a row or column of colored markers with min/max
 * labels, optionally linked to a map layer. Refresh stores the scale and queues a single
 * dispatcher pass that sets ItemsSource to the scale's RangeCollection, reformats the labels and
 * regenerates the containers. Each MapRange gets a MapLegendCanvasItem whose text and colors are
 * filled in PrepareContainerForItemOverride. MeasureOverride measures every container to find how
 * much room the labels take, turns any explicit Width or Height into InternalMarkerSize, then adds
 * up markers, spacing, labels, header and padding. Changing a layout property resets
 * InternalMarkerSize to MarkerSize and regenerates the containers, so layout always starts again
 * from fresh containers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// MapLegend is used to display ColorMeasureScale information.
    /// </summary>
    public class MapLegend : HeaderedItemsControl
    {
        /// <summary>
        /// Passed to MapLabelFormatConverter for ranges that have no MinOutput or MaxOutput; a
        /// change reformats the containers that already exist through FormatOutput instead of
        /// regenerating them.
        /// </summary>
        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format", typeof(string), typeof(MapLegend), new PropertyMetadata(null, new PropertyChangedCallback(FormatPropertyChanged)));

        /// <summary>
        /// Changes go through LayoutPropertyChanged like the other layout properties, so setting it
        /// resets the marker size and regenerates every container.
        /// </summary>
        public static readonly DependencyProperty LabelLocationProperty =
            DependencyProperty.Register("LabelLocation", typeof(LabelLocationMode), typeof(MapLegend), new PropertyMetadata(LabelLocationMode.BottomRight, new PropertyChangedCallback(LayoutPropertyChanged)));

        /// <summary>
        /// In MeasureOverride, Center collapses the MinLabel of every item, while any other mode
        /// keeps it only on the first item; Between also adds half of each end label to the length
        /// along the marker axis.
        /// </summary>
        public static readonly DependencyProperty LabelLayoutProperty =
            DependencyProperty.Register("LabelLayout", typeof(LabelLayoutMode), typeof(MapLegend), new PropertyMetadata(LabelLayoutMode.Center, new PropertyChangedCallback(LayoutPropertyChanged)));

        /// <summary>
        /// Setting this directly only triggers LayoutPropertyChanged, which regenerates containers
        /// from the current ItemsSource; ItemsSource is switched to the scale's RangeCollection
        /// only inside the Refresh callback.
        /// </summary>
        public static readonly DependencyProperty MeasureScaleProperty =
            DependencyProperty.Register("MeasureScale", typeof(ColorMeasureScale), typeof(MapLegend), new PropertyMetadata(null, new PropertyChangedCallback(LayoutPropertyChanged)));

        /// <summary>
        /// Horizontal lays markers out along the width, with text below or beside them in the
        /// height; Vertical swaps the two axes in the measure and marker-size formulas.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(MapLegend), new PropertyMetadata(Orientation.Horizontal, new PropertyChangedCallback(LayoutPropertyChanged)));

        /// <summary>
        /// Identifies the Layer dependency property.
        /// </summary>
        public static readonly DependencyProperty LayerProperty =
            DependencyProperty.Register("Layer", typeof(ILayer), typeof(MapLegend), new PropertyMetadata(null, new PropertyChangedCallback(LayerChangedHandler)));

        /// <summary>
        /// Default 20 by 20; it is the marker size on any axis where Width or Height is not set
        /// explicitly, and it is the per-item length in the measured legend size.
        /// </summary>
        public static readonly DependencyProperty MarkerSizeProperty =
            DependencyProperty.Register("MarkerSize", typeof(Size), typeof(MapLegend), new PropertyMetadata(new Size(20, 20), new PropertyChangedCallback(LayoutPropertyChanged)));

        /// <summary>
        /// Copied onto each container when it is prepared; the change callback regenerates
        /// containers, so existing markers pick up the new radius.
        /// </summary>
        public static readonly DependencyProperty MarkerRadiusXProperty =
            DependencyProperty.Register("MarkerRadiusX", typeof(double), typeof(MapLegend), new PropertyMetadata(0.0, new PropertyChangedCallback(LayoutPropertyChanged)));

        public static readonly DependencyProperty MarkerRadiusYProperty =
            DependencyProperty.Register("MarkerRadiusY", typeof(double), typeof(MapLegend), new PropertyMetadata(0.0, new PropertyChangedCallback(LayoutPropertyChanged)));

        /// <summary>
        /// Registered without a change callback, so setting it neither regenerates containers nor
        /// invalidates measure here; the new gap is used the next time a measure pass runs.
        /// </summary>
        public static readonly DependencyProperty MarkerSpacingProperty =
            DependencyProperty.Register("MarkerSpacing", typeof(double), typeof(MapLegend), new PropertyMetadata(2.0));

        /// <summary>
        /// True while a refresh is queued on the dispatcher, so repeated Refresh calls before it
        /// runs queue only one callback.
        /// </summary>
        private bool refreshLegend;
        /// <summary>
        /// Cached items panel, filled lazily by LegendCanvas and dropped in OnApplyTemplate.
        /// </summary>
        private MapLegendCanvas itemsPanel;

        /// <summary>
        /// Static class initializer.
        /// </summary>
        [Description("Static class initializer.")]
        static MapLegend()
        {
            // Gives the control its own default style key; OnInitialized also registers the same
            // key with StyleManager.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MapLegend), new FrameworkPropertyMetadata(typeof(MapLegend)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Telerik.Windows.Controls.Map.MapLegend"/> class.
        /// </summary>
        public MapLegend()
        {
        }

        /// <summary>
        /// Gets or sets the format.
        /// </summary>
        /// <value>The format.</value>
        public string Format
        {
            get
            {
                return (string)this.GetValue(FormatProperty);
            }
            set
            {
                this.SetValue(FormatProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the label location.
        /// </summary>
        /// <value>The label location.</value>
        public LabelLocationMode LabelLocation
        {
            get
            {
                return (LabelLocationMode)this.GetValue(LabelLocationProperty);
            }
            set
            {
                this.SetValue(LabelLocationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the label layout.
        /// </summary>
        /// <value>The label layout.</value>
        public LabelLayoutMode LabelLayout
        {
            get
            {
                return (LabelLayoutMode)this.GetValue(LabelLayoutProperty);
            }
            set
            {
                this.SetValue(LabelLayoutProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the measure scale.
        /// </summary>
        /// <value>The measure scale.</value>
        public ColorMeasureScale MeasureScale
        {
            get
            {
                return (ColorMeasureScale)this.GetValue(MeasureScaleProperty); 
            }
            set
            {
                this.SetValue(MeasureScaleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
        /// <value>The orientation.</value>
        public Orientation Orientation
        {
            get
            {
                return (Orientation)this.GetValue(OrientationProperty); 
            }
            set
            {
                this.SetValue(OrientationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the size of the marker.
        /// </summary>
        /// <value>The size of the marker.</value>
        public Size MarkerSize 
        { 
            get
            {
                return (Size)this.GetValue(MarkerSizeProperty);
            }
            set
            {
                this.SetValue(MarkerSizeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the marker radius X.
        /// </summary>
        /// <value>The marker radius X.</value>
        public double MarkerRadiusX
        {
            get
            {
                return (double)this.GetValue(MarkerRadiusXProperty);
            }
            set
            {
                this.SetValue(MarkerRadiusXProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the marker radius Y.
        /// </summary>
        /// <value>The marker radius Y.</value>
        public double MarkerRadiusY
        {
            get
            {
                return (double)this.GetValue(MarkerRadiusYProperty);
            }
            set
            {
                this.SetValue(MarkerRadiusYProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the marker spacing.
        /// </summary>
        /// <value>The marker spacing.</value>
        public double MarkerSpacing
        {
            get
            {
                return (double)this.GetValue(MarkerSpacingProperty);
            }
            set
            {
                this.SetValue(MarkerSpacingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Layer.
        /// </summary>
        /// <value>The Layer.</value>
        public ILayer Layer
        {
            get
            {
                return (ILayer)this.GetValue(LayerProperty);
            }
            set
            {
                this.SetValue(LayerProperty, value);
            }
        }

        /// <summary>
        /// The marker size actually handed to containers; LayoutPropertyChanged resets it to
        /// MarkerSize, and MeasureOverride replaces it with a size derived from an explicit Width
        /// or Height.
        /// </summary>
        internal Size InternalMarkerSize
        {
            get;
            set;
        }

        /// <summary>
        /// Looks the panel up only while the cache is null, so a null result is retried on the next
        /// access and a found panel is reused.
        /// </summary>
        internal MapLegendCanvas LegendCanvas
        {
            get
            {
                if (this.itemsPanel == null)
                {
                    this.itemsPanel = this.GetItemsPanel<MapLegendCanvas>();
                }

                return this.itemsPanel;
            }
        }

        /// <summary>
        /// Largest width and largest height of any min or max label seen; reset at the start of
        /// each measure and grown by CalculateTextSize.
        /// </summary>
        internal Size MaxLabelSize
        {
            get;
            set;
        }

        /// <summary>
        /// Fetched from the template by part name on every access, with no caching.
        /// </summary>
        private ContentControl HeaderContentControl
        {
            get
            { 
                return this.GetTemplateChild("PART_HeaderContentControl") as ContentControl;
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A new template can bring a new items panel, so the cached one is dropped and
            // LegendCanvas looks it up again.
            this.itemsPanel = null;
        }

        /// <summary>
        /// Refreshes this instance of the MapLegend control.
        /// </summary>
        public void Refresh()
        {
            // Uses the current MeasureScale; when that is null the overload below does nothing.
            this.Refresh(this.MeasureScale);
        }

        /// <summary>
        /// Refreshes the specified colorizer of the MapLegend control.
        /// </summary>
        /// <param name="colorizer">The colorizer.</param>
        /// <exception cref="System.NotSupportedException">Thrown when the colorizer is not of the desired type. The map legend only supports the ColorMeasureScale type.</exception>
        public void Refresh(IMapShapeColorizer colorizer)
        {
            // A null colorizer is ignored without touching the current scale or items.
            if (colorizer != null)
            {
                ColorMeasureScale scale = colorizer as ColorMeasureScale;
                if (scale == null)
                {
                    // Any colorizer other than a ColorMeasureScale is rejected.
                    throw new NotSupportedException("The map legend supports only the ColorMeasureScale instance as a colorizer.");
                }

                // Setting a different scale fires LayoutPropertyChanged at once, which regenerates
                // containers from the old ItemsSource before the queued callback runs.
                this.MeasureScale = scale;
                // Only the first call queues the callback; because it reads MeasureScale when it
                // runs, the last scale set before then is the one shown.
                if (!this.refreshLegend)
                {
                    this.refreshLegend = true;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Cleared first so a Refresh made after this point queues a new pass
                        // instead of being swallowed.
                        this.refreshLegend = false;
                        if (this.MeasureScale != null)
                        {
                            // When MeasureScale is null the previous ItemsSource is kept and the
                            // callback only reformats and regenerates.
                            this.ItemsSource = this.MeasureScale.RangeCollection;
                        }

                        // Reformats containers that already exist; the regeneration that follows
                        // formats the new containers again through
                        // PrepareContainerForItemOverride.
                        FormatOutput();

                        RefreshContainers();
                    }));              
                }
            }
        }

        /// <summary>
        /// Links the items panel back to this legend the first time arrange finds the panel without
        /// a legend.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (this.LegendCanvas != null && this.LegendCanvas.Legend == null)
            {
                this.LegendCanvas.Legend = this;
            }

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Called when a container is no longer linked to its logical item.
        /// </summary>
        /// <param name="element">Specifies the container element.</param>
        /// <param name="item">Specifies the item.</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            // Removes the link to this legend that CalculateTextSize sets on the container.
            base.ClearContainerForItemOverride(element, item);
            MapLegendCanvasItem legendItem = element as MapLegendCanvasItem;
            if (legendItem != null)
            {
                legendItem.Legend = null;
            }
        }

        /// <summary>
        /// Called when an item is to be displayed.
        /// </summary>
        /// <returns>
        /// A container for an item in the <see cref="T:System.Windows.Controls.ItemsControl"/>.
        /// </returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every item, whatever its type, is wrapped in a new MapLegendCanvasItem.
            return new MapLegendCanvasItem();
        }

        /// <summary>
        /// Determines whether the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <param name="item">Specifies the item to check.</param>
        /// <returns>
        /// True if the item is its own container; otherwise, false.
        /// </returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Always false, so even a MapLegendCanvasItem added as an item gets its own wrapper
            // container.
            return false;
        }

        /// <summary>
        /// Measures the MapLegend.
        /// </summary>
        /// <param name="availableSize">Size of the available.</param>
        /// <returns>The measured size.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The base pass runs first so the template, header and generated containers have
            // desired sizes before they are read below.
            base.MeasureOverride(availableSize);

            // Stays 0 by 0 and is returned as is when there is no ItemContainerGenerator.
            Size measureSize = new Size();

            if (this.ItemContainerGenerator != null)
            {
                double textSize = 0.0;

                this.MaxLabelSize = new Size();

                // foreach casts each item to MapRange, so an item of another type throws
                // InvalidCastException here.
                foreach(MapRange item in this.Items)
                {
                    MapLegendCanvasItem legendItem = this.ItemContainerGenerator.ContainerFromItem(item) as MapLegendCanvasItem;
                    if (legendItem != null)
                    {
                        // Keeps the largest label extent across all containers: height beyond the
                        // marker when horizontal, width beyond it when vertical.
                        textSize = Math.Max(textSize, this.CalculateTextSize(legendItem));
                    }
                } 

                // Calculate Marker Shape Size.
                Size oldSize = this.InternalMarkerSize;
                // The marker size must be known before the second pass below measures each
                // container with it.
                Size markerShapeSize = this.CalculateMarkerShapeSize(textSize);
                if (oldSize.Width != markerShapeSize.Width || oldSize.Height != markerShapeSize.Height)
                {
                    // Assigned only on a real change in width or height.
                    this.InternalMarkerSize = markerShapeSize; 
                }

                // Second pass: every container is measured again with the final marker size and
                // its label visibility settled.
                for (int i = 0; i < this.Items.Count; i++)
                {
                    MapRange item = this.Items[i] as MapRange;
                    MapLegendCanvasItem legendItem = this.ItemContainerGenerator.ContainerFromItem(item) as MapLegendCanvasItem;

                    if (legendItem != null && legendItem.MinLabel != null)
                    {
                        // Example: with Between and three items, only item 0 keeps its MinLabel,
                        // so the first range shows both ends and the others show only their max.
                        if (this.LabelLayout == LabelLayoutMode.Center || i > 0)
                        {
                            legendItem.MinLabel.Visibility = Visibility.Collapsed;
                        }

                        // Marks only the final container as last.
                        legendItem.IsLast = i == this.Items.Count - 1;
                        this.MeasureLegendItem(legendItem);
                    }
                }

                // Calculate MapLegend size.
                if (this.Width > 0.0)
                {
                    // An explicit Width is used as the width as is, without padding or the
                    // computed lengths.
                    measureSize.Width = this.Width;
                }
                else if (this.Items.Count > 0)
                {
                    // Only the first and last containers matter, as they hold the outer min and
                    // max labels.
                    MapLegendCanvasItem firstLegendItem = this.ItemContainerGenerator.ContainerFromItem(this.Items[0]) as MapLegendCanvasItem;
                    MapLegendCanvasItem lastLegendItem = this.ItemContainerGenerator.ContainerFromItem(this.Items[this.Items.Count - 1]) as MapLegendCanvasItem;

                    if (firstLegendItem != null &&
                        firstLegendItem.MinLabel != null &&
                        lastLegendItem != null &&
                        lastLegendItem.MaxLabel != null)
                    {
                        // We should use only MinLabel and MaxLabel because the width of the middle labels for items is not important.
                        double firstLegendItemLength = firstLegendItem.MinLabel.DesiredSize.Width;
                        double lastLegendItemLength = lastLegendItem.MaxLabel.DesiredSize.Width;

                        // Horizontal, Between layout, three 20-wide markers, spacing 2, end labels
                        // 30 and 40: 20*3 + 2*2 + 15 + 20 = 99 before padding.
                        measureSize.Width = this.Orientation == Orientation.Horizontal ?
                            this.MarkerSize.Width * this.Items.Count + this.MarkerSpacing * (this.Items.Count - 1) + (this.LabelLayout == LabelLayoutMode.Between ? (firstLegendItemLength / 2 + lastLegendItemLength / 2) : 0) :
                            this.MarkerSize.Width + textSize + MapLegendCanvasItem.TextRectGap;

                        // The header only widens the legend; it never adds to the marker width.
                        if (this.HasHeader && this.HeaderContentControl != null)
                        {
                            measureSize.Width = Math.Max(measureSize.Width, this.HeaderContentControl.DesiredSize.Width);
                        }

                        // Padding is added after comparing with the header, so a wide header still
                        // gets padding on both sides.
                        measureSize.Width += this.Padding.Left;
                        measureSize.Width += this.Padding.Right;
                    }
                }
                else
                {
                    // No items means zero width, even when a header is present.
                    measureSize.Width = 0.0;
                }

                if (this.Height > 0.0)
                {
                    // An explicit Height is used as the height as is, like Width above.
                    measureSize.Height = this.Height;
                }
                else if (this.Items.Count > 0)
                {
                    MapLegendCanvasItem firstLegendItem = this.ItemContainerGenerator.ContainerFromItem(this.Items[0]) as MapLegendCanvasItem;
                    MapLegendCanvasItem lastLegendItem = this.ItemContainerGenerator.ContainerFromItem(this.Items[this.Items.Count - 1]) as MapLegendCanvasItem;

                    if (firstLegendItem != null &&
                        firstLegendItem.MinLabel != null &&
                        lastLegendItem != null &&
                        lastLegendItem.MaxLabel != null)
                    {
                        // We should use only MinLabel and MaxLabel because the width of the middle labels for items is not important.
                        double firstLabelLength = firstLegendItem.MinLabel.DesiredSize.Height;
                        double lastLabelLength = lastLegendItem.MaxLabel.DesiredSize.Height;

                        // Vertical, Between layout, three 20-high markers, spacing 2, end labels
                        // 14 and 16 high: 20*3 + 2*2 + 7 + 8 = 79 before header and padding;
                        // Horizontal uses marker height plus text and gap.
                        measureSize.Height = this.Orientation == Orientation.Horizontal ?
                            this.MarkerSize.Height + textSize + MapLegendCanvasItem.TextRectGap :
                            this.MarkerSize.Height * this.Items.Count + this.MarkerSpacing * (this.Items.Count - 1) + (this.LabelLayout == LabelLayoutMode.Between ? (firstLabelLength / 2 + lastLabelLength / 2) : 0);

                        if (this.HasHeader && this.HeaderContentControl != null)
                        {
                            // The header height is added on top of the markers, unlike the width,
                            // where the larger of the two is kept.
                            measureSize.Height += this.HeaderContentControl.DesiredSize.Height;
                        }

                        measureSize.Height += this.Padding.Top;
                        measureSize.Height += this.Padding.Bottom;
                    }
                }
                else
                {
                    // No items means zero height, even when a header is present.
                    measureSize.Height = 0.0;
                }
            }            

            // If the first or last container or one of their end labels is missing, that axis
            // stays 0.
            return measureSize;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Registers the default style key with StyleManager as well, alongside the key set in
            // the static constructor.
            StyleManager.SetDefaultStyleKey(this, typeof(MapLegend));
        }

        /// <summary>
        /// Called just before a container is used for an item.
        /// </summary>
        /// <param name="element">Specifies the container element.</param>
        /// <param name="item">Specifies the item.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            MapLegendCanvasItem legendItem = element as MapLegendCanvasItem;
            MapRange range = item as MapRange;
            if (legendItem != null && range != null)
            {
                // A fresh converter and a culture built from the Language tag are made for each
                // prepared container.
                MapLabelFormatConverter converter = new MapLabelFormatConverter();
                CultureInfo info = new CultureInfo(this.Language.IetfLanguageTag);
                // Sets the container's Min and Max text, preferring the range's own output
                // strings.
                this.FormatLegendItem(range, legendItem, converter, info);

                // Radii are copied once here; later changes reach the markers only because the
                // property callback regenerates containers.
                legendItem.RadiusX = this.MarkerRadiusX;
                legendItem.RadiusY = this.MarkerRadiusY;

                // Without a ShapeFill the container keeps its own fill, stroke and stroke
                // thickness.
                if (range.ShapeFill != null)
                {
                    legendItem.Fill = range.ShapeFill.Fill;
                    legendItem.Stroke = range.ShapeFill.Stroke;
                    legendItem.StrokeThickness = range.ShapeFill.StrokeThickness;
                }
            }
        }

        /// <summary>
        /// Called when the Format value is changed.
        /// </summary>
        /// <param name="source">The source container.</param>
        /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void FormatPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Only realized containers are updated in place; nothing is regenerated.
            MapLegend legend = source as MapLegend;
            if (legend != null)
            {
                legend.FormatOutput();
            }
        }

        /// <summary>
        /// Called when the layer is set.
        /// </summary>
        /// <param name="source">The source container.</param>
        /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void LayerChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            MapLegend legend = source as MapLegend;
            if (legend != null)
            {
                // The old layer is checked as InformationLayer first and only then as
                // VisualizationLayer, and its Legend is cleared so it stops pointing here.
                InformationLayer oldInformationLayer = e.OldValue as InformationLayer; 
                if (oldInformationLayer != null)
                {
                    oldInformationLayer.Legend = null;
                }
                else
                {
                    VisualizationLayer oldVisualizationlayer = e.OldValue as VisualizationLayer;
                    if (oldVisualizationlayer != null)
                    {
                        oldVisualizationlayer.Legend = null;
                    }
                }

                // The new layer gets this legend; any other ILayer implementation is stored but
                // gets no link.
                InformationLayer newInformationLayer = e.NewValue as InformationLayer;
                if (newInformationLayer != null)
                {
                    newInformationLayer.Legend = legend;
                }
                else
                {
                    VisualizationLayer newVisualizationlayer = e.NewValue as VisualizationLayer;
                    if (newVisualizationlayer != null)
                    {
                        newVisualizationlayer.Legend = legend;
                    }
                }
            }
        }

        /// <summary>
        /// Called when the any of the layout properties changed.
        /// </summary>
        /// <param name="source">The source container.</param>
        /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void LayoutPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            MapLegend legend = source as MapLegend;
            if (legend != null)
            {
                // Discards any size derived from Width or Height, so the next measure starts again
                // from MarkerSize.
                legend.InternalMarkerSize = legend.MarkerSize;

                // Regenerating makes containers pick up the new radii and marker size during
                // preparation and measure.
                legend.RefreshContainers();
            }
        }

        /// <summary>
        /// Starts from MarkerSize and overrides only the axes that have an explicit Width or
        /// Height; the room used is the canvas's actual size when the canvas exists, else Width and
        /// Height.
        /// </summary>
        private Size CalculateMarkerShapeSize(double textSize)
        {
            Size markerShapeSize = this.MarkerSize;
            if (this.Items.Count > 0)
            {
                MapLegendCanvasItem firstLegendItem = this.ItemContainerGenerator.ContainerFromItem(this.Items[0]) as MapLegendCanvasItem;
                MapLegendCanvasItem lastLegendItem = this.ItemContainerGenerator.ContainerFromItem(this.Items[this.Items.Count - 1]) as MapLegendCanvasItem;

                Size legendSize = new Size(this.Width, this.Height);
                if (this.LegendCanvas != null)
                {
                    legendSize.Width = this.LegendCanvas.ActualWidth;
                    legendSize.Height = this.LegendCanvas.ActualHeight;
                }

                if (this.Width > 0.0)
                {
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        // When spacing alone fills the width, no room is left and the marker width
                        // is 0.
                        if (legendSize.Width > this.MarkerSpacing * (this.Items.Count - 1))
                        {
                            double firstLegendItemLength = firstLegendItem.MinLabel.DesiredSize.Width;
                            double lastLegendItemLength = lastLegendItem.MaxLabel.DesiredSize.Width;

                            // Width 200, four items, spacing 2, Between, end labels 30 and 50: (200
                            // - 6 - 40) / 4 = 38.5 per marker.
                            double requiredHorizontalSpace =
                                (legendSize.Width - this.MarkerSpacing * (this.Items.Count - 1) - (this.LabelLayout == LabelLayoutMode.Between ? (firstLegendItemLength + lastLegendItemLength) / 2 : 0)) /
                                this.Items.Count;

                            markerShapeSize.Width = Math.Max(0, requiredHorizontalSpace);
                        }
                        else
                        {
                            markerShapeSize.Width = 0.0;
                        }
                    }
                    else
                    {
                        // Vertical: markers and text sit side by side, so the marker gets the
                        // width left after the text and the gap, never below 0.
                        markerShapeSize.Width = Math.Max(0, legendSize.Width - textSize - MapLegendCanvasItem.TextRectGap);
                    }
                }

                if (this.Height > 0.0)
                {
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        // Horizontal: text sits under the markers, so the marker gets the height
                        // left after the text and the gap, never below 0.
                        markerShapeSize.Height = Math.Max(0, legendSize.Height - textSize - MapLegendCanvasItem.TextRectGap);
                    }
                    else
                    {
                        // When spacing alone fills the height, the marker height is 0.
                        if (legendSize.Height > this.MarkerSpacing * (this.Items.Count - 1))
                        {
                            double firstLegendItemLength = firstLegendItem.MinLabel.DesiredSize.Height;
                            double lastLegendItemLength = lastLegendItem.MaxLabel.DesiredSize.Height;

                            // Height 100, three items, spacing 2, Between, end labels 14 and 16
                            // high: (100 - 4 - 15) / 3 = 27 per marker.
                            double requiredVerticalSpace =
                                (legendSize.Height - this.MarkerSpacing * (this.Items.Count - 1) - (this.LabelLayout == LabelLayoutMode.Between ? (firstLegendItemLength + lastLegendItemLength) / 2 : 0)) /
                                this.Items.Count;

                            markerShapeSize.Height = Math.Max(0, requiredVerticalSpace);
                        }
                        else
                        {
                            markerShapeSize.Height = 0.0;
                        }
                    }
                }
            }

            return markerShapeSize;
        }

        /// <summary>
        /// Measures one container with the current marker size and returns the room its text takes
        /// beyond the marker; it also grows MaxLabelSize with both labels.
        /// </summary>
        private double CalculateTextSize(MapLegendCanvasItem legendItem)
        {
            double textSize;
            // Links the container to this legend before measuring; ClearContainerForItemOverride
            // removes the link.
            legendItem.Legend = this;
            this.MeasureLegendItem(legendItem);

            if (this.Orientation == Orientation.Horizontal)
            {
                // Example: desired height 45 with a 20-high marker leaves 25 for text and gap.
                textSize = legendItem.DesiredSize.Height - legendItem.MarkerHeight;
            }
            else
            {
                textSize = legendItem.DesiredSize.Width - legendItem.MarkerWidth;
            }

            // A collapsed MinLabel has a zero desired size, so it does not grow MaxLabelSize.
            double length = legendItem.MinLabel.DesiredSize.Width;
            double height = legendItem.MinLabel.DesiredSize.Height;

            this.MaxLabelSize = new Size(
                Math.Max(this.MaxLabelSize.Width, length),
                Math.Max(this.MaxLabelSize.Height, height));

            length = legendItem.MaxLabel.DesiredSize.Width;
            height = legendItem.MaxLabel.DesiredSize.Height;

            this.MaxLabelSize = new Size(
                Math.Max(this.MaxLabelSize.Width, length),
                Math.Max(this.MaxLabelSize.Height, height));
            return textSize;
        }

        /// <summary>
        /// A non-empty MaxOutput or MinOutput is used as is; null or empty falls back to the value
        /// formatted with Format and the given culture.
        /// </summary>
        private void FormatLegendItem(MapRange range, MapLegendCanvasItem item, MapLabelFormatConverter converter, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(range.MaxOutput))
            {
                item.Max = converter.Convert(range.MaxValue, typeof(string), this.Format, culture) as string;
            }
            else
            {
                item.Max = range.MaxOutput;
            }

            if (string.IsNullOrEmpty(range.MinOutput))
            {
                item.Min = converter.Convert(range.MinValue, typeof(string), this.Format, culture) as string;
            }
            else
            {
                item.Min = range.MinOutput;
            }
        }

        /// <summary>
        /// Only ranges that already have a container are reformatted; items without one are
        /// skipped.
        /// </summary>
        private void FormatOutput()
        {
            MapLabelFormatConverter converter = new MapLabelFormatConverter();
            CultureInfo info = new CultureInfo(this.Language.IetfLanguageTag);
            foreach (MapRange range in this.Items)
            {
                MapLegendCanvasItem item = this.ItemContainerGenerator.ContainerFromItem(range) as MapLegendCanvasItem;
                if (item != null)
                {
                    this.FormatLegendItem(range, item, converter, info);
                }
            }
        }

        private void MeasureLegendItem(MapLegendCanvasItem legendItem)
        {
            // Copies the legend's current marker size onto the container before each measure.
            legendItem.MarkerHeight = this.InternalMarkerSize.Height;
            legendItem.MarkerWidth = this.InternalMarkerSize.Width;
            // Without invalidation, Measure with the same infinite constraint could return the
            // cached result and ignore the new marker size.
            legendItem.InvalidateMeasure();
            // An infinite constraint gives the container's natural size, which the text-size math
            // depends on.
            legendItem.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        }

        /// <summary>
        /// Forces all containers to be regenerated so they are prepared again with the current
        /// properties, then asks for a new measure.
        /// </summary>
        private void RefreshContainers()
        {
            // Refresh containers because their properties have been changed.
            BindingExpression bindingExpression = this.GetBindingExpression(ItemsSourceProperty);
            // When ItemsSource is bound, clearing and re-setting the same binding regenerates
            // containers without losing the binding.
            if (bindingExpression != null && bindingExpression.ParentBinding != null)
            {
                this.ClearValue(ItemsSourceProperty);
                this.SetBinding(ItemsSourceProperty, bindingExpression.ParentBinding);
            }
            else if (this.ItemsSource != null)
            {
                // Setting null and then the same collection is needed because assigning the same
                // reference again would not change the property.
                IEnumerable source = this.ItemsSource;
                this.ItemsSource = null;
                this.ItemsSource = source;
            }
            else if (this.Items.Count > 0)
            {
                // Items cannot be changed while enumerated, so they are copied first, then cleared
                // and re-added in the same order.
                List<object> nonGeneratedContainers = new List<object>();

                foreach (object item in this.Items)
                {
                    nonGeneratedContainers.Add(item);
                }

                this.Items.Clear();

                foreach (object item in nonGeneratedContainers)
                {
                    this.Items.Add(item);
                }
            }

            // Runs in every case, including a legend with no items.
            this.InvalidateMeasure();
        }
    }
}
