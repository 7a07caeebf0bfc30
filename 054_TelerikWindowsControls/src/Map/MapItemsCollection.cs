namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Provides a collection type for VisualData.
    /// </summary>
    public class MapItemsCollection : System.Collections.ObjectModel.ObservableCollection<object>, IWeakEventListener
    {
        private ICollectionView collectionView;
        private IDisposable deferInnerRefresh;
        private int deferLevel;
        private IndexedEnumerable enumerableWrapper;
        private CollectionViewSource internalSource;
        private bool isInitializing;
        private bool isUsingItemsSource;
        private IEnumerable itemsSource;
        private WeakReference modelParent;

        /// <summary>
        /// Constructor for MapItemsCollection. Initializes a CollectionViewSource
        /// and sets it as the ICoollectionView
        /// </summary>
        /// <param name="modelParent">The layer to which this MapItemsCollection is assigned</param>
        internal MapItemsCollection(VisualizationLayer modelParent)
        {
            // The layer is held weakly so that this collection does not keep its layer alive.
            // Layer returns null once the layer is collected.
            this.modelParent = new WeakReference(modelParent);
            this.internalSource = new CollectionViewSource();
            // By default the view is built over this list itself. SetItemsSource swaps it for a
            // view over an outside enumerable.
            this.internalSource.Source = this;
            this.SetCollectionView(this.internalSource.View);
        }

        /// <summary>
        /// Gets the count of items within this collection. Overridden to use 
        /// the EnumerableWrapper as its count, so that all of the items returned
        /// from the request are properly counted, regardless of source
        /// </summary>
        public new int Count
        {
            get
            {
                // The count is taken from the view's SourceCollection, not from the base list.
                // With an ItemsSource, that is the source's count.
                return this.EnumerableWrapper.Count;
            }
        }

        /// <summary>
        /// Gets whether the items in the MapItemsCollection are coming from an ItemsSource, 
        /// rather than from a MapItemsRequest
        /// </summary>
        internal bool IsUsingItemsSource
        {
            get
            {
                return this.isUsingItemsSource;
            }
        }

        /// <summary>
        /// Gets the enumerable if this collection is using one as an ItemsSource
        /// </summary>
        internal IEnumerable ItemsSource
        {
            get
            {
                return this.itemsSource;
            }
        }

        internal VisualizationLayer Layer
        {
            get
            {
                // Once the layer has been collected, this returns null and change notifications
                // are dropped.
                if (this.modelParent.IsAlive)
                {
                    return (VisualizationLayer)this.modelParent.Target;
                }
                return null;
            }
        }
        /// <summary>
        /// Gets or sets whether this collection has added items that have
        /// not yet shown up in the current collection view
        /// </summary>
        internal bool NeedsRefresh { get; set; }

        /// <summary>
        /// Gets or creates the IndexedEnumerableWrapper
        /// </summary>
        private IndexedEnumerable EnumerableWrapper
        {
            // should be called from a delay-loaded property so that we only create one when needed
            get
            {
                // If two threads build a wrapper at once, only the first one stored is kept. Both
                // callers return that stored instance.
                if (this.enumerableWrapper == null)
                {
                    IndexedEnumerable newValue = new IndexedEnumerable(this.collectionView.SourceCollection, null);
                    System.Threading.Interlocked.CompareExchange(ref this.enumerableWrapper, newValue, null);
                }

                return this.enumerableWrapper;
            }
        }

        /// <summary>
        /// Gets whether refreshes are disabled for the current ICollectionView
        /// </summary>
        private bool IsRefreshDeferred
        {
            get
            {
                return this.deferLevel > 0;
            }
        }

        /// <summary>
        /// Gets the MapItemModel at a given index
        /// </summary>
        public new object this[int index]
        {
            get
            {
                return this.EnumerableWrapper[index];
            }
        }

        /// <summary>
        /// Adds items to this collection
        /// </summary>
        /// <param name="newItem">The item to be added</param>
        public new void Add(object newItem)
        {
            this.CheckIsUsingInnerView();
            base.Add(newItem);
        }

        /// <summary>
        /// Disables refreshes for the internal ICollectionView so that 
        /// the MapItemsCollection will not update until all refreshes are enabled.
        /// </summary>
        /// <remarks>
        /// This should be used when adding or removing many items in order to have better
        /// performance.
        /// </remarks>
        public IDisposable DeferRefresh()
        {
            // Only the outermost call opens a defer on the view. Each call gets its own handle, and
            // disposing the last one ends the defer on the view.
            if (this.deferLevel == 0 && this.collectionView != null)
            {
                this.deferInnerRefresh = this.collectionView.DeferRefresh();
            }
            this.deferLevel++;
            return new DeferHelper(this);
        }

        private void EndDefer()
        {
            this.deferLevel--;
            if (this.deferLevel == 0 && this.deferInnerRefresh != null)
            {
                this.deferInnerRefresh.Dispose();
                this.deferInnerRefresh = null;
            }
        }

        private class DeferHelper : IDisposable
        {
            private MapItemsCollection collection;

            public DeferHelper(MapItemsCollection collection)
            {
                this.collection = collection;
            }

            public void Dispose()
            {
                if (this.collection != null)
                {
                    this.collection.EndDefer();
                    this.collection = null;
                }
            }
        }

        /// <summary>
        /// Eturns the mapItemModel item at the specified position in the Map Items Collection
        /// </summary>
        /// <param name="index">The index of the item to return</param>
        public object GetItemAt(int index)
        {
            // Only negative indexes are rejected here. The upper bound is left to the wrapper.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return this.EnumerableWrapper[index];
        }

        /// <summary>
        /// Returns the index of the specified MapItemModel in the collection. Should be
        /// used instead of IndexOf when using an ItemsSource, so that the index returned
        /// is always the index as seen by the inner ICollectionView
        /// </summary>
        /// <param name="item">The Object to find the index of</param>
        public int IndexOf(object item)
        {
            // The index is the position in the view's source collection. With an ItemsSource, that
            // is the source, not this list.
            return this.EnumerableWrapper.IndexOf(item);
        }

        /// <summary>
        /// Provides the implementation to handle events that the PropertyChangedEventManager,
        /// CollectionChangedEventManager, CurrentChangedEventManager, and CurrentChangingEventManager
        /// return.
        /// </summary>
        /// <param name="managerType">The WeakEventManger type that called this method.</param>
        /// <param name="sender">Object that originated the event</param>
        /// <param name="e">Event data</param>
        /// <returns>True if the listener handled the event, else false</returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                OnPropertyChanged((PropertyChangedEventArgs)e);
            }
            else if (managerType == typeof(CollectionChangedEventManager))
            {
                NotifyCollectionChangedEventArgs args = (NotifyCollectionChangedEventArgs)e;
                // This covers changes to the view and to its sort and group descriptions. All of
                // them reach the layer through the OnCollectionChanged override.
                OnCollectionChanged(args);
            }
            else if (managerType == typeof(CurrentChangingEventManager))
            {
                CurrentChangingEventArgs args = (CurrentChangingEventArgs)e;
                OnCurrentChanging(args);
            }
            else if (managerType == typeof(CurrentChangedEventManager))
            {
                OnCurrentChanged();
            }
            else
            {
                // False tells the weak event manager that this listener did not handle the event.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears the references to the inner CollectionViewSource and ItemsSource,
        /// so that garbage collection can occur properly
        /// </summary>
        internal void ClearItemsSource()
        {
            // This does nothing when items were added directly, so the view over this list is
            // kept.
            if (this.IsUsingItemsSource)
            {
                this.itemsSource = null;
                this.isUsingItemsSource = false;
                // The view is detached first, so listeners are unhooked and a Reset can reach the
                // layer before the source is dropped.
                this.SetCollectionView(null);
                this.internalSource.Source = null;
                this.internalSource = null;
                this.internalSource = new CollectionViewSource();
                this.internalSource.Source = this;
                this.SetCollectionView(this.internalSource.View);
            }
        }

        /// <summary>
        /// Invalidates the EnumerableWrapper
        /// </summary>
        internal void InvalidateEnumerableWrapper()
        {
            IndexedEnumerable oldValue = System.Threading.Interlocked.Exchange(ref this.enumerableWrapper, null);
            if (oldValue != null)
            {
                oldValue.Invalidate();
            }
        }

        /// <summary>
        /// Sets the items source for the MapItemsCollection.
        /// </summary>
        /// <remarks>
        /// Should be used instead of SetCollectionView. Will create a new inner CollectionViewSource
        /// and set it as the ICollectionView
        /// </remarks>
        /// <param name="value">The IEnumerable to be used as an items source</param>
        internal void SetItemsSource(IEnumerable value)
        {
            // Items added directly block switching to an ItemsSource. A second call while a source
            // is in use replaces it.
            if (!this.IsUsingItemsSource && this.Count > 0)
            {
                throw new InvalidOperationException("Cannot Use Items Source");
            }

            this.itemsSource = value;
            this.isUsingItemsSource = true;
            this.internalSource = new CollectionViewSource();
            this.internalSource.Source = this.itemsSource;
            // SetCollectionView unhooks the previous view, so the replaced source is no longer
            // listened to.
            this.SetCollectionView(this.internalSource.View);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Notifications go only to the owning layer. While the layer is alive, it receives
            // both direct changes and view events.
            if (this.Layer != null)
            {
                this.Layer.OnCollectionChanged(this, e);
            }
        }

        /// <summary>
        /// Called frequently to check if using ItemsSource and throws an exception
        /// if trying to modify this collection.
        /// </summary>
        private void CheckIsUsingInnerView()
        {
            // With an ItemsSource, the view's source is not this list, so direct adds are refused.
            if (this.IsUsingItemsSource)
            {
                throw new InvalidOperationException("Items Source In Use");
            }
        }

        /// <summary>
        /// Attaches event listeners to the given CollectionViewSource and related
        /// objects, so that all necessary events will be caught
        /// </summary>
        /// <param name="view">CollectionViewSource to attach listeners to</param>
        private void HookCollectionView(ICollectionView view)
        {
            // collection-changed handler for (1) underlying collection, 
            // (2) sorting, (3) grouping
            CollectionChangedEventManager.AddListener(view, this);

            // listen for (1) current item life cycle
            //                              CurrentChanging, CurrentChanged
            CurrentChangingEventManager.AddListener(view, this);
            CurrentChangedEventManager.AddListener(view, this);

            // Collection View Sources with shaping on can change any of their properties
            // we should call OnPropertyChanged to invalidate this collection.
            // Not every view implements the INotifyPropertyChanged interface.
            // Hence we need to check against null here instead of the Type.
            INotifyPropertyChanged incc = view as INotifyPropertyChanged;
            if (incc != null)
            {
                // An empty property name subscribes to changes of every property on the view.
                PropertyChangedEventManager.AddListener(incc, this, string.Empty);
            }

            // listen for sorting and grouping change events
            SortDescriptionCollection sdc = view.SortDescriptions;
            // The shared empty SortDescriptionCollection is skipped. UnhookCollectionView uses the
            // same test, so add and remove stay paired.
            if (sdc != null && sdc != SortDescriptionCollection.Empty)
            {
                CollectionChangedEventManager.AddListener(sdc, this);
            }

            // listen for grouping change event
            ObservableCollection<GroupDescription> gdc = view.GroupDescriptions;
            if (gdc != null)
            {
                CollectionChangedEventManager.AddListener(gdc, this);
            }
        }

        private void OnCurrentChanged()
        {
        }

        private void OnCurrentChanging(CurrentChangingEventArgs args)
        {
            // This only validates the argument; current-item changes have no other effect here.
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }
        }

        private void SetCollectionView(ICollectionView view)
        {
            // Setting the same view again does nothing and raises no Reset.
            if (this.collectionView != view)
            {
                if (this.collectionView != null)
                {
                    // Hooking and unhooking are both skipped while initializing, so each
                    // RemoveListener matches an earlier AddListener.
                    if (!this.isInitializing)
                    {
                        this.UnhookCollectionView(this.collectionView);
                    }
                    // An active outer defer moves to the new view. The old view's defer handle is
                    // released here and a new one is kept below.
                    if (this.IsRefreshDeferred)
                    {
                        this.deferInnerRefresh.Dispose();
                        this.deferInnerRefresh = null;
                    }
                }

                bool shouldResetCollection = false;

                this.collectionView = view;

                // The wrapper was built over the old view's SourceCollection. Dropping it makes
                // the next access rebuild it against the new view.
                this.InvalidateEnumerableWrapper();

                if (this.collectionView != null)
                {
                    // The view is held deferred while listeners are attached. With no outer defer,
                    // it is released right away and the view refreshes.
                    this.deferInnerRefresh = this.collectionView.DeferRefresh();
                    if (!this.isInitializing)
                    {
                        this.HookCollectionView(this.collectionView);
                    }
                    if (!this.IsRefreshDeferred)
                    {
                        // When NeedsRefresh is set, no Reset is raised here. Under an outer defer,
                        // no Reset is raised either.
                        shouldResetCollection = !this.NeedsRefresh;
                        this.deferInnerRefresh.Dispose();
                        this.deferInnerRefresh = null;
                    }
                }
                else if (!this.IsRefreshDeferred)
                {
                    // The view was cleared with no defer active, so the layer gets a Reset to drop
                    // what it showed.
                    shouldResetCollection = true;
                }

                if (shouldResetCollection)
                {
                    this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        /// <summary>
        /// Removes all event listeners from the CollectionViewSource, as well as
        /// removing the attached event listeners from other associated objects.
        /// </summary>
        /// <param name="view">CollectionViewSource to remove listeners from</param>
        private void UnhookCollectionView(ICollectionView view)
        {
            // This mirrors HookCollectionView check for check, so every listener added there is
            // removed.
            CollectionChangedEventManager.RemoveListener(view, this);
            CurrentChangingEventManager.RemoveListener(view, this);
            CurrentChangedEventManager.RemoveListener(view, this);
            INotifyPropertyChanged incc = view as INotifyPropertyChanged;
            if (incc != null)
            {
                PropertyChangedEventManager.RemoveListener(incc, this, string.Empty);
            }

            // remove the handler for SortDescriptions and GroupDescriptions
            SortDescriptionCollection sdc = view.SortDescriptions;
            if (sdc != null && sdc != SortDescriptionCollection.Empty)
            {
                CollectionChangedEventManager.RemoveListener(sdc, this);
            }

            ObservableCollection<GroupDescription> gdc = view.GroupDescriptions;
            if (gdc != null)
            {
                CollectionChangedEventManager.RemoveListener(gdc, this);
            }
        }
    }
}
