// Stand-in for the data core's collection views (Telerik.Windows.Data): a view over any sequence that filters,
// sorts and groups it by its descriptors, keeps a current item and edits/adds items; the items collection of the
// data controls; and the tree view over hierarchical data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using Expression = System.Linq.Expressions.Expression;

namespace Telerik.Windows.Data
{
    /// <summary>A view with filter and sort descriptors.</summary>
    public interface IQueryableCollectionView : ICollectionView
    {
        CompositeFilterDescriptorCollection FilterDescriptors { get; }

        SortDescriptorCollection SortDescriptors { get; }

        GroupDescriptorCollection GroupDescriptors { get; }
    }

    /// <summary>A view shown a page at a time.</summary>
    public interface IPagedCollectionView
    {
        event EventHandler<EventArgs> PageChanged;

        bool CanChangePage { get; }

        int PageIndex { get; }

        int PageSize { get; set; }

        int ItemCount { get; }

        int TotalItemCount { get; }

        bool MoveToFirstPage();

        bool MoveToLastPage();

        bool MoveToNextPage();

        bool MoveToPreviousPage();

        bool MoveToPage(int pageIndex);
    }

    /// <summary>A source that exposes itself as a query.</summary>
    public interface IQueryableSource
    {
        IQueryable Queryable { get; }
    }

    /// <summary>A view over a sequence: filtered, sorted and grouped by its descriptors.</summary>
    public class QueryableCollectionView : IQueryableCollectionView, IEditableCollectionView, IPagedCollectionView, IList, INotifyPropertyChanged
    {
        private readonly CompositeFilterDescriptorCollection filterDescriptors = new CompositeFilterDescriptorCollection();
        private readonly SortDescriptorCollection sortDescriptors = new SortDescriptorCollection();
        private readonly GroupDescriptorCollection groupDescriptors = new GroupDescriptorCollection();
        private readonly ObservableCollection<object> groups = new ObservableCollection<object>();
        private readonly SortDescriptionCollection sortDescriptions = new SortDescriptionCollection();
        private readonly ObservableCollection<GroupDescription> groupDescriptions = new ObservableCollection<GroupDescription>();
        private IEnumerable sourceCollection;
        private SelectDescriptorCollection selectDescriptors;
        private bool? createsOwnView;
        private List<object> view = new List<object>();
        private int deferLevel;
        private int currentPosition = -1;
        private object currentItem;
        private QueryableCollectionViewGroupRoot root;
        private int pageSize;
        private int pageIndex = -1;

        public QueryableCollectionView(IEnumerable sourceCollection) : this(sourceCollection, null)
        {
        }

        public QueryableCollectionView(IEnumerable sourceCollection, Type itemType)
        {
            this.sourceCollection = sourceCollection ?? new object[0];
            this.ItemType = itemType ?? FindItemType(this.sourceCollection);
            this.Groups = new ReadOnlyObservableCollection<object>(this.groups);
            NotifyCollectionChangedEventHandler refresh = (s, e) => this.RefreshOrDefer();
            EventHandler<ItemChangedEventArgs<IFilterDescriptor>> filterChanged = (s, e) => this.RefreshOrDefer();
            EventHandler<ItemChangedEventArgs<ISortDescriptor>> sortChanged = (s, e) => this.RefreshOrDefer();
            EventHandler<ItemChangedEventArgs<IGroupDescriptor>> groupChanged = (s, e) => this.RefreshOrDefer();
            this.filterDescriptors.CollectionChanged += refresh;
            this.filterDescriptors.ItemChanged += filterChanged;
            ((INotifyPropertyChanged)this.filterDescriptors).PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "LogicalOperator")
                {
                    this.RefreshOrDefer();
                }
            };
            this.sortDescriptors.CollectionChanged += refresh;
            this.sortDescriptors.ItemChanged += sortChanged;
            this.groupDescriptors.CollectionChanged += refresh;
            this.groupDescriptors.ItemChanged += groupChanged;
            var changing = this.sourceCollection as INotifyCollectionChanged;
            if (changing != null)
            {
                changing.CollectionChanged += this.OnSourceCollectionChangedHandler;
            }

