/*
 * Loads map items on demand. It cuts the map's logical space into a grid of squares chosen by
 * zoom, raises an items request for each square in view, and shows or hides the returned items as
 * squares move in and out of view. Zoom and center changes are coalesced into one dispatcher call
 * to ProcessRequests, which picks the last grid in ZoomGridList whose MinZoom is at or below the
 * current zoom and hands its index plus one to RequestSlices. Each square key is requested once
 * until ClearItems empties the cache, and items come back through AddItems. The nested MapSquares
 * keeps a two-way index between items and square keys, along with the visible-square sets that
 * decide membership in Items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// DataLayer which can request and load data.
    /// </summary>
    [System.Windows.Markup.ContentProperty("ZoomGridList")]
    public class DynamicLayer : InformationLayer
    {
        private static readonly DependencyProperty ZoomGridListProperty = DependencyProperty.Register(
            "ZoomGridList",
            typeof(ZoomGridListCollection),
            typeof(DynamicLayer),
            new PropertyMetadata(new ZoomGridListCollection()));

        /// <summary>
        /// Changing the source rewires the request event and refreshes the layer.
        /// </summary>
        private static readonly DependencyProperty DynamicSourceProperty =
            DependencyProperty.Register("DynamicSource", typeof(IMapDynamicSource), typeof(DynamicLayer), new PropertyMetadata(null, DynamicSourceChanged));

        private bool initialized = false;
        private MapSquares layerSquares = null;

        /// <summary>
        /// One more than the index of the grid in use, so the active grid is
        /// ZoomGridList[lastRequestedIndex - 1] and the next grid up, if any, sets the upper zoom.
        /// A value of -1 means no grid and a single whole-map square.
        /// </summary>
        private int lastRequestedIndex = -1;
        /// <summary>
        /// Set while a ProcessRequests call is queued on the dispatcher, so further view changes do
        /// not queue another one.
        /// </summary>
        private bool requestInPorocess = false;
        /// <summary>
        /// Keys of squares already requested; DataRequest skips these keys until ClearItems empties
        /// the cache.
        /// </summary>
        private ObservableCollection<string> requestCache = new ObservableCollection<string>();

        private ItemsRequestEventHandler itemsRequestHandler;

        /// <summary>
        /// Initializes the DynamicLayer type.
        /// </summary>
        static DynamicLayer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DynamicLayer), new FrameworkPropertyMetadata(typeof(DynamicLayer)));
        }

        /// <summary>
        /// Initializes a new instance of the DynamicLayer class.
        /// </summary>
        public DynamicLayer()
        {
            // Gives each instance its own collection, so grids added to one layer are not shared
            // through the metadata default instance.
            this.SetValue(ZoomGridListProperty, new ZoomGridListCollection());
        }

        private event ItemsRequestEventHandler MapDynamicItemsRequest
        {
            add
            {
                ItemsRequestEventHandler handler = this.itemsRequestHandler;
                ItemsRequestEventHandler expectedHandler;
                // Lock-free update: combines the handler with the current delegate and swaps the
                // result in only if no other thread replaced the delegate meanwhile; otherwise it
                // retries with the value just seen.
                do
                {
                    expectedHandler = handler;
                    ItemsRequestEventHandler combinedHandler = (ItemsRequestEventHandler)Delegate.Combine(expectedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<ItemsRequestEventHandler>(ref this.itemsRequestHandler, combinedHandler, expectedHandler);
                }
                while (handler != expectedHandler);
            }
            remove
            {
                ItemsRequestEventHandler handler = this.itemsRequestHandler;
                ItemsRequestEventHandler expectedHandler;
                // Same compare-and-swap loop as add, this time removing the handler.
                do
                {
                    expectedHandler = handler;
                    ItemsRequestEventHandler remainingHandler = (ItemsRequestEventHandler)Delegate.Remove(expectedHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<ItemsRequestEventHandler>(ref this.itemsRequestHandler, remainingHandler, expectedHandler);
                }
                while (handler != expectedHandler);
            }
        }

        /// <summary>
        /// Gets or sets a IMapDynamicSource of this DymanicLayer.
        /// </summary>
        public IMapDynamicSource DynamicSource
        {
            get
            {
                return (IMapDynamicSource)this.GetValue(DynamicSourceProperty);
            }
            set
            {
                this.SetValue(DynamicSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets a ZoomGridListCollection of this DymanicLayer.
        /// </summary>
        public ZoomGridListCollection ZoomGridList
        {
            get
            {
                return (ZoomGridListCollection)this.GetValue(ZoomGridListProperty);
            }
        }

        /// <summary>
        /// Gets or sets an removed item from this DymanicLayer.
        /// </summary>
        internal object RemovedItem { get; set; }

        /// <summary>
        /// Refreshes the DymanicLayer.
        /// </summary>
        public void Refresh()
        {
            // Discards items, square mappings and the request cache, then queues a fresh request
            // pass.
            this.ClearItems();
            this.MapControlViewChanged(this, null);
        }

        /// <summary>
        /// Accepts items only while the zoom lies in the active grid's range: from its MinZoom up
        /// to, but not including, the next grid's MinZoom, or up to and including MaxZoomLevel when
        /// there is no next grid. With no grid (index -1), the range runs from
        /// MapControl.MinZoomLevel to MapControl.MaxZoomLevel.
        /// </summary>
        internal void AddItems(double zoomLevel, string square, IEnumerable<object> collection)
        {
            int itemRequestIndex = this.lastRequestedIndex;
            ZoomGrid previousZoomGrid = itemRequestIndex < 1 ? null : this.ZoomGridList[itemRequestIndex - 1];
            ZoomGrid higherZoomGrid = itemRequestIndex < 1 || itemRequestIndex == this.ZoomGridList.Count ? null : this.ZoomGridList[itemRequestIndex];
            double maxZoom = previousZoomGrid == null ? MapControl.MinZoomLevel : previousZoomGrid.MinZoom;
            double minZoom = higherZoomGrid == null ? MapControl.MaxZoomLevel : higherZoomGrid.MinZoom;
            bool minTopZoomLevel = higherZoomGrid == null ? zoomLevel <= minZoom : zoomLevel < minZoom;

            if (zoomLevel >= maxZoom)
            {
                if (minTopZoomLevel)
                {
                    foreach (var item in collection)
                    {
                        // MapSquares records the item even when its squares are out of view, so it
                        // can appear later; only items in a square visible now go into Items, and
                        // items already known are skipped.
                        if (!this.Contains(item) && this.layerSquares.Add(item, square))
                        {
                            this.Items.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the request handler from the old source to the new one; either value may be null
        /// or may not be a source.
        /// </summary>
        internal void SetDynamicSourceEvents(object oldObject, object newObject)
        {
            var oldSource = oldObject as IMapDynamicSource;
            if (oldSource != null)
            {
                this.MapDynamicItemsRequest -= oldSource.ItemsRequest;
            }

            var newSource = newObject as IMapDynamicSource;
            if (newSource != null)
            {
                this.MapDynamicItemsRequest += newSource.ItemsRequest;
            }
        }

        /// <summary>
        /// Lists the keys of every active-grid square that the rectangle touches, or returns null
        /// when no grid is in use. With LatitudesCount 4 the row step is 0.25, so a rectangle from
        /// Y 0.3 to Y 0.6 covers rows 1 and 2.
        /// </summary>
        internal Collection<string> GetSquares(LocationRect rect)
        {
            if (this.lastRequestedIndex == -1)
            {
                return null;
            }
            int itemRequestIndex = this.lastRequestedIndex;
            ZoomGrid previousZoomGrid = this.ZoomGridList[itemRequestIndex - 1];
            ZoomGrid higherZoomGrid = itemRequestIndex == this.ZoomGridList.Count ? null : this.ZoomGridList[itemRequestIndex];

            Point upperLeft = MapControl.SpatialReference.GeographicToLogical(rect.Northwest);
            Point lowerRight = MapControl.SpatialReference.GeographicToLogical(rect.Southeast);

            double minZoom = previousZoomGrid.MinZoom;
            double maxZoom = higherZoomGrid == null ? MapControl.MaxZoomLevel : higherZoomGrid.MinZoom;

            double stepY = 1.0 / previousZoomGrid.LatitudesCount;
            double stepX = 1.0 / previousZoomGrid.LongitudesCount;

            // Rows (a) follow logical Y and latitude, and columns (b) follow logical X and
            // longitude; the upper bounds are capped at the grid counts.
            int minX = (int)(upperLeft.Y / stepY);
            int maxX = (int)(lowerRight.Y / stepY) + 1;
            maxX = maxX > previousZoomGrid.LatitudesCount ? previousZoomGrid.LatitudesCount : maxX;

            int minY = (int)(upperLeft.X / stepX);
            int maxY = (int)(lowerRight.X / stepX) + 1;
            maxY = maxY > previousZoomGrid.LongitudesCount ? previousZoomGrid.LongitudesCount : maxY;

            var result = new Collection<string>();
            for (int a = minX; a < maxX; a++)
            {
                for (int b = minY; b < maxY; b++)
                {
                    string key = GetKey(minZoom, maxZoom, new Point(stepX * b, stepY * (a)), new Point(stepX * (b + 1), stepY * (a + 1)));
                    result.Add(key);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the key of the single active-grid square that contains the location, or an empty
        /// string when no grid is in use.
        /// </summary>
        internal string GetSquare(Location location)
        {
            if (this.lastRequestedIndex == -1)
            {
                return string.Empty;
            }
            int itemRequestIndex = this.lastRequestedIndex;
            ZoomGrid previousZoomGrid = this.ZoomGridList[itemRequestIndex - 1];
            ZoomGrid higherZoomGrid = itemRequestIndex == this.ZoomGridList.Count ? null : this.ZoomGridList[itemRequestIndex];

            Point point = MapControl.SpatialReference.GeographicToLogical(location);
            double minZoom = previousZoomGrid.MinZoom;
            double maxZoom = higherZoomGrid == null ? MapControl.MaxZoomLevel : higherZoomGrid.MinZoom;

            double stepY = 1.0 / previousZoomGrid.LatitudesCount;
            double stepX = 1.0 / previousZoomGrid.LongitudesCount;
            int a = (int)(point.Y / stepY);
            int b = (int)(point.X / stepX);
            string result = GetKey(minZoom, maxZoom, new Point(stepX * b, stepY * a), new Point(stepX * (b + 1), stepY * (a + 1)));
            return result;
        }

        /// <summary>
        /// Decides whether a square that dropped out of the request pass should lose its items.
        /// Rect(center, squareCenter) spans the two centers, so its size is their absolute
        /// distance; subtracting half the view and half the square leaves the gap between their
        /// edges. Only the larger gap is tested, against a third of the view size. Example: view
        /// width 0.2, square width 0.25, centers 0.4 apart gives 0.4 - 0.1 - 0.125 = 0.175, which
        /// is above 0.067, so the square is dropped.
        /// </summary>
        internal bool ShouldBeInvisibleSquareRemoved(string square)
        {
            Rect pointRect = GetLocationRect(square);
            Point squareLocationCenter = new Point(pointRect.X + pointRect.Width / 2, pointRect.Y + pointRect.Height / 2);
            Rect location = new Rect(this.MapControl.LogicalOrigin, this.MapControl.MapViewLogicalSize);
            Point center = new Point(location.X + location.Width / 2, location.Y + location.Height / 2);
            Rect rect = new Rect(center, squareLocationCenter);
            double xDiff = rect.Width - location.Width / 2 - pointRect.Width / 2;
            double yDiff = rect.Height - location.Height / 2 - pointRect.Height / 2;

            if (xDiff > yDiff)
            {
                double wider = location.Width / 3;
                return xDiff > wider;
            }
            else
            {
                double higher = location.Height / 3;
                return yDiff > higher;
            }
        }

        /// <summary>
        /// Updates the square of an item whose location changed. When given a container rather than
        /// a data item, it looks up the data item through the ItemContainerGenerator.
        /// </summary>
        internal void MoveItem(object item, Location newLocation)
        {
            object element = item;
            if (!this.Items.Contains(item))
            {
                DependencyObject dependencyObject = item as DependencyObject;
                if (dependencyObject != null)
                {
                    element = this.ItemContainerGenerator.ItemFromContainer(dependencyObject);
                }
            }

            if (element != null)
            {
                this.layerSquares.MoveItem(element, newLocation);
            }
        }

        /// <summary>
        /// External removals drop the item's square mappings. Removals made by MapSquares set
        /// RemovedItem first, so the hidden item stays indexed and can return when its square is
        /// visible again.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        if (item != this.RemovedItem)
                        {
                            this.layerSquares.RemoveItem(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes from the old map and subscribes to the new one. If the new map is not
        /// initialized yet, requests wait for InitializeCompleted, because ProcessRequests does
        /// nothing while initialized is false.
        /// </summary>
        protected override void OnMapChanged(RadMap oldMap, RadMap newMap)
        {
            base.OnMapChanged(oldMap, newMap);
            if (oldMap == newMap)
            {
                return;
            }
            this.initialized = false;
            if (oldMap != null)
            {
                oldMap.ZoomChanged -= this.MapControlViewChanged;
                oldMap.CenterChanged -= this.MapControlViewChanged;
                oldMap.InitializeCompleted -= this.NewMapInitializeCompleted;
            }
            if (newMap != null)
            {
                this.initialized = newMap.IsInitialized;
                this.Refresh();
                if (!this.initialized)
                {
                    newMap.InitializeCompleted += this.NewMapInitializeCompleted;
                }

                newMap.ZoomChanged += this.MapControlViewChanged;
                newMap.CenterChanged += this.MapControlViewChanged;
            }
        }

        private static void DynamicSourceChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var dataLayer = source as DynamicLayer;
            if (dataLayer != null)
            {
                dataLayer.SetDynamicSourceEvents(eventArgs.OldValue, eventArgs.NewValue);
                dataLayer.Refresh();
            }
        }

        /// <summary>
        /// Builds keys of the form minZoom:maxZoom:x,y:x,y in logical coordinates with the
        /// invariant culture. Zooms 5 and 10 with corners (0.25, 0.5) and (0.5, 0.75) give
        /// 5:10:0.25,0.5:0.5,0.75. GetLocationRect parses this form back.
        /// </summary>
        private static string GetKey(double minZoom, double maxZoom, Point upperLeft, Point lowerRight)
        {
            return minZoom.ToString(CultureInfo.InvariantCulture)
                + ":" + maxZoom.ToString(CultureInfo.InvariantCulture) +
                ":" + upperLeft.ToString(CultureInfo.InvariantCulture)
                + ":" + lowerRight.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Rebuilds the logical rectangle from fields 2 and 3 of a key made by GetKey; the zoom
        /// fields are ignored.
        /// </summary>
        private static Rect GetLocationRect(string square)
        {
            string[] splitted = square.Split(':');
            string[] first = splitted[2].Split(',');
            string[] second = splitted[3].Split(',');
            Rect geographicRect = new Rect(
                                    new Point(
                                        double.Parse(first[0], CultureInfo.InvariantCulture),
                                        double.Parse(first[1], CultureInfo.InvariantCulture)),
                                    new Point(
                                        double.Parse(second[0], CultureInfo.InvariantCulture),
                                        double.Parse(second[1], CultureInfo.InvariantCulture))
                    );

            return geographicRect;
        }

        /// <summary>
        /// Runs once: the handler detaches itself, marks the layer ready and starts the first
        /// request pass.
        /// </summary>
        private void NewMapInitializeCompleted(object sender, EventArgs e)
        {
            (sender as RadMap).InitializeCompleted -= this.NewMapInitializeCompleted;
            initialized = true;
            this.Refresh();
        }

        /// <summary>
        /// Coalesces bursts of zoom and center changes into one queued ProcessRequests call.
        /// </summary>
        private void MapControlViewChanged(object sender, EventArgs e)
        {
            if (!this.requestInPorocess)
            {
                this.requestInPorocess = true;
                Dispatcher.BeginInvoke(new Action(this.ProcessRequests));
            }
        }

        private void ProcessRequests()
        {
            // Cleared first, so view changes that arrive during this pass queue a new one.
            this.requestInPorocess = false;
            if (this.DynamicSource != null && this.MapControl != null && initialized)
            {
                // Without grids, the whole map is treated as one square.
                if (this.ZoomGridList == null || this.ZoomGridList.Count == 0)
                {
                    this.RequestSlices(-1);
                    return;
                }
                // Walks down from the last grid to the first one whose MinZoom is at or below the
                // current zoom.
                int realMatrix = this.ZoomGridList.Count - 1;
                while (realMatrix != -1 && this.ZoomGridList[realMatrix].MinZoom > this.MapControl.ZoomLevel)
                {
                    realMatrix--;
                }
                if (realMatrix != -1)
                {
                    this.RequestSlices(realMatrix + 1);
                }
                // When the zoom is below every grid's MinZoom, nothing is shown.
                if (realMatrix == -1)
                {
                    this.ClearItems();
                }
            }
        }

        private void ClearItems()
        {
            // A new MapSquares drops all item mappings and visibility state, and clearing the
            // cache makes every square be requested again.
            this.layerSquares = new MapSquares(this);
            this.Items.Clear();
            this.requestCache.Clear();
        }

        private void RequestSlices(int matrixIndex) // -1 for absent
        {
            // Switching to a different grid discards everything shown for the previous one.
            if (matrixIndex != this.lastRequestedIndex)
            {
                this.ClearItems();
            }
            if (matrixIndex == -1)
            {
                this.layerSquares.PrepareSetVisibility();
                // The whole-map square is checked like any grid square.
                this.DataRequest(1.0, this.MapControl.MaxZoomLevel, new Point(0, 0), new Point(1, 1));
                this.layerSquares.CheckVisibility();
            }
            else
            {
                // Set before the requests, so AddItems, GetSquares and GetSquare see the new grid
                // if they are called while the requests below are raised.
                this.lastRequestedIndex = matrixIndex;
                var previousZoomGrid = this.ZoomGridList[matrixIndex - 1];
                var higherZoomGrid = (matrixIndex == this.ZoomGridList.Count) ? null : this.ZoomGridList[matrixIndex];

                double minZoom = previousZoomGrid.MinZoom;
                double maxZoom = (higherZoomGrid == null) ? this.MapControl.MaxZoomLevel : higherZoomGrid.MinZoom;

                double stepY = 1.0 / previousZoomGrid.LatitudesCount;
                double stepX = 1.0 / previousZoomGrid.LongitudesCount;
                int minX, maxX, minY, maxY;
                // Computes the visible rows and columns from the view's logical origin and size,
                // clamped to the grid. One extra row and column is added at the far edge so a
                // partly visible square is included. With 4 rows, origin Y 0.1 and height 0.5,
                // this gives rows 0 to 2.
                minX = (int)(this.MapControl.LogicalOrigin.Y / stepY);
                minX = (minX < 0) ? 0 : minX;
                maxX = (int)((this.MapControl.LogicalOrigin.Y + this.MapControl.MapViewLogicalSize.Height) / stepY) + 1;
                maxX = (maxX > previousZoomGrid.LatitudesCount) ? previousZoomGrid.LatitudesCount : maxX;
                minY = (int)(this.MapControl.LogicalOrigin.X / stepX);
                minY = (minY < 0) ? 0 : minY;
                maxY = (int)((this.MapControl.LogicalOrigin.X + this.MapControl.MapViewLogicalSize.Width) / stepX) + 1;
                maxY = (maxY > previousZoomGrid.LongitudesCount) ? previousZoomGrid.LongitudesCount : maxY;

                // Visibility pass: PrepareSetVisibility, then one SetVisibility per square through
                // DataRequest, then CheckVisibility to add and remove items.
                this.layerSquares.PrepareSetVisibility();
                for (int a = minX; a < maxX; a++)
                {
                    for (int b = minY; b < maxY; b++)
                    {
                        this.DataRequest(minZoom, maxZoom, new Point(stepX * b, stepY * (a)), new Point(stepX * (b + 1), stepY * (a + 1)));
                    }
                }
                this.layerSquares.CheckVisibility();
            }

            this.lastRequestedIndex = matrixIndex;
        }

        /// <summary>
        /// Marks the square visible even when it was already requested. The request itself is
        /// raised only once per key, with the corners converted to locations; the event args carry
        /// the layer and the key.
        /// </summary>
        private void DataRequest(double minZoom, double maxZoom, Point upperLeft, Point lowerRight)
        {
            string key = GetKey(minZoom, maxZoom, upperLeft, lowerRight);
            this.layerSquares.SetVisibility(key);
            if (this.requestCache.Contains(key))
            {
                return;
            }

            this.requestCache.Add(key);
            ItemsRequestEventArgs itemsEvents = new ItemsRequestEventArgs(
                minZoom,
                maxZoom,
                MapControl.SpatialReference.LogicalToGeographic(upperLeft),
                MapControl.SpatialReference.LogicalToGeographic(lowerRight),
                key
                );

            itemsEvents.Layer = this;

            this.itemsRequestHandler(this, itemsEvents);
        }

        /// <summary>
        /// Also counts items hidden in MapSquares, so AddItems does not add a hidden item twice.
        /// </summary>
        private bool Contains(object item)
        {
            bool itemsContains = this.Items.Contains(item);
            if (!itemsContains && this.layerSquares != null)
            {
                itemsContains = this.layerSquares.Contains(item);
            }
            return itemsContains;
        }

        /// <summary>
        /// Item-to-square bookkeeping for one grid; AddElement and RemoveItem keep objectsOfSquare
        /// and squareOfObjects as mirror images of each other.
        /// </summary>
        private class MapSquares
        {
            private DynamicLayer dynamicLayer;
            private Dictionary<string, Collection<object>> objectsOfSquare = new Dictionary<string, Collection<object>>();
            private Dictionary<object, Collection<string>> squareOfObjects = new Dictionary<object, Collection<string>>();
            /// <summary>
            /// Squares visible in this pass that were not visible before; CheckVisibility shows
            /// their items.
            /// </summary>
            private Dictionary<string, bool> newVisibleSquares = new Dictionary<string, bool>();
            /// <summary>
            /// The set IsVisible tests.
            /// </summary>
            private Dictionary<string, bool> nowVisibleSquares = new Dictionary<string, bool>();
            /// <summary>
            /// Squares visible in the last pass but not named in this one.
            /// </summary>
            private Dictionary<string, bool> invisibleSquares = new Dictionary<string, bool>();
            /// <summary>
            /// Squares of the current pass, plus any out-of-view squares that CheckVisibility
            /// keeps.
            /// </summary>
            private Dictionary<string, bool> visibleSquares = new Dictionary<string, bool>();

            internal MapSquares(DynamicLayer dynamicLayer)
            {
                this.dynamicLayer = dynamicLayer;
            }

            /// <summary>
            /// Indexes the item and reports whether any of its squares is visible now; a null
            /// square list counts as visible.
            /// </summary>
            internal bool Add(object item, string square)
            {
                var squareCollection = this.AddItem(item, square);
                return this.IsVisible(squareCollection);
            }

            internal void PrepareSetVisibility()
            {
                // Starts a pass: all of the last pass's visible squares begin as invisible and are
                // struck off as SetVisibility names them.
                this.invisibleSquares = this.visibleSquares;
                this.nowVisibleSquares = new Dictionary<string, bool>(this.visibleSquares);
                this.visibleSquares = new Dictionary<string, bool>();
                this.newVisibleSquares = new Dictionary<string, bool>();
            }

            internal void SetVisibility(string square)
            {
                // Dictionary.Add throws on a repeated key, so each square may be set only once per
                // pass.
                this.visibleSquares.Add(square, true);
                if (!this.nowVisibleSquares.ContainsKey(square))
                {
                    this.newVisibleSquares.Add(square, true);
                }
                this.invisibleSquares.Remove(square);
            }

            internal void CheckVisibility()
            {
                // This snapshot is taken before retained squares are added below, so IsVisible
                // during this pass counts only squares requested now.
                this.nowVisibleSquares = new Dictionary<string, bool>(this.visibleSquares);
                this.MoveEmptySquares();
                var toRemove = new Collection<string>();
                // Out-of-view squares that are still near the view, as judged by
                // ShouldBeInvisibleSquareRemoved, are kept visible and their items stay.
                foreach (var invisible in this.invisibleSquares.Keys)
                {
                    if (!this.dynamicLayer.ShouldBeInvisibleSquareRemoved(invisible))
                    {
                        toRemove.Add(invisible);
                        this.visibleSquares.Add(invisible, true);
                    }
                }
                foreach (var removable in toRemove)
                {
                    this.invisibleSquares.Remove(removable);
                }

                // Shows the items of newly visible squares; FrameworkElements get OnApplyTemplate
                // after being re-added.
                foreach (var item in this.newVisibleSquares.Keys)
                {
                    if (this.objectsOfSquare.ContainsKey(item))
                    {
                        foreach (var element in this.objectsOfSquare[item])
                        {
                            if (!this.dynamicLayer.Items.Contains(element))
                            {
                                this.dynamicLayer.Items.Add(element);
                                var frameworkElement = element as FrameworkElement;
                                if (frameworkElement != null)
                                {
                                    frameworkElement.OnApplyTemplate();
                                }
                            }
                        }
                    }
                }

                // Hides items of dropped squares unless another of their squares is still visible,
                // as with shapes spanning several squares. RemovedItem marks the removal as
                // internal, so OnItemsChanged keeps the mapping.
                foreach (var item in this.invisibleSquares.Keys)
                {
                    if (this.objectsOfSquare.ContainsKey(item))
                    {
                        foreach (var element in this.objectsOfSquare[item])
                        {
                            if (this.dynamicLayer.Items.Contains(element))
                            {
                                if (!this.IsVisible(this.squareOfObjects[element]))
                                {
                                    this.dynamicLayer.RemovedItem = element;
                                    this.dynamicLayer.Items.Remove(element);
                                    this.dynamicLayer.RemovedItem = null;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Unlinks the item from every square and forgets it.
            /// </summary>
            internal void RemoveItem(object item)
            {
                if (this.squareOfObjects.ContainsKey(item))
                {
                    foreach (var square in this.squareOfObjects[item])
                    {
                        this.objectsOfSquare[square].Remove(item);
                    }
                    this.squareOfObjects.Remove(item);
                }
            }

            /// <summary>
            /// Shapes are skipped. Other items are keyed by their first square and move to the new
            /// location's square when it differs.
            /// </summary>
            internal void MoveItem(object item, Location newLocation)
            {
                if (item is MapShape)
                {
                    return;
                }

                if (this.squareOfObjects.ContainsKey(item))
                {
                    string oldKey = this.squareOfObjects[item][0];
                    string newKey = this.dynamicLayer.GetSquare(newLocation);

                    if (newKey != oldKey)
                    {
                        this.objectsOfSquare[oldKey].Remove(item);
                        this.squareOfObjects.Remove(item);
                        this.AddElement(item, newKey);
                    }
                }
            }

            internal bool Contains(object element)
            {
                return this.squareOfObjects.ContainsKey(element);
            }

            /// <summary>
            /// Shapes with empty bounds wait under the empty key, and each pass retries them. If
            /// any shape still has no squares, the loop stops and the empty key is kept; otherwise
            /// the key is removed.
            /// </summary>
            private void MoveEmptySquares()
            {
                string emptyKey = string.Empty;
                if (this.objectsOfSquare.ContainsKey(emptyKey))
                {
                    var elements = new Collection<object>(this.objectsOfSquare[emptyKey]);
                    bool shouldDelete = true;
                    foreach (var element in elements)
                    {
                        shouldDelete = this.AddItem(element, emptyKey) != null;
                        if (!shouldDelete)
                        {
                            break;
                        }
                    }
                    if (shouldDelete)
                    {
                        this.objectsOfSquare.Remove(emptyKey);
                    }
                }
            }

            /// <summary>
            /// Shapes are indexed by the squares their bounds cover. Other items are indexed by the
            /// given square, with any empty-key entry dropped from their list.
            /// </summary>
            private Collection<string> AddItem(object element, string square)
            {
                var shape = element as MapShape;
                if (shape != null)
                {
                    var squares = this.AddMapShape(shape);
                    return squares;
                }

                this.AddElement(element, square);
                this.squareOfObjects[element].Remove(string.Empty);
                return new Collection<string> { square };
            }

            /// <summary>
            /// Returns null both when the bounds are empty, in which case the shape is placed under
            /// the empty key, and when no grid is active, in which case IsVisible treats the shape
            /// as visible.
            /// </summary>
            private Collection<string> AddMapShape(MapShape shape)
            {
                LocationRect locationRect = shape.GeographicalBounds;
                if (!locationRect.IsEmpty)
                {
                    var squares = this.dynamicLayer.GetSquares(locationRect);
                    if (squares != null)
                    {
                        foreach (var square in squares)
                        {
                            this.AddElement(shape, square);
                        }
                    }
                    return squares;
                }

                this.AddElement(shape, string.Empty);
                return null;
            }

            private void AddElement(object element, string square)
            {
                if (!this.squareOfObjects.ContainsKey(element))
                {
                    this.squareOfObjects.Add(element, new Collection<string>());
                }

                if (!this.objectsOfSquare.ContainsKey(square))
                {
                    this.objectsOfSquare.Add(square, new Collection<object>());
                }

                if (!this.squareOfObjects[element].Contains(square))
                {
                    this.squareOfObjects[element].Add(square);
                }
                if (!this.objectsOfSquare[square].Contains(element))
                {
                    this.objectsOfSquare[square].Add(element);
                }
            }

            /// <summary>
            /// True when squares is null or shares at least one key with nowVisibleSquares.
            /// </summary>
            private bool IsVisible(Collection<string> squares)
            {
                if (squares != null)
                {
                    foreach (var square in this.nowVisibleSquares.Keys)
                    {
                        if (squares.Contains(square))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    return true;
                }
                return false;
            }
        }
    }
}
