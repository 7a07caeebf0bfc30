/*
 * A map layer control that turns data items, map shapes and clusters into visual containers and
 * places them on a canvas of geographic cells, with one set of cells per zoom level. Items arrive
 * through the Items collection. Each one gets a MapObjectInfo, which is kept in handledObjects
 * under handledObjectsSynchronizer, and is then put into a cluster or into the cell that covers
 * its location. Cells are positioned against the map viewport on zoom, pan and resize. Selection
 * is held in selectedObjects and mirrored into SelectedItems. When a VirtualizationSource is set,
 * a background thread splits the view into grid regions, raises item requests, and adds or drops
 * items through the dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents <see cref="RadMap"/> control's to show items in it.
    /// </summary>
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(FrameworkElement))]
    [ContentProperty("Items")]
    [DefaultProperty("Items")]
    public class VisualizationLayer : Control, ILayer
    {
        #region Private constants

        /// <summary>
        /// The cell canvas part name property.
        /// </summary>
        private const string CellCanvasPartName = "PART_CellCanvas";

        /// <summary>
        /// The layer root part name.
        /// </summary>
        private const string LayerRootPartName = "PART_LayerRoot";

        /// <summary>
        /// The preliminary clear threshold.
        /// </summary>
        private const int PreliminaryClearThreshold = 2000;

        #endregion

        #region Dependency properties

        /// <summary>
        /// Identifies the AllowDataTemplateForZoomLevel dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowDataTemplateForZoomLevelProperty =
            DependencyProperty.Register("AllowDataTemplateForZoomLevel", typeof(bool), typeof(VisualizationLayer), new PropertyMetadata(false, AllowDataTemplateForZoomLevelChanged));

        /// <summary>
        /// Identifies the AutoCalculateClusteringThreshold dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoCalculateClusteringThresholdProperty =
            DependencyProperty.Register("AutoCalculateClusteringThreshold", typeof(bool), typeof(VisualizationLayer), new PropertyMetadata(true, ClusteringEnabledChangedHandler));

        /// <summary>
        /// Identifies the AutoHighlightMapShape dependency property.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "SL specific.")]
        public static readonly DependencyProperty AutoHighlightMapShapeProperty =
            DependencyProperty.Register("AutoHighlightMapShape", typeof(bool), typeof(VisualizationLayer), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the ClusterGenerator dependency property.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", Justification = "Dependency property.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public static readonly DependencyProperty ClusterGeneratorProperty =
            DependencyProperty.Register("ClusterGenerator", typeof(IClusterGenerator), typeof(VisualizationLayer), new PropertyMetadata(null, ClusterGeneratorChangedHandler));

        /// <summary>
        /// Identifies the ClusteringEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty ClusteringEnabledProperty =
            DependencyProperty.Register("ClusteringEnabled", typeof(bool), typeof(VisualizationLayer), new PropertyMetadata(false, ClusteringEnabledChangedHandler));

        /// <summary>
        /// Identifies the ClusteringEnabledThreshold dependency property.
        /// </summary>
        public static readonly DependencyProperty ClusteringEnabledThresholdProperty =
            DependencyProperty.Register("ClusteringEnabledThreshold", typeof(int), typeof(VisualizationLayer), new PropertyMetadata(20));

        /// <summary>
        /// Identifies the ClusteringEnabledThresholdMinItems dependency property.
        /// </summary>
        public static readonly DependencyProperty ClusteringEnabledThresholdMinItemsProperty =
            DependencyProperty.Register("ClusteringEnabledThresholdMinItems", typeof(int), typeof(VisualizationLayer), new PropertyMetadata(1));

        /// <summary>
        /// Identifies the ClusterItemTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty ClusterItemTemplateProperty =
            DependencyProperty.Register("ClusterItemTemplate", typeof(DataTemplate), typeof(VisualizationLayer), new PropertyMetadata(null, ClusterItemTemplateChangedHandler));

        /// <summary>
        /// Identifies the ClusterTemplateSelector dependency property.
        /// </summary>
        public static readonly DependencyProperty ClusterTemplateSelectorProperty =
            DependencyProperty.Register("ClusterTemplateSelector", typeof(DataTemplateSelector), typeof(VisualizationLayer), new PropertyMetadata(null, ClusterTemplateSelectorChangedHandler));

        /// <summary>
        /// Identifies the Colorizer dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorizerProperty =
            DependencyProperty.Register("Colorizer", typeof(IMapShapeColorizer), typeof(VisualizationLayer), new PropertyMetadata(null, ColorizerChanged));

        /// <summary>
        /// Identifies the DefaultClusterTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultClusterTemplateProperty =
            DependencyProperty.Register("DefaultClusterTemplate", typeof(DataTemplate), typeof(VisualizationLayer), new PropertyMetadata());

        /// <summary>
        /// Identifies the DefaultItemTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultItemTemplateProperty =
            DependencyProperty.Register("DefaultItemTemplate", typeof(DataTemplate), typeof(VisualizationLayer), new PropertyMetadata());

        /// <summary>
        /// Identifies the DefaultKmlItemTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultKmlItemTemplateProperty =
            DependencyProperty.Register("DefaultKmlItemTemplate", typeof(DataTemplate), typeof(VisualizationLayer), new PropertyMetadata());

        /// <summary>
        /// Identifies the GenerateClustersOnZoom dependency property.
        /// </summary>
        public static readonly DependencyProperty GenerateClustersOnZoomProperty =
            DependencyProperty.Register("GenerateClustersOnZoom", typeof(bool), typeof(VisualizationLayer), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the HighlightFill dependency property.
        /// </summary>
        public static readonly DependencyProperty HighlightFillProperty =
            DependencyProperty.Register("HighlightFill", typeof(MapShapeFill), typeof(VisualizationLayer), new PropertyMetadata(null, ShapeFillChangedHandler));

        /// <summary>
        /// Identifies the ItemSelectionMode dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemSelectionModeProperty =
            DependencyProperty.Register("ItemSelectionMode", typeof(ItemSelectionMode), typeof(VisualizationLayer), new PropertyMetadata(ItemSelectionMode.MouseClickAndRectangle));

        /// <summary>
        /// Identifies the ItemsSource dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(VisualizationLayer), new PropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// Identifies the ItemTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(VisualizationLayer), new PropertyMetadata(null, OnItemTemplateChanged));

        /// <summary>
        /// Identifies the ItemTemplateSelector dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateSelectorProperty =
            DependencyProperty.Register("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(VisualizationLayer), new PropertyMetadata(null, OnItemTemplateSelectorChanged));

        /// <summary>
        /// Identifies the PropertyAccessor dependency property.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", Justification = "Dependency property.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public static readonly DependencyProperty PropertyAccessorProperty =
            DependencyProperty.Register("PropertyAccessor", typeof(IMapPropertyAccessor), typeof(VisualizationLayer), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the Reader dependency property.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", Justification = "Dependency property.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public static readonly DependencyProperty ReaderProperty =
            DependencyProperty.Register("Reader", typeof(AsyncReaderBase), typeof(VisualizationLayer), new PropertyMetadata(null, ReaderChanged));

        /// <summary>
        /// Identifies the RenderWhileMotion dependency property.
        /// </summary>
        public static readonly DependencyProperty RenderWhileMotionProperty =
            DependencyProperty.Register("RenderWhileMotion", typeof(bool), typeof(VisualizationLayer), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the SelectedFill dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedFillProperty =
            DependencyProperty.Register("SelectedFill", typeof(MapShapeFill), typeof(VisualizationLayer), new PropertyMetadata(null, ShapeFillChangedHandler));

        /// <summary>
        /// Identifies the SelectedItems dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(IList<object>), typeof(VisualizationLayer), new PropertyMetadata(null, SelectedItemsChangedHandler));

        /// <summary>
        /// Identifies the ShapeFill dependency property.
        /// </summary>
        public static readonly DependencyProperty ShapeFillProperty =
            DependencyProperty.Register("ShapeFill", typeof(MapShapeFill), typeof(VisualizationLayer), new PropertyMetadata(null, ShapeFillChangedHandler));

        /// <summary>
        /// Identifies the ShapeTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty ShapeTemplateProperty =
            DependencyProperty.Register("ShapeTemplate", typeof(DataTemplate), typeof(VisualizationLayer), new PropertyMetadata(null, ShapeTemplateChangedHandler));

        /// <summary>
        /// Identifies the UseIntersectForShapeSelection dependency property.
        /// </summary>
        public static readonly DependencyProperty UseIntersectForShapeSelectionProperty =
            DependencyProperty.Register("UseIntersectForShapeSelection", typeof(bool), typeof(VisualizationLayer), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the VirtualizationSource dependency property.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public static readonly DependencyProperty VirtualizationSourceProperty =
            DependencyProperty.Register("VirtualizationSource", typeof(IMapItemsVirtualizationSource), typeof(VisualizationLayer), new PropertyMetadata(null, VirtualizationSourceChanged));

        /// <summary>
        /// Identifies the ZoomLevelGridList dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelGridListProperty =
            DependencyProperty.Register("ZoomLevelGridList", typeof(ZoomLevelGridCollection), typeof(VisualizationLayer), new PropertyMetadata());

        /// <summary>
        /// Identifies the SelectionChanged routed event.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(VisualizationLayer));

        #endregion

        #region Attached properties

        /// <summary>
        /// Identifies the ItemForItemContainer dependency property.
        /// </summary>
        internal static readonly DependencyProperty ItemForItemContainerProperty =
            DependencyProperty.RegisterAttached("ItemForItemContainer", typeof(object), typeof(VisualizationLayer), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Identifies the LayerForItemContainer dependency property.
        /// </summary>
        internal static readonly DependencyProperty LayerForItemContainerProperty =
            DependencyProperty.RegisterAttached("LayerForItemContainer", typeof(WeakReference), typeof(VisualizationLayer), new FrameworkPropertyMetadata(null));

        #endregion

        #region Private fields

        /// <summary>
        /// The default shape fill.
        /// </summary>
        private readonly MapShapeFill defaultShapeFill = new MapShapeFill { Fill = new SolidColorBrush(Color.FromArgb(127, 95, 127, 127)), StrokeThickness = 1, Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)) };

        /// <summary>
        /// The handled objects synchronizer.
        /// </summary>
        private readonly object handledObjectsSynchronizer = new object();

        /// <summary>
        /// The request cache synchronizer.
        /// </summary>
        private readonly object requestCacheSynchronizer = new object();

        /// <summary>
        /// The response queue synchronizer.
        /// </summary>
        private readonly object responseQueueSynchronizer = new object();

        /// <summary>
        /// The parameters synchronizer.
        /// </summary>
        private readonly object parametersSynchronizer = new object();

        /// <summary>
        /// The background thread synchronizer.
        /// </summary>
        private readonly object backgroundThreadSynchronizer = new object();

        /// <summary>
        /// Dictionary which maps a virtual cluster to a <seealso cref="Cluster"/> container.
        /// </summary>
        private Dictionary<ClusterData, Cluster> clusters = new Dictionary<ClusterData, Cluster>(new ReferenceEqualityComparer());

        /// <summary>
        /// Contains item dependency objects and the location.
        /// </summary>
        private Dictionary<object, MapObjectInfo> handledObjects = new Dictionary<object, MapObjectInfo>(new ReferenceEqualityComparer());

        /// <summary>
        /// The selected objects.
        /// </summary>
        private Dictionary<object, MapObjectInfo> selectedObjects = new Dictionary<object, MapObjectInfo>(new ReferenceEqualityComparer());

        /// <summary>
        /// Grouping of execution cells at each zoom level.
        /// </summary>
        private Dictionary<int, Dictionary<int, MapLayerCell>> layerCells = new Dictionary<int, Dictionary<int, MapLayerCell>>();

        /// <summary>
        /// Holds zoom levels and their corresponding region sizes.
        /// </summary>
        private Dictionary<int, double> zoomLevelRegions = new Dictionary<int, double>();

        /// <summary>
        /// The currently requested grid index.
        /// </summary>
        private int lastRequestedIndex = -1;

        /// <summary>
        /// The render while motion.
        /// </summary>
        private bool renderWhileMotion = true;

        /// <summary>
        /// The request cache.
        /// </summary>
        private HashSet<string> requestCache = new HashSet<string>();

        /// <summary>
        /// The response queue.
        /// </summary>
        private Queue<MapItemsRequestEventArgs> responseQueue = new Queue<MapItemsRequestEventArgs>();

        /// <summary>
        /// The sleep after region added.
        /// </summary>
        private int sleepAfterRegionAdded = 15;

        /// <summary>
        /// The update sleep time.
        /// </summary>
        private int updateSleepTime = 150;

        /// <summary>
        /// Indicates whether the values in SelectedItems must be cleared or kept intact.
        /// After setting ItemsSource the selected items should be preserved so we keep the values,
        /// on reset calls we clear again.
        /// </summary>
        private bool clearSelectedItems = true;

        /// <summary>
        /// Indicates whether the clustering threshold has been calculated.
        /// </summary>
        private bool clusteringThresholdCalculated;

        /// <summary>
        /// The current zoom level.
        /// </summary>
        private int currentZoomLevel;

        /// <summary>
        /// The focused item information.
        /// </summary>
        private MapObjectInfo focusedInfo;

        /// <summary>
        /// The items collection.
        /// </summary>
        private MapItemsCollection items;

        /// <summary>
        /// The legend.
        /// </summary>
        private MapLegend legend;

        /// <summary>
        /// Weak reference to the map control.
        /// </summary>
        private WeakReference mapControl;

        /// <summary>
        /// The bottom right point of the region.
        /// </summary>
        private Point bottomRightOfRegion;

        /// <summary>
        /// The requested location rectangle.
        /// </summary>
        private LocationRect requestLocationRect;

        /// <summary>
        /// The reset thread event.
        /// </summary>
        private ManualResetEvent resetThread;

        /// <summary>
        /// The background thread.
        /// </summary>
        private Thread thread;

        /// <summary>
        /// The thread parameters.
        /// </summary>
        private VisualizationLayer.RequestThreadParams threadParams;

        /// <summary>
        /// Indicates whether the thread parameters changed.
        /// </summary>
        private bool threadParametersChanged;

        /// <summary>
        /// The top left point of the region.
        /// </summary>
        private Point topLeftOfRegion;

        /// <summary>
        /// The virtual source processor manager.
        /// </summary>
        private AutoResetEvent virtualSourceProcessorManager;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes static members of the <see cref="VisualizationLayer"/> class.
        /// </summary>
        [Description("Static class initializer.")]
        static VisualizationLayer()
        {
            // Points the default style key at this type, so the implicit style registered for
            // VisualizationLayer supplies its template. CellCanvas and LayerRoot are read from
            // that template by part name. Until a template with PART_CellCanvas is applied, every
            // placement path that checks CellCanvas for null does nothing.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(VisualizationLayer), new FrameworkPropertyMetadata(typeof(VisualizationLayer)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VisualizationLayer"/> class.
        /// </summary>
        public VisualizationLayer()
        {
            this.VerticalContentAlignment = VerticalAlignment.Top;
            this.HorizontalContentAlignment = HorizontalAlignment.Left;
            // Positions computed in ArrangeCell are rounded to whole pixels only when
            // UseLayoutRounding is true. Switching it off here leaves cell positions fractional by
            // default, whatever flag the arrange callers pass.
            this.UseLayoutRounding = false;
            this.UseBitmapCache = true;
            // With this flag on, the Get*FromItem and GetLocationFromInfo lookups create a
            // DefaultPropertyAccessor on demand when no PropertyAccessor was supplied. They store
            // it in PropertyAccessor, so later lookups reuse that instance.
            this.UseDefaultPropertyAccessor = true;
            // The generator's Layer is not assigned here. ClusterGeneratorChangedHandler only
            // rewires while ClusteringEnabled is true, so the default generator is bound to this
            // layer later by ClusteringEnabledChangedHandler.
            this.ClusterGenerator = new DefaultClusterGenerator();
            // Neither ZoomLevelGridList nor SelectedItems has a default value in its metadata, and
            // a reference default would be shared by every layer, so each instance creates its own
            // collection here. Assigning SelectedItems runs SelectedItemsChangedHandler, which
            // subscribes to the new ObservableCollection so that outside edits reach
            // selectedObjects.
            this.SetValue(VisualizationLayer.ZoomLevelGridListProperty, new ZoomLevelGridCollection());
            this.SetCurrentValue(VisualizationLayer.SelectedItemsProperty, new ObservableCollection<object>());

            // The background request thread follows the visual tree. It is started on Loaded when
            // a VirtualizationSource exists and stopped on Unloaded, so a layer removed from the
            // tree sends no requests.
            this.Loaded += this.VisualizationLayerLoaded;
            this.Unloaded += this.VisualizationLayerUnloaded;
        }

        #endregion

        #region Events

        /// <summary>
        /// Event triggered when <see cref="Telerik.Windows.Controls.Map.MapShapeData"/> visualization has been created.
        /// </summary>
        public event EventHandler<MapShapeOperationEventArgs> MapShapeVisualizationCreated;

        /// <summary>
        /// Event triggered when <see cref="Telerik.Windows.Controls.Map.MapShapeData"/> visualization has been removed.
        /// </summary>
        public event EventHandler<MapShapeOperationEventArgs> MapShapeVisualizationRemoved;

        /// <summary>
        /// Occurs when the selection changed
        /// </summary>
        [Category("Behavior")]
        public event SelectionChangedEventHandler SelectionChanged
        {
            add
            {
                // SelectionChanged is a bubbling routed event stored in the element's handler
                // store, so handlers can also be attached on ancestors. InvokeSelectionChanged
                // raises it through the virtual OnSelectionChanged.
                this.AddHandler(VisualizationLayer.SelectionChangedEvent, value);
            }

            remove
            {
                this.RemoveHandler(VisualizationLayer.SelectionChangedEvent, value);
            }
        }

        /// <summary>
        /// Event triggered when an items request has been started.
        /// </summary>
        private event MapItemsRequestEventArgsEventHandler ItemsRequestHandler;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets a value indicating whether DataTemplate will be resolved for specific zoom level of Map control.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        public bool AllowDataTemplateForZoomLevel
        {
            get
            {
                return (bool)this.GetValue(VisualizationLayer.AllowDataTemplateForZoomLevelProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.AllowDataTemplateForZoomLevelProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to automatically calculate optimal clustering threshold.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        public bool AutoCalculateClusteringThreshold
        {
            get
            {
                return (bool)this.GetValue(VisualizationLayer.AutoCalculateClusteringThresholdProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.AutoCalculateClusteringThresholdProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to automatically apply highlight fill on mouse over items.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public bool AutoHighlightMapShape
        {
            get
            {
                return (bool)this.GetValue(VisualizationLayer.AutoHighlightMapShapeProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.AutoHighlightMapShapeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets factory class used to generate cluster items.
        /// </summary>
        public IClusterGenerator ClusterGenerator
        {
            get
            {
                return (IClusterGenerator)this.GetValue(VisualizationLayer.ClusterGeneratorProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.ClusterGeneratorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether clustering is enabled.
        /// </summary>
        public bool ClusteringEnabled
        {
            get
            {
                return (bool)this.GetValue(VisualizationLayer.ClusteringEnabledProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.ClusteringEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets threshold value to enable clustering.
        /// </summary>
        public int ClusteringEnabledThreshold
        {
            get
            {
                return (int)this.GetValue(VisualizationLayer.ClusteringEnabledThresholdProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.ClusteringEnabledThresholdProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the minimum item for clustering calculation.
        /// </summary>
        public int ClusteringEnabledThresholdMinItems
        {
            get
            {
                return (int)this.GetValue(VisualizationLayer.ClusteringEnabledThresholdMinItemsProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.ClusteringEnabledThresholdMinItemsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the template to use for a single item in a cluster.
        /// </summary>
        public DataTemplate ClusterItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(VisualizationLayer.ClusterItemTemplateProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.ClusterItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a DataTemplateSelector for each type of Geospasial object contained in cluster.
        /// </summary>
        public DataTemplateSelector ClusterTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(VisualizationLayer.ClusterTemplateSelectorProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.ClusterTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color provider.
        /// </summary>
        public IMapShapeColorizer Colorizer
        {
            get
            {
                return (IMapShapeColorizer)this.GetValue(VisualizationLayer.ColorizerProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.ColorizerProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the default <see cref="Telerik.Windows.Controls.Map.RadMap"/> cluster template.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public DataTemplate DefaultClusterTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(VisualizationLayer.DefaultClusterTemplateProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.DefaultClusterTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the default <see cref="Telerik.Windows.Controls.Map.RadMap"/> item template.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public DataTemplate DefaultItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(VisualizationLayer.DefaultItemTemplateProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.DefaultItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the default <see cref="Telerik.Windows.Controls.Map.RadMap"/> KML item template.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public DataTemplate DefaultKmlItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(VisualizationLayer.DefaultKmlItemTemplateProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.DefaultKmlItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to generate clusters on zoom.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        public bool GenerateClustersOnZoom
        {
            get
            {
                return (bool)this.GetValue(VisualizationLayer.GenerateClustersOnZoomProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.GenerateClustersOnZoomProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the highlight fill for shapes on hover.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public MapShapeFill HighlightFill
        {
            get
            {
                return (MapShapeFill)this.GetValue(VisualizationLayer.HighlightFillProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.HighlightFillProperty, value);
            }
        }

        /// <summary>
        /// Gets the collection of items to display in the visualization layer.
        /// </summary>
        public MapItemsCollection Items
        {
            [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
            [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
            get
            {
                // The collection is created on first access. ItemsSource, ShapeFillChangedHandler,
                // ClearItems and the add and remove paths all go through this getter, so callers
                // never see null. The private field is checked directly only in
                // ProcessCollectionChangedAction.
                if (this.items == null)
                {
                    this.CreateItemCollectionAndGenerator();
                }

                return this.items;
            }
        }

        /// <summary>
        /// Gets or sets the ItemSelectionMode.
        /// </summary>
        public ItemSelectionMode ItemSelectionMode
        {
            get
            {
                return (ItemSelectionMode)this.GetValue(VisualizationLayer.ItemSelectionModeProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.ItemSelectionModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the items shown by the visualization layer.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get
            {
                // Reads the source back from the items collection, not from ItemsSourceProperty,
                // so it reflects what OnItemsSourceChanged passed on to Items.
                return this.Items.ItemsSource;
            }

            set
            {
                // Null clears the local value instead of storing null, so a binding or style can
                // still provide one. OnItemsSourceChanged then sees null with no binding and
                // clears the collection's source.
                if (value == null)
                {
                    this.ClearValue(VisualizationLayer.ItemsSourceProperty);
                }
                else
                {
                    this.SetValue(VisualizationLayer.ItemsSourceProperty, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="DataTemplate"/> used to visualize the items in the visualization layer.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(VisualizationLayer.ItemTemplateProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.ItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the ItemTemplateSelector.
        /// </summary>
        public DataTemplateSelector ItemTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(VisualizationLayer.ItemTemplateSelectorProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.ItemTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the map control.
        /// </summary>
        public RadMap MapControl
        {
            get
            {
                // The map is held only through a WeakReference, so the layer does not keep it
                // alive. Every reader of MapControl must therefore handle null once the map has
                // been collected or before one is set.
                if (this.mapControl != null && this.mapControl.IsAlive)
                {
                    return this.mapControl.Target as RadMap;
                }

                return null;
            }

            set
            {
                // The previous map is resolved before the reference is replaced so that
                // OnMapChanged can unhook it. Setting the same map again unhooks and rehooks its
                // handlers, which leaves exactly one subscription, and skips the threshold and
                // coordinate reset because oldMap equals newMap.
                RadMap oldValue = null;
                if (this.mapControl != null && this.mapControl.IsAlive)
                {
                    oldValue = this.mapControl.Target as RadMap;
                }

                this.mapControl = value != null ? new WeakReference(value) : null;

                this.OnMapChanged(oldValue, value);
            }
        }

        /// <summary>
        /// Gets or sets the accessor of coordinates.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", Justification = "Dependency property.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public IMapPropertyAccessor PropertyAccessor
        {
            get
            {
                return (IMapPropertyAccessor)this.GetValue(VisualizationLayer.PropertyAccessorProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.PropertyAccessorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the async reader
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", Justification = "Dependency property.")]
        public AsyncReaderBase Reader
        {
            get
            {
                return (AsyncReaderBase)this.GetValue(VisualizationLayer.ReaderProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.ReaderProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether data will be requested while motion is in progress.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        public bool RenderWhileMotion
        {
            get
            {
                return (bool)this.GetValue(VisualizationLayer.RenderWhileMotionProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.RenderWhileMotionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected fill.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public MapShapeFill SelectedFill
        {
            get
            {
                return (MapShapeFill)this.GetValue(VisualizationLayer.SelectedFillProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.SelectedFillProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a collection of selected items in order of selection.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        public IList<object> SelectedItems
        {
            get
            {
                return (IList<object>)this.GetValue(SelectedItemsProperty);
            }

            set
            {
                this.SetValue(SelectedItemsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the shape fill.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public MapShapeFill ShapeFill
        {
            get
            {
                return (MapShapeFill)this.GetValue(VisualizationLayer.ShapeFillProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.ShapeFillProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the shape template.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public DataTemplate ShapeTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(VisualizationLayer.ShapeTemplateProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.ShapeTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets values indicating whether to use bitmap cache.
        /// </summary>
        public bool UseBitmapCache { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use default accessor if no custom accessor supplied.
        /// </summary>
        public bool UseDefaultPropertyAccessor { get; set; }

        /// <summary>
        /// Gets or sets a value whether to check selected shapes for possible intersections.
        /// </summary>
        public bool UseIntersectForShapeSelection
        {
            get
            {
                return (bool)this.GetValue(VisualizationLayer.UseIntersectForShapeSelectionProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.UseIntersectForShapeSelectionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the virtualization source.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", Justification = "Dependency property.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public IMapItemsVirtualizationSource VirtualizationSource
        {
            get
            {
                return (IMapItemsVirtualizationSource)this.GetValue(VisualizationLayer.VirtualizationSourceProperty);
            }

            set
            {
                this.SetValue(VisualizationLayer.VirtualizationSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets the zoom level regions grid list.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public ZoomLevelGridCollection ZoomLevelGridList
        {
            get
            {
                return (ZoomLevelGridCollection)this.GetValue(VisualizationLayer.ZoomLevelGridListProperty);
            }
        }

        #endregion

        #region Internal  properties

        /// <summary>
        /// Gets the cell canvas.
        /// </summary>
        internal Canvas CellCanvas
        {
            get
            {
                // Looked up in the applied template on each access, so this returns null until
                // OnApplyTemplate has run or if the template has no such Canvas. The placement
                // code checks for null and skips its work in that case.
                return this.GetTemplateChild(VisualizationLayer.CellCanvasPartName) as Canvas;
            }
        }

        /// <summary>
        /// Gets the layer root.
        /// </summary>
        internal Grid LayerRoot
        {
            get
            {
                return this.GetTemplateChild(VisualizationLayer.LayerRootPartName) as Grid;
            }
        }

        /// <summary>
        /// Gets a value indicating whether zooming in disappearing stage is active.
        /// </summary>
        internal bool IsZoomingActive
        {
            // True only while a zoom animation is in progress and ZoomChanged has already fired
            // for it. ViewportChanged uses it to skip forced cell refreshes during that phase.
            get { return this.MapControl != null && this.MapControl.ZoomingStarted.IsZoomingActive && this.MapControl.ZoomingStarted.ZoomChangedCalled; }
        }

        /// <summary>
        /// Gets or sets the legend.
        /// </summary>
        internal MapLegend Legend
        {
            get
            {
                return this.legend;
            }

            set
            {
                // Assigning a legend refreshes it at once from the current Colorizer. UpdateLegend
                // acts only when the colorizer's UsageMode includes ProvidesRanges, and a null
                // legend is stored without any refresh.
                this.legend = value;
                if (this.legend != null)
                {
                    this.UpdateLegend(this.Colorizer, null);
                }
            }
        }

        /// <summary>
        /// Gets or sets the previous zoom level.
        /// </summary>
        internal int PreviousZoomLevel { get; set; }

        #endregion

        #region Private Properties

        /// <summary>
        /// Gets a value indicating whether to continue the thread operations.
        /// </summary>
        private bool ContinueThread
        {
            get
            {
                // The background thread keeps working unconditionally while RenderWhileMotion was
                // true at the last parameter update. Otherwise it continues only while
                // threadParametersChanged is set, and UpdateVirtualItems clears that flag on every
                // viewport change, so region work in progress stops as soon as the map moves
                // again.
                bool closeThread = this.renderWhileMotion || this.GetParametersState();
                return closeThread;
            }
        }

        #endregion

        /// <summary>
        /// Gets the clusters overall best view.
        /// </summary>
        /// <param name="itemsList">The items.</param>
        /// <param name="propertyAccessor">The property accessor.</param>
        /// <param name="defaultSize">The default size.</param>
        /// <returns>Returns the items best location rectangle.</returns>
        public static LocationRect GetBestView(IEnumerable<object> itemsList, IMapPropertyAccessor propertyAccessor, Size defaultSize)
        {
            // Static form of the instance GetBestView, resolving non-shape items through the given
            // accessor instead of this layer's handled items. Shapes that have a geographic size
            // contribute their bounding-box corners. Other items contribute one point to both
            // corners.
            LocationRect locRect = new LocationRect();

            Location northeastCorner = Location.Empty;
            Location southwestCorner = Location.Empty;
            foreach (object item in itemsList)
            {
                MapShapeData shapeData = item as MapShapeData;
                Location location = Location.Empty;
                if (shapeData != null)
                {
                    Size geoSize = shapeData.GeoSize;
                    if (!geoSize.IsEmpty)
                    {
                        LocationRect boundingBox = shapeData.GeoBounds;
                        location = boundingBox.Northeast;
                    }
                    else
                    {
                        location = shapeData.Location;
                    }
                }
                else
                {
                    location = MapMathHelper.GetLocationFromItem(item, propertyAccessor);
                }

                // The northeast corner grows by taking the larger latitude and longitude, and the
                // southwest corner shrinks by taking the smaller ones, which gives the union box.
                // Example: points (10, 20) and (30, 5) give northeast (30, 20) and southwest (10,
                // 5).
                if (!location.IsEmpty)
                {
                    if (northeastCorner.IsEmpty)
                    {
                        northeastCorner = location;
                    }
                    else if (!location.IsEmpty)
                    {
                        northeastCorner.Latitude = Math.Max(northeastCorner.Latitude, location.Latitude);
                        northeastCorner.Longitude = Math.Max(northeastCorner.Longitude, location.Longitude);
                    }
                }

                if (shapeData != null)
                {
                    if (!shapeData.GeoSize.IsEmpty)
                    {
                        location = shapeData.GeoBounds.Southwest;
                    }
                    else
                    {
                        location = Location.Empty;
                    }
                }

                if (!location.IsEmpty)
                {
                    if (southwestCorner.IsEmpty)
                    {
                        southwestCorner = location;
                    }
                    else if (!location.IsEmpty)
                    {
                        southwestCorner.Latitude = Math.Min(southwestCorner.Latitude, location.Latitude);
                        southwestCorner.Longitude = Math.Min(southwestCorner.Longitude, location.Longitude);
                    }
                }
            }

            // An empty sequence, or one where no location resolves, returns the default
            // LocationRect unchanged.
            if (!northeastCorner.IsEmpty && !southwestCorner.IsEmpty)
            {
                locRect = new LocationRect(northeastCorner, southwestCorner);

                // A single point yields an empty rectangle, so a box of defaultSize is built
                // around its North and West edges. With the 0.2 by 0.2 size used by the
                // one-argument overload, that is plus and minus 0.1 in latitude and in longitude.
                if (locRect.IsEmpty)
                {
                    locRect = new LocationRect(new Location(locRect.North + (defaultSize.Height / 2), locRect.West - (defaultSize.Width / 2)), new Location(locRect.North - (defaultSize.Height / 2), locRect.West + (defaultSize.Width / 2)));
                }
            }

            return locRect;
        }

        /// <summary>
        /// Arranges the container position when the item's location LOGICALLY changes.
        /// </summary>
        /// <param name="item">The item for which to rearrange.</param>
        public void ArrangeItem(object item)
        {
            // Elements and wrapper-produced shapes are normalised to the data item, which is the
            // key used in clusters and handledObjects.
            item = GetDataItemFromElement(item);

            var cluster = item as ClusterData;

            if (cluster != null)
            {
                Cluster existingCluster;
                if (this.clusters.TryGetValue(cluster, out existingCluster))
                {
                    // Resetting the stored location to Empty means GetLocationFromInfo, called
                    // from AddItemToLayerCell, resolves the position again from the item instead
                    // of returning the old cached value.
                    existingCluster.SetLocation(Location.Empty, this, false);

                    // The move is skipped while the owning cell is running its MeasureOverride, so
                    // the cell's children are not changed in the middle of its measure pass.
                    if (existingCluster.ParentCell == null || !existingCluster.ParentCell.RunningMeasureOverride)
                    {
                        this.AddItemToLayerCell(existingCluster);
                    }
                }
            }
            else
            {
                MapObjectInfo info;

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                    // Only handled items flagged UpdatePositionRequired are moved. The lock is
                    // held for the whole reallocation, and Monitor is re-entrant, so nested calls
                    // that lock the same object on this thread go through.
                    if (this.handledObjects.TryGetValue(item, out info) && info.UpdatePositionRequired)
                    {
                        info.SetLocation(Location.Empty, this, false);

                        if (info.ParentCell == null || !info.ParentCell.RunningMeasureOverride)
                        {
                            this.AddItemToClusterOrCell(info);

                            // After reallocation the item may belong to a cluster. That cluster's
                            // state is recomputed: a cluster with AutoExpandWhenSingle holding
                            // exactly one item is set to Expanded, and any other is set to
                            // Collapsed.
                            if (info.Cluster != null)
                            {
                                cluster = info.Cluster.Item as ClusterData;

                                if (cluster.AutoExpandWhenSingle && cluster.Count == 1)
                                {
                                    cluster.ClusterState = ClusterState.Expanded;
                                }
                                else
                                {
                                    cluster.ClusterState = ClusterState.Collapsed;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.handledObjectsSynchronizer);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the selected items and raises the VisualizationLayer.SelectionChangedEvent event.
        /// </summary>
        /// <param name="updateSelectedItems">if set to <c>true</c> [update selected items].</param>
        /// <returns>The selected items.</returns>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        public List<object> ClearSelection(bool updateSelectedItems)
        {
            List<object> selectedItems = new List<object>();

            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                // The Where query runs lazily over handledObjects, while UnselectItem changes only
                // IsSelected and selectedObjects, so the dictionary being enumerated is not
                // modified during the loop. Monitor is re-entrant, so UnselectItem's own lock on
                // the same object succeeds on this thread.
                var items = this.handledObjects.Values.Where(info => info.IsSelected).Select(info => info.Item);
                foreach (var item in items)
                {
                    selectedItems.Add(item);
                    this.UnselectItem(item, updateSelectedItems);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }

            // Returns the items that were selected so callers can report them as removed. The
            // Select overloads pass this list into the SelectionChanged event they raise.
            return selectedItems;
        }

        /// <summary>
        /// Disposes the visualization layer.
        /// </summary>
        public void Dispose()
        {
            // The background thread is stopped first, so no response is added while teardown runs.
            // Cells of every zoom level are then disposed and emptied, and finally all items and
            // clusters are removed.
            this.StopBackgroundThread();

            foreach (int key in this.layerCells.Keys)
            {
                var cells = this.layerCells[key];
                foreach (var cell in cells.Values)
                {
                    cell.Dispose();
                }

                cells.Clear();
            }

            this.RemoveAllInternal();
        }

        /// <summary>
        /// Calculate rectangle with proper best view.
        /// </summary>
        /// <param name="itemsList">The items.</param>
        /// <returns>Returns the items best location rectangle.</returns>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        public LocationRect GetBestView(IEnumerable<object> itemsList)
        {
            // Uses a 0.2 by 0.2 box for the case where all items resolve to a single point.
            return this.GetBestView(itemsList, new Size(0.2, 0.2));
        }

        /// <summary>
        /// Gets the clusters overall best view.
        /// </summary>
        /// <param name="itemsList">The items.</param>
        /// <param name="defaultSize">The default size.</param>
        /// <returns>Returns the items best location rectangle.</returns>
        public LocationRect GetBestView(IEnumerable<object> itemsList, Size defaultSize)
        {
            LocationRect locRect = new LocationRect();

            Location northeastCorner = Location.Empty;
            Location southwestCorner = Location.Empty;
            foreach (object item in itemsList)
            {
                MapShapeData shapeData = item as MapShapeData;
                Location location = Location.Empty;
                if (shapeData != null)
                {
                    Size geoSize = shapeData.GeoSize;
                    if (!geoSize.IsEmpty)
                    {
                        LocationRect boundingBox = shapeData.GeoBounds;
                        location = boundingBox.Northeast;
                    }
                    else
                    {
                        location = shapeData.Location;
                    }
                }
                else
                {
                    // Non-shape items are located through GetLocationFromItem, which only knows
                    // items already handled by this layer. Any other item yields Location.Empty
                    // and contributes nothing to the box.
                    location = this.GetLocationFromItem(item);
                }

                if (!location.IsEmpty)
                {
                    if (northeastCorner.IsEmpty)
                    {
                        northeastCorner = location;
                    }
                    else if (!location.IsEmpty)
                    {
                        northeastCorner.Latitude = Math.Max(northeastCorner.Latitude, location.Latitude);
                        northeastCorner.Longitude = Math.Max(northeastCorner.Longitude, location.Longitude);
                    }
                }

                if (shapeData != null)
                {
                    if (!shapeData.GeoSize.IsEmpty)
                    {
                        location = shapeData.GeoBounds.Southwest;
                    }
                    else
                    {
                        location = Location.Empty;
                    }
                }

                if (!location.IsEmpty)
                {
                    if (southwestCorner.IsEmpty)
                    {
                        southwestCorner = location;
                    }
                    else if (!location.IsEmpty)
                    {
                        southwestCorner.Latitude = Math.Min(southwestCorner.Latitude, location.Latitude);
                        southwestCorner.Longitude = Math.Min(southwestCorner.Longitude, location.Longitude);
                    }
                }
            }

            if (!northeastCorner.IsEmpty && !southwestCorner.IsEmpty)
            {
                locRect = new LocationRect(northeastCorner, southwestCorner);

                if (locRect.IsEmpty)
                {
                    locRect = new LocationRect(new Location(locRect.North + (defaultSize.Height / 2), locRect.West - (defaultSize.Width / 2)), new Location(locRect.North - (defaultSize.Height / 2), locRect.West + (defaultSize.Width / 2)));
                }
            }

            return locRect;
        }

        /// <summary>
        /// Gets the cluster attached to an item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The attached cluster</returns>
        public ClusterData GetClusterForItem(object item)
        {
            ClusterData clusterData = null;

            MapObjectInfo info;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                // Returns null for an item that is not handled by this layer or is not currently
                // attached to a cluster.
                if (this.handledObjects.TryGetValue(item, out info) && info.Cluster != null)
                {
                    clusterData = info.Cluster.Item as ClusterData;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }

            return clusterData;
        }

        /// <summary>
        /// Gets a UIElement container for an item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The container.</returns>
        public UIElement GetContainerFromItem(object item)
        {
            UIElement container = null;

            MapObjectInfo info;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                // For a handled item this returns the container CreateContainer built: a
                // ContentPresenter for data items, or the element itself when the item is a
                // UIElement. It returns null for unknown items.
                if (this.handledObjects.TryGetValue(item, out info))
                {
                    container = info.Container as UIElement;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }

            return container;
        }

        /// <summary>
        /// Gets items from the layer at a specified location.
        /// </summary>
        /// <param name="location">The location to test.</param>
        /// <returns>Returns a collection of items at the specified location.</returns>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        public IEnumerable<object> GetItemsInLocation(Location location)
        {
            // Hit-tests the pixel point of the location in host coordinates. Because this is an
            // iterator, nothing runs until enumeration starts, and each new enumeration hit-tests
            // again.
            var elements = MapMathHelper.GetElementsInHostCoordinates<UIElement>(this, location.GetPoint(this.MapControl));
            foreach (UIElement element in elements)
            {
                // Reaching the layer itself ends the scan, so elements listed after it are never
                // returned as items of this layer.
                if (element is VisualizationLayer)
                {
                    break;
                }

                ContentPresenter presenter = element as ContentPresenter;
                if (presenter != null)
                {
                    // Presenters built by CreateContainer carry their data item in the attached
                    // ItemForItemContainer value set by LinkContainerToItem, so the data item is
                    // returned rather than the presenter.
                    object item = presenter.GetValue(VisualizationLayer.ItemForItemContainerProperty);

                    if (item != null)
                    {
                        yield return item;
                    }
                }
                else
                {
                    FrameworkElement frmElement = element as FrameworkElement;

                    // we need to return only the items added programmatically or by items binding
                    if (frmElement != null && this.handledObjects.ContainsKey(frmElement))
                    {
                        // A directly added element is returned only when it has a MapLayer
                        // location set on it.
                        var elementLocation = MapLayer.GetLocation(frmElement);
                        if (!elementLocation.IsEmpty)
                        {
                            yield return frmElement;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets items from the layer within a specified location rectangle.
        /// </summary>
        /// <param name="rectangle">The rectangle to test.</param>
        /// <returns>The collection of place holders within the rectangle test.</returns>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        public IEnumerable<object> GetItemsInRectangle(LocationRect rectangle)
        {
            return this.GetItemsInRectangle(rectangle, true);
        }

        /// <summary>
        /// Gets items from the layer within a specified location rectangle.
        /// </summary>
        /// <param name="rectangle">The rectangle to test.</param>
        /// <param name="useIntersectForShapes">Should location for map shapes be used or they should be fully covered.</param>
        /// <returns>The collection of place holders within the rectangle test.</returns>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No minimal solution.")]
        public IEnumerable<object> GetItemsInRectangle(LocationRect rectangle, bool useIntersectForShapes)
        {
            // The map is attached to the rectangle only once the map reports IsInitialized.
            if (this.MapControl != null && this.MapControl.IsInitialized)
            {
                rectangle.MapControl = this.MapControl;
            }

            bool lockTaken = false;
            try
            {
                // The lock is taken on the first MoveNext and held across every yield until
                // enumeration finishes or the enumerator is disposed, which foreach does. Other
                // threads that lock handledObjectsSynchronizer wait while a caller is still
                // consuming the results.
                Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                foreach (MapObjectInfo info in this.handledObjects.Values)
                {
                    // Items with no resolvable location are skipped. GetLocationFromInfo also
                    // stores any location it finds into the info.
                    Location location = this.GetLocationFromInfo(info);
                    if (location.IsEmpty)
                    {
                        continue;
                    }

                    MapShapeData shapeData = info.Item as MapShapeData;
                    if (shapeData != null)
                    {
                        var shapeBounds = shapeData.GeoBounds;
                        // Shapes are matched on their bounds. With useIntersectForShapes any
                        // overlap counts; otherwise the whole bounds must lie inside the
                        // rectangle. Point items must lie inside it in either mode.
                        if (useIntersectForShapes)
                        {
                            if (!shapeBounds.Intersect(rectangle))
                            {
                                continue;
                            }

                            yield return info.Item;
                        }
                        else
                        {
                            if (!rectangle.Contains(shapeBounds))
                            {
                                continue;
                            }

                            yield return info.Item;
                        }
                    }
                    else
                    {
                        if (!rectangle.Contains(location))
                        {
                            continue;
                        }

                        yield return info.Item;
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }
        }

        /// <summary>
        /// Gets the double from item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="dataMember">The data member.</param>
        /// <returns>The double.</returns>
        [SuppressMessage("Microsoft.Design", "CA1043:UseIntegralOrStringArgumentForIndexers", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Not necessary.")]
        [SuppressMessage("Telerik.Releaser.Rules", "TRL1002:Catch clause is too general.", Justification = "Method of moving on, regardless of cause of exception.")]
        public double GetDoubleFromItem(object item, DataMember dataMember)
        {
            // Lookup order: the attached value on a DependencyObject item, then the
            // PropertyAccessor, then the item's ContentPresenter. NaN means "not found" at each
            // step and is what is returned if every step fails. ClusterData items skip everything
            // after the first step.
            double value = double.NaN;
            DependencyObject treeItem = item as DependencyObject;
            if (treeItem != null)
            {
                value = MapMathHelper.GetDoubleFromDependencyObject(treeItem, dataMember);
            }

            if (double.IsNaN(value))
            {
                ClusterData clusterData = item as ClusterData;
                if (clusterData == null)
                {
                    if (this.PropertyAccessor != null)
                    {
                        value = this.PropertyAccessor.GetDouble(item, dataMember);
                    }
                    else if (this.PropertyAccessor == null && this.UseDefaultPropertyAccessor)
                    {
                        // With no accessor supplied, one is built from this item's type and stored
                        // in PropertyAccessor, so later lookups for any item reuse it.
                        this.PropertyAccessor = new DefaultPropertyAccessor(item.GetType());
                        value = this.PropertyAccessor.GetDouble(item, dataMember);
                    }

                    if (double.IsNaN(value))
                    {
                        MapObjectInfo info;

                        bool lockTaken = false;
                        try
                        {
                            // Last resort: the value is read through the item's presenter, which
                            // only exists for handled items shown in a ContentPresenter.
                            Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                            if (this.handledObjects.TryGetValue(item, out info))
                            {
                                ContentPresenter presenter = info.Container as ContentPresenter;
                                if (presenter != null)
                                {
                                    value = MapMathHelper.GetDoubleFromContentPresenter(presenter, dataMember);
                                }
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(this.handledObjectsSynchronizer);
                            }
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Gets the hotspot from item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The hotspot.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Not necessary.")]
        [SuppressMessage("Telerik.Releaser.Rules", "TRL1002:Catch clause is too general.", Justification = "Could be several reasons for the exception, this is a safety net.")]
        public HotSpot GetHotSpotFromItem(object item)
        {
            // Same fallback chain as GetDoubleFromItem, with null meaning "not found": attached
            // HotSpot, accessor, then presenter. Clusters use ClusterData.Hotspot first and then
            // the presenter of their cluster container.
            HotSpot hotspot = null;

            DependencyObject treeItem = item as DependencyObject;
            if (treeItem != null)
            {
                hotspot = MapLayer.GetHotSpot(treeItem);
            }

            if (hotspot == null)
            {
                ClusterData clusterData = item as ClusterData;
                if (clusterData == null)
                {
                    if (this.PropertyAccessor != null)
                    {
                        hotspot = this.PropertyAccessor.GetHotspot(item);
                    }
                    else if (this.PropertyAccessor == null && this.UseDefaultPropertyAccessor)
                    {
                        this.PropertyAccessor = new DefaultPropertyAccessor(item.GetType());
                        hotspot = this.PropertyAccessor.GetHotspot(item);
                    }

                    if (hotspot == null)
                    {
                        MapObjectInfo info;

                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                            if (this.handledObjects.TryGetValue(item, out info))
                            {
                                ContentPresenter presenter = info.Container as ContentPresenter;
                                if (presenter != null)
                                {
                                    hotspot = MapMathHelper.GetHotspotFromContentPresenter(presenter);
                                }
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(this.handledObjectsSynchronizer);
                            }
                        }
                    }
                }
                else
                {
                    hotspot = clusterData.Hotspot;

                    if (hotspot == null)
                    {
                        Cluster cluster;

                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                            // Cluster containers are found in clusters and read under
                            // handledObjectsSynchronizer, as in GetZIndexFromItem.
                            if (this.clusters.TryGetValue(clusterData, out cluster))
                            {
                                ContentPresenter presenter = cluster.Container as ContentPresenter;
                                if (presenter != null)
                                {
                                    hotspot = MapMathHelper.GetHotspotFromContentPresenter(presenter);
                                }
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(this.handledObjectsSynchronizer);
                            }
                        }
                    }
                }
            }

            return hotspot;
        }

        /// <summary>
        /// Gets the location from a <see cref="Telerik.Windows.Controls.Map.MapObjectInfo"/>.
        /// </summary>
        /// <param name="info">Information about the object from which to get location.</param>
        /// <returns>The <see cref="Telerik.Windows.Controls.Map.Location"/> if it exists.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Not necessary.")]
        [SuppressMessage("Telerik.Releaser.Rules", "TRL1002:Catch clause is too general.", Justification = "Method of moving on, regardless of exception.")]
        public Location GetLocationFromInfo(MapObjectInfo info)
        {
            // A stored location wins. Otherwise resolution tries the helper with PropertyAccessor,
            // then a default accessor created on demand (not for clusters), then the container's
            // presenter. ExtendedDataProvider items stop after the helper step.
            Location location = info.Location;

            if (location.IsEmpty)
            {
                location = MapMathHelper.GetLocationFromItem(info.Item, this.PropertyAccessor);

                if (location.IsEmpty && !(info.Item is ExtendedDataProvider))
                {
                    ClusterData clusterData = info.Item as ClusterData;
                    if (clusterData == null && this.PropertyAccessor == null && this.UseDefaultPropertyAccessor)
                    {
                        this.PropertyAccessor = new DefaultPropertyAccessor(info.Item.GetType());
                        location = this.PropertyAccessor.GetLocation(info.Item);
                    }

                    if (location.IsEmpty)
                    {
                        ContentPresenter presenter = info.Container as ContentPresenter;
                        if (presenter != null)
                        {
                            location = MapMathHelper.GetLocationFromContentPresenter(presenter);
                        }
                    }
                }

                if (!location.IsEmpty)
                {
                    // A resolved location is written back into the info, so later calls return it
                    // directly without repeating the lookup.
                    info.SetLocation(location, this, false);
                }
            }

            return location;
        }

        /// <summary>
        /// Gets the location from an item.
        /// </summary>
        /// <param name="item">The item from which to get location.</param>
        /// <returns>The <see cref="Telerik.Windows.Controls.Map.Location"/> if it exists.</returns>
        public Location GetLocationFromItem(object item)
        {
            Location location = Location.Empty;

            MapObjectInfo info;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                // Only items already in handledObjects resolve. Any other item gets Location.Empty
                // even if it carries coordinates.
                if (this.handledObjects.TryGetValue(item, out info))
                {
                    location = this.GetLocationFromInfo(info);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }

            return location;
        }

        /// <summary>
        /// Gets the z index from an item.
        /// </summary>
        /// <param name="item">The item from which to get z index.</param>
        /// <returns>The item's Z index as int.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Not necessary.")]
        [SuppressMessage("Telerik.Releaser.Rules", "TRL1002:Catch clause is too general.", Justification = "Method of moving on, regardless of exception.")]
        public int GetZIndexFromItem(object item)
        {
            // int.MinValue means "not set" throughout the chain: Panel ZIndex of a UIElement,
            // ExtendedDataProvider.ZIndex, the accessor, then the presenter. Clusters use
            // ClusterData.ZIndex first and then their container's presenter.
            int zIndex = int.MinValue;

            UIElement treeItem = item as UIElement;
            if (treeItem != null)
            {
                zIndex = Panel.GetZIndex(treeItem);
            }
            else
            {
                ExtendedDataProvider extendedData = item as ExtendedDataProvider;
                if (extendedData != null)
                {
                    zIndex = extendedData.ZIndex;
                }
            }

            if (zIndex == int.MinValue)
            {
                ClusterData clusterData = item as ClusterData;
                if (clusterData == null)
                {
                    if (this.PropertyAccessor != null)
                    {
                        zIndex = this.PropertyAccessor.GetZIndex(item);
                    }
                    else if (this.PropertyAccessor == null && this.UseDefaultPropertyAccessor)
                    {
                        this.PropertyAccessor = new DefaultPropertyAccessor(item.GetType());
                        zIndex = this.PropertyAccessor.GetZIndex(item);
                    }

                    if (zIndex == int.MinValue)
                    {
                        MapObjectInfo info;

                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                            if (this.handledObjects.TryGetValue(item, out info))
                            {
                                ContentPresenter presenter = info.Container as ContentPresenter;
                                if (presenter != null)
                                {
                                    zIndex = MapMathHelper.GetZIndexFromContentPresenter(presenter);
                                }
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(this.handledObjectsSynchronizer);
                            }
                        }
                    }
                }
                else
                {
                    zIndex = clusterData.ZIndex;

                    if (zIndex == int.MinValue)
                    {
                        Cluster cluster;

                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                            if (this.clusters.TryGetValue(clusterData, out cluster))
                            {
                                ContentPresenter presenter = cluster.Container as ContentPresenter;
                                if (presenter != null)
                                {
                                    zIndex = MapMathHelper.GetZIndexFromContentPresenter(presenter);
                                }
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(this.handledObjectsSynchronizer);
                            }
                        }
                    }
                }
            }

            // The result is clamped at zero, so an unset int.MinValue becomes 0 and a negative
            // index such as -3 also becomes 0.
            return Math.Max(zIndex, 0);
        }

        /// <summary>
        /// Gets the zoom range from item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The zoom range.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Not necessary.")]
        [SuppressMessage("Telerik.Releaser.Rules", "TRL1002:Catch clause is too general.", Justification = "Method of moving on, regardless of exception.")]
        public ZoomRange GetZoomRangeFromItem(object item)
        {
            // ZoomRange.Empty means "not found". The chain is the attached ZoomRange, the
            // accessor, then the presenter. ClusterData items without an attached range skip the
            // other steps and return Empty.
            ZoomRange zoomRange = ZoomRange.Empty;

            DependencyObject treeItem = item as DependencyObject;
            if (treeItem != null)
            {
                zoomRange = MapLayer.GetZoomRange(treeItem);
            }

            if (zoomRange.IsEmpty)
            {
                ClusterData clusterData = item as ClusterData;
                if (clusterData == null)
                {
                    if (this.PropertyAccessor != null)
                    {
                        zoomRange = this.PropertyAccessor.GetZoomRange(item);
                    }
                    else if (this.PropertyAccessor == null && this.UseDefaultPropertyAccessor)
                    {
                        this.PropertyAccessor = new DefaultPropertyAccessor(item.GetType());
                        zoomRange = this.PropertyAccessor.GetZoomRange(item);
                    }

                    if (zoomRange.IsEmpty)
                    {
                        MapObjectInfo info;

                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                            if (this.handledObjects.TryGetValue(item, out info))
                            {
                                ContentPresenter presenter = info.Container as ContentPresenter;
                                if (presenter != null)
                                {
                                    zoomRange = MapMathHelper.GetZoomRangeFromContentPresenter(presenter);
                                }
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(this.handledObjectsSynchronizer);
                            }
                        }
                    }
                }
            }

            return zoomRange;
        }

        /// <summary>
        /// Occurs when the System.Windows.Controls.Control template for this System.Windows.Controls.Control
        /// instance is applied to the visual tree of the System.Windows.Controls.Control.
        /// <remarks>(Overrides System.Windows.Controls.Control.OnApplyTemplate)</remarks>
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A new template brings a new PART_CellCanvas, so all cells are discarded first. Every
            // handled item is then allocated again to clusters and fresh cells on that canvas.
            this.ResetCells();
            this.ResetItems();
        }

        /// <summary>
        /// Refreshes <see cref="VisualizationLayer"/> control virtual source.
        /// </summary>
        public void RefreshVirtualSource()
        {
            // Drops all items, queued responses and cached request keys while keeping the
            // selection, then wakes the background thread so the current viewport is requested
            // again.
            this.ClearItems();
            this.UpdateVirtualItems();
        }

        /// <summary>
        /// Resets clustering threshold.
        /// </summary>
        public void ResetClusteringThreshold()
        {
            if (this.AutoCalculateClusteringThreshold)
            {
                // Does nothing when the threshold is set by hand. Otherwise the threshold is
                // raised to the map's MaxZoomLevel (20 with no map) and marked as not calculated,
                // so AddItemToCluster clusters at every zoom until ResetItems pins a new value.
                this.clusteringThresholdCalculated = false;
                this.ClusteringEnabledThreshold = this.MapControl != null ? this.MapControl.MaxZoomLevel : 20;
            }
        }

        /// <summary>
        /// Rearranges items in clusters and cells.
        /// </summary>
        /// <param name="forceRefresh">Require updates for all elements.<remarks>It should be used only on significant actions like <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.AllowDataTemplateForZoomLevel"/>.</remarks></param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Not necessary.")]
        public void ResetItems(bool forceRefresh = false)
        {
            bool shouldResetClusters;
            ClusterData myClus;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                // Every handled item goes through cluster or cell allocation again. After a zoom
                // this also moves items into the cells of the new currentZoomLevel.
                foreach (MapObjectInfo info in this.handledObjects.Values)
                {
                    this.AddItemToClusterOrCell(info);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }

            // Automatic threshold calculation runs only when clustering, cluster regeneration on
            // zoom, and AutoCalculateClusteringThreshold are all on.
            if (this.ClusteringEnabled && this.GenerateClustersOnZoom && this.AutoCalculateClusteringThreshold)
            {
                shouldResetClusters = false;

                lockTaken = false;
                try
                {
                    Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                    // A single cluster holding every item means nothing has been separated yet, so
                    // the threshold is left alone. Otherwise an uncalculated threshold is always
                    // rechecked, and a calculated one only while the zoom is still below it.
                    if (this.clusters.Count != 1 || this.clusters.First().Key.Count != this.handledObjects.Count)
                    {
                        if (this.clusteringThresholdCalculated)
                        {
                            if (this.currentZoomLevel < this.ClusteringEnabledThreshold)
                            {
                                shouldResetClusters = true;
                            }
                        }
                        else
                        {
                            shouldResetClusters = true;
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.handledObjectsSynchronizer);
                    }
                }

                if (shouldResetClusters)
                {
                    // If no cluster holds more than ClusteringEnabledThresholdMinItems items,
                    // clustering no longer groups anything at this zoom, so the threshold is
                    // pinned to it. Example: with MinItems 1 at zoom 9 and every cluster holding
                    // one item, the threshold becomes 9, and from zoom 9 up items go straight to
                    // cells.
                    myClus = this.clusters.Keys.Where(cl => cl.Count > this.ClusteringEnabledThresholdMinItems).FirstOrDefault();
                    if (myClus == null)
                    {
                        this.ClusteringEnabledThreshold = this.currentZoomLevel;
                        this.clusteringThresholdCalculated = true;
                    }
                }
            }

            // Clusters with AutoExpandWhenSingle and exactly one item are set to Expanded before
            // the cells are arranged. forceRefresh then decides whether visible cells redraw their
            // contents.
            this.ExpandSingleItemClusters();
            this.RefreshCells(forceRefresh);
        }

        /// <summary>
        /// Reverses the selection and raises the VisualizationLayer.SelectionChangedEvent event.
        /// </summary>
        /// <param name="itemsToProcess">The items to process.</param>
        public void ReverseSelection(IEnumerable<object> itemsToProcess)
        {
            List<object> unselectedItems = new List<object>();
            List<object> selectedItems = new List<object>();

            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                // Each handled item flips its state. Unhandled items are ignored and appear in
                // neither list. A single SelectionChanged event carries both lists after the lock
                // has been released.
                foreach (var item in itemsToProcess)
                {
                    MapObjectInfo info;
                    if (this.handledObjects.TryGetValue(item, out info))
                    {
                        if (info.IsSelected)
                        {
                            this.UnselectItem(item, true);
                            unselectedItems.Add(item);
                        }
                        else
                        {
                            this.SelectItem(item, true);
                            selectedItems.Add(item);
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }

            this.InvokeSelectionChanged(unselectedItems, selectedItems);
        }

        /// <summary>
        /// Reverses the items selection around a given location and raises the VisualizationLayer.SelectionChangedEvent event.
        /// </summary>
        /// <param name="location">The location.</param>
        public void ReverseSelection(Location location)
        {
            // Hit-tests the location and toggles every item found there. The lazy query is
            // consumed once by ReverseSelection.
            IEnumerable<object> elements = this.GetItemsInLocation(location);
            this.ReverseSelection(elements);
        }

        /// <summary>
        /// Selects the item and raises the VisualizationLayer.SelectionChangedEvent event..
        /// </summary>
        /// <param name="item">The item to select.</param>
        /// <param name="clearSelection">if set to <c>true</c> clears the previous selection.</param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        public void Select(object item, bool clearSelection)
        {
            List<object> unselectedItems = null;

            // With clearSelection, the previous selection is collected and reported as removed in
            // the same event as the new item.
            if (clearSelection)
            {
                unselectedItems = this.ClearSelection(true);
            }

            // The item is reported as added even when this layer does not handle it, although
            // SelectItem ignores such items.
            this.SelectItem(item, true);

            List<object> selectedItems = new List<object>();
            selectedItems.Add(item);
            this.InvokeSelectionChanged(unselectedItems, selectedItems);
        }

        /// <summary>
        /// Selects the item around the specified location and raises the VisualizationLayer.SelectionChangedEvent event.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="clearSelection">if set to <c>true</c> clears the previous selection.</param>
        public void Select(Location location, bool clearSelection)
        {
            IEnumerable<object> elements = this.GetItemsInLocation(location);
            this.Select(elements, clearSelection);
        }

        /// <summary>
        /// Selects the items and raises the VisualizationLayer.SelectionChangedEvent event..
        /// </summary>
        /// <param name="itemsToSelect">The items to select.</param>
        /// <param name="clearSelection">if set to <c>true</c> clears the previous selection.</param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        public void Select(IEnumerable<object> itemsToSelect, bool clearSelection)
        {
            List<object> unselectedItems = null;

            if (clearSelection)
            {
                unselectedItems = this.ClearSelection(true);
            }

            // itemsToSelect is enumerated a second time below. A lazy source such as
            // GetItemsInLocation or GetItemsInRectangle therefore runs its query again, and items
            // that were already selected are still reported as added.
            foreach (var item in itemsToSelect)
            {
                this.SelectItem(item, true);
            }

            {
                List<object> selectedItems = new List<object>();
                selectedItems.AddRange(itemsToSelect);
                this.InvokeSelectionChanged(unselectedItems, selectedItems);
            }
        }

        /// <summary>
        /// Selects the items in given rectangle their around the specified location and raises the VisualizationLayer.SelectionChangedEvent event.
        /// </summary>
        /// <param name="selectionRect">The selection rectangle.</param>
        /// <param name="clearSelection">if set to <c>true</c> clears the previous selection.</param>
        public void Select(LocationRect selectionRect, bool clearSelection)
        {
            // UseIntersectForShapeSelection decides whether a shape must only overlap the
            // rectangle or lie fully inside it.
            IEnumerable<object> elements = this.GetItemsInRectangle(selectionRect, this.UseIntersectForShapeSelection);
            this.Select(elements, clearSelection);
        }

        /// <summary>
        /// Unselects the item and raises the VisualizationLayer.SelectionChangedEvent event..
        /// </summary>
        /// <param name="item">The item.</param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        public void Unselect(object item)
        {
            List<object> unselectedItems = new List<object>();
            unselectedItems.Add(item);

            // The item is reported as removed even if it was not selected before.
            this.UnselectItem(item, true);
            this.InvokeSelectionChanged(unselectedItems, null);
        }

        /// <summary>
        /// Unselects the items and raises the VisualizationLayer.SelectionChangedEvent event..
        /// </summary>
        /// <param name="itemsToUnselect">The items to unselect.</param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Not necessary.")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        public void Unselect(IEnumerable<object> itemsToUnselect)
        {
            List<object> unselectedItems = new List<object>();
            // The sequence is enumerated twice, once for the event list and once for unselecting,
            // so lazy queries run twice.
            unselectedItems.AddRange(itemsToUnselect);

            foreach (var item in itemsToUnselect)
            {
                this.UnselectItem(item, true);
            }

            this.InvokeSelectionChanged(unselectedItems, null);
        }

        /// <summary>
        /// Unselects the item around the specified location and raises the VisualizationLayer.SelectionChangedEvent event.
        /// </summary>
        /// <param name="location">The location.</param>
        public void Unselect(Location location)
        {
            IEnumerable<object> elements = this.GetItemsInLocation(location);
            this.Unselect(elements);
        }

        /// <summary>
        /// Selects the items in given rectangle their around the specified location  and raises the VisualizationLayer.SelectionChangedEvent event.
        /// </summary>
        /// <param name="selectionRect">The selection rectangle.</param>
        public void Unselect(LocationRect selectionRect)
        {
            IEnumerable<object> elements = this.GetItemsInRectangle(selectionRect, this.UseIntersectForShapeSelection);
            this.Unselect(elements);
        }

        /// <summary>
        /// Multiscale image motion finished framework merhod to override.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        void ILayer.MultiscaleImage_MotionFinished(object sender, RoutedEventArgs e)
        {
            // When motion ends, the thread is woken to request the new viewport. Cells are then
            // placed on whole pixels when UseLayoutRounding is on, without redrawing their
            // contents.
            this.UpdateVirtualItems();
            this.ArrangeCells(true, false);
        }

        /// <summary>
        /// Multiscale image viewport change framework method to override.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        void ILayer.MultiscaleImage_ViewportChanged(object sender, RoutedEventArgs e)
        {
            // While the viewport changes, positions are not rounded. Cell contents are refreshed
            // on every change except during the zoom animation phase reported by IsZoomingActive.
            this.UpdateVirtualItems();
            this.ArrangeCells(false, !this.IsZoomingActive);
        }

        internal static void MeasureItem(MapObjectInfo info)
        {
            UIElement element = info.Container as UIElement;
            if (element != null)
            {
                // Measuring with unbounded space lets the container take the size of its content.
                // AddItemToLayerCell measures the same way before reading a location from a
                // presenter.
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
        }

        /// <summary>
        /// Collapses the cluster.
        /// </summary>
        /// <param name="clusterData">The cluster data.</param>
        internal void Collapse(ClusterData clusterData)
        {
            Cluster cluster;

            if (clusterData != null && this.clusters.TryGetValue(clusterData, out cluster))
            {
                // Each member leaves its cell, and RestoreLocation is called to pair with the
                // BackupLocation made in Expand. With HideExpanded, the cluster marker that Expand
                // took out of its cell is placed into a cell again if it has none.
                foreach (MapObjectInfo info in clusterData.Items.Values)
                {
                    this.RemoveItemFromLayerCell(info);
                    info.RestoreLocation(this);
                }

                if (clusterData.HideExpanded && cluster.ParentCell == null)
                {
                    this.AddItemToLayerCell(cluster);
                }
            }
        }

        /// <summary>
        /// Expands the cluster.
        /// </summary>
        /// <param name="clusterData">The cluster data.</param>
        /// <param name="expandToPolygon">if set to <c>true</c> to expandend to polygon.</param>
        internal void Expand(ClusterData clusterData, bool expandToPolygon)
        {
            Cluster cluster;

            if (clusterData != null && this.clusters.TryGetValue(clusterData, out cluster))
            {
                Size geoSize = System.Windows.Size.Empty;
                if (expandToPolygon)
                {
                    // For the polygon layout, the pixel ExpandRadius is converted into a
                    // geographic size at the cluster location. This path reads MapControl without
                    // a null check.
                    geoSize = this.MapControl.GetGeoSize(clusterData.Location, new Size(clusterData.ExpandRadius, clusterData.ExpandRadius));
                }

                int i = 0;
                foreach (MapObjectInfo info in clusterData.Items.Values)
                {
                    if (expandToPolygon)
                    {
                        // The original location is saved before moving, so Collapse can return the
                        // item to it.
                        info.BackupLocation();
                        // Members are spread evenly around the cluster location. Example: with
                        // four items, i = 1 gives angle pi/2, so cos is 0 and sin is 1, and the
                        // item sits at the cluster latitude, shifted east by one geoSize width.
                        double angle = 2.0 * Math.PI * i / clusterData.Count;
                        Location position = clusterData.Location;
                        Location newLocation = new Location(position.Latitude + (geoSize.Height * Math.Cos(angle)), clusterData.Location.Longitude + (geoSize.Width * Math.Sin(angle)));
                        info.SetLocation(newLocation, this, false);
                    }
                    else
                    {
                        // Without polygon expansion, members go back to their own stored locations
                        // before being placed into cells.
                        info.RestoreLocation(this);
                    }

                    this.AddItemToLayerCell(info);
                    i++;
                }

                // HideExpanded replaces the cluster marker with its members. Otherwise the marker
                // and the members are both shown.
                if (clusterData.HideExpanded)
                {
                    this.RemoveItemFromLayerCell(cluster);
                }
            }
        }

        /// <summary>
        /// Adds the items.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        internal void AddItems(MapItemsRequestEventArgs e)
        {
            // Entry point for virtualization sources and callable from any thread. The response is
            // queued on the UI thread, and the background thread is woken to consume it.
            this.Dispatcher.BeginInvoke(new Action<MapItemsRequestEventArgs>(this.EnqueueResponse), new object[] { e });
        }

        /// <summary>
        /// Checks if an item require arrangement for arrangement.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <param name="newLocation">The new location to check.</param>
        /// <returns>True if item location changed and items needs rearrangement, false otherwise.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        internal bool IsItemRequireArrangement(object item, Location newLocation)
        {
            bool require = false;

            FrameworkElement element = item as FrameworkElement;
            // The element is kept aside because items added as UIElements are keyed by the
            // element, while the lookup below first uses the data item.
            item = GetDataItemFromElement(item);

            ClusterData cluster = item as ClusterData;
            if (cluster != null)
            {
                Cluster existingCluster;
                if (this.clusters.TryGetValue(cluster, out existingCluster))
                {
                    // A cluster known to this layer always needs rearranging.
                    require = true;
                }
            }
            else
            {
                MapObjectInfo info;

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                    // When the data item is not a key, the original element is tried, which covers
                    // elements whose DataContext differs from themselves.
                    if (!this.handledObjects.TryGetValue(item, out info))
                    {
                        this.handledObjects.TryGetValue(element, out info);
                    }

                    if (info != null)
                    {
                        // Only a real move counts: the same LastValidLocation is ignored, and so
                        // are changes raised while AddItemToClusterOrCell is placing the item,
                        // which keeps LocationChanged from starting a nested ArrangeItem.
                        require = newLocation != info.LastValidLocation && !info.IsInItemAllocationStage;
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.handledObjectsSynchronizer);
                    }
                }
            }

            return require;
        }

        /// <summary>
        /// Measures the shape.
        /// </summary>
        /// <param name="data">The shape data.</param>
        internal void MeasureShape(MapShapeData data)
        {
            MapObjectInfo info;
            // Measures the container of a handled shape. Shapes this layer does not know are
            // ignored.
            if (this.handledObjects.TryGetValue(data, out info))
            {
                MeasureItem(info);
            }
        }

        /// <summary>
        /// Called when the source collection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        /// <exception cref="System.InvalidOperationException">Collection Add Event Missing Item</exception>
        /// <exception cref="System.NotSupportedException">Range Actions Not Supported</exception>
        /// <exception cref="System.NotSupportedException">Unexpected Collection Change Action</exception>
        internal void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The focused item's stored index is shifted to follow the change before items are
            // added or removed.
            AdjustItemInfo(e, this.focusedInfo);
            this.ProcessCollectionChangedAction(sender, e);
        }

        /// <summary>
        /// Removes all items to indices.
        /// </summary>
        internal void RemoveAllInternal()
        {
            try
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                    // Each item is unhooked from LocationChanged, detached from its cluster and
                    // cell, and has its container cleared and unlinked before its info is
                    // disposed.
                    foreach (var info in this.handledObjects.Values)
                    {
                        INotifyLocationChanged notifyLocationModel = info.Item as INotifyLocationChanged;
                        if (notifyLocationModel != null)
                        {
                            notifyLocationModel.LocationChanged -= this.Item_LocationChanged;
                        }

                        // The cell removal runs whenever the cluster call returns false.
                        if (!this.RemoveItemFromCluster(info))
                        {
                            this.RemoveItemFromLayerCell(info);
                        }

                        this.DisposeContainer(info);
                        info.Dispose();
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.handledObjectsSynchronizer);
                    }
                }

                // Clusters are copied to an array first, because RemoveCluster deletes entries
                // from the dictionary being walked.
                var clustersItems = this.clusters.Values.ToArray();
                foreach (var cluster in clustersItems)
                {
                    this.RemoveCluster(cluster);
                }

                if (this.CellCanvas != null)
                {
                    // Anything still on the canvas, including emptied cells, is removed.
                    this.CellCanvas.Children.Clear();
                }
            }
            finally
            {
                // The finally block empties the dictionaries even if tearing down a container
                // throws. selectedObjects survives when clearSelectedItems is false, as ClearItems
                // arranges, and GenerateContainer later restores IsSelected from it.
                bool clearLockTaken = false;
                try
                {
                    Monitor.Enter(this.handledObjectsSynchronizer, ref clearLockTaken);
                    this.handledObjects.Clear();
                    if (this.clearSelectedItems)
                    {
                        this.selectedObjects.Clear();
                    }
                }
                finally
                {
                    if (clearLockTaken)
                    {
                        Monitor.Exit(this.handledObjectsSynchronizer);
                    }
                }

                this.clusters.Clear();
            }
        }

        /// <summary>
        /// Resets the scale transform on the shape.
        /// </summary>
        /// <param name="data">The map data.</param>
        internal void ResetScaleTransformOnShape(MapShapeData data)
        {
            MapObjectInfo info;
            if (this.handledObjects.TryGetValue(data, out info))
            {
                // The shape's scale transform is cleared and its container measured again.
                info.ClearScaleTransformOnShape();
                VisualizationLayer.MeasureItem(info);
            }
        }

        /// <summary>
        /// Resets layered regions.
        /// </summary>
        internal void ResetLayerRegions()
        {
            // Drops the cached cell size for each zoom level. GetCellForLocation recomputes a size
            // the next time that zoom is used.
            this.zoomLevelRegions.Clear();
        }

        /// <summary>
        /// Sets the content template.
        /// </summary>
        /// <param name="presenter">The presenter.</param>
        /// <param name="item">The item.</param>
        internal void SetContentTemplate(ContentPresenter presenter, object item)
        {
            MapShapeData shapeData = item as MapShapeData;
            if (shapeData != null)
            {
                // A shape uses ShapeTemplate only when one is set. Otherwise its presenter keeps
                // the template it already has.
                if (this.ShapeTemplate != null)
                {
                    presenter.ContentTemplate = this.ShapeTemplate;
                }
            }
            else
            {
                DataTemplate template = null;
                ClusterData clusterData = item as ClusterData;
                // Cluster precedence: ClusterTemplateSelector, then ClusterItemTemplate, then
                // DefaultClusterTemplate. Item precedence: ItemTemplateSelector, then
                // ItemTemplate, then DefaultKmlItemTemplate for KML points, then
                // DefaultItemTemplate.
                if (clusterData != null)
                {
                    if (this.ClusterTemplateSelector != null)
                    {
                        template = this.ClusterTemplateSelector.SelectTemplate(item, presenter);
                    }
                    else if (this.ClusterItemTemplate != null)
                    {
                        template = this.ClusterItemTemplate;
                    }
                    else
                    {
                        template = this.DefaultClusterTemplate;
                    }
                }
                else if (this.ItemTemplateSelector != null)
                {
                    template = this.ItemTemplateSelector.SelectTemplate(item, presenter);
                }
                else if (this.ItemTemplate != null)
                {
                    template = this.ItemTemplate;
                }
                else if (item is KmlPointData)
                {
                    template = this.DefaultKmlItemTemplate;
                }
                else
                {
                    template = this.DefaultItemTemplate;
                }

                if (template != null)
                {
                    // A template whose root is a MapShapeBindableWrapper is turned into shape
                    // content by PreprocessMapShapeTemplate, and the template itself is not
                    // applied. A null template is assigned as is, clearing any previous one.
                    if (!this.PreprocessMapShapeTemplate(template, presenter, item))
                    {
                        presenter.ContentTemplate = template;
                    }
                }
                else
                {
                    presenter.ContentTemplate = template;
                }
            }
        }

        /// <summary>
        /// Customized base.ArrangeOverride(Size finalSize).
        /// </summary>
        /// <param name="finalSize">Size to arrange.</param>
        /// <returns>The arranged size.</returns>
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            // The clip is updated before arranging, so content outside the final size is cut off.
            this.SetClip(finalSize);
            finalSize = base.ArrangeOverride(finalSize);
            return finalSize;
        }

        /// <summary>
        /// Called when the map has changed.
        /// </summary>
        /// <param name="oldMap">The old map.</param>
        /// <param name="newMap">The new map.</param>
        protected void OnMapChanged(RadMap oldMap, RadMap newMap)
        {
            // Handlers move from the old map to the new one, so only the current map's zoom,
            // resize and rectangle selection events reach this layer.
            if (oldMap != null)
            {
                oldMap.ZoomChanging -= this.MapZoomChanging;
                oldMap.ZoomChanged -= this.MapZoomChanged;
                oldMap.ZoomingFinished -= this.MapZoomingFinished;
                oldMap.SizeChanged -= this.MapSizeChanged;
                oldMap.SelectionRectangleChanged -= this.MapSelectionRectangleChanged;
            }

            if (newMap != null)
            {
                newMap.ZoomChanging += this.MapZoomChanging;
                newMap.ZoomChanged += this.MapZoomChanged;
                newMap.ZoomingFinished += this.MapZoomingFinished;
                newMap.SizeChanged += this.MapSizeChanged;
                newMap.SelectionRectangleChanged += this.MapSelectionRectangleChanged;
                // Both zoom fields start at the new map's level. currentZoomLevel selects the cell
                // dictionary that all placement code uses.
                this.currentZoomLevel = this.MapControl.ZoomLevel;
                this.PreviousZoomLevel = this.MapControl.ZoomLevel;

                if (oldMap != newMap)
                {
                    // A different map can have another zoom range and projection, so the threshold
                    // is reset and every item's logical coordinates are recomputed.
                    this.ResetClusteringThreshold();
                    this.UpdateLogicalCoordinates();
                }
            }
        }

        /// <summary>
        /// Called when the property <see cref="P:Telerik.Windows.Controls.Map.VisualizationLayer.SelectionChanged"/> is changed.
        /// </summary>
        /// <param name="e">The e.</param>
        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Override point. The base raises the routed event on this element so it bubbles.
            this.RaiseEvent(e);
        }

        /// <summary>
        /// Sets the clip area.
        /// </summary>
        /// <param name="size">The size.</param>
        protected void SetClip(Size size)
        {
            if (this.MapControl != null)
            {
                // The clip is applied only once the layer belongs to a map. It spans the given
                // size from the layer's origin.
                RectangleGeometry clip = new RectangleGeometry() { Rect = new Rect(new Point(0, 0), size) };
                this.Clip = clip;
                this.ClipToBounds = true;
            }
        }

        /// <summary>
        /// Adjusts the item information.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        /// <param name="info">The item information.</param>
        private static void AdjustItemInfo(NotifyCollectionChangedEventArgs e, MapObjectInfo info)
        {
            if (info != null)
            {
                // Wraps the single info so the shared index adjustment can run. Null means no item
                // is tracked.
                MapObjectInfo[] infos = { info };
                AdjustItemInfos(e, infos);
            }
        }

        /// <summary>
        /// Adjusts the items list information.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        /// <param name="list">The list of items information.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Not necessary.")]
        private static void AdjustItemInfos(NotifyCollectionChangedEventArgs e, IEnumerable<MapObjectInfo> list)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (MapObjectInfo info in list)
                    {
                        var index = info.Index;
                        // Add: infos at or after the insertion point move up by one. Example: an
                        // insert at 2 turns index 2 into 3 and leaves index 1 unchanged.
                        if (index >= e.NewStartingIndex)
                        {
                            info.Index = index + 1;
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (MapObjectInfo info in list)
                    {
                        var index = info.Index;
                        // Remove: later infos move down by one, and the info at the removed
                        // position gets -1. Example: removing at 3 turns 5 into 4 and 3 into -1.
                        if (index > e.OldStartingIndex)
                        {
                            info.Index = index - 1;
                        }
                        else if (index == e.OldStartingIndex)
                        {
                            // This will cause the info to be ignored from now on because the index
                            // of the actual removed item will no longer match the adjusted indices.
                            info.Index = -1;
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Move:
                    int start;
                    int finish;
                    int delta;
                    // Move forward, old below new: the infos between shift down. Example: 2 to 5
                    // gives start 3, finish 5, delta -1, so 2 becomes 5 and 3 to 5 become 2 to 4.
                    if (e.OldStartingIndex < e.NewStartingIndex)
                    {
                        start = e.OldStartingIndex + 1;
                        finish = e.NewStartingIndex;
                        delta = -1;
                    }
                    else
                    {
                        // Move backward: example 5 to 2 gives start 2, finish 4, delta +1, so 5
                        // becomes 2 and 2 to 4 become 3 to 5.
                        start = e.NewStartingIndex;
                        finish = e.OldStartingIndex - 1;
                        delta = 1;
                    }

                    foreach (MapObjectInfo info in list)
                    {
                        var index = info.Index;
                        if (index == e.OldStartingIndex)
                        {
                            info.Index = e.NewStartingIndex;
                        }
                        else if (start <= index && index <= finish)
                        {
                            info.Index = index + delta;
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:
                    foreach (MapObjectInfo info in list)
                    {
                        // Reset invalidates every tracked index.
                        info.Index = -1;
                    }

                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Replace keeps every position, so indices are unchanged.
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called when <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.AllowDataTemplateForZoomLevelProperty"/> is changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private static void AllowDataTemplateForZoomLevelChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            VisualizationLayer visualizationLayer = source as VisualizationLayer;
            // Only switching the property on rebuilds the containers; switching it off keeps the
            // templates chosen last. Cluster containers are rebuilt only while clustering is on.
            if (visualizationLayer != null && (bool)eventArgs.NewValue)
            {
                visualizationLayer.ResetItemTemplate();
                if (visualizationLayer.ClusteringEnabled)
                {
                    visualizationLayer.ResetClusterTemplate();
                }
            }
        }

        /// <summary>
        /// Called when <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.ClusterGeneratorProperty"/> is changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private static void ClusterGeneratorChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            VisualizationLayer visualizationLayer = source as VisualizationLayer;

            // While clustering is off nothing is rewired. The new generator gets its Layer later
            // from ClusteringEnabledChangedHandler.
            if (visualizationLayer != null && visualizationLayer.ClusteringEnabled)
            {
                IClusterGenerator oldValue = eventArgs.OldValue as IClusterGenerator;
                if (oldValue != null)
                {
                    oldValue.Layer = null;
                }

                IClusterGenerator newValue = eventArgs.NewValue as IClusterGenerator;
                if (newValue != null)
                {
                    newValue.Layer = visualizationLayer;
                }

                // OnRefresh removes and re-adds every item, so clusters are rebuilt by the new
                // generator.
                visualizationLayer.OnRefresh();
            }
        }

        /// <summary>
        /// Called when <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.ClusteringEnabledProperty"/> is changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private static void ClusteringEnabledChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            VisualizationLayer visualizationLayer = source as VisualizationLayer;

            if (visualizationLayer != null)
            {
                // Shared by ClusteringEnabled and AutoCalculateClusteringThreshold. The generator
                // is bound to this layer if it has no layer yet, and then every item is re-added
                // so clusters are built or dropped.
                if (visualizationLayer.ClusterGenerator != null && visualizationLayer.ClusterGenerator.Layer == null)
                {
                    visualizationLayer.ClusterGenerator.Layer = visualizationLayer;
                }

                visualizationLayer.OnRefresh();
            }
        }

        /// <summary>
        /// Called when <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.ClusterItemTemplateProperty"/> is changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private static void ClusterItemTemplateChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            VisualizationLayer visualizationLayer = source as VisualizationLayer;
            if (visualizationLayer != null)
            {
                // Cluster containers are prepared again only while clustering is on. Otherwise the
                // template is picked up when clusters are next created.
                if (visualizationLayer.ClusteringEnabled)
                {
                    visualizationLayer.ResetClusterTemplate();
                }
            }
        }

        /// <summary>
        /// Called when <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.ClusterTemplateSelectorProperty"/> is changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        private static void ClusterTemplateSelectorChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            VisualizationLayer visualizationLayer = source as VisualizationLayer;
            if (visualizationLayer != null)
            {
                // Same as ClusterItemTemplateChangedHandler: containers of existing clusters pick
                // up the selector only while clustering is enabled.
                if (visualizationLayer.ClusteringEnabled)
                {
                    visualizationLayer.ResetClusterTemplate();
                }
            }
        }

        /// <summary>
        /// Called when <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.ColorizerProperty"/> is changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private static void ColorizerChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            VisualizationLayer visualizationLayer = source as VisualizationLayer;
            if (visualizationLayer != null)
            {
                IMapShapeColorizer oldValue = eventArgs.OldValue as IMapShapeColorizer;
                if (oldValue != null)
                {
                    // The legend subscription follows the colorizer, so only the current one
                    // refreshes the legend.
                    oldValue.UpdateLegend -= visualizationLayer.UpdateLegend;
                }

                IMapShapeColorizer newValue = eventArgs.NewValue as IMapShapeColorizer;
                if (newValue != null)
                {
                    newValue.UpdateLegend += visualizationLayer.UpdateLegend;
                    // The new colorizer is prepared with every extended-data item. When UsageMode
                    // lacks Separately, the whole list is coloured now and shapes switch to their
                    // regular fill.
                    var list = visualizationLayer.GetElementsForColorizerReset();
                    newValue.Prepare(list);
                    if (newValue.IsPrepared && ((newValue.UsageMode & ColorizerUsageMode.Separately) == 0))
                    {
                        visualizationLayer.ColorizeList(list);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the item data from a UI element.
        /// </summary>
        /// <param name="item">The item</param>
        /// <returns>Return the datacontext if it exists, otherwise returns the original item.</returns>
        private static object GetDataItemFromElement(object item)
        {
            FrameworkElement element = item as FrameworkElement;
            // An element with a DataContext stands for that data item. A shape produced by a
            // bindable wrapper stands for the wrapper's DataContext, which is the item
            // PreprocessMapShapeTemplate assigned.
            if (element != null && element.DataContext != null)
            {
                item = element.DataContext;
            }

            MapShapeData mapShapeData = item as MapShapeData;
            if (mapShapeData != null && mapShapeData.Wrapper != null)
            {
                item = mapShapeData.Wrapper.DataContext;
            }

            return item;
        }

        private static string GetKey(double minZoom, double maxZoom, Point upperLeft, Point lowerRight)
        {
            // Keys a request region by zoom band and logical corners using invariant formatting,
            // so the same region gives the same string in every culture. Example: band 5 to 10
            // over (0,0) to (0.25,0.25) gives "5:10:0,0:0.25,0.25".
            return minZoom.ToString(CultureInfo.InvariantCulture) + ":" + maxZoom.ToString(CultureInfo.InvariantCulture) + ":" + upperLeft.ToString(CultureInfo.InvariantCulture) + ":" + lowerRight.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets a valid logical coordinate.
        /// </summary>
        /// <param name="logicalCoordinate">The logical coordinate.</param>
        /// <param name="min">The minimum.</param>
        /// <param name="max">The maximum.</param>
        /// <returns>The logical coordinate.</returns>
        private static double GetValidLogicalCoordinate(double logicalCoordinate, double min, double max)
        {
            // Clamps into [min, max]. Example: 1.3 in [0, 1] gives 1, and -0.2 gives 0.
            logicalCoordinate = Math.Max(min, logicalCoordinate);
            logicalCoordinate = Math.Min(logicalCoordinate, max);
            return logicalCoordinate;
        }

        /// <summary>
        /// Gets a valid logical point.
        /// </summary>
        /// <param name="logicalPoint">The logical point.</param>
        /// <returns>The logical point.</returns>
        private static Point GetValidLogicalPoint(Point logicalPoint)
        {
            // Clamps both axes to 0..1, the same span CreateThreadParameters uses for the whole
            // request region.
            logicalPoint.X = VisualizationLayer.GetValidLogicalCoordinate(logicalPoint.X, 0, 1);
            logicalPoint.Y = VisualizationLayer.GetValidLogicalCoordinate(logicalPoint.Y, 0, 1);

            return logicalPoint;
        }

        /// <summary>
        /// Checks if an item is contained within a location rectangle.
        /// </summary>
        /// <param name="rect">The location rectangle.</param>
        /// <param name="info">The map item info to test.</param>
        /// <returns>Returns true if the item is contained within the rectangle, false otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Not necessary.")]
        [SuppressMessage("Telerik.Releaser.Rules", "TRL1002:Catch clause is too general.", Justification = "Method of moving on, regardless of exception.")]
        private static bool InRegion(LocationRect rect, MapObjectInfo info)
        {
            MapShapeData shapeData = info.Item as MapShapeData;
            if (shapeData != null)
            {
                // Shapes count as inside when their bounds overlap the rectangle.
                return rect.Intersect(shapeData.GeoBounds);
            }

            if (info.Location.IsEmpty)
            {
                // Items with no stored location count as inside, so RemoveUnusedItems never drops
                // an item it cannot place.
                return true;
            }

            return rect.Contains(info.Location);
        }

        /// <summary>
        /// Called when <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.ItemsSourceProperty"/> is changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private static void OnItemsSourceChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            VisualizationLayer visualization = (VisualizationLayer)source;
            IEnumerable newValue = (IEnumerable)eventArgs.NewValue;

            // Only an unbound null clears the source. A binding that yields null still reaches
            // SetItemsSource with null.
            BindingExpression be = visualization.GetBindingExpression(ItemsSourceProperty);
            bool isItemsSourceBound = be != null && be.ParentBinding != null;

            if (eventArgs.NewValue == null && !isItemsSourceBound)
            {
                visualization.Items.ClearItemsSource();
            }
            else
            {
                visualization.Items.SetItemsSource(newValue);
            }
        }

        /// <summary>
        /// Called when <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.ItemTemplateProperty"/> is changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private static void OnItemTemplateChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            VisualizationLayer visualizationLayer = source as VisualizationLayer;
            if (visualizationLayer != null)
            {
                // Every handled container is prepared again, so SetContentTemplate chooses the new
                // template.
                visualizationLayer.ResetItemTemplate();
            }
        }

        /// <summary>
        /// Called when <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.ItemTemplateSelectorProperty"/> is changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private static void OnItemTemplateSelectorChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            VisualizationLayer visualizationLayer = source as VisualizationLayer;
            if (visualizationLayer != null)
            {
                visualizationLayer.ResetItemTemplate();
            }
        }

        /// <summary>
        /// Called when <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.ReaderProperty"/> is changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        [SuppressMessage("Microsoft.Usage", "CA9999:RethrowWithoutStackTraceRule", Justification = "Not necessary.")]
        private static void ReaderChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            VisualizationLayer visualizationLayer = source as VisualizationLayer;
            if (visualizationLayer != null)
            {
                if (eventArgs.OldValue != null)
                {
                    var asyncReaderBase = (AsyncReaderBase)eventArgs.OldValue;

                    asyncReaderBase.PreviewReadShapeDataCompleted -= visualizationLayer.Reader_PreviewReadShapeDataCompleted;
                    asyncReaderBase.ReadShapeDataCompleted -= visualizationLayer.Reader_ReadShapeDataCompleted;

                    // the reader is detached so that it cannot use the READ METHODS later (setting data to ext prop)
                    asyncReaderBase.Layer = null;
                }

                var reader = (AsyncReaderBase)eventArgs.NewValue;
                if (reader != null)
                {
                    // The new reader is bound to this layer. Its completion events drive colorizer
                    // preparation and the expansion of single-item clusters.
                    reader.Layer = visualizationLayer;

                    reader.PreviewReadShapeDataCompleted += visualizationLayer.Reader_PreviewReadShapeDataCompleted;
                    reader.ReadShapeDataCompleted += visualizationLayer.Reader_ReadShapeDataCompleted;
                }
            }
        }

        /// <summary>
        /// Sets the tool tip.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="container">The container.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        private static void SetToolTip(ExtendedDataProvider data, FrameworkElement container)
        {
            // A tooltip is created only when the provider sets a template, a format or a style.
            // Template: the content is the extended data shown with that template. Format: the
            // content is bound to the extended data through ExtendedDataConverter with the format
            // as parameter. Style alone: the content is the extended data. The style is applied in
            // every case.
            var enableToolTips = data.ToolTipTemplate != null || data.ToolTipFormat != null || data.ToolTipStyle != null;

            if (enableToolTips)
            {
                ToolTip toolTip = new ToolTip();

                if (data.ToolTipTemplate != null)
                {
                    toolTip.Content = data.ExtendedData;
                    toolTip.ContentTemplate = data.ToolTipTemplate;
                }
                else if (data.ToolTipFormat != null)
                {
                    Binding binding = new Binding()
                    {
                        Converter = new ExtendedDataConverter(),
                        ConverterParameter = data.ToolTipFormat,
                        Source = data.ExtendedData,
#pragma warning disable 618,612
                        Path = new PropertyPath("Data")
#pragma warning restore 618,612
                    };

                    toolTip.SetBinding(ContentControl.ContentProperty, binding);
                }
                else if (data.ToolTipStyle != null)
                {
                    toolTip.Content = data.ExtendedData;
                }

                toolTip.Style = data.ToolTipStyle;
                ToolTipService.SetToolTip(container, toolTip);
            }
        }

        /// <summary>
        /// Called when <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.SelectedItemsProperty"/> is changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        private static void SelectedItemsChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Assigning the same collection again changes nothing.
            if (eventArgs.OldValue == eventArgs.NewValue)
            {
                return;
            }

            VisualizationLayer visualizationLayer = source as VisualizationLayer;
            if (visualizationLayer != null)
            {
                INotifyCollectionChanged oldValue = eventArgs.OldValue as INotifyCollectionChanged;
                if (oldValue != null)
                {
                    oldValue.CollectionChanged -= visualizationLayer.OnSelectedItemsChanged;
                }

                var oldList = eventArgs.OldValue as IList<object>;
                if (oldList != null)
                {
                    // The outgoing collection is emptied after its handler was removed, so
                    // clearing it does not unselect anything in this layer.
                    oldList.Clear();
                }

                var newList = eventArgs.NewValue as IList<object>;
                if (newList != null)
                {
                    // The incoming collection receives every currently selected item before its
                    // handler is attached, so copying them in does not trigger selection again.
                    foreach (object item in visualizationLayer.selectedObjects.Keys)
                    {
                        newList.Add(item);
                    }
                }

                INotifyCollectionChanged newValue = eventArgs.NewValue as INotifyCollectionChanged;
                if (newValue != null)
                {
                    newValue.CollectionChanged += visualizationLayer.OnSelectedItemsChanged;
                }
            }
        }

        /// <summary>
        /// Called when show shape fill,  highlight fill or selected fill is changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private static void ShapeFillChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            VisualizationLayer visualizationLayer = source as VisualizationLayer;
            if (visualizationLayer != null)
            {
                // Shared by ShapeFill, HighlightFill and SelectedFill. Only fills still null on a
                // shape take the new layer value, and it is assigned rather than cloned. Shapes
                // already prepared received a ShapeFill clone or the default from SetShapeFill, so
                // their ShapeFill is not replaced here.
                foreach (object item in visualizationLayer.Items)
                {
                    MapShapeData data = item as MapShapeData;
                    if (data != null)
                    {
                        if (data.ShapeFill == null)
                        {
                            data.ShapeFill = visualizationLayer.ShapeFill;
                        }

                        if (data.HighlightFill == null)
                        {
                            data.HighlightFill = visualizationLayer.HighlightFill;
                        }

                        if (data.SelectedFill == null)
                        {
                            data.SelectedFill = visualizationLayer.SelectedFill;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.ShapeTemplateProperty"/> is changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private static void ShapeTemplateChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
        }

        /// <summary>
        /// Unlinks the container from its item.
        /// </summary>
        /// <param name="mapObjectInfo">The map item information.</param>
        private static void UnlinkContainerFromItem(MapObjectInfo mapObjectInfo)
        {
            // Reverses LinkContainerToItem. DataContext is cleared only on separate containers,
            // because an element that is its own item keeps its own DataContext.
            mapObjectInfo.Container.ClearValue(ItemForItemContainerProperty);
            mapObjectInfo.Container.ClearValue(LayerForItemContainerProperty);
            if (mapObjectInfo.Container != mapObjectInfo.Item)
            {
                DependencyProperty dataContextProp = FrameworkElement.DataContextProperty;

                mapObjectInfo.Container.ClearValue(dataContextProp);
            }
        }

        /// <summary>
        /// Called when <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.VirtualizationSourceProperty"/> is changed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private static void VirtualizationSourceChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            VisualizationLayer visualizationLayer = source as VisualizationLayer;
            if (visualizationLayer != null)
            {
                // Handlers are moved and the thread started or stopped, and then the layer is
                // emptied and the viewport requested again.
                visualizationLayer.SetVirtualizationSourceEvents(eventArgs.OldValue, eventArgs.NewValue);
                visualizationLayer.RefreshVirtualSource();
            }
        }

        /// <summary>
        /// Adds the items from the response queue into the <see cref="Telerik.Windows.Controls.Map.VisualizationLayer"/>.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        private void AddItemsFromResponse(MapItemsRequestEventArgs e)
        {
            // Runs on the background thread. A response for a region or zoom band the map has left
            // is discarded, and its key is removed from the cache so that region can be requested
            // again later.
            bool correctRegion = this.CheckResponseRegion(e);

            if (!correctRegion)
            {
                this.RemoveRequestCacheItem(e.RequestId);
                return;
            }

            var returnedObjects = new List<object>();

            if (e.ReturnedObjects != null)
            {
                // ReturnedObjects is copied once, so it is enumerated only a single time.
                returnedObjects = e.ReturnedObjects.ToList();
            }

            if (returnedObjects.Count > 0)
            {
                var append = new Collection<object>();

                foreach (var returned in returnedObjects)
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                        // Only objects not yet handled are forwarded. The check is repeated on the
                        // UI thread, because another response may add the same object in between.
                        if (!this.handledObjects.ContainsKey(returned))
                        {
                            append.Add(returned);
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.handledObjectsSynchronizer);
                        }
                    }
                }

                if (append.Count > 0)
                {
                    this.AddItemsFromResponse(append);
                }
            }
        }

        /// <summary>
        /// Adds the items from a response into <see cref="Telerik.Windows.Controls.Map.VisualizationLayer"/> from a collection of items.
        /// </summary>
        /// <param name="shapes">The shape.</param>
        private void AddItemsFromResponse(Collection<object> shapes)
        {
            using (var handler = new ManualResetEvent(false))
            {
                // Items are added on the UI thread, where collection notifications and placement
                // run. The background thread blocks until the batch is in, so responses are
                // applied one at a time.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var shape in shapes)
                    {
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                            if (!this.handledObjects.ContainsKey(shape))
                            {
                                this.Items.Add(shape);
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(this.handledObjectsSynchronizer);
                            }
                        }
                    }

                    // Clusters that ended up with a single item after the batch are expanded when
                    // they allow it.
                    this.ExpandSingleItemClusters();
                    handler.Set();
                }));

                handler.WaitOne();
            }
        }

        /// <summary>
        /// Adds the items from the response queue into the <see cref="Telerik.Windows.Controls.Map.VisualizationLayer"/>.
        /// </summary>
        private void AddItemsFromResponseQueue()
        {
            MapItemsRequestEventArgs response = null;

            do
            {
                response = null;

                bool lockTaken = false;
                try
                {
                    // Responses are taken one at a time under the queue lock, so EnqueueResponse
                    // on the UI thread can keep appending meanwhile.
                    Monitor.Enter(this.responseQueueSynchronizer, ref lockTaken);
                    if (this.responseQueue.Count > 0)
                    {
                        response = this.responseQueue.Dequeue();
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.responseQueueSynchronizer);
                    }
                }

                if (response != null)
                {
                    this.AddItemsFromResponse(response);

                    // Remove event handlers and clear collections
                    response.Dispose();

                    // A pause of sleepAfterRegionAdded milliseconds after each region. The loop
                    // stops early when the viewport changed and RenderWhileMotion is off.
                    Thread.Sleep(this.sleepAfterRegionAdded);

                    if (!this.ContinueThread)
                    {
                        break;
                    }
                }
            }
            while (response != null);
        }

        /// <summary>
        /// Adds a new <see cref="Telerik.Windows.Controls.Map.MapObjectInfo"/> to a <see cref="Telerik.Windows.Controls.Map.Cluster"/> container.
        /// </summary>
        /// <param name="newInfo">The map object info.</param>
        /// <returns><c>true</c> if the item was added successfully, <c>false</c> otherwise.</returns>
        private bool AddItemToCluster(MapObjectInfo newInfo)
        {
            bool clusterAttached = false;
            IClusterGenerator clusterGenerator = this.ClusterGenerator;

            // Clustering on, a generator, the template canvas and a map are all required.
            // Otherwise false is returned and the caller places the item in a cell.
            if (this.ClusteringEnabled && clusterGenerator != null && this.CellCanvas != null && this.MapControl != null)
            {
                if (newInfo.Item != null)
                {
                    int zoomLevel = this.MapControl.ZoomLevel;
                    // Clusters are used below ClusteringEnabledThreshold, or at any zoom while an
                    // automatic threshold is still uncalculated. && binds tighter than ||, so the
                    // second part forms a single condition.
                    if (zoomLevel < this.ClusteringEnabledThreshold || this.AutoCalculateClusteringThreshold && !this.clusteringThresholdCalculated)
                    {
                        // An item that has moved out of its cluster's region is detached first, so
                        // it can be matched again below.
                        if (newInfo.Cluster != null && !clusterGenerator.IsItemInClusterRegion(newInfo.Cluster.Item as ClusterData, newInfo, zoomLevel))
                        {
                            this.RemoveItemFromCluster(newInfo);
                        }

                        if (newInfo.Cluster == null)
                        {
                            var location = newInfo.Location;
                            if (location.IsEmpty)
                            {
                                this.GetLocationFromInfo(newInfo);
                            }

                            ClusterData myCluster = null;
                            // With more than 600 clusters the region search runs as an unordered
                            // parallel query, so when several regions match, any one of them may
                            // be returned rather than the first in dictionary order.
                            if (!newInfo.Location.IsEmpty && this.clusters.Count > 600)
                            {
                                myCluster = this.clusters.Keys.AsParallel().Where(cl => clusterGenerator.IsItemInClusterRegion(cl, newInfo, zoomLevel)).FirstOrDefault();
                            }
                            else
                            {
                                myCluster = this.clusters.Keys.Where(cl => clusterGenerator.IsItemInClusterRegion(cl, newInfo, zoomLevel)).FirstOrDefault();
                            }

                            if (myCluster == null)
                            {
                                // No cluster covers the item, so a new one is created at its
                                // location, given a container, registered and placed in a cell.
                                // Items with no resolvable location stay unclustered and end up in
                                // a cell.
                                var resolvedLocation = this.GetLocationFromInfo(newInfo);
                                if (!resolvedLocation.IsEmpty)
                                {
                                    myCluster = clusterGenerator.CreateCluster(resolvedLocation, newInfo.Item);
                                    Cluster container = this.GenerateClusterContainer(myCluster);
                                    this.clusters.Add(myCluster, container);
                                    this.AddItemToLayerCell(container);
                                }
                            }

                            if (myCluster != null)
                            {
                                myCluster.Add(newInfo);
                                var clusterContainer = this.clusters[myCluster];
                                newInfo.Cluster = clusterContainer;
                                clusterAttached = true;
                            }
                        }
                        else
                        {
                            clusterAttached = true;
                        }

                        // A clustered item leaves its cell, since the cluster container represents
                        // it. Expand puts members back into cells when the cluster opens.
                        if (clusterAttached && newInfo.ParentCell != null)
                        {
                            newInfo.ParentCell.RemoveItem(newInfo);
                        }
                    }
                }
            }

            return clusterAttached;
        }

        /// <summary>
        /// Adds a given <see cref="Telerik.Windows.Controls.Map.MapObjectInfo"/> to a <see cref="Telerik.Windows.Controls.Map.Cluster"/> or <see cref="Telerik.Windows.Controls.Map.MapLayerCell"/>.
        /// </summary>
        /// <param name="info">The map information object.</param>
        private void AddItemToClusterOrCell(MapObjectInfo info)
        {
            // IsInItemAllocationStage makes IsItemRequireArrangement ignore location changes
            // raised by placement itself, so a nested ArrangeItem does not start.
            info.IsInItemAllocationStage = true;

            if (!this.AddItemToCluster(info))
            {
                this.AddItemToLayerCell(info);
            }

            info.IsInItemAllocationStage = false;
        }

        /// <summary>
        /// Adds <see cref="Telerik.Windows.Controls.Map.MapObjectInfo"/> to a <see cref="Telerik.Windows.Controls.Map.MapLayerCell"/>.
        /// </summary>
        /// <param name="info">The map item information.</param>
        private void AddItemToLayerCell(MapObjectInfo info)
        {
            // Nothing is placed before the template canvas and the map exist. OnApplyTemplate
            // later places all handled items through ResetItems.
            if (this.CellCanvas != null && this.MapControl != null)
            {
                Location newLocation = this.GetLocationFromInfo(info);

                // An item whose location comes only from its template has none until its visual
                // tree exists. The element is briefly put on the canvas and measured, and the
                // location is read back from it.
                if (newLocation.IsEmpty && !(info.Item is ExtendedDataProvider))
                {
                    ContentPresenter contentPresenter = info.Container as ContentPresenter;
                    if (contentPresenter != null || info.Container == info.Item)
                    {
                        UIElement element = contentPresenter != null ? contentPresenter : (UIElement)info.Container;

                        // Elements that are in no cell, or in a hidden cell, are moved onto the
                        // canvas for the measure and returned to where they were afterwards.
                        if (info.ParentCell == null)
                        {
                            this.CellCanvas.Children.Add(element);
                        }
                        else if (info.ParentCell.Visibility != Visibility.Visible)
                        {
                            info.ParentCell.Children.Remove(element);
                            this.CellCanvas.Children.Add(element);
                        }

                        element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        if (contentPresenter != null)
                        {
                            newLocation = MapMathHelper.GetLocationFromContentPresenter(contentPresenter);
                        }
                        else
                        {
                            newLocation = this.GetLocationFromInfo(info);
                        }

                        if (info.ParentCell == null)
                        {
                            this.CellCanvas.Children.Remove(element);
                        }
                        else if (info.ParentCell.Visibility != Visibility.Visible)
                        {
                            this.CellCanvas.Children.Remove(element);
                            info.ParentCell.Children.Add(element);
                        }
                    }
                }

                if (!newLocation.IsEmpty)
                {
                    // The location is stored before choosing the cell, because GetCellForLocation
                    // reads the stored location and logical coordinates.
                    info.SetLocation(newLocation, this, false);

                    MapShapeData data = info.Item as MapShapeData;
                    if (data != null)
                    {
                        // The shape is locked while it changes cells and unlocked once it has been
                        // placed.
                        data.Lock();
                    }

                    MapLayerCell currentCell = info.ParentCell;
                    MapLayerCell newCell = this.GetCellForLocation(info);
                    // Same cell: only its arrange is invalidated, so the item moves within it. New
                    // cell: the item leaves the old one, the new cell's extended region is updated
                    // for it, and a cell not yet on the canvas is arranged before the item is
                    // added.
                    if (currentCell == newCell)
                    {
                        if (newCell != null)
                        {
                            newCell.InvalidateArrange();
                        }
                    }
                    else
                    {
                        if (currentCell != null)
                        {
                            this.RemoveItemFromLayerCell(info);
                        }

                        if (newCell != null)
                        {
                            newCell.UpdateExtendedRegion(info);

                            if (!this.CellCanvas.Children.Contains(newCell))
                            {
                                this.ArrangeCell(newCell, true);
                            }

                            newCell.AddItem(info);
                        }
                    }

                    if (data != null)
                    {
                        data.Unlock();
                    }
                }
            }
        }

        /// <summary>
        /// Arranges a <see cref="Telerik.Windows.Controls.Map.MapLayerCell"/>.
        /// </summary>
        /// <param name="cell">The cell to arrange.</param>
        /// <param name="useLayoutRounding">True use layout rounding, false otherwise.</param>
        /// <param name="forceRefresh">True to force refresh, false otherwise.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Not necessary.")]
        private void ArrangeCell(MapLayerCell cell, bool useLayoutRounding, bool forceRefresh = false)
        {
            // The shape scale transform is reset on every arrange.
            cell.ShapeScaleTransform = null;
            // A cell is shown only while its extended region, which UpdateExtendedRegion adjusts
            // as items are added, intersects the viewport. Other cells are collapsed, their shape
            // transforms cleared, and they are removed from the canvas.
            if (cell.ExtendedRegion.Intersect(this.MapControl.LocationRect))
            {
                Visibility visibility = cell.Visibility;
                if (visibility != Visibility.Visible)
                {
                    cell.Visibility = Visibility.Visible;
                }

                Point position = cell.LogicalCoordinates;
                // The cell's northwest logical corner is converted to pixels. NaN or infinite
                // results leave the cell where it was.
                position = Location.LogicalToPixel(this.MapControl, position);

                if (!double.IsNaN(position.X) && !double.IsNaN(position.Y) && !double.IsInfinity(position.X) && !double.IsInfinity(position.Y))
                {
                    if (this.UseLayoutRounding)
                    {
                        // Rounding requires both the layer's UseLayoutRounding and the caller's
                        // flag.
                        if (useLayoutRounding)
                        {
                            position = new Point(Math.Round(position.X), Math.Round(position.Y));
                        }
                    }

                    // Contents are refreshed when a cell becomes visible or when a refresh is
                    // forced.
                    if (visibility != Visibility.Visible || forceRefresh)
                    {
                        cell.Refresh();
                    }

                    double oldLeft = Canvas.GetLeft(cell);
                    double oldTop = Canvas.GetTop(cell);
                    // Position is written only when it differs within three decimals. Example:
                    // 10.0004 and 10.0001 both round to 10.000, so nothing is set and no layout
                    // pass is triggered for sub-pixel changes.
                    if (Math.Round(oldLeft, 3) != Math.Round(position.X, 3))
                    {
                        Canvas.SetLeft(cell, position.X);
                    }

                    if (Math.Round(oldTop, 3) != Math.Round(position.Y, 3))
                    {
                        Canvas.SetTop(cell, position.Y);
                    }

                    if (!this.CellCanvas.Children.Contains(cell))
                    {
                        this.CellCanvas.Children.Add(cell);
                    }
                }
            }
            else
            {
                cell.Visibility = Visibility.Collapsed;
                cell.ClearScaleTransformOnShapes();
                this.CellCanvas.Children.Remove(cell);
            }
        }

        /// <summary>
        /// Arranges all cells whichoccupy the visualization layer.
        /// </summary>
        /// <param name="useLayoutRounding">True to use layout rounding, false otherwise.</param>
        /// <param name="forceRefresh">True to force refresh, false otherwise.</param>
        private void ArrangeCells(bool useLayoutRounding, bool forceRefresh)
        {
            // Only the cells of the current zoom level are arranged.
            var cells = this.GetLayerCellsAtCurrentZoom();
            foreach (var cell in cells.Values)
            {
                this.ArrangeCell(cell, useLayoutRounding, forceRefresh);
            }
        }

        /// <summary>
        /// Checks if a response e region matches the map control.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        /// <returns>True if there is a match, false otherwise.</returns>
        private bool CheckResponseRegion(MapItemsRequestEventArgs e)
        {
            using (var handler = new ManualResetEvent(false))
            {
                bool correctRegion = false;

                // Runs on the background thread, reads the map on the UI thread and blocks until
                // that is done. The response must match the current zoom band and overlap the last
                // requested rectangle.
                this.Dispatcher.BeginInvoke(new Action<LocationRect>((LocationRect rect) =>
                {
                    int zoom = this.MapControl == null ? -1 : this.MapControl.ZoomLevel;
                    double maxZoom = this.MapControl == null ? -1 : this.MapControl.MaxZoomLevel;
                    var responseRect = e.Region;

                    if (zoom >= e.MinZoom)
                    {
                        // The band is MinZoom inclusive to MaxZoom exclusive, except that the top
                        // band also accepts MaxZoom when it equals the map's maximum. Example: for
                        // band 5 to 10 with map max 20, zoom 10 is rejected; for band 15 to 20,
                        // zoom 20 is accepted.
                        if (zoom < e.MaxZoom || (zoom == e.MaxZoom && e.MaxZoom == maxZoom))
                        {
                            if (rect.Intersect(responseRect))
                            {
                                correctRegion = true;
                            }
                        }
                    }

                    handler.Set();
                }), this.requestLocationRect);

                handler.WaitOne();
                return correctRegion;
            }
        }

        /// <summary>
        /// Clears an item container of bindings and other references so that it can be returned to the
        /// pool of unused containers later.
        /// </summary>
        /// <param name="info">The map item information.</param>
        private void ClearItemContainer(MapObjectInfo info)
        {
            ContentPresenter presenter = info.Container as ContentPresenter;

            if (presenter != null)
            {
                // Detaches the container from its content: the provider's Layer is cleared, the
                // shape path's geometry is released, hover handlers are removed,
                // MapShapeVisualizationRemoved is raised, and the template and visibility binding
                // are cleared.
                presenter.Content = null;

                ExtendedDataProvider data = info.Item as ExtendedDataProvider;

                if (data != null)
                {
                    data.Layer = null;
                }

                MapShapeData shapeData = info.Item as MapShapeData;
                if (shapeData != null)
                {
                    Path path = ChildrenOfTypeExtensions.FindChildByType<Path>(presenter);
                    if (path != null)
                    {
                        path.ClearValue(Path.DataProperty);
                    }

                    presenter.MouseEnter -= this.MapShapePresenter_MouseEnter;
                    presenter.MouseLeave -= this.MapShapePresenter_MouseLeave;
                    if (this.MapShapeVisualizationRemoved != null)
                    {
                        this.MapShapeVisualizationRemoved(this, new MapShapeOperationEventArgs(shapeData, null, info.Container as FrameworkElement));
                    }
                }

                presenter.ContentTemplate = null;
                BindingOperations.ClearBinding(presenter, UIElement.VisibilityProperty);
            }
        }

        /// <summary>
        /// Clears the items.
        /// </summary>
        private void ClearItems()
        {
            // Selection is kept across the clear, because RemoveAllInternal leaves selectedObjects
            // alone while this flag is false.
            this.clearSelectedItems = false;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.responseQueueSynchronizer, ref lockTaken);
                // Pending responses are dropped before the items are removed, so the background
                // thread cannot re-add regions from before the clear.
                this.responseQueue.Clear();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.responseQueueSynchronizer);
                }
            }

            this.Items.Clear();

            lockTaken = false;
            try
            {
                Monitor.Enter(this.requestCacheSynchronizer, ref lockTaken);
                // Clearing the request cache makes every region eligible to be requested again.
                this.requestCache.Clear();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.requestCacheSynchronizer);
                }
            }

            this.clearSelectedItems = true;
        }

        /// <summary>
        /// Clears the scale transform on shapes.
        /// </summary>
        private void ClearScaleTransformOnShapes()
        {
            // Only the current zoom level's cells are touched.
            var cells = this.GetLayerCellsAtCurrentZoom();
            foreach (var cell in cells.Values)
            {
                cell.ClearScaleTransformOnShapes();
            }
        }

        /// <summary>
        /// Applies a colorizer on a list of items.
        /// </summary>
        /// <param name="list">The list of items.</param>
        private void ColorizeList(IEnumerable<object> list)
        {
            // After colouring, every shape switches to its regular fill so the new colour shows,
            // including shapes that were highlighted or selected.
            this.Colorizer.Colorize(list);

            foreach (object item in list)
            {
                MapShapeData shapeData = item as MapShapeData;
                if (shapeData != null)
                {
                    shapeData.UseRegularFill();
                }
            }
        }

        /// <summary>
        /// Colorizes objects.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        private void ColorizeObjects(NotifyCollectionChangedEventArgs args)
        {
            // Runs only when the colorizer supports ResetOnItemsChanged and its flag is set, for
            // example by OnRefresh or a finished reader. The flag is cleared at the end, so one
            // change colours once.
            if (this.Colorizer != null && (this.Colorizer.UsageMode & ColorizerUsageMode.ResetOnItemsChanged) != 0 && this.Colorizer.ResetOnItemsChanged)
            {
                IEnumerable<object> list = null;

                // With NewItemReset, a pure add prepares only the new items. Any other change
                // prepares all extended-data items.
                if ((this.Colorizer.UsageMode & ColorizerUsageMode.NewItemReset) != 0
                    && args.NewItems != null
                    && args.NewItems.Count > 0
                    && (args.OldItems == null || args.OldItems.Count == 0) /* This is the Result of the [Items.Add(item)] Action */)
                {
                    list = this.GetElementsForColorizerReset(args.NewItems);
                }
                else
                {
                    list = this.GetElementsForColorizerReset();
                }

                this.Colorizer.Prepare(list);
                if (this.Colorizer.IsPrepared && ((this.Colorizer.UsageMode & ColorizerUsageMode.Separately) == 0))
                {
                    this.ColorizeList(list);
                }

                this.Colorizer.ResetOnItemsChanged = false;
            }
        }

        /// <summary>
        /// Creates a container for the rendering of an object.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The container.</returns>
        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP0100:AdvancedNamingRules", Justification = "Not necessary.")]
        private DependencyObject CreateContainer(object item)
        {
            DependencyObject container = null;
            // A UIElement item is its own container. Any other item is shown in a new
            // ContentPresenter, and KML points attach their events to it.
            if (item is UIElement)
            {
                container = item as DependencyObject;
            }
            else
            {
                container = new ContentPresenter();
                var kmlPoint = item as KmlPointData;
                if (kmlPoint != null)
                {
                    kmlPoint.AttachEvents(container as FrameworkElement);
                }
            }

            // The container is prepared first, so its template is chosen before
            // LinkContainerToItem sets the item link, layer link and DataContext.
            this.PrepareItemContainer(container, item);
            this.LinkContainerToItem(container, item);

            return container;
        }

        /// <summary>
        /// Creates the items collection and generator for it.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        private void CreateItemCollectionAndGenerator()
        {
            this.items = new MapItemsCollection(this);
        }

        /// <summary>
        /// Creates the thread parameters.
        /// </summary>
        /// <param name="matrixIndex">The matrix index.</param>
        /// <returns>The thread parameters.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Not necessary.")]
        private VisualizationLayer.RequestThreadParams CreateThreadParameters(int matrixIndex)
        {
            // The request region is the whole logical map, (0,0) to (1,1). GetValidRegionPoint and
            // RunDataRequests clamp to it.
            this.topLeftOfRegion = new Point(0, 0);
            this.bottomRightOfRegion = new Point(1, 1);

            // matrixIndex is one past the grid whose MinZoom is at or below the current zoom, so
            // minGrid is that grid and the next grid's MinZoom ends the band. The last grid's band
            // ends at the map's MaxZoomLevel.
            ZoomLevelGrid minGrid = this.ZoomLevelGridList[matrixIndex - 1];
            ZoomLevelGrid maxGrid = matrixIndex == this.ZoomLevelGridList.Count ? null : this.ZoomLevelGridList[matrixIndex];

            double minZoom = minGrid.MinZoom;
            double maxZoom = maxGrid == null ? this.MapControl.MaxZoomLevel : maxGrid.MinZoom;

            // Get the area which needs to be covered.
            Point topLeft = GetValidLogicalPoint(this.MapControl.LogicalOrigin);
            Point bottomRight = MapControl.LogicalOrigin;
            bottomRight = new Point(bottomRight.X + this.MapControl.MapViewLogicalSize.Width, this.MapControl.LogicalOrigin.Y + this.MapControl.MapViewLogicalSize.Height);
            bottomRight = GetValidLogicalPoint(bottomRight);

            // Each zoom level doubles the scale, so a grid cell given in pixels at minZoom covers
            // ratio times as many pixels now. Example: at zoom 7 with the band starting at 5, the
            // ratio is 4.
            double ratio = Math.Pow(2, this.MapControl.ZoomLevel - minZoom);

            // Converts the cell's pixel size to logical units. Example: logical view width 0.01,
            // cell width 256, ratio 4 and a 1000 px map give 0.01 × 256 × 4 ÷ 1000 = 0.01024.
            double widthMultiplier = this.MapControl.MapViewLogicalSize.Width * minGrid.CellWidth * ratio / this.MapControl.ActualWidth;
            double heightMultiplier = this.MapControl.MapViewLogicalSize.Height * minGrid.CellHeight * ratio / this.MapControl.ActualHeight;

            // Define the request parameters.
            VisualizationLayer.RequestThreadParams parameters = new VisualizationLayer.RequestThreadParams
            {
                MinZoom = minZoom,
                MaxZoom = maxZoom,
                TopLeft = topLeft,
                BottomRight = bottomRight,
                LatitudeMultiplier = heightMultiplier,
                LongitudeMultiplier = widthMultiplier,
                LocationRect = this.MapControl.LocationRect
            };

            return parameters;
        }

        /// <summary>
        /// Requests, waits, for the return of data and adds the area to the used keys list.
        /// </summary>
        /// <param name="usedKeys">The keys of regions being used.</param>
        /// <param name="upperLeft">The upper left corner.</param>
        /// <param name="lowerRight">The lower right corner.</param>
        private void DataRequest(HashSet<string> usedKeys, Point upperLeft, Point lowerRight)
        {
            // The key is recorded as in use before any check, so RemoveUnusedRequestCacheItems
            // keeps it even when the request is skipped.
            string key = GetKey(this.threadParams.MinZoom, this.threadParams.MaxZoom, upperLeft, lowerRight);
            usedKeys.Add(key);

            // Regions already requested are skipped. The other overload checks the cache again
            // under the lock before sending.
            if (this.ContinueThread)
            {
                bool isRequested;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.requestCacheSynchronizer, ref lockTaken);
                    isRequested = this.requestCache.Contains(key);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.requestCacheSynchronizer);
                    }
                }

                if (!isRequested)
                {
                    this.DataRequest(this.threadParams.MinZoom, this.threadParams.MaxZoom, upperLeft, lowerRight);
                }
            }
        }

        /// <summary>
        /// Sends a request for data for a region.
        /// </summary>
        /// <param name="minZoom">The map control minimum zoom level.</param>
        /// <param name="maxZoom">The map control maximum zoom level.</param>
        /// <param name="upperLeft">The upper left corner.</param>
        /// <param name="lowerRight">The lower right corner.</param>
        private void DataRequest(double minZoom, double maxZoom, Point upperLeft, Point lowerRight)
        {
            if (this.MapControl != null)
            {
                // Converts the logical corners to geographic ones and requests only regions that
                // intersect the visible map.
                Location regionNW = this.MapControl.SpatialReference.LogicalToGeographic(upperLeft);
                Location regionSE = this.MapControl.SpatialReference.LogicalToGeographic(lowerRight);
                LocationRect requestRegion = new LocationRect(regionNW, regionSE);
                if (this.MapControl.LocationRect.Intersect(requestRegion))
                {
                    string key = GetKey(minZoom, maxZoom, upperLeft, lowerRight);
                    bool doRequest = false;
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(this.requestCacheSynchronizer, ref lockTaken);
                        // Check and insert happen under one lock, so a key can only be sent once
                        // until it is removed from the cache.
                        if (!this.requestCache.Contains(key))
                        {
                            this.requestCache.Add(key);
                            doRequest = true;
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.requestCacheSynchronizer);
                        }
                    }

                    if (doRequest)
                    {
                        var requestArgs = new MapItemsRequestEventArgs(minZoom, maxZoom, regionNW, regionSE, key);
                        requestArgs.Layer = this;
                        // The handler runs on the background thread. The key travels in the
                        // arguments and comes back as RequestId when a response is discarded.
                        this.ItemsRequestHandler(this, requestArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes a container.
        /// </summary>
        /// <param name="info">The map item information.</param>
        private void DisposeContainer(MapObjectInfo info)
        {
            // Order: KML events are detached, the shape is deactivated, the container is cleared
            // and unlinked, and then the reference is dropped. The shape's ParentCell is cleared
            // last.
            KmlPointData kmlPoint = info.Item as KmlPointData;
            if (kmlPoint != null)
            {
                kmlPoint.DetachEvents(info.Container as FrameworkElement);
            }

            MapShapeData shapeData = info.Item as MapShapeData;
            if (shapeData != null)
            {
                shapeData.Deactivate();
            }

            this.ClearItemContainer(info);
            UnlinkContainerFromItem(info);
            info.Container = null;
            if (shapeData != null)
            {
                shapeData.ParentCell = null;
            }
        }

        /// <summary>
        /// Enqueues a requested response.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        private void EnqueueResponse(MapItemsRequestEventArgs e)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.responseQueueSynchronizer, ref lockTaken);
                // Runs on the UI thread via AddItems. The queue lock is shared with
                // AddItemsFromResponseQueue on the background thread.
                this.responseQueue.Enqueue(e);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.responseQueueSynchronizer);
                }
            }

            // The background thread is woken only if it is running. Otherwise the response waits
            // in the queue.
            if (this.thread != null)
            {
                this.virtualSourceProcessorManager.Set();
            }
        }

        /// <summary>
        /// Expands clusters displayed only with one element.
        /// </summary>
        private void ExpandSingleItemClusters()
        {
            foreach (ClusterData cluster in this.clusters.Keys)
            {
                // Only clusters that opt in with AutoExpandWhenSingle and hold exactly one item
                // are set to Expanded. All others keep their state.
                if (cluster.AutoExpandWhenSingle && cluster.Count == 1)
                {
                    cluster.ClusterState = ClusterState.Expanded;
                }
            }
        }

        /// <summary>
        /// Generates cluster container with an item.
        /// </summary>
        /// <param name="item">The cluster.</param>
        /// <returns>The <see cref="Telerik.Windows.Controls.Map.Cluster"/>.</returns>
        private Cluster GenerateClusterContainer(ClusterData item)
        {
            var container = this.CreateContainer(item);

            Cluster cl = new Cluster(item, container);

            return cl;
        }

        /// <summary>
        /// Generates a container in a given index for a given item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="index">The index.</param>
        /// <returns>The item's container.</returns>
        private MapObjectInfo GenerateContainer(object item, int index)
        {
            var container = this.CreateContainer(item);
            // Selection survives the re-creation of containers: an item still in selectedObjects
            // starts selected, and OnItemAdded applies the selected fill again.
            bool isSelected = this.selectedObjects.ContainsKey(item);
            MapObjectInfo info = new MapObjectInfo(item, container, index) { IsSelected = isSelected };

            return info;
        }

        /// <summary>
        /// Generates the zoom level regions from zoom one to max zoom.
        /// </summary>
        /// <param name="zoomLevel">The zoom level.</param>
        private void GenerateZoomLevelRegions(int zoomLevel)
        {
            if (this.MapControl != null && this.MapControl.Provider != null)
            {
                double regionSize;
                if (!this.zoomLevelRegions.TryGetValue(zoomLevel, out regionSize))
                {
                    // The cell size for each zoom is the logical size of 256 pixels at that zoom.
                    // It is computed once and then cached.
                    regionSize = MapMathHelper.PixelToLogicalSize(this.MapControl.Provider, 256, zoomLevel);
                    this.zoomLevelRegions.Add(zoomLevel, regionSize);
                }
            }
        }

        /// <summary>
        /// Gets the cell for an item.
        /// </summary>
        /// <param name="info">The map item information.</param>
        /// <returns>The item's cell.</returns>
        private MapLayerCell GetCellForItem(MapObjectInfo info)
        {
            MapLayerCell layer = null;
            if (this.MapControl != null && this.MapControl.Provider != null)
            {
                // Search through the cells at the current zoom to find the map object info
                var cells = this.GetLayerCellsAtCurrentZoom();

                // A linear search of the current zoom's cells for the one containing the info.
                // Returns null when there is none or the map has no provider.
                layer = cells.Values.Where(c => c.Contains(info)).FirstOrDefault();
            }

            return layer;
        }

        /// <summary>
        /// Gets the cell for a location the map object is at.
        /// </summary>
        /// <param name="info">The item.</param>
        /// <returns>The <see cref="Telerik.Windows.Controls.Map.MapLayerCell"/>.</returns>
        private MapLayerCell GetCellForLocation(MapObjectInfo info)
        {
            Location location = info.Location;
            Point logicalCoordinates = info.LogicalCoordinates;

            MapLayerCell layer = null;
            if (this.MapControl != null && this.MapControl.Provider != null)
            {
                // Determine which zoom level we are currently at
                double regionSize;
                // The cell size for the current zoom comes from the cache and is generated on
                // first use.
                if (!this.zoomLevelRegions.TryGetValue(this.currentZoomLevel, out regionSize))
                {
                    this.GenerateZoomLevelRegions(this.currentZoomLevel);
                    regionSize = this.zoomLevelRegions[this.currentZoomLevel];
                }

                // Calculate y for our current region
                double yValue = Math.Floor(logicalCoordinates.Y / regionSize) * regionSize;
                // The row's top and bottom are converted to latitudes at logical X 0, since only
                // latitude is taken from them.
                Location northWest = this.MapControl.Provider.SpatialReference.LogicalToGeographic(new Point(0, yValue));
                Location southEast = this.MapControl.Provider.SpatialReference.LogicalToGeographic(new Point(0, yValue + regionSize));
                LocationRect yRegion = new LocationRect(northWest, southEast);

                // Find X position
                Size regionSizeGeo = MapMathHelper.GetGeoSizeAtZoomLevel(this.MapControl.Provider, this.currentZoomLevel, northWest, new Size(256, 256));
                // Column: the longitude is snapped to the geographic width of 256 pixels at the
                // row's northwest corner, counted from MinLongitude. Example: with MinLongitude
                // -180, width 45 and longitude 10, floor(190 / 45) is 4, so the left edge is 0.
                double leftX = this.MapControl.Provider.SpatialReference.MinLongitude + (Math.Floor((location.Longitude - this.MapControl.Provider.SpatialReference.MinLongitude) / regionSizeGeo.Width) * regionSizeGeo.Width);

                // Create our cell
                northWest = new Location(yRegion.North, leftX);
                southEast = new Location(yRegion.South, leftX + regionSizeGeo.Width);
                LocationRect xyRegion = new LocationRect(northWest, southEast);
                // The item's ZIndex is stored on the region before its UniqueId is read, and it
                // becomes the new cell's Panel.ZIndex.
                xyRegion.ZIndex = info.ZIndex;

                var cells = this.GetLayerCellsAtCurrentZoom();

                // Cells are created on demand and keyed by the region's UniqueId in the current
                // zoom's dictionary. Their logical position and size are fixed at creation.
                if (!cells.TryGetValue(xyRegion.UniqueId, out layer))
                {
                    layer = new MapLayerCell
                    {
                        Layer = this,
                        ExtendedRegion = xyRegion,
                        Region = xyRegion,
                        LogicalCoordinates = this.MapControl.SpatialReference.GeographicToLogical(xyRegion.Northwest),
                        LogicalSize = this.MapControl.GetLogicalSize(xyRegion),
                        ZoomLevel = this.currentZoomLevel
                    };

                    Panel.SetZIndex(layer, xyRegion.ZIndex);

                    cells.Add(xyRegion.UniqueId, layer);
                }
            }

            return layer;
        }

        /// <summary>
        /// Gets the elements for colorizer reset.
        /// </summary>
        /// <returns>The elements.</returns>
        private IEnumerable<object> GetElementsForColorizerReset()
        {
            // Filters the full Items collection.
            return this.GetElementsForColorizerReset(this.Items);
        }

        /// <summary>
        /// Gets the elements for colorizer reset.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>The elements.</returns>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        private IEnumerable<object> GetElementsForColorizerReset(IList list)
        {
            // Yields only IExtendedData items, lazily, so each enumeration, such as Prepare and
            // later ColorizeList, walks the list again.
            foreach (object item in list)
            {
                if (item is IExtendedData)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Gets the elements for colorizer reset extended.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>The elements.</returns>
        private IEnumerable<object> GetElementsForColorizerResetExtended(IList list)
        {
            // Yields the current items followed by the given list, so a colorizer sees existing
            // and newly read items together. An item present in both is yielded twice.
            foreach (object item in this.Items)
            {
                if (item is IExtendedData)
                {
                    yield return item;
                }
            }

            foreach (object item in list)
            {
                if (item is IExtendedData)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Gets the current zoom level cells.
        /// </summary>
        /// <returns>
        /// The <see cref="Telerik.Windows.Controls.Map.MapLayerCell"/>.
        /// </returns>
        private Dictionary<int, MapLayerCell> GetLayerCellsAtCurrentZoom()
        {
            return this.GetLayerCellsAtZoomLevel(this.currentZoomLevel);
        }

        /// <summary>
        /// Gets the cells at the specific zoom level.
        /// </summary>
        /// <param name="zoomLevel">The zoom level for which to return the cells dictionary.</param>
        /// <returns>The layer cells dictionary.</returns>
        private Dictionary<int, MapLayerCell> GetLayerCellsAtZoomLevel(int zoomLevel)
        {
            Dictionary<int, MapLayerCell> layer;

            // Each zoom level keeps its own cell dictionary, created on first request. Cells of
            // other levels stay until ResetCells or Dispose.
            if (!this.layerCells.TryGetValue(zoomLevel, out layer))
            {
                layer = new Dictionary<int, MapLayerCell>();
                this.layerCells.Add(zoomLevel, layer);
            }

            return layer;
        }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <returns>
        /// The parameters.
        /// </returns>
        private bool GetParameters()
        {
            using (var handler = new ManualResetEvent(false))
            {
                // Called from the background thread. Parameters are computed on the UI thread,
                // where the map is read, and this thread waits until they are ready.
                this.Dispatcher.BeginInvoke(new Action<ManualResetEvent>(this.UpdateThreadParameters), new object[] { handler });
                handler.WaitOne();
            }

            bool isThreadParametersChanged = this.GetParametersState();

            return isThreadParametersChanged;
        }

        /// <summary>
        /// Gets the parameters state.
        /// </summary>
        /// <returns>
        /// The parameter state.
        /// </returns>
        private bool GetParametersState()
        {
            bool state;

            bool lockTaken = false;
            try
            {
                // Read under parametersSynchronizer because the UI thread writes the flag through
                // SetParametersState.
                Monitor.Enter(this.parametersSynchronizer, ref lockTaken);
                state = this.threadParametersChanged;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.parametersSynchronizer);
                }
            }

            return state;
        }

        /// <summary>
        /// Gets the valid region point.
        /// </summary>
        /// <param name="logicalPoint">The logical point.</param>
        /// <returns>The point.</returns>
        private Point GetValidRegionPoint(Point logicalPoint)
        {
            // Clamps into the region set by CreateThreadParameters, which is the whole logical
            // map.
            logicalPoint.X = GetValidLogicalCoordinate(logicalPoint.X, this.topLeftOfRegion.X, this.bottomRightOfRegion.X);
            logicalPoint.Y = GetValidLogicalCoordinate(logicalPoint.Y, this.topLeftOfRegion.Y, this.bottomRightOfRegion.Y);

            return logicalPoint;
        }

        /// <summary>
        /// Invokes the selection changed event.
        /// </summary>
        /// <param name="unselectedInfos">The unselected infos.</param>
        /// <param name="selectedInfos">The selected infos.</param>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        private void InvokeSelectionChanged(List<object> unselectedInfos, List<object> selectedInfos)
        {
            // Null lists become empty ones, so handlers always receive both collections.
            unselectedInfos = unselectedInfos ?? new List<object>();
            selectedInfos = selectedInfos ?? new List<object>();
            var selectionChangedEventArgs = new SelectionChangedEventArgs(VisualizationLayer.SelectionChangedEvent, unselectedInfos, selectedInfos);
            selectionChangedEventArgs.Source = this;
            this.OnSelectionChanged(selectionChangedEventArgs);
        }

        /// <summary>
        /// Links the container to its item.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="item">The item.</param>
        private void LinkContainerToItem(DependencyObject container, object item)
        {
            // Values are cleared before being set, so a reused container carries only this item
            // and layer. The layer is held weakly, so the container does not keep the layer alive.
            container.ClearValue(ItemForItemContainerProperty);
            container.SetValue(ItemForItemContainerProperty, item);
            container.ClearValue(LayerForItemContainerProperty);
            container.SetValue(LayerForItemContainerProperty, new WeakReference(this));
            if (container != item)
            {
                // A separate container gets the item as DataContext, so template bindings resolve
                // against the item.
                container.SetValue(FrameworkElement.DataContextProperty, item);
            }
        }

        /// <summary>
        /// The selection rectangular was changed.
        /// </summary>
        /// <param name="sender">Identifies the sender.</param>
        /// <param name="e">The event.</param>
        private void MapSelectionRectangleChanged(object sender, SelectionRectangleChangedEventArgs e)
        {
            // Rectangle selection replaces the current selection and is ignored in click-only
            // mode.
            if (this.ItemSelectionMode == Map.ItemSelectionMode.Rectangle || this.ItemSelectionMode == Map.ItemSelectionMode.MouseClickAndRectangle)
            {
                this.Select(e.Rect, true);
            }
        }

        /// <summary>
        /// Mouse over map shape.
        /// </summary>
        /// <param name="sender">The object.</param>
        /// <param name="e">The argument.</param>
        private void MapShapePresenter_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                bool lockTaken = false;
                try
                {
                    // Hover switches the shape shown by this presenter to its highlight fill.
                    Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                    ContentPresenter shapePresenter = element as ContentPresenter;
                    MapShapeData shapeData = (shapePresenter != null ? shapePresenter.Content : element.DataContext) as MapShapeData;
                    // Only shape presenters subscribe to this handler, so their Content is expected
                    // to be a MapShapeData here.
                    shapeData.UseHighlightFill();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.handledObjectsSynchronizer);
                    }
                }
            }
        }

        /// <summary>
        /// Mouse leave map shape.
        /// </summary>
        /// <param name="sender">The object.</param>
        /// <param name="e">The MouseEventArgs.</param>
        private void MapShapePresenter_MouseLeave(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                ContentPresenter shapePresenter = element as ContentPresenter;
                MapShapeData shapeData = (shapePresenter != null ? shapePresenter.Content : element.DataContext) as MapShapeData;
                // On leave, a handled shape returns to its selected fill when selected, otherwise
                // to its regular fill. Unhandled items keep the highlight.
                object item = GetDataItemFromElement(element);

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                    MapObjectInfo info;
                    if (this.handledObjects.TryGetValue(item, out info))
                    {
                        if (info.IsSelected)
                        {
                            shapeData.UseSelectedFill();
                        }
                        else
                        {
                            shapeData.UseRegularFill();
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.handledObjectsSynchronizer);
                    }
                }
            }
        }

        /// <summary>
        /// Called when the map control is resized.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void MapSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The clip follows the map's new size, and cells are re-arranged, since a larger view
            // can bring collapsed cells into range.
            this.SetClip(e.NewSize);
            this.RefreshCells();
        }

        /// <summary>
        /// Called when the zoom is changing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void MapZoomChanging(object sender, PropertyChangingEventArgs e)
        {
            // During an ongoing zoom animation, later steps do not overwrite the level the zoom
            // started from.
            if (!this.MapControl.ZoomingStarted.IsZoomingActive)
            {
                this.PreviousZoomLevel = (int)e.OldValue;
            }
        }

        /// <summary>
        /// Called when the zoom has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void MapZoomChanged(object sender, EventArgs e)
        {
            // The viewport is captured with the map attached for the containment tests below.
            LocationRect viewPort = this.MapControl.LocationRect;
            viewPort.MapControl = this.MapControl;

            // A zoom that enters another grid band drops the virtual items first.
            this.UpdateVirtualItemsForZoom();

            // Only zooming out is checked here. When more than PreliminaryClearThreshold (2000)
            // items would be visible, they are taken out of their cells before MapZoomingFinished
            // rebuilds the layout through ResetItems.
            if (this.PreviousZoomLevel > this.MapControl.ZoomLevel)
            {
                // With clustering off, or when the zoom goes from at or above the threshold to
                // below it, items are counted individually.
                if (!this.ClusteringEnabled || this.PreviousZoomLevel >= this.ClusteringEnabledThreshold && this.MapControl.ZoomLevel < this.ClusteringEnabledThreshold)
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                        int visibleItemCount = this.handledObjects.Values.Where(info => viewPort.Contains(this.GetLocationFromInfo(info))).Count();
                        if (visibleItemCount > PreliminaryClearThreshold)
                        {
                            foreach (var info in this.handledObjects.Values)
                            {
                                if (!this.RemoveItemFromCluster(info))
                                {
                                    this.RemoveItemFromLayerCell(info);
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.handledObjectsSynchronizer);
                        }
                    }
                }
                else
                {
                    // Clustering stays in effect: a collapsed cluster counts as one item and an
                    // expanded one as all its members. Example: 1500 collapsed clusters plus one
                    // expanded cluster of 600 makes 2100, which is above 2000.
                    int visibleItemCount = 0;

                    foreach (Cluster cl in this.clusters.Values)
                    {
                        if (viewPort.Contains(this.GetLocationFromInfo(cl)))
                        {
                            ClusterData cData = cl.Item as ClusterData;
                            if (cData != null)
                            {
                                if (cData.ClusterState != ClusterState.Collapsed)
                                {
                                    visibleItemCount += cData.Count;
                                }
                                else
                                {
                                    visibleItemCount++;
                                }
                            }
                        }
                    }

                    if (visibleItemCount > PreliminaryClearThreshold)
                    {
                        foreach (Cluster cl in this.clusters.Values)
                        {
                            ClusterData cData = cl.Item as ClusterData;
                            if (cData != null)
                            {
                                if (cData.ClusterState != ClusterState.Collapsed)
                                {
                                    foreach (var info in cData.Items.Values)
                                    {
                                        this.RemoveItemFromLayerCell(info);
                                    }
                                }

                                this.RemoveItemFromLayerCell(cl);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the zoom has finished.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        private void MapZoomingFinished(object sender, RoutedEventArgs e)
        {
            // ProceedMapRoutedEvent filters the routed event for this map. Only then does the
            // layer switch to the cell set of the new zoom level.
            bool shouldProceed = RadMap.ProceedMapRoutedEvent(this.MapControl, e);
            if (shouldProceed)
            {
                this.currentZoomLevel = this.MapControl.ZoomLevel;
                // The rebuild is queued with BeginInvoke, so it runs after the current event
                // handling has finished.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (this.AllowDataTemplateForZoomLevel)
                    {
                        this.ResetItemTemplate();
                    }

                    if (this.ClusteringEnabled)
                    {
                        if (this.GenerateClustersOnZoom)
                        {
                            // Clusters that the generator reports as needing regeneration at the
                            // new zoom are collected first and removed afterwards, because
                            // RemoveCluster changes the dictionary.
                            List<Cluster> toBeRemoved = new List<Cluster>();
                            foreach (Cluster cl in this.clusters.Values)
                            {
                                if (this.ClusterGenerator.RegenerationNeeded(cl.Item as ClusterData, this.currentZoomLevel))
                                {
                                    toBeRemoved.Add(cl);
                                }
                            }

                            foreach (Cluster cl in toBeRemoved)
                            {
                                this.RemoveCluster(cl);
                            }
                        }

                        if (this.AllowDataTemplateForZoomLevel)
                        {
                            this.ResetClusterTemplate();
                        }
                    }

                    // ResetItems reallocates everything. When templates depend on zoom, cell
                    // contents are also forced to refresh.
                    this.ResetItems(this.AllowDataTemplateForZoomLevel);
                }));
            }
        }

        /// <summary>
        /// Called when an item has been added to the visualization layer collection.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="index">The index.</param>
        private void OnItemAdded(object item, int index)
        {
            // A negative index in the notification is replaced by the item's position in Items. If
            // the item is missing, InvalidOperationException is thrown.
            this.ValidateAndCorrectIndex(item, ref index);

            // Items after the insertion point get their stored index refreshed from the
            // collection. Example: after an insert at 2, positions 3 onward hold the former 2
            // onward and are stored with their new positions.
            for (int i = index + 1; i < this.Items.Count; i++)
            {
                object followingItem = this.Items[i];
                if (followingItem != null)
                {
                    MapObjectInfo info = null;

                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                        if (this.handledObjects.TryGetValue(followingItem, out info))
                        {
                            info.Index = i;
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.handledObjectsSynchronizer);
                        }
                    }
                }
            }

            var mapObjectInfo = this.GenerateContainer(item, index);

            bool addLockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref addLockTaken);
                // Keyed by OriginalItem with reference equality, so two equal but distinct objects
                // are separate entries, while adding the same object twice makes Dictionary.Add
                // throw.
                this.handledObjects.Add(mapObjectInfo.OriginalItem, mapObjectInfo);
                if (mapObjectInfo.IsSelected)
                {
                    this.SelectItem(mapObjectInfo.Item, true);
                }
            }
            finally
            {
                if (addLockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }

            // The new item is placed in a cluster or cell, and a shape is then activated.
            this.AddItemToClusterOrCell(mapObjectInfo);

            MapShapeData data = item as MapShapeData;
            if (data != null)
            {
                data.Activate();
            }

            INotifyLocationChanged notifyLocationModel = item as INotifyLocationChanged;
            if (notifyLocationModel != null)
            {
                // Removing before adding keeps a single subscription if the same object is added
                // again.
                notifyLocationModel.LocationChanged -= this.Item_LocationChanged;
                notifyLocationModel.LocationChanged += this.Item_LocationChanged;
            }
        }

        /// <summary>
        /// Location has changed for an item.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void Item_LocationChanged(object sender, LocationChangedEventArgs e)
        {
            // Only real moves outside placement trigger a rearrangement.
            if (this.IsItemRequireArrangement(sender, e.NewValue))
            {
                this.ArrangeItem(sender);
            }
        }

        /// <summary>
        /// Called when an item has been replaced in the visualization layer collection.
        /// </summary>
        /// <param name="removed">The removed item.</param>
        /// <param name="added">The added item.</param>
        /// <param name="index">The index.</param>
        private void OnItemReplaced(object removed, object added, int index)
        {
            // Replace is handled as a remove followed by an add at the same index.
            this.OnItemRemoved(removed, index);
            this.OnItemAdded(added, index);
        }

        /// <summary>
        /// Called when an item has been removed from the visualization layer collection.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="index">The index.</param>
        private void OnItemRemoved(object item, int index)
        {
            MapObjectInfo info = null;
            this.ValidateAndCorrectIndex(item, ref index);

            // Items from the removed position onward get their stored indices refreshed from the
            // collection.
            for (int i = index; i < this.Items.Count; i++)
            {
                object followingItem = this.Items[i];
                if (followingItem != null)
                {
                    info = null;
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                        if (this.handledObjects.TryGetValue(followingItem, out info))
                        {
                            info.Index = i;
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.handledObjectsSynchronizer);
                        }
                    }
                }
            }

            bool removeLockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref removeLockTaken);
                // Unknown items are ignored. A handled item is unhooked, detached from its cluster
                // and cell, has its container released, and its entry is deleted.
                if (this.handledObjects.TryGetValue(item, out info))
                {
                    INotifyLocationChanged notifyLocationModel = item as INotifyLocationChanged;
                    if (notifyLocationModel != null)
                    {
                        notifyLocationModel.LocationChanged -= this.Item_LocationChanged;
                    }

                    if (!this.RemoveItemFromCluster(info))
                    {
                        this.RemoveItemFromLayerCell(info);
                    }

                    this.DisposeContainer(info);
                    info.Dispose();
                    this.handledObjects.Remove(item);
                }
            }
            finally
            {
                if (removeLockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }
        }

        /// <summary>
        /// Called when the visualization layer collection has been refreshed.
        /// </summary>
        private void OnRefresh()
        {
            // Full rebuild: everything is torn down, every item is re-added with its position, and
            // the colorizer is flagged so that ColorizeObjects recolours afterwards.
            this.RemoveAllInternal();

            for (int i = 0; i < this.Items.Count; i++)
            {
                this.OnItemAdded(this.Items[i], i);
            }

            if (this.Colorizer != null)
            {
                this.Colorizer.ResetOnItemsChanged = true;
            }
        }

        /// <summary>
        /// Called when a collection item has been selected.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Not necessary.")]
        [SuppressMessage("Telerik.Releaser.Rules", "TRL1002:Catch clause is too general.", Justification = "Method of moving on, regardless of exception.")]
        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Keeps selectedObjects in step with edits made to SelectedItems from outside. Passing
            // false stops SelectItem and UnselectItem from writing back into the collection that
            // is being changed.
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        if (this.selectedObjects.ContainsKey(item))
                        {
                            this.UnselectItem(item, false);
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (var item in e.NewItems)
                    {
                        if (!this.selectedObjects.ContainsKey(item))
                        {
                            this.SelectItem(item, false);
                        }
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    // Reset: the layer's selection is cleared and rebuilt from whatever
                    // SelectedItems now holds.
                    this.ClearSelection(false);

                    if (this.SelectedItems != null)
                    {
                        foreach (var item in this.SelectedItems)
                        {
                            this.SelectItem(item, false);
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }
        }

        /// <summary>
        /// Resets map item container information, which require additional modification.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="item">The item.</param>
        private void PrepareItemContainer(DependencyObject container, object item)
        {
            ContentPresenter presenter = container as ContentPresenter;
            if (presenter != null)
            {
                presenter.Content = item;

                // templated cluster is setting its own
                this.SetContentTemplate(presenter, item);

                // check before overriding the template
                ExtendedDataProvider extendedData = item as ExtendedDataProvider;

                // The provider may be the item itself or the content that a bindable wrapper
                // template put in its place.
                if (extendedData == null)
                {
                    extendedData = presenter.Content as ExtendedDataProvider;
                }

                if (extendedData != null)
                {
                    extendedData.Layer = this;

                    // set tooltip
                    SetToolTip(extendedData, presenter);
                }

                MapShapeData shapeData = item as MapShapeData;

                if (shapeData == null)
                {
                    shapeData = presenter.Content as MapShapeData;
                }

                if (shapeData != null)
                {
                    // A colorizer in Separately mode colours each shape as its container is
                    // prepared.
                    if (this.Colorizer != null && (this.Colorizer.UsageMode & ColorizerUsageMode.Separately) != 0)
                    {
                        this.Colorizer.SetColor(shapeData);
                    }

                    // Fills missing on the shape are taken from the layer as clones, and the shape
                    // then shows its regular fill.
                    this.SetShapeFill(shapeData);
                    shapeData.UseRegularFill();

                    // Hover highlighting is wired only if AutoHighlightMapShape is on at the
                    // moment the container is prepared.
                    if (this.AutoHighlightMapShape)
                    {
                        presenter.MouseEnter += this.MapShapePresenter_MouseEnter;
                        presenter.MouseLeave += this.MapShapePresenter_MouseLeave;
                    }

                    if (this.MapShapeVisualizationCreated != null)
                    {
                        this.MapShapeVisualizationCreated(this, new MapShapeOperationEventArgs(shapeData, null, container as FrameworkElement));
                    }
                }
            }
        }

        /// <summary>
        /// Prepares a map shape template.
        /// </summary>
        /// <param name="template">The template which needs to be prepared.</param>
        /// <param name="presenter">The presenter which will be used.</param>
        /// <param name="item">The item for which the function is run.</param>
        /// <returns><c>true</c> if an <see cref="MapShapeBindableWrapper"/> was found, <c>false</c> otherwise.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        [SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.Windows.Data.BindingOperations.GetBindingExpression(System.Windows.DependencyObject,System.Windows.DependencyProperty)", Justification = "Not minimal solution.")]
        private bool PreprocessMapShapeTemplate(DataTemplate template, ContentPresenter presenter, object item)
        {
            // Instantiates the template to inspect its root. A MapShapeBindableWrapper root
            // receives the item as DataContext and produces ShapeData for this layer, and that
            // shape becomes the presenter's content, shown through ShapeTemplate.
            var wrapper = template.LoadContent() as MapShapeBindableWrapper;

            if (wrapper != null)
            {
                wrapper.DataContext = item;
                wrapper.ShapeData.Layer = this;
                wrapper.UpdateShapeData();
                presenter.Content = wrapper.ShapeData;
                presenter.ContentTemplate = this.ShapeTemplate;

                Binding bind = new Binding();
#pragma warning disable 612,618
                bind.Path = new PropertyPath("Visibility");
#pragma warning restore 612,618
                bind.Source = wrapper;

                // The presenter's visibility then follows the wrapper's Visibility.
                BindingOperations.SetBinding(presenter, UIElement.VisibilityProperty, bind);
            }

            return wrapper != null;
        }

        /// <summary>
        /// Processes the collection changed action.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The event arguments.</param>
        private void ProcessCollectionChangedAction(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (this.items != null)
            {
                // Handles notifications raised by Items, plus a Reset from any sender.
                if (sender == this.Items || args.Action == NotifyCollectionChangedAction.Reset)
                {
                    // Every change restarts the automatic clustering threshold.
                    this.ResetClusteringThreshold();
                    switch (args.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                            // Only single-item Add, Remove and Replace are handled. Range
                            // notifications and Move throw NotSupportedException.
                            if (args.NewItems.Count != 1)
                            {
                                throw new NotSupportedException("Range Actions Not Supported");
                            }

                            this.OnItemAdded(args.NewItems[0], args.NewStartingIndex);
                            break;
                        case NotifyCollectionChangedAction.Remove:
                            if (args.OldItems.Count != 1)
                            {
                                throw new NotSupportedException("Range Actions Not Supported");
                            }

                            this.OnItemRemoved(args.OldItems[0], args.OldStartingIndex);
                            break;
                        case NotifyCollectionChangedAction.Replace:
                            if (args.OldItems.Count != 1)
                            {
                                throw new NotSupportedException("Range Actions Not Supported");
                            }

                            this.OnItemReplaced(args.OldItems[0], args.NewItems[0], args.NewStartingIndex);
                            break;
                        case NotifyCollectionChangedAction.Reset:
                            this.OnRefresh();
                            break;
                        default:
                            throw new NotSupportedException(string.Format("Unexpected Collection Change Action: {0}", args.Action));
                    }

                    // The colorizer is prepared after the items change has been applied.
                    this.ColorizeObjects(args);
                }
            }
        }

        /// <summary>
        /// Called when the reader preview completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        private void Reader_PreviewReadShapeDataCompleted(object sender, PreviewReadShapeDataCompletedEventArgs e)
        {
            // Before the read shapes are added, the colorizer is prepared: with NewItemReset only
            // the read items, otherwise the existing items plus the read ones. A read error skips
            // this.
            if (this.Colorizer != null && e.Error == null && ((this.Colorizer.UsageMode & ColorizerUsageMode.ResetOnItemsChanged) != 0))
            {
                IEnumerable<object> list = null;

                if ((this.Colorizer.UsageMode & ColorizerUsageMode.NewItemReset) != 0)
                {
                    list = this.GetElementsForColorizerReset(e.Items);
                }
                else
                {
                    list = this.GetElementsForColorizerResetExtended(e.Items);
                }

                this.Colorizer.Prepare(list);

                if (this.Colorizer.IsPrepared && ((this.Colorizer.UsageMode & ColorizerUsageMode.Separately) == 0))
                {
                    this.ColorizeList(list);
                }

                this.Colorizer.ResetOnItemsChanged = false;
            }
        }

        /// <summary>
        /// Reads the shape data completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void Reader_ReadShapeDataCompleted(object sender, ReadShapeDataCompletedEventArgs e)
        {
            if (this.Colorizer != null && e.Error == null)
            {
                // A successful read flags the colorizer, so the next items change recolours.
                this.Colorizer.ResetOnItemsChanged = true;
            }

            this.ExpandSingleItemClusters();
        }

        /// <summary>
        /// Refreshes all cells occupied by <see cref="Telerik.Windows.Controls.Map.VisualizationLayer"/>.
        /// </summary>
        /// <param name="forceRefresh">Require updates for all elements.<remarks>It should be used only on significant actions like <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.AllowDataTemplateForZoomLevel"/>.</remarks></param>
        private void RefreshCells(bool forceRefresh = false)
        {
            if (this.MapControl != null && this.CellCanvas != null)
            {
                var cells = this.GetLayerCellsAtCurrentZoom();

                List<MapLayerCell> dirty = new List<MapLayerCell>();
                // Empty cells are dropped from the current zoom's dictionary, and the others are
                // arranged.
                foreach (var cell in cells.Values)
                {
                    if (cell.Children.Count == 0)
                    {
                        dirty.Add(cell);
                    }
                    else
                    {
                        this.ArrangeCell(cell, true, forceRefresh);
                    }
                }

                foreach (MapLayerCell cell in dirty)
                {
                    cells.Remove(cell.Region.UniqueId);
                }

                // The canvas children are copied first, because empty cells are removed while
                // iterating. Every child is cast to MapLayerCell.
                UIElement[] clearItems = new UIElement[this.CellCanvas.Children.Count];
                this.CellCanvas.Children.CopyTo(clearItems, 0);
                foreach (UIElement item in clearItems)
                {
                    MapLayerCell cell = (MapLayerCell)item;
                    if (cell.Children.Count == 0)
                    {
                        cell.ClearScaleTransformOnShapes();
                        this.CellCanvas.Children.Remove(cell);
                    }
                }
            }
        }

        /// <summary>
        /// The thread's delegate which requests and adds data to the <see cref="Telerik.Windows.Controls.Map.VisualizationLayer"/>.
        /// </summary>
        /// <param name="parameter">The object[] parameters.</param>
        private void RequestThread(object parameter)
        {
            // Background loop: wait for a wake-up, compute parameters on the UI thread, wait
            // updateSleepTime, recheck, then request regions, drop unused items and add queued
            // responses. A signal on resetThreadHandler during either timed wait ends the loop.
            object[] parameters = parameter as object[];
            ManualResetEvent resetThreadHandler = parameters[0] as ManualResetEvent;
            AutoResetEvent virtualSourceHandler = parameters[1] as AutoResetEvent;

            while (true)
            {
                // The AutoResetEvent starts signalled, so the first pass runs immediately. Later
                // passes wait for UpdateVirtualItems, EnqueueResponse or StopBackgroundThread.
                WaitHandle.WaitAll(new WaitHandle[] { virtualSourceHandler });

                bool newParameters = this.GetParameters();

                // if there are no new thread parameters
                if (!newParameters)
                {
                    // wait for the signal from main thread or sleep
                    if (resetThreadHandler.WaitOne(this.updateSleepTime))
                    {
                        // window closing
                        break;
                    }

                    continue;
                }

                // if there are new thread parameters, but wait for sleep time
                if (resetThreadHandler.WaitOne(this.updateSleepTime))
                {
                    // window closing
                    break;
                }

                // if we should continue
                if (this.ContinueThread)
                {
                    // check again for thread parameters if sleep was interrupted
                    newParameters = this.GetParameters();

                    // work with new parameters
                    if (newParameters)
                    {
                        // requests should be done first because due to their interruption the returned tuple can be empty
                        HashSet<string> usedKeys = this.RunDataRequests();

                        // no matter whether parameters changed or not - deleted old items
                        if (this.ContinueThread)
                        {
                            // Keys not used in this pass are dropped, and items outside the
                            // covered area are removed.
                            this.RemoveVirtualItems(usedKeys);
                        }

                        // fetched data needs to be added (the <see cref="Items"/> collection will be updated)
                        if (this.ContinueThread)
                        {
                            this.AddItemsFromResponseQueue();
                        }
                    }
                }
            }

            // The wait handles are closed under the same lock that StopBackgroundThread holds
            // while signalling them.
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.backgroundThreadSynchronizer, ref lockTaken);
                resetThreadHandler.Close();
                virtualSourceHandler.Close();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.backgroundThreadSynchronizer);
                }
            }
        }

        /// <summary>
        /// Removes a <see cref="Telerik.Windows.Controls.Map.Cluster"/>.
        /// </summary>
        /// <param name="cluster">The cluster to remove.</param>
        private void RemoveCluster(Cluster cluster)
        {
            // Order: the marker leaves its cell, the entry leaves clusters, the cluster is
            // disposed, and then its container is released.
            this.RemoveItemFromLayerCell(cluster);
            this.clusters.Remove(cluster.Item as ClusterData);
            cluster.Dispose();
            this.DisposeContainer(cluster);
        }

        /// <summary>
        /// Removes a <see cref="Telerik.Windows.Controls.Map.MapObjectInfo"/> from a <see cref="Telerik.Windows.Controls.Map.Cluster"/>.
        /// </summary>
        /// <param name="info">The map object information.</param>
        /// <returns><c>true</c> if the <see cref="Telerik.Windows.Controls.Map.MapObjectInfo"/> was removed successfully, <c>false</c> otherwise.</returns>
        private bool RemoveItemFromCluster(MapObjectInfo info)
        {
            bool itemRemoved = false;
            if (this.ClusteringEnabled)
            {
                if (info.Cluster != null)
                {
                    ClusterData cluster = info.Cluster.Item as ClusterData;
                    if (cluster != null)
                    {
                        // The item leaves its ClusterData. A cluster left empty with
                        // DeleteWhenEmpty is removed together with its container.
                        cluster.Remove(info);
                        if (cluster.Count == 0 && cluster.DeleteWhenEmpty)
                        {
                            this.RemoveCluster(info.Cluster);
                        }
                    }

                    info.Cluster = null;
                }
            }

            return itemRemoved;
        }

        /// <summary>
        /// Removes a <see cref="Telerik.Windows.Controls.Map.MapObjectInfo"/> from a <see cref="Telerik.Windows.Controls.Map.MapLayerCell"/>.
        /// </summary>
        /// <param name="info">The map object information.</param>
        private void RemoveItemFromLayerCell(MapObjectInfo info)
        {
            if (info.ParentCell != null)
            {
                // A cell that already has no children is removed from the current zoom's
                // dictionary and from the canvas before the item is taken out of it.
                if (info.ParentCell.Children.Count == 0)
                {
                    this.RemoveLayerCell(info.ParentCell);
                }

                info.ParentCell.RemoveItem(info);
                info.ParentCell = null;
            }
        }

        /// <summary>
        /// Removes the layer cell.
        /// </summary>
        /// <param name="cell">The cell.</param>
        private void RemoveLayerCell(MapLayerCell cell)
        {
            var cells = this.GetLayerCellsAtCurrentZoom();
            // The cell is looked up by its region's UniqueId in the current zoom's dictionary.
            cells.Remove(cell.Region.UniqueId);

            if (this.CellCanvas != null)
            {
                cell.ClearScaleTransformOnShapes();
                this.CellCanvas.Children.Remove(cell);
            }
        }

        /// <summary>
        /// Removes a request cache item.
        /// </summary>
        /// <param name="key">The item key.</param>
        private void RemoveRequestCacheItem(string key)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.requestCacheSynchronizer, ref lockTaken);
                // Removing a key lets its region be requested again.
                if (this.requestCache.Contains(key))
                {
                    this.requestCache.Remove(key);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.requestCacheSynchronizer);
                }
            }
        }

        /// <summary>
        /// Removes items not being used in the <see cref="Telerik.Windows.Controls.Map.VisualizationLayer"/>.
        /// </summary>
        private void RemoveUnusedItems()
        {
            MapObjectInfo[] toBeRemoved = null;

            // Items are judged against the rectangle covered by the last RunDataRequests pass.
            // Those outside it are removed through the UI thread.
            LocationRect rect = this.requestLocationRect;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                // The selection is copied into an array under the lock, so the UI-thread removals
                // below do not change a dictionary that is still being enumerated.
                toBeRemoved = this.handledObjects.Values.Where(item => !InRegion(rect, item)).ToArray();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }

            if (toBeRemoved.Length > 0)
            {
                this.RemoveUnusedItems(toBeRemoved);
            }
        }

        /// <summary>
        /// Removes unused items.
        /// </summary>
        /// <param name="list">The list.</param>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        private void RemoveUnusedItems(MapObjectInfo[] list)
        {
            using (var handler = new ManualResetEvent(false))
            {
                // Items.Remove runs on the UI thread, where removal notifications are processed.
                // The background thread waits until all are gone.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (MapObjectInfo item in list)
                    {
                        this.Items.Remove(item.Item);
                    }

                    handler.Set();
                }));

                handler.WaitOne();
            }
        }

        /// <summary>
        /// Removes unused request cache items.
        /// </summary>
        /// <param name="usedKeys">The used keys list.</param>
        private void RemoveUnusedRequestCacheItems(HashSet<string> usedKeys)
        {
            string[] toBeRemoved;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.requestCacheSynchronizer, ref lockTaken);
                // Keys not produced in this pass belong to regions that left the view. Dropping
                // them lets those regions be requested again when they come back.
                toBeRemoved = this.requestCache.Cast<string>().Where(c => !usedKeys.Contains(c)).ToArray();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.requestCacheSynchronizer);
                }
            }

            foreach (var item in toBeRemoved)
            {
                this.RemoveRequestCacheItem(item);
            }
        }

        /// <summary>
        /// Removes items, which are not used.
        /// </summary>
        /// <param name="usedKeys">The used keys which should not be removed.</param>
        private void RemoveVirtualItems(HashSet<string> usedKeys)
        {
            // Cache pruning runs before item removal, both on the background thread.
            this.RemoveUnusedRequestCacheItems(usedKeys);
            this.RemoveUnusedItems();
        }

        /// <summary>
        /// Resets <see cref="Telerik.Windows.Controls.Map.VisualizationLayer"/> cells.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        private void ResetCells()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                // Every item leaves its cell before the cells are disposed.
                foreach (var info in this.handledObjects.Values)
                {
                    this.RemoveItemFromLayerCell(info);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }

            // Cells of every zoom level are disposed and the dictionaries emptied, so the next
            // placement builds fresh cells.
            foreach (var Dictionary in this.layerCells.Values)
            {
                foreach (var cell in Dictionary.Values)
                {
                    cell.Dispose();
                }

                Dictionary.Clear();
            }

            this.layerCells.Clear();

            if (this.CellCanvas != null)
            {
                this.CellCanvas.Children.Clear();
            }
        }

        /// <summary>
        /// Processes the data requests.
        /// </summary>
        /// <returns>Returns a <see cref="System.Collections.Generic.HashSet{string}"/> which contains the used request keys.</returns>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "Not necessary.")]
        private HashSet<string> RunDataRequests()
        {
            HashSet<string> usedKeys = new HashSet<string>();

            double widthMultiplier = this.threadParams.LongitudeMultiplier;
            double heightMultiplier = this.threadParams.LatitudeMultiplier;

            // Grid indices covering the viewport: start cells are truncated and end cells rounded
            // up. Example: with region origin 0, cell width 0.25 and a view from 0.3 to 0.8,
            // fromCellX is 1 and toCellX is ceil(3.2) = 4, so columns 1 to 3 are requested.
            int fromCellX = (int)((this.threadParams.TopLeft.X - this.topLeftOfRegion.X) / widthMultiplier);
            int fromCellY = (int)((this.threadParams.TopLeft.Y - this.topLeftOfRegion.Y) / heightMultiplier);
            int toCellX = (int)Math.Ceiling((this.threadParams.BottomRight.X - this.topLeftOfRegion.X) / widthMultiplier);
            int toCellY = (int)Math.Ceiling((this.threadParams.BottomRight.Y - this.topLeftOfRegion.Y) / heightMultiplier);

            // Nothing is requested when the view lies entirely before the region or has no extent.
            if (toCellX > 0 && toCellY > 0 && toCellX > fromCellX && toCellY > fromCellY)
            {
                //// correct cells
                fromCellX = fromCellX < 0 ? 0 : fromCellX;
                fromCellY = fromCellY < 0 ? 0 : fromCellY;

                Point nextPoint = new Point(this.topLeftOfRegion.X + (widthMultiplier * fromCellX), this.topLeftOfRegion.Y + (heightMultiplier * fromCellY));

                //// the top left point should not be reachable
                nextPoint = this.GetValidRegionPoint(nextPoint);

                double startLongitude = nextPoint.X;

                bool stopLatitude = false;

                Point logicalTopLeft = nextPoint;
                Point logicalBottomRight = nextPoint;

                //// move through rows first vertically
                for (int i = fromCellY; i < toCellY && !stopLatitude; i++)
                {
                    // Rows go top to bottom and cells left to right. Each cell spans from the
                    // previous corner plus one multiplier, clamped to the region.
                    nextPoint.X = startLongitude;
                    bool stopLongitude = false;

                    for (int j = fromCellX; j < toCellX && !stopLongitude; j++)
                    {
                        Point newPoint = new Point(nextPoint.X + widthMultiplier, nextPoint.Y + heightMultiplier);

                        //// execute the request only if the point is correct
                        newPoint = this.GetValidRegionPoint(newPoint);

                        this.DataRequest(usedKeys, nextPoint, newPoint);
                        // Reaching the region's right or bottom edge ends the row or the whole
                        // scan, so no request goes past the map.
                        stopLatitude = newPoint.Y >= this.bottomRightOfRegion.Y;
                        stopLongitude = newPoint.X >= this.bottomRightOfRegion.X;
                        nextPoint.X = newPoint.X;
                        logicalBottomRight = newPoint;
                    }

                    nextPoint.Y += heightMultiplier;
                }

                // The area covered becomes requestLocationRect, which CheckResponseRegion and
                // RemoveUnusedItems use.
                if (this.MapControl != null)
                {
                    var l1 = this.MapControl.SpatialReference.LogicalToGeographic(logicalTopLeft);
                    var l2 = this.MapControl.SpatialReference.LogicalToGeographic(logicalBottomRight);
                    this.requestLocationRect = new LocationRect(l1, l2);
                }
            }

            return usedKeys;
        }

        /// <summary>
        /// Resets the cluster templates.
        /// </summary>
        private void ResetClusterTemplate()
        {
            // Prepares each cluster container again, which reapplies the cluster template
            // precedence.
            foreach (var info in this.clusters.Values)
            {
                this.PrepareItemContainer(info.Container, info.Item);
            }
        }

        /// <summary>
        /// Resets the item templates.
        /// </summary>
        private void ResetItemTemplate()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                // Prepares every handled container again under the lock.
                foreach (MapObjectInfo info in this.handledObjects.Values)
                {
                    this.PrepareItemContainer(info.Container, info.Item);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }
        }

        /// <summary>
        /// Selects the item without raising the event.
        /// </summary>
        /// <param name="item">The item to select.</param>
        /// <param name="updateSelectedItems">if set to <c>true</c> to updates selected items list.</param>
        [SuppressMessage("Telerik.Releaser.Rules", "TRL1002:Catch clause is too general.", Justification = "Method of moving on, regardless of exception.")]
        private void SelectItem(object item, bool updateSelectedItems)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                MapObjectInfo info;
                // Unknown items are ignored. A handled item is flagged, a shape switches to its
                // selected fill, and the item is stored in selectedObjects, where indexer
                // assignment makes a repeated selection harmless.
                if (this.handledObjects.TryGetValue(item, out info))
                {
                    info.IsSelected = true;

                    MapShapeData shapeData = info.Item as MapShapeData;
                    if (shapeData != null)
                    {
                        shapeData.UseSelectedFill();
                    }

                    this.selectedObjects[item] = info;

                    // SelectedItems receives the item only when asked to and only if it is not
                    // already there, so no duplicates appear.
                    if (updateSelectedItems
                        && this.SelectedItems != null
                        && !this.SelectedItems.Contains(item))
                    {
                        this.SelectedItems.Add(item);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }
        }

        /// <summary>
        /// Sets handlers <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.VirtualizationSource"/> events.
        /// </summary>
        /// <param name="oldObject">The old <see cref="Telerik.Windows.Controls.Map.IMapItemsVirtualizationSource"/>.</param>
        /// <param name="newObject">The new <see cref="Telerik.Windows.Controls.Map.IMapItemsVirtualizationSource"/>.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method of moving on, regardless of complexity factor.")]
        private void SetVirtualizationSourceEvents(object oldObject, object newObject)
        {
            IMapItemsVirtualizationSource oldVirtualSource = oldObject as IMapItemsVirtualizationSource;
            if (oldVirtualSource != null)
            {
                // Only the current source receives ItemsRequestHandler calls.
                this.ItemsRequestHandler -= oldVirtualSource.MapItemsRequest;
            }

            IMapItemsVirtualizationSource newVirtualSource = newObject as IMapItemsVirtualizationSource;
            if (newVirtualSource != null)
            {
                this.ItemsRequestHandler += newVirtualSource.MapItemsRequest;

                // Items from a previous source are cleared. The first source keeps the items
                // already present.
                if (oldVirtualSource != null)
                {
                    this.ClearItems();
                }

                this.StartBackgroundThread();
            }
            else
            {
                // Without a source the thread is stopped, and the items already loaded stay.
                this.StopBackgroundThread();
            }
        }

        /// <summary>
        /// Sets value for internal <see cref="Telerik.Windows.Controls.Map.VisualizationLayer.parametersSynchronizer"/> state.
        /// </summary>
        /// <param name="state">if set to <c>true</c> the state is set.</param>
        private void SetParametersState(bool state)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.parametersSynchronizer, ref lockTaken);
                // Written under parametersSynchronizer because the background thread reads it
                // through GetParametersState.
                this.threadParametersChanged = state;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.parametersSynchronizer);
                }
            }
        }

        /// <summary>
        /// Sets the shape fill for a given <see cref="Telerik.Windows.Controls.Map.MapShapeData"/>.
        /// </summary>
        /// <param name="data">The data.</param>
        private void SetShapeFill(MapShapeData data)
        {
            // Each shape gets its own clone, so changing one shape's fill does not affect the
            // layer or other shapes. A shape with no fill falls back to a clone of the built-in
            // default.
            if (data.HighlightFill == null && this.HighlightFill != null)
            {
                data.HighlightFill = this.HighlightFill.Clone();
            }

            if (data.SelectedFill == null && this.SelectedFill != null)
            {
                data.SelectedFill = this.SelectedFill.Clone();
            }

            if (data.ShapeFill == null)
            {
                if (this.ShapeFill != null)
                {
                    data.ShapeFill = this.ShapeFill.Clone();
                }
                else
                {
                    data.ShapeFill = this.defaultShapeFill.Clone();
                }
            }
        }

        /// <summary>
        /// Starts <see cref="Telerik.Windows.Controls.Map.VisualizationLayer"/> processing.
        /// </summary>
        private void StartBackgroundThread()
        {
            // At most one thread runs. It is a background thread, so it never keeps the process
            // alive.
            if (this.thread == null)
            {
                this.resetThread = new ManualResetEvent(false);
                this.virtualSourceProcessorManager = new AutoResetEvent(true);
                Thread newThread = new Thread(this.RequestThread);
                newThread.IsBackground = true;
                newThread.Start(new object[] { this.resetThread, this.virtualSourceProcessorManager });
                this.thread = newThread;
            }
        }

        /// <summary>
        /// Stops <see cref="Telerik.Windows.Controls.Map.VisualizationLayer"/> processing.
        /// </summary>
        private void StopBackgroundThread()
        {
            if (this.thread != null)
            {
                // The field is cleared first, so UpdateVirtualItems and EnqueueResponse stop
                // signalling. Setting resetThread makes the thread's next timed wait return true
                // and leave the loop, and setting the processor event wakes it if it waits at the
                // top.
                this.thread = null;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.backgroundThreadSynchronizer, ref lockTaken);
                    this.resetThread.Set();
                    this.resetThread = null;
                    this.virtualSourceProcessorManager.Set();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.backgroundThreadSynchronizer);
                    }
                }

                this.virtualSourceProcessorManager = null;
            }
        }

        /// <summary>
        /// Unselects the item without raising the event.
        /// </summary>
        /// <param name="item">The map item to unselect.</param>
        /// <param name="updateSelectedItems">True to update selected items list, false to skip the update.</param>
        [SuppressMessage("Telerik.Releaser.Rules", "TRL1002:Catch clause is too general.", Justification = "Method of moving on, regardless of exception.")]
        private void UnselectItem(object item, bool updateSelectedItems)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                MapObjectInfo info;
                if (this.handledObjects.TryGetValue(item, out info))
                {
                    info.IsSelected = false;
                }

                // A shape gets its regular fill even when this layer does not handle it.
                MapShapeData shapeData = (info != null ? info.Item : item) as MapShapeData;
                if (shapeData != null)
                {
                    shapeData.UseRegularFill();
                }

                // selectedObjects and, when asked, SelectedItems lose the item only if it was
                // selected.
                if (this.selectedObjects.ContainsKey(item))
                {
                    this.selectedObjects.Remove(item);

                    if (updateSelectedItems && this.SelectedItems != null && this.SelectedItems.Contains(item))
                    {
                        this.SelectedItems.Remove(item);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }
        }

        /// <summary>
        /// Updates the legend.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void UpdateLegend(object sender, EventArgs e)
        {
            var colorizer = sender as IMapShapeColorizer;
            // Legends are refreshed only by colorizers that provide ranges.
            if (this.legend != null && colorizer != null && ((colorizer.UsageMode & ColorizerUsageMode.ProvidesRanges) != 0))
            {
                this.legend.Refresh(colorizer);
            }
        }

        /// <summary>
        /// Updates logical coordinates for all handled objects.
        /// </summary>
        private void UpdateLogicalCoordinates()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.handledObjectsSynchronizer, ref lockTaken);
                foreach (MapObjectInfo mapObjectInfo in this.handledObjects.Values)
                {
                    // Each stored location is applied again with true passed for the flag, unlike
                    // the other SetLocation calls in this class, after the map has changed.
                    mapObjectInfo.SetLocation(mapObjectInfo.Location, this, true);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.handledObjectsSynchronizer);
                }
            }
        }

        /// <summary>
        /// Updates the thread parameters.
        /// </summary>
        /// <param name="handler">The thread handler.</param>
        private void UpdateThreadParameters(ManualResetEvent handler)
        {
            ZoomLevelGridCollection grids = this.ZoomLevelGridList;

            bool parametersState = false;

            // Parameters are produced only for a visible layer on a sized map with a
            // virtualization source and at least one grid. Otherwise the state is false, and the
            // thread idles for this pass.
            if (this.MapControl != null && this.MapControl.ActualWidth > 0 && this.MapControl.ActualHeight > 0 && this.Visibility == Visibility.Visible && this.VirtualizationSource != null && grids != null && grids.Count > 0)
            {
                this.renderWhileMotion = this.RenderWhileMotion;

                // Finds the last grid whose MinZoom is at or below the zoom. Example: for grids
                // starting at 1, 5 and 10, zoom 7 gives index 1 and nextIndex 2, band 5 to 10.
                // Zoom 12 gives nextIndex 3 and a band up to the map maximum. Zoom 0 gives no
                // parameters.
                int index = grids.Count - 1;
                int nextIndex = -1;
                int currentZoom = this.MapControl.ZoomLevel;
                for (; index > -1; index--)
                {
                    if (grids[index].MinZoom <= currentZoom)
                    {
                        nextIndex = index + 1;
                        break;
                    }
                }

                if (index != -1 && nextIndex != -1)
                {
                    this.threadParams = this.CreateThreadParameters(nextIndex);
                    parametersState = true;
                }

                // lastRequestedIndex lets UpdateVirtualItemsForZoom detect band changes.
                this.lastRequestedIndex = nextIndex;
            }

            this.SetParametersState(parametersState);

            // The handle is set in every case, so the waiting thread is always released.
            handler.Set();
        }

        /// <summary>
        /// Updates virtual items.
        /// </summary>
        private void UpdateVirtualItems()
        {
            if (this.thread != null)
            {
                // Clearing the state first makes ContinueThread false when RenderWhileMotion is
                // off, so running work stops. The thread is then woken to recompute.
                this.SetParametersState(false);
                this.virtualSourceProcessorManager.Set();
            }
        }

        /// <summary>
        /// Clears virtual items.
        /// </summary>
        private void UpdateVirtualItemsForZoom()
        {
            ZoomLevelGridCollection grids = this.ZoomLevelGridList;

            // Uses the same band search as UpdateThreadParameters. Items are cleared when the zoom
            // is below every grid or falls in a different band from the one last requested.
            if (this.thread != null && this.MapControl != null && this.MapControl.ActualWidth > 0 && this.MapControl.ActualHeight > 0 && this.Visibility == Visibility.Visible && this.VirtualizationSource != null && grids != null && grids.Count > 0)
            {
                int index = grids.Count - 1;
                int nextIndex = -1;
                int currentZoom = this.MapControl.ZoomLevel;
                for (; index > -1; index--)
                {
                    if (grids[index].MinZoom <= currentZoom)
                    {
                        nextIndex = index + 1;
                        break;
                    }
                }

                if (index == -1)
                {
                    this.ClearItems();
                }
                else if (nextIndex != this.lastRequestedIndex)
                {
                    this.ClearItems();
                }

                this.lastRequestedIndex = nextIndex;
            }
        }

        /// <summary>
        /// Validates and corrects an index.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="index">The index.</param>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Not necessary.")]
        private void ValidateAndCorrectIndex(object item, ref int index)
        {
            if (index < 0)
            {
                // Missing indices are looked up in Items. An item not found there throws
                // InvalidOperationException.
                index = this.Items.IndexOf(item);

                if (index < 0)
                {
                    throw new InvalidOperationException(string.Format("Collection Add Event Missing Item: {0}", item));
                }
            }
        }

        /// <summary>
        /// Called when the visualization has been loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void VisualizationLayerLoaded(object sender, RoutedEventArgs e)
        {
            // Restarts the thread when the layer returns to the tree with a source set.
            if (this.VirtualizationSource != null)
            {
                this.StartBackgroundThread();
            }
        }

        /// <summary>
        /// Called when the visualization has been unloaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void VisualizationLayerUnloaded(object sender, RoutedEventArgs e)
        {
            // A layer taken out of the tree stops requesting. Loaded starts the thread again.
            this.StopBackgroundThread();
        }

        /// <summary>
        /// Structure for used request parameters.
        /// </summary>
        private struct RequestThreadParams
        {
            /// <summary>
            /// Lower boundary.
            /// </summary>
            internal double MinZoom;

            /// <summary>
            /// Upper boundary.
            /// </summary>
            internal double MaxZoom;

            /// <summary>
            /// The first point of the requested region.
            /// </summary>
            internal Point TopLeft;

            /// <summary>
            /// The last point of the requested region.
            /// </summary>
            internal Point BottomRight;

            /// <summary>
            /// The latitude box size.
            /// </summary>
            internal double LatitudeMultiplier;

            /// <summary>
            /// The longitude box size.
            /// </summary>
            internal double LongitudeMultiplier;

            /// <summary>
            /// The geographic location rectangle.
            /// </summary>
            internal LocationRect LocationRect;
        }
    }
}
