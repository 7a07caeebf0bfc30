/*
 * Shows items from an items source, tracks the current item and keeps a selection. DataControl
 * feeds its one DataItemCollection from ItemsSource, through TransformItemsSource and
 * ChangeItemsSource. The selection itself lives in SelectedItems: SelectedItem is kept in step
 * with it through the syncingSelection guard. Every change to SelectedItems tells the containers
 * through SetIsSelected and raises the routed SelectionChanged event. ItemSelectionHandler,
 * created at EndInit, applies the selection mode's rules by editing that same collection, so its
 * changes follow the same path. RadRowItem is the row container, and it turns IsSelected and
 * IsCurrent into visual states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The base of the data controls: items from an items source (through a collection view), the
    /// current item, the selected items and the table definition of hierarchical data.
    /// </summary>
    public abstract class DataControl : Control, Telerik.Windows.Data.Selection.ISelectorInternal, INotifyPropertyChanged
    {
        /// <summary>
        /// A new value goes to OnItemsSourceChanged and then ChangeItemsSource, which points the
        /// existing Items collection at the new source rather than replacing Items.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(object), typeof(DataControl), new PropertyMetadata(null, OnItemsSourcePropertyChanged));

        /// <summary>
        /// Binds two-way by default. Its callback rewrites SelectedItems to match, unless the value
        /// was itself written from SelectedItems.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(DataControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemPropertyChanged));

        /// <summary>
        /// Binds two-way by default. Its callback unmarks the old item's container and marks the
        /// new one through SetIsCurrent.
        /// </summary>
        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(
            "CurrentItem", typeof(object), typeof(DataControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentItemPropertyChanged));

        /// <summary>
        /// Defaults to true. The callback only passes the old and new values to
        /// OnCanUserSelectChanged, which is empty in this class.
        /// </summary>
        public static readonly DependencyProperty CanUserSelectProperty = DependencyProperty.Register(
            "CanUserSelect", typeof(bool), typeof(DataControl), new PropertyMetadata(true, OnCanUserSelectPropertyChanged));

        /// <summary>
        /// Bubbles, so ancestors of the control can handle its selection changes too.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(EventHandler<SelectionChangeEventArgs>), typeof(DataControl));

        /// <summary>
        /// Created once in the constructor and never reassigned. A change of ItemsSource only
        /// changes what this collection shows.
        /// </summary>
        private readonly DataItemCollection items;
        /// <summary>
        /// The selection itself. SelectedItem mirrors one of its entries, and ItemSelectionHandler
        /// edits it directly.
        /// </summary>
        private readonly ObservableCollection<object> selectedItems = new ObservableCollection<object>();
        private TableDefinition tableDefinition;
        /// <summary>
        /// Set while one selection callback writes the other side (SelectedItem or SelectedItems),
        /// so that write does not sync back again.
        /// </summary>
        private bool syncingSelection;

        protected DataControl()
        {
            this.items = new DataItemCollection();
            // Subscribed before any source is set, so every later change to Items reaches the
            // virtual OnItemsCollectionChanged, which prunes the selection.
            this.items.CollectionChanged += (s, e) => this.OnItemsCollectionChanged(s, e);
            // Every edit of SelectedItems, whether from outside code or from ItemSelectionHandler,
            // goes through OnSelectedItemsCollectionChanged.
            this.selectedItems.CollectionChanged += this.OnSelectedItemsCollectionChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs when items are selected or unselected.
        /// </summary>
        public event EventHandler<SelectionChangeEventArgs> SelectionChanged
        {
            // Handlers are stored as routed event handlers on the element and are called from
            // RaiseSelectionChangedEvent.
            add { this.AddHandler(SelectionChangedEvent, value); }
            remove { this.RemoveHandler(SelectionChangedEvent, value); }
        }

        public object ItemsSource
        {
            get { return this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Gets the items shown (a view over the items source).
        /// </summary>
        public DataItemCollection Items
        {
            get { return this.items; }
        }

        public object SelectedItem
        {
            get { return this.GetValue(SelectedItemProperty); }
            set { this.SetValue(SelectedItemProperty, value); }
        }

        public ObservableCollection<object> SelectedItems
        {
            get { return this.selectedItems; }
        }

        public object CurrentItem
        {
            get { return this.GetValue(CurrentItemProperty); }
            set { this.SetValue(CurrentItemProperty, value); }
        }

        public bool CanUserSelect
        {
            get { return (bool)this.GetValue(CanUserSelectProperty); }
            set { this.SetValue(CanUserSelectProperty, value); }
        }

        /// <summary>
        /// The descriptor collections belong to Items. The control only forwards them.
        /// </summary>
        public FilterDescriptorCollection FilterDescriptors
        {
            get { return this.Items.FilterDescriptors; }
        }

        public SortDescriptorCollection SortDescriptors
        {
            get { return this.Items.SortDescriptors; }
        }

        public GroupDescriptorCollection GroupDescriptors
        {
            get { return this.Items.GroupDescriptors; }
        }

        /// <summary>
        /// Gets the definition of the table the control shows (created on first use).
        /// </summary>
        public TableDefinition TableDefinition
        {
            get
            {
                // Made on first read rather than in the constructor, so the virtual
                // CreateTableDefinition runs on a fully constructed object. The child definitions
                // handler is attached once, together with the definition.
                if (this.tableDefinition == null)
                {
                    this.tableDefinition = this.CreateTableDefinition();
                    this.tableDefinition.ChildTableDefinitions.CollectionChanged += (s, e) => this.OnChildTableDefinitionsCollectionChanged(s, e);
                }

                return this.tableDefinition;
            }
        }

        /// <summary>
        /// Gets the definitions of the child tables of hierarchical data.
        /// </summary>
        public TableDefinitionCollection ChildTableDefinitions
        {
            // Reading this forces the table definition to be created.
            get { return this.TableDefinition.ChildTableDefinitions; }
        }

        /// <summary>
        /// Gets the selection of items.
        /// </summary>
        internal ItemSelectionHandler ItemSelection { get; set; }

        /// <summary>
        /// Gets a value indicating whether the control keeps a selection of its own.
        /// </summary>
        protected virtual bool ShouldHandleSelection
        {
            // A derived control returning false gets no ItemSelectionHandler from
            // InitializeSelection.
            get { return true; }
        }

        public override void EndInit()
        {
            base.EndInit();
            // Runs after base.EndInit, so properties set during initialization are in place when
            // InitializeSelection asks ShouldHandleSelection.
            this.InitializeSelection();
        }

        protected internal virtual TableDefinition CreateTableDefinition()
        {
            return new TableDefinition();
        }

        internal virtual void OnChildTableDefinitionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// The items source as the items collection shows it.
        /// </summary>
        internal virtual IEnumerable TransformItemsSource(object itemsSource)
        {
            // A source that is not enumerable becomes null, which ChangeItemsSource treats as no
            // source.
            return itemsSource as IEnumerable;
        }

        /// <summary>
        /// Shows the current items source.
        /// </summary>
        internal virtual void ChangeItemsSource()
        {
            // For example, ItemsSource = 42 transforms to null and clears the source of Items,
            // while a List is passed to SetItemsSource.
            var source = this.TransformItemsSource(this.ItemsSource);
            if (source == null)
            {
                this.Items.ClearItemsSource();
            }
            else
            {
                this.Items.SetItemsSource(source);
            }
        }

        /// <summary>
        /// The data item shown by a row container.
        /// </summary>
        internal virtual object GetItemAssotiatedWithContainer(RadRowItem container)
        {
            // A null container gives null rather than throwing.
            return container != null ? container.Item : null;
        }

        protected virtual void OnItemsSourceChanged(object oldValue, object newValue)
        {
            this.ChangeItemsSource();
        }

        protected virtual void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // On Reset or Remove, any selected items no longer in Items are removed one by one,
            // and each removal raises SelectionChanged. ToList takes a copy first, because the
            // loop edits SelectedItems.
            if (e.Action == NotifyCollectionChangedAction.Reset || e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var item in this.SelectedItems.Where(i => !this.Items.Contains(i)).ToList())
                {
                    this.SelectedItems.Remove(item);
                }
            }
        }

        protected virtual void OnSelectedItemChanged(object oldItem, object newItem)
        {
        }

        protected virtual void OnCurrentItemChanged()
        {
        }

        protected virtual void OnCanUserSelectChanged(bool oldValue, bool newValue)
        {
        }

        /// <summary>
        /// Creates the selection of items, when the control keeps one.
        /// </summary>
        protected virtual void InitializeSelection()
        {
            // The guard keeps an existing handler, so a repeated EndInit or a handler assigned
            // earlier is not replaced.
            if (this.ItemSelection == null && this.ShouldHandleSelection)
            {
                // The handler edits this control's SelectedItems, so its changes reach the
                // containers and the event like any other edit.
                this.ItemSelection = new ItemSelectionHandler(this.Items, this, false);
            }
        }

        /// <summary>
        /// Shows the selection state of the item's container.
        /// </summary>
        protected virtual void SetIsSelected(object item, bool isSelected)
        {
        }

        /// <summary>
        /// Shows the current state of the item's container.
        /// </summary>
        protected virtual void SetIsCurrent(object item, bool isCurrent)
        {
        }

        protected virtual void RaiseSelectionChangedEvent(SelectionChangeEventArgs args)
        {
            // Setting the routed event here lets callers build the arguments without it.
            args.RoutedEvent = SelectionChangedEvent;
            this.RaiseEvent(args);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The style key of the control for the theme of the given element (or its own).
        /// </summary>
        internal object GetDefaultStyleKey(DependencyObject themeSource)
        {
            // The theme is looked up in order: the given element's theme, then this control's,
            // then the application theme.
            var theme = (themeSource != null ? StyleManager.GetTheme(themeSource) : null) ?? StyleManager.GetTheme(this) ?? StyleManager.ApplicationTheme;
            return ThemeResourceKey.GetDefaultStyleKey(theme, this.GetType());
        }

        /// <summary>
        /// Sets a read-only property through its key, or a normal one directly.
        /// </summary>
        protected void UpdateValue(DependencyProperty property, DependencyPropertyKey key, object value)
        {
            // A read-only dependency property has to be set through its key, because SetValue with
            // the plain property throws for it.
            if (key != null)
            {
                this.SetValue(key, value);
            }
            else
            {
                this.SetValue(property, value);
            }
        }

        private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataControl)d).OnItemsSourceChanged(e.OldValue, e.NewValue);
        }

        private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DataControl)d;
            // Skipped when OnSelectedItemsCollectionChanged wrote SelectedItem itself, so the
            // selection is not rewritten from its own mirror.
            if (!control.syncingSelection)
            {
                control.syncingSelection = true;
                try
                {
                    if (e.NewValue == null)
                    {
                        // Setting SelectedItem to null clears the whole selection.
                        control.SelectedItems.Clear();
                    }
                    else if (!control.SelectedItems.Contains(e.NewValue))
                    {
                        // For example, with {A, B} selected, setting C leaves {C}. Setting B
                        // instead leaves {A, B} as it is, because B is already selected.
                        control.SelectedItems.Clear();
                        control.SelectedItems.Add(e.NewValue);
                    }
                }
                finally
                {
                    // Reset in finally, so an exception from a selection handler cannot leave
                    // syncing blocked.
                    control.syncingSelection = false;
                }
            }

            // Called whether or not the change came from syncing.
            control.OnSelectedItemChanged(e.OldValue, e.NewValue);
        }

        private static void OnCurrentItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DataControl)d;
            // Null items are skipped, so SetIsCurrent is only called with items.
            if (e.OldValue != null)
            {
                control.SetIsCurrent(e.OldValue, false);
            }

            if (e.NewValue != null)
            {
                control.SetIsCurrent(e.NewValue, true);
            }

            control.OnCurrentItemChanged();
        }

        private static void OnCanUserSelectPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataControl)d).OnCanUserSelectChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Both lists are copies. A Reset, such as from Clear, carries neither NewItems nor
            // OldItems, so both lists stay empty.
            var added = e.NewItems != null ? e.NewItems.Cast<object>().ToList() : new List<object>();
            var removed = e.OldItems != null ? e.OldItems.Cast<object>().ToList() : new List<object>();
            // Removed items are unmarked before added ones are marked.
            foreach (var item in removed)
            {
                this.SetIsSelected(item, false);
            }

            foreach (var item in added)
            {
                this.SetIsSelected(item, true);
            }

            // Skipped when the change came from the SelectedItem callback, which already set
            // SelectedItem.
            if (!this.syncingSelection)
            {
                this.syncingSelection = true;
                try
                {
                    // SelectedItem only moves when it is null or no longer selected. For example,
                    // with {A} and SelectedItem A, adding B keeps A. Removing A then gives B, and
                    // clearing gives null.
                    if (this.SelectedItem == null || !this.SelectedItems.Contains(this.SelectedItem))
                    {
                        this.SelectedItem = this.SelectedItems.FirstOrDefault();
                    }
                }
                finally
                {
                    this.syncingSelection = false;
                }
            }

            // A Reset still raises the event even though both lists are empty, so a Clear is
            // reported.
            if (added.Count > 0 || removed.Count > 0 || e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.RaiseSelectionChangedEvent(new SelectionChangeEventArgs(added, removed));
            }
        }
    }

    /// <summary>
    /// The selection of items of a data control by the rules of its selection mode: one item, any
    /// items, or ranges from an anchor.
    /// </summary>
    internal class ItemSelectionHandler
    {
        private readonly DataItemCollection items;
        private readonly DataControl owner;

        public ItemSelectionHandler(DataItemCollection items, DataControl owner, bool isSelectionSynchronized)
        {
            this.items = items;
            this.owner = owner;
            // Starts in Single mode until the owner sets another mode.
            this.SelectionMode = SelectionMode.Single;
        }

        public SelectionMode SelectionMode { get; set; }

        /// <summary>
        /// Gets the item that ranges start from.
        /// </summary>
        public object SelectionAnchor { get; set; }

        public bool GetIsItemSelected(object item)
        {
            // The handler keeps no list of its own. Selection state is always read from the
            // owner's SelectedItems.
            return this.owner.SelectedItems.Contains(item);
        }

        /// <summary>
        /// Makes the item the only selected one (and the anchor).
        /// </summary>
        public void SelectJustOneItem(object item)
        {
            // The other items are removed first, and the item itself is kept if already selected,
            // so it is not removed and added again. For example, {A, B, C} with B gives {B}. A
            // null item clears everything and also clears the anchor.
            var selected = this.owner.SelectedItems;
            foreach (var other in selected.Where(i => !object.Equals(i, item)).ToList())
            {
                selected.Remove(other);
            }

            if (item != null && !selected.Contains(item))
            {
                selected.Add(item);
            }

            this.SelectionAnchor = item;
        }

        public void Select(object item)
        {
            // Single mode replaces the selection. Other modes add the item if it is not yet
            // selected.
            if (this.SelectionMode == SelectionMode.Single)
            {
                this.SelectJustOneItem(item);
            }
            else if (item != null && !this.owner.SelectedItems.Contains(item))
            {
                this.owner.SelectedItems.Add(item);
            }
        }

        public void Unselect(object item)
        {
            // Removing an item that is not selected changes nothing and raises no event.
            this.owner.SelectedItems.Remove(item);
        }

        /// <summary>
        /// Selects the item if it is not selected, else unselects it.
        /// </summary>
        public void Toggle(object item)
        {
            if (this.GetIsItemSelected(item))
            {
                this.Unselect(item);
            }
            else
            {
                this.Select(item);
            }

            // The anchor moves to the item even when the toggle unselected it.
            this.SelectionAnchor = item;
        }

        /// <summary>
        /// Selects the items from the anchor to the item (in view order), in place of the selection
        /// unless extend is set.
        /// </summary>
        public void SelectRange(object item, bool extend)
        {
            // If the anchor or the item is missing from the view, or the mode is Single, this
            // falls back to SelectJustOneItem, which also moves the anchor. Otherwise the anchor
            // stays put, so repeated range picks pivot on the same item.
            int from = this.SelectionAnchor != null ? this.items.IndexOf(this.SelectionAnchor) : -1;
            int to = this.items.IndexOf(item);
            if (from < 0 || to < 0 || this.SelectionMode == SelectionMode.Single)
            {
                this.SelectJustOneItem(item);
                return;
            }

            var range = new List<object>();
            // For example, with items [A, B, C, D, E] and anchor B, picking D gives B, C, D, and
            // so does anchor D with B picked.
            for (int i = Math.Min(from, to); i <= Math.Max(from, to); i++)
            {
                range.Add(this.items[i]);
            }

            var selected = this.owner.SelectedItems;
            if (!extend)
            {
                // Without extend, items outside the range are removed before the range is added.
                // Items of the range that are already selected stay.
                foreach (var other in selected.Except(range).ToList())
                {
                    selected.Remove(other);
                }
            }

            foreach (var rangeItem in range)
            {
                if (!selected.Contains(rangeItem))
                {
                    selected.Add(rangeItem);
                }
            }
        }

        public void SelectAll()
        {
            // Single mode ignores SelectAll.
            if (this.SelectionMode == SelectionMode.Single)
            {
                return;
            }

            // Each missing item is added separately, so SelectionChanged fires once for each newly
            // selected item.
            foreach (var item in this.items.Cast<object>().ToList())
            {
                if (!this.owner.SelectedItems.Contains(item))
                {
                    this.owner.SelectedItems.Add(item);
                }
            }
        }

        public void UnselectAll()
        {
            // Clear raises a Reset, so SelectionChanged fires with both lists empty and
            // SetIsSelected is not called for the cleared items.
            this.owner.SelectedItems.Clear();
        }
    }

    /// <summary>
    /// A row container of a data control: it shows one item, and can be selected and current.
    /// </summary>
    public abstract class RadRowItem : Control
    {
        /// <summary>
        /// A change is forwarded to OnItemChanged, which does nothing here.
        /// </summary>
        public static readonly DependencyProperty ItemProperty = DependencyProperty.Register(
            "Item", typeof(object), typeof(RadRowItem), new PropertyMetadata(null, OnItemPropertyChanged));

        /// <summary>
        /// IsSelected and IsCurrent share one callback, which refreshes both visual state groups.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(RadRowItem), new PropertyMetadata(false, OnSelectionPropertyChanged));

        public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register(
            "IsCurrent", typeof(bool), typeof(RadRowItem), new PropertyMetadata(false, OnSelectionPropertyChanged));

        /// <summary>
        /// A change also re-runs ChangeVisualState, with transitions.
        /// </summary>
        public static readonly DependencyProperty IsAlternatingProperty = DependencyProperty.Register(
            "IsAlternating", typeof(bool), typeof(RadRowItem), new PropertyMetadata(false, OnIsAlternatingPropertyChanged));

        public static readonly DependencyProperty RowIndicatorVisibilityProperty = DependencyProperty.Register(
            "RowIndicatorVisibility", typeof(Visibility), typeof(RadRowItem), new PropertyMetadata(Visibility.Visible));

        public object Item
        {
            get { return this.GetValue(ItemProperty); }
            set { this.SetValue(ItemProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)this.GetValue(IsSelectedProperty); }
            set { this.SetValue(IsSelectedProperty, value); }
        }

        public bool IsCurrent
        {
            get { return (bool)this.GetValue(IsCurrentProperty); }
            set { this.SetValue(IsCurrentProperty, value); }
        }

        public bool IsAlternating
        {
            get { return (bool)this.GetValue(IsAlternatingProperty); }
            set { this.SetValue(IsAlternatingProperty, value); }
        }

        public Visibility RowIndicatorVisibility
        {
            get { return (Visibility)this.GetValue(RowIndicatorVisibilityProperty); }
            set { this.SetValue(RowIndicatorVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets what the row does with its edit when it loses the focus.
        /// </summary>
        public virtual ActionOnLostFocus ActionOnLostFocus
        {
            // Does nothing by default. Rows that edit override this.
            get { return ActionOnLostFocus.None; }
        }

        /// <summary>
        /// Creates an indent item (for hierarchy and group levels).
        /// </summary>
        public virtual ContentControl CreateIndentItem()
        {
            return new ContentControl();
        }

        /// <summary>
        /// The control whose selection the row shows.
        /// </summary>
        internal virtual Telerik.Windows.Data.Selection.ISelectorInternal GetSelector()
        {
            // Looked up through ParentOfType<DataControl> on each call, not cached.
            return this.ParentOfType<DataControl>();
        }

        /// <summary>
        /// Gets a value indicating whether the row can be selected.
        /// </summary>
        protected internal virtual bool IsSelectable()
        {
            return true;
        }

        internal virtual void ChangeVisualState(bool useTransitions)
        {
            // Sets two separate state groups, Selected/Unselected and Current/NotCurrent. Both are
            // set every time, whichever property changed.
            VisualStateManager.GoToState(this, this.IsSelected ? "Selected" : "Unselected", useTransitions);
            VisualStateManager.GoToState(this, this.IsCurrent ? "Current" : "NotCurrent", useTransitions);
        }

        /// <summary>
        /// Called when the cells of the row were made.
        /// </summary>
        internal virtual void RowItemsCreated()
        {
        }

        /// <summary>
        /// Drops the row's own selection state (when asked), so a reused row starts unselected.
        /// </summary>
        internal void ClearIsSelectedProperty(bool clear = true)
        {
            if (clear)
            {
                // ClearValue drops the local value, so IsSelected falls back to its default false
                // unless a style or binding supplies a value.
                this.ClearValue(IsSelectedProperty);
            }
        }

        internal void ClearIsCurrentProperty(bool clear = true)
        {
            if (clear)
            {
                this.ClearValue(IsCurrentProperty);
            }
        }

        protected virtual void OnItemChanged(object oldItem, object newItem)
        {
        }

        protected virtual void OnIsAlternatingChanged(bool oldValue, bool newValue)
        {
            this.ChangeVisualState(true);
        }

        protected virtual void SelectionPropertyChanged(object sender, DependencyPropertyChangedEventArgs rowSelectionArgs)
        {
            // The sender is the row itself, as passed by OnSelectionPropertyChanged.
            this.ChangeVisualState(true);
        }

        private static void OnItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadRowItem)d).OnItemChanged(e.OldValue, e.NewValue);
        }

        private static void OnSelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadRowItem)d).SelectionPropertyChanged(d, e);
        }

        private static void OnIsAlternatingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadRowItem)d).OnIsAlternatingChanged((bool)e.OldValue, (bool)e.NewValue);
        }
    }
}
