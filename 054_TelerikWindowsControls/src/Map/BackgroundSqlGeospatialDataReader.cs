/*
 * Turns every record of a Source collection into map shapes on background threads.
 * ShapeProcessorThread copies the records into a list and reflects the properties of the first
 * record. It then queues one thread-pool item per record, which parses the geospatial value,
 * attaches the other properties as extended data and hands the shapes on. SynchronizationThread
 * sleeps on an auto-reset event that each finished item, the end of queuing and cancellation
 * signal. It reports progress and finishes only when queuing is done and no item is pending. The
 * two counters and the flags are shared across these threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Data;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Linq;

namespace Telerik.Windows.Controls.Map
{
    internal class BackgroundSqlGeospatialDataReader : BackgroundMapShapeDataReader
    {
        /// <summary>
        /// Several Set calls made before one wait collapse into a single wake-up, so
        /// SynchronizationThread re-reads the counters on every wake instead of counting signals.
        /// </summary>
        private AutoResetEvent synchronizationManager = new AutoResetEvent(false);

        /// <summary>
        /// Set when Source is a DataRowCollection or a DataTable. In that mode a value is read only
        /// when the row's table has a column of that name that is not DBNull; otherwise it stays
        /// null.
        /// </summary>
        private bool dataRowCollectionMode;

        private ExtendedPropertySet extendedPropertySet;

        /// <summary>
        /// Position in propertyInfo of the property named GeospatialPropertyName. A value of -1
        /// means no property matched, and ShapeProcessorThread then cancels with an
        /// ArgumentException.
        /// </summary>
        private int geospatialPropertyIndex;

        /// <summary>
        /// Source hash, written into each shape as "System.SourceHashCode" when MarkShapes is set.
        /// ClearSourceItems in AsyncSqlGeospatialDataReader compares against this value to remove
        /// the old shapes before a re-read.
        /// </summary>
        private int hashCode;

        private BackgroundSqlGeospatialDataReaderParameters parameters;

        /// <summary>
        /// Raised before a record is queued and lowered when its work item ends. It is changed only
        /// through Interlocked, because pool threads update it while SynchronizationThread reads
        /// it.
        /// </summary>
        private int pendingShapesCounter;

        private int processedShapesCounter;

        /// <summary>
        /// Positions in propertyInfo of the properties whose names are in extendedPropertySet;
        /// these are the values copied into each shape's ExtendedData.
        /// </summary>
        private Collection<int> propertiesIndex;

        /// <summary>
        /// Reflected from the first record's type and reused for every later record. While it is
        /// null, the first record has not been prepared yet.
        /// </summary>
        private PropertyInfo[] propertyInfo;

        /// <summary>
        /// Set by GetRecords before any record is queued, so GetProgress has its denominator from
        /// the start.
        /// </summary>
        private int recordCount;

        private bool shapeProcessorComplete;
        
        private bool synchronizationComplete;

        /// <summary>
        /// True when the geospatial property's type is anything other than byte[]. This picks
        /// BackgroundWktParser over BackgroundWkbParser for every record.
        /// </summary>
        private bool wktMode;

        public override void ReadAsync(BackgroundReaderBaseParameters backgroundParameters)
        {
            base.ReadAsync(backgroundParameters);
            // The parameters are stored before either thread starts, because both threads read
            // this field.
            this.parameters = backgroundParameters as BackgroundSqlGeospatialDataReaderParameters;
            BackgroundReaderHelper.StartBackgroundThread(this.ShapeProcessorThread);
            BackgroundReaderHelper.StartBackgroundThread(this.SynchronizationThread);
        }

        protected override int GetProgress()
        {
            // Example: with recordCount 8 and 3 records processed, 100.0*3/8 = 37.5, which rounds
            // to 38. An empty Source gives 0 instead of dividing by zero.
            var progress = this.recordCount > 0 ? (int)Math.Round((100.0 * this.processedShapesCounter) / this.recordCount) : 0;
            return progress;
        }
        
        /// <summary>
        /// Wakes a waiting SynchronizationThread so it re-checks whether it can finish. This is
        /// skipped once synchronization is complete, because Complete has disposed the event by
        /// then; the empty catch ignores a handle disposed in between.
        /// </summary>
        protected override void OnCancelled()
        {
            base.OnCancelled();
            if (!this.synchronizationComplete)
            {
                try
                {
                    this.synchronizationManager.Set();
                }
                catch
                {
                }
            }
        }

        private void Complete()
        {
            // After this disposal, a late Set from a work item throws ObjectDisposedException,
            // which CreateShapesThread swallows. Progress 100 is reported only when no error was
            // recorded, but CompleteLoading runs in both cases.
            this.synchronizationManager.Dispose();
            if (this.parameters.Error == null)
            {
                this.ReportProgress(100);
            }

            this.CompleteLoading();
        }

        /// <summary>
        /// Builds one ExtendedData per record from the shared property set. Each value comes from
        /// the reflected getter at the indexes in propertiesIndex, followed by the source hash when
        /// MarkShapes is set.
        /// </summary>
        private ExtendedData CreateExtendedData(object item)
        {
            var extendedData = new ExtendedData(this.extendedPropertySet);

            foreach (var index in this.propertiesIndex)
            {
                var property = this.propertyInfo[index];

                object value = null;
                if (this.dataRowCollectionMode)
                {
                    var dataRow = item as DataRow;
                    if (dataRow != null && dataRow.Table.Columns.Contains(property.Name) && dataRow[property.Name] != DBNull.Value)
                    {
                        value = property.GetValue(item, null);
                    }
                }
                else
                {
                    value = property.GetValue(item, null);
                }

                extendedData.SetValue(property.Name, value);
            }

            if (this.parameters.MarkShapes)
            {
                extendedData.SetValue("System.SourceHashCode", this.hashCode);
            }

            return extendedData;
        }

        private void CreatePropertiesIndex()
        {
            // Reset to -1 so a Source without the named property is detected after the loop.
            this.geospatialPropertyIndex = -1;
            this.propertiesIndex = new Collection<int>();
            for (int i = 0; i < this.propertyInfo.Length; i++)
            {
                var propertyInfo = this.propertyInfo[i];

                if (propertyInfo.Name == this.parameters.GeospatialPropertyName)
                {
                    this.geospatialPropertyIndex = i;
                    this.wktMode = propertyInfo.PropertyType != typeof(Byte[]);
                }

                // The geospatial property itself is left out of the set by CreatePropertySet, so
                // its raw value is not copied into the extended data.
                if (this.extendedPropertySet.ContainsKey(propertyInfo.Name))
                {
                    this.propertiesIndex.Add(i);
                }
            }
        }

        /// <summary>
        /// Starts from the helper's base set and adds every reflected property except the
        /// geospatial one, names already present, and properties whose getter takes parameters
        /// (indexers). Each added property gets a null default value.
        /// </summary>
        private void CreatePropertySet()
        {
            this.extendedPropertySet = ShapeReaderHelper.CreateExtendedPropertySet();

            object value = null;

            foreach (var prop in this.propertyInfo)
            {
                if (prop.Name != this.parameters.GeospatialPropertyName && !this.extendedPropertySet.ContainsKey(prop.Name) &&
                    prop.GetGetMethod().GetParameters().Length == 0)
                {
                    this.extendedPropertySet.Add(prop.Name, new ExtendedProperty(prop.Name, prop.Name, prop.PropertyType, value));
                }
            }
        }

        /// <summary>
        /// Pool work item for one record. The state is object[] {recordNumber, item}. A new parser
        /// is made for each call because the parsers keep per-parse state in fields, which
        /// concurrent pool threads must not share.
        /// </summary>
        private void CreateShapesThread(object state)
        {
            Exception ex = null;
            if (!this.CancellationPending)
            {
                var recordState = (object[])state;
                var recordNumber = (int)recordState[0];
                var item = recordState[1];
                
                var parser = this.GetParser();
                var geospatialObject = this.GetGeospatialObject(item);

                var parsedItems = new List<ExtendedDataProvider>();
                ex = parser.Parse(parsedItems, geospatialObject);

                // The shapes and extended data are used only when parsing succeeded; a failing
                // record contributes nothing.
                if (ex == null)
                {
                    ExtendedData extendedData = this.CreateExtendedData(item);
                    BackgroundReaderHelper.SetExtendedData(parsedItems, extendedData);

                    this.AddShapeDataRecord(recordNumber, parsedItems);
                    this.ShapeComplete(parsedItems);
                }
            }

            // The counter is lowered even when the item was skipped for cancellation or failed.
            // This step comes before the Set below, so a woken SynchronizationThread already sees
            // the count for this record.
            Interlocked.Decrement(ref this.pendingShapesCounter);

            if (ex != null)
            {
                // A parse error in any one record cancels the whole read and carries the
                // exception.
                this.CancelAsync(ex);
            }

            Interlocked.Increment(ref this.processedShapesCounter);
            try
            {
                // SynchronizationThread may have seen the pending count reach zero on another
                // wake-up and already disposed the event. In that case Set throws
                // ObjectDisposedException, which is ignored.
                this.synchronizationManager.Set();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Returns null in row mode when the column is missing or DBNull. Both parsers treat null
        /// as nothing to parse, so such a record yields no shapes and no error.
        /// </summary>
        private object GetGeospatialObject(object item)
        {
            object geospatialObject = null;
            if (this.dataRowCollectionMode)
            {
                var propertyInfo = this.propertyInfo[this.geospatialPropertyIndex];
                var dataRow = item as DataRow;
                if (dataRow != null && dataRow.Table.Columns.Contains(propertyInfo.Name) && dataRow[propertyInfo.Name] != DBNull.Value)
                {
                    geospatialObject = propertyInfo.GetValue(item, null);
                }
            }
            else
            {
                geospatialObject = this.propertyInfo[this.geospatialPropertyIndex].GetValue(item, null);
            }

            return geospatialObject;
        }

        private BackgroundGeospatialParserBase GetParser()
        {
            BackgroundGeospatialParserBase parser;
            if (this.wktMode)
            {
                parser = new BackgroundWktParser(this.parameters);
            }
            else
            {
                parser = new BackgroundWkbParser(this.parameters);
            }

            return parser;
        }

        /// <summary>
        /// Copies the whole Source into a list on this thread. The total is then known for
        /// progress, and the source is enumerated only once, never from the pool threads.
        /// </summary>
        private Collection<object> GetRecords()
        {
            this.dataRowCollectionMode = this.parameters.Source is DataRowCollection || this.parameters.Source is DataTable;

            var records = new Collection<object>();
            foreach (var item in this.parameters.Source)
            {
                records.Add(item);
            }

            this.recordCount = records.Count;
            return records;
        }

        private void ParseShape(int recordNumber, object item)
        {
            // The counter is raised before queuing so it cannot read zero while a record is queued
            // but not yet started.
            Interlocked.Increment(ref this.pendingShapesCounter);
            ThreadPool.QueueUserWorkItem(this.CreateShapesThread, new object[] { recordNumber, item });
        }

        /// <summary>
        /// Reflects public instance properties of the given record's type. The property set and the
        /// hash marker are added only once per reader instance, but the index is rebuilt each time
        /// this method runs.
        /// </summary>
        private void PrepareDataParameters(object obj)
        {
            var type = obj.GetType();
            this.propertyInfo = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);

            if (this.extendedPropertySet == null)
            {
                this.CreatePropertySet();
            }

            this.CreatePropertiesIndex();

            if (this.parameters.MarkShapes && !this.extendedPropertySet.ContainsKey("System.SourceHashCode"))
            {
                this.hashCode = this.parameters.Source.GetHashCode();
                this.extendedPropertySet.Add("System.SourceHashCode", new ExtendedProperty("System.SourceHashCode", "System.SourceHashCode", typeof(int), 0));
            }
        }

        /// <summary>
        /// Producer loop. The first record triggers preparation, and a missing geospatial property
        /// stops it with an error. Cancellation is checked before each record is queued. An empty
        /// Source queues nothing and goes straight to signaling completion.
        /// </summary>
        private void ShapeProcessorThread()
        {
            var index = 0;
            var records = this.GetRecords();

            foreach (var item in records)
            {
                if (this.propertyInfo == null)
                {
                    this.PrepareDataParameters(item);
                    if (this.geospatialPropertyIndex == -1)
                    {
                        var ex = new ArgumentException("GeospatialPropertyName");
                        this.CancelAsync(ex);

                        break;
                    }
                }

                if (this.CancellationPending)
                {
                    break;
                }

                this.ParseShape(index++, item);
            }

            // The flag is set before the event is signaled, so the woken SynchronizationThread
            // sees it when it checks whether it can finish.
            this.shapeProcessorComplete = true;
            this.synchronizationManager.Set();
        }

        /// <summary>
        /// Reports 0 first, then on each wake either finishes or calls ReportProgress(-1).
        /// Cancellation alone does not end the loop: queued items still run, skip their work, and
        /// lower the pending count.
        /// </summary>
        private void SynchronizationThread()
        {
            ReportProgress(0);

            var completed = false;
            while (!completed)
            {
                WaitHandle.WaitAll(new WaitHandle[] { this.synchronizationManager });

                // Both conditions are needed. Items may still be pending after queuing ends, and
                // the pending count can touch zero between queued records.
                completed = this.shapeProcessorComplete && this.pendingShapesCounter == 0;

                if (!completed)
                {
                    this.ReportProgress(-1);
                }
            }

            this.synchronizationComplete = true;
            this.Complete();
        }
    }
}
