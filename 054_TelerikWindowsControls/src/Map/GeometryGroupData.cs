/*
 * Combines several GeometryData children into one shape. Its path markup starts with a fill-rule
 * prefix followed by each child's markup. The group's bounds are the union of the children's
 * bounds, and a bounds change in any subscribed child makes the group recompute its own. Shifting,
 * projecting and the shape base point are passed down to every child, and Dispose detaches the
 * handlers, disposes each child and empties the collection.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a collection of Geometry objects that are combined into a 
    /// single Geometry as owned by a GeometryGroup object.
    /// </summary>
    public class GeometryGroupData : GeometryData
    {
        #region Private members

        private GeometryDataCollection children;
        private FillRule fillRule;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the GeometryGroupData class.
        /// </summary>
        public GeometryGroupData()
        {
            // EvenOdd is the fill rule until FillRule is set.
            this.fillRule = FillRule.EvenOdd;
            this.children = new GeometryDataCollection();
            this.Children.CollectionChanged += this.ChildrenCollectionChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the list of Geometry objects in the GeometryGroup.
        /// </summary>
        public GeometryDataCollection Children
        {
            get
            {
                return this.children;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates how to determine
        /// how the interior fill of the shape is determined.
        /// </summary>
        public FillRule FillRule
        {
            get
            {
                return this.fillRule;
            }

            set
            {
                this.fillRule = value;
                this.OnGeometryChanged();
                this.OnPropertyChanged("FillRule");
            }
        }

        #endregion

        #region Internal Methods

        internal override void Dispose()
        {
            // Unsubscribing first means the Clear below does not trigger a bounds refresh.
            this.Children.CollectionChanged -= this.ChildrenCollectionChanged;
            foreach (GeometryData child in this.Children)
            {
                child.GeometryBoundsChanged -= this.ChildGeometryBoundsChanged;
                child.Dispose();
            }

            this.Children.Clear();
        }

        internal override void ShiftFromBase(Location shift)
        {
            foreach (GeometryData child in this.Children)
            {
                child.ShiftFromBase(shift);
            }

            // Bounds are recomputed once, after all children have moved.
            this.OnGeometryChanged();
        }

        internal override void CalculateLogicalCoordinates(ISpatialReference spatialReference)
        {
            foreach (GeometryData child in this.children)
            {
                child.CalculateLogicalCoordinates(spatialReference);
            }
        }

        internal override string GetScreenGeometry(
            LogicalToScreenParameters logicalToScreenParameters, 
            Point basePoint)
        {
            StringBuilder builder = new StringBuilder();
            // In path markup, F0 selects EvenOdd and F1 Nonzero.
            builder.AppendFormat("F{0} ", this.FillRule == FillRule.EvenOdd ? "0" : "1");

            string currentGeometry;
            foreach (GeometryData geometry in this.children)
            {
                currentGeometry = geometry.GetScreenGeometry(
                    logicalToScreenParameters, 
                    basePoint);
                // A child's own fill prefix, such as a nested group's, is cut by dropping its
                // first two characters, because only one fill rule may lead the combined string.
                if (!string.IsNullOrEmpty(currentGeometry) && currentGeometry.StartsWith("F"))
                {
                    currentGeometry = currentGeometry.Substring(2);
                }

                builder.Append(currentGeometry);
                builder.Append(" ");
            }

            string result = builder.ToString();
            return result;
        }

        internal override void UpdateGeoBounds()
        {
            // An empty corner means no child has been seen yet. With no children, the group ends
            // with Location.Empty and a 0 by 0 size.
            Location calculatedNorthwest = Location.Empty;
            Size calculatedGeoSize = new Size(0, 0);
            foreach (GeometryData geometry in this.Children)
            {
                // The handler is removed while the child refreshes, so a bounds event from it does
                // not call back into this method. Re-adding it afterwards leaves the child
                // subscribed, even if it was already added through Children.
                geometry.GeometryBoundsChanged -= this.ChildGeometryBoundsChanged;
                geometry.RefreshGeoBounds();
                geometry.GeometryBoundsChanged += this.ChildGeometryBoundsChanged;
                if (calculatedNorthwest.IsEmpty)
                {
                    calculatedNorthwest = geometry.Northwest;
                }
                else
                {
                    // When a child reaches further north or further west, the corner moves and the
                    // size grows by the distance moved, so earlier children stay covered.
                    if (calculatedNorthwest.Latitude < geometry.Northwest.Latitude)
                    {
                        calculatedGeoSize.Height += geometry.Northwest.Latitude - calculatedNorthwest.Latitude;
                        calculatedNorthwest.Latitude = geometry.Northwest.Latitude;
                    }

                    if (geometry.Northwest.Longitude < calculatedNorthwest.Longitude)
                    {
                        calculatedGeoSize.Width += calculatedNorthwest.Longitude - geometry.Northwest.Longitude;
                        calculatedNorthwest.Longitude = geometry.Northwest.Longitude;
                    }
                }

                // The size then also stretches to reach this child's south and east edges. For
                // example, a first child at lat 10, lon 0, 5 wide by 4 high, then a second at lat
                // 12, lon 3, 2 wide by 1 high, give a corner at lat 12, lon 0 and a size 5 wide by
                // 6 high.
                calculatedGeoSize = new Size(
                    Math.Max(calculatedGeoSize.Width, geometry.Northwest.Longitude - calculatedNorthwest.Longitude + geometry.GeoSize.Width), 
                    Math.Max(calculatedGeoSize.Height, calculatedNorthwest.Latitude - geometry.Northwest.Latitude + geometry.GeoSize.Height));
            }

            this.Northwest = calculatedNorthwest;
            this.GeoSize = calculatedGeoSize;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Called when the ShapeBasePoint is changed.
        /// </summary>
        protected override void OnShapeBasePointChanged()
        {
            // Every child gets the same base point, so they all move relative to one reference.
            foreach (GeometryData child in this.Children)
            {
                child.ShapeBasePoint = this.ShapeBasePoint;
            }
        }

        #endregion

        #region Private methods

        private void ChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (object unit in e.OldItems)
                {
                    // Only MapGeometry items get the bounds handler here. OnGeometryChanged then
                    // reaches UpdateGeoBounds, which subscribes every child, unless initialization
                    // is in progress.
                    MapGeometry subGeometry = unit as MapGeometry;
                    if (subGeometry != null)
                    {
                        subGeometry.GeometryBoundsChanged -= this.ChildGeometryBoundsChanged;
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (object unit in e.NewItems)
                {
                    MapGeometry subGeometry = unit as MapGeometry;
                    if (subGeometry != null)
                    {
                        subGeometry.GeometryBoundsChanged += this.ChildGeometryBoundsChanged;
                    }
                }
            }

            this.OnGeometryChanged();
        }

        private void ChildGeometryBoundsChanged(object sender, System.EventArgs e)
        {
            // Forcing the flag makes the group raise its own GeometryBoundsChanged even if its
            // union comes out unchanged.
            this.ForceGeometryBoundsChanged = true;
            this.RefreshGeoBounds();
        }

        #endregion

    }
}
