using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using Telerik.Windows.Data;
namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents the implementation of the <see cref="IMapItemsVirtualizationSource"/>, and has support for loading shape data via <see cref="AsyncReaderBase"/> from various shape file formats.
    /// </summary>
    /// <seealso cref="VisualizationLayer" />
    public class MapShapeDataVirtualizationSource : Freezable, IMapItemsVirtualizationSource
    {
        #region Dependency properties

        /// <summary>
        /// Provides dependency property backing for the <see cref="BusyIndicator"/> property.
        /// </summary>
        public static readonly DependencyProperty BusyIndicatorProperty =
            DependencyProperty.Register(
                "BusyIndicator",
                typeof(RadBusyIndicator),
                typeof(MapShapeDataVirtualizationSource),
                new PropertyMetadata(null));

        /// <summary>
        /// Provides dependency property backing for the <see cref="ClearCache"/> property.
        /// </summary>
        public static readonly DependencyProperty ClearCacheProperty =
            DependencyProperty.Register(
                "ClearCache",
                typeof(bool),
                typeof(MapShapeDataVirtualizationSource),
                new PropertyMetadata(true));

        /// <summary>
        /// Provides dependency property backing for the <see cref="Reader"/> property.
        /// </summary>
        public static readonly DependencyProperty ReaderProperty =
            DependencyProperty.Register(
                "Reader",
                typeof(AsyncReaderBase),
                typeof(MapShapeDataVirtualizationSource),
                new PropertyMetadata(null, ReaderChanged));
        #endregion

        #region Fields
        /// <summary>
        /// A weak reference keeps this cache from holding a layer alive after it is removed. Layer
        /// returns null once the layer has been collected.
        /// </summary>
        private WeakReference layer;
        private ObservableCollection<ExtendedDataProvider> internalCache;
        /// <summary>
        /// The layer is captured only from the first request. Requests from other layers later do
        /// not change which layer is refreshed.
        /// </summary>
        private bool firstRequest = true;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MapShapeDataVirtualizationSource"/> class.
        /// </summary>
        public MapShapeDataVirtualizationSource()
        {
            // The default means a shape must span more than 3 pixels at the requested zoom to be
            // returned.
            this.Resolution = 3;
        }

        #region Events

        /// <summary>
        /// Occurs when a read shapedata operation has completed.
        /// </summary>
        public event ReadShapeDataCompletedEventHandler ReadShapeDataCompleted;
        /// <summary>
        /// Occurs before any shapedata has been applied.
        /// </summary>
        public event PreviewReadShapeDataCompletedEventHandler PreviewReadShapeDataCompleted;
        /// <summary>
        /// Occurs when a layer download progress has changed.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;
        /// <summary>
        /// Occurs before any shapedata has been applied.
        /// </summary>
        public event PreviewReadShapeDataCompletedEventHandler PreviewReadShapeData;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="RadBusyIndicator"/> that is triggered by the layer download progress.
        /// </summary>
        public RadBusyIndicator BusyIndicator
        {
            get { return (RadBusyIndicator)this.GetValue(BusyIndicatorProperty); }
            set { this.SetValue(BusyIndicatorProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="VisualizationLayer"/> should be refreshed with only the new visible <see cref="MapShapeData"/> or if <see cref="ClearCache"/> to add the current visible data to the old cached.
        /// </summary>
        public bool ClearCache
        {
            get { return (bool)this.GetValue(ClearCacheProperty); }
            set { this.SetValue(ClearCacheProperty, value); }
        }

        /// <summary>
        /// Gets the items that are currently in the cache.
        /// </summary>
        public IEnumerable<ExtendedDataProvider> Items
        {
            get
            {
                if (this.InternalCache != null)
                {
                    foreach (var item in this.InternalCache)
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the collection that containes the cached <see cref="MapShapeData"/>.
        /// </summary>
        public ObservableCollection<ExtendedDataProvider> InternalCache
        {
            get
            {
                // Created on first access, so InternalCache is never null and the null checks in
                // the methods below always pass.
                if (this.internalCache == null)
                {
                    this.internalCache = new ObservableCollection<ExtendedDataProvider>();
                }

                return this.internalCache;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="AsyncReaderBase"/> that is reads the data.
        /// </summary>
        public AsyncReaderBase Reader
        {
            get { return (AsyncReaderBase)this.GetValue(ReaderProperty); }
            set { this.SetValue(ReaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that specifies when a <see cref="MapShapeData"/> should be added based on their <see cref="MapShapeData.GeoSize"/> @ zoom level. 
        /// </summary>
        public double Resolution { get; set; }

        /// <summary>
        /// Gets the layer associated with this virtualization source.
        /// </summary>
        private VisualizationLayer Layer
        {
            get
            {
                if (this.layer != null && this.layer.IsAlive)
                {
                    return this.layer.Target as VisualizationLayer;
                }
                return null;
            }
            set
            {
                this.layer = value != null ? new WeakReference(value) : null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the specified item to the internal cache.
        /// </summary>
        /// <param name="item">The item that will be added to the internal cache.</param>
        public void Add(ExtendedDataProvider item)
        {
            if (this.InternalCache != null)
            {
                this.InternalCache.Add(item);

                if (this.Layer != null)
                {
                    // Each change to the cache asks the layer to request items again, so the
                    // visible set reflects the new contents.
                    this.Layer.RefreshVirtualSource();
                }
            }
        }

        /// <summary>
        /// Adds the specified items to the internal cache at the end of the collection.
        /// </summary>
        /// <param name="items">The items to be added to the internal cache.</param>
        public void AddRange(IList<ExtendedDataProvider> items)
        {
            if (items != null && this.InternalCache != null)
            {
                // Items are added one at a time and the layer is refreshed only once at the end,
                // not once per item.
                foreach (var item in items)
                {
                    this.InternalCache.Add(item);
                }

                if (this.Layer != null)
                {
                    this.Layer.RefreshVirtualSource();
                }
            }
        }

        /// <summary>
        /// Clears all the items from the internal cache.
        /// </summary>
        public void Clear()
        {
            if (this.InternalCache != null)
            {
                // Removal goes through RemoveAll, followed by a single layer refresh.
                IListExtensions.RemoveAll(this.InternalCache);

                if (this.Layer != null)
                {
                    this.Layer.RefreshVirtualSource();
                }
            }
        }

        /// <summary>
        /// Called when a request for new elements should be initiated.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="eventArgs">The instance containing the event data.</param>
        public void MapItemsRequest(object sender, MapItemsRequestEventArgs eventArgs)
        {
            if (this.firstRequest)
            {
                this.Layer = eventArgs.Layer;
                this.firstRequest = false;
            }

            // Filtering runs on a thread pool thread, so the caller returns immediately. Results
            // are delivered through CompleteItemsRequest.
            ThreadPool.QueueUserWorkItem(this.QueryItems, eventArgs);
        }

        /// <summary>
        /// Starts the <see cref="AsyncReaderBase"/> operation.
        /// </summary>
        public void ReadAsync()
        {
            // Runs on the application dispatcher because the busy indicator is a UI element that
            // must be set on its thread. This means the read starts after the method returns.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.Reader != null)
                {
                    if (this.BusyIndicator != null)
                    {
                        this.BusyIndicator.IsIndeterminate = false;
                        // Progress mode is used while reading. Reader_ProgressChanged switches to
                        // indeterminate at 100 percent, and completion hides the indicator.
                        this.BusyIndicator.IsBusy = true;
                    }

                    this.Reader.ReadAsync();
                }
            }));
        }

        /// <summary>
        /// Starts the <see cref="AsyncReaderBase"/> operation with userState.
        /// </summary>
        /// <param name="userState">User-supplied argument.</param>
        public void ReadAsync(object userState)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.Reader != null)
                {
                    if (this.BusyIndicator != null)
                    {

                        this.BusyIndicator.IsIndeterminate = false;
                        this.BusyIndicator.IsBusy = true;
                    }

                    this.Reader.ReadAsync(userState);
                }
            }));
        }

        /// <summary>
        /// Removes the specified item from the internal cache.
        /// </summary>
        /// <param name="item">The item that will be removed from the internal cache.</param>
        public void Remove(ExtendedDataProvider item)
        {
            if (this.InternalCache != null)
            {
                this.InternalCache.Remove(item);

                if (this.Layer != null)
                {
                    this.Layer.RefreshVirtualSource();
                }
            }
        }

        /// <summary>
        /// Removes the specified items from the internal cache.
        /// </summary>
        /// <param name="items">The items that will be removed from the internal cache.</param>
        public void RemoveRange(IList<ExtendedDataProvider> items)
        {
            if (this.InternalCache != null)
            {
                //// Otherwise the enumeration below is invalid - the list is changed while iterated.
                var itemsArray = items.ToArray();
                foreach (var item in itemsArray)
                {
                    this.InternalCache.Remove(item);
                }

                if (this.Layer != null)
                {
                    this.Layer.RefreshVirtualSource();
                }
            }
        }

        /// <summary>
        /// When implemented in a derived class, creates a new instance of the <see cref="T:System.Windows.Freezable"/> derived class.
        /// </summary>
        /// <returns>
        /// The new instance.
        /// </returns>
        protected override Freezable CreateInstanceCore()
        {
            // Only a new default instance is created. Freezable cloning copies the dependency
            // properties, but not the cache, events or Resolution.
            return new MapShapeDataVirtualizationSource();
        }

        private static void ReaderChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var virtualSource = source as MapShapeDataVirtualizationSource;
            if (virtualSource != null)
            {
                // Handlers are removed from the old reader before being attached to the new one,
                // so an old reader that is still running cannot push data into this cache.
                var reader = (AsyncReaderBase)eventArgs.OldValue;
                if (reader != null)
                {
                    reader.ProgressChanged -= virtualSource.Reader_ProgressChanged;
                    reader.PreviewReadShapeDataCompleted -= virtualSource.Reader_PreviewReadShapeDataCompleted;
                    reader.ReadShapeDataCompleted -= virtualSource.Reader_ReadShapeDataCompleted;
                    reader.PreviewReadShapeData -= virtualSource.Reader_PreviewReadShapeData;
                }

                reader = (AsyncReaderBase)eventArgs.NewValue;
                if (reader != null)
                {
                    reader.ProgressChanged += virtualSource.Reader_ProgressChanged;
                    reader.PreviewReadShapeDataCompleted += virtualSource.Reader_PreviewReadShapeDataCompleted;
                    reader.ReadShapeDataCompleted += virtualSource.Reader_ReadShapeDataCompleted;
                    reader.PreviewReadShapeData += virtualSource.Reader_PreviewReadShapeData;
                }
            }
        }

        private static bool ShouldBeAdded(LocationRect rect, ExtendedDataProvider item, double minZoom, double resolution)
        {
            var shape = item as MapShapeData;
            if (shape != null)
            {
                var geoBounds = shape.GeoBounds;
                // A shape without bounds is returned only when resolution is negative. Otherwise
                // it fails the intersection test below.
                if (geoBounds.IsEmpty && resolution < 0)
                {
                    return true;
                }

                if (rect.Intersect(shape.GeoBounds))
                {
                    var width = shape.GeoBounds.GeoSize.Width;
                    var height = shape.GeoBounds.GeoSize.Height;

                    //// geo size
                    double geoSize;
                    // Degenerate shapes such as lines along a meridian or parallel use their one
                    // nonzero side. Others use the diagonal. For example, 3 by 4 degrees gives 5.
                    if (width == 0 || height == 0)
                    {
                        geoSize = Math.Max(width, height);
                    }
                    else
                    {
                        geoSize = Math.Sqrt((width * width) + (height * height));
                    }

                    // The world is 256 times 2 to the power of zoom pixels wide. At zoom 1 that is
                    // 512 pixels, about 1.42 per degree, so a 5-degree shape spans about 7.1
                    // pixels and passes the default resolution of 3.
                    var geoWidth = Math.Pow(2, minZoom) * 256;
                    var geoDiv = geoWidth / 360;

                    var mapGeoSize = geoSize * geoDiv;

                    return mapGeoSize > resolution;
                }
                else
                {
                    return false;
                }
            }

            // Items that are not shapes are kept only when their location lies inside the
            // requested region.
            return rect.Contains(item.Location);
        }

        private void QueryItems(object state)
        {
            var args = state as MapItemsRequestEventArgs;
            // The cache is copied on the dispatcher thread, and the Resolution value is read during
            // filtering.
            var snapshot = Application.Current.Dispatcher.Invoke(new Func<ExtendedDataProvider[]>(() => this.InternalCache.ToArray()));
            IEnumerable<ExtendedDataProvider> items = snapshot.Cast<ExtendedDataProvider>()
                .Where(item => ShouldBeAdded(args.Region, item, args.MinZoom, this.Resolution));

            // The filter is materialised here, so the lazy query does not run again inside
            // CompleteItemsRequest.
            var list = items.ToList();
            args.CompleteItemsRequest(list);
        }

        private void Reader_PreviewReadShapeData(object sender, PreviewReadShapeDataCompletedEventArgs e)
        {
            if (this.PreviewReadShapeData != null)
            {
                this.PreviewReadShapeData(this, e);
            }
        }

        private void Reader_PreviewReadShapeDataCompleted(object sender, PreviewReadShapeDataCompletedEventArgs e)
        {
            // Listeners are raised before the cache is changed, so they can inspect or alter
            // e.Items before they are added.
            if (this.PreviewReadShapeDataCompleted != null)
            {
                this.PreviewReadShapeDataCompleted(this, e);
            }

            // A failed read leaves the cache unchanged, even when ClearCache is set.
            if (e.Error == null)
            {
                // When ClearCache is set, new results replace the cache. Otherwise they are
                // appended to what is already there.
                if (this.ClearCache)
                {
                    IListExtensions.RemoveAll(this.InternalCache);
                }

                // AddRange also refreshes the layer once, covering both the clear and the add.
                this.AddRange(e.Items);
            }
        }

        private void Reader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (this.ProgressChanged != null)
            {
                this.ProgressChanged(this, e);
            }

            if (this.BusyIndicator != null)
            {
                this.BusyIndicator.ProgressValue = e.ProgressPercentage;

                // From 100 percent on, reading is done and the indicator shows an indeterminate
                // refresh until the completed event sets IsBusy to false.
                if (e.ProgressPercentage >= 100)
                {
                    this.BusyIndicator.IsIndeterminate = true;
                    this.BusyIndicator.BusyContent = "Refresh layer";
                }
            }
        }

        private void Reader_ReadShapeDataCompleted(object sender, ReadShapeDataCompletedEventArgs e)
        {
            if (this.ReadShapeDataCompleted != null)
            {
                this.ReadShapeDataCompleted(this, e);
            }

            if (this.BusyIndicator != null)
            {
                // The indicator is hidden after listeners have handled completion, whether or not
                // the read succeeded.
                this.BusyIndicator.IsBusy = false;
            }
        }

        #endregion
    }
}
