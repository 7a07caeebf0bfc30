// Stand-in for the data core's items collection of the data controls (Telerik.Windows.Data): the control's own
// items, or a collection view over its items source, with currency and editing handed on to the view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Telerik.Windows.Data
{
    /// <summary>The items of a data control: its own items, or a view over its items source.</summary>
    public class DataItemCollection : IList, ICollectionView, IEditableCollectionView, IPagedCollectionView, INotifyPropertyChanged
    {
        private readonly ObservableCollection<object> ownItems = new ObservableCollection<object>();
        private QueryableCollectionView view;
        private IEnumerable itemsSource;

        public DataItemCollection()
        {
            this.SetView(new QueryableCollectionView(this.ownItems));
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler CurrentChanged;

        public event CurrentChangingEventHandler CurrentChanging;

        /// <summary>Raised when a group is expanded or collapsed in a tree view.</summary>
        public event EventHandler<NotifyGroupCollectionChangedEventArgs> GroupCollectionChanged;

        /// <summary>
        /// How the descriptors of this collection relate to those of a QueryableCollectionView source. Such a
        /// source is used directly, so its descriptors are this collection's in every mode and changes reach
        /// the source; the mode is kept for the callers that set it.
        /// </summary>
        public SynchronizationMode DescriptorsSynchronizationMode { get; set; }

        /// <summary>Gets the view the items come from.</summary>
        public QueryableCollectionView CollectionView
        {
            get { return this.view; }
        }

        /// <summary>Gets the items source, or the control's own items.</summary>
        public IEnumerable SourceCollection
        {
            get { return this.itemsSource ?? this.ownItems; }
        }

        public Type ItemType
        {
            get { return this.view.ItemType; }
        }

        public Type ElementType
        {
            get { return this.view.ItemType; }
        }

        public CompositeFilterDescriptorCollection FilterDescriptors
        {
            get { return this.view.FilterDescriptors; }
        }

        public SortDescriptorCollection SortDescriptors
        {
            get { return this.view.SortDescriptors; }
        }

        public GroupDescriptorCollection GroupDescriptors
        {
            get { return this.view.GroupDescriptors; }
        }

        public ReadOnlyObservableCollection<object> Groups
        {
            get { return this.view.Groups; }
        }

        public bool IsGrouped
        {
            get { return this.view.IsGrouped; }
        }

        public bool IsLoading
        {
            get { return this.view.IsLoading; }
        }

        /// <summary>Gets or sets a value indicating whether loading was asked to run in the background (views here load at once).</summary>
        public bool IsAsynchronous { get; set; }

        public int Count
        {
            get { return this.view.Count; }
        }

        public int ItemCount
        {
            get { return this.view.ItemCount; }
        }

        /// <summary>Raised when the view shows another page.</summary>
        public event EventHandler<EventArgs> PageChanged;

        public bool CanChangePage
        {
            get { return this.view.CanChangePage; }
        }

        public int PageIndex
        {
            get { return this.view.PageIndex; }
        }

        public int PageSize
        {
            get { return this.view.PageSize; }
            set { this.view.PageSize = value; }
        }

        public int TotalItemCount
        {
            get { return this.view.TotalItemCount; }
        }

        public bool MoveToFirstPage()
        {
            return this.view.MoveToFirstPage();
        }

        public bool MoveToLastPage()
        {
            return this.view.MoveToLastPage();
        }

        public bool MoveToNextPage()
        {
            return this.view.MoveToNextPage();
        }

        public bool MoveToPreviousPage()
        {
            return this.view.MoveToPreviousPage();
        }

        public bool MoveToPage(int pageIndex)
        {
            return this.view.MoveToPage(pageIndex);
        }

        public bool IsEmpty
        {
            get { return this.view.IsEmpty; }
        }

        public ReadOnlyCollection<ItemPropertyInfo> ItemProperties
        {
            get { return this.view.ItemProperties; }
        }

        public object this[int index]
        {
            get { return this.view[index]; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>True when the source is already a view that the control should use as it is.</summary>
        public static bool ShouldWorkDirectlyWithSource(object source)
        {
            return source is QueryableCollectionView;
        }

        /// <summary>Shows the items of the source (through a view of it).</summary>
        public void SetItemsSource(IEnumerable source)
        {
            this.itemsSource = source;
            var sourceView = source as QueryableCollectionView;
            this.SetView(sourceView ?? new QueryableCollectionView(source ?? this.ownItems));
        }

        /// <summary>Shows the items of the source, typed as the item type.</summary>
        public void SetItemsSource(IEnumerable source, Type itemType)
        {
            this.itemsSource = source;
            var sourceView = source as QueryableCollectionView;
            this.SetView(sourceView ?? new QueryableCollectionView(source ?? this.ownItems, itemType));
        }

        private IDisposable deferral;

        /// <summary>Holds back the view's updates until ResumeNotifications.</summary>
        public void SuspendNotifications()
        {
            if (this.deferral == null)
            {
                this.deferral = this.view.DeferRefresh();
            }
        }

        public void ResumeNotifications()
        {
            if (this.deferral != null)
            {
                var pending = this.deferral;
                this.deferral = null;
                pending.Dispose();
            }
        }

        /// <summary>Goes back to the control's own items.</summary>
        public void ClearItemsSource()
        {
            this.itemsSource = null;
            this.SetView(new QueryableCollectionView(this.ownItems));
        }

        /// <summary>Gets a value indicating whether the source can't grow or shrink.</summary>
        public bool IsSourceCollectionFixedSize()
        {
            var list = this.SourceCollection as IList;
            return list == null || list.IsFixedSize || list.IsReadOnly;
        }

        /// <summary>The position of the item among the leaves of the groups (or in the view when not grouped).</summary>
        public int GroupIndexOf(object item)
        {
            if (!this.IsGrouped || this.view.RootQCVGGroup == null)
            {
                return this.IndexOf(item);
            }

            int index = 0;
            foreach (var leaf in this.view.RootQCVGGroup.Leaves())
            {
                if (object.Equals(leaf, item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        public int IndexOf(object item)
        {
            return this.view.IndexOf(item);
        }

        public bool Contains(object item)
        {
            return this.view.Contains(item);
        }

        public IEnumerator GetEnumerator()
        {
            return this.view.GetEnumerator();
        }

        /// <summary>Adds an item to the control's own items (not allowed while an items source is set).</summary>
        public int Add(object value)
        {
            this.CheckOwnItems();
            this.ownItems.Add(value);
            return this.IndexOf(value);
        }

        public void Insert(int index, object value)
        {
            this.CheckOwnItems();
            this.ownItems.Insert(index, value);
        }

        public void Remove(object value)
        {
            if (this.itemsSource == null)
            {
                this.ownItems.Remove(value);
            }
            else
            {
                this.view.Remove(value);
            }
        }

        public void RemoveAt(int index)
        {
            this.Remove(this[index]);
        }

        public void Clear()
        {
            this.CheckOwnItems();
            this.ownItems.Clear();
        }

        public void CopyTo(Array array, int index)
        {
            this.view.CopyTo(array, index);
        }

        public void Refresh()
        {
            this.view.Refresh();
        }

        public IDisposable DeferRefresh()
        {
            return this.view.DeferRefresh();
        }

        public object CurrentItem
        {
            get { return this.view.CurrentItem; }
        }

        public int CurrentPosition
        {
            get { return this.view.CurrentPosition; }
        }

        public bool IsCurrentAfterLast
        {
            get { return this.view.IsCurrentAfterLast; }
        }

        public bool IsCurrentBeforeFirst
        {
            get { return this.view.IsCurrentBeforeFirst; }
        }

        public bool MoveCurrentTo(object item)
        {
            return this.view.MoveCurrentTo(item);
        }

        public bool MoveCurrentToFirst()
        {
            return this.view.MoveCurrentToFirst();
        }

        public bool MoveCurrentToLast()
        {
            return this.view.MoveCurrentToLast();
        }

        public bool MoveCurrentToNext()
        {
            return this.view.MoveCurrentToNext();
        }

        public bool MoveCurrentToPosition(int position)
        {
            return this.view.MoveCurrentToPosition(position);
        }

        public bool MoveCurrentToPrevious()
        {
            return this.view.MoveCurrentToPrevious();
        }

        public bool CanAddNew
        {
            get { return this.view.CanAddNew; }
        }

        public bool CanCancelEdit
        {
            get { return this.view.CanCancelEdit; }
        }

        public bool CanRemove
        {
            get { return this.view.CanRemove; }
        }

        public object CurrentAddItem
        {
            get { return this.view.CurrentAddItem; }
        }

        public object CurrentEditItem
        {
            get { return this.view.CurrentEditItem; }
        }

        public bool IsAddingNew
        {
            get { return this.view.IsAddingNew; }
        }

        public bool IsEditingItem
        {
            get { return this.view.IsEditingItem; }
        }

        public NewItemPlaceholderPosition NewItemPlaceholderPosition
        {
            get { return this.view.NewItemPlaceholderPosition; }
            set { this.view.NewItemPlaceholderPosition = value; }
        }

        public object AddNew()
        {
            return this.view.AddNew();
        }

        /// <summary>Adds the given item as the new item being edited; true when it was added.</summary>
        public bool AddNew(object item)
        {
            if (item == null || this.IsSourceCollectionFixedSize())
            {
                return false;
            }

            this.view.AddNewItem(item);
            return true;
        }

        public void CommitNew()
        {
            this.view.CommitNew();
        }

        public void CancelNew()
        {
            this.view.CancelNew();
        }

        public void EditItem(object item)
        {
            this.view.EditItem(item);
        }

        public void CommitEdit()
        {
            this.view.CommitEdit();
        }

        public void CancelEdit()
        {
            this.view.CancelEdit();
        }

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

        public CultureInfo Culture
        {
            get { return this.view.Culture; }
            set { this.view.Culture = value; }
        }

        public Predicate<object> Filter
        {
            get { return this.view.Filter; }
            set { this.view.Filter = value; }
        }

        public SortDescriptionCollection SortDescriptions
        {
            get { return ((ICollectionView)this.view).SortDescriptions; }
        }

        public ObservableCollection<GroupDescription> GroupDescriptions
        {
            get { return ((ICollectionView)this.view).GroupDescriptions; }
        }

        ReadOnlyObservableCollection<object> ICollectionView.Groups
        {
            get { return ((ICollectionView)this.view).Groups; }
        }

        bool IList.IsFixedSize
        {
            get { return this.itemsSource != null; }
        }

        bool IList.IsReadOnly
        {
            get { return this.itemsSource != null; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        internal void OnGroupCollectionChanged(NotifyGroupCollectionChangedEventArgs e)
        {
            var handler = this.GroupCollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void CheckOwnItems()
        {
            if (this.itemsSource != null)
            {
                throw new InvalidOperationException("Operation is not valid while ItemsSource is in use.");
            }
        }

        private void SetView(QueryableCollectionView newView)
        {
            if (this.view != null)
            {
                this.view.CollectionChanged -= this.OnViewCollectionChanged;
                this.view.CurrentChanged -= this.OnViewCurrentChanged;
                this.view.CurrentChanging -= this.OnViewCurrentChanging;
                this.view.PropertyChanged -= this.OnViewPropertyChanged;
                this.view.PageChanged -= this.OnViewPageChanged;
            }

            this.view = newView;
            this.view.CollectionChanged += this.OnViewCollectionChanged;
            this.view.CurrentChanged += this.OnViewCurrentChanged;
            this.view.CurrentChanging += this.OnViewCurrentChanging;
            this.view.PropertyChanged += this.OnViewPropertyChanged;
            this.view.PageChanged += this.OnViewPageChanged;

            this.OnViewCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            this.OnViewPropertyChanged(this, new PropertyChangedEventArgs("CollectionView"));
        }

        private void OnViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnViewPageChanged(object sender, EventArgs e)
        {
            var handler = this.PageChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnViewCurrentChanged(object sender, EventArgs e)
        {
            var handler = this.CurrentChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnViewCurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            var handler = this.CurrentChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

    }

    /// <summary>How the children of an item are found in hierarchical data.</summary>
    public class HierarchyDescriptor
    {
        public HierarchyDescriptor(Func<object, IEnumerable> childrenSelector)
        {
            this.ChildrenSelector = childrenSelector;
        }

        public Func<object, IEnumerable> ChildrenSelector { get; private set; }
    }

    /// <summary>How the current item is kept when items change.</summary>
    public enum AdjustCurrencyCommandCause
    {
        EndEdit,
        Add,
        Remove,
    }

    /// <summary>The children of one item of a tree view.</summary>
    public class HierarchicalChildCollectionView : QueryableCollectionView
    {
        public HierarchicalChildCollectionView(IEnumerable children, Type itemType, object item, HierarchicalChildCollectionView parentView, HierarchicalCollectionView rootView, int level)
            : base(children ?? new object[0], itemType)
        {
            this.Item = item;
            this.ParentView = parentView;
            this.RootView = rootView;
            this.Level = level;
        }

        /// <summary>Gets the item whose children these are.</summary>
        public object Item { get; private set; }

        /// <summary>Gets the children view of the item's parent (null for a top item).</summary>
        public HierarchicalChildCollectionView ParentView { get; private set; }

        /// <summary>Gets the tree view the item belongs to.</summary>
        public HierarchicalCollectionView RootView { get; private set; }

        /// <summary>Gets the depth of the item (0 for a top item).</summary>
        public int Level { get; private set; }

        /// <summary>Gets a value indicating whether the item has no children.</summary>
        public bool IsLeaf
        {
            get { return this.Count == 0; }
        }
    }

    /// <summary>A tree of items shown as a flat list: each expanded item is followed by its (filtered, sorted) children.</summary>
    public class HierarchicalCollectionView : QueryableCollectionView
    {
        private readonly HashSet<object> expanded = new HashSet<object>();
        private readonly Dictionary<object, HierarchicalChildCollectionView> childViews = new Dictionary<object, HierarchicalChildCollectionView>();
        private readonly Dictionary<object, object> parents = new Dictionary<object, object>();
        private readonly RadObservableCollection<HierarchyDescriptor> hierarchyDescriptors = new RadObservableCollection<HierarchyDescriptor>();
        private readonly bool autoExpandItems;

        public HierarchicalCollectionView(IEnumerable source, bool autoLoadHierarchy, bool autoExpandItems, IEnumerable<HierarchyDescriptor> hierarchyDescriptors, Type itemType)
            : base(source, itemType)
        {
            this.autoExpandItems = autoExpandItems;
            this.AutoLoadHierarchy = autoLoadHierarchy;
            this.hierarchyDescriptors.AddRange(hierarchyDescriptors ?? Enumerable.Empty<HierarchyDescriptor>());
            this.hierarchyDescriptors.CollectionChanged += (s, e) => { this.childViews.Clear(); this.Refresh(); };
            if (autoExpandItems)
            {
                this.ExpandAll();
            }
            else
            {
                this.Refresh();
            }
        }

        public bool AutoLoadHierarchy { get; private set; }

        public RadObservableCollection<HierarchyDescriptor> HierarchyDescriptors
        {
            get { return this.hierarchyDescriptors; }
        }

        /// <summary>Gets the top items after filtering and sorting.</summary>
        public IEnumerable FilterAndSortQueryableSourceCollection
        {
            get { return this.SortItems(this.FilterItems(this.SourceCollection.Cast<object>())).ToList(); }
        }

        public bool IsItemExpanded(object item)
        {
            return item != null && this.expanded.Contains(item);
        }

        public void ExpandItem(object item)
        {
            if (item != null && this.expanded.Add(item))
            {
                this.Refresh();
            }
        }

        public void CollapseItem(object item)
        {
            if (item != null && this.expanded.Remove(item))
            {
                this.Refresh();
            }
        }

        public void ExpandAll()
        {
            var pending = new Stack<object>(this.SourceCollection.Cast<object>());
            while (pending.Count > 0)
            {
                var item = pending.Pop();
                if (item == null || !this.expanded.Add(item))
                {
                    continue;
                }

                foreach (var child in this.ChildrenOf(item))
                {
                    pending.Push(child);
                }
            }

            this.Refresh();
        }

        public void CollapseAll()
        {
            this.expanded.Clear();
            this.Refresh();
        }

        /// <summary>The view of an item's children (with the item's parent and depth).</summary>
        public HierarchicalChildCollectionView GetChildrenView(object item)
        {
            HierarchicalChildCollectionView childView;
            if (item == null)
            {
                return null;
            }

            if (!this.childViews.TryGetValue(item, out childView))
            {
                object parent;
                var parentView = this.parents.TryGetValue(item, out parent) && parent != null ? this.GetChildrenView(parent) : null;
                childView = new HierarchicalChildCollectionView(this.ChildrenOf(item), this.ItemType, item, parentView, this, parentView == null ? 0 : parentView.Level + 1);
                this.childViews[item] = childView;
            }

            return childView;
        }

        /// <summary>Shows the items again after their data changed (a drop moved them), keeping the current item.</summary>
        public void AdjustCurrencyForAdd(AdjustCurrencyCommandCause cause)
        {
            this.childViews.Clear();
            this.Refresh();
        }

        protected override List<object> BuildView()
        {
            var result = new List<object>();
            this.parents.Clear();
            this.AddVisible(result, base.BuildView(), null, 0);
            return result;
        }

        private void AddVisible(List<object> result, IEnumerable<object> items, object parent, int depth)
        {
            foreach (var item in items)
            {
                result.Add(item);
                if (item != null)
                {
                    this.parents[item] = parent;
                }

                if (depth < 64 && this.IsItemExpanded(item))
                {
                    this.AddVisible(result, this.SortItems(this.FilterItems(this.ChildrenOf(item).Cast<object>())), item, depth + 1);
                }
            }
        }

        private IEnumerable ChildrenOf(object item)
        {
            foreach (var descriptor in this.hierarchyDescriptors)
            {
                var children = descriptor.ChildrenSelector(item);
                if (children != null)
                {
                    return children;
                }
            }

            return new object[0];
        }
    }
}

namespace Telerik.Windows.Data
{
    /// <summary>Directions in which descriptors are kept in step with a source view.</summary>
    public enum SynchronizationMode
    {
        TwoWay,
        OneWayToSource,
        OneWay,
        None
    }
}