            this.Rebuild();
            this.currentPosition = this.view.Count > 0 ? 0 : -1;
            this.currentItem = this.currentPosition >= 0 ? this.view[0] : null;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler CurrentChanged;

        public event CurrentChangingEventHandler CurrentChanging;

        public IEnumerable SourceCollection
        {
            get { return this.sourceCollection; }
        }

        /// <summary>Gets the type of the items.</summary>
        public Type ItemType { get; private set; }

        public CompositeFilterDescriptorCollection FilterDescriptors
        {
            get { return this.filterDescriptors; }
        }

        /// <summary>The projections of the items (read through reflection by views that project).</summary>
        internal SelectDescriptorCollection SelectDescriptors
        {
            get
            {
                if (this.selectDescriptors == null)
                {
                    this.selectDescriptors = new SelectDescriptorCollection();
                    this.selectDescriptors.CollectionChanged += (s, e) => this.RefreshOrDefer();
                }

                return this.selectDescriptors;
            }

            set
            {
                this.selectDescriptors = value;
                if (value != null)
                {
                    value.CollectionChanged += (s, e) => this.RefreshOrDefer();
                }

                this.RefreshOrDefer();
            }
        }

        /// <summary>Gets the source as a query.</summary>
        public virtual IQueryable QueryableSourceCollection
        {
            get
            {
                var queryable = this.sourceCollection as IQueryable;
                return queryable ?? System.Linq.Queryable.AsQueryable(this.sourceCollection.Cast<object>().ToList());
            }
        }

        public SortDescriptorCollection SortDescriptors
        {
            get { return this.sortDescriptors; }
        }

        public GroupDescriptorCollection GroupDescriptors
        {
            get { return this.groupDescriptors; }
        }

        /// <summary>Gets the top groups (empty when not grouped).</summary>
        public ReadOnlyObservableCollection<object> Groups { get; private set; }

        /// <summary>Gets the root of the groups, or null when not grouped.</summary>
        public QueryableCollectionViewGroupRoot RootQCVGGroup
        {
            get { return this.root; }
        }

        public virtual bool IsGrouped
        {
            get { return this.groupDescriptors.Count > 0; }
        }

        public int Count
        {
            get { return this.view.Count; }
        }

        /// <summary>Raised when another page is shown.</summary>
        public event EventHandler<EventArgs> PageChanged;

        /// <summary>Gets the number of items that pass the filters (on all pages).</summary>
        public int TotalItemCount { get; private set; }

