/*
 * Reads an Esri shapefile in the background: the .shp geometry and an optional .dbf attribute
 * table, fetched from an application resource or over the web. Both streams are read in chained
 * 1024-byte chunks that go into per-stream queues. A processor thread for each stream joins each
 * chunk to the unconsumed tail of the previous one, cuts out whole records and queues each record
 * to the thread pool for parsing. Shape records and dbf rows are matched by record number. A shape
 * goes to ShapeComplete only once both halves exist, or right away when there is no dbf stream. A
 * synchronization thread wakes on every Synchronize call, nudges the processors and reports
 * progress; once both streams are at end, both processors have exited and no parse work is
 * pending, it closes the streams and disposes the events.
 */
namespace Telerik.Windows.Controls.Map
{
    #region usings

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Cache;
    using System.Threading;
    using Telerik.Windows.Data;

    #endregion

    /// <summary>
    /// Reads map shape data from Esri Shapefile shp/dbf stream.
    /// </summary>
    internal class BackgroundShapeFileStreamReader : BackgroundMapShapeDataReader
    {
        // Buffers
        private const int ShapeStreamPartLength = 1024;
        /// <summary>
        /// Both streams are read in chunks of this size. Each read gets a fresh array, because a
        /// full buffer is handed to its queue without being copied.
        /// </summary>
        private const int DataStreamPartLength = ShapeStreamPartLength;

        // Progress
        private const double ProgressStreamMax = 50.0;
        /// <summary>
        /// Reading the streams covers 0 to 50 of the progress range, and draining the queues covers
        /// the remaining 50 up to 100; see GetStreamProgress and GetQueuesProgress.
        /// </summary>
        private const double ProgressRest = 50.0;

        // Readers
        private BackgroundShapeFileReaderParameters parameters;
        /// <summary>
        /// Target buffer of the single read in flight on the shape stream; it is replaced after
        /// every successful read.
        /// </summary>
        private byte[] shapeStreamPart;
        private byte[] dataStreamPart;
        private bool shapeStreamComplete;
        /// <summary>
        /// True only when a dbf stream exists. It decides whether shapes wait for attribute rows
        /// before they complete, and whether Complete closes the data stream and its event.
        /// </summary>
        private bool useDataStream;
        private bool dataStreamComplete;
        /// <summary>
        /// Counts the dbf rows cut out so far. Each row takes the incremented value, so rows are
        /// numbered 1, 2, 3 and so on, the same numbering the shp record headers use.
        /// </summary>
        private int dataRecordCounter;

        // Shp
        private Queue<byte[]> shapeQueue = new Queue<byte[]>();
        /// <summary>
        /// Guards shapeQueue, which read callbacks fill on pool threads and ShapeProcessorThread
        /// drains.
        /// </summary>
        private object shapeQueueSynchronizer = new object();

        // Dbf
        private Queue<byte[]> dataQueue = new Queue<byte[]>();
        private object dataQueueSynchronizer = new object();
        /// <summary>
        /// Parsed dbf rows keyed by row number; CheckCompleteShape looks here for the row that
        /// belongs to a finished shape.
        /// </summary>
        private Dictionary<int, ExtendedData> dataRecords = new Dictionary<int, ExtendedData>();
        private object dataRecordsSynchronizer = new object();
        /// <summary>
        /// Created only in BeginReadDataStream when a dbf stream is present, and null otherwise.
        /// CheckComplete signals it only while dataProcessorComplete is false.
        /// </summary>
        private AutoResetEvent dataProcessorManager;

        // End process
        private bool shapeProcessorComplete;
        private bool dataProcessorComplete;
        /// <summary>
        /// Also orders Synchronize against Complete, which disposes synchronizationManager and sets
        /// it to null under this lock.
        /// </summary>
        private object synchronizationManagerSynchronizer = new object();
        private bool synchronizationComplete;
        /// <summary>
        /// Set by Synchronize after any change of state; SynchronizationThread waits on it and
        /// checks completion again each time it wakes.
        /// </summary>
        private AutoResetEvent synchronizationManager = new AutoResetEvent(false);
        /// <summary>
        /// Wakes ShapeProcessorThread when a chunk is enqueued, or when CheckComplete needs it to
        /// notice that the shape stream has ended.
        /// </summary>
        private AutoResetEvent shapeProcessorManager = new AutoResetEvent(false);
        /// <summary>
        /// Shape records queued for parsing but not yet finished. The count rises before a record
        /// is queued, so completion never sees zero while work is outstanding; pendingDataCounter
        /// does the same for dbf rows.
        /// </summary>
        private int pendingShapesCounter;
        private int pendingDataCounter;

        // Progress
        private object streamsLoadSynchronizer = new object();
        /// <summary>
        /// -1 means not yet set. The first progress request of the queue phase stores the combined
        /// queue length here as the full-work baseline.
        /// </summary>
        private int completePendingShapesCounter = -1;

        // Complete shapes
        private object completedShapesSynchronizer = new object();
        /// <summary>
        /// Record numbers already handed to ShapeComplete, so a shape that both the shp side and
        /// the dbf side try to finish is reported only once.
        /// </summary>
        private HashSet<int> completedShapes = new HashSet<int>();

        // Shp header
        private bool shapeHeaderParsed;

        // Dbf header
        private bool dbfHeaderParsed;
        private DbfHeader header;

        // Shp data buffer
        private byte[] lastPart;
        private byte[] currentPart;
        /// <summary>
        /// Index in lastPart of the first byte not yet consumed as header or record; bytes before
        /// it are dropped on the next merge.
        /// </summary>
        private int partOffset;

        // Dbf data buffer
        private byte[] lastDataPart;
        private byte[] currentDataPart;
        private int dataPartOffset;

        // Progress info
        private int streamsLength;
        /// <summary>
        /// Bytes read so far from both streams, compared with streamsLength during the 0 to 50
        /// progress phase.
        /// </summary>
        private int streamsLoaded;

        /// <summary>
        /// Reads the data and instances of the shapes in an asynchronous manner. 
        /// </summary>
        /// <param name="backgroundParameters">Represents the paremeters (including the data source) 
        /// needed to read the data corresponding to the shapes.</param>
        public override void ReadAsync(BackgroundReaderBaseParameters backgroundParameters)
        {
            // The flags below start as if there were no dbf stream, so CheckComplete does not wait
            // for a data processor that may never exist. BeginReadDataStream changes them once a
            // dbf stream turns up.
            base.ReadAsync(backgroundParameters);

            this.parameters = backgroundParameters as BackgroundShapeFileReaderParameters;
            this.dataProcessorComplete = true;
            this.useDataStream = false;
            this.dataStreamComplete = true;

            // Both threads start before any stream is opened and block on their events until work
            // arrives or Synchronize signals.
            BackgroundReaderHelper.StartBackgroundThread(this.SynchronizationThread);
            BackgroundReaderHelper.StartBackgroundThread(this.ShapeProcessorThread);

            this.PrepareReading();
        }

