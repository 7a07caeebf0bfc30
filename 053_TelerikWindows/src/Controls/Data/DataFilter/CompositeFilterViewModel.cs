/*
 * Wraps a composite filter descriptor and keeps a list of child filter view models in step with
 * the descriptor's FilterDescriptors collection, in both directions. Edits to Filters (insert,
 * remove, replace, clear) go through the nested collection's overrides. Those overrides write the
 * matching descriptor into FilterDescriptors while its CollectionChanged subscription is dropped,
 * so the write doesn't come back as a second update. Changes made directly on FilterDescriptors
 * arrive through the nested collection's ReceiveWeakEvent and are mirrored by creating or removing
 * view models. LogicalOperator reads and writes the descriptor, and the descriptor's own
 * PropertyChanged for that name is relayed; Dispose unsubscribes both listeners and disposes every
 * child view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.DataFilter
{
    /// <summary>
    /// Represents a view model for a composite filter descriptor.
    /// </summary>
    public sealed class CompositeFilterViewModel : ViewModelBase, IWeakEventListener<PropertyChangedEventArgs>
    {
        //// NOTE: Make sure Dispose is updated if other items are marked as disposable.
        private readonly Action<FilterOperatorsLoadingEventArgs> filterOperatorsLoadingCallback;
        /// <summary>
        /// Null for a top-level filter; the four-argument constructor passes null here.
        /// </summary>
        private readonly FilterViewModel parentViewModel;
        /// <summary>
        /// Token from the descriptor's PropertyChanged subscription; UnsubscribeFromEvents clears
        /// it, so a second call does nothing.
        /// </summary>
        private WeakEvent.WeakEventToken<PropertyChangedEventArgs> propertyChangedToken;
        /// <summary>
        /// Set once in the constructor and nulled only by Dispose; every member that reads
        /// Descriptor assumes it is still set.
        /// </summary>
        private ICompositeFilterDescriptor descriptor;
        /// <summary>
        /// Built only after descriptor and itemProperties are assigned, because its constructor
        /// reads both through this view model.
        /// </summary>
        private FilterViewModelCollection filters;
        /// <summary>
        /// Used by the nested collection to decide which FilterDescriptor members get a view model,
        /// and passed on to every child it creates.
        /// </summary>
        private IEnumerable<ItemPropertyDefinition> itemProperties;
        private bool canUserCreateCompositeFilters;

        /// <summary>
        /// Gets a collection of filters. Each filter can be <see cref="CompositeFilterViewModel"/> or <see cref="SimpleFilterViewModel"/>.
        /// </summary>
        public ObservableCollection<FilterViewModel> Filters
        {
            get
            {
                return this.filters;
            }
        }

        /// <summary>
        /// Gets or sets the logical operator used to compare values.
        /// Corresponds to <see cref="ICompositeFilterDescriptor.LogicalOperator"/>.
        /// </summary>
        public FilterCompositionLogicalOperator LogicalOperator
        {
            get
            {
                // Read straight from the descriptor, so a change made on the descriptor elsewhere
                // is seen at once; ReceiveWeakEvent raises the matching notification.
                return this.Descriptor.LogicalOperator;
            }

            set
            {
                // Compares first, so assigning the current operator raises no notification.
                if (this.Descriptor.LogicalOperator != value)
                {
                    this.Descriptor.LogicalOperator = value;
                    this.OnPropertyChanged("LogicalOperator");
                }
            }
        }

        ///<summary>
        /// Gets item properties available to generate a filter editor.
        ///</summary>
        internal IEnumerable<ItemPropertyDefinition> ItemProperties
        {
            get { return this.itemProperties; }
        }

        /// <summary>
        /// Gets whether the current user is allowed to create nested (composite) filters.
        /// </summary>
        internal bool CanUserCreateCompositeFilters
        {
            get { return this.canUserCreateCompositeFilters; }
        }

        /// <summary>
        /// The composite filter descriptor that the view model corresponds to.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public ICompositeFilterDescriptor Descriptor
        {
            get
            {
                return this.descriptor;
            }
        }

        /// <summary>
        /// Gets callback that provides filter operators.
        /// </summary>
        internal Action<FilterOperatorsLoadingEventArgs> FilterOperatorsLoadingCallback
        {
            get
            {
                return this.filterOperatorsLoadingCallback;
            }
        }

        /// <summary>
        /// Builds a root view model with no parent; the null checks run in the chained constructor.
        /// </summary>
        internal CompositeFilterViewModel(ICompositeFilterDescriptor descriptor, IEnumerable<ItemPropertyDefinition> itemProperties, bool canUserCreateCompositeFilters, Action<FilterOperatorsLoadingEventArgs> filterOperatorsLoadingCallback)
            : this(null, descriptor, itemProperties, canUserCreateCompositeFilters, filterOperatorsLoadingCallback)
        {
        }

        internal CompositeFilterViewModel(FilterViewModel parentViewModel, ICompositeFilterDescriptor descriptor, IEnumerable<ItemPropertyDefinition> itemProperties, bool canUserCreateCompositeFilters, Action<FilterOperatorsLoadingEventArgs> filterOperatorsLoadingCallback)
        {
            // The parent is stored before the null checks and may itself be null.
            this.parentViewModel = parentViewModel;
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }
            this.descriptor = descriptor;

            if (itemProperties == null)
            {
                throw new ArgumentNullException("itemProperties");
            }
            this.itemProperties = itemProperties;
            
            this.canUserCreateCompositeFilters = canUserCreateCompositeFilters;
            this.filterOperatorsLoadingCallback = filterOperatorsLoadingCallback;
            
            // Must stay after the assignments above: the collection's constructor reads
            // Descriptor.FilterDescriptors and ItemProperties to create a child for each
            // descriptor already present.
            this.filters = new FilterViewModelCollection(this);
            // Subscribes last, once the children exist; from here on, LogicalOperator changes made
            // on the descriptor are relayed by ReceiveWeakEvent.
            this.SubscribeToEvents();
        }

        internal FilterViewModel ParentViewModel
        {
            get
            {
                return this.parentViewModel;
            }
        }
        void IWeakEventListener<PropertyChangedEventArgs>.ReceiveWeakEvent(object sender, PropertyChangedEventArgs args)
        {
            // Only LogicalOperator is relayed; other descriptor property changes are ignored here.
            if (args.PropertyName == "LogicalOperator")
            {
                this.OnPropertyChanged("LogicalOperator");
            }
        }

        private void SubscribeToEvents()
        {
            // Listens to the descriptor's PropertyChanged through WeakEvent and keeps the token so
            // UnsubscribeFromEvents can end the subscription.
            this.propertyChangedToken = WeakEvent.Subscribe<INotifyPropertyChanged, PropertyChangedEventArgs>(
                "PropertyChanged",
                this.Descriptor,
                this);
        }

        private void UnsubscribeFromEvents()
        {
            if (this.propertyChangedToken != null)
            {
                this.propertyChangedToken.Unsubscribe();
                this.propertyChangedToken = null;
            }
        }

        ///<summary>
        /// Returns a string representation of this view model.
        ///</summary>
        public override string ToString()
        {
            // Uses the descriptor's text; Descriptor is null after Dispose, so call this only on a
            // live instance.
            return this.Descriptor.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes first so no descriptor change is relayed while the instance is
                // being torn down.
                this.UnsubscribeFromEvents();

                if (this.filters != null)
                {
                    // Disposing the collection disposes each child view model and ends its
                    // CollectionChanged subscription, but leaves FilterDescriptors untouched.
                    this.filters.Dispose();
                    this.filters = null;
                }

                // After this, LogicalOperator, ToString and anything else reading Descriptor no
                // longer work on this instance.
                this.descriptor = null;
                this.itemProperties = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Observable list of child view models that mirrors the parent descriptor's
        /// FilterDescriptors. Its Collection&lt;T&gt; overrides push each edit into the descriptor
        /// collection, and its CollectionChanged listener pulls edits made there back into view
        /// models. Writes happen inside IgnoreParentFilterDescriptorsEvents so one side's change is
        /// not echoed back.
        /// </summary>
        private class FilterViewModelCollection : ObservableCollection<FilterViewModel>, IDisposable, IWeakEventListener<NotifyCollectionChangedEventArgs>
        {
            //// NOTE: Make sure Dispose is updated if other items are marked as disposable.
            private WeakEvent.WeakEventToken<NotifyCollectionChangedEventArgs> collectionChangedToken;
            /// <summary>
            /// Nulled by Dispose; Add and SubscribeToEvents check for null so they do nothing
            /// afterwards.
            /// </summary>
            private CompositeFilterViewModel parent;

            private CompositeFilterViewModel Parent
            {
                get
                {
                    return this.parent;
                }
            }

            private FilterDescriptorCollection FilterDescriptors
            {
                get
                {
                    // Read on each access rather than cached, so it needs a parent that is not yet
                    // disposed.
                    return this.Parent.Descriptor.FilterDescriptors;
                }
            }

            internal FilterViewModelCollection(CompositeFilterViewModel parent)
            {
                this.parent = parent;
                // Fills the list from the descriptors already in the collection; each one is
                // already contained, so InsertItem's Attach writes nothing back.
                this.Add(this.FilterDescriptors);

                // Starts listening only after the initial fill.
                this.SubscribeToEvents();
            }

            /// <summary>
            /// Detaching each view model also disposes it, so after Clear the old children must not
            /// be reused.
            /// </summary>
            protected override void ClearItems()
            {
                // Make a snapshot of the existing items before we clear them.
                var oldItems = this.ToList();

                // Detach from each of the items.
                oldItems.ForEach(viewModel => this.Detach(viewModel));

                // Clear the collection.
                base.ClearItems();

                // Don't issue a CollectionChanged notification here.
                // That event is sent automatically by the base class.
            }

            /// <summary>
            /// Reached from Add, Insert and the base.Add call in the private Add; Attach runs
            /// before the base insert so the descriptor lands at the same index the view model
            /// gets.
            /// </summary>
            protected override void InsertItem(int index, FilterViewModel viewModel)
            {
                // Attach to the new filter descriptor.
                this.Attach(index, viewModel);

                // Insert the new item
                base.InsertItem(index, viewModel);

                // Don't issue a CollectionChanged notification here.
                // That event is sent automatically by the base class.
            }

            /// <summary>
            /// Detach disposes the removed view model, so an item taken out of Filters can't be put
            /// back.
            /// </summary>
            protected override void RemoveItem(int index)
            {
                // Detach from the old filter descriptor and dispose.
                this.Detach(this[index]);

                // Remove the old item.
                base.RemoveItem(index);

                // Don't issue a CollectionChanged notification here.
                // That event is sent automatically by the base class.
            }

            /// <summary>
            /// Replacing an item disposes the old view model and puts the new one's descriptor at
            /// the same index.
            /// </summary>
            protected override void SetItem(int index, FilterViewModel viewModel)
            {
                // Detach from the old filter descriptor and dispose.
                this.Detach(this[index]);

                // Attach to the new filter descriptor.
                this.Attach(index, viewModel);

                // Set the new viewModel
                base.SetItem(index, viewModel);

                // Don't issue a CollectionChanged notification here.
                // That event is sent automatically by the base class.
            }

            /// <summary>
            /// Puts a descriptor into FilterDescriptors at the given position unless it is already
            /// there. Example: with 2 descriptors, index 5 appends it as the third and index 1
            /// inserts it before the second; a descriptor already present is left where it is.
            /// </summary>
            public void Attach(int index, IFilterDescriptor filterDescriptor)
            {
                if (this.FilterDescriptors.Contains(filterDescriptor) == false)
                {
                    // Drops the CollectionChanged subscription for the write, so ReceiveWeakEvent
                    // does not answer this insert by creating another view model.
                    using (this.IgnoreParentFilterDescriptorsEvents())
                    {
                        if (index >= this.FilterDescriptors.Count)
                        {
                            this.FilterDescriptors.Add(filterDescriptor);
                        }
                        else
                        {
                            this.FilterDescriptors.Insert(index, filterDescriptor);
                        }
                    }
                }
            }

            /// <summary>
            /// Removes a descriptor only if present; when the removal already happened in
            /// FilterDescriptors, as with changes coming through ReceiveWeakEvent, this is a no-op.
            /// </summary>
            public void Detach(IFilterDescriptor filterDescriptor)
            {
                if (this.FilterDescriptors.Contains(filterDescriptor))
                {
                    using (this.IgnoreParentFilterDescriptorsEvents())
                    {
                        this.FilterDescriptors.Remove(filterDescriptor);
                    }
                }
            }

            /// <summary>
            /// Sets the child's Parent, adds its descriptor at the same position, then listens for
            /// IsComposite changes.
            /// </summary>
            private void Attach(int index, FilterViewModel viewModel)
            {
                // Keep a reference to the parent.
                viewModel.Parent = this.Parent;

                this.Attach(index, viewModel.Descriptor);

                // Subscribe to required events.
                viewModel.PropertyChanged += this.OnItemPropertyChanged;
            }

            /// <summary>
            /// Unsubscribes before disposing, so the disposed view model no longer reaches
            /// OnItemPropertyChanged.
            /// </summary>
            private void Detach(FilterViewModel viewModel)
            {
                // Unsubscribe from required events.
                viewModel.PropertyChanged -= this.OnItemPropertyChanged;

                this.Detach(viewModel.Descriptor);

                viewModel.Dispose();
            }

            /// <summary>
            /// Mirrors changes made directly on FilterDescriptors; any other action, such as Move,
            /// leaves the view models as they are.
            /// </summary>
            void IWeakEventListener<NotifyCollectionChangedEventArgs>.ReceiveWeakEvent(object sender, NotifyCollectionChangedEventArgs args)
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        {
                            // Only IFilterDescriptor items are taken, and their new view models
                            // are appended at the end rather than at the descriptor's index.
                            this.Add(args.NewItems.OfType<IFilterDescriptor>());
                        }

                        break;
                    case NotifyCollectionChangedAction.Remove:
                        {
                            this.Remove(args.OldItems.OfType<IFilterDescriptor>());
                        }

                        break;
                    case NotifyCollectionChangedAction.Replace:
                        {
                            // Old before new: a replacement's view model is appended at the end,
                            // so its position in Filters can differ from its place in
                            // FilterDescriptors.
                            this.Remove(args.OldItems.OfType<IFilterDescriptor>());
                            this.Add(args.NewItems.OfType<IFilterDescriptor>());
                        }

                        break;
                    case NotifyCollectionChangedAction.Reset:
                        {
                            // Clear disposes all current children; the list is then rebuilt from
                            // what FilterDescriptors holds now.
                            this.Clear();
                            this.Add(this.FilterDescriptors);
                        }

                        break;
                }
            }

            /// <summary>
            /// Creates a view model for each descriptor not yet wrapped, skipping FilterDescriptor
            /// entries whose Member matches no ItemProperties PropertyName. Example: with item
            /// properties Name and Age, a FilterDescriptor on "Price" gets no view model but stays
            /// in FilterDescriptors.
            /// </summary>
            private void Add(IEnumerable<IFilterDescriptor> filterDescriptors)
            {
                // Parent is null after Dispose, so a late notification adds nothing.
                if (this.Parent == null)
                {
                    return;
                }

                // Snapshot first, since the source can be FilterDescriptors itself (constructor
                // and Reset) and each base.Add runs InsertItem.
                var filterDescriptorsList = filterDescriptors.ToList();

                foreach (var fd in filterDescriptorsList)
                {
                    // Only FilterDescriptor entries are checked against ItemProperties; other
                    // descriptor types are wrapped without this check.
                    if (fd is FilterDescriptor)
                    {
                        if (!this.Parent.ItemProperties.Any(ipd => ipd.PropertyName == ((FilterDescriptor)fd).Member))
                        {
                            continue;
                        }
                    }

                    // Skips a descriptor that already has a view model, so a repeated notification
                    // adds no duplicate.
                    bool alreadyExist = this.Any(fvm => fvm.Descriptor == fd);

                    if (!alreadyExist)
                    {
                        FilterViewModel viewModel = new FilterViewModel(fd, this.Parent.ItemProperties, this.Parent.CanUserCreateCompositeFilters, this.Parent.FilterOperatorsLoadingCallback);
                        // base.Add still goes through InsertItem; Attach there finds the
                        // descriptor already in FilterDescriptors and writes nothing.
                        base.Add(viewModel);
                    }
                }
            }

            /// <summary>
            /// Removes the view model wrapping each descriptor, matched by reference; a descriptor
            /// with no view model, such as one skipped by Add, is ignored.
            /// </summary>
            private void Remove(IEnumerable<IFilterDescriptor> filterDescriptors)
            {
                var filterDescriptorsList = filterDescriptors.ToList();

                foreach (var filterDescriptor in filterDescriptorsList)
                {
                    // Only the first match is taken; Add never wraps the same descriptor twice.
                    var itemToRemove = this.Where(fvm => object.ReferenceEquals(fvm.Descriptor, filterDescriptor)).FirstOrDefault();

                    if (itemToRemove != null)
                    {
                        // Goes through RemoveItem, which disposes the view model; its Detach finds
                        // the descriptor already gone from FilterDescriptors.
                        this.Remove(itemToRemove);
                    }
                }
            }

            private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Only IsComposite matters here: it means the child now exposes a different
                // descriptor.
                if (e.PropertyName == "IsComposite")
                {
                    FilterViewModel viewModel = (FilterViewModel)sender;

                    this.OnItemIsCompositeChanged(viewModel);
                }
            }

            /// <summary>
            /// Swaps the child's old descriptor for its new one at the child's position in
            /// FilterDescriptors. Example: with descriptors A, B, C and the child at index 1
            /// switching from simple B to composite D, removing B leaves A, C and inserting D at 1
            /// gives A, D, C.
            /// </summary>
            private void OnItemIsCompositeChanged(FilterViewModel viewModel)
            {
                // Keep references to the required filter descriptors.

                IFilterDescriptor oldFilterDescriptor, newFilterDescriptor;

                // IsComposite already holds the new state, so the descriptor on the other side is
                // the one being replaced.
                if (viewModel.IsComposite)
                {
                    oldFilterDescriptor = viewModel.SimpleFilter.Descriptor;
                    newFilterDescriptor = viewModel.CompositeFilter.Descriptor;
                }
                else
                {
                    oldFilterDescriptor = viewModel.CompositeFilter.Descriptor;
                    newFilterDescriptor = viewModel.SimpleFilter.Descriptor;
                }

                // Remove the old filter descriptor.
                this.Detach(oldFilterDescriptor);

                // Keep the position of the new filter.
                int index = this.IndexOf(viewModel);

                // Insert the new filter descriptor on the right position.
                this.Attach(index, newFilterDescriptor);
            }


            private void SubscribeToEvents()
            {
                // Does nothing once Dispose has cleared the parent, so the helper's resubscribe
                // after Dispose adds no listener.
                if (this.Parent != null && this.Parent.Descriptor != null)
                {
                    // Keeps the token so UnsubscribeFromEvents and the helper can stop and restart
                    // listening.
                    this.collectionChangedToken = WeakEvent.Subscribe<FilterDescriptorCollection, NotifyCollectionChangedEventArgs>(
                        "CollectionChanged",
                        this.Parent.Descriptor.FilterDescriptors,
                        this);
                }
            }

            private void UnsubscribeFromEvents()
            {
                if (this.collectionChangedToken != null)
                {
                    this.collectionChangedToken.Unsubscribe();
                    this.collectionChangedToken = null;
                }
            }

            /// <summary>
            /// Meant for a using block: listening stops now and resumes when the returned object is
            /// disposed.
            /// </summary>
            private IDisposable IgnoreParentFilterDescriptorsEvents()
            {
                return new IgnoreParentFilterDescriptorsEventsHelper(this);
            }

            /// <summary>
            /// Unsubscribes in its constructor and resubscribes in Dispose; disposing twice
            /// resubscribes only once because the collection reference is cleared.
            /// </summary>
            private class IgnoreParentFilterDescriptorsEventsHelper : IDisposable
            {
                private FilterViewModelCollection collection;

                public IgnoreParentFilterDescriptorsEventsHelper(FilterViewModelCollection collection)
                {
                    this.collection = collection;
                    this.collection.UnsubscribeFromEvents();
                }

                public void Dispose()
                {
                    if (this.collection != null)
                    {
                        this.collection.SubscribeToEvents();
                        this.collection = null;
                    }

                    GC.SuppressFinalize(this);
                }
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            // The bulk of the clean-up code is implemented in Dispose(bool)
            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Stops listening first, so descriptor changes during teardown create no view
                    // models.
                    this.UnsubscribeFromEvents();

                    // Items are disposed in place without Detach, so their descriptors stay in
                    // FilterDescriptors and the view models stay in the list.
                    foreach (FilterViewModel item in this)
                    {
                        item.Dispose();
                    }

                    if (this.parent != null)
                    {
                        // With the parent cleared, Add returns early and SubscribeToEvents does
                        // nothing from now on.
                        this.parent = null;
                    }
                }
            }

            ///<summary>
            /// Returns a string representation of this view model.
            ///</summary>
            public override string ToString()
            {
                // Uses the parent's text, which comes from its descriptor, so it needs a parent
                // that is not yet disposed.
                return this.Parent.ToString();
            }
        }
    }
}
