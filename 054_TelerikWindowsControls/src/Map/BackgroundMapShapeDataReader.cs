/*
 * Base class for readers that collect map shape data on a worker thread and hand the results back
 * to the async reader on its dispatcher. ReadAsync captures the parameters, the progress and
 * preview flags and the dispatcher, so it must run before the other members use them. Subclasses
 * store lists of records by record number; CompleteLoading flattens them in ascending key order
 * into parameters.Items and then queues completion on the dispatcher. Progress, per-shape preview
 * and completion are all posted with BeginInvoke, not called directly. Errors and cancellation
 * share parameters.Error, and only the first one recorded takes effect.
 */
using System; 
using System.Collections.Generic; 
using System.Linq; 
 
namespace Telerik.Windows.Controls.Map 
{ 
    internal abstract class BackgroundMapShapeDataReader 
    { 
        /// <summary>
        /// Set only by ReadAsync, and most members dereference it, so they throw if they run before
        /// ReadAsync.
        /// </summary>
        private BackgroundReaderBaseParameters parameters; 
         
        /// <summary>
        /// Keyed by record number so that records added in any order can be sorted back; adding the
        /// same number twice throws from Dictionary.Add.
        /// </summary>
        private Dictionary<int, List<ExtendedDataProvider>> shapeDataRecords = new Dictionary<int, List<ExtendedDataProvider>>(); 
        private object shapeDataRecordsSynchronizer = new object(); 
        private object errorSynchronizer = new object(); 
 
        /// <summary>
        /// Starts at -1 so the first real percentage is always posted; after that, a value equal to
        /// the last one is dropped.
        /// </summary>
        private int lastReportedProgress = -1; 
        private object progressSynchronizer = new object(); 
 
        private System.Windows.Threading.Dispatcher dispatcher; 
 
        protected bool CalculateProgress { get; set; } 
        protected bool PassRecordPreviewEvent { get; set; } 
        /// <summary>
        /// Set only by the cancel call that wins the error slot; once set, it stops further
        /// progress posts.
        /// </summary>
        protected bool CancellationPending { get; private set; } 
 
        public virtual void ReadAsync(BackgroundReaderBaseParameters backgroundParameters) 
        { 
            // Subclasses overriding this should call the base first, because the flags and the
            // dispatcher captured here are read by all the reporting methods.
            this.parameters = backgroundParameters; 
            this.CalculateProgress = backgroundParameters.AsyncReaderBase.ReportsProgress; 
            this.PassRecordPreviewEvent = backgroundParameters.AsyncReaderBase.RecordPreviewEvent; 
            this.dispatcher = backgroundParameters.AsyncReaderBase.Dispatcher; 
        } 
 
        public void CancelAsync() 
        { 
            // Cancellation by the user records an OperationCanceledException and marks the
            // parameters as Cancelled.
            this.CancelAsync(new OperationCanceledException(), true); 
        } 
 
        protected virtual void OnCancelled() 
        { 
        } 
 
        /// <summary>
        /// Used for failures found while reading; Cancelled stays false and the exception reaches
        /// the caller through parameters.Error.
        /// </summary>
        protected void CancelAsync(Exception exception) 
        { 
            this.CancelAsync(exception, false); 
        } 
 
        protected void CompleteLoading() 
        {            
            // When an error was recorded, Items is left unset, but completion is still reported so
            // the caller sees the error.
            Exception exception = this.parameters.Error; 
            object userState = this.parameters.UserState; 
 
            if (exception == null) 
            { 
                var items = new List<ExtendedDataProvider>(); 
                // Sorting by key restores the record order; for example, keys added as 3, 1, 2
                // yield the items of 1, then 2, then 3. Null lists are skipped.
                var orderedRecords = from i in this.shapeDataRecords 
                                     orderby i.Key 
                                     select i; 
                foreach (KeyValuePair<int, List<ExtendedDataProvider>> item in orderedRecords) 
                {
                    if (item.Value != null)
                    {
                        foreach (var data in item.Value)
                        {
                            items.Add(data);
                        }
                    }                    
                } 
 
                this.parameters.Items = items; 
            } 
 
            // The preview hook runs on the current background thread, before the final completion
            // is queued on the dispatcher.
            this.parameters.AsyncReaderBase.OnPreviewLoadingComplete(this.parameters); 
            this.dispatcher.BeginInvoke(new Action(() => 
            { 
                this.parameters.AsyncReaderBase.CompleteLoading(this.parameters);                 
            })); 
        } 
 