        /// <summary>
        /// Gets reading progress.
        /// </summary>
        /// <returns>Progress.</returns>
        protected override int GetProgress()
        {
            int result;

            // While either stream is still being read, progress is counted in bytes (0 to 50).
            // Once both streams have ended, it is based on how much of the queued work remains (50
            // to 100).
            if (!this.shapeStreamComplete || !this.dataStreamComplete)
            {
                result = this.GetStreamProgress();
            }
            else
            {
                result = this.GetQueuesProgress();
            }

            return result;
        }

        /// <summary>
        /// Called when operation is cancelled.
        /// </summary>
        protected override void OnCancelled()
        {
            base.OnCancelled();
            
            // Wakes the synchronization thread so it checks completion again after cancellation;
            // any exception from the signal is swallowed.
            if (!this.synchronizationComplete)
            {
                try
                {
                    this.Synchronize();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Sets shape file extension ("shp") if not set.
        /// </summary>
        /// <param name="uri">URI.</param>
        /// <returns>Result URI.</returns>
        private static Uri SetDefaultShapeFileExtension(Uri uri)
        {
            uri = BackgroundReaderHelper.SetDefaultExtension(uri, ".shp");
            return uri;
        }

        /// <summary>
        /// Gets data URI by shape URI.
        /// </summary>
        /// <param name="uri">Shape URI.</param>
        /// <returns>Data URI.</returns>
        private static Uri GetDataUri(Uri uri)
        {
            // Built from the original string of the shape URI with its extension replaced by .dbf;
            // the result may be relative or absolute.
            string dataUriString = BackgroundReaderHelper.ReplaceExtension(uri.OriginalString, ".dbf");
            Uri result = new Uri(dataUriString, UriKind.RelativeOrAbsolute);
            return result;
        }

        /// <summary>
        /// Method-thread that wait all synchronization events.
        /// </summary>
        private void SynchronizationThread()
        {
            this.ReportProgress(0);
            bool isComplete = false;

            while (!isComplete)
            {
                // Blocks until some component calls Synchronize. Several Set calls made before the
                // wait resumes collapse into one wake-up, because the event resets itself.
                WaitHandle.WaitAll(new WaitHandle[] { this.synchronizationManager });

                isComplete = this.CheckComplete();

                if (!isComplete)
                {
                    // Progress is reported after each wake-up that does not finish the load.
                    this.ReportProgress(-1);
                }
            }

            // Set before Complete so that OnCancelled no longer signals the finished loop.
            this.synchronizationComplete = true;
            this.Complete();
        }

        /// <summary>
        /// Checks completion.
        /// </summary>
        /// <returns>Result.</returns>
        private bool CheckComplete()
        {
            // Besides testing, it wakes each unfinished processor, so a processor waiting after
            // its stream closed can see the end flag and exit.
            bool result = false;

            if (!this.shapeProcessorComplete)
            {
                this.shapeProcessorManager.Set();
            }

            if (!this.dataProcessorComplete)
            {
                this.dataProcessorManager.Set();
            }

            // The load counts as finished only when both streams are at end, both processor
            // threads have exited and no shape or dbf record is still being parsed.
            if (this.shapeProcessorComplete &&
                this.dataProcessorComplete &&
                this.pendingShapesCounter == 0 &&
                this.pendingDataCounter == 0 &&
                this.shapeStreamComplete &&
                this.dataStreamComplete)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Completes reading process.
        /// </summary>
        private void Complete()
        {
            if (this.parameters.StreamSource != null)
            {
                this.parameters.StreamSource.Close();
            }

            this.shapeProcessorManager.Dispose();

            // The data stream and its event exist only when useDataStream is true.
            if (this.useDataStream)
            {
                this.parameters.StreamDataSource.Close();
                this.dataProcessorManager.Dispose();
            }

            // The event is disposed and set to null under the same lock Synchronize uses, so any
            // later Synchronize call does nothing instead of signalling a disposed event.
            lock (this.synchronizationManagerSynchronizer)
            {
                this.synchronizationManager.Dispose();
                this.synchronizationManager = null;
            }

            // The final 100 is reported only when no error was recorded.
            if (this.parameters.Error == null)
            {
                this.ReportProgress(100);
            }

            this.CompleteLoading();
        }

        /// <summary>
        /// Gets queues loading progress.
        /// </summary>
        /// <returns>Progress.</returns>
        private int GetQueuesProgress()
        {
            int result;
            int count;

            lock (this.shapeQueueSynchronizer)
            {
                count = this.shapeQueue.Count;
            }

            lock (this.dataQueueSynchronizer)
            {
                count += this.dataQueue.Count;
            }

            // The first call of this phase fixes the baseline that later counts are measured
            // against.
            if (this.completePendingShapesCounter == -1)
            {
                this.completePendingShapesCounter = count;
            }

            if (this.completePendingShapesCounter > 0)
            {
                // Example: a baseline of 40 queued chunks with 20 still queued gives percent = 50
                // * 20 / 40 = 25, and a result of 50 + (50 - 25) = 75. An empty queue gives 100.
                double percent = ProgressStreamMax * count / this.completePendingShapesCounter;
                result = (int)Math.Round(ProgressRest + (ProgressRest - percent));
            }
            else
            {
                // A zero baseline means nothing was queued when this phase began, so progress is
                // full.
                result = 100;
            }

            return result;
        }

        /// <summary>
        /// Gets streams reading progress.
        /// </summary>
        /// <returns>Progress.</returns>
        private int GetStreamProgress()
        {
            int result;
            double percent;

            // Example: 2000 of 4000 bytes loaded gives a ratio of 0.5 and a result of 25. The
            // ratio is capped at 1 in case more bytes arrive than the reported length.
            if (this.streamsLength > 0)
            {
                percent = this.streamsLoaded / (double)this.streamsLength;

                if (percent > 1)
                {
                    percent = 1;
                }
            }
            else
            {
                // When the total length is zero or negative, for example a web ContentLength of
                // -1, a fixed midpoint of 25 is reported.
                percent = 0.5;
            }

            result = (int)Math.Round(percent * ProgressStreamMax);
            return result;
        }

        /// <summary>
        /// Prepares reading of shape and data streams.
        /// </summary>
        private void PrepareReading()
        {
            // Source
            if (this.parameters.StreamSource == null)
            {
                // No stream was supplied: the shape file is loaded from a resource or requested
                // over the web, and both paths go on to GetStreamDataSource once the shape stream
                // exists.
                if (BackgroundReaderHelper.IsResourceUri(this.parameters.Source))
                {
                    this.GetStreamSourceFromResource();
                }
                else
                {
                    this.ReadExternalResource();
                }
            }
            else
            {
                // DataSource
                if (this.parameters.StreamDataSource == null && this.parameters.DataSource != null)
                {
                    // A shape stream was given but the dbf is known only by its URI, so the dbf is
                    // opened before reading begins.
                    this.GetStreamDataSource();
                }
                else
                {
                    // Either both streams were supplied or no dbf URI was given, so reading starts
                    // at once with whatever StreamDataSource holds.
                    this.BeginReadStreams();
                }
            }
        }

        /// <summary>
        /// Gets stream source from resource.
        /// </summary>
        private void GetStreamSourceFromResource()
        {
            Exception error;
            Uri uri = this.parameters.Source;
            // The .shp extension is added when it is missing, before the resource lookup.
            uri = SetDefaultShapeFileExtension(uri);
            this.parameters.StreamSource = BackgroundReaderHelper.GetStreamFromResource(uri, out error);

            if (error == null)
            {
                this.GetStreamDataSource();
            }
            else
            {
                // Cancel shape stream process.
                this.CancelShapeStream(error);
            }
        }

        /// <summary>
        /// Cancels shape stream process.
        /// </summary>
        /// <param name="error">Oricuring error.</param>
        private void CancelShapeStream(Exception error)
        {
            this.shapeStreamComplete = true;
            // shapeStreamComplete is set first so completion checks do not wait for a shape stream
            // that will not be read.
            this.CancelAsync(error);
        }

        /// <summary>
        /// Gets stream data source.
        /// </summary>
        private void GetStreamDataSource()
        {
            // Data URI
            if (this.parameters.StreamDataSource == null)
            {
                Uri sourceUri = this.parameters.Source;
                Uri dataUri = this.parameters.DataSource;

                // With no explicit DataSource, the dbf is looked for beside the shp under the same
                // name.
                if (dataUri == null && sourceUri != null)
                {
                    dataUri = GetDataUri(sourceUri);
                }

                // Data URI
                if (dataUri != null)
                {
                    if (BackgroundReaderHelper.IsResourceUri(dataUri))
                    {
                        Exception error;
                        this.parameters.StreamDataSource = BackgroundReaderHelper.GetStreamFromResource(dataUri, out error);

                        // Return shape stream if data stream is reqiured (DataSource is set).
                        if (error != null && this.parameters.DataSource != null)
                        {
                            // A derived dbf that fails to load is tolerated, and reading continues
                            // without attributes. Only a failure of an explicitly set DataSource
                            // cancels the load.
                            this.CancelShapeStream(error);
                        }
                    }
                    else
                    {
                        // A web dbf arrives asynchronously, and CompleteDataResponse calls
                        // BeginReadStreams later, so this method must return without starting the
                        // reads.
                        this.BeginReadDataSourceAsync();
                        return;
                    }
                }
            }

            this.BeginReadStreams();
        }

        /// <summary>
        /// Begins reading dbf/dsf file asynchronously.
        /// </summary>
        private void BeginReadDataSourceAsync()
        {
            // Sends the next web response to CompleteDataResponse instead of
            // CompleteSourceResponse.
            this.parameters.WaitForData = true;
            Uri uri = this.parameters.DataSource;

            if (uri == null)
            {
                // A derived URI is used as it is; an explicit DataSource is first completed
                // against BaseAddress.
                uri = GetDataUri(this.parameters.Source);
            }
            else
            {
                uri = BackgroundReaderHelper.CompleteUri(uri, this.parameters.BaseAddress);
            }

            this.OpenReadAsync(uri);
        }

        /// <summary>
        /// Starts to read resource.
        /// </summary>
        private void ReadExternalResource()
        {
            Uri uri = this.parameters.Source;
            // The completed URI is stored back into Source, so a dbf URI derived from it later
            // shares the same base.
            uri = BackgroundReaderHelper.CompleteUri(uri, this.parameters.BaseAddress);
            uri = SetDefaultShapeFileExtension(uri);
            this.parameters.Source = uri;
            this.OpenReadAsync(uri);
        }

        /// <summary>
        /// Opens stream asynchronously.
        /// </summary>
        /// <param name="uri">Stream URI.</param>
        private void OpenReadAsync(Uri uri)
        {
            WebRequest request = null;

            try
            {
                // A URI the factory rejects is reported through ReadResponse in the same way as a
                // failed response.
                request = WebRequest.Create(uri);
            }
            catch (Exception error)
            {
                this.ReadResponse(null, error);
                return;
            }

            request.CachePolicy = new RequestCachePolicy(this.parameters.RequestCacheLevel);
            // The response arrives on a background callback, OnOpenReadCompleted.
            request.BeginGetResponse(this.OnOpenReadCompleted, request);
        }

        /// <summary>
        /// Method-callback.
        /// </summary>
        /// <param name="asyncResult">Async result.</param>
        private void OnOpenReadCompleted(IAsyncResult asyncResult)
        {
            WebRequest request = asyncResult.AsyncState as WebRequest;

            if (request != null)
            {
                WebResponse response = null;
                Exception error = null;

                try
                {
                    // EndGetResponse throws for failures such as HTTP errors; the exception is
                    // passed on instead of escaping the callback thread.
                    response = request.EndGetResponse(asyncResult);
                }
                catch (Exception exception)
                {
                    error = exception;
                }

                this.ReadResponse(response, error);
            }
        }

        /// <summary>
        /// Reads response.
        /// </summary>
        /// <param name="response">Response object.</param>
        /// <param name="error">Exception.</param>
        private void ReadResponse(WebResponse response, Exception error)
        {
            Stream stream = null;

            if (error == null)
            {
                // On error no stream is opened and response may be null, so the completion methods
                // read response only when error is null.
                stream = response.GetResponseStream();
            }

            if (this.parameters.WaitForData)
            {
                this.CompleteDataResponse(response, error, stream);
            }
            else
            {
                // Source
                this.CompleteSourceResponse(response, error, stream);
            }
        }

        /// <summary>
        /// Performs response.
        /// </summary>
        /// <param name="response">Response object.</param>
        /// <param name="error">Exception.</param>
        /// <param name="stream">Stream for reading data.</param>
        private void CompleteSourceResponse(WebResponse response, Exception error, Stream stream)
        {
            if (error == null)
            {
                this.parameters.StreamSource = stream;
                // WebResponse reports -1 when the length is unknown; GetStreamProgress treats a
                // total that is not positive as unknown.
                this.parameters.StreamSourceContentLength = (int)response.ContentLength;
                this.GetStreamDataSource();
            }
            else
            {
                // Cancel shape stream.
                this.CancelShapeStream(error);
            }
        }

        /// <summary>
        /// Completes data response.
        /// </summary>
        /// <param name="dataResponse">Data response.</param>
        /// <param name="error">Occuring error</param>
        /// <param name="dataStream">Data stream.</param>
        private void CompleteDataResponse(WebResponse dataResponse, Exception error, Stream dataStream)
        {
            if (error == null)
            {
                this.parameters.StreamDataSource = dataStream;
                this.parameters.StreamDataSourceContentLength = (int)dataResponse.ContentLength;
                this.BeginReadStreams();
            }
            else
            {
                // Return shape stream if data stream is reqiured (DataSource is set).
                if (this.parameters.DataSource != null)
                {
                    this.CancelShapeStream(error);
                }
                else
                {
                    // A derived dbf that fails just means there are no attributes; reading goes on
                    // with StreamDataSource still null.
                    this.BeginReadStreams();
                }
            }
        }

        /// <summary>
        /// Begins asynchronous read each stream part.
        /// </summary>
        private void BeginReadStreams()
        {            
            Stream shapeStream = this.parameters.StreamSource;
            Stream dataStream = this.parameters.StreamDataSource;

            // Read data
            this.useDataStream = (dataStream != null);
            // This is the default when there is no dbf; BeginReadDataStream sets it back to false
            // when there is one.
            this.dataProcessorComplete = !this.useDataStream;

            // Shape
            this.shapeStreamPart = new byte[ShapeStreamPartLength];

            // Length
            if (shapeStream.CanSeek)
            {
                // The total for byte progress comes from the stream when it can seek, and
                // otherwise from the content length recorded from the web response.
                this.streamsLength = (int)shapeStream.Length;
            }
            else
            {
                this.streamsLength = this.parameters.StreamSourceContentLength;
            }

            // Begin read data
            this.BeginReadDataStream(dataStream);

            // Begin read shapes
            ThreadPool.QueueUserWorkItem(this.BeginReadShapes);
        }

        /// <summary>
        /// Begins reading data stream.
        /// </summary>
        /// <param name="dataStream">Data stream.</param>
        private void BeginReadDataStream(Stream dataStream)
        {
            if (this.useDataStream)
            {
                // Only from this point does completion wait for the dbf side.
                this.dataStreamComplete = false;
                this.dataProcessorComplete = false;

                // Length
                if (dataStream.CanSeek)
                {
                    this.streamsLength += (int)dataStream.Length;
                }
                else
                {
                    this.streamsLength += this.parameters.StreamDataSourceContentLength;
                }

                // Data synchronizer
                this.dataProcessorManager = new AutoResetEvent(false);

                // Dbf
                this.dataStreamPart = new byte[DataStreamPartLength];

                // The event is created before the processor thread starts, because the thread
                // waits on it immediately.
                BackgroundReaderHelper.StartBackgroundThread(this.DataProcessorThread);
                ThreadPool.QueueUserWorkItem(this.BeginReadData);
            }
        }

        /// <summary>
        /// Begins to read shape stream.
        /// </summary>
        /// <param name="state">State object.</param>
        private void BeginReadShapes(object state)
        {
            Stream stream = this.parameters.StreamSource;
            IAsyncResult asyncResult = null;

            try
            {
                // Each call starts one read of up to 1024 bytes. The next read is queued only from
                // ReadShapeStreamCallback, so reads on the same stream never overlap.
                asyncResult = stream.BeginRead(this.shapeStreamPart, 0, ShapeStreamPartLength, null, null);
            }
            catch (Exception error)
            {
                this.CancelAsync(error);
                this.CloseShapeStream();
                return;
            }

            this.WaitReading(stream, asyncResult, this.ReadShapeStreamCallback, this.CloseShapeStream);
        }

        /// <summary>
        /// Polls the pending read in 100 ms steps, at most WaitOneCounter times, and stops early on
        /// completion or cancellation; a counter of 50, for example, allows about 5 seconds. A
        /// completed read is ended and its byte count passed on. A timeout cancels the load with a
        /// TimeoutException and closes the stream. The callback always runs, receiving -1 when no
        /// bytes were obtained.
        /// </summary>
        private void WaitReading(Stream stream, IAsyncResult asyncResult, Action<int> readStreamCallback, Action closeStreamCallback)
        {
            bool isComplete = false;
            int waitCount;
            int i;

            // isComplete is updated in the loop's step clause after each wait, so the condition
            // sees the read's state as it was when the wait returned.
            for (waitCount = this.parameters.WaitOneCounter, i = 0;
                 !this.CancellationPending && i < waitCount && !isComplete;
                 isComplete = asyncResult.IsCompleted, i++)
            {
                asyncResult.AsyncWaitHandle.WaitOne(100);
            }

            int loaded = -1;

            if (isComplete)
            {
                loaded = this.EndRead(stream, asyncResult);
            }
            else if (!this.CancellationPending)
            {
                // Exception!
                this.CancelAsync(new TimeoutException());
                closeStreamCallback();
            }

            readStreamCallback(loaded);
        }

        /// <summary>
        /// Clears buffer if stream ends.
        /// </summary>
        /// <param name="stream">Stream.</param>
        /// <param name="asyncResult">Async result.</param>
        private int EndRead(Stream stream, IAsyncResult asyncResult)
        {
            int loaded = 0;

            try
            {
                loaded = stream.EndRead(asyncResult);
            }
            catch (Exception error)
            {
                // A failing read closes its stream and cancels the load; -1 tells the callback
                // that no data came.
                stream.Close();
                this.CancelAsync(error);
                loaded = -1;
            }

            // Update streams length
            if (this.CalculateProgress && loaded > 0)
            {
                // Only positive counts add to progress; 0 marks the end of the stream.
                this.UpdateStreamsProgress(loaded);
            }

            return loaded;
        }

        /// <summary>
        /// Begins to read dbf stream.
        /// </summary>
        /// <param name="state">State object.</param>
        private void BeginReadData(object state)
        {
            Stream stream = this.parameters.StreamDataSource;
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = stream.BeginRead(this.dataStreamPart, 0, DataStreamPartLength, null, null);
            }
            catch (Exception error)
            {
                this.CancelAsync(error);
                this.CloseDataStream();
                return;
            }

            this.WaitReading(stream, asyncResult, this.ReadDataStreamCallback, this.CloseDataStream);
        }

        /// <summary>
        /// Updates streams length.
        /// </summary>
        /// <param name="loaded">Loaded bytes.</param>
        private void UpdateStreamsProgress(int loaded = 0)
        {
            if (this.CalculateProgress)
            {
                // The two streams report from different pool threads, so the running total is
                // updated under a lock.
                lock (this.streamsLoadSynchronizer)
                {
                    this.streamsLoaded += loaded;
                }

                // Wakes the synchronization thread so it can report the new progress.
                this.Synchronize();
            }
        }

        /// <summary>
        /// Read shape stream callback.
        /// </summary>
        /// <param name="loaded">Loaded bytes.</param>
        private void ReadShapeStreamCallback(int loaded)
        {
            if (!this.CancellationPending)
            {
                if (loaded > 0)
                {
                    this.EnqueueShapeStreamPart(loaded);
                    // A new array is needed because the full-size buffer just enqueued is stored
                    // as it is, not copied.
                    this.shapeStreamPart = new byte[ShapeStreamPartLength];
                    ThreadPool.QueueUserWorkItem(this.BeginReadShapes);
                }
                else if (loaded == 0)
                {
                    // Zero bytes means the end of the stream.
                    this.CloseShapeStream();
                }
            }
            else
            {
                // On cancellation the stream is marked complete so the synchronization thread can
                // finish. A negative count without cancellation takes neither branch above.
                this.CloseShapeStream();
            }
        }

        /// <summary>
        /// Closes shape stream.
        /// </summary>
        private void CloseShapeStream()
        {
            // The flag makes repeated closes harmless; only the first one signals Synchronize.
            if (!this.shapeStreamComplete)
            {
                this.shapeStreamComplete = true;
                this.Synchronize();
            }
        }

        /// <summary>
        /// Enqueues shape stream part.
        /// </summary>
        /// <param name="loaded">Loaded bytes.</param>
        private void EnqueueShapeStreamPart(int loaded)
        {
            byte[] buffer = this.shapeStreamPart;

            if (loaded < this.shapeStreamPart.Length)
            {
                // Short reads are trimmed so that only bytes actually read join the merge buffer;
                // for example, a final read of 300 bytes enqueues a 300-byte array.
                buffer = this.shapeStreamPart.Take(loaded).ToArray();
            }

            lock (this.shapeQueueSynchronizer)
            {
                this.shapeQueue.Enqueue(buffer);
            }

            // Wakes the shape processor to drain the queue.
            this.shapeProcessorManager.Set();
        }

        /// <summary>
        /// Read dbf stream callback.
        /// </summary>
        /// <param name="loaded">Loaded bytes.</param>
        private void ReadDataStreamCallback(int loaded)
        {
            // Uses the same chaining as ReadShapeStreamCallback, for the dbf stream.
            if (!this.CancellationPending)
            {
                if (loaded > 0)
                {
                    this.EnqueueDataStreamPart(loaded);
                    this.dataStreamPart = new byte[DataStreamPartLength];
                    ThreadPool.QueueUserWorkItem(this.BeginReadData);
                }
                else if (loaded == 0)
                {
                    this.CloseDataStream();
                }
            }
            else
            {
                this.CloseDataStream();
            }
        }

        /// <summary>
        /// Closes data stream.
        /// </summary>
        private void CloseDataStream()
        {
            if (!this.dataStreamComplete)
            {
                // Only the first close marks the stream done and signals the synchronization
                // thread.
                this.dataStreamComplete = true;
                this.Synchronize();
            }
        }

        /// <summary>
        /// Enqueues dbf stream part.
        /// </summary>
        /// <param name="loaded">Loaded bytes.</param>
        private void EnqueueDataStreamPart(int loaded)
        {
            byte[] buffer = this.dataStreamPart;

            // Resize
            if (loaded < this.dataStreamPart.Length)
            {
                buffer = this.dataStreamPart.Take(loaded).ToArray();
            }

            lock (this.dataQueueSynchronizer)
            {
                this.dataQueue.Enqueue(buffer);
            }

            // Wakes the dbf processor to drain the queue.
            this.dataProcessorManager.Set();
        }

        /// <summary>
        /// Processes shape data in stand-alone thread.
        /// </summary>
        private void ShapeProcessorThread()
        {
            bool isComplete = false;

            while (!this.CancellationPending && !isComplete)
            {
                WaitHandle.WaitAll(new WaitHandle[] { this.shapeProcessorManager });
                // The end flag is read before draining. The pass that first sees the stream
                // complete still processes every chunk enqueued before the close, and the loop
                // ends after that pass.
                isComplete = this.shapeStreamComplete;
                this.ProcessShapes();
            }

            // Marking the processor done and signalling lets CheckComplete count this side as
            // finished.
            this.shapeProcessorComplete = true;
            this.Synchronize();
        }

        /// <summary>
        /// Processes shape queue.
        /// </summary>
        private void ProcessShapes()
        {
            while (!this.CancellationPending)
            {
                byte[] part = null;

                lock (this.shapeQueueSynchronizer)
                {
                    if (this.shapeQueue.Count > 0)
                    {
                        part = this.shapeQueue.Dequeue();
                    }
                }

                // Return if buffer is empty
                if (part == null)
                {
                    // The queue is empty, so control returns to waiting on the event.
                    return;
                }

                // The chunk is appended to the bytes left over from earlier chunks, because
                // records do not line up with chunk boundaries.
                this.MergeLastPart(part);

                // Process header
                if (this.ProcessShapeFileHeader())
                {
                    // One merged buffer can hold several records, and one record can span many
                    // chunks; in that case nothing is cut out until enough bytes have arrived.
                    while (!this.CancellationPending && this.GetShapeRecord())
                    {
                        // The count rises before queueing so CheckComplete cannot see zero pending
                        // work while this record waits in the pool.
                        Interlocked.Increment(ref this.pendingShapesCounter);
                        // currentPart is a new array for each record, so the worker owns it even
                        // after the next record is cut out.
                        ThreadPool.QueueUserWorkItem(this.CreateShapesThread, this.currentPart);
                    }
                }
            }
        }

        /// <summary>
        /// Merges last parts.
        /// </summary>
        /// <param name="part">Part to merge.</param>
        private void MergeLastPart(byte[] part)
        {
            // Example: a lastPart of 1024 bytes with partOffset 1000 leaves 24 unconsumed bytes,
            // and a new 1024-byte part makes a 1048-byte buffer with offset 0. On the first call
            // the part simply becomes lastPart.
            if (this.lastPart != null)
            {
                int lastLength = this.lastPart.Length - this.partOffset;
                byte[] newPart = new byte[lastLength + part.Length];

                // Add last part
                this.lastPart.Skip(this.partOffset).ToArray().CopyTo(newPart, 0);

                // Add part
                part.CopyTo(newPart, lastLength);

                this.partOffset = 0;
                part = newPart;
            }

            this.lastPart = part;
        }

        /// <summary>
        /// Gets record bytes from buffer.
        /// </summary>
        /// <returns>True if record is ready to parse.</returns>
        private bool GetShapeRecord()
        {
            byte[] buffer = this.lastPart;
            int length = buffer.Length - this.partOffset;

            // The 8-byte record header, with the big-endian record number at 0 and the length at
            // 4, must be present before the length can be read.
            if (length > 7)
            {
                // Read record
                int j = BackgroundReaderHelper.ToInt32BigEndian(buffer, this.partOffset + 4) << 1;

                // The header length counts 16-bit words, so it is doubled to give bytes and 8 is
                // added for the header itself; a length of 10, for example, gives a 28-byte
                // record.
                if (j > -1)
                {
                    j += 8;

                    // Add record
                    if (length >= j)
                    {
                        // The record is copied out and partOffset moves past it. An incomplete
                        // record leaves the offset unchanged and returns false until more data is
                        // merged.
                        this.currentPart = new byte[j];
                        buffer.Skip(this.partOffset).Take(j).ToArray().CopyTo(this.currentPart, 0);
                        this.partOffset += j;
                        return true;
                    }
                }
                else
                {
                    // Negative length
                    this.CancelNotSupportedException();
                }
            }

            return false;
        }

        /// <summary>
        /// Create map shapes thread.
        /// </summary>
        /// <param name="state">State object.</param>
        private void CreateShapesThread(object state)
        {
            if (!this.CancellationPending)
            {
                byte[] buffer = state as byte[];
                List<ExtendedDataProvider> points = null;

                // ShapeRecord header
                int recordNumber = BackgroundReaderHelper.ToInt32BigEndian(buffer, 0);
                // The record number from the big-endian header links this shape to its dbf row.
                // The shape type after the header, at offset 8, is little-endian.
                ESRIShapeType type = ESRIShapeType.NullShape;

                if (!IsRangeValid(buffer, 8, 4))
                {
                    this.CancelNotSupportedException();
                }
                else
                {
                    try
                    {
                        type = BackgroundReaderHelper.GetShapeType(BitConverter.ToInt32(buffer, 8));
                    }
                    catch (NotSupportedException error)
                    {
                        this.CancelAsync(error);
                    }
                }

                // A cancellation raised by the checks above skips building the shape.
                if (!this.CancellationPending)
                {
                    // Create map shape
                    switch (type)
                    {
                        // A null shape produces no items, so it is never added or completed.
                        case ESRIShapeType.NullShape:
                            break;

                        case ESRIShapeType.Point:
                        case ESRIShapeType.PointM:
                        case ESRIShapeType.PointZ:
                            points = this.CreatePoint(buffer);
                            break;

                        case ESRIShapeType.Multipoint:
                        case ESRIShapeType.MultipointM:
                        case ESRIShapeType.MultipointZ:
                            points = this.CreatePoints(buffer);
                            break;

                        case ESRIShapeType.Polyline:
                        case ESRIShapeType.PolylineM:
                        case ESRIShapeType.PolylineZ:
                            points = this.CreatePolyline(buffer);
                            break;

                        case ESRIShapeType.Polygon:
                        case ESRIShapeType.PolygonM:
                        case ESRIShapeType.PolygonZ:
                            points = this.CreatePolygon(buffer);
                            break;

                        default:
                            // ShapeType isn't supported.
                            this.CancelNotSupportedException();
                            return;
                    }

                    // Add map shape to temp vector
                    if (points != null)
                    {
                        this.AddShapeDataRecord(recordNumber, points);
                        // Completion may already be possible here if the dbf row was parsed first.
                        this.CheckCompleteShape(recordNumber);
                    }
                }
            }

            // Lowering the pending count and signalling lets the synchronization thread check
            // completion again.
            Interlocked.Decrement(ref this.pendingShapesCounter);
            this.Synchronize();
        }

        /// <summary>
        /// Cancels async operation with NotSupportedException.
        /// </summary>
        private void CancelNotSupportedException()
        {
            this.CancelAsync(new NotSupportedException("The shape file is invalid or has unsupported format."));
        }

        /// <summary>
        /// Checks whether the given range lies within the record bytes.
        /// </summary>
        /// <param name="content">Shape record bytes.</param>
        /// <param name="offset">Range offset.</param>
        /// <param name="length">Range length.</param>
        /// <returns>True if the range lies within the record.</returns>
        private static bool IsRangeValid(byte[] content, long offset, long length)
        {
            // Offsets and lengths are long so callers can pass shifted counts without int
            // overflow; for example, offset 44 with length 8 needs at least 52 bytes.
            return offset >= 0 && length >= 0 && offset + length <= content.Length;
        }

        /// <summary>
        /// Completes shape if it is complete.
        /// </summary>
        /// <param name="recordNumber">Reccord number.</param>
        private void CheckCompleteShape(int recordNumber)
        {
            // Called by both the shape worker and the dbf worker for the same record number;
            // whichever runs second finds both halves and completes the shape.
            bool isComplete = false;
            List<ExtendedDataProvider> items = this.GetShapeDataRecord(recordNumber);

            if (this.useDataStream)
            {
                if (items != null)
                {
                    lock (this.completedShapesSynchronizer)
                    {
                        // An early exit for records already completed, before the dbf row is
                        // looked up.
                        isComplete = !this.completedShapes.Contains(recordNumber);
                    }

                    if (isComplete)
                    {
                        // False when the dbf row has not been parsed yet; the dbf worker calls
                        // this method again once it is.
                        isComplete = this.SetExtendedData(recordNumber, items);

                        if (isComplete)
                        {
                            lock (this.completedShapesSynchronizer)
                            {
                                // The check and the add happen under one lock, so when both
                                // workers arrive together only one passes the record to
                                // ShapeComplete.
                                isComplete = !this.completedShapes.Contains(recordNumber);

                                if (isComplete)
                                {
                                    this.completedShapes.Add(recordNumber);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a dbf stream there is nothing to wait for.
                isComplete = true;
            }

            if (isComplete)
            {
                this.ShapeComplete(items);
            }
        }

        /// <summary>
        /// Sets extended data object to the vector items.
        /// </summary>
        /// <param name="recordNumber">Dbf record index.</param>
        /// <param name="items">Vector item to set ExtendedData.</param>
        private bool SetExtendedData(int recordNumber, List<ExtendedDataProvider> items)
        {
            bool result = false;

            ExtendedData extendedData = null;

            // The lookup runs under the lock because dbf workers add rows concurrently.
            lock (this.dataRecordsSynchronizer)
            {
                if (this.dataRecords.ContainsKey(recordNumber))
                {
                    extendedData = this.dataRecords[recordNumber];
                }
            }

            // Set extended data
            if (extendedData != null)
            {
                BackgroundReaderHelper.SetExtendedData(items, extendedData);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Create a polyline 
        /// </summary>
        /// <param name="content">Shape record bytes.</param>
        /// <returns>Polyline items.</returns>
        private List<ExtendedDataProvider> CreatePolyline(byte[] content)
        {
            // Each part becomes its own polyline item, so a multi-part record yields several items
            // under one record number.
            List<ExtendedDataProvider> data = new List<ExtendedDataProvider>();

            Collection<LocationCollection> locations = this.GetPoints(content);
            if (locations == null)
            {
                // On a null result, GetPoints has already cancelled the load for a malformed
                // record.
                return null;
            }

            foreach (LocationCollection points in locations)
            {
                PolylineData pline = BackgroundReaderHelper.CreatePolyline(points);
                data.Add(pline);
            }

            return data;
        }

        /// <summary>
        /// Unlike CreatePolyline, this puts all parts of the record into one polygon item.
        /// </summary>
        private List<ExtendedDataProvider> CreatePolygon(byte[] content)
        {
            List<ExtendedDataProvider> data = new List<ExtendedDataProvider>();
            Collection<LocationCollection> collection = this.GetPoints(content);
            if (collection == null)
            {
                return null;
            }

            MapShapeData poly = BackgroundReaderHelper.CreatePolygon(collection);
            data.Add(poly);

            return data;
        }

        /// <summary>
        /// Get the polyline or polygon points
        /// The Multipolyline/Multipolygon shape record can have polyparts(collection of linestrings or polygons) 
        /// The polyline/polygon has only whole polygon/polyline
        /// </summary>
        /// <param name="content">Shape record bytes.</param>
        /// <returns>Points of each part.</returns>
        private Collection<LocationCollection> GetPoints(byte[] content)
        {
            // The part count at 44 and the total point count at 48 must lie within the record. The
            // 4-byte start index of each part follows at 52, and then the 16-byte points.
            if (!IsRangeValid(content, 44, 8))
            {
                this.CancelNotSupportedException();
                return null;
            }

            int parts = BitConverter.ToInt32(content, 44);
            int totalPointCount = BitConverter.ToInt32(content, 48);

            if (parts > 0 && !IsRangeValid(content, 52, (long)parts << 2))
            {
                this.CancelNotSupportedException();
                return null;
            }

            // Points begin right after the index array; for example, 2 parts put the first point
            // at 52 + 8 = 60.
            int startPoints = 52 + (parts << 2);

            Collection<LocationCollection> locations = new Collection<LocationCollection>();

            // Each part starts at the point index stored in the parts array.
            // The locations array stores the points for each part in contineous sequence.
            for (int i = 0; i < parts; i++)
            {
                LocationCollection collPolyParts = new LocationCollection();
                int currentPartOffset = BitConverter.ToInt32(content, 52 + (i << 2));
                // Each point is 16 bytes, so the part that starts at point index k begins at
                // startPoints + 16k.
                long startCoordinateOffset = startPoints + ((long)currentPartOffset << 4);

                // The last part takes whatever remains of the total, and earlier parts run up to
                // the next part's start index. Example: 10 points with start indices 0 and 4 give
                // a part of 4 points from offset 60 and a part of 6 points from offset 124.
                int pointCountInPart = totalPointCount;
                if (i != parts - 1)
                {
                    pointCountInPart = BitConverter.ToInt32(content, 52 + ((i + 1) << 2)) - currentPartOffset;
                    totalPointCount -= pointCountInPart;
                }

                if (pointCountInPart > 0 && !IsRangeValid(content, startCoordinateOffset, (long)pointCountInPart << 4))
                {
                    this.CancelNotSupportedException();
                    return null;
                }

                // When the part has points, the check above has bounded this offset by the array
                // length.
                int startCoordinateIndex = (int)startCoordinateOffset;

                // Get the points from each part
                this.GetPoints(content, startCoordinateIndex, pointCountInPart, collPolyParts);
                locations.Add(collPolyParts);
            }

            return locations;
        }

        /// <summary>
        /// Get the points of each polyline/polygon subpart.
        /// Adds the points from the reference point and to the count points to the locations
        /// </summary>
        /// <param name="content">Shape record bytes.</param>
        /// <param name="startPoint">Offset of the first point.</param>
        /// <param name="count">Point count.</param>
        /// <param name="locations">Collection to fill.</param>
        private void GetPoints(byte[] content, int startPoint, int count, LocationCollection locations)
        {
            for (int i = 0; i < count; i++)
            {
                // Two doubles
                int offset = startPoint + (i << 4);
                // The first double, x, is used as longitude and the second, y, as latitude;
                // GetLocation takes latitude first.
                double longitude = BitConverter.ToDouble(content, offset);
                double latitude = BitConverter.ToDouble(content, offset + 8);

                Location location = parameters.GetLocation(latitude, longitude);

                locations.Add(location);
            }
        }

        /// <summary>
        /// Create one point
        /// </summary>
        /// <param name="content">Shape record bytes.</param>
        /// <returns>Point items.</returns>
        private List<ExtendedDataProvider> CreatePoint(byte[] content)
        {
            // A point record holds one x/y pair right after the shape type, at offsets 12 and 20.
            if (!IsRangeValid(content, 12, 16))
            {
                this.CancelNotSupportedException();
                return null;
            }

            List<ExtendedDataProvider> points = new List<ExtendedDataProvider>();
            this.AddPoint(points, content, 12);

            return points;
        }

        /// <summary>
        /// Add one point to the point collection
        /// </summary>
        /// <param name="points">Point collection.</param>
        /// <param name="content">Shape record bytes.</param>
        /// <param name="offset">Offset of the point.</param>
        private void AddPoint(List<ExtendedDataProvider> points, byte[] content, int offset)
        {
            double longitude = BitConverter.ToDouble(content, offset);
            double latitude = BitConverter.ToDouble(content, offset + 8);

            Location location = parameters.GetLocation(latitude, longitude);

            PointData point = BackgroundReaderHelper.CreatePoint(location);
            points.Add(point);
        }

        /// <summary>
        /// Creates the shape points from the MultiPoints shape record
        /// </summary>
        /// <param name="content">Shape record bytes.</param>
        /// <returns>Point items.</returns>
        private List<ExtendedDataProvider> CreatePoints(byte[] content)
        {
            List<ExtendedDataProvider> points = new List<ExtendedDataProvider>();

            // The point count is at 44 and the points start at 48, 16 bytes each; for example, 3
            // points need 48 + 48 = 96 bytes.
            if (!IsRangeValid(content, 44, 4))
            {
                this.CancelNotSupportedException();
                return null;
            }

            int count = BitConverter.ToInt32(content, 44);
            if (count > 0 && !IsRangeValid(content, 48, (long)count << 4))
            {
                this.CancelNotSupportedException();
                return null;
            }

            for (int i = 0; i < count; i++)
            {
                // Two doubles
                int offset = ((i << 4) + 48);
                this.AddPoint(points, content, offset);
            }

            return points;
        }

        /// <summary>
        /// Processes shape file header except data for first reading.
        /// </summary>
        /// <returns>True if header is parsed.</returns>
        private bool ProcessShapeFileHeader()
        {
            byte[] buffer = this.lastPart;

            // The fixed 100-byte file header is validated only once that many bytes have been
            // merged; until then no record is cut out.
            if (!this.shapeHeaderParsed && buffer.Length >= 100)
            {
                Exception error = BackgroundReaderHelper.ValidateShapeFileHeader(buffer);
                if (error != null)
                {
                    // On failure the header stays unparsed, so no records are cut out of this
                    // stream.
                    this.CancelAsync(error);
                }
                else
                {
                    this.shapeHeaderParsed = true;
                    // Records start right after the header.
                    this.partOffset = 100;
                }
            }

            return this.shapeHeaderParsed;
        }

        #region Dbf

        /// <summary>
        /// Processes dbf in stand-alone thread.
        /// </summary>
        private void DataProcessorThread()
        {
            bool isComplete = false;

            while (!this.CancellationPending && !isComplete)
            {
                WaitHandle.WaitAll(new WaitHandle[] { this.dataProcessorManager });
                // As in ShapeProcessorThread, the end flag is read before draining, so a final
                // pass runs after the dbf stream ends.
                isComplete = this.dataStreamComplete;
                this.ProcessData();
            }

            this.dataProcessorComplete = true;
            this.Synchronize();
        }

        /// <summary>
        /// Processes dbf queue.
        /// </summary>
        private void ProcessData()
        {
            while (!this.CancellationPending)
            {
                byte[] part = null;

                lock (this.dataQueueSynchronizer)
                {
                    if (this.dataQueue.Count > 0)
                    {
                        part = this.dataQueue.Dequeue();
                    }
                }

                // Return if buffer is empty
                if (part == null)
                {
                    return;
                }

                this.MergeLastDataPart(part);

                // Process header
                if (this.ProcessDbfHeader())
                {
                    // The header was parsed on an earlier chunk, so rows are cut out directly.
                    this.GetDataRecords();
                }
                else if (this.dbfHeaderParsed)
                {
                    // The header was parsed during this call. Merging an empty part drops the
                    // bytes before RecordsOffset and resets dataPartOffset to 0; then rows are cut
                    // out. If the header could not be parsed yet, the chunk stays in lastDataPart
                    // and the next merge appends to it.
                    this.MergeLastDataPart(new byte[0]);
                    this.GetDataRecords();
                }
            }
        }

        /// <summary>
        /// Gets dbf records from buffer.
        /// </summary>
        private void GetDataRecords()
        {
            while (!this.CancellationPending && this.GetDataRecord())
            {
                this.dataRecordCounter++;
                Interlocked.Increment(ref this.pendingDataCounter);
                // The row number and a fresh copy of the row bytes travel to the worker as an
                // object array.
                ThreadPool.QueueUserWorkItem(this.CreateExtendedDataThread, new object[] { this.dataRecordCounter, this.currentDataPart });
            }
        }

        /// <summary>
        /// Processes dbf header except data for first reading.
        /// </summary>
        /// <returns>True if header was parsed before this call.</returns>
        private bool ProcessDbfHeader()
        {
            // Returns the state from before this call, so on the call that parses the header it
            // returns false, and ProcessData handles that case in a branch of its own.
            bool result = this.dbfHeaderParsed;
            byte[] buffer = this.lastDataPart;

            // Dbf header
            if (!result && buffer.Length >= 32)
            {
                // Needs the 32-byte fixed part. A null result leaves the header unparsed, and it
                // is tried again once more bytes have been merged.
                this.header = DbfHeader.Create(buffer, this.parameters.Encoding);

                if (this.header != null)
                {
                    Exception error = this.header.Error;

                    if (error != null)
                    {
                        this.CancelAsync(error);
                    }
                    else
                    {
                        this.dbfHeaderParsed = true;
                        // Row data begins at the header's RecordsOffset, skipping the rest of the
                        // header.
                        this.dataPartOffset = this.header.RecordsOffset;
                        this.ProcessDataHeader();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Merges last parts.
        /// </summary>
        /// <param name="part">Part to merge.</param>
        private void MergeLastDataPart(byte[] part)
        {
            // Works like MergeLastPart for the dbf buffer. ProcessData also calls it with an empty
            // part only to compact the buffer.
            if (this.lastDataPart != null)
            {
                int lastLength = this.lastDataPart.Length - this.dataPartOffset;
                byte[] newPart = new byte[lastLength + part.Length];

                // Add last part
                this.lastDataPart.Skip(this.dataPartOffset).ToArray().CopyTo(newPart, 0);

                // Add part
                part.CopyTo(newPart, lastLength);

                this.dataPartOffset = 0;
                part = newPart;
            }

            this.lastDataPart = part;
        }

        /// <summary>
        /// Gets record bytes from lastDataPart.
        /// </summary>
        /// <returns>True if record is ready to parse.</returns>
        private bool GetDataRecord()
        {
            // dbf rows have the fixed RecordLength given by the header. For example, with 120-byte
            // rows a 300-byte remainder yields two rows and keeps 60 bytes for the next merge.
            byte[] buffer = this.lastDataPart;
            int length = buffer.Length - this.dataPartOffset;
            int recordLength = this.header.RecordLength;

            if (length >= recordLength)
            {
                this.currentDataPart = new byte[recordLength];
                buffer.Skip(this.dataPartOffset).Take(recordLength).ToArray().CopyTo(this.currentDataPart, 0);
                this.dataPartOffset += recordLength;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Create ExtendedData thread.
        /// </summary>
        /// <param name="state">State object.</param>
        private void CreateExtendedDataThread(object state)
        {
            Exception error = null;

            if (!this.CancellationPending)
            {
                object[] stateArray = (object[])state;
                int recordNumber = (int)stateArray[0];
                byte[] buffer = (byte[])stateArray[1];
                // Each row gets its own ExtendedData, built on the property set shared by all
                // rows, which comes from the caller or from ProcessDataHeader.
                ExtendedData extendedData = new ExtendedData(this.parameters.ExtendedPropertySet);

                try
                {
                    ShapeReaderHelper.ReadDbfRecord(extendedData, this.header, buffer);
                }
                catch (Exception e)
                {
                    error = e;
                }

                // Add extended data
                if (error == null)
                {
                    lock (this.dataRecordsSynchronizer)
                    {
                        // The row number comes from the sequential counter in GetDataRecords, so
                        // each key is added once.
                        this.dataRecords.Add(recordNumber, extendedData);
                    }

                    // If the matching shape has already been built, this call completes it.
                    this.CheckCompleteShape(recordNumber);
                }
            }

            // The pending count is lowered and the synchronization thread signalled before
            // cancelling, so completion checks count this row as done.
            Interlocked.Decrement(ref this.pendingDataCounter);
            this.Synchronize();

            if (error != null)
            {
                this.CancelAsync(error);
            }
        }

        /// <summary>
        /// Processes dbf data.
        /// </summary>
        private void ProcessDataHeader()
        {
            // A caller-supplied property set is kept; otherwise one is built from the parsed dbf
            // header, and any failure cancels the load.
            if (this.parameters.ExtendedPropertySet == null)
            {
                try
                {
                    this.parameters.ExtendedPropertySet = this.header.CreateExtendedPropertySet();
                }
                catch (Exception error)
                {
                    this.CancelAsync(error);
                }
            }
        }

        #endregion

        /// <summary>
        /// Synchronizes all synchronization events.
        /// </summary>
        private void Synchronize()
        {
            // The lock pairs with Complete, which disposes the event and sets it to null under
            // this lock; after completion this method does nothing.
            lock (this.synchronizationManagerSynchronizer)
            {
                if (this.synchronizationManager != null)
                {
                    this.synchronizationManager.Set();
                }
            }
        }
    }
}
