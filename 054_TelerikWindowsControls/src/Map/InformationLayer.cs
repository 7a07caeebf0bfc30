/*
 * Hosts map items in an ItemsControl and places each one on a MapCanvas at a geographic position.
 * Each item's location, hotspot, zoom range, base zoom level and scales come from DataMappings
 * first. Failing that, they come from the item itself, its attached MapLayer properties, or those
 * of its generated ContentPresenter, and PrepareContainerForItemOverride copies them onto the
 * container; MapShape items, and templates whose root is a MapShape, also get fills or colorizer
 * colors there. Item changes, reader batches and map changes lead to SetRegionFromItems, which in
 * Dynamic mode fits Region around the items; a Region change then resizes the canvas. The canvas
 * is looked up lazily in the child tree and is tied to the map through OnMapChanged, which runs
 * again after template application, loading and arranging. Two flags, addItemsGroup and
 * internalSetLocation, hold back region fitting during a reader batch or while a container is
 * being prepared.
 */
namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Represents a layer that host item presenters that are containers (ContentPresenter) 
    /// for other elements.
    /// </summary>
    [TemplatePart(Name = ItemsPresenterPartName, Type = typeof(ItemsPresenter))]
    [System.Windows.Markup.ContentProperty("Items")]
    public class InformationLayer : MapLayer
    {
        #region Dependency properties

        /// <summary>
        /// Represents the Telerik.Windows.Controls.Map.InformationLayer.AllowDataTemplateForZoomLevel dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowDataTemplateForZoomLevelProperty = DependencyProperty.Register("AllowDataTemplateForZoomLevel", typeof(bool), typeof(InformationLayer), new PropertyMetadata(false, AllowDataTemplateForZoomLevelChanged));

        /// <summary>
        /// Represents the Telerik.Windows.Controls.Map.InformationLayer.ClusteredDataSource dependency property.
        /// </summary>
        public static readonly DependencyProperty ClusteredDataSourceProperty = DependencyProperty.Register("ClusteredDataSource", typeof(ClusteredDataSource), typeof(InformationLayer), new PropertyMetadata(null, ClusteredDataSourceChanged));

        /// <summary>
        /// Represents the Telerik.Windows.Controls.Map.InformationLayer.Colorizer dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorizerProperty = DependencyProperty.Register("Colorizer", typeof(IMapShapeColorizer), typeof(InformationLayer), new PropertyMetadata(null, ColorizerChanged));

        /// <summary>
        /// Represents the Telerik.Windows.Controls.Map.InformationLayer.DefaultInformationLayerTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultInformationLayerTemplateProperty = DependencyProperty.Register("DefaultInformationLayerTemplate", typeof(DataTemplate), typeof(InformationLayer), new PropertyMetadata());

        /// <summary>
        /// Represents the Telerik.Windows.Controls.Map.InformationLayer.MapShapeDataTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty MapShapeDataTemplateProperty = DependencyProperty.Register("MapShapeDataTemplate", typeof(DataTemplate), typeof(InformationLayer), new PropertyMetadata());

        /// <summary>
        /// Represents the Telerik.Windows.Controls.Map.InformationLayer.Reader dependency property.
        /// </summary>
        public static readonly DependencyProperty ReaderProperty = DependencyProperty.Register("Reader", typeof(MapShapeReaderBase), typeof(InformationLayer), new PropertyMetadata(null, MapShapeReaderChanged));

        /// <summary>
        /// Represents the Telerik.Windows.Controls.Map.InformationLayer.Region dependency property.
        /// </summary>
        public static readonly DependencyProperty RegionProperty = DependencyProperty.Register("Region", typeof(LocationRect), typeof(InformationLayer), new PropertyMetadata(new LocationRect(), RegionChanged));

        /// <summary>
        /// Represents the Telerik.Windows.Controls.Map.InformationLayer.RegionMode dependency property.
        /// </summary>
        public static readonly DependencyProperty RegionModeProperty = DependencyProperty.Register("RegionMode", typeof(RegionSizeMode), typeof(InformationLayer), new PropertyMetadata(RegionSizeMode.Dynamic, RegionModeChanged));

        /// <summary>
        /// Represents the Telerik.Windows.Controls.Map.InformationLayer.HighlightFill dependency property.
        /// </summary>
        public static readonly DependencyProperty HighlightFillProperty = DependencyProperty.Register("HighlightFill", typeof(MapShapeFill), typeof(InformationLayer), new PropertyMetadata(null, ShapeFillChangedHandler));

        /// <summary>
        /// Represents the Telerik.Windows.Controls.Map.InformationLayer.ShapeFill dependency property.
        /// </summary>
        public static readonly DependencyProperty ShapeFillProperty = DependencyProperty.Register("ShapeFill", typeof(MapShapeFill), typeof(InformationLayer), new PropertyMetadata(null, ShapeFillChangedHandler));

        /// <summary>
        /// Static class initializer.
        /// </summary>
        [System.ComponentModel.Description("Static class initializer.")]
        static InformationLayer()
        {
            // Points the default style key at this type, so the implicit style keyed by
            // InformationLayer supplies the control template that is expected to contain
            // PART_ItemsPresenter.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(InformationLayer), new FrameworkPropertyMetadata(typeof(InformationLayer)));
        }

        #endregion Dependency properties

        #region Private fields

        /// <summary>
        /// Fallback fill used by PrepareContainerForItemOverride when no colorizer is set and
        /// neither the shape nor the layer has a ShapeFill; each shape is given a Clone of it,
        /// never this instance itself.
        /// </summary>
        private readonly MapShapeFill defaultShapeFill = new MapShapeFill()
        {
            Fill = new SolidColorBrush(Color.FromArgb(127, 95, 127, 127)),
            StrokeThickness = 1,
            Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255))
        };

        /// <summary>
        /// Cached result of LayerCanvas; ResetMapControl sets it back to null after a template is
        /// applied, so the next access searches the new child tree.
        /// </summary>
        private MapCanvas itemsPanel;
        /// <summary>
        /// True between a reader's PreviewReadCompleted and ReadCompleted; while it is set,
        /// SetRegionFromItems does nothing, so the region is fitted once after the whole batch and
        /// not once per added shape.
        /// </summary>
        private bool addItemsGroup;
        /// <summary>
        /// True only while PrepareContainerForItemOverride writes attached properties onto a
        /// container; SetRegionFromItems returns early while it is set.
        /// </summary>
        private bool internalSetLocation;

        #endregion Private fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the InformationLayer class.
        /// </summary>
        public InformationLayer()
        {
            this.VerticalContentAlignment = VerticalAlignment.Top;
            this.HorizontalContentAlignment = HorizontalAlignment.Left;
            this.UseLayoutRounding = false;
            // Loaded runs OnMapChanged with the current map as both old and new value, which binds
            // the canvas, moves the cluster and zoom handlers, prepares the colorizer and fits the
            // region once the child tree exists.
            this.Loaded += this.InformationLayerLoaded;
        }

        #endregion Constructor

        #region Public properties

        /// <summary>
        /// Gets or sets a value indicating whether the data templates are enhanced to the zoom level on which they are initially created.
        /// </summary>
        public bool AllowDataTemplateForZoomLevel
        {
            get { return (bool)this.GetValue(AllowDataTemplateForZoomLevelProperty); }
            set { this.SetValue(AllowDataTemplateForZoomLevelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the clustered data source.
        /// </summary>
        public ClusteredDataSource ClusteredDataSource
        {
            get { return (ClusteredDataSource)this.GetValue(ClusteredDataSourceProperty); }
            set { this.SetValue(ClusteredDataSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the colorizer.
        /// </summary>
        public IMapShapeColorizer Colorizer
        {
            get { return (IMapShapeColorizer)this.GetValue(ColorizerProperty); }
            set { this.SetValue(ColorizerProperty, value); }
        }

        /// <summary>
        /// Read by every Get…FromItem helper; when it holds mappings for a member, those mappings
        /// are tried before any value carried by the item or its container.
        /// </summary>
        private readonly DataMappingCollection dataMappings = new DataMappingCollection();
        /// <summary>
        /// Gets the collection of data mappings for the items in the layer.
        /// Decides on which property of the object in the Items collection should bind.
        /// </summary>
        public DataMappingCollection DataMappings
        {
            get { return this.dataMappings; }
        }

        /// <summary>
        /// Gets or sets the data template to be placed inside of the presenter
        /// when the element in items is not a MapShape and there's not template set.
        /// </summary>
        public DataTemplate DefaultInformationLayerTemplate
        {
            get { return (DataTemplate)this.GetValue(DefaultInformationLayerTemplateProperty); }
            set { this.SetValue(DefaultInformationLayerTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the highlight fill of the map shapes in the collection.
        /// </summary>
        public MapShapeFill HighlightFill
        {
            get { return (MapShapeFill)this.GetValue(HighlightFillProperty); }
            set { this.SetValue(HighlightFillProperty, value); }
        }

        /// <summary>
        /// Gets or sets the data template to be set to the map shapes in the collection.
        /// </summary>
        public DataTemplate MapShapeDataTemplate
        {
            get { return (DataTemplate)this.GetValue(MapShapeDataTemplateProperty); }
            set { this.SetValue(MapShapeDataTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the reader used for reading the map shapes from a file to automatically fill the collection.
        /// </summary>
        public MapShapeReaderBase Reader
        {
            get { return (MapShapeReaderBase)this.GetValue(ReaderProperty); }
            set { this.SetValue(ReaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the region of the control. This is used for fitting the area in the specified region.
        /// </summary>
        public LocationRect Region
        {
            get { return (LocationRect)this.GetValue(RegionProperty); }
            // Every assignment, including the one made by SetRegionFromItems, runs RegionChanged,
            // which resizes the layer canvas.
            set { this.SetValue(RegionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the mode in which the region is set.
        /// </summary>
        public RegionSizeMode RegionMode
        {
            get { return (RegionSizeMode)this.GetValue(RegionModeProperty); }
            // Only Dynamic lets SetRegionFromItems overwrite Region; in any other mode Region
            // keeps whatever value the caller gave it.
            set { this.SetValue(RegionModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the fill of the map shapes in the collection.
        /// </summary>
        public MapShapeFill ShapeFill
        {
            get { return (MapShapeFill)this.GetValue(ShapeFillProperty); }
            set { this.SetValue(ShapeFillProperty, value); }
        }

        #endregion Public properties 

        #region Template parts

        /// <summary>
        /// Name the control template must give its ItemsPresenter; GetTemplateChild returns null
        /// when the template lacks it or has not been applied yet.
        /// </summary>
        private const string ItemsPresenterPartName = "PART_ItemsPresenter";

        /// <summary>
        /// Gets the ItemsPresenter of the layer.
        /// </summary>
        internal ItemsPresenter ItemsPresenter
        {
            get
            {
                return this.GetTemplateChild(ItemsPresenterPartName) as ItemsPresenter;
            }
        }
        #endregion Template parts

        #region Internal properties

        /// <summary>
        /// Gets the layer canvas.
        /// </summary>
        internal MapCanvas LayerCanvas
        {
            get
            {
                // A failed search is not cached: itemsPanel stays null and each later access
                // searches again, so callers must handle a null canvas until the template and
                // items panel exist.
                if (this.itemsPanel == null)
                {
                    this.itemsPanel = this.FindChildByType<MapCanvas>();
                }

                return this.itemsPanel;
            }
        }

        private MapLegend legend;
        internal MapLegend Legend
        {
            get { return this.legend; }
            set
            {
                legend = value;
                // A newly set legend is filled at once from the current colorizer, which is passed
                // as sender; assigning null only clears the field.
                if (legend != null)
                {
                    UpdateLegend(this.Colorizer, null);
                }
            }
        }

        internal System.Threading.ManualResetEvent ArrangedHandler { get; set; }
        #endregion Internal properties

        #region Public methods

        /// <summary>
        /// Gets the elements which have location in the specified LocationRect (the elements for which their locations are Inside the LocationRect).
        /// </summary>
        /// <param name="rectangle">The LocationRect.</param>
        public IEnumerable<object> GetElementsInRectangle(LocationRect rectangle)
        {
            // The enumeration is lazy, so nothing runs until the caller iterates; it yields
            // nothing when there is no map or the map is not initialized yet.
            if (this.MapControl != null && this.MapControl.IsInitialized)
            {
                rectangle.MapControl = this.MapControl;

                foreach (object item in this.Items)
                {
                    Location itemLocation = this.GetLocationFromItem(item);

                    // Each item is tested only by its anchor location, not by its rendered extent;
                    // items whose location cannot be resolved stay out.
                    if (!itemLocation.IsEmpty && rectangle.Contains(itemLocation))
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a LocationRect of an element (map shape or presenter).
        /// </summary>
        /// <param name="item">The element.</param>
        public LocationRect GetGeoBounds(object item)
        {
            LocationRect geoBounds = new LocationRect();
            // The anchor location is used only in the element branch, where pixel size is
            // converted to degrees at that point.
            Location location = this.GetLocationFromItem(item);
            Location northwest = Location.Empty;
            Location southeast = Location.Empty;

            MapShape shape = item as MapShape;
            // A MapShape carries its own geographic bounds, so no pixel measurement is needed for
            // it.
            if (shape != null)
            {
                geoBounds = shape.GeographicalBounds;
                geoBounds.MapControl = this.MapControl;
            }
            else
            {
                FrameworkElement elem = item as FrameworkElement;
                if (elem == null)
                {
                    // A data item that is not an element is measured through its generated
                    // container; without one, elemSize stays zero and the result is an empty
                    // LocationRect.
                    elem = this.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                }

                Size elemSize = new Size();
                if (elem != null)
                {
                    // Size per axis: an explicit Width or Height if positive (an unset one is NaN
                    // and fails the test), else the laid-out actual size, else the measured
                    // desired size.
                    if (elem.Width > 0)
                    {
                        elemSize.Width = elem.Width;
                    }
                    else if (elem.ActualWidth > 0)
                    {
                        elemSize.Width = elem.ActualWidth;
                    }
                    else
                    {
                        elemSize.Width = elem.DesiredSize.Width;
                    }

                    if (elem.Height > 0)
                    {
                        elemSize.Height = elem.Height;
                    }
                    else if (elem.ActualHeight > 0)
                    {
                        elemSize.Height = elem.ActualHeight;
                    }
                    else
                    {
                        elemSize.Height = elem.DesiredSize.Height;
                    }
                }

                // Both sides must be positive to build bounds. Worked example: a corner at
                // latitude 50, longitude 10 and a pixel size that converts to 2 degrees wide and 1
                // high give southeast (49, 12), since the height is subtracted going south and the
                // width is added going east.
                if (elemSize.Width > 0 && elemSize.Height > 0)
                {
                    northwest = this.LayerCanvas.GetCornerLocation(elem);
                    Size geoSize = this.MapControl.GetGeoSize(location, elemSize);
                    southeast = new Location(northwest.Latitude - geoSize.Height, northwest.Longitude + geoSize.Width);
                    geoBounds = new LocationRect(northwest, southeast);
                    geoBounds.MapControl = this.MapControl;
                }
            }

            return geoBounds;
        }

        /// <summary>
        /// Gets a collection of the items (map shape or presenters) in the specified location.
        /// </summary>
        /// <param name="location">The location.</param>
        public IEnumerable<object> GetItemsInLocation(Location location)
        {
            // Hit-tests the layer at the screen point of the location; the result is produced
            // lazily as the caller iterates.
            IEnumerable<UIElement> elements = MapMathHelper.GetElementsInHostCoordinates<UIElement>(this, location.GetPoint(this.MapControl));

            foreach (UIElement element in elements)
            {
                // Enumeration stops at the first ItemsPresenter reached, so elements listed after
                // it are never examined.
                if (element is ItemsPresenter)
                {
                    break;
                }

                ContentPresenter presenter = element as ContentPresenter;
                if (presenter != null)
                {
                    // A presenter is mapped back to the item it displays; a null item is skipped.
                    object item = this.ItemContainerGenerator.ItemFromContainer(presenter);
                    if (item != null)
                    {
                        yield return item;
                    }
                }
                else
                {
                    // Other elements are returned themselves, but only when their own attached
                    // MapLayer location is set.
                    FrameworkElement frmElement = element as FrameworkElement;
                    if (frmElement != null)
                    {
                        Location elementLocation = MapLayer.GetLocation(frmElement);
                        if (!elementLocation.IsEmpty)
                        {
                            yield return frmElement;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets an item to be re-arranged.
        /// </summary>
        public void ArrangeItem(object item)
        {
            FrameworkElement elem = item as FrameworkElement;
            // MapShapes are never their own containers (see IsItemItsOwnContainerOverride), so
            // they and plain data items are mapped to their ContentPresenter; other elements go to
            // the canvas directly, and items with no generated container are ignored.
            if (elem == null || item is MapShape)
            {
                elem = this.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
            }

            if (elem != null)
            {
                this.LayerCanvas.ArrangeItem(elem);
            }
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            base.Dispose();

            // Only one of the three branches applies: an ItemsSource set through a binding is
            // removed with ClearValue, which drops the binding; otherwise a directly set
            // ItemsSource is set to null, or inline Items are cleared.
            BindingExpression itemsSourceBindingExpression = this.GetBindingExpression(ItemsControl.ItemsSourceProperty);
            if (itemsSourceBindingExpression != null && itemsSourceBindingExpression.ParentBinding != null)
            {
                this.ClearValue(ItemsControl.ItemsSourceProperty);
            }
            else if (this.ItemsSource != null)
            {
                this.ItemsSource = null;
            }
            else if (this.Items.Count > 0)
            {
                this.Items.Clear();
            }

            if (this.LayerCanvas != null)
            {
                this.LayerCanvas.Dispose();
            }

            // Setting these to null runs their change callbacks. The reader's events are unhooked
            // and its Layer cleared, the colorizer's UpdateLegend handler is removed, and
            // ShapeFillChangedHandler walks the items again. Setting Legend to null only clears
            // the field.
            this.Reader = null;
            this.Colorizer = null;
            this.ShapeFill = null;
            this.HighlightFill = null;
            this.Legend = null;
        }

        /// <summary>
        /// Gets the boundaries of the destination view port according to the locations of all the Items in the collection. The bounds are fitted as a single MapShape depending on the type of the items.
        /// </summary>
        public LocationRect GetBestView(IEnumerable<object> itemsList)
        {
            // Passes true, so non-shape items contribute their whole on-screen box at the current
            // zoom rather than just their anchor point; SetRegionFromItems calls the overload with
            // false instead.
            return this.GetBestView(itemsList, true);
        }

        /// <inheritdoc/>
        public override void MultiscaleImage_MotionFinished(object sender, RoutedEventArgs e)
        {
            // Forwarded only once the canvas exists; before that the event is dropped.
            if (this.LayerCanvas != null)
            {
                this.LayerCanvas.MultiscaleImage_MotionFinished(sender, e);
            }
        }

        /// <inheritdoc/>
        public override void MultiscaleImage_ViewportChanged(object sender, RoutedEventArgs e)
        {
            if (this.LayerCanvas != null)
            {
                this.LayerCanvas.MultiscaleImage_ViewportChanged(sender, e);
            }
        }

        /// <inheritdoc/>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Items present before this template was applied have their containers rebuilt through
            // the same rebinding used after zooming.
            if (this.Items.Count > 0)
            {
                this.RebindItems();
            }

            // Runs after the rebinding; it unbinds the old canvas, drops the cached reference and
            // reconnects whatever canvas the new template provides.
            this.ResetMapControl();
        }

        /// <summary>
        /// Gets the value (if the member is of type double).
        /// </summary>
        internal static double GetDoubleFromContentPresenter(ContentPresenter presenter, DataMember dataMember)
        {
            return MapMathHelper.GetDoubleFromContentPresenter(presenter, dataMember);
        }

        /// <summary>
        /// Gets the hotspot.
        /// </summary>
        internal static HotSpot GetHotspotFromContentPresenter(ContentPresenter presenter)
        {
            // Search order: the presenter's attached HotSpot, its first visual child, that child's
            // first visual child, then the presenter's Content when it is a DependencyObject; the
            // first non-null hotspot wins. Unlike the location and zoom-range helpers, this one
            // goes two visual levels deep.
            HotSpot hotspot = null;

            if (presenter != null)
            {
                hotspot = MapLayer.GetHotSpot(presenter);

                if (hotspot == null)
                {
                    if (VisualTreeHelper.GetChildrenCount(presenter) > 0)
                    {
                        FrameworkElement firstChild = VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement;
                        if (firstChild != null)
                        {
                            hotspot = MapLayer.GetHotSpot(firstChild);
                            if (hotspot == null)
                            {
                                if (VisualTreeHelper.GetChildrenCount(firstChild) > 0)
                                {
                                    firstChild = VisualTreeHelper.GetChild(firstChild, 0) as FrameworkElement;
                                    hotspot = MapLayer.GetHotSpot(firstChild);
                                }
                            }
                        }
                    }

                    if (hotspot == null)
                    {
                        DependencyObject content = presenter.Content as DependencyObject;
                        if (content != null)
                        {
                            hotspot = MapLayer.GetHotSpot(content);
                        }
                    }
                }
            }

            return hotspot;
        }

        /// <summary>
        /// Gets the location.
        /// </summary>
        internal static Location GetLocationFromContentPresenter(ContentPresenter presenter)
        {
            // Same kind of fallback as the hotspot lookup, but only one visual level deep:
            // presenter, its first visual child, then Content; Location.Empty means nothing was
            // found at any step.
            Location location = Location.Empty;
            if (presenter != null)
            {
                location = MapLayer.GetLocation(presenter);

                if (location.IsEmpty)
                {
                    if (VisualTreeHelper.GetChildrenCount(presenter) > 0)
                    {
                        FrameworkElement firstChild = VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement;
                        if (firstChild != null)
                        {
                            location = MapLayer.GetLocation(firstChild);
                        }
                    }

                    if (location.IsEmpty)
                    {
                        DependencyObject content = presenter.Content as DependencyObject;
                        if (content != null)
                        {
                            location = MapLayer.GetLocation(content);
                        }
                    }
                }
            }

            return location;
        }

        /// <summary>
        /// Gets the zoom range.
        /// </summary>
        internal static ZoomRange GetZoomRangeFromContentPresenter(ContentPresenter presenter)
        {
            // Mirrors GetLocationFromContentPresenter for the attached ZoomRange; ZoomRange.Empty
            // means nothing was found at any step.
            ZoomRange zoomRange = ZoomRange.Empty;
            if (presenter != null)
            {
                zoomRange = MapLayer.GetZoomRange(presenter);

                if (zoomRange.IsEmpty)
                {
                    if (VisualTreeHelper.GetChildrenCount(presenter) > 0)
                    {
                        FrameworkElement firstChild = VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement;
                        if (firstChild != null)
                        {
                            zoomRange = MapLayer.GetZoomRange(firstChild);
                        }
                    }

                    if (zoomRange.IsEmpty)
                    {
                        DependencyObject content = presenter.Content as DependencyObject;
                        if (content != null)
                        {
                            zoomRange = MapLayer.GetZoomRange(content);
                        }
                    }
                }
            }

            return zoomRange;
        }

        /// <summary>
        /// Gets the location from the specified object.
        /// </summary>
        internal static Location MapDataToLocation(object dataItem, Location location, DataMapping itemMapping)
        {
            // Reads the mapped field from the data item by name. A null value returns
            // Location.Empty, which also discards any coordinate set by earlier mappings for the
            // same item.
            object value = Telerik.Windows.Data.ObjectDataBinder.GetValue(dataItem, itemMapping.FieldName);
            if (value == null)
            {
                return Location.Empty;
            }

            // Each mapping fills only its own part of the location passed in, and
            // GetLocationFromItem feeds each result into the next call. Example: fields Lat = 42.7
            // and Lon = 23.3, mapped as Latitude and Longitude, set latitude 42.7 and longitude
            // 23.3 on the same location.
            switch (itemMapping.ValueMember)
            {
                case DataMember.Location:
                    if (value is Location)
                    {
                        Location valueLocation = (Location)value;
                        location.Latitude = valueLocation.Latitude;
                        location.Longitude = valueLocation.Longitude;
                    }
                    else
                    {
                        // Values that are not a Location go through LocationConverter; a type it
                        // cannot convert from leaves the location unchanged.
                        LocationConverter locationConverter = new LocationConverter();
                        if (locationConverter.CanConvertFrom(null, value.GetType()))
                        {
                            Location parsedLocation = (Location)locationConverter.ConvertFrom(value);
                            location.Latitude = parsedLocation.Latitude;
                            location.Longitude = parsedLocation.Longitude;
                        }
                    }

                    break;

                case DataMember.Latitude:
                    location.Latitude = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case DataMember.Longitude:
                    location.Longitude = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                    break;
            }

            return location;
        }

        /// <summary>
        /// Sets the visible Region depending on the collection Items.
        /// </summary>
        internal void SetRegionFromItems()
        {
            // Skips the fit during a reader batch, while a container is being prepared, until the
            // canvas is bound to this layer, while the map or its provider is missing, and
            // whenever RegionMode is not Dynamic.
            if (!this.addItemsGroup && !this.internalSetLocation && this.LayerCanvas != null && this.LayerCanvas.Layer != null && this.MapControl != null && this.MapControl.Provider != null && this.RegionMode == RegionSizeMode.Dynamic)
            {
                // Passing false fits only anchor locations and MapShape bounds, leaving element
                // pixel sizes out.
                LocationRect bestView = this.GetBestView(this.GetEnumerableForItems(), false);
                if (this.Items.Count > 0)
                {
                    // A best view with no extent is padded to a tiny box so the canvas gets a
                    // usable region; for example, a northwest of (10, 20) gives a southeast of
                    // (9.9999, 20.0001).
                    if (bestView.IsEmpty)
                    {
                        bestView = new LocationRect(bestView.Northwest, new Location(bestView.Northwest.Latitude - 0.0001, bestView.Northwest.Longitude + 0.0001));
                    }
                    else if (bestView.GeoSize.Width == 0)
                    {
                        bestView = new LocationRect(bestView.Northwest, new Location(bestView.Southeast.Latitude, bestView.Southeast.Longitude + 0.0001));
                    }
                    else if (bestView.GeoSize.Height == 0)
                    {
                        bestView = new LocationRect(bestView.Northwest, new Location(bestView.Southeast.Latitude - 0.0001, bestView.Southeast.Longitude));
                    }
                }
                else
                {
                    // With no items, the region goes back to an empty LocationRect.
                    bestView = new LocationRect();
                }

                this.Region = bestView;
            }
        }

        /// <inheritdoc/>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Connects a canvas that exists but has not been given a map yet, passing the current
            // map as both old and new value; it does nothing once the canvas has a map.
            if (this.LayerCanvas != null && this.LayerCanvas.MapControl == null)
            {
                this.OnMapChanged(this.MapControl, this.MapControl);
            }

            return base.ArrangeOverride(finalSize);
        }

        /// <inheritdoc/>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            UIElement uiElement = element as UIElement;
            // Tells the canvas to forget the container of a removed item; before the canvas
            // exists, nothing happens.
            if (this.LayerCanvas != null && uiElement != null)
            {
                this.LayerCanvas.RemoveInternalItem(uiElement);
            }
        }

        /// <summary>
        /// When implemented in a derived class, returns class-specific <see cref="T:System.Windows.DependencyObject" /> objects for elements that are used to display those items.
        /// </summary>
        /// <returns>
        /// Class-specific <see cref="T:System.Windows.DependencyObject" /> objects that are generated to display the items, typically derived from <see cref="T:System.Windows.FrameworkElement" />. The default implementation clears resources for the appropriate container element for this item control.
        /// </returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each item that is not its own container is wrapped in a ContentPresenter;
            // PrepareContainerForItemOverride copies the MapLayer attached values onto it.
            return new ContentPresenter();
        }

        /// <inheritdoc/>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            MapShape shape = item as MapShape;
            // Framework elements other than MapShapes are their own containers; MapShapes and
            // plain data objects get a ContentPresenter, so a MapShape item is always shown
            // through MapShapeDataTemplate.
            return shape == null && item is FrameworkElement;
        }

        /// <summary>
        /// Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.
        /// </summary>
        [System.ComponentModel.Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Applies the default style key through StyleManager once initialization has finished,
            // alongside the metadata override in the static constructor.
            StyleManager.SetDefaultStyleKey(this, typeof(InformationLayer));
        }

        /// <inheritdoc/>        
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // Runs on every collection change before any colorizer work; it is a no-op during
            // reader batches.
            this.SetRegionFromItems();

            // Colorizer work needs both the ResetOnItemsChanged usage flag and the
            // ResetOnItemsChanged property; the reader handlers turn the property off for a batch,
            // so shapes added during a read do not each re-prepare the colorizer.
            if (this.Colorizer != null && ((this.Colorizer.UsageMode & ColorizerUsageMode.ResetOnItemsChanged) != 0 && this.Colorizer.ResetOnItemsChanged))
            {
                IEnumerable<object> elements = null;
                // With NewItemReset, a pure addition prepares the colorizer from the added items
                // only; replaces, removals, resets, or additions without that flag prepare it from
                // all items.
                if ((this.Colorizer.UsageMode & ColorizerUsageMode.NewItemReset) != 0 && e.NewItems != null && e.NewItems.Count > 0)
                {
                    if (e.OldItems == null || e.OldItems.Count == 0)
                    {
                        elements = this.GetElementsForColorizerReset(e.NewItems);
                    }
                }

                if (elements == null)
                {
                    elements = this.GetElementsForColorizerReset();
                }

                // The element sequences are lazy, so shapes without a map receive this layer's map
                // only as Prepare enumerates them.
                this.Colorizer.Prepare(elements);

                // Unless the colorizer colors items separately, a successful Prepare is followed
                // by coloring every item, not only the new ones, through a fresh enumeration.
                if (this.Colorizer.IsPrepared && (this.Colorizer.UsageMode & ColorizerUsageMode.Separately) == 0)
                {
                    elements = this.GetElementsForColorizerReset();
                    this.Colorizer.Colorize(elements);
                }
            }
        }

        /// <inheritdoc/>        
        protected override void OnItemTemplateSelectorChanged(DataTemplateSelector oldItemTemplateSelector, DataTemplateSelector newItemTemplateSelector)
        {
            base.OnItemTemplateSelectorChanged(oldItemTemplateSelector, newItemTemplateSelector);

            // Keeps a selector's Layer back-reference on the layer that currently uses it;
            // selector types other than MapDataTemplateSelector are ignored.
            MapDataTemplateSelector oldTemplateSelector = oldItemTemplateSelector as MapDataTemplateSelector;
            if (oldTemplateSelector != null)
            {
                oldTemplateSelector.Layer = null;
            }

            MapDataTemplateSelector newTemplateSelector = newItemTemplateSelector as MapDataTemplateSelector;
            if (newTemplateSelector != null)
            {
                newTemplateSelector.Layer = this;
            }
        }

        /// <inheritdoc/>        
        protected override void OnMapChanged(RadMap oldMap, RadMap newMap)
        {
            if (this.LayerCanvas != null)
            {
                // Binds the canvas to this layer and the new map only when it is not already bound
                // to that map.
                if (this.LayerCanvas.MapControl != newMap)
                {
                    this.LayerCanvas.Layer = this;
                    this.LayerCanvas.MapControl = newMap;
                }
            }

            if (this.ClusteredDataSource != null)
            {
                // The clustered source moves its map handlers from the old map to the new one and
                // refreshes only when there is a new map.
                this.ClusteredDataSource.DetachHandlersFromMapEvents(oldMap);
                this.ClusteredDataSource.AttachHandlersToMapEvents(newMap);

                if (newMap != null)
                {
                    this.ClusteredDataSource.Refresh();
                }
            }

            if (newMap != null)
            {
                // Updates the zoomRange associated with the DataTemplate
                this.OnAllowDataTemplateForZoomLevelChanged(this.AllowDataTemplateForZoomLevel, this.AllowDataTemplateForZoomLevel);

                // A colorizer that is not prepared yet is prepared from the current items and then
                // colors them all, unless it works separately.
                if (this.Colorizer != null && !this.Colorizer.IsPrepared)
                {
                    IEnumerable<object> elements = this.GetElementsForColorizerReset();
                    this.Colorizer.Prepare(elements);
                    if (this.Colorizer.IsPrepared && (this.Colorizer.UsageMode & ColorizerUsageMode.Separately) == 0)
                    {
                        this.Colorizer.Colorize(elements);
                    }
                }

                // The region is refitted when the map changed, or when it is still empty although
                // items exist; a call with the same map keeps a region that is already set.
                if ((this.Region.IsEmpty && this.Items.Count > 0) || oldMap != newMap)
                {
                    this.SetRegionFromItems();
                }
            }
        }

        /// <inheritdoc/>        
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            IExtendedData itemCast = item as IExtendedData;
            // In Separately mode, each data item that implements IExtendedData is colored as its
            // container is prepared, before any template is applied.
            if (this.Colorizer != null && (this.Colorizer.UsageMode & ColorizerUsageMode.Separately) != 0 && itemCast != null)
            {
                this.Colorizer.SetColor(itemCast);
            }

            ContentPresenter container = element as ContentPresenter;
            if (container != null)
            {
                MapShape itemAsMapShape = item as MapShape;
                DataTemplate template = null;

                // A container without its own Style gets ItemContainerStyle, or the style picked
                // by ItemContainerStyleSelector when ItemContainerStyle is null. Once a style is
                // applied, the presenter's ContentTemplate is read, so a template set by that
                // style counts as an explicit template below.
                if (element.GetValue(FrameworkElement.StyleProperty) == null)
                {
                    Style elementStyle = this.ItemContainerStyle;

                    if (elementStyle == null)
                    {
                        if (this.ItemContainerStyleSelector != null)
                        {
                            elementStyle = this.ItemContainerStyleSelector.SelectStyle(item, element);
                        }
                    }

                    if (elementStyle != null)
                    {
                        element.SetValue(FrameworkElement.StyleProperty, elementStyle);

                        template = container.ContentTemplate;
                    }
                }

                // The base preparation runs after the style is set and before the template
                // decisions, so those decisions see what the base applied.
                base.PrepareContainerForItemOverride(element, item);

                // Template choice: a non-shape item with no ItemTemplate, selector or style
                // template gets DefaultInformationLayerTemplate; a MapShape item gets
                // MapShapeDataTemplate. Otherwise the selector's or container's template is
                // instantiated once here, and if its root is a MapShape, that shape replaces the
                // presenter's content.
                if (this.ItemTemplate == null && this.ItemTemplateSelector == null && template == null && itemAsMapShape == null)
                {
                    container.ContentTemplate = this.DefaultInformationLayerTemplate;
                }
                else if (itemAsMapShape != null)
                {
                    // Adding Setting MapControl to MapLayerShape
                    itemAsMapShape.MapControl = this.MapControl;
                    container.ContentTemplate = this.MapShapeDataTemplate;
                }
                else if (this.ItemTemplateSelector != null)
                {
                    DataTemplate itemTemplate = this.ItemTemplateSelector.SelectTemplate(item, element);
                    if (itemTemplate != null)
                    {
                        itemAsMapShape = this.PreprocessMapShapeTemplate(itemTemplate, container, item);
                    }
                }
                else if (container.ContentTemplate != null)
                {
                    itemAsMapShape = this.PreprocessMapShapeTemplate(container.ContentTemplate, container, item);
                }

                // Fills are assigned only when there is no colorizer. A shape keeps its own
                // ShapeFill; otherwise it gets a clone of the layer's ShapeFill, or of the
                // built-in default. HighlightFill is set only when the layer has one.
                if (itemAsMapShape != null && this.Colorizer == null)
                {
                    if (itemAsMapShape.ShapeFill == null)
                    {
                        if (this.ShapeFill != null)
                        {
                            itemAsMapShape.ShapeFill = this.ShapeFill.Clone();
                        }
                        else
                        {
                            itemAsMapShape.ShapeFill = defaultShapeFill.Clone();
                        }
                    }

                    if (itemAsMapShape.HighlightFill == null)
                    {
                        if (this.HighlightFill != null)
                        {
                            itemAsMapShape.HighlightFill = this.HighlightFill.Clone();
                        }
                    }
                }

                // Allows the properties on the presenter to not be overwritten with the dependency Properties
                this.internalSetLocation = true;

                // Each value is resolved through DataMappings, the item, or its container (see the
                // Get…FromItem helpers) and written onto the container as found, including null,
                // empty or NaN results.
                HotSpot hotspot = this.GetHotSpotFromItem(item);
                MapLayer.SetHotSpot(container, hotspot);

                ZoomRange zoomRange = this.GetZoomRangeFromItem(item);
                MapLayer.SetZoomRange(container, zoomRange);

                double zoomLevel = this.GetDoubleFromItem(item, DataMember.ZoomLevel);
                // BaseZoomLevel, MaxScale and MinScale come from GetDoubleFromItem, which yields
                // NaN when nothing is mapped or attached.
                MapLayer.SetBaseZoomLevel(container, zoomLevel);

                double maxScaleForMode = this.GetDoubleFromItem(item, DataMember.MaxScale);
                MapLayer.SetMaxScale(container, maxScaleForMode);

                double minScaleForMode = this.GetDoubleFromItem(item, DataMember.MinScale);
                MapLayer.SetMinScale(container, minScaleForMode);

                // Location is written last, after the hotspot, zoom range and scales are already
                // on the container.
                Location location = this.GetLocationFromItem(item);
                MapLayer.SetLocation(container, location);

                this.internalSetLocation = false;
            }
        }

        /// <inheritdoc/>
        protected override void SetClip(Size size)
        {
            // Clips the layer to its own rectangle starting at the origin; until both the map and
            // the canvas exist, no clip is set.
            if (this.MapControl != null && this.LayerCanvas != null)
            {
                RectangleGeometry clipGeometry = new RectangleGeometry() { Rect = new Rect(new Point(), size) };
                this.Clip = clipGeometry;
            }
        }

        /// <summary>
        /// Event handler for change the AllowDataTemplateForZoomLevelProperty.
        /// </summary>
        private static void AllowDataTemplateForZoomLevelChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            InformationLayer informationLayer = source as InformationLayer;
            if (informationLayer != null)
            {
                // Passes old and new values so the instance can move its ZoomingFinished
                // subscription.
                informationLayer.OnAllowDataTemplateForZoomLevelChanged((bool)eventArgs.OldValue, (bool)eventArgs.NewValue);
            }
        }

        /// <summary>
        /// Gets the value (if the member is of type double).
        /// </summary>
        private static double GetDoubleFromDependencyObject(DependencyObject objectItem, DataMember dataMember)
        {
            return MapMathHelper.GetDoubleFromDependencyObject(objectItem, dataMember);
        }

        /// <summary>
        /// Gets the element's size in pixels.
        /// </summary>
        private static Size GetElementPixelSize(FrameworkElement element)
        {
            // Per axis: an explicit Width or Height if positive, else ActualWidth or ActualHeight
            // if positive, else DesiredSize; a null element gives a zero size, which GetBestView
            // treats as having no box.
            Size elemSize = new Size();
            if (element != null)
            {
                if (element.Width > 0)
                {
                    elemSize.Width = element.Width;
                }
                else if (element.ActualWidth > 0)
                {
                    elemSize.Width = element.ActualWidth;
                }
                else
                {
                    elemSize.Width = element.DesiredSize.Width;
                }

                if (element.Height > 0)
                {
                    elemSize.Height = element.Height;
                }
                else if (element.ActualHeight > 0)
                {
                    elemSize.Height = element.ActualHeight;
                }
                else
                {
                    elemSize.Height = element.DesiredSize.Height;
                }
            }

            return elemSize;
        }

        /// <summary>
        /// Gets the new corner relative to the previous and current 
        /// </summary>
        /// <param name="corner">The current corner.</param>
        /// <param name="location">The new location</param>
        /// <param name="isNorthEast">Determines if the corner is NorthEast.</param>     
        private static Location UpdateCorner(Location corner, Location location, bool isNorthEast)
        {
            // An empty corner is seeded with the location, even an empty one; after that, empty
            // locations are ignored. The north-east corner keeps the largest latitude and
            // longitude and the other keeps the smallest. Example: corner (10, 20) and location
            // (15, 5) give (15, 20) for north-east and (10, 5) otherwise.
            if (corner.IsEmpty)
            {
                corner = location;
            }
            else if (!location.IsEmpty)
            {
                if (isNorthEast)
                {
                    corner.Latitude = Math.Max(corner.Latitude, location.Latitude);
                    corner.Longitude = Math.Max(corner.Longitude, location.Longitude);
                }
                else
                {
                    corner.Latitude = Math.Min(corner.Latitude, location.Latitude);
                    corner.Longitude = Math.Min(corner.Longitude, location.Longitude);
                }
            }

            return corner;
        }

        /// <summary>
        /// Event handler for change of the ShapeFill or HighlightFill.
        /// </summary>
        private static void ShapeFillChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            InformationLayer informationLayer = source as InformationLayer;
            if (informationLayer != null)
            {
                // Visits each entry of Items that is a MapShape, or a ContentPresenter whose
                // Content is one, and fills only a missing ShapeFill or HighlightFill, assigning
                // the layer's instances themselves rather than clones.
                foreach (object itemObject in informationLayer.Items)
                {
                    MapShape shape = itemObject as MapShape;
                    if (shape == null)
                    {
                        ContentPresenter container = itemObject as ContentPresenter;
                        if (container != null)
                        {
                            shape = container.Content as MapShape;
                        }
                    }

                    if (shape != null)
                    {
                        if (shape.ShapeFill == null)
                        {
                            shape.ShapeFill = informationLayer.ShapeFill;
                        }

                        if (shape.HighlightFill == null)
                        {
                            shape.HighlightFill = informationLayer.HighlightFill;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for change of the Reader property.
        /// </summary>
        private static void MapShapeReaderChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            InformationLayer informationLayer = source as InformationLayer;
            if (informationLayer != null)
            {
                MapShapeReaderBase reader;
                // The old reader is fully disconnected (both events and Layer) before the new one
                // is connected, so only the reader currently in the property reports to this
                // layer.
                if (eventArgs.OldValue != null)
                {
                    reader = (MapShapeReaderBase)eventArgs.OldValue;

                    reader.PreviewReadCompleted -= informationLayer.Reader_PreviewReadCompleted;
                    reader.ReadCompleted -= informationLayer.Reader_ReadCompleted;
                    reader.Layer = null;
                }

                reader = (MapShapeReaderBase)eventArgs.NewValue;
                if (reader != null)
                {
                    // Layer is set before the events are hooked up.
                    reader.Layer = informationLayer;

                    reader.PreviewReadCompleted += informationLayer.Reader_PreviewReadCompleted;
                    reader.ReadCompleted += informationLayer.Reader_ReadCompleted;
                }
            }
        }

        private static void ClusteredDataSourceChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            InformationLayer informationLayer = source as InformationLayer;
            if (informationLayer != null)
            {
                // Detaches the previous clustered source before attaching the new one; either
                // value may be null.
                ClusteredDataSource oldCluster = eventArgs.OldValue as ClusteredDataSource;
                if (oldCluster != null)
                {
                    oldCluster.DetachFromLayer(informationLayer);
                }

                ClusteredDataSource newCluster = eventArgs.NewValue as ClusteredDataSource;
                if (newCluster != null)
                {
                    newCluster.AttachToLayer(informationLayer);
                }
            }
        }

        /// <summary>
        /// Event handler for change of the Colorizer property.
        /// </summary>
        private static void ColorizerChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            InformationLayer informationLayer = source as InformationLayer;
            if (informationLayer != null)
            {
                // Moves the UpdateLegend subscription from the old colorizer to the new one, so
                // only the current colorizer refreshes the legend.
                IMapShapeColorizer colorizer = eventArgs.OldValue as IMapShapeColorizer;
                if (colorizer != null)
                {
                    colorizer.UpdateLegend -= informationLayer.UpdateLegend;
                }

                colorizer = eventArgs.NewValue as IMapShapeColorizer;
                if (colorizer != null)
                {
                    colorizer.UpdateLegend += informationLayer.UpdateLegend;
                }
            }
        }

        /// <summary>
        /// Event handler for change of the Region property.
        /// </summary>
        private static void RegionChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            InformationLayer informationLayer = source as InformationLayer;
            // Ignored until the canvas exists.
            if (informationLayer != null && informationLayer.LayerCanvas != null)
            {
                informationLayer.LayerCanvas.Resize();
            }
        }

        /// <summary>
        /// Event handler for change of the RegionMode property.
        /// </summary>
        private static void RegionModeChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            InformationLayer informationLayer = source as InformationLayer;
        }

        /// <summary>
        /// Gets the hotspot from the specified object.
        /// </summary>
        private static HotSpot MapDataToHotspot(object dataItem, HotSpot hotspot, DataMapping itemMapping)
        {
            // A null field value returns null, which discards any hotspot built by earlier
            // mappings. Otherwise a hotspot is created on first use, and each mapping sets its own
            // part, so separate X and Y mappings combine in one instance.
            object value = Telerik.Windows.Data.ObjectDataBinder.GetValue(dataItem, itemMapping.FieldName);
            if (value == null)
            {
                return null;
            }

            if (hotspot == null)
            {
                hotspot = new HotSpot();
            }

            switch (itemMapping.ValueMember)
            {
                case DataMember.Hotspot:
                    // A HotSpot value is copied field by field into the accumulated instance
                    // rather than stored as is; other values go through HotSpotConverter, and a
                    // type it cannot convert from leaves the hotspot unchanged.
                    HotSpot valueOfHotspot = value as HotSpot;
                    if (valueOfHotspot != null)
                    {
                        hotspot.ElementName = valueOfHotspot.ElementName;
                        hotspot.X = valueOfHotspot.X;
                        hotspot.XUnits = valueOfHotspot.XUnits;
                        hotspot.Y = valueOfHotspot.Y;
                        hotspot.YUnits = valueOfHotspot.YUnits;
                    }
                    else
                    {
                        HotSpotConverter hotspotConverter = new HotSpotConverter();
                        if (hotspotConverter.CanConvertFrom(null, value.GetType()))
                        {
                            valueOfHotspot = (HotSpot)hotspotConverter.ConvertFrom(value);
                            hotspot.ElementName = valueOfHotspot.ElementName;
                            hotspot.X = valueOfHotspot.X;
                            hotspot.XUnits = valueOfHotspot.XUnits;
                            hotspot.Y = valueOfHotspot.Y;
                            hotspot.YUnits = valueOfHotspot.YUnits;
                        }
                    }

                    break;
                case DataMember.HotspotElementName:
                    hotspot.ElementName = value.ToString();
                    break;
                case DataMember.HotspotX:
                    hotspot.X = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case DataMember.HotspotXUnit:
                    // The value is unboxed directly, so the field must hold a HotSpotUnit; any
                    // other type throws InvalidCastException.
                    hotspot.XUnits = (HotSpotUnit)value;
                    break;
                case DataMember.HotspotY:
                    hotspot.Y = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case DataMember.HotspotYUnit:
                    hotspot.YUnits = (HotSpotUnit)value;
                    break;
            }

            return hotspot;
        }

        /// <summary>
        /// Gets the double value from data item.
        /// </summary>
        private static double MapDataToDouble(object dataItem, DataMapping itemMapping)
        {
            // Null becomes NaN, which GetDoubleFromItem treats as "not found" and then tries its
            // fallbacks.
            object value = Telerik.Windows.Data.ObjectDataBinder.GetValue(dataItem, itemMapping.FieldName);
            if (value == null)
            {
                return double.NaN;
            }

            // Converted with the invariant culture, so "2.5" gives 2.5 whatever the current
            // culture is.
            double converted = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            return converted;
        }

        /// <summary>
        /// Gets the ZoomRange from the specified object.
        /// </summary>
        private static ZoomRange MapDataToZoomRange(object dataItem, ZoomRange range, DataMapping itemMapping)
        {
            // As with locations, a null field resets the range to ZoomRange.Empty; ZoomRangeMin
            // and ZoomRangeMax mappings each set one end of the accumulated range.
            object value = Telerik.Windows.Data.ObjectDataBinder.GetValue(dataItem, itemMapping.FieldName);
            if (value == null)
            {
                return ZoomRange.Empty;
            }

            switch (itemMapping.ValueMember)
            {
                case DataMember.ZoomRange:
                    if (value is ZoomRange)
                    {
                        ZoomRange valueRange = (ZoomRange)value;
                        range.Min = valueRange.Min;
                        range.Max = valueRange.Max;
                    }
                    else
                    {
                        ZoomRangeConverter zoomRangeConverter = new ZoomRangeConverter();
                        if (zoomRangeConverter.CanConvertFrom(null, value.GetType()))
                        {
                            ZoomRange parsedZoomRange = (ZoomRange)zoomRangeConverter.ConvertFrom(value);
                            range.Min = parsedZoomRange.Min;
                            range.Max = parsedZoomRange.Max;
                        }
                    }

                    break;

                case DataMember.ZoomRangeMax:
                    range.Max = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case DataMember.ZoomRangeMin:
                    range.Min = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                    break;
            }

            return range;
        }

        /// <summary>
        /// Gets the double value of the specific item.
        /// </summary>
        private double GetDoubleFromItem(object item, DataMember dataMember)
        {
            // Lookup order: the first mapping for this member that gives a non-NaN value; then the
            // item's attached value if it is a DependencyObject; then, for a ContentPresenter
            // item, its visual child and content; otherwise the generated container and its
            // content. NaN means nothing was found.
            double value = double.NaN;

            if (this.dataMappings.Count > 0)
            {
                foreach (DataMapping itemMapping in this.dataMappings)
                {
                    if (itemMapping.ValueMember == dataMember)
                    {
                        value = MapDataToDouble(item, itemMapping);

                        if (!double.IsNaN(value))
                        {
                            // Later mappings for the same member are tried only while earlier ones
                            // give NaN.
                            break;
                        }
                    }
                }
            }

            if (double.IsNaN(value))
            {
                DependencyObject objectItem = item as DependencyObject;
                if (objectItem != null)
                {
                    value = GetDoubleFromDependencyObject(objectItem, dataMember);
                }

                if (double.IsNaN(value))
                {
                    ContentPresenter presenter = objectItem as ContentPresenter;
                    if (presenter != null)
                    {
                        value = GetDoubleFromContentPresenter(presenter, dataMember);
                    }
                    else
                    {
                        // Reached for data items and for elements that are not presenters;
                        // ContainerFromItem returns null before a container has been generated,
                        // and the value then stays NaN.
                        FrameworkElement elem = this.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                        if (elem != null)
                        {
                            value = GetDoubleFromDependencyObject(elem, dataMember);

                            if (double.IsNaN(value))
                            {
                                presenter = elem as ContentPresenter;
                                value = GetDoubleFromContentPresenter(presenter, dataMember);
                            }
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Gets the boundaries of the destination view port according to the locations of all the Items. 
        /// </summary>
        private LocationRect GetBestView(IEnumerable<object> itemsList, bool useElementSize)
        {
            // Stays empty when there is no map, or when no item supplies both corners.
            LocationRect boudaries = new LocationRect();
            if (this.MapControl != null)
            {
                Location northwest = Location.Empty;
                Location southeast = Location.Empty;

                foreach (object itemObject in itemsList)
                {
                    // Each item's anchor location widens the box first, MapShapes included, whose
                    // bounds are then added below.
                    Location itemLocation = this.GetLocationFromItem(itemObject);
                    northwest = UpdateCorner(northwest, itemLocation, true);
                    southeast = UpdateCorner(southeast, itemLocation, false);
                    Location nw = Location.Empty;
                    Location se = Location.Empty;

                    MapShape shape = itemObject as MapShape;
                    if (shape != null)
                    {
                        LocationRect shapeGeoBox = shape.GeographicalBounds;
                        shapeGeoBox.MapControl = this.MapControl;

                        // Shape edges that are NaN or infinite are not used; the shape's bounds
                        // count only when its north-west corner is valid.
                        if (!double.IsNaN(shapeGeoBox.North) && !double.IsNaN(shapeGeoBox.West) && !double.IsInfinity(shapeGeoBox.North) && !double.IsInfinity(shapeGeoBox.West))
                        {
                            nw = shapeGeoBox.Northwest;
                        }

                        if (!double.IsNaN(shapeGeoBox.South) && !double.IsNaN(shapeGeoBox.East) && !double.IsInfinity(shapeGeoBox.South) && !double.IsInfinity(shapeGeoBox.East))
                        {
                            se = shapeGeoBox.Southeast;
                        }
                    }
                    else if (useElementSize)
                    {
                        FrameworkElement elem = itemObject as FrameworkElement;
                        if (elem == null)
                        {
                            elem = this.ItemContainerGenerator.ContainerFromItem(itemObject) as FrameworkElement;
                        }

                        Size elemSize = GetElementPixelSize(elem);

                        // A non-shape item counts with its pixel box only when both sides are
                        // positive; the box is converted to degrees at the item's location, as in
                        // GetGeoBounds.
                        if (elemSize.Width > 0 && elemSize.Height > 0)
                        {
                            nw = this.LayerCanvas.GetCornerLocation(elem);
                            Size elemGeoSize = this.MapControl.GetGeoSize(itemLocation, elemSize);
                            se = new Location(nw.Latitude - elemGeoSize.Height, nw.Longitude + elemGeoSize.Width);
                        }
                    }

                    // Worked example: anchors so far give northwest (45, 15) and southeast (45,
                    // 15); a shape with north 50, west 10, south 40 and east 20 raises northwest
                    // to (50, 20) and lowers southeast to (40, 10).
                    if (!nw.IsEmpty)
                    {
                        // Gets the extent to which will be fitted and updates maximum northwest and minimum southeast locations.
                        if (northwest.IsEmpty)
                        {
                            // As in UpdateCorner, northwest holds the largest latitude and
                            // longitude and southeast the smallest; LocationRect sorts them into
                            // edges. So a corner seeded from a shape's box takes its north-east
                            // corner, (nw.Latitude, se.Longitude), and southeast its south-west one.
                            northwest = new Location(nw.Latitude, se.Longitude);
                        }
                        else
                        {
                            northwest.Latitude = Math.Max(northwest.Latitude, nw.Latitude);
                            // Northwest longitude grows with the shape's east edge and southeast
                            // longitude shrinks with its west edge, like the latitudes.
                            northwest.Longitude = Math.Max(northwest.Longitude, se.Longitude);
                        }

                        if (southeast.IsEmpty)
                        {
                            southeast = new Location(se.Latitude, nw.Longitude);
                        }
                        else
                        {
                            southeast.Latitude = Math.Min(southeast.Latitude, se.Latitude);
                            southeast.Longitude = Math.Min(southeast.Longitude, nw.Longitude);
                        }
                    }
                }

                // A single valid corner is not enough; both are needed to build the rectangle.
                if (!northwest.IsEmpty && !southeast.IsEmpty)
                {
                    boudaries = new LocationRect(northwest, southeast);
                }
            }

            return boudaries;
        }

        /// <summary>
        /// Enumerates the source items as enumarable.
        /// </summary>
        private IEnumerable<object> GetEnumerableForItems()
        {
            // Adapts the non-generic Items collection to IEnumerable<object>; Items is read lazily
            // as the caller iterates.
            foreach (object item in this.Items)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Gets the hotspot of the specific item.
        /// </summary>
        private HotSpot GetHotSpotFromItem(object item)
        {
            // Same priority as locations: mappings for any hotspot member first; then the item as
            // a HotSpot, a value HotSpotConverter accepts, the item's attached HotSpot, and
            // finally the presenter or generated-container chain. Null means no hotspot.
            HotSpot hotSpot = null;

            if (this.dataMappings.Count > 0)
            {
                foreach (DataMapping itemMapping in this.dataMappings)
                {
                    if (itemMapping.ValueMember == DataMember.Hotspot || itemMapping.ValueMember == DataMember.HotspotElementName || itemMapping.ValueMember == DataMember.HotspotX || itemMapping.ValueMember == DataMember.HotspotXUnit || itemMapping.ValueMember == DataMember.HotspotY || itemMapping.ValueMember == DataMember.HotspotYUnit)
                    {
                        // Every matching mapping runs in collection order on the same instance, so
                        // a later null field resets the result to null.
                        hotSpot = MapDataToHotspot(item, hotSpot, itemMapping);
                    }
                }
            }

            if (hotSpot == null)
            {
                hotSpot = item as HotSpot;
                if (hotSpot == null)
                {
                    HotSpotConverter hotspotConverter = new HotSpotConverter();
                    if (hotspotConverter.CanConvertFrom(null, item.GetType()))
                    {
                        hotSpot = (HotSpot)hotspotConverter.ConvertFrom(item);
                    }
                    else
                    {
                        DependencyObject itemAsDependencyObject = item as DependencyObject;
                        if (itemAsDependencyObject != null)
                        {
                            hotSpot = MapLayer.GetHotSpot(itemAsDependencyObject);
                        }

                        if (hotSpot == null)
                        {
                            ContentPresenter presenter = itemAsDependencyObject as ContentPresenter;
                            if (presenter != null)
                            {
                                hotSpot = GetHotspotFromContentPresenter(presenter);
                            }
                            else
                            {
                                FrameworkElement element = this.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                                if (element != null)
                                {
                                    hotSpot = MapLayer.GetHotSpot(element);

                                    if (hotSpot == null)
                                    {
                                        presenter = element as ContentPresenter;
                                        hotSpot = GetHotspotFromContentPresenter(presenter);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return hotSpot;
        }

        /// <summary>
        /// Gets the location of a specific item.
        /// </summary>
        private Location GetLocationFromItem(object item)
        {
            // Mappings run in collection order and build on one another. Only if they leave the
            // location empty does the item itself count: a Location value, something
            // LocationConverter accepts, the attached MapLayer location, and then the presenter or
            // generated container.
            Location itemLocation = Location.Empty;
            if (this.dataMappings.Count > 0)
            {
                foreach (DataMapping itemMapping in this.dataMappings)
                {
                    if (itemMapping.ValueMember == DataMember.Location || itemMapping.ValueMember == DataMember.Latitude || itemMapping.ValueMember == DataMember.Longitude)
                    {
                        itemLocation = MapDataToLocation(item, itemLocation, itemMapping);
                    }
                }
            }

            if (itemLocation.IsEmpty)
            {
                if (item is Location)
                {
                    itemLocation = (Location)item;
                }
                else
                {
                    LocationConverter locationConverter = new LocationConverter();
                    if (locationConverter.CanConvertFrom(null, item.GetType()))
                    {
                        itemLocation = (Location)locationConverter.ConvertFrom(item);
                    }
                    else
                    {
                        DependencyObject objectItem = item as DependencyObject;
                        if (objectItem != null)
                        {
                            itemLocation = MapLayer.GetLocation(objectItem);
                        }

                        if (itemLocation.IsEmpty)
                        {
                            ContentPresenter presenter = objectItem as ContentPresenter;
                            if (presenter != null)
                            {
                                itemLocation = GetLocationFromContentPresenter(presenter);
                            }
                            else
                            {
                                // A data item has no attached value of its own, so its generated
                                // container is checked, first directly and then through its visual
                                // child and content.
                                FrameworkElement elem = this.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                                if (elem != null)
                                {
                                    itemLocation = MapLayer.GetLocation(elem);

                                    if (itemLocation.IsEmpty)
                                    {
                                        presenter = elem as ContentPresenter;
                                        itemLocation = GetLocationFromContentPresenter(presenter);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return itemLocation;
        }

        /// <summary>
        /// Gets the ZoomRange of a specific item.
        /// </summary>
        private ZoomRange GetZoomRangeFromItem(object item)
        {
            // Same order as GetLocationFromItem, applied to ZoomRange, ZoomRangeMin and
            // ZoomRangeMax mappings and the attached ZoomRange.
            ZoomRange zoomRange = ZoomRange.Empty;
            if (this.dataMappings.Count > 0)
            {
                foreach (DataMapping itemMapping in this.dataMappings)
                {
                    if (itemMapping.ValueMember == DataMember.ZoomRange || itemMapping.ValueMember == DataMember.ZoomRangeMax || itemMapping.ValueMember == DataMember.ZoomRangeMin)
                    {
                        zoomRange = MapDataToZoomRange(item, zoomRange, itemMapping);
                    }
                }
            }

            if (zoomRange.IsEmpty)
            {
                if (item is ZoomRange)
                {
                    zoomRange = (ZoomRange)item;
                }
                else
                {
                    ZoomRangeConverter zoomRangeConverter = new ZoomRangeConverter();
                    if (zoomRangeConverter.CanConvertFrom(null, item.GetType()))
                    {
                        zoomRange = (ZoomRange)zoomRangeConverter.ConvertFrom(item);
                    }
                    else
                    {
                        DependencyObject objectItem = item as DependencyObject;
                        if (objectItem != null)
                        {
                            zoomRange = MapLayer.GetZoomRange(objectItem);
                        }

                        if (zoomRange.IsEmpty)
                        {
                            ContentPresenter presenter = objectItem as ContentPresenter;
                            if (presenter != null)
                            {
                                zoomRange = GetZoomRangeFromContentPresenter(presenter);
                            }
                            else
                            {
                                FrameworkElement elem = this.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                                if (elem != null)
                                {
                                    zoomRange = MapLayer.GetZoomRange(elem);

                                    if (zoomRange.IsEmpty)
                                    {
                                        presenter = elem as ContentPresenter;
                                        zoomRange = GetZoomRangeFromContentPresenter(presenter);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return zoomRange;
        }


        /// <summary>
        /// Event handler to fit the items in region.
        /// </summary>
        private void InformationLayerLoaded(object sender, RoutedEventArgs e)
        {
            // Passes the current map as both old and new value; OnMapChanged then refreshes the
            // canvas binding, the handlers, the colorizer and the region without switching maps.
            if (this.MapControl != null)
            {
                this.OnMapChanged(this.MapControl, this.MapControl);
            }
        }

        /// <summary>
        /// Converts the logical coordinates to pixels.
        /// </summary>
        private Point LogicalToPixel(Point logicalPoint, Point logicalOrigin, double viewportWidth)
        {
            // tileSize is the canvas width that LayerCanvas reports for the map's current zoom
            // level.
            Size elemSize = this.LayerCanvas.GetCanvasSize(this.MapControl.ZoomLevel);
            double tileSize = elemSize.Width;

            Point logicalOffset = new Point(-logicalOrigin.X / viewportWidth, -logicalOrigin.Y / viewportWidth);
            // 2^scale equals 1 / viewportWidth, so the point becomes (logicalPoint −
            // logicalOrigin) / viewportWidth before it is multiplied by tileSize. Example: origin
            // (0.25, 0), viewportWidth 0.5 and point (0.5, 0.5) give (0.5, 1.0), then
            // (0.5·tileSize, 1.0·tileSize).
            double scale = Math.Log(1.0 / viewportWidth, 2.0);

            Point worldLocation = new Point(logicalOffset.X + Math.Pow(2.0, scale) * logicalPoint.X, logicalOffset.Y + Math.Pow(2.0, scale) * logicalPoint.Y);
            Point worldPixelLocation = new Point(worldLocation.X * tileSize, worldLocation.Y * tileSize);

            return worldPixelLocation;
        }

        /// <summary>
        /// When the value of the property AllowDataTemplateForZoomLevel is changed.
        /// </summary>        
        private void OnAllowDataTemplateForZoomLevelChanged(bool oldValue, bool newValue)
        {
            // Without a map, nothing is subscribed. OnMapChanged calls this with equal old and new
            // values; when both are true, the handler is removed and added again, so it ends up
            // attached exactly once.
            if (this.MapControl != null)
            {
                if (oldValue)
                {
                    this.MapControl.ZoomingFinished -= this.ZoomingFinished;
                }

                if (newValue)
                {
                    this.MapControl.ZoomingFinished += this.ZoomingFinished;
                }
            }
        }

        /// <summary>
        /// Sets MapControl of the MapShape from a MapDataTemplate.
        /// </summary>
        private MapShape PreprocessMapShapeTemplate(DataTemplate template, ContentPresenter presenter, object item)
        {
            // LoadContent builds a new element tree on each call, so every container gets its own
            // shape instance, bound to its item through DataContext; a template whose root is not
            // a MapShape leaves the presenter unchanged and returns null.
            MapShape itemAsMapShape = template.LoadContent() as MapShape;
            if (itemAsMapShape != null)
            {
                // Adding Setting MapControl to MapLayerShape
                itemAsMapShape.MapControl = this.MapControl;
                itemAsMapShape.DataContext = item;
                if (this.Colorizer != null && (this.Colorizer.UsageMode & ColorizerUsageMode.Separately) != 0)
                {
                    this.Colorizer.SetColor(itemAsMapShape);
                }

                // The generated shape becomes the presenter's content and is shown through
                // MapShapeDataTemplate, the same way a MapShape item is.
                presenter.Content = itemAsMapShape;
                presenter.ContentTemplate = this.MapShapeDataTemplate;
            }

            return itemAsMapShape;
        }

        private void ResetMapControl()
        {
            // The order matters: the old canvas is unbound first, the cache is cleared so
            // LayerCanvas searches again, and OnMapChanged then binds whichever canvas that search
            // returns.
            if (this.LayerCanvas != null)
            {
                this.LayerCanvas.Layer = null;
                this.LayerCanvas.MapControl = null;
            }

            this.itemsPanel = null;

            if (this.MapControl != null)
            {
                this.OnMapChanged(this.MapControl, this.MapControl);
            }
        }

        /// <summary>
        /// Zooming finished handler to set ItemsSource just like before when zoom level is changed for all elements in the layer.
        /// </summary>
        private void ZoomingFinished(object sender, RoutedEventArgs e)
        {
            // Subscribed only while AllowDataTemplateForZoomLevel is true; rebinding rebuilds
            // every container, so templates and the values taken from items are evaluated again at
            // the new zoom level.
            this.RebindItems();
        }

        private void RebindItems()
        {
            // Forces containers to be rebuilt in one of three ways. A bound ItemsSource is cleared
            // and the same binding is set again; a direct ItemsSource is set to null and back;
            // inline Items are copied, cleared and re-added. The copy is needed because Items
            // cannot change while it is being enumerated, and each Clear and Add raises
            // OnItemsChanged.
            BindingExpression itemsSourceBindingExpression = this.GetBindingExpression(ItemsControl.ItemsSourceProperty);
            if (itemsSourceBindingExpression != null && itemsSourceBindingExpression.ParentBinding != null)
            {
                this.ClearValue(ItemsControl.ItemsSourceProperty);
                this.SetBinding(ItemsControl.ItemsSourceProperty, itemsSourceBindingExpression.ParentBinding);
            }
            else if (this.ItemsSource != null)
            {
                IEnumerable itemsSource = this.ItemsSource;
                this.ItemsSource = null;
                this.ItemsSource = itemsSource;
            }
            else if (this.Items.Count > 0)
            {
                List<object> itemsList = new List<object>();
                foreach (object item in this.Items)
                {
                    itemsList.Add(item);
                }

                this.Items.Clear();
                foreach (object item in itemsList)
                {
                    this.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Event handler for PreviewReadCompleted.
        /// </summary>
        private void Reader_PreviewReadCompleted(object sender, PreviewReadShapesCompletedEventArgs eventArgs)
        {
            // Before a reader adds its shapes, the colorizer is prepared once for the whole batch:
            // from the incoming shapes alone with NewItemReset, or from existing plus incoming
            // shapes otherwise. Its ResetOnItemsChanged property is then turned off, so
            // OnItemsChanged skips per-item preparation during the batch.
            if (this.Colorizer != null && eventArgs.Error == null && (this.Colorizer.UsageMode & ColorizerUsageMode.ResetOnItemsChanged) != 0)
            {
                IEnumerable<object> elements = null;
                if ((this.Colorizer.UsageMode & ColorizerUsageMode.NewItemReset) != 0)
                {
                    elements = this.GetElementsForColorizerReset(eventArgs.Items);
                }
                else
                {
                    elements = this.GetElementsForColorizerResetExtended(eventArgs.Items);
                }

                this.Colorizer.Prepare(elements);

                if (this.Colorizer.IsPrepared && (this.Colorizer.UsageMode & ColorizerUsageMode.Separately) == 0)
                {
                    this.Colorizer.Colorize(elements);
                }

                this.Colorizer.ResetOnItemsChanged = false;
            }

            // Set even when there is no colorizer or the read failed, so region fitting always
            // waits until ReadCompleted.
            this.addItemsGroup = true;
        }

        /// <summary>
        /// Event handler for ReadCompleted.
        /// </summary>
        private void Reader_ReadCompleted(object sender, ReadShapesCompletedEventArgs eventArgs)
        {
            // Ends the batch and fits the region once for all shapes read.
            this.addItemsGroup = false;
            this.SetRegionFromItems();

            // Reset the Colorizer as the filling of the collection is completed.
            if (this.Colorizer != null && eventArgs.Error == null)
            {
                this.Colorizer.ResetOnItemsChanged = true;
            }
        }

        /// <summary>
        /// Refreshes the MapShapeColorLegend.Ranges.
        /// </summary>
        private void UpdateLegend(object sender, EventArgs e)
        {
            // Refreshes the legend only when there is a legend and the sender is a colorizer that
            // provides ranges; the Legend setter passes the current colorizer as sender.
            IMapShapeColorizer colorizer = sender as IMapShapeColorizer;

            if (this.legend != null && colorizer != null && (colorizer.UsageMode & ColorizerUsageMode.ProvidesRanges) != 0)
            {
                this.legend.Refresh(colorizer);
            }
        }

        private IEnumerable<object> GetElementsForColorizerReset()
        {
            return this.GetElementsForColorizerReset(this.Items);
        }

        /// <summary>
        /// Lazily yields only framework elements that implement IExtendedData; MapShapes without a
        /// map receive this layer's map as the sequence is enumerated, so each pass repeats that
        /// check.
        /// </summary>
        private IEnumerable<object> GetElementsForColorizerReset(IList list)
        {
            foreach (object item in list)
            {
                FrameworkElement data = item as FrameworkElement;
                if (data != null && data is IExtendedData)
                {
                    MapShape shape = item as MapShape;
                    if (shape != null && shape.MapControl == null)
                    {
                        shape.MapControl = this.MapControl;
                    }

                    yield return data;
                }
            }
        }

        /// <summary>
        /// Yields the current Items first and then the incoming list, with the same filtering and
        /// map assignment, so the colorizer is prepared for existing and new shapes together.
        /// </summary>
        private IEnumerable<object> GetElementsForColorizerResetExtended(IList list)
        {
            // Gets the shapes which were read previously.
            foreach (object item in this.Items)
            {
                FrameworkElement data = item as FrameworkElement;
                if (data != null && data is IExtendedData)
                {
                    MapShape shape = item as MapShape;
                    if (shape != null && shape.MapControl == null)
                    {
                        shape.MapControl = this.MapControl;
                    }

                    yield return data;
                }
            }

            // Gets the shapes which are about to be added.
            foreach (object item in list)
            {
                FrameworkElement data = item as FrameworkElement;
                if (data != null && data is IExtendedData)
                {
                    MapShape shape = item as MapShape;
                    if (shape != null && shape.MapControl == null)
                    {
                        shape.MapControl = this.MapControl;
                    }

                    yield return data;
                }
            }
        }

        #endregion Public methods
    }
}
