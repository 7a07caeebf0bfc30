/*
 * Runs one derived WKT or WKB parser on a single geospatial value and turns any exception it
 * throws into a return value. A thread-pool work item can then cancel the whole read with that
 * error instead of failing on its own thread.
 */
using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Map
{
    internal abstract class BackgroundGeospatialParserBase
    {
        public BackgroundGeospatialParserBase(BackgroundSqlGeospatialDataReaderParameters parameters)
        {
            this.Parameters = parameters;
        }

        protected BackgroundSqlGeospatialDataReaderParameters Parameters { get; private set; }
        
        /// <summary>
        /// Returns null on success. Shapes added before a failure stay in parsedItems, but
        /// CreateShapesThread discards them whenever an exception comes back.
        /// </summary>
        public Exception Parse(List<ExtendedDataProvider> parsedItems, object geospatialObject)
        {
            Exception exception = null;

            try
            {
                this.ParseGeospatialObject(parsedItems, geospatialObject);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            return exception;
        }

        protected abstract void ParseGeospatialObject(List<ExtendedDataProvider> parsedItems, object geospatialObject);
    }
}