        /// <summary>
        /// The default of -1 means that no value was given, and the percentage is then taken from
        /// GetProgress.
        /// </summary>
        protected void ReportProgress(int percentProgress = -1) 
        { 
            if (this.CalculateProgress) 
            { 
                if (percentProgress == -1) 
                { 
                    percentProgress = this.GetProgress(); 
                } 
 
                lock (this.progressSynchronizer) 
                { 
                    // For example, reports of 40, 40 and 41 post only 40 and 41.
                    if (percentProgress != this.lastReportedProgress) 
                    { 
                        this.lastReportedProgress = percentProgress; 
 
                        if (!this.CancellationPending) 
                        { 
                            this.dispatcher.BeginInvoke(new Action<int, object>((int progress, object state) => 
                            { 
                                this.parameters.AsyncReaderBase.ReportProgress(progress, state); 
                            }), 
                            percentProgress, 
                            this.parameters.UserState); 
                        } 
                    } 
                } 
            } 
        } 
 
        protected void AddShapeDataRecord(int recordNumber, List<ExtendedDataProvider> dataList) 
        { 
            lock (this.shapeDataRecordsSynchronizer) 
            { 
                this.shapeDataRecords.Add(recordNumber, dataList); 
            } 
 
            // Tooltip settings are copied to every item when at least one of the three is set, so
            // unset ones are copied as null alongside.
            bool passTooltipTemplate = this.parameters.ToolTipTemplate != null || this.parameters.ToolTipFormat != null || this.parameters.ToolTipStyle != null;
 
            if (passTooltipTemplate) 
            { 
                foreach (ExtendedDataProvider data in dataList) 
                { 
                    data.ToolTipTemplate = this.parameters.ToolTipTemplate; 
                    data.ToolTipFormat = this.parameters.ToolTipFormat; 
                    data.ToolTipStyle = this.parameters.ToolTipStyle; 
                } 
            } 
        } 
 
        /// <summary>
        /// Returns null when no record was stored under that number.
        /// </summary>
        protected List<ExtendedDataProvider> GetShapeDataRecord(int recordNumber) 
        { 
            List<ExtendedDataProvider> shapeRecordData = null; 
            lock (this.shapeDataRecordsSynchronizer) 
            { 
                if (this.shapeDataRecords.ContainsKey(recordNumber)) 
                { 
                    shapeRecordData = this.shapeDataRecords[recordNumber]; 
                } 
            } 
 
            return shapeRecordData; 
        } 
 
        protected void ShapeComplete(List<ExtendedDataProvider> dataList) 
        { 
            // The list is passed on as is, not copied, so the handler sees the same instance that
            // is stored for CompleteLoading.
            if (this.PassRecordPreviewEvent) 
            { 
                object state = this.parameters.UserState; 
                this.dispatcher.BeginInvoke(new Action<List<ExtendedDataProvider>, object>((List<ExtendedDataProvider> data, object s) => 
                { 
                    this.parameters.AsyncReaderBase.ShapeComplete(data, s); 
                }), 
                dataList, 
                state); 
            } 
        } 
 
        private void CancelAsync(Exception exception, bool cancelledByUser) 
        { 
            bool ownsError = false; 
            // The lock makes sure that, among concurrent failures and cancels, exactly one caller
            // sets Error and runs OnCancelled.
            lock (this.errorSynchronizer) 
            {
                if (this.parameters.Error == null)
                {
                    ownsError = true;
                    this.parameters.Error = exception; 
                } 
            } 
 
            if (ownsError) 
            { 
                this.CancellationPending = true; 
                this.parameters.Cancelled = cancelledByUser; 
                this.OnCancelled(); 
            } 
        } 
 
        /// <summary>
        /// Called only when progress reporting is on and no explicit percentage is passed; the
        /// result is compared with the last reported value.
        /// </summary>
        protected abstract int GetProgress(); 
    } 
} 
