/*
 * Hosts a tiled map view in an items control. The map keeps a geographic Center and an integer
 * ZoomLevel, turns them into a logical viewport origin and width, and pushes those into the master
 * MultiScaleImage and the tiles layer; item layers follow through that image's viewport and motion
 * events. Providers live in a collection whose first entry is the major provider, and its spatial
 * reference and tile size drive the coordinate conversions. The map counts as initialized only
 * after the template is applied and that spatial reference has arrived. Center and ZoomLevel sets
 * run through coercion (GeoBounds, projection limits, zoom range), then SetZoom or
 * UpdateLogicalOrigin, then Resize, which recomputes the visible rectangle and re-clamps the
 * center. Mouse, wheel and keyboard input ends up as the same Center and ZoomLevel sets, and the
 * default-layout properties are copied onto the template's navigation, zoom bar, scale, command
 * bar, location indicator and mini map parts.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.Map;
using PropertyChangingEventArgs = Telerik.Windows.Controls.Map.PropertyChangingEventArgs;
using SourceChangedEventArgs = Telerik.Windows.Controls.Map.SourceChangedEventArgs;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Displays a grid of different shapes created from different sets of data. 
    /// </summary>
    [TemplatePart(Name = RadMap.LayoutRootPartName, Type = typeof(Grid))]
    [TemplatePart(Name = RadMap.MasterImagePartName, Type = typeof(MultiScaleImage))]
    [TemplatePart(Name = RadMap.MapNavigationPartName, Type = typeof(MapNavigation))]
    [TemplatePart(Name = RadMap.MapZoomBarPartName, Type = typeof(MapZoomBar))]
    [TemplatePart(Name = RadMap.MapScalePartName, Type = typeof(MapScale))]
    [TemplatePart(Name = RadMap.MapMouseLocationIndicatorPartName, Type = typeof(MapMouseLocationIndicator))]
    [TemplatePart(Name = RadMap.MapCommandBarPartName, Type = typeof(MapCommandBar))]
    [TemplatePart(Name = RadMap.MiniMapPartName, Type = typeof(MiniMap))]
    [TemplatePart(Name = RadMap.MiniMapExpanderPartName, Type = typeof(RadExpander))]
    [TemplatePart(Name = RadMap.TilesVisualizationLayerPartName, Type = typeof(TilesVisualizationLayer))]
    [TemplatePart(Name = RadMap.MouseControlPartName, Type = typeof(MouseControl))]
    [TemplatePart(Name = RadMap.DefaultLayoutDecoratorPartName, Type = typeof(Border))]
    [TemplatePart(Name = RadMap.DefaultLayoutInnerDecoratorPartName, Type = typeof(Border))]
    [TelerikToolboxCategory("Visualization")]
    [ContentProperty("Items")]
    public class RadMap : ItemsControl
    {
        #region Public static fields
        
        /// <summary>
        /// Identifies the <see cref="Provider"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ProviderProperty = DependencyProperty.Register(
            "Provider",
            typeof(MapProviderBase),
            typeof(RadMap),
            new PropertyMetadata(new PropertyChangedCallback(ProviderChanged)));

        /// <summary>
        /// Identifies the <see cref="Providers"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ProvidersProperty;

        /// <summary>
        /// Identifies the <see cref="Center"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CenterProperty = DependencyPropertyExtensions.Register(
            "Center",
            typeof(Location),
            typeof(RadMap),
            new PropertyMetadata(
                default(Location),
                new PropertyChangedCallback(CenterChangedHandler),
                new CoerceValueCallback(CenterCoerced)));

        /// <summary>
        /// Identifies the <see cref="CommandBarVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandBarVisibilityProperty = DependencyProperty.Register(
            "CommandBarVisibility",
            typeof(Visibility),
            typeof(RadMap),
            new PropertyMetadata(Visibility.Visible, new PropertyChangedCallback(CommandBarVisibilityChanged)));

        /// <summary>
        /// Identifies the <see cref="DistanceUnit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DistanceUnitProperty = DependencyProperty.Register(
            "DistanceUnit",
            typeof(DistanceUnit),
            typeof(RadMap),
            new PropertyMetadata(DistanceUnit.Kilometer, new PropertyChangedCallback(DistanceUnitChanged)));

        /// <summary>
        /// Identifies the <see cref="GeoBounds"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GeoBoundsProperty = DependencyProperty.Register(
            "GeoBounds",
            typeof(LocationRect),
            typeof(RadMap),
            new PropertyMetadata(
                default(LocationRect),
                new PropertyChangedCallback(GeoBoundsChanged)));

        /// <summary>
        /// Identifies the <see cref="GeoBoundsNW"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GeoBoundsNWProperty = DependencyProperty.Register(
            "GeoBoundsNW",
            typeof(Location),
            typeof(RadMap),
            new PropertyMetadata(Location.Empty, new PropertyChangedCallback(GeoBoundsNWChanged)));

        /// <summary>
        /// Identifies the <see cref="GeoBoundsSE"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GeoBoundsSEProperty = DependencyProperty.Register(
            "GeoBoundsSE",
            typeof(Location),
            typeof(RadMap),
            new PropertyMetadata(Location.Empty, new PropertyChangedCallback(GeoBoundsNWChanged)));

        /// <summary>
        /// Identifies the <see cref="IsMouseWheelZoomEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMouseWheelZoomEnabledProperty = DependencyProperty.Register(
            "IsMouseWheelZoomEnabled",
            typeof(bool),
            typeof(RadMap),
            new PropertyMetadata(true, new PropertyChangedCallback(IsMouseWheelZoomEnabledChanged)));

        /// <summary>
        /// Identifies the <see cref="IsKeyboardNavigationEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsKeyboardNavigationEnabledProperty = DependencyProperty.Register(
            "IsKeyboardNavigationEnabled",
            typeof(bool),
            typeof(RadMap),
            new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="MaxZoomLevel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxZoomLevelProperty = DependencyProperty.Register(
            "MaxZoomLevel",
            typeof(int),
            typeof(RadMap),
            new PropertyMetadata(20, new PropertyChangedCallback(ZoomLevelRangeChanged)));

        /// <summary>
        /// Identifies the <see cref="MinZoomLevel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinZoomLevelProperty = DependencyProperty.Register(
            "MinZoomLevel",
            typeof(int),
            typeof(RadMap),
            new PropertyMetadata(1, new PropertyChangedCallback(ZoomLevelRangeChanged)));

        /// <summary>
        /// Identifies the <see cref="MiniMapExpanderVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MiniMapExpanderVisibilityProperty = DependencyProperty.Register(
            "MiniMapExpanderVisibility",
            typeof(Visibility),
            typeof(RadMap),
            new PropertyMetadata(
                Visibility.Visible,
                MiniMapExpanderVisibilityChanged));

        /// <summary>
        /// Identifies the <see cref="IsMiniMapExpanded"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMiniMapExpandedProperty = DependencyProperty.Register(
            "IsMiniMapExpanded",
            typeof(bool),
            typeof(RadMap),
            new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="MiniMapWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MiniMapWidthProperty = DependencyProperty.Register(
            "MiniMapWidth",
            typeof(double),
            typeof(RadMap),
            new PropertyMetadata(250d));

        /// <summary>
        /// Identifies the <see cref="MiniMapHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MiniMapHeightProperty = DependencyProperty.Register(
            "MiniMapHeight",
            typeof(double),
            typeof(RadMap),
            new PropertyMetadata(200d));

        /// <summary>
        /// Identifies the <see cref="MouseClickMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseClickModeProperty = DependencyProperty.Register(
            "MouseClickMode",
            typeof(MouseBehavior),
            typeof(RadMap),
            new PropertyMetadata(MouseBehavior.Center));

        /// <summary>
        /// Identifies the <see cref="MouseDoubleClickMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseDoubleClickModeProperty = DependencyProperty.Register(
            "MouseDoubleClickMode",
            typeof(MouseBehavior),
            typeof(RadMap),
            new PropertyMetadata(MouseBehavior.ZoomToPoint));

        /// <summary>
        /// Identifies the <see cref="MouseDragMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseDragModeProperty = DependencyProperty.Register(
            "MouseDragMode",
            typeof(MouseDragBehavior),
            typeof(RadMap),
            new PropertyMetadata(MouseDragBehavior.Drag));

        /// <summary>
        /// Identifies the <see cref="MouseSelectionMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseSelectionModeProperty = DependencyProperty.Register(
            "MouseSelectionMode",
            typeof(MouseSelectionMode),
            typeof(RadMap),
            new PropertyMetadata(MouseSelectionMode.ZoomIn));

        /// <summary>
        /// Identifies the <see cref="MouseShiftDragMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseShiftDragModeProperty = DependencyProperty.Register(
            "MouseShiftDragMode",
            typeof(MouseDragBehavior),
            typeof(RadMap),
            new PropertyMetadata(MouseDragBehavior.Select));

        /// <summary>
        /// Identifies the <see cref="MouseWheelMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseWheelModeProperty = DependencyProperty.Register(
            "MouseWheelMode",
            typeof(MouseWheelBehavior),
            typeof(RadMap),
            new PropertyMetadata(MouseWheelBehavior.ZoomToPoint));

        /// <summary>
        /// Identifies the <see cref="MouseWheelSensitivity"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseWheelSensitivityProperty = DependencyProperty.Register(
            "MouseWheelSensitivity",
            typeof(double),
            typeof(RadMap),
            new PropertyMetadata(1d));

        /// <summary>
        /// Identifies the <see cref="MouseLocationIndicatorVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseLocationIndicatorVisibilityProperty =
            DependencyProperty.Register(
                "MouseLocationIndicatorVisibility",
                typeof(Visibility),
                typeof(RadMap),
                new PropertyMetadata(
                    Visibility.Visible,
                    MouseLocationIndicatorVisibilityChanged));

        /// <summary>
        /// Identifies the <see cref="NavigationVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NavigationVisibilityProperty = DependencyProperty.Register(
            "NavigationVisibility",
            typeof(Visibility),
            typeof(RadMap),
            new PropertyMetadata(Visibility.Visible, new PropertyChangedCallback(NavigationVisibilityChanged)));

        /// <summary>
        /// Identifies the <see cref="ScaleVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScaleVisibilityProperty = DependencyProperty.Register(
            "ScaleVisibility",
            typeof(Visibility),
            typeof(RadMap),
            new PropertyMetadata(Visibility.Visible, new PropertyChangedCallback(ScaleVisibilityChanged)));

        /// <summary>
        /// Identifies the <see cref="ZoomBarDropDownHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomBarDropDownHeightProperty = DependencyProperty.Register(
            "ZoomBarDropDownHeight",
            typeof(double),
            typeof(RadMap),
            new PropertyMetadata(200d, new PropertyChangedCallback(ZoomBarDropDownHeightChanged)));

        /// <summary>
        /// Identifies the <see cref="ZoomBarVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomBarVisibilityProperty = DependencyProperty.Register(
            "ZoomBarVisibility",
            typeof(Visibility),
            typeof(RadMap),
            new PropertyMetadata(Visibility.Visible, new PropertyChangedCallback(ZoomBarVisibilityChanged)));

        /// <summary>
        /// Identifies the <see cref="ZoomBarPresetsVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomBarPresetsVisibilityProperty = DependencyProperty.Register(
            "ZoomBarPresetsVisibility",
            typeof(Visibility),
            typeof(RadMap),
            new PropertyMetadata(Visibility.Visible, new PropertyChangedCallback(ZoomBarPresetsVisibilityChanged)));

        /// <summary>
        /// Identifies the <see cref="ZoomLevel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelProperty = DependencyPropertyExtensions.Register(
            "ZoomLevel",
            typeof(int),
            typeof(RadMap),
            new PropertyMetadata(
                1,
                new PropertyChangedCallback(ZoomLevelChanged),
                new CoerceValueCallback(ZoomLevelCoerced)));

        /// <summary>
        /// Identifies the <see cref="UseDefaultLayout"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UseDefaultLayoutProperty =
            DependencyProperty.Register(
            "UseDefaultLayout",
            typeof(bool),
            typeof(RadMap),
            new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="UseSpringAnimations"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UseSpringAnimationsProperty =
            DependencyProperty.Register(
            "UseSpringAnimations",
            typeof(bool),
            typeof(RadMap),
            new PropertyMetadata(true, UseSpringAnimationsChangedHandler));

        /// <summary>
        /// Identifies the <see cref="SpringAnimationsMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SpringAnimationsModeProperty =
           DependencyProperty.Register(
           "SpringAnimationsMode",
           typeof(SpringAnimationsMode),
           typeof(RadMap),
           new PropertyMetadata(SpringAnimationsMode.All));

        /// <summary>
        /// The static instance of the MapMouseClick event.
        /// </summary>
        public static readonly RoutedEvent MapMouseClickEvent = EventManager.RegisterRoutedEvent(
            "MapMouseClick",
            RoutingStrategy.Bubble,
            typeof(MouseRoutedEventHandler),
            typeof(RadMap));

        /// <summary>
        /// The static instance of the MapMouseDoubleClick event.
        /// </summary>
        public static readonly RoutedEvent MapMouseDoubleClickEvent = EventManager.RegisterRoutedEvent(
            "MapMouseDoubleClick",
            RoutingStrategy.Bubble,
            typeof(MouseRoutedEventHandler),
            typeof(RadMap));

        /// <summary>
        /// The static instance of the PanningFinished event.
        /// </summary>
        public static readonly RoutedEvent PanningFinishedEvent = EventManager.RegisterRoutedEvent(
            "PanningFinished",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(RadMap));

        /// <summary>
        /// The static instance of the ZoomingFinished event.
        /// </summary>
        public static readonly RoutedEvent ZoomingFinishedEvent = EventManager.RegisterRoutedEvent(
            "ZoomingFinished",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(RadMap));
        #endregion

        /// <summary>
        /// Internal mirror of ZoomLevel with the same coercion. The two change callbacks copy each
        /// value into the other while the internalZoomLevelChanged flag is set, so one set updates
        /// both properties without bouncing back and forth.
        /// </summary>
        internal static readonly DependencyProperty InternalZoomLevelProperty = DependencyPropertyExtensions.Register(
            "InternalZoomLevel",
            typeof(int),
            typeof(RadMap),
            new PropertyMetadata(
                1,
                new PropertyChangedCallback(InternalZoomLevelChanged),
                new CoerceValueCallback(ZoomLevelCoerced)));

        #region Private fields

        /// <summary>
        /// Names of the template parts fetched with GetTemplateChild. A lookup yields null when the
        /// template lacks the part or the part has another type.
        /// </summary>
        private const string LayoutRootPartName = "PART_LayoutRoot";
        private const string MasterImagePartName = "PART_MasterImage";
        private const string MapNavigationPartName = "PART_MapNavigation";
        private const string MapZoomBarPartName = "PART_MapZoomBar";
        private const string MapScalePartName = "PART_MapScale";
        private const string MapMouseLocationIndicatorPartName = "PART_MapMouseLocationIndicator";
        private const string MapCommandBarPartName = "PART_MapCommandBar";
        private const string MiniMapPartName = "PART_MiniMap";
        private const string MiniMapExpanderPartName = "PART_MiniMapExpander";
        private const string TileLayerPartName = "PART_TileLayer";
        private const string TilesVisualizationLayerPartName = "PART_TilesVisualizationLayer";
        private const string MouseControlPartName = "PART_MouseControl";
        private const string DefaultLayoutDecoratorPartName = "PART_DefaultLayoutDecorator";
        private const string DefaultLayoutInnerDecoratorPartName = "PART_DefaultLayoutInnerDecorator";
        /// <summary>
        /// Key for the read-only Providers property. Only the constructor writes through it, so one
        /// collection instance serves the map for its whole life.
        /// </summary>
        private static readonly DependencyPropertyKey ProvidersPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "Providers", typeof(MapProviderCollection), typeof(RadMap), new PropertyMetadata());
        /// <summary>
        /// Re-entrancy flag shared by ZoomLevelChanged and InternalZoomLevelChanged. While it is
        /// true, neither callback copies its value into the other property.
        /// </summary>
        private bool internalZoomLevelChanged = false;
        /// <summary>
        /// Set by Initialize, and true only after a run in which the template was applied and the
        /// major provider's spatial reference was received. AfterResize skips layer remeasuring
        /// while it is false.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// Backing field of SpatialReference. It stays null until the property is first read or the
        /// major provider reports its reference. Members that read the field directly rather than
        /// the property see null before that point.
        /// </summary>
        private ISpatialReference spatialReference;
        /// <summary>
        /// Logical top-left of the viewport, already snapped to whole surface pixels at the current
        /// zoom. It is written only through the LogicalOrigin setter.
        /// </summary>
        private Point logicalOrigin;
        /// <summary>
        /// Pixel width of the whole map surface at the current zoom, set by SetZoom as tile width
        /// times 2^zoom. For example, 256-pixel tiles at zoom 3 give 2048.
        /// </summary>
        private double viewportPixelWidth;
        /// <summary>
        /// Share of the logical surface covered by the control's width: ActualWidth divided by
        /// viewportPixelWidth, so a 1024-pixel control on a 2048-pixel surface gives 0.5. The image
        /// event handlers compare it with the image's ViewportWidth to detect zooming.
        /// </summary>
        private double viewportWidth;
        /// <summary>
        /// Built by Resize from the geographic coordinates of the control's top-left and
        /// bottom-right pixels. It backs GeographicalBounds and IsVisible.
        /// </summary>
        private Rect coordinateRectangle;
        /// <summary>
        /// The same visible area as a LocationRect, with corners validated by the provider. It
        /// backs the LocationRect property and the GeoBounds clamping in CalculateMapCenter.
        /// </summary>
        private LocationRect locationRectangle;
        /// <summary>
        /// Set by SetGeoCenter on each effective center change and cleared at the next finished
        /// motion of the master image, which is when PanningFinished is raised.
        /// </summary>
        private bool panningStarted;
        /// <summary>
        /// Set when the major provider supplies a non-null spatial reference. Together with
        /// templateApplied, it gates InitializeCompleted, IsInitialized and the switch to spring
        /// animations.
        /// </summary>
        private bool spatialReferenceInitialized;
        /// <summary>
        /// Table of surface sizes per zoom level, filled by MajorProviderSpatialReferenceChanged;
        /// index i-1 holds zoom level i. It is null until then.
        /// </summary>
        private Size[] sufaceTotalSize;
        /// <summary>
        /// Set at the end of OnApplyTemplate and not cleared anywhere in this class.
        /// </summary>
        private bool templateApplied;
        /// <summary>
        /// Keeps OnGeoBoundsChanged from re-entering itself through its own Center set. That set's
        /// change callback calls Resize, which calls OnGeoBoundsChanged again.
        /// </summary>
        private bool recursiveSetCenter = false;
        /// <summary>
        /// Guards the write-back into GeoBoundsNW and GeoBoundsSE. Changes to those properties
        /// rebuild GeoBounds, which leads back into OnGeoBoundsChanged.
        /// </summary>
        private bool recursiveSetGeoBounds = false;
        /// <summary>
        /// Cache for the master image template part. OnApplyTemplate clears it so that a new
        /// template's image is looked up again.
        /// </summary>
        private MultiScaleImage masterImage;
        #endregion

        #region Constructors
        // Static constructor is called at most one time, before any
        // instance constructor is invoked or member is accessed.
        /// <summary>
        /// Static class initializer.
        /// </summary>
        [System.ComponentModel.Description("Static class initializer.")]
        static RadMap()
        {
            // Points the default style key at this type so that the style defined for RadMap
            // supplies the control template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadMap), new FrameworkPropertyMetadata(typeof(RadMap)));
            // The public field has no initializer and gets its value here from the key. Static
            // field initializers run before the static constructor body, so the key already
            // exists.
            ProvidersProperty = ProvidersPropertyKey.DependencyProperty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadMap"/> class.
        /// </summary>
        public RadMap()
        {
            TelerikLicense.Verify(this);
            // A fresh collection is created per instance, and its handler is attached before the
            // collection is stored. Any provider added later, including through the Provider
            // setter, therefore goes through ProvidersCollectionChanged.
            MapProviderCollection mapCollection = new MapProviderCollection();
            mapCollection.CollectionChanged += this.ProvidersCollectionChanged;
            this.SetValue(ProvidersPropertyKey, mapCollection);

            // Default pinch sensitivity; this class only stores the value.
            this.PinchManipulationSensitivity = 0.83;
            // Shared zooming flags. ZoomLevelChanged and MSImage_ViewportChanged set them, and
            // MSImage_MotionFinished clears them and raises ZoomingFinished.
            this.ZoomingStarted = new ZoomingState();

            // Every size change recomputes the viewport width and the visible bounds. Loaded only
            // attaches the keyboard handler.
            this.SizeChanged += RadMapSizeChanged;
            this.Loaded += RadMapLoaded;

            // The navigation control's center button raises a routed event that bubbles to the
            // map, whose handler toggles the default layout parts.
            this.AddHandler(MapNavigation.CenterButtonClickEvent, new RoutedEventHandler(MapNavigationCenterButtonClick));
        }
        #endregion

        #region Public events

		/// <summary>
		/// Event raised when the initialization of <see cref="RadMap"/> is completed.
		/// </summary>
        public event EventHandler InitializeCompleted;

        /// <summary>
        /// Occurs when the value of the <see cref="Center"/> property changes.
        /// </summary>
        public event EventHandler CenterChanged;

        /// <summary>
        /// Occurs when the value of the <see cref="Center"/> property is about to change.
        /// </summary>
        public event EventHandler<PropertyChangingEventArgs> CenterChanging;

        /// <summary>
        /// Occcurs when the selection rectangle is completed.
        /// </summary>
        public event EventHandler<SelectionRectangleChangedEventArgs> SelectionRectangleChanged;

        /// <summary>
        /// Occurs when the value of the <see cref="ZoomLevel"/> property changes.
        /// </summary>
        public event EventHandler ZoomChanged;

        /// <summary>
        /// Occurs when the value of the <see cref="ZoomLevel"/> property is about to change.
        /// </summary>
        public event EventHandler<PropertyChangingEventArgs> ZoomChanging;

        /// <summary>
        /// Occurs when the map is clicked by the mouse.
        /// </summary>
        public event MouseRoutedEventHandler MapMouseClick
        {
            // Handlers are stored in the routed event system instead of a delegate field, so
            // OnMouseClick reaches them through RaiseEvent.
            add { this.AddHandler(MapMouseClickEvent, value); }
            remove { this.RemoveHandler(MapMouseClickEvent, value); }
        }

        /// <summary>
        /// Occures when the map is double-clicked by the mouse.
        /// </summary>
        public event MouseRoutedEventHandler MapMouseDoubleClick
        {
            // Same arrangement for double clicks; OnMouseDoubleClick raises this event after
            // running the double-click action.
            add { this.AddHandler(MapMouseDoubleClickEvent, value); }
            remove { this.RemoveHandler(MapMouseDoubleClickEvent, value); }
        }

        /// <summary>
        /// Occurs when the panning operation has been completed.
        /// </summary>
        public event RoutedEventHandler PanningFinished
        {
            // Raised from MSImage_MotionFinished when a pan flagged by SetGeoCenter has finished
            // moving.
            add { this.AddHandler(PanningFinishedEvent, value); }
            remove { this.RemoveHandler(PanningFinishedEvent, value); }
        }
            
        /// <summary>
        /// Occurs when the zooming operation has been completed.
        /// </summary>
        public event RoutedEventHandler ZoomingFinished
        {
            // Raised from MSImage_MotionFinished once the image's viewport width has reached the
            // target width of an active zoom.
            add { this.AddHandler(ZoomingFinishedEvent, value); }
            remove { this.RemoveHandler(ZoomingFinishedEvent, value); }
        }
        #endregion

        #region Internal events
        /// <summary>
        /// Raised at the end of ProvidersCollectionChanged after any change that leaves a major
        /// provider in place, with the property name "Provider".
        /// </summary>
        internal event EventHandler<PropertyChangedEventArgs> MapProviderChanged;
        #endregion

        #region Public properties

#pragma warning disable 1591
        /// <summary>
        /// Obsolete and only stored; nothing in this class reads it.
        /// </summary>
        [Obsolete("The AllowedCommands is obsolete. Use Commands property of the corresponding map provider and IsAllowed property of the desired command to control command availability.")]    
        public string AllowedCommands { get; set; }

        /// <summary>
        /// Gets or sets the center geographic location of the map. Typically this value defines the center geographic location of the visible map region.
        /// This is a dependency property.
        /// </summary>
        public Location Center
        {
            get
            {
                return (Location)this.GetValue(CenterProperty);
            }

            set
            {
                // The value passes through CenterCoerced, so the stored center can differ from the
                // assigned one when GeoBounds or projection limits apply.
                this.SetValue(CenterProperty, value);
            }
        }

        /// <summary>
        /// Gets information about the visible geographical bounds.
        /// </summary>
        public Rect GeographicalBounds
        {
            // Refreshed only by Resize. Before the first Resize it holds the default zero
            // rectangle.
            get { return this.coordinateRectangle; }
        }

        /// <summary>
        /// Gets a value indicating whether the initialization of the map is fully completed.
        /// </summary>
        public bool IsInitialized
        {
            // Hides the base element's IsInitialized. The map code checks this field before
            // remeasuring layers.
            get { return this.isInitialized; }
        }

        /// <summary>
        /// Gets information about the visible geographical bounds.
        /// </summary>
        public LocationRect LocationRect
        {
            // Refreshed only by Resize, which also points its MapControl at this map.
            get { return this.locationRectangle; }
        }        

        /// <summary>
        /// Gets or sets the sensitivity of the pinch manipulation of the map.
        /// </summary>
        public double PinchManipulationSensitivity { get; set; }

        /// <summary>
        /// Gets or sets the major map provider. This is a dependency property.
        /// </summary>
        public MapProviderBase Provider
        {
            // The getter ignores the stored dependency value and returns the first entry of
            // Providers, or null when the collection is empty. Adding a provider straight to
            // Providers therefore changes Provider as well.
            get
            {
                if (this.Providers.Count > 0)
                {
                    return this.Providers[0];
                }

                return null;
            }

            set
            {
                // Setting goes through ProviderChanged, which removes the old value from Providers
                // and inserts the new one at index 0.
                this.SetValue(ProviderProperty, value);
            }
        }

        /// <summary>
        /// Gets a read-only collection of <see cref="MapProviderBase"/> objects, that are used to compose the map. This is a dependency property.
        /// </summary>
        public MapProviderCollection Providers
        {
            get
            {
                return (MapProviderCollection)this.GetValue(ProvidersProperty);
            }
        }

        /// <summary>
        /// Gets or sets the spatial reference used for geographic calculations by the RadMap control. 
        /// Default is <see cref="MercatorProjection">Mercator Projection</see>.
        ///</summary>
        public ISpatialReference SpatialReference
        {
            get
            {
                // With no reference yet, a Mercator projection is created on first read and kept.
                if (this.spatialReference == null)
                {
                    this.spatialReference = new MercatorProjection();
                }

                return this.spatialReference;
            }

            set
            {
                // Layers are remeasured only when an existing reference is replaced by one of a
                // different runtime type. Setting from null, setting null, or setting another
                // instance of the same type only stores the value.
                bool invalidateMeasure = this.spatialReference != null && value != null && !this.spatialReference.GetType().Equals(value.GetType());
                this.spatialReference = value;
                if (invalidateMeasure)
                {
                    this.InvalidateLayersMeasure();
                }
            }
        }

        /// <summary>
        /// Gets or sets the zoom level of the map. Typically this corresponds to the number of visible tiles for the current state of the map. 
        /// This is a dependency property.
        /// </summary>
        public int ZoomLevel
        {
            get
            {
                return (int)this.GetValue(ZoomLevelProperty);
            }

            set
            {
                // The value passes ZoomLevelCoerced, so an out-of-range level is stored clamped
                // and ZoomLevelChanged sees the clamped value.
                this.SetValue(ZoomLevelProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the current distance unit used for geographic calculations. 
        /// This is a dependency property.
        /// </summary>
        public DistanceUnit DistanceUnit
        {
            get
            {
                return (DistanceUnit)this.GetValue(DistanceUnitProperty);
            }

            set
            {
                this.SetValue(DistanceUnitProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the geographic bounds that restricts the map dragging, zooming and centering. 
        /// This is a dependency property.
        /// </summary>
        public LocationRect GeoBounds
        {
            get
            {
                return (LocationRect)this.GetValue(GeoBoundsProperty);
            }

            set
            {
                // A new GeoBounds re-clamps the center and mirrors its corners into GeoBoundsNW
                // and GeoBoundsSE through GeoBoundsChanged.
                this.SetValue(GeoBoundsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the northwest point of the geopgraphic bounds that restricts the map dragging, zooming and centering. 
        /// This is a dependency property.
        /// </summary>
        public Location GeoBoundsNW
        {
            get
            {
                return (Location)this.GetValue(GeoBoundsNWProperty);
            }

            set
            {
                this.SetValue(GeoBoundsNWProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the southesat point of the geopgraphic bounds that restricts the map dragging, zooming and centering. 
        /// This is a dependency property.
        /// </summary>
        public Location GeoBoundsSE
        {
            get
            {
                return (Location)this.GetValue(GeoBoundsSEProperty);
            }

            set
            {
                this.SetValue(GeoBoundsSEProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value determining whether the zooming through the mouse wheel is enabled.
        /// </summary>
        [Obsolete("The IsMouseWheelZoomEnabled property is obsolete. Use the MouseWheelMode property instead.")]
        public bool IsMouseWheelZoomEnabled
        {
            get
            {
                // Returns the stored flag only. Setting MouseWheelMode directly does not update
                // this value.
                return (bool)this.GetValue(IsMouseWheelZoomEnabledProperty);
            }

            set
            {
                this.SetValue(IsMouseWheelZoomEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the mouse wheel behavior.
        /// </summary>
        public MouseWheelBehavior MouseWheelMode
        {
            get
            {
                return (MouseWheelBehavior)this.GetValue(MouseWheelModeProperty);
            }

            set
            {
                this.SetValue(MouseWheelModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the precision of the zoom when the mouse wheel is used. 
        /// The precision is a multiplier on how long the mouse wheel needs to be scrolled in order to progress to the next zoom level.
        /// </summary>
        public double MouseWheelSensitivity
        {
            get 
            { 
                return (double)this.GetValue(MouseWheelSensitivityProperty); 
            }    

            set 
            {
                this.SetValue(MouseWheelSensitivityProperty, value);
            }            
        }

        /// <summary>
        /// Gets or sets a value determining whether the navigation is with the keyboard depresses are allowed.
        /// </summary>
        public bool IsKeyboardNavigationEnabled
        {
            get
            {
                return (bool)this.GetValue(IsKeyboardNavigationEnabledProperty);
            }

            set
            {
                this.SetValue(IsKeyboardNavigationEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the map command bar. 
        /// This is a dependency property.
        /// </summary>
        public Visibility CommandBarVisibility
        {
            get
            {
                return (Visibility)this.GetValue(CommandBarVisibilityProperty);
            }

            set
            {
                this.SetValue(CommandBarVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets a reference to the zoom bar component of the map.
        /// </summary>
        public MapZoomBar MapZoomBar
        {
            get
            {
                // Fetched from the template on every access and null before the template is
                // applied.
                return this.GetTemplateChild(MapZoomBarPartName) as MapZoomBar;
            }
        }

        /// <summary>
        /// Gets or sets the maximum zoom level from the range of allowed values.
        /// This is a dependency property.
        /// </summary>
        public int MaxZoomLevel
        {
            get
            {
                return (int)this.GetValue(MaxZoomLevelProperty);
            }

            set
            {
                // Changing either end of the range resizes the layer canvases and runs the zoom
                // bar through an init cycle in ZoomLevelRangeChanged.
                this.SetValue(MaxZoomLevelProperty, value);
            }
        }
        
        /// <summary>
        /// Gets or sets the minimum zoom level from the range of allowed values.
        /// This is a dependency property.
        /// </summary>
        public int MinZoomLevel
        {
            get
            {
                return (int)this.GetValue(MinZoomLevelProperty);
            }

            set
            {
                this.SetValue(MinZoomLevelProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the mini map expander. 
        /// This is a dependency property.
        /// </summary>
        public Visibility MiniMapExpanderVisibility
        {
            get
            {
                return (Visibility)this.GetValue(MiniMapExpanderVisibilityProperty);
            }

            set
            {
                this.SetValue(MiniMapExpanderVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the IsExpanded property of the mini map expander. 
        /// This is a dependency property.
        /// </summary>
        public bool IsMiniMapExpanded
        {
            get
            {
                return (bool)this.GetValue(IsMiniMapExpandedProperty);
            }

            set
            {
                this.SetValue(IsMiniMapExpandedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the width of the mini map expanded.
        /// This is a dependency property.
        /// </summary>
        public double MiniMapWidth
        {
            get
            {
                return (double)this.GetValue(MiniMapWidthProperty);
            }

            set
            {
                this.SetValue(MiniMapWidthProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the height of the mini map expanded.
        /// This is a dependency property.
        /// </summary>
        public double MiniMapHeight
        {
            get
            {
                return (double)this.GetValue(MiniMapHeightProperty);
            }

            set
            {
                this.SetValue(MiniMapHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the mouse location indicator.
        /// This is a dependency property.
        /// </summary>
        public Visibility MouseLocationIndicatorVisibility
        {
            get
            {
                return (Visibility)this.GetValue(MouseLocationIndicatorVisibilityProperty);
            }

            set
            {
                this.SetValue(MouseLocationIndicatorVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the map navigation components.
        /// This is a dependency property.
        /// </summary>
        public Visibility NavigationVisibility
        {
            get
            {
                return (Visibility)this.GetValue(NavigationVisibilityProperty);
            }

            set
            {
                this.SetValue(NavigationVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the drop down height of the zoom bar.
        /// This is a dependency property.
        /// </summary>
        public double ZoomBarDropDownHeight
        {
            get
            {
                return (double)this.GetValue(ZoomBarDropDownHeightProperty);
            }

            set
            {
                this.SetValue(ZoomBarDropDownHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the map zoom bar.
        /// This is a dependency property.
        /// </summary>
        public Visibility ZoomBarVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ZoomBarVisibilityProperty);
            }

            set
            {
                this.SetValue(ZoomBarVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the zoom buttons in the map zoom bar.
        /// This is a dependency property.
        /// </summary>
        public Visibility ZoomBarPresetsVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ZoomBarPresetsVisibilityProperty);
            }

            set
            {
                this.SetValue(ZoomBarPresetsVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the presets settings used in the map zoom bar.
        /// </summary>
        [Obsolete("The ZoomBarPresetsSettings property is obsolete. Use Command.Text property for the correspondent zoom level command in the RadMap.MapZoomBar.Commands collection.")]
        public MapZoomBarPresetsSettings ZoomBarPresetsSettings { get; set; }

        /// <summary>
        /// Gets or sets the visibility of the map scale.
        /// This is a dependency property.
        /// </summary>
        public Visibility ScaleVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ScaleVisibilityProperty);
            }

            set
            {
                this.SetValue(ScaleVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the mouse behavior on mouse click.
        /// This is a dependency property.
        /// </summary>
        public MouseBehavior MouseClickMode
        {
            get
            {
                return (MouseBehavior)this.GetValue(MouseClickModeProperty);
            }

            set
            {
                this.SetValue(MouseClickModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the mouse behavior on mouse click.
        /// This is a dependency property.
        /// </summary>
        public MouseBehavior MouseDoubleClickMode
        {
            get
            {
                return (MouseBehavior)this.GetValue(MouseDoubleClickModeProperty);
            }

            set
            {
                this.SetValue(MouseDoubleClickModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the mouse behavior on mouse drag.
        /// This is a dependency property.
        /// </summary>
        public MouseDragBehavior MouseDragMode
        {
            get
            {
                return (MouseDragBehavior)this.GetValue(MouseDragModeProperty);
            }

            set
            {
                this.SetValue(MouseDragModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the mouse behavior on mouse drag.
        /// This is a dependency property.
        /// </summary>
        public MouseSelectionMode MouseSelectionMode
        {
            get
            {
                return (MouseSelectionMode)this.GetValue(MouseSelectionModeProperty);
            }

            set
            {
                this.SetValue(MouseSelectionModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the mouse behavior on mouse drag.
        /// This is a dependency property.
        /// </summary>
        public MouseDragBehavior MouseShiftDragMode
        {
            get
            {
                return (MouseDragBehavior)this.GetValue(MouseShiftDragModeProperty);
            }

            set
            {
                this.SetValue(MouseShiftDragModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use default layout of the map.
        /// This is a dependency property.
        /// </summary>
        public bool UseDefaultLayout
        {
            get
            {
                return (bool)this.GetValue(UseDefaultLayoutProperty);
            }

            set
            {
                this.SetValue(UseDefaultLayoutProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the spring animations are used in map operations related with position changes.
        /// This is a dependency property.
        /// </summary>
        /// <remarks>
        /// Setting this property to true always uses the spring animations. 
        /// Setting this property to false always uses linear animation.
        /// </remarks>
        public bool UseSpringAnimations
        {
            get
            {
                return (bool)GetValue(UseSpringAnimationsProperty);
            }

            set
            {
                SetValue(UseSpringAnimationsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating when to use the spring animations.
        /// This is a dependency property.
        /// </summary>
        /// <remarks>
        /// This property only applies when UseSpringAnimations property is true.
        /// </remarks>
        public SpringAnimationsMode SpringAnimationsMode
        {
            get
            {
                return (SpringAnimationsMode)GetValue(SpringAnimationsModeProperty);
            }

            set
            {
                SetValue(SpringAnimationsModeProperty, value);
            }
        }
        #endregion

        #region Internal properties
        /// <summary>
        /// Ratio of height to width of the visible map, used to derive the logical view height from
        /// its logical width.
        /// </summary>
        internal double AspectRatio
        {
            get
            {
                if (this.MasterImage != null)
                {
                    double aspectRatioMaster = this.MasterImage.ActualHeight / this.MasterImage.ActualWidth;
                    // A 0-by-0 image gives 0/0, which is NaN, so the control's own ratio is used
                    // instead. A zero width with a nonzero height gives infinity, which is
                    // returned as is.
                    if (double.IsNaN(aspectRatioMaster))
                    {
                        aspectRatioMaster = this.ActualHeight / this.ActualWidth;
                    }
                    return aspectRatioMaster;
                }

                // Without a template image the view is treated as square.
                return 1;
            }
        }

        internal Grid LayoutRoot
        {
            get
            {
                return this.GetTemplateChild(LayoutRootPartName) as Grid;
            }
        }

        /// <summary>
        /// Setting this moves the whole view; UpdateLogicalOrigin is its normal writer.
        /// </summary>
        internal Point LogicalOrigin
        {
            get
            {
                return this.logicalOrigin;
            }
            set
            {
                // The origin is snapped to whole surface pixels. On a 2048-pixel surface, an X of
                // 0.12345 becomes round(252.8256)/2048 = 253/2048 ≈ 0.12354. This needs
                // viewportPixelWidth for the current zoom, which is why SetZoom sets it before
                // updating the origin.
                Point logicalOrigin = value;
                double viewportWidth = this.viewportPixelWidth;
                if (viewportWidth > 0 && this.Provider != null)
                {
                    logicalOrigin = new Point(
                        Math.Round(logicalOrigin.X * viewportWidth) / viewportWidth,
                        Math.Round(logicalOrigin.Y * viewportWidth) / viewportWidth);
                }

                // The image and the tiles layer receive the same snapped origin. The tiles layer
                // gets null for the width, so only its origin changes.
                if (this.MasterImage != null && this.TilesLayer != null)
                {
                    this.MasterImage.ViewportOrigin = logicalOrigin;
                    this.TilesLayer.MasterViewportChanged(null, logicalOrigin);
                }

                this.logicalOrigin = logicalOrigin;
            }
        }
        internal MapCommandBar MapCommandBar
        {
            get
            {
                return this.GetTemplateChild(MapCommandBarPartName) as MapCommandBar;
            }
        }

        internal MapMouseLocationIndicator MapMouseLocationIndicator
        {
            get
            {
                return this.GetTemplateChild(MapMouseLocationIndicatorPartName) as MapMouseLocationIndicator;
            }
        }

        internal MapNavigation MapNavigation
        {
            get
            {
                return this.GetTemplateChild(MapNavigationPartName) as MapNavigation;
            }
        }

        internal MapScale MapScale
        {
            get
            {
                return this.GetTemplateChild(MapScalePartName) as MapScale;
            }
        }

        internal MiniMap MiniMap
        {
            get
            {
                return this.GetTemplateChild(MiniMapPartName) as MiniMap;
            }
        }

        internal RadExpander MiniMapExpander
        {
            get
            {
                return this.GetTemplateChild(MiniMapExpanderPartName) as RadExpander;
            }
        }

        internal Size MapViewLogicalSize
        {
            get
            {
                // Logical size of the view: the width is viewportWidth and the height follows from
                // the aspect ratio. For example, 0.5 wide at a ratio of 0.75 gives 0.375 high.
                return new Size(this.viewportWidth, this.viewportWidth * this.AspectRatio);
            }
        }

        internal Size MapViewPixelSize
        {
            get
            {
                if (this.MasterImage != null)
                {
                    Size size = new Size(this.MasterImage.ActualWidth, this.MasterImage.ActualHeight);
                    // An image that has not been laid out yet reports a zero size, so the
                    // control's own size is used instead.
                    if (size.Width == 0 || size.Height == 0)
                    {
                        size = new Size(this.ActualWidth, this.ActualHeight);
                    }

                    return size;
                }

                return new Size(this.ActualWidth, this.ActualHeight);
            }
        }

        internal MultiScaleImage MasterImage
        {
            get
            {
                // Looked up once and cached until OnApplyTemplate clears the field.
                if (this.masterImage == null)
                {
                    this.masterImage = this.GetTemplateChild(MasterImagePartName) as MultiScaleImage;
                }

                return this.masterImage;
            }
        }

        /// <summary>
        /// Unlike MasterImage, this part is looked up again on every access.
        /// </summary>
        internal TilesVisualizationLayer TilesLayer
        {
            get
            {
                return this.GetTemplateChild(TilesVisualizationLayerPartName) as TilesVisualizationLayer;
            }
        }

        /// <summary>
        /// Set to true by the OnMouseDoubleClick override before the double-click action runs.
        /// </summary>
        internal bool IsDoubleClicked
        {
            get;
            set;
        }

        /// <summary>
        /// Per-zoom surface sizes built when the major provider's spatial reference arrives; null
        /// before that.
        /// </summary>
        internal Size[] SurfaceTotalSize
        {
            get
            {
                return this.sufaceTotalSize;
            }
        }

        /// <summary>
        /// Logical point of the last zoom or recenter. ZoomToPoint sets it to the point under the
        /// pointer, and UpdateLogicalOrigin overwrites it with the logical center.
        /// </summary>
        internal Point ZoomPoint
        {
            get;
            set;
        }

        /// <summary>
        /// Created once in the constructor; afterwards only the instance's flags change.
        /// </summary>
        internal ZoomingState ZoomingStarted
        {
            get;
            private set;
        }

        /// <summary>
        /// Fetched from the template on each access. OnMouseDrag and RadMap_KeyDown use it without
        /// a null test, so they rely on the part being present.
        /// </summary>
        private MouseControl MouseControl
        {
            get
            {
                return this.GetTemplateChild(MouseControlPartName) as MouseControl;
            }
        }

        private Border DefaultLayoutDecorator
        {
            get
            {
                return this.GetTemplateChild(DefaultLayoutDecoratorPartName) as Border;
            }
        }

        private Border DefaultLayoutInnerDecorator
        {
            get
            {
                return this.GetTemplateChild(DefaultLayoutInnerDecoratorPartName) as Border;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Dispose the map control and all related child items.
        /// </summary>
        public void Dispose()
        {
            // Detaches each template part that is present by clearing its MapControl. The mini map
            // is disposed before it is detached.
            if (this.MapNavigation != null)
            {
                this.MapNavigation.MapControl = null;
            }

            if (this.MapZoomBar != null)
            {
                this.MapZoomBar.MapControl = null;
            }

            if (this.MapScale != null)
            {
                this.MapScale.MapControl = null;
            }

            if (this.MiniMap != null)
            {
                this.MiniMap.Dispose();
                this.MiniMap.MapControl = null;
            }

            if (this.MapMouseLocationIndicator != null)
            {
                this.MapMouseLocationIndicator.MapControl = null;
            }

            if (this.MapCommandBar != null)
            {
                this.MapCommandBar.MapControl = null;
            }

            if (this.MouseControl != null)
            {
                this.MouseControl.MapControl = null;
            }

            // Only a file-based cache of the major provider's current source is disposed here;
            // other providers' caches are not touched.
            if (this.Provider != null && this.Provider.CurrentSource != null && this.Provider.CurrentSource.CacheStorage != null)
            {
                var fileCache = this.Provider.CurrentSource.CacheStorage as FileCacheBase;
                if (fileCache != null)
                {
                    fileCache.Dispose();
                }
            }

            if (this.TilesLayer != null)
            {
                this.TilesLayer.MapControl = null;
            }

            // Only MapLayer items get Dispose; any other items are simply removed when Items is
            // cleared afterwards.
            foreach (object item in this.Items)
            {
                MapLayer layer = item as MapLayer;
                if (layer != null)
                {
                    layer.Dispose();
                }
            }

            this.Items.Clear();

            // Providers that implement IDisposable are disposed, and then the collection is
            // emptied.
            foreach (object item in this.Providers)
            {
                IDisposable disposable = item as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            IListExtensions.RemoveAll(this.Providers);
        }

		/// <summary>
		/// Returns a value indicating whether the specified location is within the geographic bounds.
		/// </summary>
		/// <param name="location">A <see cref="Location"/> value to evaluate.</param>
		public bool IsVisible(Location location)
        {
            // Tests against the rectangle from the last Resize, so the result reflects the view as
            // of the last Center, zoom or size change.
            return this.coordinateRectangle.Contains((Point)location);
        }

        /// <summary>
        /// Called when the <see cref="ControlTemplate"/> for this component is initialized.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The cached image belongs to the previous template, so it is dropped and looked up
            // again.
            this.masterImage = null;
            if (this.MasterImage != null)
            {
                // The placeholder source takes its tile size from the major provider's tiled
                // source. With no provider or no current source, a default-sized placeholder is
                // used; a source that is not tiled leaves the image source unchanged.
                if (this.Provider != null && this.Provider.CurrentSource != null)
                {
                    var tiledMapSource = this.Provider.CurrentSource as TiledMapSource;
                    if (tiledMapSource != null)
                    {
                        this.MasterImage.Source = new EmptyTileMapSource(tiledMapSource.TileWidth, tiledMapSource.TileHeight);
                    }
                }
                else
                {
                    this.MasterImage.Source = new EmptyTileMapSource();
                }

                // Springs start off and are switched on by MSImage_MotionFinished once the map is
                // fully initialized, so the first placement is not animated.
                this.MasterImage.UseSprings = false;
                // The spring mode binding and the event hookups are made again for each new image
                // part.
                this.SetupAnimationModeBinding();
                
                this.SetupMultiscaleImageEvents(false);
            }

            if (this.TilesLayer != null)
            {
                // Each provider gets a presenter at its own index, so presenter order follows
                // Providers, with the major provider at 0.
                this.TilesLayer.MapControl = this;
                if (this.Providers.Count > 0)
                {
                    for (int providerIndex = 0; providerIndex < this.Providers.Count; providerIndex++)
                    {
                        MapProviderBase provider = this.Providers[providerIndex];
                        this.TilesLayer.AddPresenter(provider, providerIndex);
                    }
                }

                if (this.Provider != null && this.Provider.TilePresenter != null)
                {
                    // Removing before adding keeps a single subscription when the template is
                    // applied more than once.
                    this.Provider.TilePresenter.MapSourceChanged -= this.MasterTilePresenter_MapSourceChanged;
                    this.Provider.TilePresenter.MapSourceChanged += this.MasterTilePresenter_MapSourceChanged;
                }
            }

            if (this.MouseControl != null)
            {
                this.MouseControl.MapControl = this;
            }

            // Initialize runs here and again when the spatial reference arrives; whichever of the
            // two comes second completes initialization.
            this.templateApplied = true;
            this.Initialize();
        }

        /// <summary>
        /// Gets the geographic size of an item.
        /// </summary>
        /// <param name="basePoint">The geographic point of referrence.</param>
        /// <param name="pixelSize">The size in pixels.</param>
        /// <returns>The geographic size of the specified item.</returns>
        public Size GetGeoSize(Location basePoint, Size pixelSize)
        {
            // Returns an empty size when there is no provider or when either pixel dimension is
            // zero or negative.
            Size latlongSize = new Size();
            MapProviderBase provider = this.Provider;
            if (provider != null && pixelSize.Width > 0 && pixelSize.Height > 0)
            {
                basePoint = provider.GetValidatedGeoPoint(basePoint);
                Point logicalBasePoint = this.SpatialReference.GeographicToLogical(basePoint);

                // The surface is taken as 256 * 2^zoom pixels wide. At zoom 2 that is 1024, so a
                // 256-pixel width adds 0.25 to the logical X.
                double realPixelWidth = Math.Pow(2.0d, this.ZoomLevel + 8);
                Point logicalPoint = new Point(
                    logicalBasePoint.X + (pixelSize.Width / realPixelWidth),
                    logicalBasePoint.Y + (pixelSize.Height / realPixelWidth));
                Location tempLocation = this.SpatialReference.LogicalToGeographic(logicalPoint);
                tempLocation = provider.GetValidatedGeoPoint(tempLocation);
                // Width grows eastward and height southward, so both come out positive for a
                // normal offset. Both points are validated by the provider before subtracting.
                latlongSize.Width = tempLocation.Longitude - basePoint.Longitude;
                latlongSize.Height = basePoint.Latitude - tempLocation.Latitude;
            }

            return latlongSize;
        }

        /// <summary>
        /// Gets the geographic size of an item.
        /// </summary>
        /// <param name="basePoint">The geographic point of referrence.</param>
        /// <param name="width">The width in geographic dimention.</param>
        /// <param name="height">The height in geographic dimention.</param>
        /// <returns>The geographic size of the specified item.</returns>
        public Size GetLatitudeLongitudeSize(Location basePoint, double width, double height)
        {
            // Inputs are in the current distance unit, and miles are converted to kilometres
            // first: 10 miles becomes 16.09344.
            if (this.DistanceUnit == DistanceUnit.Mile)
            {
                width *= 1.609344;
                height *= 1.609344;
            }

            MapProviderBase provider = this.Provider;
            if (provider != null)
            {
                basePoint = provider.GetValidatedGeoPoint(basePoint);
            }

            // The spatial reference converts the distance size at the base point into reference
            // units. Without a provider, the base point is used without validation.
            Size latlongSize = this.SpatialReference.GetSizeInReferenceUnits(basePoint, new Size(width, height));
            return latlongSize;
        }

        /// <summary>
        /// Gets the distance in pixels of an item.
        /// </summary>
        /// <param name="distance">The distance in geographic dimention.</param>
        /// <returns>The distance in pixels of the specified item.</returns>
        public double GetPixelsDistance(double distance)
        {
            // The distance is measured as a width at the current map center, with zero height.
            return this.GetPixelSize(this.Center, distance, 0).Width;
        }

        /// <summary>
        /// Gets the size in pixels of an item.
        /// </summary>
        /// <param name="basePoint">The geographic point of referrence.</param>
        /// <param name="width">The width in geographic dimension.</param>
        /// <param name="height">The geographic height in geographic dimension.</param>
        /// <returns>The size in pixels of the specified item.</returns>
        public Size GetPixelSize(Location basePoint, double width, double height)
        {
            return this.GetPixelSize(basePoint, width, height, false);
        }

        /// <summary>
        /// Gets the size in pixels based on the given rectangle and zoom level.
        /// </summary>
        /// <param name="geoRegion">The geographic region that needs calculation.</param>
        /// <param name="zoomLevel">The zoom level that needs calculation.</param>
        /// <returns>The size in pixels of the specified item.</returns>
        public Size GetPixelSizeAtZoomLevel(LocationRect geoRegion, int zoomLevel)
        {
            // Returns Size.Empty when there is no provider, unlike the zero size other helpers
            // return.
            Size result = Size.Empty;
            MapProviderBase provider = this.Provider;
            if (provider != null)
            {
                geoRegion.MapControl = this;
                Point logicalNW = provider.SpatialReference.GeographicToLogical(geoRegion.Northwest);
                Point logicalSE = provider.SpatialReference.GeographicToLogical(geoRegion.Southeast);

                Size surfaceTotalSize = new Size();
                // Surface size at the requested zoom, not the current one: 256-pixel tiles at zoom
                // 3 give 2048. Both sides use the tile width.
                surfaceTotalSize.Width = provider.TileSize.Width * Math.Pow(2, zoomLevel);
                surfaceTotalSize.Height = provider.TileSize.Width * Math.Pow(2, zoomLevel);

                // The origin sits at the region's northwest corner and one logical unit spans the
                // whole surface, so the result does not depend on the map's current viewport.
                var parameters = new LogicalToScreenParameters
                                      {
                                          ZoomLevel = zoomLevel,
                                          LogicalOrigin = logicalNW,
                                          LogicalWidth = 1,
                                          PixelWidth = surfaceTotalSize.Width
                                      };
                Point pixelNW = MapMathHelper.LogicalToPixel(parameters, logicalNW);
                Point pixelSE = MapMathHelper.LogicalToPixel(parameters, logicalSE);
                // Absolute differences are taken, so the order of the corners does not matter.
                result = new Size(Math.Abs(pixelSE.X - pixelNW.X), Math.Abs(pixelSE.Y - pixelNW.Y));
            }

            return result;
        }

        /// <summary>
        /// Invalidates the measurements and arrangement of the command bar.
        /// </summary>
        public void RefreshCommandBar()
        {
            if (this.MapCommandBar != null)
            {
                this.MapCommandBar.Refresh();
            }
        }

        /// <summary>
        /// Sets the center and the zoom level using given LocationRect instance.
        /// </summary>
        /// <param name="view">View rect to set.</param>
        public void SetView(LocationRect view)
        {
            // Assigning MapControl lets the rect compute its center and zoom for this map. Center
            // is set before ZoomLevel, and each set runs its own coercion and updates.
            view.MapControl = this;
            this.Center = view.ViewCenter;
            this.ZoomLevel = view.ZoomLevel;
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Treats two doubles as equal when they agree to 14 decimal places; 0.5 and
        /// 0.500000000000001 compare equal. The decimal casts throw OverflowException for NaN,
        /// infinities, or magnitudes outside the decimal range.
        /// </summary>
        internal static bool CompareDoubles(double a, double b)
        {
            const int Precision = 14;
            decimal d1 = (decimal)a;
            decimal d2 = (decimal)b;

            return Math.Round(d1, Precision) == Math.Round(d2, Precision);
        }

        /// <summary>
        /// Both coordinates must match under CompareDoubles.
        /// </summary>
        internal static bool ComparePoints(Point pointA, Point pointB)
        {
            return CompareDoubles(pointA.X, pointB.X) && CompareDoubles(pointA.Y, pointB.Y);
        }

        /// <summary>
        /// Only an element whose EnableClickOnTouch is still false gets manipulation enabled and
        /// the flag set, so repeated calls change nothing.
        /// </summary>
        internal static void EnableClickOnTouch(FrameworkElement element)
        {
            bool isEnableClickOnTouchSet = ButtonBehaviors.GetEnableClickOnTouch(element);
            if (!isEnableClickOnTouchSet)
            {
                element.IsManipulationEnabled = true;
                ButtonBehaviors.SetEnableClickOnTouch(element, true);
            }
        }

        /// <summary>
        /// True only when the event started on the given map itself, not on an element inside it.
        /// It is false when either value is null.
        /// </summary>
        internal static bool ProceedMapRoutedEvent(RadMap validSender, RoutedEventArgs e)
        {
            bool result = (e.OriginalSource != null && validSender != null && e.OriginalSource == validSender);
            return result;
        }

        /// <summary>
        /// Same as GetPixelSize but passes true for the tile-layer flag to the pixel conversion.
        /// </summary>
        internal Size GetAnimatedPixelSize(Location basePoint, double width, double height)
        {
            return this.GetPixelSize(basePoint, width, height, true);
        }

        /// <summary>
        /// Checks for a provider but reads the spatialReference field, so the field must already be
        /// filled. With no provider, a zero size is returned.
        /// </summary>
        internal Size GetLogicalSize(LocationRect rect)
        {
            if (this.Provider != null)
            {
                Point start = this.spatialReference.GeographicToLogical(rect.Northwest);
                Point end = this.spatialReference.GeographicToLogical(rect.Southeast);
                Size size = new Size(Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y));
                return size;
            }

            return new Size();
        }

        /// <summary>
        /// Converts the distance size to degrees, then maps the base point and the point offset
        /// south-east by that size to pixels. The answer is the absolute difference between the two
        /// pixel positions.
        /// </summary>
        internal Size GetPixelSize(Location basePoint, double width, double height, bool useTileLayer)
        {
            if (this.Provider != null)
            {
                Size latlongSize = this.GetLatitudeLongitudeSize(basePoint, width, height);

                Point start = Location.LogicalToPixel(this, this.spatialReference.GeographicToLogical(new Location(basePoint.Latitude, basePoint.Longitude)), useTileLayer);
                Point end = Location.LogicalToPixel(this, this.spatialReference.GeographicToLogical(new Location(basePoint.Latitude - latlongSize.Height, basePoint.Longitude + latlongSize.Width)), useTileLayer);
                Size size = new Size(Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y));

                return size;
            }

            return new Size();
        }

        internal void Initialize()
        {
            // Cleared first, so that during this run AfterResize treats the map as not ready.
            this.isInitialized = false;
            // Every template part that is present gets this map as its MapControl; Dispose
            // reverses this.
            if (this.MapNavigation != null)
            {
                this.MapNavigation.MapControl = this;
            }

            if (this.MapZoomBar != null)
            {
                this.MapZoomBar.MapControl = this;
            }

            if (this.MapScale != null)
            {
                this.MapScale.MapControl = this;
            }

            if (this.MiniMap != null)
            {
                this.MiniMap.MapControl = this;
            }

            if (this.MapMouseLocationIndicator != null)
            {
                this.MapMouseLocationIndicator.MapControl = this;
            }

            if (this.MapCommandBar != null)
            {
                this.MapCommandBar.MapControl = this;
            }

            // InitializeCompleted is raised before isInitialized is set at the end of this method,
            // so a handler that reads IsInitialized still sees false.
            if (this.spatialReferenceInitialized && this.templateApplied)
            {
                this.OnInitializeCompleted(EventArgs.Empty);
            }

            // Applies the default-layout properties to the parts. UseDefaultLayout has no change
            // callback, so this is where its value takes effect.
            this.UpdateDefaultLayoutVisibility();

            if (this.DefaultLayoutInnerDecorator != null)
            {
                // Unsubscribing before subscribing keeps one handler across repeated Initialize
                // runs.
                this.DefaultLayoutInnerDecorator.MouseLeftButtonDown -= this.DefaultLayoutDecoratorMouseButtonDown;
                this.DefaultLayoutInnerDecorator.MouseLeftButtonDown += this.DefaultLayoutDecoratorMouseButtonDown;
            }

            // Re-applies the current zoom so the viewport matches the size and provider known at
            // this point.
            this.SetZoom(this.ZoomLevel);

            if (this.spatialReferenceInitialized && this.templateApplied)
            {
                this.isInitialized = true;
            }
        }

        internal void OnMouseClick(Point point)
        {
            // Focuses the map first. Keyboard navigation only reacts when the map itself is the
            // key event's source, so it works after a click.
            this.Focus();
            Location mousePos = Location.GetCoordinates(this, point);
            // The click action runs before MapMouseClick is raised, but the event carries the
            // location computed before the action moved or zoomed the map.
            this.ClickModeAction(point, this.MouseClickMode);
            MapMouseRoutedEventArgs eventArgs = new MapMouseRoutedEventArgs(mousePos, MapMouseClickEvent);
            this.RaiseEvent(eventArgs);
        }
        
        internal void OnMouseDoubleClick(Point point)
        {
            this.Focus();
            Location mousePos = Location.GetCoordinates(this, point);
            // Same order as a single click: the double-click action first, then
            // MapMouseDoubleClick with the location computed before it.
            this.ClickModeAction(point, this.MouseDoubleClickMode);
            MapMouseRoutedEventArgs eventArgs = new MapMouseRoutedEventArgs(mousePos, MapMouseDoubleClickEvent);
            this.RaiseEvent(eventArgs);
        }

        internal void OnMouseDrag(Point point, Point origin, Location mouseCenter)
        {
            // Holding Shift selects MouseShiftDragMode. With the defaults, a plain drag pans and a
            // Shift drag draws a selection; any other mode does nothing here.
            MouseDragBehavior dragMode = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ? this.MouseShiftDragMode : this.MouseDragMode;
            switch (dragMode)
            {
                case MouseDragBehavior.Drag:
                    Size size = this.MouseControl.Size;
                    // A leftover selection rectangle is cleared as soon as panning starts.
                    if (!size.IsEmpty)
                    {
                        this.MouseControl.Size = new Size();
                    }

                    // The pointer's movement is subtracted from the given center in pixels.
                    // Dragging from (100,100) to (130,90) moves the center by (-30,+10), so the
                    // map content follows the pointer.
                    Point logicalCenter = Location.LogicalToPixel(this, this.spatialReference.GeographicToLogical(mouseCenter));
                    logicalCenter.X += origin.X - point.X;
                    logicalCenter.Y += origin.Y - point.Y;
                    this.Center = Location.GetCoordinates(this, logicalCenter);
                    break;
                case MouseDragBehavior.Select:
                    // The rectangle's top-left takes the smaller coordinate on each axis, so
                    // dragging up or to the left also works.
                    this.MouseControl.Location = new Point(Math.Min(origin.X, point.X), Math.Min(origin.Y, point.Y));
                    Size selectionSize = new Size(Math.Abs(origin.X - point.X), Math.Abs(origin.Y - point.Y));
                    this.MouseControl.Size = selectionSize;
                    break;
            }
        }

        internal void OnMouseSelected(Point point, Point origin)
        {
            MouseDragBehavior dragMode = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ? this.MouseShiftDragMode : this.MouseDragMode;
            if (dragMode == MouseDragBehavior.Select)
            {
                // Midpoint of the selection rectangle in pixels.
                Point newCenterPixels = new Point((Math.Min(origin.X, point.X) + (Math.Max(origin.X, point.X) - Math.Min(origin.X, point.X)) / 2), (Math.Min(origin.Y, point.Y) + (Math.Max(origin.Y, point.Y) - Math.Min(origin.Y, point.Y)) / 2));
                if (this.MouseSelectionMode == MouseSelectionMode.ZoomIn)
                {
                    double area = Math.Abs(origin.X - point.X) * Math.Abs(origin.Y - point.Y);
                    // Selections of 100 square pixels or less are ignored: 8x12 = 96 does nothing,
                    // while 20x10 = 200 zooms.
                    if (area > 100 && this.Provider != null)
                    {
                        // The center is set first, and then the zoom that fits the selection.
                        this.Center = Location.GetCoordinates(this, newCenterPixels);
                        Size selectionSize = new Size(Math.Max(origin.X, point.X) - Math.Min(origin.X, point.X), Math.Max(origin.Y, point.Y) - Math.Min(origin.Y, point.Y));
                        double ratioWidth = selectionSize.Width / this.MapViewPixelSize.Width;
                        double ratioHeight = selectionSize.Height / this.MapViewPixelSize.Height;
                        // The larger of the two ratios is used, so the whole selection fits on
                        // both axes.
                        double resolution = Math.Max(ratioWidth, ratioHeight);
                        double increment = this.viewportWidth * resolution;
                        // Worked example: a 1024-pixel view with 256-pixel tiles at zoom 2 has a
                        // viewportWidth of 1. Selecting 256 pixels across gives a ratio of 0.25
                        // and an increment of 0.25, and log2(1024 / 256 / 0.25) = log2(16) = 4.
                        double newZoomLevelNeeded = Math.Log(this.MapViewPixelSize.Width / this.Provider.TileSize.Width / increment, 2);

                        // The computed level is clamped to the zoom range and then rounded to the
                        // nearest integer.
                        this.ZoomLevel = (int)Math.Round(this.GetValidatedZoomLevel(newZoomLevelNeeded));
                    }
                }
                else if (this.MouseSelectionMode == MouseSelectionMode.RaiseEvent)
                {
                    // RaiseEvent mode needs a provider and at least one subscriber. The rectangle
                    // is built from the drag's start and end locations, in that order.
                    if (this.Provider != null && this.SelectionRectangleChanged != null)
                    {
                        Location start = Location.GetCoordinates(this, origin);
                        Location end = Location.GetCoordinates(this, point);
                        LocationRect rect = new LocationRect(start, end);
                        this.SelectionRectangleChanged(this, new SelectionRectangleChangedEventArgs(rect));
                    }
                }
            }
        }
        
        internal bool OnMouseWheel(double delta, Point point)
        {
            if (this.MouseWheelMode != MouseWheelBehavior.None)
            {
                // Shift reverses the zoom direction.
                delta = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ? -delta : delta;
                // Fractional deltas are rounded with Math.Round's default round-to-even rule: 0.4
                // gives 0 (no zoom) and 2.5 gives 2. True is still returned, telling the caller
                // the wheel was consumed, even when the rounded delta is 0.
                int zoomDelta = (int)Math.Round(delta);
                this.ChangeZoomOnMouseWheel(zoomDelta, point);
                return true;
            }

            return false;
        }

        internal void ChangeZoomOnMouseWheel(int delta, Point point)
        {
            if (this.MouseWheelMode != MouseWheelBehavior.None)
            {
                // ZoomToPoint keeps the spot under the pointer in place; the other non-None mode
                // zooms about the center. Out-of-range levels are clamped by the ZoomLevel
                // coercion.
                if (this.MouseWheelMode == MouseWheelBehavior.ZoomToPoint)
                {
                    this.ZoomToPoint(point, delta);
                }
                else
                {
                    this.ZoomLevel += delta;
                }
            }
        }

        internal void MoveCenterByKey(Key key)
        {
            // RecenterByKey gives the new center in pixels, which is converted back to a location
            // and then coerced like any other center.
            Point point = this.RecenterByKey(key);
            this.Center = Location.GetCoordinates(this, point);
        }

        internal void Redraw()
        {
            // Does nothing without a master image; SetZoom also needs a provider.
            if (this.MasterImage != null)
            {
                this.SetZoom(this.ZoomLevel);
            }
        }

        internal void Resize()
        {
            // Both corners are converted with false passed as the last argument.
            Location topLeft = Location.GetCoordinates(this, new Point(0, 0), false);
            Location bottomRight = Location.GetCoordinates(this, new Point(this.ActualWidth, this.ActualHeight), false);
            // Rect built from two points orders the corners itself, so its size is never negative.
            this.coordinateRectangle = new Rect((Point)topLeft, (Point)bottomRight);

            Location extremeSouthEast = new Location(this.coordinateRectangle.Bottom, this.coordinateRectangle.Right);
            Location extremeNorthWest = new Location(this.coordinateRectangle.Top, this.coordinateRectangle.Left);
            if (this.Provider != null)
            {
                // The provider may move corners that lie outside its valid range.
                extremeSouthEast = this.Provider.GetValidatedGeoPoint(extremeSouthEast);
                extremeNorthWest = this.Provider.GetValidatedGeoPoint(extremeNorthWest);
            }

            // The LocationRect is built with the south-east corner passed first.
            this.locationRectangle = new LocationRect(extremeSouthEast, extremeNorthWest);
            this.locationRectangle.MapControl = this;
            // Each resize re-clamps the center against GeoBounds, which can set Center again;
            // recursiveSetCenter keeps that from looping.
            this.OnGeoBoundsChanged();
            this.AfterResize();
        }

        internal void AfterResize()
        {
            // Nothing is remeasured until initialization has completed.
            if (this.IsInitialized)
            {
                if (this.MapScale != null)
                {
                    this.MapScale.InvalidateMeasure();
                }

                this.InvalidateLayersMeasure();
            }
        }

        internal void ResizeLayersCanvas()
        {
            // The tiles canvas is resized whenever the tiles layer is present.
            if (this.TilesLayer != null)
            {
                this.TilesLayer.LayerCanvas.Resize();
            }

            foreach (object i1 in this.Items)
            {
                InformationLayer informationLayer = i1 as InformationLayer;
                if (informationLayer != null)
                {
                    // The region is recomputed from the layer's items. The canvas is resized here
                    // only when the region stayed the same and the layer's canvas, its layer and a
                    // provider all exist.
                    LocationRect oldRegion = informationLayer.Region;
                    oldRegion.MapControl = this;
                    informationLayer.SetRegionFromItems();
                    LocationRect newRegion = informationLayer.Region;
                    newRegion.MapControl = this;
                    if (oldRegion == newRegion && informationLayer.LayerCanvas != null && informationLayer.LayerCanvas.Layer != null && this.Provider != null)
                    {
                        informationLayer.LayerCanvas.Resize();
                    }
                }
                else
                {
                    var visualizationLayer = i1 as VisualizationLayer;
                    if (visualizationLayer != null)
                    {
                        // Visualization layers reset their regions and then their items, with
                        // false passed to ResetItems.
                        visualizationLayer.ResetLayerRegions();
                        visualizationLayer.ResetItems(false);
                    }
                }
            }
        }

        internal object CoerceZoomLevelProperty(object value)
        {
            // Clamps to MinZoomLevel..MaxZoomLevel; with the defaults of 1 and 20, 25 becomes 20
            // and 0 becomes 1. The incoming value is unboxed as an int, so it must be one.
            int zoomLevel = (int)this.GetValidatedZoomLevel((int)value);
            return zoomLevel;
        }

        internal void SetupMultiscaleImageEvents(bool clear)
        {
            // MasterImage is used without a null test here, so callers must have an image. True
            // detaches and false attaches, and the tiles layer is handled the same way.
            if (clear)
            {
                this.MasterImage.MotionFinished -= this.MSImage_MotionFinished;
                this.MasterImage.ViewportChanged -= this.MSImage_ViewportChanged;
            }
            else
            {
                this.MasterImage.MotionFinished += this.MSImage_MotionFinished;
                this.MasterImage.ViewportChanged += this.MSImage_ViewportChanged;
            }

            this.SetupMultiscaleImageEventsToLayer(this.TilesLayer, clear);
        }

        internal void SetZoom(int zoomLevel)
        {
            if (this.MasterImage != null && this.Provider != null)
            {
                // The surface width for this zoom must be set before UpdateLogicalOrigin, because
                // the LogicalOrigin setter snaps the origin using it.
                this.viewportPixelWidth = this.Provider.TileSize.Width * Math.Pow(2, zoomLevel);
                // Callers pass the current ZoomLevel, and UpdateLogicalOrigin reads that property
                // for the half-viewport offset.
                this.UpdateLogicalOrigin(this.Center);
                // For example, a 1024-pixel control at zoom 2 with 256-pixel tiles gives 1024 /
                // 1024 = 1, so exactly one surface width is visible.
                this.viewportWidth = this.ActualWidth / this.viewportPixelWidth;

                if (this.MasterImage != null)
                {
                    this.MasterImage.ViewportWidth = this.viewportWidth;
                    if (this.TilesLayer != null)
                    {
                        // The tiles layer receives the width only; its origin argument is null.
                        this.TilesLayer.MasterViewportChanged(this.viewportWidth, null);
                    }
                }
            }
        }
        #endregion

        #region Protected methods

		/// <summary>
		/// Arranges and sizes a <see cref="RadMap"/> control and its content before they are displayed.
		/// </summary>
		/// <param name="finalSize">The final size of the map control.</param>
		protected override Size ArrangeOverride(Size finalSize)
        {
            // Each InformationLayer item is arranged over the full final size before the base
            // arrange runs. Other items rely on the base implementation alone.
            foreach (object i1 in this.Items)
            {
                InformationLayer layer = i1 as InformationLayer;
                if (layer != null)
                {
                    Rect r = new Rect(new Point(0, 0), finalSize);
                    layer.Arrange(r);
                }
            }
            return base.ArrangeOverride(finalSize);
        }

		/// <summary>
		/// Undoes the effects of the <see cref="PrepareContainerForItemOverride"/> method, where appropriate.
		/// </summary>
		/// <param name="element">The container element.</param>
		/// <param name="item">The item.</param>
		protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            // The layer is detached from the image's events only when an image exists, and then
            // from the map.
            ILayer layer = element as ILayer;
            if (layer != null)
            {
                if (this.MasterImage != null)
                {
                    this.SetupMultiscaleImageEventsToLayer(layer, true);
                }

                layer.MapControl = null;
            }
        }

        /// <summary>
        /// Prepares the specified element to display the specified item.
        /// </summary>
        /// <param name="element">Element used to display the specified item.</param>
        /// <param name="item">Specified item.</param>
        [System.ComponentModel.Description("Prepares the specified element to display the specified item.")]
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            // Containers inherit the map's theme. Layers get this map and, when the image already
            // exists, its viewport and motion events.
            StyleManager.SetThemeFromParent(element, this);
            ILayer layer = element as ILayer;
            if (layer != null)
            {
                layer.MapControl = this;
                if (this.MasterImage != null)
                {
                    this.SetupMultiscaleImageEventsToLayer(layer, false);
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This 
        /// method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/>
        /// is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        [System.ComponentModel.Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The default style key is set again once element initialization finishes, in addition
            // to the static metadata override.
            StyleManager.SetDefaultStyleKey(this, typeof(RadMap));
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // UI automation sees the map through this peer.
            return new RadMapAutomationPeer(this);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            DependencyObject originalSource = e.OriginalSource as DependencyObject;
            if (originalSource != null)
            {
                // Double-clicks that start inside a slider, a drop-down button, the navigation
                // control, the inner layout decorator, the mini map expander or a mini map are
                // left to those elements. The exception is a MiniMap instance, which still handles
                // clicks inside its own content.
                if (originalSource.GetVisualParent<RadSlider>() != null ||
                    originalSource.GetVisualParent<RadDropDownButton>() != null ||
                    originalSource.GetVisualParent<MapNavigation>() != null ||
                    originalSource.Equals(this.DefaultLayoutInnerDecorator) ||
                    originalSource.GetVisualParent<RadExpander>() == this.MiniMapExpander ||
                    (originalSource.GetVisualParent<MiniMap>() != null && !(this is MiniMap)))
                {
                    return;
                }
            }

            // The flag is set before the map-level action and the MapMouseDoubleClick event run.
            this.IsDoubleClicked = true;
            this.OnMouseDoubleClick(e.GetPosition(this));
            base.OnMouseDoubleClick(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // MouseControl decides whether the wheel input is consumed. Without that part, the
            // event stays unhandled and goes on to the base class.
            if (this.MouseControl != null)
            {
                Point mousePoint = e.GetPosition(this);
                e.Handled = this.MouseControl.HandleMouseWheel(e.Delta, mousePoint);
            }

            base.OnMouseWheel(e);
        }
        #endregion

        #region Private methods

        private static void MapNavigationCenterButtonClick(object target, RoutedEventArgs args)
        {
            // The handler is attached to the map instance, so the target is the map itself.
            RadMap radMap = target as RadMap;
            // Each part flips its own visibility. The decorator is toggled directly rather than
            // recomputed from the visibility properties.
            if (radMap.MapZoomBar != null)
            {
                radMap.MapZoomBar.ToggleVisibility();
            }

            if (radMap.MapCommandBar != null)
            {
                radMap.MapCommandBar.ToggleVisibility();
            }

            if (radMap.MapNavigation != null)
            {
                radMap.MapNavigation.ToggleVisibility();
            }

            radMap.ToogleDefaultLayoutDecoratorVisibility();
        }

        private static object CenterCoerced(DependencyObject source, object value)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null)
            {
                // Every Center value passes through CalculateMapCenter, so the stored location can
                // differ from the requested one.
                value = radMap.CalculateMapCenter((Location)value);
            }

            return value;
        }

        private static void CenterChangedHandler(
            DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null)
            {
                // Layout rounding on information layers is switched off for the move. The coerced
                // new center then drives the origin update and Resize.
                radMap.ViewportMotion(true);
                radMap.OnCenterChanged((Location)eventArgs.OldValue, radMap.Center);
            }
        }

        private static void CommandBarVisibilityChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            // Visibility properties reach their parts only while UseDefaultLayout is true.
            // Otherwise the value is only stored, and UpdateDefaultLayoutVisibility collapses the
            // parts during Initialize.
            if (radMap != null && radMap.UseDefaultLayout)
            {
                if (radMap.MapCommandBar != null)
                {
                    radMap.MapCommandBar.Visibility = radMap.CommandBarVisibility;
                    // The decorator depends on command bar, navigation and zoom bar visibility, so
                    // it is recomputed after each of them changes.
                    radMap.UpdateDefaultLayoutDecoratorVisibility();
                }
            }
        }

        private static void MiniMapExpanderVisibilityChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null && radMap.UseDefaultLayout)
            {
                // The expander is not part of the decorator rule, so nothing is recomputed after
                // it changes.
                if (radMap.MiniMapExpander != null)
                {
                    radMap.MiniMapExpander.Visibility = radMap.MiniMapExpanderVisibility;
                }
            }
        }

        private static void MouseLocationIndicatorVisibilityChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null && radMap.UseDefaultLayout)
            {
                if (radMap.MapMouseLocationIndicator != null)
                {
                    radMap.MapMouseLocationIndicator.Visibility = radMap.MouseLocationIndicatorVisibility;
                    radMap.UpdateDefaultLayoutDecoratorVisibility();
                }
            }
        }

        private static void NavigationVisibilityChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null && radMap.UseDefaultLayout)
            {
                if (radMap.MapNavigation != null)
                {
                    // Navigation visibility is one of the three inputs of the decorator rule.
                    radMap.MapNavigation.Visibility = radMap.NavigationVisibility;
                    radMap.UpdateDefaultLayoutDecoratorVisibility();
                }
            }
        }

        private static void ZoomBarDropDownHeightChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null && radMap.UseDefaultLayout)
            {
                if (radMap.MapZoomBar != null)
                {
                    // The height is copied only in default layout; UpdateDefaultLayoutVisibility
                    // copies it again during Initialize.
                    radMap.MapZoomBar.DropDownHeight = radMap.ZoomBarDropDownHeight;
                }
            }
        }

        private static void ZoomBarVisibilityChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null && radMap.UseDefaultLayout)
            {
                if (radMap.MapZoomBar != null)
                {
                    radMap.MapZoomBar.Visibility = radMap.ZoomBarVisibility;
                    radMap.UpdateDefaultLayoutDecoratorVisibility();
                }
            }
        }

        private static void ZoomBarPresetsVisibilityChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null && radMap.UseDefaultLayout)
            {
                // Applied only once the zoom bar has built its presets panel.
                if (radMap.MapZoomBar != null && radMap.MapZoomBar.ZoomPresetsPanel != null)
                {
                    radMap.MapZoomBar.ZoomPresetsPanel.Visibility = radMap.ZoomBarPresetsVisibility;
                }
            }
        }

        private static void ZoomLevelRangeChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null)
            {
                // Layer canvases are resized for the new range, then the zoom bar goes through a
                // BeginInit/EndInit cycle. The current ZoomLevel is not re-coerced here; the new
                // limits apply from its next set.
                radMap.ResizeLayersCanvas();

                if (radMap.MapZoomBar != null)
                {
                    radMap.MapZoomBar.BeginInit();
                    radMap.MapZoomBar.EndInit();
                }
            }
        }

        private static void ScaleVisibilityChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null && radMap.UseDefaultLayout)
            {
                if (radMap.MapScale != null)
                {
                    // The scale is not part of the decorator rule, so the decorator is left alone.
                    radMap.MapScale.Visibility = radMap.ScaleVisibility;
                }
            }
        }

        private static void ProviderChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            // The old provider is removed and the new one inserted at index 0, where the Provider
            // getter reads it, and both edits go through ProvidersCollectionChanged. Setting null
            // only removes the old provider, so the next entry becomes the major provider.
            if (radMap != null && eventArgs.OldValue != eventArgs.NewValue)
            {
                MapProviderBase oldMapProvider = eventArgs.OldValue as MapProviderBase;
                if (oldMapProvider != null)
                {
                    radMap.Providers.Remove(oldMapProvider);
                }

                MapProviderBase newMapProvider = eventArgs.NewValue as MapProviderBase;
                if (newMapProvider != null)
                {
                    radMap.Providers.Insert(0, newMapProvider);
                }
            }
        }

        private static void UseSpringAnimationsChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null)
            {
                // Applying the setting needs the master image; see UseSpringAnimationsChanged.
                radMap.UseSpringAnimationsChanged();
            }
        }

        private static void InternalZoomLevelChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            // Copies the internal value into ZoomLevel. The flag makes ZoomLevelChanged skip its
            // copy back.
            if (radMap != null && !radMap.internalZoomLevelChanged)
            {
                radMap.internalZoomLevelChanged = true;
                radMap.SetValue(ZoomLevelProperty, radMap.GetValue(InternalZoomLevelProperty));
                radMap.internalZoomLevelChanged = false;
            }
        }

        private static void ZoomLevelChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null)
            {
                // ZoomChanging is raised after the value has already been stored, with the old
                // level and the coerced new level; nothing here reads the args back.
                if (radMap.ZoomChanging != null)
                {
                    PropertyChangingEventArgs eArgs = new PropertyChangingEventArgs();
                    eArgs.PropertyName = "ZoomLevel";
                    eArgs.OldValue = eventArgs.OldValue;
                    eArgs.NewValue = radMap.ZoomLevel;
                    radMap.ZoomChanging(radMap, eArgs);
                }

                // Layout rounding on information layers is switched off while the viewport moves.
                radMap.ViewportMotion(true);
                // The zoom is marked active here. MSImage_MotionFinished clears it and raises
                // ZoomingFinished once the image width matches viewportWidth.
                if (!radMap.ZoomingStarted.IsZoomingActive)
                {
                    radMap.ZoomingStarted.ZoomChangedCalled = true;
                    radMap.ZoomingStarted.IsZoomingActive = true;
                }

                // SetZoom must run before Resize, because Resize converts the corner pixels using
                // the new origin and width.
                radMap.SetZoom(radMap.ZoomLevel);
                radMap.Resize();

                if (radMap.ZoomChanged != null)
                {
                    radMap.ZoomChanged(radMap, EventArgs.Empty);
                }

                // Mirrors the value into InternalZoomLevel unless this change came from there.
                if (!radMap.internalZoomLevelChanged)
                {
                    radMap.internalZoomLevelChanged = true;
                    radMap.SetValue(InternalZoomLevelProperty, radMap.GetValue(ZoomLevelProperty));
                    radMap.internalZoomLevelChanged = false;
                }
            }
        }

        private static object ZoomLevelCoerced(DependencyObject source, object value)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null)
            {
                // Delegates to CoerceZoomLevelProperty. A source that is not a RadMap gets its
                // value back unchanged.
                value = radMap.CoerceZoomLevelProperty(value);
            }

            return value;
        }

        private static void GeoBoundsChanged(
            DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null)
            {
                // Re-clamps the center to the new bounds and writes the corners back into the
                // corner properties.
                radMap.OnGeoBoundsChanged();
            }
        }

        private static void GeoBoundsNWChanged(
            DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null)
            {
                // Both corner properties use this callback. GeoBounds is rebuilt only once both
                // corners are non-empty.
                radMap.UpdateGeoBounds();
            }
        }

        private static void IsMouseWheelZoomEnabledChanged(
            DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null)
            {
                // Translates the obsolete flag into MouseWheelMode: true selects ZoomToPoint and
                // false selects None.
                radMap.MouseWheelMode = (bool)eventArgs.NewValue ? MouseWheelBehavior.ZoomToPoint : MouseWheelBehavior.None;
            }
        }

        private static void DistanceUnitChanged(
            DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadMap radMap = source as RadMap;
            if (radMap != null)
            {
                // Only the scale and the layer measurements change; center and zoom stay as they
                // are.
                radMap.OnDistanceUnitChanged();
            }
        }

        private static bool IsNavigationKey(Key key)
        {
            // Eight keys pan the map. Home, PageUp, PageDown and End move diagonally in
            // RecenterByKey.
            switch (key)
            {
                case Key.PageUp:
                case Key.PageDown:
                case Key.End:
                case Key.Home:
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                    return true;
            }
            return false;
        }

        private void DefaultLayoutDecoratorMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks left-button presses on the inner decorator as handled, so handlers further
            // along the route that skip handled events do not see them.
            e.Handled = true;
        }

        private double GetValidatedZoomLevel(double zoomLevel)
        {
            // Clamps without rounding: with a range of 1 to 20, 0.3 gives 1, 22.7 gives 20, and
            // 4.6 stays 4.6 for the caller to round.
            if (zoomLevel < this.MinZoomLevel)
            {
                return this.MinZoomLevel;
            }

            if (zoomLevel > this.MaxZoomLevel)
            {
                return this.MaxZoomLevel;
            }

            return zoomLevel;
        }

        private void MajorProviderSpatialReferenceChanged(object sender, EventArgs e)
        {
            // Nothing happens while the provider has no spatial reference. Provider is read
            // without a null test, so this runs only while one exists.
            if (this.Provider.SpatialReference != null)
            {
                this.SpatialReference = this.Provider.SpatialReference;
                this.spatialReferenceInitialized = true;
               
                // One entry per zoom level 1..MaxZoomLevel, with zoom i at index i-1: 256-pixel
                // tiles give 512 at zoom 1 and 1024 at zoom 2. The table is sized by MaxZoomLevel
                // at this moment.
                this.sufaceTotalSize = new Size[this.MaxZoomLevel];
                for (int i = 1; i <= this.MaxZoomLevel; i++)
                {
                    Size result = new Size();
                    result.Width = this.Provider.TileSize.Width * Math.Pow(2, i);
                    result.Height = this.Provider.TileSize.Width * Math.Pow(2, i);
                    this.sufaceTotalSize[i - 1] = result;
                }

                // Initialize can now complete. Bounds and layer canvases are then recomputed for
                // the new projection.
                this.Initialize();
                this.Resize();
                this.ResizeLayersCanvas();
            }
        }

        private void MasterTilePresenter_MapSourceChanged(object sender, SourceChangedEventArgs e)
        {
            EmptyTileMapSource source = this.MasterImage.Source as EmptyTileMapSource;
            TiledMapSource newSource = e.NewSource as TiledMapSource;
            // The placeholder is replaced only when it is an EmptyTileMapSource, the new source is
            // tiled, and their tile width or height differ.
            if (source != null && newSource != null)
            {
                if (source.TileWidth != newSource.TileWidth || source.TileHeight != newSource.TileHeight)
                {
                    this.MasterImage.Source = new EmptyTileMapSource(newSource.TileWidth, newSource.TileHeight);
                }
            }
        }

        private void MSImage_MotionFinished(object sender, RoutedEventArgs e)
        {
            // Layout rounding on information layers is restored once the motion stops.
            this.ViewportMotion(false);
            // Springs are switched on after the first finished motion of a fully initialized map,
            // and only if UseSpringAnimations is true.
            if (!this.MasterImage.UseSprings && this.templateApplied && this.spatialReferenceInitialized)
            {
                this.MasterImage.UseSprings = this.UseSpringAnimations;
            }

            MultiScaleImage image = sender as MultiScaleImage;
            if (image != null)
            {
                double currentWidth = image.ViewportWidth;
                // A zoom counts as finished only when the image width has reached the target
                // viewportWidth. Earlier motion ends leave both flags set.
                if (this.ZoomingStarted.IsZoomingActive && CompareDoubles(this.viewportWidth, currentWidth))
                {
                    this.ZoomingStarted.IsZoomingActive = false;
                    this.ZoomingStarted.ZoomChangedCalled = false;
                    this.RaiseEvent(new RadRoutedEventArgs(RadMap.ZoomingFinishedEvent));
                }

                // PanningFinished fires once for a run of center changes, at the first motion end
                // after them.
                if (this.panningStarted)
                {
                    this.panningStarted = false;
                    this.RaiseEvent(new RadRoutedEventArgs(RadMap.PanningFinishedEvent));
                }
            }
        }

        private void MSImage_ViewportChanged(object sender, RoutedEventArgs e)
        {
            MultiScaleImage image = sender as MultiScaleImage;
            if (image != null)
            {
                double oldWidth = this.viewportWidth;
                double currentWidth = image.ViewportWidth;
                // A viewport width that differs from viewportWidth marks a zoom as active,
                // including zooms not started through ZoomLevelChanged.
                bool noZooming = CompareDoubles(oldWidth, currentWidth);

                if (!noZooming)
                {
                    if (!this.ZoomingStarted.IsZoomingActive)
                    {
                        this.ZoomingStarted.IsZoomingActive = true;
                    }
                }
            }
        }

        private void ProvidersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // Removed providers lose their handlers and presenters. Each item is cast in the
                // loop, so the collection must hold only MapProviderBase instances.
                foreach (MapProviderBase provider in e.OldItems)
                {
                    provider.SpatialReferenceChanged -= this.MajorProviderSpatialReferenceChanged;
                    if (provider.TilePresenter != null)
                    {
                        provider.TilePresenter.MapSourceChanged -= this.MasterTilePresenter_MapSourceChanged;
                    }

                    if (this.TilesLayer != null)
                    {
                        this.TilesLayer.RemovePresenter(provider);
                    }
                }
            }

            if (this.TilesLayer != null && e.NewItems != null)
            {
                foreach (MapProviderBase provider in e.NewItems)
                {
                    // Each added provider's presenter goes in at the provider's current index in
                    // the collection.
                    int providerIndex = this.Providers.IndexOf(provider);
                    this.TilesLayer.AddPresenter(provider, providerIndex);
                }
            }
            
            // After any change that leaves a major provider, its spatial-reference handler is
            // attached and run at once. A provider that already has a reference therefore
            // initializes the map without waiting for its event.
            if (this.Provider != null)
            {
                this.Provider.SpatialReferenceChanged += this.MajorProviderSpatialReferenceChanged;
                this.MajorProviderSpatialReferenceChanged(this.Provider, EventArgs.Empty);
                
                if (this.Provider.TilePresenter != null)
                {
                    this.Provider.TilePresenter.MapSourceChanged += this.MasterTilePresenter_MapSourceChanged;
                }

                // Raised for any such change, even one that did not touch index 0.
                if (this.MapProviderChanged != null)
                {
                    var eventArgs = new PropertyChangedEventArgs("Provider");
                    this.MapProviderChanged(this, eventArgs);
                }
            }
        }

        private void UpdateDefaultLayoutVisibility()
        {
            // In default layout, each present part takes its property values and the command bar
            // refreshes its buttons; otherwise every part is collapsed.
            if (this.UseDefaultLayout)
            {
                if (this.MapCommandBar != null)
                {
                    this.MapCommandBar.RefreshButtons();
                    this.MapCommandBar.Visibility = this.CommandBarVisibility;
                }

                if (this.MapMouseLocationIndicator != null)
                {
                    this.MapMouseLocationIndicator.Visibility = this.MouseLocationIndicatorVisibility;
                }

                if (this.MapNavigation != null)
                {
                    this.MapNavigation.Visibility = this.NavigationVisibility;
                }

                if (this.MapZoomBar != null)
                {
                    this.MapZoomBar.Visibility = this.ZoomBarVisibility;
                    this.MapZoomBar.DropDownHeight = this.ZoomBarDropDownHeight;
                }

                if (this.MapScale != null)
                {
                    this.MapScale.Visibility = this.ScaleVisibility;
                }

                if (this.MiniMapExpander != null)
                {
                    this.MiniMapExpander.Visibility = this.MiniMapExpanderVisibility;
                }
            }
            else
            {
                if (this.MapNavigation != null)
                {
                    this.MapNavigation.Visibility = Visibility.Collapsed;
                }

                if (this.MapZoomBar != null)
                {
                    this.MapZoomBar.Visibility = Visibility.Collapsed;
                }

                if (this.MapScale != null)
                {
                    this.MapScale.Visibility = Visibility.Collapsed;
                }

                if (this.MapMouseLocationIndicator != null)
                {
                    this.MapMouseLocationIndicator.Visibility = Visibility.Collapsed;
                }

                if (this.MapCommandBar != null)
                {
                    this.MapCommandBar.Visibility = Visibility.Collapsed;
                }

                if (this.MiniMapExpander != null)
                {
                    this.MiniMapExpander.Visibility = Visibility.Collapsed;
                }
            }

            // The decorator is recomputed in both branches.
            this.UpdateDefaultLayoutDecoratorVisibility();
        }

        private void ToogleDefaultLayoutDecoratorVisibility()
        {
            if (this.DefaultLayoutDecorator != null)
            {
                // Flips between Visible and Collapsed; any other state becomes Visible.
                if (this.DefaultLayoutDecorator.Visibility == Visibility.Visible)
                {
                    this.DefaultLayoutDecorator.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.DefaultLayoutDecorator.Visibility = Visibility.Visible;
                }
            }
        }

        private void UpdateDefaultLayoutDecoratorVisibility()
        {
            if (this.DefaultLayoutDecorator == null)
            {
                return;
            }

            // The decorator is visible only in default layout with at least one of the command
            // bar, navigation or zoom bar visible. The scale, location indicator and mini map do
            // not count.
            if (this.UseDefaultLayout)
            {
                if (this.CommandBarVisibility == Visibility.Visible ||
                    this.NavigationVisibility == Visibility.Visible ||
                    this.ZoomBarVisibility == Visibility.Visible)
                {
                    this.DefaultLayoutDecorator.Visibility = Visibility.Visible;
                    return;
                }
            }

            this.DefaultLayoutDecorator.Visibility = Visibility.Collapsed;
        }

        private void ClickModeAction(Point point, MouseBehavior mode)
        {
            // Shift reverses the zoom direction: one level in normally, one level out with Shift.
            int delta = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ? -1 : 1;
            switch (mode)
            {
                case MouseBehavior.Center:
                    this.Center = Location.GetCoordinates(this, point);
                    break;
                case MouseBehavior.SelectItem:
                    this.SelectItemsAtPoint(point);
                    break;
                // Centers on the clicked point first, then changes the zoom around that new
                // center.
                case MouseBehavior.ZoomPointToCenter:
                    this.Center = Location.GetCoordinates(this, point);
                    this.ZoomLevel += delta;
                    break;
                case MouseBehavior.ZoomToPoint:
                    this.ZoomToPoint(point, delta);
                    break;
                // ZoomToCenter changes the zoom only and leaves the center where it was. Modes
                // without a case here do nothing.
                case MouseBehavior.ZoomToCenter:
                    this.ZoomLevel += delta;
                    break;
            }
        }

        private void SelectItemsAtPoint(Point point)
        {
            Location mousePos = Location.GetCoordinates(this, point);
            // Only VisualizationLayer items take part, and among them only layers whose selection
            // mode includes mouse clicks. Each of those reverses its selection at the clicked
            // location.
            IEnumerable<VisualizationLayer> visualizationLayers =
                from object item in this.Items
                where item is VisualizationLayer
                select item as VisualizationLayer;
            
            foreach (VisualizationLayer visualizationLayer in visualizationLayers)
            {
                if (visualizationLayer.ItemSelectionMode == Map.ItemSelectionMode.MouseClick || 
                    visualizationLayer.ItemSelectionMode == Map.ItemSelectionMode.MouseClickAndRectangle)
                {
                    visualizationLayer.ReverseSelection(mousePos);
                }
            }
        }

        private void ZoomToPoint(Point point, int zoomAdjustment)
        {
            // Keeps the location under the pointer fixed while zooming. The provider's current
            // source is read without a null test, so a provider must exist.
            this.ZoomPoint = Location.PixelToLogical(this, point, false);
            Point originLogical = this.SpatialReference.GeographicToLogical(this.Center);
            Location oldCenter = this.Center;
            IMapSource oldSource = this.Provider.CurrentSource;
            Point oldScreenPixel = Location.PixelToLogical(this, point, false);
            Location oldGeoCenter = Location.GetCoordinates(this, point, false);
            // The zoom change runs its full update first, so the second conversions of the pointer
            // see the new viewport.
            this.ZoomLevel += zoomAdjustment;
            Point newScreenPixel = Location.PixelToLogical(this, point, false);
            Location newGeoCenter = Location.GetCoordinates(this, point, false);
            if (oldSource == this.Provider.CurrentSource)
            {
                // With the same source, the pointer's logical position before the zoom minus its
                // position after is added to the old logical center. A pointer at X 0.60 before
                // and 0.55 after gives +0.05, which moves the center east and brings the
                // pointed-at spot back under the pointer.
                Point delta = new Point(oldScreenPixel.X - newScreenPixel.X, oldScreenPixel.Y - newScreenPixel.Y);
                originLogical.X += delta.X;
                originLogical.Y += delta.Y;

                oldCenter = this.SpatialReference.LogicalToGeographic(originLogical);
            }
            else
            {
                // When the current source changed during the zoom, the correction is done in
                // degrees, using the pointer's geographic locations before and after.
                Location currentCenter = this.Center;
                if (currentCenter.Longitude < oldGeoCenter.Longitude)
                {
                    oldCenter.Longitude = this.Center.Longitude + (oldGeoCenter.Longitude - newGeoCenter.Longitude);
                }
                else
                {
                    oldCenter.Longitude = this.Center.Longitude - newGeoCenter.Longitude + oldGeoCenter.Longitude;
                }

                if (this.Center.Latitude < oldGeoCenter.Latitude)
                {
                    oldCenter.Latitude = this.Center.Latitude + (oldGeoCenter.Latitude - newGeoCenter.Latitude);
                }
                else
                {
                    oldCenter.Latitude = this.Center.Latitude - newGeoCenter.Latitude + oldGeoCenter.Latitude;
                }
            }

            // The final center goes through Center coercion like any other set.
            this.Center = oldCenter;
                
        }
        
        private void InvalidateLayersMeasure()
        {
            // Every MapLayer item except InformationLayer items is remeasured. Information layers
            // are handled by ResizeLayersCanvas and ArrangeOverride.
            foreach (object item in this.Items)
            {
                MapLayer layer = item as MapLayer;
                if (layer != null)
                {
                    InformationLayer informationLayer = layer as InformationLayer;
                    if (informationLayer == null)
                    {
                        layer.InvalidateMeasure();
                    }
                }
            }
        }

        private void OnCenterChanged(Location oldCenter, Location newCenter)
        {
            // Origin update and events come first, then Resize refreshes the visible bounds for
            // the new center.
            this.SetGeoCenter(oldCenter, newCenter);
            this.Resize();
        }

        private void OnDistanceUnitChanged()
        {
            this.AfterResize();
        }

        private Location CalculateMapCenter(Location center)
        {
            Location newCenter = center;
            LocationRect currentRectangle = this.LocationRect;
            currentRectangle.MapControl = this;
            LocationRect geoBoundsRectangle = this.GeoBounds;
            geoBoundsRectangle.MapControl = this;

            // GeoBounds clamping needs both the current visible rectangle and GeoBounds. Before
            // the first Resize, or with no bounds set, the projection's latitude and longitude
            // ranges are applied instead.
            if (!currentRectangle.IsEmpty && !geoBoundsRectangle.IsEmpty)
            {
                var currentRectangleCenter = currentRectangle.ViewCenter;
                // The visible rectangle is shifted by the center's movement to test where the new
                // view would lie.
                double deltaLat = newCenter.Latitude - currentRectangleCenter.Latitude;
                double deltaLon = newCenter.Longitude - currentRectangleCenter.Longitude;
                double north = currentRectangle.North + deltaLat;
                double south = currentRectangle.South + deltaLat;
                double west = currentRectangle.West + deltaLon;
                double east = currentRectangle.East + deltaLon;

                // A shifted view that lies entirely inside the bounds is accepted unchanged.
                if (north <= geoBoundsRectangle.North &&
                    north >= geoBoundsRectangle.South &&
                    south <= geoBoundsRectangle.North &&
                    south >= geoBoundsRectangle.South &&
                    west >= geoBoundsRectangle.West &&
                    west <= geoBoundsRectangle.East &&
                    east >= geoBoundsRectangle.West &&
                    east <= geoBoundsRectangle.East)
                {
                    return newCenter;
                }
                else
                {
                    // Per axis, bounds no wider than the view center it on them; otherwise a view
                    // crossing the west edge is pinned to that edge, and one crossing the east
                    // edge to the east edge. With bounds -10..10 and a view 8 degrees wide, a
                    // request placing the west edge at -12 takes the view center of a rectangle
                    // from -10 to -2.
                    if (geoBoundsRectangle.GeoSize.Width <= currentRectangle.GeoSize.Width)
                    {
                        newCenter.Longitude = geoBoundsRectangle.ViewCenter.Longitude;
                    }
                    else if ((west < geoBoundsRectangle.West || west > geoBoundsRectangle.East))
                    {
                        // Over the west border
                        var boundsRect = new LocationRect(
                            geoBoundsRectangle.Northwest,
                            new Location(
                                geoBoundsRectangle.North - currentRectangle.GeoSize.Height, geoBoundsRectangle.West + currentRectangle.GeoSize.Width));
                        boundsRect.MapControl = this;
                        newCenter.Longitude = boundsRect.ViewCenter.Longitude;
                    }
                    else if ((east > geoBoundsRectangle.East || east < geoBoundsRectangle.West))
                    {
                        // Over the east border
                        var boundsRect = new LocationRect(
                            geoBoundsRectangle.Southeast,
                            new Location(
                                geoBoundsRectangle.South + currentRectangle.GeoSize.Height, geoBoundsRectangle.East - currentRectangle.GeoSize.Width));
                        boundsRect.MapControl = this;
                        newCenter.Longitude = boundsRect.ViewCenter.Longitude;
                    }

                    // Latitude is handled the same way against the north and south edges,
                    // independently of the longitude result.
                    if (geoBoundsRectangle.GeoSize.Height <= currentRectangle.GeoSize.Height)
                    {
                        newCenter.Latitude = geoBoundsRectangle.ViewCenter.Latitude;
                    }
                    else if (north > geoBoundsRectangle.North || north < geoBoundsRectangle.South)
                    {
                        // Over the north border
                        var boundsRect = new LocationRect(
                            geoBoundsRectangle.Northwest,
                            new Location(
                                geoBoundsRectangle.North - currentRectangle.GeoSize.Height, geoBoundsRectangle.West + currentRectangle.GeoSize.Width));
                        boundsRect.MapControl = this;
                        newCenter.Latitude = boundsRect.ViewCenter.Latitude;
                    }
                    else if (south < geoBoundsRectangle.South || south > geoBoundsRectangle.North)
                    {
                        // Over the south border
                        var boundsRect = new LocationRect(
                            geoBoundsRectangle.Southeast,
                            new Location(
                                geoBoundsRectangle.South + currentRectangle.GeoSize.Height, geoBoundsRectangle.East - currentRectangle.GeoSize.Width));
                        boundsRect.MapControl = this;
                        newCenter.Latitude = boundsRect.ViewCenter.Latitude;
                    }
                }
            }
            else
            {
                // Center source limits
                ISpatialReference sr = this.spatialReference;
                MapProviderBase provider = this.Provider;
                // Projection limits apply only when the major provider uses this same spatial
                // reference instance; otherwise the center passes through unchanged.
                if (sr != null && provider != null && provider.SpatialReference == sr)
                {
                    // Each coordinate is clamped into the reference's range; a latitude above
                    // MaxLatitude is cut to MaxLatitude.
                    newCenter.Latitude = Math.Min(sr.MaxLatitude, newCenter.Latitude);
                    newCenter.Latitude = Math.Max(sr.MinLatitude, newCenter.Latitude);

                    newCenter.Longitude = Math.Min(sr.MaxLongitude, newCenter.Longitude);
                    newCenter.Longitude = Math.Max(sr.MinLongitude, newCenter.Longitude);
                }
            }

            return newCenter;
        }

        private void OnGeoBoundsChanged()
        {
            // Runs after every Resize and every GeoBounds change. The center is re-clamped to the
            // current bounds and written back only if it moved.
            Location newCenter = this.CalculateMapCenter(this.Center);

            if (this.Center != newCenter && this.recursiveSetCenter == false)
            {
                this.recursiveSetCenter = true;
                this.Center = newCenter;
                this.recursiveSetCenter = false;
            }

            LocationRect geoBounds = this.GeoBounds;
            geoBounds.MapControl = this;
            // Non-empty bounds are mirrored into the corner properties. Each corner is compared
            // first, so an unchanged corner is not rewritten.
            if (!geoBounds.IsEmpty && this.recursiveSetGeoBounds == false)
            {
                this.recursiveSetGeoBounds = true;

                if (geoBounds.Northwest != this.GeoBoundsNW)
                {
                    this.GeoBoundsNW = geoBounds.Northwest;
                }

                if (geoBounds.Southeast != this.GeoBoundsSE)
                {
                    this.GeoBoundsSE = geoBounds.Southeast;
                }

                this.recursiveSetGeoBounds = false;
            }
        }

        private void OnInitializeCompleted(EventArgs args)
        {
            // Raised from Initialize only when both the template and the spatial reference are
            // ready.
            if (this.InitializeCompleted != null)
            {
                this.InitializeCompleted(this, args);
            }
        }

        private void RadMapLoaded(object sender, RoutedEventArgs e)
        {
            // The keyboard handler is attached once the map has loaded.
            this.KeyDown += this.RadMap_KeyDown;
        }

        private void RadMap_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys are handled only when the map itself is the source, so elements inside the map
            // keep their own keys.
            if (e.OriginalSource != this)
            {
                return;
            }

            if (this.IsKeyboardNavigationEnabled)
            {
                Key key = e.Key;
                if (IsNavigationKey(key))
                {
                    this.MoveCenterByKey(key);
                    e.Handled = true;
                    return;
                }
                else
                {
                    // Numeric keypad plus and minus change the zoom by one level, clamped by
                    // coercion. Escape cancels a selection rectangle without marking the key
                    // handled, and other keys are left alone.
                    switch (key)
                    {
                        case Key.Separator:
                            return;
                        case Key.Add:
                            this.ZoomLevel += 1;
                            e.Handled = true;
                            return;
                        case Key.Subtract:
                            this.ZoomLevel -= 1;
                            e.Handled = true;
                            return;
                        case Key.Escape:
                            this.MouseControl.CancelMouseSelection();
                            return;
                    }
                }
            }
        }

        private void RadMapSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The viewport width depends on ActualWidth, so SetZoom recomputes it before Resize
            // recomputes the bounds.
            this.SetZoom(this.ZoomLevel);
            this.Resize();
        }
 
        private Point RecenterByKey(Key key)
        {
            // Each step moves a third of the control size, e.g. 300 pixels on a 900-pixel-wide
            // map. Home, PageUp, PageDown and End move north-west, north-east, south-east and
            // south-west.
            var pixelDelta = new Point(this.ActualWidth / 3.0, this.ActualHeight / 3.0);
            Point currentCenterPixels = Location.LogicalToPixel(this, this.spatialReference.GeographicToLogical(this.Center));
            switch (key)
            {
                case Key.Left:
                    currentCenterPixels.X -= pixelDelta.X;                  
                    break;

                case Key.Right:
                    currentCenterPixels.X += pixelDelta.X;
                    break;

                case Key.Up:
                    currentCenterPixels.Y -= pixelDelta.Y;
                    break;

                case Key.Down:
                    currentCenterPixels.Y += pixelDelta.Y;
                    break;

                case Key.Home:
                    currentCenterPixels.X -= pixelDelta.X;
                    currentCenterPixels.Y -= pixelDelta.Y;
                    break;

                case Key.PageUp:
                    currentCenterPixels.X += pixelDelta.X;
                    currentCenterPixels.Y -= pixelDelta.Y;
                    break;

                case Key.PageDown:
                    currentCenterPixels.X += pixelDelta.X;
                    currentCenterPixels.Y += pixelDelta.Y;
                    break;

                case Key.End:
                    currentCenterPixels.X -= pixelDelta.X;
                    currentCenterPixels.Y += pixelDelta.Y;
                    break;
            }

            return currentCenterPixels;
        }

        private void SetGeoCenter(Location oldCenter, Location newCenter)
        {
            // Without the template image and a provider, nothing happens, not even the events.
            if (this.MasterImage != null && this.Provider != null)
            {
                if (this.CenterChanging != null)
                {
                    PropertyChangingEventArgs eventArgs = new PropertyChangingEventArgs();
                    eventArgs.PropertyName = "Center";
                    eventArgs.OldValue = oldCenter;
                    eventArgs.NewValue = newCenter;
                    // CenterChanging is raised after the value has already been stored, with the
                    // old and new locations.
                    this.CenterChanging(this, eventArgs);
                }

                this.UpdateLogicalOrigin(newCenter);
                if (this.CenterChanged != null)
                {
                    // CenterChanged passes null event args.
                    this.CenterChanged(this, null);
                }

                // Marks a pan, so the next finished image motion raises PanningFinished.
                this.panningStarted = true;
            }
        }

        private void SetupMultiscaleImageEventsToLayer(ILayer layer, bool clear)
        {
            // A missing image or layer makes this a no-op; clear set to true detaches both events.
            if (this.MasterImage != null && layer != null)
            {
                if (clear)
                {
                    this.MasterImage.ViewportChanged -= layer.MultiscaleImage_ViewportChanged;
                    this.MasterImage.MotionFinished -= layer.MultiscaleImage_MotionFinished;
                }
                else
                {
                    this.MasterImage.ViewportChanged += layer.MultiscaleImage_ViewportChanged;
                    this.MasterImage.MotionFinished += layer.MultiscaleImage_MotionFinished;
                }
            }
        }

        private void UpdateGeoBounds()
        {
            Location newGeoBoundsNW = this.GeoBoundsNW;
            // GeoBounds is replaced only when both corners are non-empty. Clearing one corner
            // leaves the previous GeoBounds in place.
            if (!newGeoBoundsNW.IsEmpty)
            {
                if (!this.GeoBoundsSE.IsEmpty)
                {
                    this.GeoBounds = new LocationRect(this.GeoBoundsNW, this.GeoBoundsSE);
                }
            }
        }

        private void UpdateLogicalOrigin(Location geoCenter)
        {
            if (this.Provider != null)
            {
                // ZoomPoint is left at the logical center.
                this.ZoomPoint = this.SpatialReference.GeographicToLogical(geoCenter);
                Point logicalCenter = this.spatialReference.GeographicToLogical(geoCenter);
                // Half the viewport in logical units is subtracted to move from the center to the
                // top-left. A 1024x768 control with 256-pixel tiles at zoom 2 spans 1 by 0.75
                // logical units, so the origin is the center minus (0.5, 0.375).
                double deltaXLogical = (this.ActualWidth / this.Provider.TileSize.Width) / Math.Pow(2, this.ZoomLevel);
                double deltaYLogical = (this.ActualHeight / this.Provider.TileSize.Height) / Math.Pow(2, this.ZoomLevel);
                logicalCenter.X = logicalCenter.X - (deltaXLogical / 2.0);
                logicalCenter.Y = logicalCenter.Y - (deltaYLogical / 2.0);
                this.LogicalOrigin = logicalCenter;
            }
        }

        private void UseSpringAnimationsChanged()
        {
            if (this.MasterImage != null)
            {
                // The master image and the tile images of providers without their own GeoBounds
                // follow the setting; other presenters are left alone. Before the template exists
                // nothing is applied here, and MSImage_MotionFinished applies the setting later.
                this.MasterImage.UseSprings = this.UseSpringAnimations;

                foreach (MapProviderBase mapProvider in this.Providers)
                {
                    if (mapProvider.GeoBounds.IsEmpty && mapProvider.TilePresenter != null)
                    {
                        var tilePresenterMultiscaleImage = mapProvider.TilePresenter.UIElement as MultiScaleImage;
                        if (tilePresenterMultiscaleImage != null)
                        {
                            tilePresenterMultiscaleImage.UseSprings = this.UseSpringAnimations;
                        }
                    }
                }
            }
        }

        private void ViewportMotion(bool started)
        {
            foreach (object item in this.Items)
            {
                InformationLayer layer = item as InformationLayer;
                if (layer != null && layer.LayerCanvas != null && layer.LayerCanvas.ItemsPresenter != null)
                {
                    // Rounding is off while the viewport moves. Afterwards each layer returns to
                    // its own UseLayoutRounding value.
                    layer.LayerCanvas.ItemsPresenter.UseLayoutRounding = !started && layer.UseLayoutRounding;
                }
            }
        }

        private void SetupAnimationModeBinding()
        {
            // Binds the image's SpringAnimationsMode to this map's property, so later changes
            // reach the image without a change callback.
            var bindingTilesLayerMode = new Binding();
            bindingTilesLayerMode.Source = this;
            bindingTilesLayerMode.Path = new PropertyPath(RadMap.SpringAnimationsModeProperty);
            this.MasterImage.SetBinding(Telerik.Windows.Controls.Map.MultiScaleImage.SpringAnimationsModeProperty, bindingTilesLayerMode);
        }
        #endregion
    }
}
