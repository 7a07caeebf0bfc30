using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Input;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Base class for all map layers.
    /// </summary>
    public abstract class MapLayer : ItemsControl, ILayer
    {
        /// <summary>
        /// A weak reference to the owning RadMap. See MapControl for how it is read and replaced.
        /// </summary>
        private WeakReference mapControl;

        /// <summary>
        /// Identifies the <see cref="BaseZoomLevelProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BaseZoomLevelProperty = DependencyProperty.RegisterAttached("BaseZoomLevel", typeof(double), typeof(MapLayer), new PropertyMetadata(double.NaN, LocationChangedHandler));

        /// <summary>
        /// Identifies the <see cref="HotSpotProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HotSpotProperty = DependencyProperty.RegisterAttached("HotSpot", typeof(HotSpot), typeof(MapLayer), new PropertyMetadata(null, LocationChangedHandler));

        /// <summary>
        /// Identifies the <see cref="GeographicalSizeProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GeographicalSizeProperty = DependencyProperty.RegisterAttached("GeographicalSize", typeof(Location), typeof(MapLayer), new PropertyMetadata(Location.Empty, GeographicalSizeChangedHandler));

        /// <summary>
        /// Identifies the <see cref="LocationProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LocationProperty = DependencyProperty.RegisterAttached("Location", typeof(Location), typeof(MapLayer), new PropertyMetadata(Location.Empty, LocationChangedHandler));

        /// <summary>
        /// Identifies the <see cref="MaxScaleProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxScaleProperty = DependencyProperty.RegisterAttached("MaxScale", typeof(double), typeof(MapLayer), new PropertyMetadata(double.NaN, LocationChangedHandler));

        /// <summary>
        /// Identifies the <see cref="MinScaleProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinScaleProperty = DependencyProperty.RegisterAttached("MinScale", typeof(double), typeof(MapLayer), new PropertyMetadata(double.NaN, LocationChangedHandler));

        /// <summary>
        /// Identifies the <see cref="ZoomRangeProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomRangeProperty = DependencyProperty.RegisterAttached("ZoomRange", typeof(ZoomRange), typeof(MapLayer), new PropertyMetadata(ZoomRange.Empty, LocationChangedHandler));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapLayer"/> class.
        /// </summary>
        protected MapLayer()
        {
            // The clip is first applied on Loaded, once the map has an actual size.
            this.Loaded += new RoutedEventHandler(this.BaseLayer_Loaded);
        }

        /// <summary>
        /// Gets or sets the <see cref="RadMap"/> control associated with this layer.
        /// This is called by the <see cref="RadMap"/> when this layer is added/removed from <see cref="RadMap"/> visual tree.
        /// </summary>
        /// <value>The <see cref="RadMap"/> control associated with this layer.</value>
        public RadMap MapControl
        {
            get
            {
                // The map is held through a WeakReference, so the layer does not keep the map
                // alive. A collected map reads as null.
                if (this.mapControl != null && this.mapControl.IsAlive)
                {
                    return this.mapControl.Target as RadMap;
                }

                return null;
            }
            set
            {
                RadMap oldMap = null;
                // The previous map is read before the reference is replaced, so OnMapChanged
                // receives both the old and the new map. It is null when the old one was already
                // collected.
                if (this.mapControl != null && this.mapControl.IsAlive)
                {
                    oldMap = this.mapControl.Target as RadMap;
                }

                // Setting null drops the reference entirely, so later reads return null without
                // checking IsAlive.
                this.mapControl = value != null ? new WeakReference(value) : null;
                // This is raised on every assignment, including setting the same map again or null
                // twice. Derived layers must tolerate an old map equal to the new one.
                this.OnMapChanged(oldMap, value);
            }
        }

        /// <summary>
        /// Gets the value of the <see cref="BaseZoomLevelProperty"/> attached to the specified element.
        /// </summary>
        /// <returns>The <see cref="double"/> value of the <see cref="BaseZoomLevelProperty"/> attached to the specified element. When the value is not set the <see cref="BaseZoomLevelProperty"/> metadata default value is returned.</returns>
        /// <param name="element">The element from which the property value is read.</param>
        public static double GetBaseZoomLevel(DependencyObject element)
        {
            return (double)element.GetValue(MapLayer.BaseZoomLevelProperty);
        }

        /// <summary>
        /// Gets the value of the <see cref="HotSpotProperty"/> attached to the specified element.
        /// </summary>
        /// <returns>The <see cref="HotSpot"/> value of the <see cref="HotSpotProperty"/> attached to the specified element. When the value is not set the <see cref="HotSpotProperty"/> metadata default value is returned.</returns>
        public static HotSpot GetHotSpot(DependencyObject element)
        {
            return (HotSpot)element.GetValue(MapLayer.HotSpotProperty);
        }

        /// <summary>
        /// Gets the value of the <see cref="GeographicalSizeProperty"/> attached to the specified element.
        /// </summary>
        /// <returns>The <see cref="Location"/> value of the <see cref="GeographicalSizeProperty"/> attached to the specified element. When the value is not set the <see cref="GeographicalSizeProperty"/> metadata default value is returned.</returns>
        public static Location GetGeographicalSize(DependencyObject element)
        {
            return (Location)element.GetValue(MapLayer.GeographicalSizeProperty);
        }

        /// <summary>
        /// Gets the value of the <see cref="LocationProperty"/> attached to the specified element.
        /// </summary>
        /// <returns>The <see cref="Location"/> value of the <see cref="LocationProperty"/> attached to the specified element. When the value is not set the <see cref="LocationProperty"/> metadata default value is returned.</returns>
        /// <param name="element">The element from which the property value is read.</param>
        public static Location GetLocation(DependencyObject element)
        {
            return (Location)element.GetValue(MapLayer.LocationProperty);
        }

        /// <summary>
        /// Gets the value of the <see cref="MaxScaleProperty"/> attached to the specified element.
        /// </summary>
        /// <returns>The <see cref="double"/> value of the <see cref="MaxScaleProperty"/> attached to the specified element. When the value is not set the <see cref="MaxScaleProperty"/> metadata default value is returned.</returns>
        /// <param name="element">The element from which the property value is read.</param>
        public static double GetMaxScale(DependencyObject element)
        {
            return (double)element.GetValue(MapLayer.MaxScaleProperty);
        }

        /// <summary>
        /// Gets the value of the <see cref="MinScaleProperty"/> attached to the specified element.
        /// </summary>
        /// <returns>The <see cref="double"/> value of the <see cref="MinScaleProperty"/> attached to the specified element. When the value is not set the <see cref="MinScaleProperty"/> metadata default value is returned.</returns>
        /// <param name="element">The element from which the property value is read.</param>
        public static double GetMinScale(DependencyObject element)
        {
            return (double)element.GetValue(MapLayer.MinScaleProperty);
        }

        /// <summary>
        /// Gets the value of the <see cref="ZoomRangeProperty"/> attached to the specified element.
        /// </summary>
        /// <returns>The <see cref="ZoomRange"/> value of the <see cref="ZoomRangeProperty"/> attached to the specified element. When the value is not set the <see cref="ZoomRangeProperty"/> metadata default value is returned.</returns>
        /// <param name="element">The element from which the property value is read.</param>
        public static ZoomRange GetZoomRange(DependencyObject element)
        {
            return (ZoomRange)element.GetValue(MapLayer.ZoomRangeProperty);
        }

        /// <summary>
        /// Sets the value of the attached <see cref="BaseZoomLevelProperty"/> property to a specified element.
        /// </summary>
        /// <param name="element">The element to which to write the attached property.</param>
        /// <param name="value">The value to set.</param>
        public static void SetBaseZoomLevel(DependencyObject element, double value)
        {
            element.SetValue(MapLayer.BaseZoomLevelProperty, value);
        }

        /// <summary>
        /// Sets the value of the attached <see cref="HotSpotProperty"/> property to a specified element.
        /// </summary>
        /// <param name="element">The element to which to write the attached property.</param>
        /// <param name="value">The <see cref="HotSpot"/> value to set.</param>
        public static void SetHotSpot(DependencyObject element, HotSpot value)
        {
            element.SetValue(MapLayer.HotSpotProperty, value);
        }

        /// <summary>
        /// Sets the value of the attached <see cref="GeographicalSizeProperty"/> property to a specified element.
        /// </summary>
        /// <param name="element">The element to which to write the attached property.</param>
        /// <param name="value">The <see cref="Location"/> value to set.</param>
        public static void SetGeographicalSize(DependencyObject element, Location value)
        {
            element.SetValue(MapLayer.GeographicalSizeProperty, value);
        }

        /// <summary>
        /// Sets the value of the attached <see cref="LocationProperty"/> property to a specified element.
        /// </summary>
        /// <param name="element">The element to which to write the attached property.</param>
        /// <param name="value">The <see cref="Location"/> value to set.</param>
        public static void SetLocation(DependencyObject element, Location value)
        {
            element.SetValue(MapLayer.LocationProperty, value);
        }

        /// <summary>
        /// Sets the value of the attached <see cref="MaxScaleProperty"/> property to a specified element.
        /// </summary>
        /// <param name="element">The element to which to write the attached property.</param>
        /// <param name="value">The value to set.</param>
        public static void SetMaxScale(DependencyObject element, double value)
        {
            element.SetValue(MapLayer.MaxScaleProperty, value);
        }

        /// <summary>
        /// Sets the value of the attached <see cref="MinScaleProperty"/> property to a specified element.
        /// </summary>
        /// <param name="element">The element to which to write the attached property.</param>
        /// <param name="value">The value to set.</param>
        public static void SetMinScale(DependencyObject element, double value)
        {
            element.SetValue(MapLayer.MinScaleProperty, value);
        }

        /// <summary>
        /// Sets the value of the attached <see cref="ZoomRangeProperty"/> property to a specified element.
        /// </summary>
        /// <param name="element">The element to which to write the attached property.</param>
        /// <param name="value">The <see cref="ZoomRange"/> value to set.</param>
        public static void SetZoomRange(DependencyObject element, ZoomRange value)
        {
            element.SetValue(MapLayer.ZoomRangeProperty, value);
        }

        /// <summary>
        /// Called when the <see cref="MapLayer.MapControl"/> changes.
        /// </summary>
        /// <param name="oldMap">The old map.</param>
        /// <param name="newMap">The new map.</param>
        protected abstract void OnMapChanged(RadMap oldMap, RadMap newMap);

        /// <summary>
        /// Sets the clip of the layer.
        /// </summary>
        /// <param name="size">The size.</param>
        protected abstract void SetClip(Size size);

        /// <summary>
        /// Disposes the layer.
        /// </summary>
        public virtual void Dispose()
        {
            // Clearing the map runs OnMapChanged with a null new map, which gives derived layers a
            // chance to detach from the old map.
            this.MapControl = null;
        }

        /// <summary>
        /// Called when the associated <see cref="T:Telerik.Windows.Controls.Map.MultiscaleImage"/> has finished its motion.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        public virtual void MultiscaleImage_MotionFinished(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Called when the ViewportChanged event on the parent <see cref="T:Telerik.Windows.Controls.Map.MultiscaleImage"/> is fired.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        public virtual void MultiscaleImage_ViewportChanged(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// When overridden in a derived class, participates in rendering operations
        /// that are directed by the layout system. The application of layout to child elements is directed by the layout system.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The clip is reset to the final size on every arrange pass, so the layer stays
            // clipped to its area when the map resizes.
            this.SetClip(finalSize);
            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Changes the hotspot.
        /// </summary>
        /// <param name="source">The source.</param>
        private static void HotspotChangedHandler(DependencyObject source)
        {
            FrameworkElement item = source as FrameworkElement;
        }

        /// <summary>
        /// Changes the geographical size.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void GeographicalSizeChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            FrameworkElement item = source as FrameworkElement;
        }

        /// <summary>
        /// Parents of type.
        /// </summary>
        /// <typeparam name="T1">The type of the 1.</typeparam>
        /// <typeparam name="T2">The type of the 2.</typeparam>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        private static T1 ParentOfType<T1, T2>(UIElement element) where T1 : DependencyObject
        {
            // A null element has no parents, so null is returned at once.
            if (element == null)
            {
                return null;
            }

            DependencyObject parent = VisualTreeHelper.GetParent(element);
            // The walk stops at the first ancestor of either type. Because only a T1 is returned,
            // reaching T2 first, such as the owning layer, yields null and keeps the search from
            // leaving that layer.
            while (parent != null && (!(parent is T1) && !(parent is T2)))
            {
                DependencyObject d = VisualTreeHelper.GetParent(parent);
                // When there is no visual parent, the logical parent is used instead. This lets
                // the walk continue through content that is not connected visually.
                if (d != null)
                {
                    parent = d;
                }
                else
                {
                    FrameworkElement fe = parent as FrameworkElement;
                    if (fe == null)
                    {
                        // An element that is not a FrameworkElement has no logical parent to try,
                        // so the walk ends and null is returned unless the current node is already
                        // a T1.
                        break;
                    }

                    parent = fe.Parent;
                }
            }

            return parent as T1;
        }

        /// <summary>
        /// Changes the location.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void LocationChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Map shapes are not placed by this layer directly. They forward the changed value to
            // their item container, and every other element is re-arranged or moved on whichever
            // layer hosts it.
            MapShape mapShape = source as MapShape;
            if (mapShape == null)
            {
                ////if the source is an ItemsControl or an element from its visual tree we need to check if a VisualizationLayer is applicable and if the element needs to be re-arranged
                FrameworkElement element = source as FrameworkElement;
                if (element != null)
                {
                    // The layer recorded for an item container is held weakly. A collected or
                    // missing layer falls through to a visual tree search, so items keep working
                    // before the container is registered.
                    WeakReference weakRef = element.GetValue(VisualizationLayer.LayerForItemContainerProperty) as WeakReference;
                    VisualizationLayer parentVisualizationLayer = weakRef != null && weakRef.IsAlive ? weakRef.Target as VisualizationLayer : null;
                    if (parentVisualizationLayer == null)
                    {
                        parentVisualizationLayer = element.GetParent<VisualizationLayer>();
                    }

                    // Only a Location value is passed on. For the scale, zoom, hot spot and base
                    // zoom properties the check receives Location.Empty, so the layer decides from
                    // the element alone.
                    Location newLocation = eventArgs.NewValue is Location ? (Location)eventArgs.NewValue : Location.Empty;
                    // Once a visualization layer has re-arranged the item, the information and
                    // dynamic layer paths are skipped, so one change is never handled by two
                    // layers.
                    if (parentVisualizationLayer != null && parentVisualizationLayer.IsItemRequireArrangement(element, newLocation))
                    {
                        parentVisualizationLayer.ArrangeItem(element);
                        return;
                    }
                }

                ContentPresenter contentPresenter = source as ContentPresenter;
                // A content presenter that wraps a MapShape is handled even before layout. Any
                // other element must already have a non-zero actual size, so unmeasured items are
                // skipped.
                if ((contentPresenter != null && contentPresenter.Content is MapShape) || (element != null && element.ActualWidth > 0 && element.ActualHeight > 0))
                {
                    InformationLayer informationLayer = element.GetParent<InformationLayer>();
                    if (informationLayer != null)
                    {
                        // The region is captured before it is recomputed from the items. That lets
                        // the comparison below tell whether the items changed the layer's extent.
                        LocationRect currentRegion = informationLayer.Region;

                        ////If the region is overwritten while we are in deferred region change don't update the homeregion
                        informationLayer.SetRegionFromItems();
                        // If the region changed, the whole layer is laid out again, so arranging
                        // this single item would be redundant. It is arranged here only when the
                        // region stayed the same.
                        if (currentRegion == informationLayer.Region)
                        {
                            ////re-arrangement of the current item is nessesary only if the size of the information layer wasn't changed
                            contentPresenter = MapLayer.ParentOfType<ContentPresenter, InformationLayer>(element);
                            if (contentPresenter != null)
                            {
                                informationLayer.ArrangeItem(contentPresenter);
                            }
                            else
                            {
                                informationLayer.ArrangeItem(element);
                            }
                        }
                    }

                    // This runs independently of the information layer branch, so an element with
                    // both kinds of ancestor is updated on each.
                    DynamicLayer dynamicLayer = element.GetParent<DynamicLayer>();
                    if (dynamicLayer != null)
                    {
                        // The container is moved when there is one, for the same reason as in the
                        // information layer: the dynamic layer positions its containers.
                        contentPresenter = MapLayer.ParentOfType<ContentPresenter, DynamicLayer>(element);
                        if (contentPresenter != null)
                        {
                            dynamicLayer.MoveItem(contentPresenter, MapLayer.GetLocation(element));
                        }
                        else
                        {
                            dynamicLayer.MoveItem(element, MapLayer.GetLocation(element));
                        }
                    }
                }
            }
            else
            {
                // A map shape that is not yet on a map canvas has no layer to forward to, and the
                // change is ignored.
                if (mapShape.MapCanvas != null)
                {
                    ////if the source is a map-shape element we check if it is an item of an information layer
                    InformationLayer layer = mapShape.MapCanvas.Layer;
                    if (layer == null)
                    {
                        layer = mapShape.GetParent<InformationLayer>();
                    }

                    if (layer != null)
                    {
                        // When the shape is not itself an item of the layer, its data context is
                        // tried. This covers shapes generated from bound data items.
                        ContentPresenter element = layer.ItemContainerGenerator.ContainerFromItem(mapShape) as ContentPresenter;
                        if (element == null && mapShape.DataContext != null)
                        {
                            element = layer.ItemContainerGenerator.ContainerFromItem(mapShape.DataContext) as ContentPresenter;
                        }

                        if (element != null)
                        {
                            // The same attached property is copied to the container. That raises
                            // this handler again for the container, which then takes the element
                            // branch above.
                            element.SetValue(eventArgs.Property, eventArgs.NewValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Loaded event of the BaseLayer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BaseLayer_Loaded(object sender, RoutedEventArgs e)
        {
            // Before a map is assigned there is no area to clip to, so the clip is left to the
            // next arrange pass.
            if (this.MapControl != null)
            {
                // The map's actual size is used because the layer may not have been arranged yet
                // when Loaded fires.
                Size areaSize = new Size(this.MapControl.ActualWidth, this.MapControl.ActualHeight);
                this.SetClip(areaSize);
            }
        }
    }
}
