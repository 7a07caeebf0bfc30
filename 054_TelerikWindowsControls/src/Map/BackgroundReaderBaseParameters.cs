/*
 * Carries the settings and the results (items, error, cancel state, reader ID) of one background
 * read between the reader and the work it runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    internal abstract class BackgroundReaderBaseParameters
    {
        public object UserState { get; set; }

        public ExtendedPropertySet ExtendedPropertySet { get; set; }
        public ICoordinateConverter CoordinateConverter { get; set; }
        public AsyncReaderBase AsyncReaderBase { get; set; }

        public BackgroundMapShapeDataReader BackgroundReader { get; set; }
        public int ReaderId { get; set; }
        public Exception Error { get; set; }

        public List<ExtendedDataProvider> Items { get; set; }

        public bool Cancelled { get; set; }

        public string ToolTipFormat { get; set; }
        public DataTemplate ToolTipTemplate { get; set; }
        public Style ToolTipStyle { get; set; }

        /// <summary>
        /// Builds a Location from the raw coordinates. When a CoordinateConverter is set, its
        /// output is returned instead, so parsed coordinates can come from another coordinate
        /// system.
        /// </summary>
        public Location GetLocation(double latitude, double longitude)
        {
            Location location = new Location(latitude, longitude);

            if (this.CoordinateConverter != null)
            {
                location = this.CoordinateConverter.ToLocation(location);
            }

            return location;
        }
    }
}
