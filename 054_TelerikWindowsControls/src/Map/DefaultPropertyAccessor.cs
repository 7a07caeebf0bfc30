namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Represents the default implementation of IMapPropertyAccessor.
    /// </summary>
    public class DefaultPropertyAccessor : IMapPropertyAccessor
    {
        private Type itemType;
        private PropertyInfo baseZoomLevelProperty;
        private PropertyInfo hotspotProperty;
        private PropertyInfo locationProperty;
        private PropertyInfo maxScaleProperty;
        private PropertyInfo minScaleProperty;
        private PropertyInfo indexProperty;
        private PropertyInfo zoomRangeProperty;

        /// <summary>
        /// Creates a new instance of the <see cref="DefaultPropertyAccessor"/> class.
        /// </summary>
        /// <param name="itemType">The type of the items.</param>
        public DefaultPropertyAccessor(Type itemType)
        {
            this.itemType = itemType;

            // The first public property of type Location, ZoomRange or HotSpot is used, whatever
            // its name; double and int properties are matched by name instead.
            var pi = itemType.GetProperties();
            foreach (var p in pi)
            {
                if (p.PropertyType == typeof(Location) && this.locationProperty == null)
                {
                    this.locationProperty = p;
                }
                else if (p.PropertyType == typeof(ZoomRange) && this.zoomRangeProperty == null)
                {
                    this.zoomRangeProperty = p;
                }
                else if (p.PropertyType == typeof(HotSpot) && this.hotspotProperty == null)
                {
                    this.hotspotProperty = p;
                }
                else if (p.PropertyType == typeof(double))
                {
                    switch (p.Name)
                    {
                        case "BaseZoomLevel":
                            this.baseZoomLevelProperty = p;
                            break;
                        case "MaxScale":
                            this.maxScaleProperty = p;
                            break;
                        case "MinScale":
                            this.minScaleProperty = p;
                            break;
                    }
                }
                else if (p.PropertyType == typeof(int))
                {
                    switch (p.Name)
                    {
                        case "ZIndex":
                            this.indexProperty = p;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a double value.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <param name="dataMember">The data member to fetch.</param>
        /// <returns>The value of the property.</returns>
        public double GetDouble(object item, DataMember dataMember)
        {
            double returnValue = double.NaN;
            PropertyInfo pi = null;

            // Items not assignable to the scanned type give NaN, which callers treat as "not set".
            // A null item throws.
            if (itemType.IsAssignableFrom(item.GetType()))
            {
                switch (dataMember)
                {
                    case DataMember.MaxScale:
                        pi = this.maxScaleProperty;
                        break;
                    case DataMember.MinScale:
                        pi = this.minScaleProperty;
                        break;
                    case DataMember.ZoomLevel:
                        pi = this.baseZoomLevelProperty;
                        break;
                    default:
                        break;
                }

                if (pi != null)
                {
                    // Values are read by reflection on every call; only the PropertyInfo lookup is
                    // cached.
                    returnValue = (double)pi.GetValue(item, null);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the hotspot of an item.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>The associated <see cref="HotSpot"/> instance.</returns>
        public HotSpot GetHotspot(object item)
        {
            HotSpot returnValue = null;
            if (itemType.IsAssignableFrom(item.GetType()) && this.hotspotProperty != null)
            {
                returnValue = this.hotspotProperty.GetValue(item, null) as HotSpot;
            }
            return returnValue;
        }

        /// <summary>
        /// Gets the location of an item.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>The associated <see cref="Location"/> instance.</returns>
        public Location GetLocation(object item)
        {
            Location returnValue = Location.Empty;
            if (itemType.IsAssignableFrom(item.GetType()) && this.locationProperty != null)
            {
                returnValue = (Location)this.locationProperty.GetValue(item, null);
            }
            return returnValue;
        }

        /// <summary>
        /// Gets the ZIndex of an item.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>The associated ZIndex.</returns>
        public int GetZIndex(object item)
        {
            // int.MinValue is returned when the type has no ZIndex property.
            int returnValue = int.MinValue;
            if (itemType.IsAssignableFrom(item.GetType()) && this.indexProperty != null)
            {
                returnValue = (int)this.indexProperty.GetValue(item, null);
            }
            return returnValue;
        }

        /// <summary>
        /// Gets the zoom range of an item.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>The associated <see cref="ZoomRange"/> instance.</returns>
        public ZoomRange GetZoomRange(object item)
        {
            ZoomRange returnValue = ZoomRange.Empty;
            if (itemType.IsAssignableFrom(item.GetType()) && this.zoomRangeProperty != null)
            {
                returnValue = (ZoomRange)this.zoomRangeProperty.GetValue(item, null);
            }
            return returnValue;
        }
    }
}