        /// <summary>Gets or sets how many items a page shows (0: no paging).</summary>
        public int PageSize
        {
            get
            {
                return this.pageSize;
            }

            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.pageSize = value;
                this.pageIndex = value > 0 ? Math.Max(0, this.pageIndex) : -1;
                this.RefreshOrDefer();
                this.OnPropertyChanged("PageSize");
            }
        }

        /// <summary>Gets the index of the shown page (-1 without paging).</summary>
        public int PageIndex
        {
            get { return this.pageIndex; }
        }

        public bool CanChangePage
        {
            get { return this.pageSize > 0; }
        }

        private int PageCount
        {
            get { return this.pageSize > 0 ? Math.Max(1, (this.TotalItemCount + this.pageSize - 1) / this.pageSize) : 0; }
        }

        public bool MoveToFirstPage()
        {
            return this.MoveToPage(0);
        }

        public bool MoveToLastPage()
        {
            return this.MoveToPage(this.PageCount - 1);
        }

        public bool MoveToNextPage()
        {
            return this.MoveToPage(this.pageIndex + 1);
        }

        public bool MoveToPreviousPage()
        {
            return this.MoveToPage(this.pageIndex - 1);
        }

        /// <summary>Shows the page; false when paging is off or the page does not exist.</summary>
        public bool MoveToPage(int pageIndex)
        {
            if (!this.CanChangePage || pageIndex < 0 || pageIndex >= this.PageCount)
            {
                return false;
            }

            if (pageIndex != this.pageIndex)
            {
                this.pageIndex = pageIndex;
                this.Refresh();
                this.OnPropertyChanged("PageIndex");
                var handler = this.PageChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }

            return true;
        }

        /// <summary>Gets the number of items on all pages.</summary>
        public int ItemCount
        {
            get { return this.TotalItemCount; }
        }

        /// <summary>Gets the items of the view, in order.</summary>
        public IList InternalList
        {
            get { return this.view; }
        }

        public bool IsEmpty
        {
            get { return this.view.Count == 0; }
        }

        /// <summary>Gets a value indicating whether items are loaded in the background (never: they are computed at once).</summary>
        public bool IsLoading
        {
            get { return false; }
        }

        public bool IsAsynchronous
        {
            get { return false; }
        }

        public bool IsRefreshDeferred
        {
            get { return this.deferLevel > 0; }
        }

        /// <summary>Gets the properties of the item type.</summary>
        public ReadOnlyCollection<ItemPropertyInfo> ItemProperties
        {
            get
            {
                if (this.ItemType == null || this.ItemType == typeof(object))
                {
                    return new ReadOnlyCollection<ItemPropertyInfo>(new ItemPropertyInfo[0]);
                }

                return TypeDescriptor.GetProperties(this.ItemType).Cast<PropertyDescriptor>()
                    .Select(p => new ItemPropertyInfo(p.Name, p.PropertyType, p)).ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// This stub never reads Culture. Sorting and grouping compare through ValueComparer, which
        /// orders text by the current culture. ICollectionView's Culture, in contrast, sets the
        /// culture used for the view's culture-dependent operations, such as sorting.
        /// </summary>
        public CultureInfo Culture { get; set; }

        public bool CanFilter
        {
            get { return true; }
        }

        public bool CanSort
        {
            get { return true; }
        }

        public bool CanGroup
        {
            get { return true; }
        }

        public Predicate<object> Filter { get; set; }

        /// <summary>
        /// Sort descriptions added here are stored, but nothing in this stub reads them, so they
        /// neither sort nor refresh the view. Under ICollectionView, adding a SortDescription to
        /// this collection sorts the view. Here, order comes only from SortDescriptors and the sort
        /// directions of GroupDescriptors.
        /// </summary>
        SortDescriptionCollection ICollectionView.SortDescriptions
        {
            get { return this.sortDescriptions; }
        }

        /// <summary>
        /// Group descriptions added here are likewise never read and do not group the view, whereas
        /// under ICollectionView they form the view's Groups. Here, grouping comes only from
        /// GroupDescriptors.
        /// </summary>
        ObservableCollection<GroupDescription> ICollectionView.GroupDescriptions
        {
            get { return this.groupDescriptions; }
        }

        ReadOnlyObservableCollection<object> ICollectionView.Groups
        {
            get { return this.IsGrouped ? this.Groups : null; }
        }

        public object CurrentItem
        {
            get { return this.currentItem; }
        }

        public int CurrentPosition
        {
            get { return this.currentPosition; }
        }

        public bool IsCurrentAfterLast
        {
            get { return this.currentPosition >= this.view.Count; }
        }

        public bool IsCurrentBeforeFirst
        {
            get { return this.currentPosition < 0; }
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        public object this[int index]
        {
            get { return this.view[index]; }
            set { throw new NotSupportedException(); }
        }

        public IEnumerator GetEnumerator()
        {
            return this.view.ToList().GetEnumerator();
        }

        public bool Contains(object item)
        {
            return this.view.Contains(item);
        }

        public int IndexOf(object item)
        {
            return this.view.IndexOf(item);
        }

        public object GetItemAt(int index)
        {
            return this.view[index];
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)this.view).CopyTo(array, index);
        }

        public void Refresh()
        {
            var current = this.currentItem;
            this.Rebuild();
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            this.OnPropertyChanged("Count");
            this.OnPropertyChanged("ItemCount");
            int position = current != null ? this.view.IndexOf(current) : -1;
            this.SetCurrent(position >= 0 ? current : null, position);
        }

        public IDisposable DeferRefresh()
        {
            this.deferLevel++;
            return new Deferral(this);
        }

        public bool MoveCurrentTo(object item)
        {
            int index = this.view.IndexOf(item);
            return this.MoveCurrentToPosition(index);
        }

        public bool MoveCurrentToFirst()
        {
            return this.MoveCurrentToPosition(0);
        }

        public bool MoveCurrentToLast()
        {
            return this.MoveCurrentToPosition(this.view.Count - 1);
        }

        public bool MoveCurrentToNext()
        {
            return this.currentPosition < this.view.Count && this.MoveCurrentToPosition(this.currentPosition + 1);
        }

        public bool MoveCurrentToPrevious()
        {
            return this.currentPosition >= 0 && this.MoveCurrentToPosition(this.currentPosition - 1);
        }

        public bool MoveCurrentToPosition(int position)
        {
            if (position < -1 || position > this.view.Count)
            {
                throw new ArgumentOutOfRangeException("position");
            }

            var args = new CurrentChangingEventArgs(true);
            var changing = this.CurrentChanging;
            if (changing != null)
            {
                changing(this, args);
            }

            if (args.Cancel)
            {
                return false;
            }

            this.SetCurrent(position >= 0 && position < this.view.Count ? this.view[position] : null, position);
            return this.currentItem != null;
        }

        // Editing (IEditableCollectionView)
        public NewItemPlaceholderPosition NewItemPlaceholderPosition { get; set; }

        /// <summary>
        /// This stub never puts a placeholder item into the view, whatever
        /// NewItemPlaceholderPosition is set to. Under IEditableCollectionView, that setting places
        /// a new-item placeholder at the start or end of the view.
        /// </summary>
        public bool CanAddNew
        {
            get { return this.SourceList != null && !this.SourceList.IsFixedSize && this.ItemType != null && this.ItemType.GetConstructor(Type.EmptyTypes) != null && !this.IsEditingItem; }
        }

        public bool IsAddingNew
        {
            get { return this.CurrentAddItem != null; }
        }

        public object CurrentAddItem { get; private set; }

        public bool CanCancelEdit
        {
            get { return this.CurrentEditItem is IEditableObject; }
        }

        public bool IsEditingItem
        {
            get { return this.CurrentEditItem != null; }
        }

        public object CurrentEditItem { get; private set; }

        public bool CanRemove
        {
            get { return this.SourceList != null && !this.SourceList.IsFixedSize; }
        }

        private IList SourceList
        {
            get { return this.sourceCollection as IList; }
        }

        public object AddNew()
        {
            if (!this.CanAddNew)
            {
                throw new InvalidOperationException("Items cannot be added to this view.");
            }

            var item = Activator.CreateInstance(this.ItemType);
            return this.AddNewItem(item);
        }

        /// <summary>Adds the given item as the new item being edited.</summary>
        public object AddNewItem(object item)
        {
            this.CommitEdit();
            this.CommitNew();
            this.CurrentAddItem = item;
            this.SourceList.Add(item);
            if (!this.view.Contains(item))
            {
                this.view.Add(item);
                this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, this.view.Count - 1));
            }

            var editable = item as IEditableObject;
            if (editable != null)
            {
                editable.BeginEdit();
            }

            this.MoveCurrentTo(item);
            return item;
        }

        public void CommitNew()
        {
            var item = this.CurrentAddItem;
            this.CurrentAddItem = null;
            this.EndEdit(item);
        }

        public void CancelNew()
        {
            var item = this.CurrentAddItem;
            if (item == null)
            {
                return;
            }

            this.CurrentAddItem = null;
            var editable = item as IEditableObject;
            if (editable != null)
            {
                editable.CancelEdit();
            }

            this.SourceList.Remove(item);
            this.Refresh();
        }

        public void EditItem(object item)
        {
            if (item == this.CurrentAddItem)
            {
                return;
            }

            this.CommitEdit();
            this.CurrentEditItem = item;
            var editable = item as IEditableObject;
            if (editable != null)
            {
                editable.BeginEdit();
            }
        }

        public void CommitEdit()
        {
            var item = this.CurrentEditItem;
            this.CurrentEditItem = null;
            this.EndEdit(item);
        }

        /// <summary>
        /// Ends the edit of an added or edited item, if any, and shows it where the view's filter and sorting put it.
        /// </summary>
        private void EndEdit(object item)
        {
            if (item == null)
            {
                return;
            }

            var editable = item as IEditableObject;
            if (editable != null)
            {
                editable.EndEdit();
            }

            this.Refresh();
        }

        public void CancelEdit()
        {
            var item = this.CurrentEditItem;
            this.CurrentEditItem = null;
            var editable = item as IEditableObject;
            if (editable != null)
            {
                editable.CancelEdit();
            }
        }

        public void Remove(object item)
        {
            if (!this.CanRemove)
            {
                throw new InvalidOperationException("Items cannot be removed from this view.");
            }

            this.SourceList.Remove(item);
            if (!(this.sourceCollection is INotifyCollectionChanged))
            {
                this.Refresh();
            }
        }

        public void RemoveAt(int index)
        {
            this.Remove(this.view[index]);
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            this.Remove(value);
        }

        /// <summary>The items of the view's source after filtering, in source order.</summary>
        protected virtual IEnumerable<object> FilterItems(IEnumerable<object> items)
        {
            var predicates = this.filterDescriptors.Select(this.CompileFilter).ToList();
            var filter = this.Filter;
            bool any = this.filterDescriptors.LogicalOperator == FilterCompositionLogicalOperator.Or;
            return items.Where(item => (predicates.Count == 0 || (any ? predicates.Any(p => p(item)) : predicates.All(p => p(item)))) && (filter == null || filter(item)));
        }

        /// <summary>The items sorted by the group keys (outermost first), then by the sort descriptors.</summary>
        protected virtual IEnumerable<object> SortItems(IEnumerable<object> items)
        {
            IOrderedEnumerable<object> ordered = null;
            foreach (var group in this.groupDescriptors)
            {
                if (group.SortDirection == null)
                {
                    continue;
                }

                var key = this.CompileKey(group.CreateGroupKeyExpression);
                ordered = ThenBy(ordered, items, key, group.SortDirection.Value);
            }

            foreach (var sort in this.sortDescriptors)
            {
                var key = this.CompileKey(sort.CreateSortKeyExpression);
                ordered = ThenBy(ordered, items, key, sort.SortDirection);
            }

            return ordered ?? items;
        }

        /// <summary>Called when the source collection changes.</summary>
        protected virtual void OnSourceCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            this.RefreshOrDefer();
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>The items as the view shows them; the default keeps them as they are, a view that projects overrides it.</summary>
        protected virtual IQueryable ApplySelectDescriptors(IQueryable queryable)
        {
            return queryable;
        }

        /// <summary>
        /// The query of the view. A view that overrides it builds the whole query (filter, sort, group order and page, with
        /// the queryable extensions); its result is then the view as is. By default the view is computed in memory.
        /// </summary>
        protected virtual IQueryable CreateView()
        {
            return this.ApplySelectDescriptors(this.QueryableSourceCollection);
        }

        /// <summary>The view's items in order (the filtered and sorted source).</summary>
        protected virtual List<object> BuildView()
        {
            if (this.createsOwnView == null)
            {
                var method = this.GetType().GetMethod("CreateView", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                this.createsOwnView = method != null && method.DeclaringType != typeof(QueryableCollectionView);
            }

            if (this.createsOwnView.Value)
            {
                this.TotalItemCount = this.FilterItems(this.ApplySelectDescriptors(this.QueryableSourceCollection).Cast<object>()).Count();
                this.pageIndex = this.pageSize > 0 ? Math.Min(Math.Max(0, this.pageIndex), this.PageCount - 1) : this.pageIndex;
                return this.CreateView().Cast<object>().ToList();
            }

            var items = this.SortItems(this.FilterItems(this.sourceCollection.Cast<object>())).ToList();
            this.TotalItemCount = items.Count;
            if (this.pageSize > 0)
            {
                this.pageIndex = Math.Min(Math.Max(0, this.pageIndex), this.PageCount - 1);
                items = items.Skip(this.pageIndex * this.pageSize).Take(this.pageSize).ToList();
            }

            return items;
        }

        private void Rebuild()
        {
            this.view = this.BuildView();
            this.groups.Clear();
            this.root = null;
            if (this.IsGrouped)
            {
                var levels = this.groupDescriptors.Select(g => new GroupInfo(this.CompileKey(g.CreateGroupKeyExpression))).ToList();
                this.root = new QueryableCollectionViewGroupRoot(levels);
                this.Group(this.root, this.view, 0);
                foreach (var group in this.root.Subgroups)
                {
                    this.groups.Add(group);
                }
            }
        }

        private void Group(QueryableCollectionViewGroup parent, IEnumerable<object> items, int level)
        {
            if (level >= this.groupDescriptors.Count)
            {
                parent.ItemList.AddRange(items);
                return;
            }

            var info = this.root.GroupInfos[level];
            var provider = this.groupDescriptors[level] as IAggregateFunctionsProvider;
            foreach (var grouping in items.GroupBy(info.GroupKeyFunction))
            {
                var group = new QueryableCollectionViewGroup(grouping.Key, parent);
                group.AggregateFunctions = provider != null ? provider.AggregateFunctions : null;
                parent.SubgroupList.Add(group);
                this.Group(group, grouping, level + 1);
            }
        }

        private void RefreshOrDefer()
        {
            if (!this.IsRefreshDeferred)
            {
                this.Refresh();
            }
        }

        private void OnSourceCollectionChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.OnSourceCollectionChanged(sender, e);
        }

        /// <summary>Called with the sender when the source collection changes; a view that projects its items overrides it.</summary>
        internal virtual void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            this.OnSourceCollectionChanged(args);
        }

        /// <summary>The page count is computed from TotalItemCount on each read; there is no cached count to drop.</summary>
        internal void InvalidatePagingDeterminativeItemCount()
        {
        }

        /// <summary>The change with its new and old items as the view shows them (through the select descriptors).</summary>
        internal NotifyCollectionChangedEventArgs GetProjectedArguments(NotifyCollectionChangedEventArgs args)
        {
            Func<IList, IList> project = items => this.ApplySelectDescriptors(items.Cast<object>().ToList().AsQueryable()).Cast<object>().ToList();
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    return new NotifyCollectionChangedEventArgs(args.Action, project(args.NewItems), args.NewStartingIndex);
                case NotifyCollectionChangedAction.Remove:
                    return new NotifyCollectionChangedEventArgs(args.Action, project(args.OldItems), args.OldStartingIndex);
                case NotifyCollectionChangedAction.Replace:
                    return new NotifyCollectionChangedEventArgs(args.Action, project(args.NewItems), project(args.OldItems), args.NewStartingIndex);
                default:
                    return args;
            }
        }

        /// <summary>Counts the added and removed items into TotalItemCount; a reset counts the source again.</summary>
        internal void UpdateTotalItemCount(NotifyCollectionChangedEventArgs args)
        {
            int added = args.NewItems != null ? args.NewItems.Count : 0;
            int removed = args.OldItems != null ? args.OldItems.Count : 0;
            this.TotalItemCount = args.Action == NotifyCollectionChangedAction.Reset
                ? this.sourceCollection.Cast<object>().Count()
                : Math.Max(0, this.TotalItemCount + added - removed);
        }

        /// <summary>Brings the view up to date with a source change and tells the listeners.</summary>
        internal void ProcessCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            this.Refresh();
        }

        private void SetCurrent(object item, int position)
        {
            bool changed = !object.Equals(item, this.currentItem) || position != this.currentPosition;
            this.currentItem = item;
            this.currentPosition = position;
            if (changed)
            {
                var handler = this.CurrentChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }

                this.OnPropertyChanged("CurrentItem");
                this.OnPropertyChanged("CurrentPosition");
            }
        }

        private Func<object, bool> CompileFilter(IFilterDescriptor descriptor)
        {
            var type = this.ItemType ?? typeof(object);
            var item = Expression.Parameter(typeof(object), "item");
            var typed = Expression.Parameter(type, "typed");
            var body = descriptor.CreateFilterExpression(typed);
            var inner = Expression.Lambda(body, typed);
            var call = Expression.Invoke(inner, Expression.Convert(item, type));
            var compiled = Expression.Lambda<Func<object, bool>>(call, item).Compile();
            return o => type.IsInstanceOfType(o) && compiled(o);
        }

        private Func<object, object> CompileKey(Func<System.Linq.Expressions.ParameterExpression, Expression> create)
        {
            var type = this.ItemType ?? typeof(object);
            var item = Expression.Parameter(typeof(object), "item");
            var typed = Expression.Parameter(type, "typed");
            var body = create(typed);
            var inner = Expression.Lambda(body, typed);
            var call = Expression.Convert(Expression.Invoke(inner, Expression.Convert(item, type)), typeof(object));
            var compiled = Expression.Lambda<Func<object, object>>(call, item).Compile();
            return o => type.IsInstanceOfType(o) ? compiled(o) : null;
        }

        private static IOrderedEnumerable<object> ThenBy(IOrderedEnumerable<object> ordered, IEnumerable<object> items, Func<object, object> key, ListSortDirection direction)
        {
            var comparer = ValueComparer.Instance;
            if (ordered == null)
            {
                return direction == ListSortDirection.Ascending ? items.OrderBy(key, comparer) : items.OrderByDescending(key, comparer);
            }

            return direction == ListSortDirection.Ascending ? ordered.ThenBy(key, comparer) : ordered.ThenByDescending(key, comparer);
        }

        internal static Type FindItemType(IEnumerable source)
        {
            var enumerable = source.GetType().GetInterfaces().Concat(new[] { source.GetType() })
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            if (enumerable != null && enumerable.GetGenericArguments()[0] != typeof(object))
            {
                return enumerable.GetGenericArguments()[0];
            }

            var first = source.Cast<object>().FirstOrDefault(i => i != null);
            return first != null ? first.GetType() : typeof(object);
        }

        private sealed class Deferral : IDisposable
        {
            private QueryableCollectionView owner;

            public Deferral(QueryableCollectionView owner)
            {
                this.owner = owner;
            }

            public void Dispose()
            {
                if (this.owner != null && --this.owner.deferLevel == 0)
                {
                    this.owner.Refresh();
                }

                this.owner = null;
            }
        }

        /// <summary>Orders values: nulls first, then comparables, else by text.</summary>
        private sealed class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                if (x == null || y == null)
                {
                    return x == null ? (y == null ? 0 : -1) : 1;
                }

                var comparable = x as IComparable;
                if (comparable != null && x.GetType() == y.GetType())
                {
                    return comparable.CompareTo(y);
                }

                return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
            }
        }
    }

    /// <summary>The view that a data control makes of an items source it can't change (no editing through it).</summary>
    public class InnerCollectionView : QueryableCollectionView
    {
        public InnerCollectionView(IEnumerable source) : base(source)
        {
        }
    }

    /// <summary>A view whose items are loaded on demand by index.</summary>
    public partial class VirtualQueryableCollectionView : QueryableCollectionView
    {
        public VirtualQueryableCollectionView(IEnumerable source) : base(source)
        {
        }
    }
}
