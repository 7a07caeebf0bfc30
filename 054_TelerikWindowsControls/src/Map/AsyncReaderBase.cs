using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Base for readers that load map shapes in the background. Each background read is registered
    /// under an increasing id so it can be cancelled individually, and completion raises the
    /// preview event, fills the layer and then raises the completed event, in that order.
    /// </summary>
    public abstract class AsyncReaderBase : Freezable
    {
        /// <summary>
        /// Identifies the <see cref="ClearLayer"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ClearLayerProperty =
            DependencyProperty.Register("ClearLayer", typeof(bool), typeof(AsyncReaderBase), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="ExtendedPropertySet"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExtendedPropertySetProperty =
            DependencyProperty.Register("ExtendedPropertySet", typeof(ExtendedPropertySet), typeof(AsyncReaderBase), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ToolTipFormat"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipFormatProperty =
            DependencyProperty.Register("ToolTipFormat", typeof(string), typeof(AsyncReaderBase), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ToolTipTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipTemplateProperty =
            DependencyProperty.Register("ToolTipTemplate", typeof(DataTemplate), typeof(AsyncReaderBase), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ToolTipStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipStyleProperty =
            DependencyProperty.Register("ToolTipStyle", typeof(Style), typeof(AsyncReaderBase), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="CoordinateConverter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CoordinateConverterProperty =
            DependencyProperty.Register("CoordinateConverter", typeof(ICoordinateConverter), typeof(AsyncReaderBase), new PropertyMetadata(null));

        /// <summary>
        /// Coalesces property changes: only one StartRead is queued on the dispatcher until it runs
        /// and resets this flag, so setting several reader properties in a row starts a single
        /// read.
        /// </summary>
        private bool invoked;

        /// <summary>
        /// Reads that are still running, keyed by the id handed out by RegisterBackgroundReader;
        /// entries are removed when their loading completes.
        /// </summary>
        private Dictionary<int, BackgroundMapShapeDataReader> backgroundReaders = new Dictionary<int, BackgroundMapShapeDataReader>();
        /// <summary>
        /// Next id to hand out; it only grows, so an id is never reused within one reader instance.
        /// </summary>
        private int backgroundReaderCounter;

        #region Events

        /// <summary>
        /// Fires after the data is parsed.
        /// </summary>
        public event ReadShapeDataCompletedEventHandler ReadShapeDataCompleted;

        /// <summary>
        /// Fires after the data is parsed but before it is added to the layer.
        /// </summary>
        public event PreviewReadShapeDataCompletedEventHandler PreviewReadShapeDataCompleted;

        /// <summary>
        /// Fires when the parse progress changes.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Fires when new shape data is read and ready to be added to the layer.
        /// </summary>
        public event PreviewReadShapeDataCompletedEventHandler PreviewReadShapeData;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets or sets a value that determines whether to clear the items collection of the <see cref="Layer"/> when data is add to it.
        /// </summary>
        public bool ClearLayer
        {
            get { return (bool)this.GetValue(AsyncReaderBase.ClearLayerProperty); }
            set { this.SetValue(AsyncReaderBase.ClearLayerProperty, value); }
        }

        /// <summary>
        /// Gets or sets the layer.
        /// </summary>
        public VisualizationLayer Layer { get; set; }

        /// <summary>
        /// Gets or sets the extended property set applied to map shapes.
        /// </summary>
        public ExtendedPropertySet ExtendedPropertySet
        {
            get { return (ExtendedPropertySet)this.GetValue(AsyncReaderBase.ExtendedPropertySetProperty); }
            set { this.SetValue(AsyncReaderBase.ExtendedPropertySetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ToolTipFormat applied to the reader.
        /// </summary>
        public string ToolTipFormat
        {
            get { return (string)this.GetValue(AsyncReaderBase.ToolTipFormatProperty); }
            set { this.SetValue(AsyncReaderBase.ToolTipFormatProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template applied to the toolTip.
        /// </summary>
        public DataTemplate ToolTipTemplate
        {
            get { return (DataTemplate)this.GetValue(AsyncReaderBase.ToolTipTemplateProperty); }
            set { this.SetValue(AsyncReaderBase.ToolTipTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style applied to the toolTip.
        /// </summary>
        [Description("Gets or sets the style applied to the toolTip.")]
        public Style ToolTipStyle
        {
            get { return (Style)this.GetValue(AsyncReaderBase.ToolTipStyleProperty); }
            set { this.SetValue(AsyncReaderBase.ToolTipStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the CoordinateConverter applied to the reader.
        /// </summary>
        [Description("Gets or sets the CoordinateConverter applied to the reader.")]
        public ICoordinateConverter CoordinateConverter
        {
            get { return (ICoordinateConverter)this.GetValue(AsyncReaderBase.CoordinateConverterProperty); }
            set { this.SetValue(AsyncReaderBase.CoordinateConverterProperty, value); }
        }

        /// <summary>
        /// When true the layer is never cleared before adding items, so the shapes of several
        /// sources accumulate on one layer.
        /// </summary>
        internal bool MultipleSourceMode { get; set; }

        /// <summary>
        /// Lets background readers skip progress work when nobody listens.
        /// </summary>
        internal bool ReportsProgress
        {
            get { return this.ProgressChanged != null; }
        }

        /// <summary>
        /// Lets background readers skip building per-shape preview data when nobody listens to
        /// PreviewReadShapeData.
        /// </summary>
        internal bool RecordPreviewEvent
        {
            get { return this.PreviewReadShapeData != null; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Called if one or more data sources are still reading.
        /// </summary>
        public void CancelAsync()
        {
            // Cancels only the reader under the last key in enumeration order; with nothing
            // registered this does nothing.
            if (this.backgroundReaders.Count > 0)
            {
                this.backgroundReaders[this.backgroundReaders.Keys.LastOrDefault()].CancelAsync();
            }
        }

        /// <summary>
        /// Called if a data source is still reading.
        /// </summary>
        /// <param name="processId">The ID key of the reader to cancel the loading.</param>
        public void CancelAsync(int processId)
        {
            // Unknown or already finished ids are ignored rather than throwing.
            if (this.backgroundReaders.ContainsKey(processId))
            {
                this.backgroundReaders[processId].CancelAsync();
            }
        }

        /// <summary>
        /// Called after all streams are read and their data added to the layer.
        /// </summary>
        /// <param name="error">The exception that occurred during reading or binding if any.</param>
        internal virtual void OnLoadingComplete(Exception error)
        {
        }

        /// <summary>
        /// Called after all streams are read, but before their data is added to the layer.
        /// </summary>
        /// <param name="parameters">The loading parameters and data.</param>
        internal virtual void OnPreviewLoadingComplete(BackgroundReaderBaseParameters parameters)
        {
        }

        /// <summary>
        /// Copies the reader's current property values into the parameters, so later property
        /// changes do not affect a read already started.
        /// </summary>
        internal virtual void SetBaseParameters(BackgroundReaderBaseParameters parameters)
        {
            parameters.AsyncReaderBase = this;

            parameters.CoordinateConverter = this.CoordinateConverter;
            parameters.ExtendedPropertySet = this.ExtendedPropertySet;

            parameters.ToolTipFormat = this.ToolTipFormat;
            parameters.ToolTipTemplate = this.ToolTipTemplate;
            parameters.ToolTipStyle = this.ToolTipStyle;
        }

        internal int RegisterBackgroundReader(BackgroundReaderBaseParameters parameters)
        {
            // Ids start at 0 and increase by one per registered read, e.g. the third read gets id
            // 2.
            int readerId = this.backgroundReaderCounter++;
            parameters.ReaderId = readerId;
            this.backgroundReaders.Add(readerId, parameters.BackgroundReader);
            return readerId;
        }

        internal int UnRegisterBackgroundReader(BackgroundReaderBaseParameters parameters)
        {
            int readerId = parameters.ReaderId;
            // Removing an id that is not registered is a no-op, so error completions that never
            // registered are harmless here.
            this.backgroundReaders.Remove(readerId);
            return readerId;
        }

        /// <summary>
        /// Ordering matters: PreviewReadShapeDataCompleted sees the items before they reach the
        /// layer, so handlers can still change the list; ReadShapeDataCompleted fires after the
        /// layer is filled; OnLoadingComplete runs last because file readers start the next source
        /// from it.
        /// </summary>
        internal void CompleteLoading(BackgroundReaderBaseParameters parameters)
        {
            // Unregisters first, so CancelAsync no longer targets this read while its events run.
            this.UnRegisterBackgroundReader(parameters);

            Exception error = parameters.Error;
            object userState = parameters.UserState;
            List<ExtendedDataProvider> items = parameters.Items;

            PreviewReadShapeDataCompletedEventHandler completionRecorder = this.PreviewReadShapeDataCompleted;
            if (completionRecorder != null)
            {
                PreviewReadShapeDataCompletedEventArgs eventArgs = new PreviewReadShapeDataCompletedEventArgs
                {
                    Error = error,
                    Canceled = parameters.Cancelled,
                    Items = items,
                    UserState = userState
                };
                completionRecorder.Invoke(this, eventArgs);
            }

            // Items are added even when the read was cancelled, as long as there is no error and
            // the list is not null.
            this.AddItemsToLayer(parameters);

            ReadShapeDataCompletedEventHandler handler = this.ReadShapeDataCompleted;
            if (handler != null)
            {
                ReadShapeDataCompletedEventArgs args = new ReadShapeDataCompletedEventArgs
                {
                    Error = error,
                    Canceled = parameters.Cancelled,
                    UserState = userState
                };

                handler.Invoke(this, args);
            }

            this.OnLoadingComplete(error);
        }

        internal void ReportProgress(int percentProgress, object userState)
        {
            ProgressChangedEventHandler progressChangedHandler = this.ProgressChanged;
            if (progressChangedHandler != null)
            {
                ProgressChangedEventArgs eventArgs = new ProgressChangedEventArgs(percentProgress, userState);

                progressChangedHandler.Invoke(this, eventArgs);
            }
        }

        internal void ShapeComplete(List<ExtendedDataProvider> data, object userState)
        {
            PreviewReadShapeDataCompletedEventHandler shapeCompletionRecorder = this.PreviewReadShapeData;
            if (shapeCompletionRecorder != null)
            {
                PreviewReadShapeDataCompletedEventArgs eventArgs = new PreviewReadShapeDataCompletedEventArgs
                {
                    Error = null,
                    Items = data,
                    UserState = userState
                };

                shapeCompletionRecorder.Invoke(this, eventArgs);
            }
        }

        /// <summary>
        /// Called in case one of the standard reader properties change.
        /// </summary>
        /// <param name="source">The reader on which the change occurs.</param>
        /// <param name="eventArgs">Specific details about the change on which this call is based.</param>
        protected static void ReaderPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            AsyncReaderBase reader = (source as AsyncReaderBase);
            if (reader != null)
            {
                reader.OnReaderPropertyChanged(eventArgs);

                // Only the first change before the queued StartRead runs schedules a read; the
                // rest ride along with it.
                if (!reader.invoked)
                {
                    reader.invoked = true;
                    // Deferred through the dispatcher so the read starts after the current batch
                    // of property assignments has finished.
                    reader.Dispatcher.BeginInvoke(new Action(reader.StartRead));
                }
            }
        }

        /// <summary>
        /// Called in case one of the standard reader properties changes.
        /// </summary>
        /// <param name="eventArgs">Specific details about the change on which this call is based.</param>
        protected virtual void OnReaderPropertyChanged(DependencyPropertyChangedEventArgs eventArgs)
        {
        }

        /// <summary>
        /// Creating an instance core is not supported for this type.
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore()
        {
            // Returns null, so cloning this Freezable yields no instance.
            return null;
        }

        private void AddItemsToLayer(BackgroundReaderBaseParameters parameters)
        {
            Exception error = parameters.Error;
            List<ExtendedDataProvider> items = parameters.Items;

            // Nothing reaches the layer on error, with a null item list, or without a layer.
            if (error == null && items != null && this.Layer != null)
            {
                // Clearing happens only for a single source or for the first source of a
                // collection, since MultipleSourceMode is set true only after the first source
                // completes.
                if (!this.MultipleSourceMode && this.ClearLayer)
                {
                    this.Layer.Items.Clear();
                }
                foreach (ExtendedDataProvider item in items)
                {
                    this.Layer.Items.Add(item);
                }
            }
        }

        private void StartRead()
        {
            // Reset before reading so that property changes made during or after this read queue a
            // new one.
            this.invoked = false;

            // Without a layer nothing is read; the queued request is simply dropped.
            if (this.Layer != null)
            {
                this.ReadAsync();
            }
        }

        #endregion Methods

        #region Multiple read members

        /// <summary>
        /// Performs a loading operation asynchronously after the call has returned.
        /// </summary>
        /// <returns>Returns the ID of the reader.</returns>
        public abstract int ReadAsync();

        /// <summary>
        /// Performs a loading operation asynchronously after the call has returned.
        /// </summary>
        /// <param name="userState">The user-defined value.</param>
        /// <returns>Returns the ID of the reader.</returns>
        public abstract int ReadAsync(object userState);

        #endregion Multiple read members
    }
}
