namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>
    /// Represents a map geometry that consists of multiple Geometry objects, specifying the geometry's fill rule.
    /// </summary>
    [ContentProperty("Children")]
    public class MapGeometryGroup : MapGeometry
    {
        /// <summary>
        /// The Children dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildrenProperty =
            DependencyProperty.Register("Children", typeof(MapGeometryCollection), typeof(MapGeometryGroup), new PropertyMetadata(null, ChildrenChangedHandler));

        /// <summary>
        /// The FillRule dependency property.
        /// </summary>
        public static readonly DependencyProperty FillRuleProperty =
            DependencyProperty.Register("FillRule", typeof(FillRule), typeof(MapGeometryGroup), new PropertyMetadata(FillRuleChangedHandler));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapGeometryGroup" /> class.
        /// </summary>
        public MapGeometryGroup()
        {
            // The collection is created and hooked here; ChildrenProperty has no public setter, so
            // no other collection replaces it.
            this.Geometry = new GeometryGroup();
            this.SetValue(ChildrenProperty, new MapGeometryCollection());
            this.Children.CollectionChanged -= this.ChildrenCollectionChanged;
            this.Children.CollectionChanged += this.ChildrenCollectionChanged;
        }

        /// <summary>
        /// Gets the collection of geometry objects that make up this <see cref="MapGeometryGroup"/> object.
        /// </summary>
        public MapGeometryCollection Children
        {
            get
            {
                return (MapGeometryCollection)this.GetValue(ChildrenProperty);
            }
        }

        /// <summary>
        /// Gets or sets the method that specifies how the intersecting areas contained in this geometry are combined. The default value of FillRule is EvenOdd.
        /// </summary>
        public FillRule FillRule
        {
            get
            {
                return (FillRule)this.GetValue(FillRuleProperty);
            }

            set
            {
                this.SetValue(FillRuleProperty, value);
            }
        }

        /// <summary>
        /// Disposes the geometry.
        /// </summary>
        internal override void Dispose()
        {
            // The group is unhooked from its collection first, so the Clear at the end does not
            // trigger another recalculation.
            this.Children.CollectionChanged -= this.ChildrenCollectionChanged;
            GeometryGroup geometryGroup = this.Geometry as GeometryGroup;
            if (geometryGroup != null)
            {
                geometryGroup.Children.Clear();
            }

            // Each child is unhooked from the group and disposed, so nested groups are disposed
            // recursively.
            foreach (MapGeometry geometry in this.Children)
            {
                geometry.GeometryBoundsChanged -= this.ChildGeometryBoundsChanged;
                geometry.Dispose();
            }

            this.Children.Clear();
        }

        /// <summary>
        /// Shifts the geometry from base location.
        /// </summary>
        /// <param name="shift">
        /// The distance of the shift in geo coordinates.
        /// </param>
        internal override void ShiftFromBase(Location shift)
        {
            foreach (MapGeometry geometry in this.Children)
            {
                geometry.ShiftFromBase(shift);
            }

            this.OnGeometryChanged();
        }

        /// <summary>
        /// Updates the location.
        /// </summary>
        internal override void UpdateLocation()
        {
            Location northwest = Location.Empty;
            Size size = new Size(0, 0);
            double east = 0;
            double south = 0;
            foreach (MapGeometry geometry in this.Children)
            {
                // The child is unhooked while it updates, so its own bounds events do not start
                // UpdateLocation on this group again; it is hooked again afterwards.
                geometry.GeometryBoundsChanged -= this.ChildGeometryBoundsChanged;
                geometry.UpdateLocation();
                geometry.GeometryBoundsChanged += this.ChildGeometryBoundsChanged;
                if (northwest.IsEmpty)
                {
                    northwest = geometry.Northwest;
                    east = geometry.Northwest.Longitude + geometry.GeoSize.Width;
                    south = geometry.Northwest.Latitude - geometry.GeoSize.Height;
                }
                else
                {
                    northwest = new Location(
                        Math.Max(northwest.Latitude, geometry.Northwest.Latitude),
                        Math.Min(northwest.Longitude, geometry.Northwest.Longitude));
                    east = Math.Max(east, geometry.Northwest.Longitude + geometry.GeoSize.Width);
                    south = Math.Min(south, geometry.Northwest.Latitude - geometry.GeoSize.Height);
                }

                // The size covers all children from the running northwest to the running
                // southeast extent, so its final value does not depend on the order of the children.
                // A child with an empty size adds no extent and leaves the size at least 0.
                size = new Size(
                    Math.Max(0, east - northwest.Longitude),
                    Math.Max(0, northwest.Latitude - south));
            }

            // With no children the group's northwest becomes Location.Empty and its size 0 by 0.
            this.Northwest = northwest;
            this.GeoSize = size;
        }

        /// <summary>
        /// Updates the geometry.
        /// </summary>
        internal override void UpdateGeometry()
        {
            if (this.MapControl != null)
            {
                GeometryGroup groupGeometry = this.Geometry as GeometryGroup;
                if (groupGeometry != null)
                {
                    // The WPF group is rebuilt from scratch each time, so it holds exactly the
                    // current children in their current order.
                    groupGeometry.Children.Clear();
                    foreach (MapGeometry geometry in this.Children)
                    {
                        // Children receive the group's canvas and map before they update, because
                        // their projection needs both; a child whose map changes recomputes its
                        // own bounds.
                        geometry.MapCanvas = this.MapCanvas;
                        geometry.MapControl = this.MapControl;
                        geometry.UpdateGeometry();
                        groupGeometry.Children.Add(geometry.Geometry);
                    }
                }
            }
        }

        /// <summary>
        /// Called when the shape base point has changed.
        /// </summary>
        protected override void OnShapeBasePointChanged()
        {
            foreach (MapGeometry geometry in this.Children)
            {
                // Every child uses the group's base point, so all children are drawn in one shared
                // coordinate space.
                geometry.ShapeBasePoint = this.ShapeBasePoint;
            }
        }

        /// <summary>
        /// Children changed hanlder.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="eventArgs">
        /// The event args.
        /// </param>
        private static void ChildrenChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapGeometryGroup geometryGroup = source as MapGeometryGroup;
            if (geometryGroup != null)
            {
                MapGeometryCollection oldGeometryCollection = eventArgs.OldValue as MapGeometryCollection;
                if (oldGeometryCollection != null)
                {
                    // The old collection is unhooked so that changes to it no longer update this
                    // group.
                    oldGeometryCollection.CollectionChanged -= geometryGroup.ChildrenCollectionChanged;
                }

                MapGeometryCollection newGeometryCollection = eventArgs.NewValue as MapGeometryCollection;
                if (newGeometryCollection != null)
                {
                    newGeometryCollection.CollectionChanged += geometryGroup.ChildrenCollectionChanged;
                }

                PropertyChangedHandler(source, eventArgs);
            }
        }

        /// <summary>
        /// Fill rule changed handler.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="eventArgs">
        /// The event args.
        /// </param>
        private static void FillRuleChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapGeometryGroup geometryGroup = source as MapGeometryGroup;
            if (geometryGroup != null)
            {
                GeometryGroup geometry = geometryGroup.Geometry as GeometryGroup;
                if (geometry != null)
                {
                    // The value is written straight to the WPF group; the bounds are not
                    // recalculated because the fill rule does not affect them.
                    geometry.FillRule = (FillRule)eventArgs.NewValue;
                }
            }
        }

        /// <summary>
        /// Children collection changed.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The event args.
        /// </param>
        private void ChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed children are unhooked so they no longer trigger updates of this group; after
            // a Reset, OldItems is null and nothing is unhooked.
            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    MapGeometry geometry = item as MapGeometry;
                    if (geometry != null)
                    {
                        geometry.GeometryBoundsChanged -= this.ChildGeometryBoundsChanged;
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    MapGeometry geometry = item as MapGeometry;
                    if (geometry != null)
                    {
                        geometry.GeometryBoundsChanged += this.ChildGeometryBoundsChanged;
                    }
                }
            }

            // Any change to the children recalculates the group bounds and rebuilds the WPF group.
            this.OnGeometryChanged();
        }

        /// <summary>
        /// Child geometry changed.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// The event args.
        /// </param>
        private void ChildGeometryBoundsChanged(object sender, EventArgs e)
        {
            // A change in a child's bounds only refreshes the group's bounds; the group's drawn
            // geometry is left as it is.
            this.UpdateLocation();
        }
    }
}
