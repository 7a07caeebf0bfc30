namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Represents a virtualization layer that contains information for a specific zoom level.
    /// </summary>
    [System.Windows.Markup.ContentProperty("ZoomLevelGridList")]
    public class VirtualizationLayer : InformationLayer
    {
        /// <summary>
        /// Identifies the ZoomLevelGridList dependency property
        /// </summary>
        private static readonly DependencyProperty ZoomLevelGridListProperty;

        /// <summary>
        /// Identifies the VirtualizationSource dependency property
        /// </summary>
        private static readonly DependencyProperty VirtualizationSourceProperty;
        
        /// <summary>
        /// Identifies the RenderWhileMotion dependency property
        /// </summary>
        private static readonly DependencyProperty RenderWhileMotionProperty;

        /// <summary>
        /// This object is used as a synchronization item for the parameters thread.
        /// </summary>
        private readonly object parametersSynchronizer = new object();

        /// <summary>
        /// This object is used as a synchronization item for the request thread.
        /// </summary>
        private readonly object requestCacheSynchronizer = new object();

        /// <summary>
        /// This object is used as a synchronization item for the response thread.
        /// </summary>
        private readonly object responseQueueSynchronizer = new object();

        /// <summary>
        /// Keeps a track of the current zoom level's index in the ZoomLevelGridList collection.
        /// </summary>
        private int lastRequestedIndex = -1;

        /// <summary>
        /// This dictionary used for optimizing the multiple requests of the same source data.
        /// </summary>
        private Dictionary<string, InformationLayer> requestCache = new Dictionary<string, InformationLayer>();

        /// <summary>
        /// Indicates if the initialize complete event of the map has been invoked.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// The value of the RenderWhileMotion property.
        /// </summary>
        private bool renderWhileMotion = true;

        /// <summary>
        /// Indicates whether the thread should wait for the region to be arrange before refreshing the items.
        /// </summary>
        private bool waitForRegionArrange = true;

        /// <summary>
        /// This value is used for the sleep time between each layer that is added so that the image and image containers can be loaded 
        /// without a problem.
        /// </summary>
        private int sleepAfterRegionAdded = 5;

        /// <summary>
        /// The time the thread sleeps between updates.
        /// </summary>
        private int updateSleepTime = 150;

        /// <summary>
        /// The thread used to request the items from the collection.
        /// </summary>
        private Thread thread;

        /// <summary>
        /// The handler for stopping the thread.
        /// </summary>
        private ManualResetEvent resetThread;

        /// <summary>
        /// Indicates if the parameters have been set already.
        /// </summary>
        private bool threadParametersChanged;

        /// <summary>
        /// The queue of the created results.
        /// </summary>
        private Queue<BackgroundItemsRequestEventArgs> responseQueue = new Queue<BackgroundItemsRequestEventArgs>();

        /// <summary>
        /// The parameters for the thread.
        /// </summary>
        private RequestThreadParams threadParams;

        /// <summary>
        /// The top left point of the map.
        /// </summary>
        private Point topLeftOfRegion;

        /// <summary>
        /// The bottom right point of the map.
        /// </summary>
        private Point bottomRightOfRegion;

        /// <summary>
        /// The view's coverage.
        /// </summary>
        private LocationRect locationRect;

        /// <summary>
        /// The backing store for the public event that occurs when a virtualization layer sends a request for new map items.
        /// </summary>
        private BackgroundItemsRequestEventHandler backgroundItemsRequest;
        
        #region Constructor

        /// <summary>
        /// Initializes static members of the <see cref="VirtualizationLayer" /> class.
        /// </summary>
        static VirtualizationLayer()
        {
            // The default value is left unset on purpose so that every instance gets its own
            // collection from the constructor instead of sharing one default instance.
            ZoomLevelGridListProperty = DependencyProperty.Register("ZoomLevelGridList", typeof(ZoomLevelGridCollection), typeof(VirtualizationLayer), new PropertyMetadata());
            VirtualizationSourceProperty = DependencyProperty.Register("VirtualizationSource", typeof(IMapVirtualizationSource), typeof(VirtualizationLayer), new PropertyMetadata(null, VirtualizationSourceChanged));
            RenderWhileMotionProperty = DependencyProperty.Register("RenderWhileMotion", typeof(bool), typeof(VirtualizationLayer), new PropertyMetadata(true));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VirtualizationLayer), new FrameworkPropertyMetadata(typeof(VirtualizationLayer)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualizationLayer" /> class.
        /// </summary>
        public VirtualizationLayer()
        {
            // Each layer owns a separate grid collection; ZoomLevelGridList has no setter, so this
            // is the only place the collection is assigned.
            this.SetValue(ZoomLevelGridListProperty, new ZoomLevelGridCollection());
            this.Loaded += new RoutedEventHandler(this.VirtualizationLayerLoaded);
            this.Unloaded += new RoutedEventHandler(this.VirtualizationLayerUnloaded);
        }
        #endregion

        /// <summary>
        /// Where Background data providers should be hooked up to for the layer.
        /// </summary>
        private event BackgroundItemsRequestEventHandler ItemsRequestHandler
        {
            add
            {
                // Lock-free add: the combined delegate is published only if no other thread
                // replaced the field in the meantime, otherwise the loop retries with the newer
                // value.
                BackgroundItemsRequestEventHandler currentHandler = this.backgroundItemsRequest;
                BackgroundItemsRequestEventHandler dataRequestEventHandler;
                do
                {
                    dataRequestEventHandler = currentHandler;
                    BackgroundItemsRequestEventHandler combinedHandler = (BackgroundItemsRequestEventHandler)System.Delegate.Combine(dataRequestEventHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<BackgroundItemsRequestEventHandler>(ref this.backgroundItemsRequest, combinedHandler, dataRequestEventHandler);
                }
                while (currentHandler != dataRequestEventHandler);
            }
            remove
            {
                // Lock-free remove, mirroring the add accessor, so a source can be detached while
                // the request thread reads the field.
                BackgroundItemsRequestEventHandler currentHandler = this.backgroundItemsRequest;
                BackgroundItemsRequestEventHandler dataRequestEventHandler;
                do
                {
                    dataRequestEventHandler = currentHandler;
                    BackgroundItemsRequestEventHandler remainingHandler = (BackgroundItemsRequestEventHandler)System.Delegate.Remove(dataRequestEventHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<BackgroundItemsRequestEventHandler>(ref this.backgroundItemsRequest, remainingHandler, dataRequestEventHandler);
                }
                while (currentHandler != dataRequestEventHandler);
            }
        }
        
        #region Public Properties

        /// <summary>
        /// Gets or sets the source of the virtualization layer.
        /// </summary>
        /// <value>The virtualization source.</value>
        public IMapVirtualizationSource VirtualizationSource
        {
            get
            {
                return (IMapVirtualizationSource)this.GetValue(VirtualizationSourceProperty);
            }

            set
            {
                this.SetValue(VirtualizationSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the virtualization layer should be populated while the map is changing.
        /// </summary>
        public bool RenderWhileMotion
        {
            get
            {
                return (bool)this.GetValue(RenderWhileMotionProperty);
            }

            set
            {
                this.SetValue(RenderWhileMotionProperty, value);
            }
        }

        /// <summary>
        /// Gets a collection of the zoom levels that adjust how the map decides when to display the information.
        /// </summary>
        public ZoomLevelGridCollection ZoomLevelGridList
        {
            get { return (ZoomLevelGridCollection)this.GetValue(ZoomLevelGridListProperty); }
        }
        
        /// <summary>
        /// Indicates whether the thread should update a given items.
        /// </summary>
        private bool Update
        {
            get
            {
                // The layer updates during motion unless RenderWhileMotion was off when the thread
                // last read its parameters; in that case it updates only while the view captured
                // at the start of the cycle still equals the map's current view, so a moving map
                // halts requests and removals.
                bool update = this.MapControl != null && (this.renderWhileMotion || (!this.locationRect.IsEmpty && this.locationRect.Equals(this.MapControl.LocationRect)));
                return update;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Refreshes the layer, the items are reloaded.
        /// </summary>
        public void Refresh()
        {
            // Clearing the cache is enough to force a reload, because the request thread requests
            // again every visible cell whose key is missing.
            this.ClearItems();
        }

        /// <summary>
        /// Adds the items.
        /// </summary>
        /// <param name="e">The request arguments.</param>
        internal void AddItems(BackgroundItemsRequestEventArgs e)
        {
            // Called from the data source, possibly on another thread; the response is queued on
            // the UI thread and the request thread later adds it to the map.
            this.Dispatcher.BeginInvoke(new Action<BackgroundItemsRequestEventArgs>(this.EnqueueResponse), e);
        }
        #endregion

        #region InformationLayer methods
        /// <summary>
        /// Called when map is changed.
        /// Needed for using control as MEFed.
        /// </summary>
        /// <param name="oldMap">old map</param>
        /// <param name="newMap">new map</param>
        protected override void OnMapChanged(RadMap oldMap, RadMap newMap)
        {
            base.OnMapChanged(oldMap, newMap);

            // Nothing is detached or restarted when the same map is assigned again.
            if (oldMap == newMap)
            {
                return;
            }

            this.initialized = false;

            if (oldMap != null)
            {
                oldMap.InitializeCompleted -= this.NewMapInitializeCompleted;
                // The thread is stopped before the generated cell layers are removed so it does
                // not add new layers to the old map.
                this.StopBackgroundThread();
                this.RemoveGeneratedLayers(oldMap);
            }

            if (newMap != null)
            {
                // If the map is already initialized no handler is attached, since
                // InitializeCompleted would not be raised again.
                this.initialized = newMap.IsInitialized;

                this.Refresh();

                if (!this.initialized)
                {
                    newMap.InitializeCompleted += this.NewMapInitializeCompleted;
                }

                // Deferred to the dispatcher so the thread starts after the map assignment has
                // finished.
                this.Dispatcher.BeginInvoke(new Action(this.StartBackgroundThread));
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Returns a unique key for the dictionary.
        /// </summary>
        /// <param name="minZoom">The minimum zoom level.</param>
        /// <param name="maxZoom">The maximum zoom level.</param>
        /// <param name="upperLeft">The position of the upper left point.</param>
        /// <param name="lowerRight">The position of the lower right point.</param>
        /// <returns>Returns a unique key for the cached item.</returns>
        private static string GetKey(double minZoom, double maxZoom, Point upperLeft, Point lowerRight)
        {
            // The invariant culture keeps the key the same on every machine; a cell is identified
            // by its zoom range and its logical corners, so the same cell at the same zoom range
            // reuses one cache entry.
            return minZoom.ToString(CultureInfo.InvariantCulture) + ":" + maxZoom.ToString(CultureInfo.InvariantCulture) + ":" + upperLeft.ToString(CultureInfo.InvariantCulture) + ":" + lowerRight.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Called when the virual source has changed.
        /// </summary>
        private static void VirtualizationSourceChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            VirtualizationLayer virtualizationLayer = source as VirtualizationLayer;
            if (virtualizationLayer != null)
            {
                // Handlers move from the old source to the new one before the reload, so new
                // requests go only to the new source.
                virtualizationLayer.SetDynamicSourceEvents(eventArgs.OldValue, eventArgs.NewValue);
                virtualizationLayer.Refresh();
            }
        }

        /// <summary>
        /// Sets the coordinates bounds.
        /// </summary>
        /// <param name="logicalCoordinate">The coordinate.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <returns>
        /// Returns the geographic coordinate,
        /// </returns>
        private static double GetValidLogicalCoordinate(double logicalCoordinate, double min, double max)
        {
            // Clamps into [min, max]; for example 1.3 with bounds 0 and 1 becomes 1, and -0.2
            // becomes 0.
            logicalCoordinate = Math.Max(min, logicalCoordinate);
            logicalCoordinate = Math.Min(logicalCoordinate, max);
            return logicalCoordinate;
        }

        /// <summary>
        /// Sets the point bounds.
        /// </summary>
        /// <param name="logicalPoint">The point.</param>
        /// <returns>Returns the geographic position.</returns>
        private static Point GetValidLogicalPoint(Point logicalPoint)
        {
            // Logical map coordinates run from 0 to 1 on both axes, so points past the edge of the
            // world are pulled back onto it.
            logicalPoint.X = GetValidLogicalCoordinate(logicalPoint.X, 0, 1);
            logicalPoint.Y = GetValidLogicalCoordinate(logicalPoint.Y, 0, 1);
            return logicalPoint;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Called when layer has been loaded.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void VirtualizationLayerLoaded(object sender, RoutedEventArgs e)
        {
            // Without a map there is nothing to virtualize; OnMapChanged starts the thread later
            // when a map is assigned.
            if (this.MapControl != null)
            {
                this.StartBackgroundThread();
            }
        }

        /// <summary>
        /// Called when layer has been unloaded.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void VirtualizationLayerUnloaded(object sender, RoutedEventArgs e)
        {
            this.StopBackgroundThread();
        }

        /// <summary>
        /// Sets the custom virtualization source events.
        /// </summary>
        /// <param name="oldObject">The old source.</param>
        /// <param name="newObject">The new source.</param>
        private void SetDynamicSourceEvents(object oldObject, object newObject)
        {
            IMapVirtualizationSource oldVirtualizationSource = oldObject as IMapVirtualizationSource;
            if (oldVirtualizationSource != null)
            {
                this.ItemsRequestHandler -= oldVirtualizationSource.BackgroundItemsRequest;
            }

            IMapVirtualizationSource newVirtualizationSource = newObject as IMapVirtualizationSource;
            if (newVirtualizationSource != null)
            {
                this.ItemsRequestHandler += newVirtualizationSource.BackgroundItemsRequest;
            }
        }

        /// <summary>
        /// Removes all virtualization layers.
        /// </summary>
        /// <param name="map">The map.</param>
        private void RemoveGeneratedLayers(RadMap map)
        {
            Collection<string> keysToRemove = new Collection<string>();
            // The keys are copied first because the loop would otherwise change the dictionary
            // while it is being enumerated.
            lock (this.requestCacheSynchronizer)
            {
                foreach (string key in this.requestCache.Keys)
                {
                    keysToRemove.Add(key);
                }

                foreach (string key in keysToRemove)
                {
                    if (this.requestCache.ContainsKey(key))
                    {
                        InformationLayer infoLayer = this.requestCache[key];
                        if (infoLayer != null)
                        {
                            map.Items.Remove(infoLayer);
                            infoLayer.Dispose();
                        }
                    }
                }

                this.requestCache.Clear();
            }
        }

        /// <summary>
        /// Starts the data refreshing thread.
        /// </summary>
        private void StartBackgroundThread()
        {
            // At most one request thread runs per layer.
            if (this.MapControl != null && this.thread == null)
            {
                this.resetThread = new ManualResetEvent(false);
                this.thread = new Thread(this.RequestThread);
                this.thread.IsBackground = true;
                this.thread.Start(this.resetThread);
            }
        }

        /// <summary>
        /// Stops the data refreshing thread.
        /// </summary>
        private void StopBackgroundThread()
        {
            if (this.thread != null)
            {
                // Signals the thread to leave its loop at the next check; the thread closes the
                // event itself, so the fields here are only cleared and a new thread can be
                // started later.
                this.resetThread.Set();
                this.resetThread = null;
                this.thread = null;
            }
        }

        /// <summary>
        /// Called when the InitializeCompleted event has been invoked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The events arguments.</param>
        private void NewMapInitializeCompleted(object sender, EventArgs e)
        {
            (sender as RadMap).InitializeCompleted -= this.NewMapInitializeCompleted;
            // Refreshing now discards any cells requested before the map was ready.
            this.initialized = true;
            this.Refresh();
        }

        /// <summary>
        /// Clears all the items that are in the layer collection.
        /// </summary>
        private void ClearItems()
        {
            {
                // Responses still waiting are dropped so that results from the previous view or
                // source are never added.
                lock (this.responseQueueSynchronizer)
                {
                    this.responseQueue.Clear();
                }
            }

            Collection<string> keysToRemove = new Collection<string>();
            lock (this.requestCacheSynchronizer)
            {
                foreach (string key in this.requestCache.Keys)
                {
                    keysToRemove.Add(key);
                }
            }

            // Runs outside the cache lock because removing layers from the map works through the
            // UI.
            this.ClearLayers(keysToRemove);
        }

        /// <summary>
        /// Clears the layers.
        /// </summary>
        /// <param name="keysToRemove">The keys to remove.</param>
        private void ClearLayers(Collection<string> keysToRemove)
        {
            foreach (var key in keysToRemove)
            {
                if (this.requestCache.ContainsKey(key))
                {
                    InformationLayer infoLayer = this.requestCache[key];
                    this.RemoveRequestCacheItem(key);
                    
                    if (infoLayer != null)
                    {
                        this.MapControl.Items.Remove(infoLayer);
                        // Releasing the arrange wait here keeps the request thread from blocking
                        // forever on a layer that is being removed.
                        if (infoLayer.ArrangedHandler != null)
                        {
                            infoLayer.ArrangedHandler.Set();
                            infoLayer.ArrangedHandler = null;
                        }

                        infoLayer.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the request cache item when the corresponding item is removed from the map.
        /// </summary>
        /// <param name="key">The key.</param>
        private void RemoveRequestCacheItem(string key)
        {
            lock (this.requestCacheSynchronizer)
            {
                if (this.requestCache.ContainsKey(key))
                {
                    // The slot is set to null before removal so no stale reference is left if the
                    // removal step is reached by another path.
                    this.requestCache[key] = null;
                    this.requestCache.Remove(key);
                }
            }
        }

        /// <summary>
        /// Enqueues the response so that the items may be processed.
        /// </summary>
        /// <param name="e">The response created by the thread.</param>
        private void EnqueueResponse(BackgroundItemsRequestEventArgs e)
        {
            lock (this.responseQueueSynchronizer)
            {
                this.responseQueue.Enqueue(e);
            }
        }

        /// <summary>
        /// Adds the items.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="handler">The arrange handler.</param>
        /// <param name="handleArrange">Indicates whether to wait for the region to arrange before returning control.</param>
        private void AddItems(BackgroundItemsRequestEventArgs e, ManualResetEvent handler, bool handleArrange)
        {
            // AddItemsFromResponseQueue converts ReturnedObjects to a List before it gets here;
            // any other type is treated as having no items.
            List<object> items = e.ReturnedObjects as List<object>;
            LocationRect locationRect = new LocationRect(e.UpperLeft, e.LowerRight);
            int zoomLevel = this.MapControl == null ? -1 : this.MapControl.ZoomLevel;
            bool hasItems = items != null && items.Count > 0;
            bool layerAdded = false;

            // The response is used only if the map is still in the zoom range it was requested
            // for; MaxZoom is exclusive unless it is the map's maximum zoom level.
            if (hasItems && zoomLevel >= e.MinZoom && (zoomLevel < e.MaxZoom || (zoomLevel == e.MaxZoom && e.MaxZoom == this.MapControl.MaxZoomLevel)))
            {
                if (this.MapControl.LocationRect.Intersect(locationRect) && this.MapControl.Items.IndexOf(this) > -1)
                {
                    InformationLayer infoLayer = new InformationLayer();
                    lock (this.requestCacheSynchronizer)
                    {
                        // Replaces the null placeholder set at request time, which marks the cell
                        // as loaded.
                        this.requestCache[e.RequestId] = infoLayer;
                    }

                    ManualResetEvent temp = null;
                    if (handleArrange)
                    {
                        temp = handler;
                    }

                    this.AddCellLayer(infoLayer, locationRect, items, temp);

                    // When not waiting for the arrange pass, the request thread is released as
                    // soon as the layer is inserted.
                    if (!handleArrange && handler != null)
                    {
                        handler.Set();
                    }

                    layerAdded = true;
                }
            }

            if (!layerAdded)
            {
                // An empty result keeps its null cache entry, so the cell is not asked for again
                // while it stays in view.
                if (hasItems)
                {
                    this.RemoveRequestCacheItem(e.RequestId);
                }

                // Every path must set the handler, since the request thread waits on it without a
                // timeout.
                if (handler != null)
                {
                    handler.Set();
                }
            }

            e.Dispose();
        }

        /// <summary>
        /// Adds the cell layer and places it in the correct zindex.
        /// </summary>
        /// <param name="infoLayer">The info layer.</param>
        /// <param name="region">The region.</param>
        /// <param name="list">The list.</param>
        /// <param name="handler">The handler.</param>
        private void AddCellLayer(InformationLayer infoLayer, LocationRect region, List<object> list, ManualResetEvent handler)
        {
            // The cell layer is inserted right after this layer so it is drawn at the same
            // z-order; if this layer is not in the map, the cell is not shown.
            int indexOfVirtualizationLayer = this.MapControl.Items.IndexOf(this);
            if (indexOfVirtualizationLayer > -1)
            {
                // A static region keeps the cell fixed to its geographic rectangle.
                infoLayer.RegionMode = RegionSizeMode.Static;
                infoLayer.Region = region;
                infoLayer.ArrangedHandler = handler;

                // Visibility and templates are bound to this layer so changing them here affects
                // every cell layer.
                var binding = new Binding("Visibility");
                binding.Source = this;
                BindingOperations.SetBinding(infoLayer, VisibilityProperty, binding);

                binding = new Binding("ItemTemplate");
                binding.Source = this;
                BindingOperations.SetBinding(infoLayer, ItemsControl.ItemTemplateProperty, binding);

                binding = new Binding("ItemTemplateSelector");
                binding.Source = this;
                BindingOperations.SetBinding(infoLayer, ItemsControl.ItemTemplateSelectorProperty, binding);

                infoLayer.ItemsSource = list;

                this.MapControl.Items.Insert(indexOfVirtualizationLayer + 1, infoLayer);
            }
        }
        #endregion

      #region Parameters Thread
        /// <summary>
        /// Gets the thread's parameters.
        /// </summary>
        /// <returns>
        /// Returns a value indicating whether the parameters have all been initialized.
        /// </returns>
        private bool GetParameters()
        {
            using (ManualResetEvent handler = new ManualResetEvent(false))
            {
                // Parameters are read on the UI thread, where the map and dependency properties
                // may be accessed; the request thread blocks until that is done.
                this.Dispatcher.BeginInvoke(
                    new Action<ManualResetEvent>(this.UpdateThreadParameters),
                    handler);

                handler.WaitOne();
            }

            lock (this.parametersSynchronizer)
            {
                // The flag is true when no valid parameters could be built, so this returns
                // whether the thread may make requests this cycle.
                return !this.threadParametersChanged;
            }
        }

        /// <summary>
        /// Updates the parameters for the thread.
        /// </summary>
        /// <param name="handler">Handler for releasing the thread.</param>
        private void UpdateThreadParameters(ManualResetEvent handler)
        {
            bool hasChanged = true;

            // Parameters are built only when the map has a size, the layer is visible, the map is
            // initialized and a source and at least one grid exist; otherwise the cycle is
            // skipped.
            if (this.MapControl != null && this.MapControl.ActualWidth > 0 && this.MapControl.ActualHeight > 0 && this.Visibility == Visibility.Visible && this.initialized && this.VirtualizationSource != null && this.ZoomLevelGridList != null && this.ZoomLevelGridList.Count > 0)
            {
                this.renderWhileMotion = this.RenderWhileMotion;
                int index = this.ZoomLevelGridList.Count - 1;
                int findZoomLevelMatrix = -1;
                int currentZoomLevel = this.MapControl.ZoomLevel;

                // Find the largest zoom level that is less than or equal to the current map zoom level.
                for (; index > -1; index--)
                {
                    if (this.ZoomLevelGridList[index].MinZoom <= currentZoomLevel)
                    {
                        // The stored index is one past the matching grid, so 0 never occurs and -1
                        // means no match.
                        findZoomLevelMatrix = index + 1;
                        break;
                    }
                }

                // The current zoom is below every grid's MinZoom, so nothing is shown.
                if (index == -1)
                {
                    this.ClearItems();
                }            
                else
                {
                    // When a different grid applies, all cells of the previous grid are removed.
                    if (findZoomLevelMatrix != this.lastRequestedIndex)
                    {
                        // Clear any unused items.
                        this.ClearItems();
                    }
                    
                    if (findZoomLevelMatrix != -1)
                    {
                        this.CreateThreadParameters(findZoomLevelMatrix);
                        hasChanged = false;
                    }
                }

                this.lastRequestedIndex = findZoomLevelMatrix;
            }

            lock (this.parametersSynchronizer)
            {
                this.threadParametersChanged = hasChanged;
            }

            handler.Set();
        }
        #endregion

        #region Request Thread
        /// <summary>
        /// This is the thread that is responsible for all of the requesting of items.
        /// </summary>
        /// <param name="parameter">Controls the thread operation.</param>
        private void RequestThread(object parameter)
        {
            // The event that signals the thread to stop.
            ManualResetEvent handler = parameter as ManualResetEvent;
            // Checks the stop signal without blocking, once per cycle.
            while (!handler.WaitOne(0))
            {
                bool areParametersSet = this.GetParameters();
                if (!areParametersSet)
                {
                    // Backs off before checking again so an unready map is not polled constantly.
                    Thread.Sleep(this.updateSleepTime);
                    continue;
                }

                RadMap temp = this.MapControl;
                if (temp != null)
                {
                    // Saved for Update, which compares the map view against this value to detect
                    // motion.
                    this.locationRect = temp.LocationRect;
                    
                    // Sleep for a bit.
                    Thread.Sleep(this.updateSleepTime);
                    if (this.Update)
                    {
                        // Add all items that have been completed.
                        this.AddItemsFromResponseQueue();

                        // For all of the unique cells in the map view create requests and insert for all of
                        // the cells that do not already exist in the dictionary.
                        Collection<string> usedKeys = this.RunDataRequests();

                        // If the grid has not been updated already remove all unused layers.
                        if (this.Update)
                        {
                            // Skipped when the view changed during the requests, since the used
                            // keys no longer match the view.
                            this.RemoveUnusedLayers(usedKeys);
                        }
                    }
                }
            }

            handler.Close();
        }

        /// <summary>
        /// Dequeues the first item in the background thread and adds it to the map.
        /// </summary>
        private void AddItemsFromResponseQueue()
        {
            BackgroundItemsRequestEventArgs dataGridConverted = null;
            do
            {
                // Remove this item from the queue
                dataGridConverted = null;
                lock (this.responseQueueSynchronizer)
                {
                    if (this.responseQueue.Count > 0)
                    {
                        dataGridConverted = this.responseQueue.Dequeue();
                    }
                }

                if (dataGridConverted != null)
                {
                    using (ManualResetEvent handler = new ManualResetEvent(false))
                    {
                        // Add the items on the UI thread; they are shown only if their location is in the view.
                        dataGridConverted.ReturnedObjects = dataGridConverted.ReturnedObjects.ToList<object>();
                        this.Dispatcher.BeginInvoke(
                            new Action<BackgroundItemsRequestEventArgs, ManualResetEvent, bool>(this.AddItems),
                            dataGridConverted,
                            handler,
                            this.waitForRegionArrange);

                        // Waits for the UI thread to add the layer (and, if requested, arrange it)
                        // before the next response.
                        handler.WaitOne();

                        // Wait a bit to allow loading of the region's size before, this returns control as well.
                        Thread.Sleep(this.sleepAfterRegionAdded);
                    }
                }
            }
            while (this.Update && dataGridConverted != null);
        }

        /// <summary>
        /// Removes the unused layers.
        /// </summary>
        /// <param name="usedKeys">The used keys.</param>
        private void RemoveUnusedLayers(Collection<string> usedKeys)
        {
            Collection<string> keysToRemove = this.GetKeysToRemove(usedKeys);
            InformationLayer infoLayer = null;

            foreach (string key in keysToRemove)
            {
                // If one of the prior sections exited out, then stop removing lazily
                if (!this.Update)
                {
                    break;
                }

                infoLayer = null;
                lock (this.requestCacheSynchronizer)
                {
                    if (this.requestCache.ContainsKey(key))
                    {
                        infoLayer = this.requestCache[key];
                    }
                }

                if (infoLayer != null)
                {
                    this.RemoveLayer(key, infoLayer);
                }
            }
        }

        /// <summary>
        /// Removes the given layer from the map, resets the layer's state and handles the controls disposal.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="layer">The layer that is generating the items.</param>
        private void RemoveLayer(string key, InformationLayer layer)
        {
            using (ManualResetEvent handle = new ManualResetEvent(false))
            {
                // The layer is checked and removed on the UI thread; the request thread waits for
                // it.
                this.Dispatcher.BeginInvoke(() => 
                {
                    if (this.MapControl != null)
                    {
                        // The layer is removed only when it is not under the current viewport.
                        if (!this.MapControl.LocationRect.Intersect(layer.Region))
                        {
                            this.MapControl.Items.Remove(layer);
                            layer.Dispose();
                            this.RemoveRequestCacheItem(key);
                        }
                    }

                    handle.Set();
                });

                handle.WaitOne();
            }
        }

        /// <summary>
        /// Gets the keys to remove from the collection.
        /// </summary>
        /// <param name="usedKeys">The used keys.</param>
        /// <returns>Returns a collection of the keys that should be removed.</returns>
        private Collection<string> GetKeysToRemove(Collection<string> usedKeys)
        {
            Collection<string> keysToRemove = new Collection<string>();
            if (this.Update)
            {
                Dictionary<string, InformationLayer> tempDictionary;
                lock (this.requestCacheSynchronizer)
                {
                    // A snapshot lets the keys be compared without holding the lock.
                    tempDictionary = new Dictionary<string, InformationLayer>(this.requestCache);
                }

                foreach (string key in tempDictionary.Keys)
                {
                    if (!usedKeys.Contains(key))
                    {
                        keysToRemove.Add(key);
                    }
                }
            }

            return keysToRemove;
        }

        /// <summary>
        /// Sets the point bounds.
        /// </summary>
        /// <param name="logicalPoint">The point</param>
        /// <returns>Returns the geographic position.</returns>
        private Point GetValidRegionPoint(Point logicalPoint)
        {
            // Clamps into the layer's region rather than the whole world.
            logicalPoint.X = GetValidLogicalCoordinate(logicalPoint.X, this.topLeftOfRegion.X, this.bottomRightOfRegion.X);
            logicalPoint.Y = GetValidLogicalCoordinate(logicalPoint.Y, this.topLeftOfRegion.Y, this.bottomRightOfRegion.Y);
            return logicalPoint;
        }

        /// <summary>
        /// Creates the thread params to perform the calculations.
        /// </summary>
        /// <param name="matrixIndex">The matrix being read</param>
        private void CreateThreadParameters(int matrixIndex)
        {
            this.lastRequestedIndex = matrixIndex;
            bool regionSet = false;

            // A static region limits the grid to that area; otherwise the whole world, 0 to 1, is
            // used.
            if (this.RegionMode == RegionSizeMode.Static)
            {
                LocationRect region = this.Region;
                if (!region.IsEmpty)
                {
                    this.topLeftOfRegion = this.MapControl.SpatialReference.GeographicToLogical(this.Region.Northwest);
                    this.bottomRightOfRegion = this.MapControl.SpatialReference.GeographicToLogical(this.Region.Southeast);
                    regionSet = true;
                }
            }

            if (!regionSet)
            {
                this.topLeftOfRegion = new Point(0, 0);
                this.bottomRightOfRegion = new Point(1, 1);
            }

            // matrixIndex is one past the matching grid, so this is the grid in use and the next
            // entry gives the upper zoom bound.
            ZoomLevelGrid oldMatrix = this.ZoomLevelGridList[matrixIndex - 1];
            ZoomLevelGrid newMatrix = matrixIndex == this.ZoomLevelGridList.Count ? null : this.ZoomLevelGridList[matrixIndex];
            double minZoom = oldMatrix.MinZoom;
            // The last grid extends to the map's maximum zoom level.
            double maxZoom = newMatrix == null ? this.MapControl.MaxZoomLevel : newMatrix.MinZoom;

            // Get current coverage and height.
            Point topLeft = GetValidLogicalPoint(this.MapControl.LogicalOrigin);            
            Point bottomRight = new Point(this.MapControl.LogicalOrigin.X + this.MapControl.MapViewLogicalSize.Width, this.MapControl.LogicalOrigin.Y + this.MapControl.MapViewLogicalSize.Height);
            bottomRight = GetValidLogicalPoint(bottomRight);

            // Cells are defined in pixels at the grid's MinZoom; each zoom step doubles the scale,
            // so at two levels above MinZoom the multiplier is 4.
            double multiplier = Math.Pow(2, this.MapControl.ZoomLevel - minZoom);
            // A cell's logical width: for a view 0.5 logical units and 1000 pixels wide, a
            // 256-pixel cell and a multiplier of 1, this is 0.128.
            double longitudeMultiplier = (this.MapControl.MapViewLogicalSize.Width * oldMatrix.CellWidth * multiplier) / this.MapControl.ActualWidth;
            double latitudeMultiplier = (this.MapControl.MapViewLogicalSize.Height * oldMatrix.CellHeight * multiplier) / this.MapControl.ActualHeight;

            this.threadParams = new RequestThreadParams
                               {
                                   MinZoom = minZoom, 
                                   MaxZoom = maxZoom, 
                                   TopLeft = topLeft, 
                                   BottomRight = bottomRight, 
                                   LatitudeMultiplier = latitudeMultiplier, 
                                   LongitudeMultiplier = longitudeMultiplier
                               };
        }

        /// <summary>
        /// Runs all of the data requests for the items within this layer, this is for all item to be
        /// added so that the cleanup mechanism doesn't remove all of the items.
        /// </summary>
        /// <returns>Returns a set of all of the keys that were just used.</returns>
        private Collection<string> RunDataRequests()
        {
            // Get the unique cells in the gridded map.
            Collection<string> usedKeys = new Collection<string>();

            // Get the parameters.
            double longitudeMultiplier = this.threadParams.LongitudeMultiplier;
            double latitudeMultiplier = this.threadParams.LatitudeMultiplier;

            // Run the (one-time) calculations needed to determine which cells should be requested.
            int milongColStart = (int)((this.threadParams.TopLeft.X - this.topLeftOfRegion.X) / longitudeMultiplier);
            int milatRowStart = (int)((this.threadParams.TopLeft.Y - this.topLeftOfRegion.Y) / latitudeMultiplier);
            // Rounding up makes the count include the partial cell at the bottom-right edge of the
            // view.
            int milongColumnCount = (int)Math.Ceiling((this.threadParams.BottomRight.X - (this.topLeftOfRegion.X)) / longitudeMultiplier);
            int milatRowCount = (int)Math.Ceiling((this.threadParams.BottomRight.Y - (this.topLeftOfRegion.Y)) / latitudeMultiplier);
            // Nothing is requested when the view lies completely outside the region.
            if (milongColumnCount > 0 &&
                milatRowCount > 0 && 
                milongColumnCount > milongColStart && 
                milatRowCount > milatRowStart)
            {
                // A view starting before the region starts at its first cell.
                milongColStart = milongColStart < 0 ? 0 : milongColStart;
                milatRowStart = milatRowStart < 0 ? 0 : milatRowStart;

                Point upperLeft = new Point((this.topLeftOfRegion.X + (longitudeMultiplier * milongColStart)), (this.topLeftOfRegion.Y + (latitudeMultiplier * milatRowStart)));
                upperLeft = this.GetValidRegionPoint(upperLeft);
                double firstLongitude = upperLeft.X;
                bool exitLoop = false;
                for (int i = milatRowStart; i < milatRowCount && !exitLoop; i++)
                {
                    upperLeft.X = firstLongitude;
                    bool exitInnerLoop = false;
                    for (int k = milongColStart; k < milongColumnCount && !exitInnerLoop; k++)
                    {
                        Point lowerRight = new Point(upperLeft.X + longitudeMultiplier, upperLeft.Y + latitudeMultiplier);
                        lowerRight = this.GetValidRegionPoint(lowerRight);

                        // Request the data for the cell.
                        this.DataRequest(usedKeys, upperLeft, lowerRight);

                        // Cells are clamped to the region, so reaching its edge ends the rows or
                        // the columns.
                        exitLoop = lowerRight.Y >= this.bottomRightOfRegion.Y;
                        exitInnerLoop = lowerRight.X >= this.bottomRightOfRegion.X;

                        upperLeft.X = lowerRight.X;
                    }

                    upperLeft.Y += latitudeMultiplier;
                }
            }

            return usedKeys;
        }

        /// <summary>
        /// Requests the data needed, this can log the key so that it is not thrown away.
        /// </summary>
        /// <param name="usedKeys">The used key so that it is not lazily deleted.</param>
        /// <param name="upperLeft">The geographic upper left position.</param>
        /// <param name="lowerRight">The geographic lower right position.</param>
        private void DataRequest(Collection<string> usedKeys, Point upperLeft, Point lowerRight)
        {
            // Make sure that the key is added so that it is not removed.
            string key = GetKey(this.threadParams.MinZoom, this.threadParams.MaxZoom, upperLeft, lowerRight);
            // The key is recorded even when no request is sent, so a cell that is already cached
            // is kept.
            usedKeys.Add(key);

            if (this.Update)
            {
                bool containsKey;
                lock (this.requestCacheSynchronizer)
                {
                    containsKey = this.requestCache.ContainsKey(key);
                }

                if (containsKey == false)
                {
                    this.DataRequest(this.threadParams.MinZoom, this.threadParams.MaxZoom, upperLeft, lowerRight);
                }
            }
        }

        /// <summary>
        /// Creates the request and sends it to outside the control if the zoom level is correct.
        /// </summary>
        /// <param name="minZoom">The minimum zoom level that this data should be displayed.</param>
        /// <param name="maxZoom">The maximum zoom level that this data should be displayed.</param>
        /// <param name="upperLeft">The top left point of the area of the map requested.</param>
        /// <param name="lowerRight">The bottom right point of the area of the map requested.</param>
        private void DataRequest(double minZoom, double maxZoom, Point upperLeft, Point lowerRight)
        {
            if (this.MapControl != null)
            {
                Location northwest = this.MapControl.SpatialReference.LogicalToGeographic(upperLeft);
                Location southeast = this.MapControl.SpatialReference.LogicalToGeographic(lowerRight);
                LocationRect coverage = new LocationRect(northwest, southeast);

                // Don't create virtualized items if the item isn't in the current view.
                if (this.MapControl.LocationRect.Intersect(coverage))
                {
                    // Check to see if the item already exists.
                    string key = VirtualizationLayer.GetKey(minZoom, maxZoom, upperLeft, lowerRight);
                    bool levelExists = false;
                    lock (this.requestCacheSynchronizer)
                    {
                        if (this.requestCache.ContainsKey(key) == false)
                        {
                            // A null placeholder is stored before the request so the same cell is
                            // not requested twice while the answer is pending.
                            this.requestCache.Add(key, null);
                            levelExists = true;
                        }
                    }

                    if (levelExists)
                    {
                        BackgroundItemsRequestEventArgs e = new BackgroundItemsRequestEventArgs(minZoom, maxZoom, northwest, southeast, key);
                        e.Layer = this;
                        // The handler is read once, since the source may be detached on the UI
                        // thread at any time.
                        BackgroundItemsRequestEventHandler request = this.backgroundItemsRequest;
                        if (request != null)
                        {
                            request(this, e);
                        }
                        else
                        {
                            this.RemoveRequestCacheItem(key);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Represents the arguments for the thread.
        /// </summary>
        private struct RequestThreadParams
        {
            /// <summary>
            /// The minimum zoom.
            /// </summary>
            internal double MinZoom;

            /// <summary>
            /// The maximum zoom.
            /// </summary>
            internal double MaxZoom;

            /// <summary>
            /// The top left position.
            /// </summary>
            internal Point TopLeft;

            /// <summary>
            /// The bottom right position.
            /// </summary>
            internal Point BottomRight;

            /// <summary>
            /// The change in latitude.
            /// </summary>
            internal double LatitudeMultiplier;

            /// <summary>
            /// The change in longitude.
            /// </summary>
            internal double LongitudeMultiplier;
        }
    }
}
