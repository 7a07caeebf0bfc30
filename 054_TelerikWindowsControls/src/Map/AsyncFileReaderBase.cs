/*
 * Reads map data either from the single Source or StreamSource, or from each entry of
 * SourceCollection in turn, feeding one AsyncReaderSource at a time into the Source property.
 * StartReadFiles copies the collection into an array. ReadNextFile sets Source for the next entry
 * and starts a read. OnPreviewLoadingComplete applies the z-index to the parsed items.
 * OnLoadingComplete moves on to the next entry when there was no error. OnReaderPropertyChanged
 * tracks whether Source was set by the caller or internally, and CanReadAsync refuses to read once
 * both kinds of assignment are mixed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Cache;
using System.Windows;
using System.Windows.Markup;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Base class for a file reader.
    /// </summary>
    [ContentProperty("SourceCollection")]
    public abstract class AsyncFileReaderBase : AsyncReaderBase
    {
        /// <summary>
        /// Identifies the <see cref="BaseAddress"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BaseAddressProperty =
            DependencyProperty.Register("BaseAddress", typeof(Uri), typeof(AsyncFileReaderBase), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Source"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(AsyncFileReaderBase), new PropertyMetadata(null, ReaderPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="SourceCollection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceCollectionProperty =
            DependencyProperty.Register("SourceCollection", typeof(AsyncReaderSourceCollection), typeof(AsyncFileReaderBase), new PropertyMetadata(null, SourceCollectionPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="SourceCollectionBaseZIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceCollectionBaseZIndexProperty =
            DependencyProperty.Register("SourceCollectionBaseZIndex", typeof(int), typeof(AsyncFileReaderBase), new PropertyMetadata(0));

        /// <summary>
        /// Identifies the <see cref="SourceCollectionUseZIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceCollectionUseZIndexProperty =
            DependencyProperty.Register("SourceCollectionUseZIndex", typeof(bool), typeof(AsyncFileReaderBase), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="StreamSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StreamSourceProperty =
            DependencyProperty.Register("StreamSource", typeof(Stream), typeof(AsyncFileReaderBase), new PropertyMetadata(null, ReaderPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Timeout"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TimeoutProperty =
            DependencyProperty.Register("Timeout", typeof(TimeSpan), typeof(AsyncFileReaderBase), new PropertyMetadata(TimeSpan.FromSeconds(100)));

        /// <summary>
        /// Identifies the <see cref="RequestCacheLevel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RequestCacheLevelProperty =
            DependencyProperty.Register("RequestCacheLevel", typeof(RequestCacheLevel), typeof(AsyncFileReaderBase), new PropertyMetadata(RequestCacheLevel.Default));

        /// <summary>
        /// Index of the next entry in files; it is advanced before that entry is read.
        /// </summary>
        private int fileIndex;
        /// <summary>
        /// Becomes true when collection reading starts, and nothing here resets it, so
        /// StartReadFiles runs at most once per reader.
        /// </summary>
        private bool fileModeInitialized;
        /// <summary>
        /// Copy of SourceCollection taken by StartReadFiles, so later edits to the collection do
        /// not affect a read that is already running.
        /// </summary>
        private AsyncReaderSource[] files;

        /// <summary>
        /// Set when Source is assigned both by the caller and from the collection. It is never
        /// cleared here, so every later CanReadAsync call reports an InvalidOperationException.
        /// </summary>
        private bool incorrectUsingSourceProperty;
        /// <summary>
        /// Limits queuing of StartMultipleRead to the first non-null SourceCollection value,
        /// because this flag is never reset.
        /// </summary>
        private bool invoked;

        /// <summary>
        /// User state given to the ReadAsync call that started collection reading; it replaces the
        /// state of every per-file result.
        /// </summary>
        private object readFilesUserState;
        /// <summary>
        /// Z-index for the current file, or -1 when none applies.
        /// </summary>
        private int readFilesZIndex;
        /// <summary>
        /// Z-index for the next entry that has no ZIndex of its own: starts at
        /// SourceCollectionBaseZIndex and becomes the previous z-index plus 1.
        /// </summary>
        private int readFilesLastZIndex;

        /// <summary>
        /// Together these record who has assigned Source, so that mixing the two kinds of
        /// assignment can be detected in either order.
        /// </summary>
        private bool wasSetSourceExternal;
        private bool wasSetSourceInternal;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected AsyncFileReaderBase()
        {
            AsyncReaderSourceCollection collection = new AsyncReaderSourceCollection();
            // Setting the collection runs SourceCollectionPropertyChanged, which queues
            // StartMultipleRead on the dispatcher. Because SourceCollection is the content
            // property, XAML child items are added to this instance.
            this.SetCurrentValue(AsyncFileReaderBase.SourceCollectionProperty, collection);
        }

        #region Properties

        /// <summary>
        /// Gets or sets the base Uri for the files.
        /// </summary>
        public Uri BaseAddress
        {
            get { return (Uri)this.GetValue(AsyncFileReaderBase.BaseAddressProperty); }
            set { this.SetValue(AsyncFileReaderBase.BaseAddressProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Uri of the file location.
        /// </summary>
        public Uri Source
        {
            get { return (Uri)this.GetValue(AsyncFileReaderBase.SourceProperty); }
            set { this.SetValue(AsyncFileReaderBase.SourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the collection of <see cref="AsyncReaderSource"/> objects which specify and optionally describes the data source.
        /// </summary>
        public AsyncReaderSourceCollection SourceCollection
        {
            get { return (AsyncReaderSourceCollection)this.GetValue(AsyncFileReaderBase.SourceCollectionProperty); }
            set { this.SetValue(AsyncFileReaderBase.SourceCollectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the base index of the first processed source.
        /// </summary>
        public int SourceCollectionBaseZIndex
        {
            get { return (int)this.GetValue(AsyncFileReaderBase.SourceCollectionBaseZIndexProperty); }
            set { this.SetValue(AsyncFileReaderBase.SourceCollectionBaseZIndexProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether to use the sources' index property.
        /// </summary>
        public bool SourceCollectionUseZIndex
        {
            get { return (bool)this.GetValue(AsyncFileReaderBase.SourceCollectionUseZIndexProperty); }
            set { this.SetValue(AsyncFileReaderBase.SourceCollectionUseZIndexProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stream source.
        /// </summary>
        public Stream StreamSource
        {
            get { return (Stream)this.GetValue(AsyncFileReaderBase.StreamSourceProperty); }
            set { this.SetValue(AsyncFileReaderBase.StreamSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the timeout.
        /// </summary>
        public TimeSpan Timeout
        {
            get { return (TimeSpan)this.GetValue(AsyncFileReaderBase.TimeoutProperty); }
            set { this.SetValue(AsyncFileReaderBase.TimeoutProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cache-Control HTTP header settings for the file.
        /// </summary>
        public RequestCacheLevel RequestCacheLevel
        {
            get { return (RequestCacheLevel)this.GetValue(AsyncFileReaderBase.RequestCacheLevelProperty); }
            set { this.SetValue(AsyncFileReaderBase.RequestCacheLevelProperty, value); }
        }

        /// <summary>
        /// True only while SetFileProperties assigns Source, so OnReaderPropertyChanged can tell
        /// its assignment apart from the caller's.
        /// </summary>
        internal bool SetSourceInternal { get; set; }

        #endregion Properties

        /// <summary>
        /// Returns true only when the caller may read Source itself. Returns false after reporting
        /// an error, or after handing the request to collection reading.
        /// </summary>
        internal bool CanReadAsync(object userState)
        {
            if (this.incorrectUsingSourceProperty)
            {
                Exception ex = new InvalidOperationException("Operation is not valid. The SourceCollection property cannot be used along with Source property.");
                this.ParametersError(ex);
                return false;
            }

            // The first read on a non-empty collection switches to collection mode. The user state
            // is kept so that each file's result carries it.
            if (!this.fileModeInitialized && this.files == null && this.SourceCollection != null && this.SourceCollection.Count > 0)
            {
                this.readFilesUserState = userState;
                this.StartReadFiles();
                return false;
            }

            return true;
        }

        #region Internal methods

        /// <summary>
        /// Moves on to the next entry only after an error-free completion. Setting
        /// MultipleSourceMode stops AddItemsToLayer from clearing the layer for later files. Any
        /// error ends the sequence.
        /// </summary>
        internal override void OnLoadingComplete(Exception error)
        {
            base.OnLoadingComplete(error);

            if (error == null && this.fileModeInitialized)
            {
                this.MultipleSourceMode = true;
                this.ReadNextFile();
            }
        }

        internal override void OnPreviewLoadingComplete(BackgroundReaderBaseParameters parameters)
        {
            base.OnPreviewLoadingComplete(parameters);

            if (this.fileModeInitialized)
            {
                // Each per-file result reports the user state of the original request.
                parameters.UserState = this.readFilesUserState;

                // Only positive values are stamped, so a z-index of 0 or -1 leaves the items
                // unchanged.
                if (this.readFilesZIndex > 0 && parameters.Items != null)
                {
                    foreach (ExtendedDataProvider item in parameters.Items)
                    {
                        item.ZIndex = this.readFilesZIndex;
                    }
                }

                // Example: with base 0 and no per-source ZIndex, the first file uses 0
                // (unstamped), the second uses 1 and the third uses 2. An entry with ZIndex 5
                // stamps 5, and the next unset entry gets 6.
                this.readFilesLastZIndex = this.readFilesZIndex + 1;
            }
        }

        internal override void SetBaseParameters(BackgroundReaderBaseParameters parameters)
        {
            base.SetBaseParameters(parameters);

            // Only file parameter objects receive the file settings; other parameter types keep
            // just the base values.
            BackgroundFileReaderBaseParameters fileReaderParameters = (parameters as BackgroundFileReaderBaseParameters);
            if (fileReaderParameters != null)
            {
                fileReaderParameters.BaseAddress = this.BaseAddress;
                fileReaderParameters.Source = this.Source;
                fileReaderParameters.StreamSource = this.StreamSource;
                fileReaderParameters.Timeout = this.Timeout;
            }
        }

        /// <summary>
        /// A null Source completes loading with an ArgumentNullException, and that error stops the
        /// sequence in OnLoadingComplete.
        /// </summary>
        internal virtual void SetFileProperties(AsyncReaderSource fileSource)
        {
            if (fileSource.Source == null)
            {
                this.ParametersError(new ArgumentNullException("Source"));
                return;
            }

            // The flag is raised only around the assignment, so the change callback it triggers
            // counts as internal.
            this.SetSourceInternal = true;
            this.Source = fileSource.Source;
            this.SetSourceInternal = false;
        }

        #endregion Internal methods

        #region Protected methods

        /// <summary>
        /// Called in case one of the standard file reader properties changes.
        /// </summary>
        /// <param name="eventArgs">Specific details about the change on which this call is based.</param>
        protected override void OnReaderPropertyChanged(DependencyPropertyChangedEventArgs eventArgs)
        {
            base.OnReaderPropertyChanged(eventArgs);

            // Only assignments to the two source properties are checked; other reader properties
            // pass through.
            if (eventArgs.Property == AsyncFileReaderBase.SourceProperty ||
                eventArgs.Property == AsyncShapeFileReader.DataSourceProperty)
            {
                if (this.SetSourceInternal)
                {
                    // An internal assignment after an external one marks the reader invalid.
                    this.wasSetSourceInternal = true;
                    if (this.wasSetSourceExternal)
                    {
                        this.incorrectUsingSourceProperty = true;
                        return;
                    }
                }
                else
                {
                    // An external assignment is invalid when an internal one has already happened,
                    // or when the collection already holds entries.
                    this.wasSetSourceExternal = true;
                    if (this.wasSetSourceInternal ||
                        this.SourceCollection != null && this.SourceCollection.Count > 0)
                    {
                        this.incorrectUsingSourceProperty = true;
                    }
                }
            }
        }

        #endregion Protected methods

        #region Collection reader

        private static void SourceCollectionPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            AsyncFileReaderBase reader = (source as AsyncFileReaderBase);
            AsyncReaderSourceCollection collection = eventArgs.NewValue as AsyncReaderSourceCollection;

            // The new collection must be non-null, and the queued start runs later on the
            // dispatcher, after the XAML content has been added.
            if (collection != null && reader != null && !reader.invoked)
            {
                reader.invoked = true;
                reader.Dispatcher.BeginInvoke(new Action(reader.StartMultipleRead));
            }
        }

        private void ParametersError(Exception error)
        {
            // A parameter object that carries only the error is passed through the normal
            // completion path, so the events and OnLoadingComplete report it.
            BackgroundFileReaderBaseParameters parameters = new BackgroundFileReaderBaseParameters()
            {
                Error = error
            };

            this.CompleteLoading(parameters);
        }

        private void ReadNextFile()
        {
            // Does nothing once every entry has been handed out.
            if (this.files != null && this.fileIndex < this.files.Length)
            {
                AsyncReaderSource fileSource = this.files[this.fileIndex];

                // Set the current file index before calling the SetFileProperties.
                //   The call might end by calling the ParametersError method
                //   and that method calls the ReadNextFile method.
                this.readFilesZIndex = -1;
                // AsyncReaderSource.ZIndex defaults to int.MinValue, so only values of 0 or more
                // count as set explicitly.
                if (fileSource.ZIndex > -1)
                {
                    this.readFilesZIndex = fileSource.ZIndex;
                }
                // Without an explicit value, the running z-index is used only when
                // SourceCollectionUseZIndex is true; otherwise the value stays -1.
                if (this.readFilesZIndex < 0 && this.SourceCollectionUseZIndex)
                {
                    this.readFilesZIndex = this.readFilesLastZIndex;
                }
                // Advancing before SetFileProperties means that a failure cannot make the same
                // entry be read again.
                this.fileIndex++;

                this.SetFileProperties(fileSource);
                // With a Layer, the Source change already queues StartRead, which reads. Without
                // one, the read has to start here.
                if (this.Layer == null)
                {
                    this.ReadAsync();
                }
            }
        }

        private void StartMultipleRead()
        {
            // Runs only when a Layer is attached. Otherwise collection reading starts only through
            // CanReadAsync.
            if (!this.fileModeInitialized && this.Layer != null &&
                this.files == null && this.SourceCollection != null && this.SourceCollection.Count > 0)
            {
                this.StartReadFiles();
            }
        }

        private void StartReadFiles()
        {
            this.fileModeInitialized = true;
            this.files = this.SourceCollection.ToArray();
            this.fileIndex = 0;

            // Left false so that the first file may still clear the layer when ClearLayer is set.
            this.MultipleSourceMode = false;
            this.readFilesLastZIndex = this.SourceCollectionBaseZIndex;
            this.ReadNextFile();
        }

        #endregion Collection reader
    }
}
