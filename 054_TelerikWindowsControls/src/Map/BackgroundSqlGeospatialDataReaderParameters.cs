/*
 * Carries the reader's settings to the background reader: Source, geospatial property name, and
 * whether shapes get the source hash.
 */
using System.Collections;

namespace Telerik.Windows.Controls.Map
{
    internal class BackgroundSqlGeospatialDataReaderParameters : BackgroundReaderBaseParameters
    {
        public string GeospatialPropertyName { get; set; }

        public bool MarkShapes { get; set; }

        public IEnumerable Source { get; set; }
    }
}
