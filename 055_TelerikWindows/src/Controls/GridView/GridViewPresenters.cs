/*
 * Hosts three parts of a grid: a row's cells, a row's details and the group panel.
 * DataCellsPresenter uses a GridViewCellsPanel as its items panel and passes column changes
 * (display index, visibility, collection edits) to it, then measures and arranges it again; until
 * the panel registers itself as ItemsHost, those changes are dropped. DetailsPresenter follows its
 * provider's PropertyChanged and builds, shows or collapses content from the provider's template,
 * calling the provider's loading, unloading and visibility callbacks. GridViewGroupPanel wraps
 * each group descriptor in a GridViewGroupPanelItem holding a GridViewGroupPanelCell, raises
 * loaded and unloading events for it, and turns a pointer position into an insertion index with a
 * visible mark.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Hosts the cells of a row: its items panel is the cells panel, which makes and lays out the
    /// cells of the row's columns.
    /// </summary>
    public class DataCellsPresenter : ItemsControl
    {
        /// <summary>
        /// One template shared by every presenter; each presenter still gets its own panel, since
        /// WPF builds a new panel from the template for each control.
        /// </summary>
        private static readonly ItemsPanelTemplate CellsPanelTemplate = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(GridViewCellsPanel)));

        private object item;

        static DataCellsPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataCellsPresenter), new FrameworkPropertyMetadata(typeof(DataCellsPresenter)));
        }

        public DataCellsPresenter()
        {
            this.ItemsPanel = CellsPanelTemplate;
            // The presenter is skipped by Tab navigation.
            this.IsTabStop = false;
        }

        /// <summary>
        /// Gets or sets the row whose cells are shown.
        /// </summary>
        internal GridViewRowItem RadRowItem { get; set; }

        /// <summary>
        /// Gets or sets the data item of the row; the cells are laid out again when it changes.
        /// </summary>
        public object Item
        {
            get
            {
                return this.item;
            }

            set
            {
                // object.Equals also handles null. Setting an equal item leaves the layout alone.
                if (!object.Equals(this.item, value))
                {
                    this.item = value;
                    this.InvalidatePanel();
                }
            }
        }

        /// <summary>
        /// Gets or sets the panel that hosts the cells (set by the panel itself).
        /// </summary>
        internal UIElement ItemsHost { get; set; }

        internal GridViewCellsPanel GridViewCellsPanel
        {
            // Null while no panel is registered or the host is another panel type; callers then do
            // nothing.
            get { return this.ItemsHost as GridViewCellsPanel; }
        }

        /// <summary>
        /// Hands a grid or column property change to the cells panel.
        /// </summary>
        internal void NotifyPropertyChanged(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            var panel = this.GridViewCellsPanel;
            if (panel == null)
            {
                return;
            }

            // Properties are matched by name only, so a property with this name on any owner is
            // routed here. A change takes at most one of the two branches. Either way the panel is
            // invalidated below, even for any other property.
            if (e.Property != null && e.Property.Name == "DisplayIndex" && e.OldValue is int && e.NewValue is int)
            {
                panel.OnColumnIndexChanged(e);
            }
            else if (e.Property != null && e.Property.Name == "IsVisible" && e.NewValue is bool)
            {
                panel.OnColumnIsVisibleChanged(e);
            }

            this.InvalidatePanel();
        }

        /// <summary>
        /// Hands a property change of the header cells to the cells panel.
        /// </summary>
        internal void NotifyCellsPropertyChanged(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            // Header cell changes go the same way as grid and column changes.
            this.NotifyPropertyChanged(d, propertyName, e, target);
        }

        internal void OnColumnsChanged(ObservableCollection<GridViewColumn> columns, NotifyCollectionChangedEventArgs e)
        {
            var panel = this.GridViewCellsPanel;
            if (panel != null)
            {
                panel.OnColumnChanged(e);
                this.InvalidatePanel();
            }
        }

        internal void ScrollCellIntoView(int index)
        {
            var panel = this.GridViewCellsPanel;
            if (panel != null)
            {
                // The index goes to the panel as given, with no range check here.
                panel.InternalBringIndexIntoView(index);
            }
        }

        /// <summary>
        /// Lays the cells out again after the row's item or properties changed.
        /// </summary>
        internal void SyncProperties()
        {
            this.InvalidatePanel();
        }

        private void InvalidatePanel()
        {
            // Uses ItemsHost rather than the typed panel, so any host panel is remeasured.
            var panel = this.ItemsHost;
            if (panel != null)
            {
                panel.InvalidateMeasure();
                panel.InvalidateArrange();
            }
        }
    }

    /// <summary>
    /// Shows a row's details from its details provider: template, data and visibility, with the
    /// provider's callbacks when the content loads, unloads and changes visibility.
    /// </summary>
    public class DetailsPresenter : ContentControl
    {
        /// <summary>
        /// Changing the provider moves the PropertyChanged subscription to the new one and rebuilds
        /// the content.
        /// </summary>
        public static readonly DependencyProperty DetailsProviderProperty = DependencyProperty.Register(
            "DetailsProvider", typeof(IDetailsProvider), typeof(DetailsPresenter), new PropertyMetadata(null, OnDetailsProviderChanged));

        static DetailsPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DetailsPresenter), new FrameworkPropertyMetadata(typeof(DetailsPresenter)));
        }

        public DetailsPresenter()
        {
            // Starts collapsed, and SetVisibility only acts on a real change. So hiding a
            // presenter that was never shown fires no visibility callback.
            this.Visibility = Visibility.Collapsed;
        }

        public IDetailsProvider DetailsProvider
        {
            get { return (IDetailsProvider)this.GetValue(DetailsProviderProperty); }
            set { this.SetValue(DetailsProviderProperty, value); }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new DetailsPresenterAutomationPeer(this);
        }

        private static void OnDetailsProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = (DetailsPresenter)d;
            var oldProvider = e.OldValue as IDetailsProvider;
            var newProvider = e.NewValue as IDetailsProvider;
            // Unhooking the old provider first leaves the presenter listening to one provider
            // only. Without this, the old provider would keep driving Update and would hold a
            // reference to this presenter through its event.
            if (oldProvider != null)
            {
                oldProvider.PropertyChanged -= presenter.OnProviderPropertyChanged;
            }

            if (newProvider != null)
            {
                newProvider.PropertyChanged += presenter.OnProviderPropertyChanged;
            }

            // Runs for a null provider too, so the old content is unloaded and the presenter
            // collapses.
            presenter.Update();
        }

        private void OnProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is ignored; any change reruns the whole Update.
            this.Update();
        }

        private void Update()
        {
            var provider = this.DetailsProvider;
            var content = this.Content as FrameworkElement;
            // Content shows only with a provider, a template and Visibility.Visible. Hidden counts
            // as not shown.
            bool show = provider != null && provider.Template != null && provider.Visibility == Visibility.Visible;
            if (!show)
            {
                // The unloading callback gets the old content before it is taken out, and only
                // when that content is a FrameworkElement.
                if (content != null && provider != null && provider.UnloadingContentCallback != null)
                {
                    provider.UnloadingContentCallback(content);
                }

                this.Content = null;
                this.SetVisibility(Visibility.Collapsed, provider);
                return;
            }

            // A new element is built when there is no content or when the provider's DataContext
            // is a different object (reference comparison).
            if (content == null || content.DataContext != provider.DataContext)
            {
                var element = provider.Template.LoadContent() as FrameworkElement;
                if (element != null)
                {
                    // DataContext is set before the loading callback runs, so the callback sees
                    // the bound data.
                    element.DataContext = provider.DataContext;
                    if (provider.LoadingContentCallback != null)
                    {
                        provider.LoadingContentCallback(element);
                    }
                }

                this.Content = element;
            }

            this.SetVisibility(Visibility.Visible, provider);
        }

        private void SetVisibility(Visibility visibility, IDetailsProvider provider)
        {
            // Callbacks fire only on a real transition; repeated Updates with the same state stay
            // silent.
            if (this.Visibility == visibility)
            {
                return;
            }

            this.Visibility = visibility;
            if (provider != null && provider.VisibilityChangedCallback != null)
            {
                // When hiding, Content was already cleared, so the callback receives null.
                provider.VisibilityChangedCallback(this.Content as FrameworkElement);
            }
        }
    }

    /// <summary>
    /// The container of one group descriptor in the group panel: it holds the group cell and the
    /// insertion marks shown while a column is dragged over the panel.
    /// </summary>
    public class GridViewGroupPanelItem : ContentControl
    {
        /// <summary>
        /// Mark drawn before this item. Collapsed by default.
        /// </summary>
        public static readonly DependencyProperty InsertionPointVisibilityProperty = DependencyProperty.Register(
            "InsertionPointVisibility", typeof(Visibility), typeof(GridViewGroupPanelItem), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Mark drawn after this item. The group panel shows it only on the last item, when the
        /// drop point lies past every item's middle.
        /// </summary>
        public static readonly DependencyProperty RightInsertionPointVisibilityProperty = DependencyProperty.Register(
            "RightInsertionPointVisibility", typeof(Visibility), typeof(GridViewGroupPanelItem), new PropertyMetadata(Visibility.Collapsed));

        static GridViewGroupPanelItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewGroupPanelItem), new FrameworkPropertyMetadata(typeof(GridViewGroupPanelItem)));
        }

        public GridViewGroupPanelItem()
        {
            this.IsTabStop = false;
        }

        /// <summary>
        /// Gets the group cell of the item.
        /// </summary>
        public GridViewGroupPanelCell Cell
        {
            // Null until the group panel puts a cell in the item, or if the content is anything
            // else.
            get { return this.Content as GridViewGroupPanelCell; }
        }

        public Visibility InsertionPointVisibility
        {
            get { return (Visibility)this.GetValue(InsertionPointVisibilityProperty); }
            set { this.SetValue(InsertionPointVisibilityProperty, value); }
        }

        public Visibility RightInsertionPointVisibility
        {
            get { return (Visibility)this.GetValue(RightInsertionPointVisibilityProperty); }
            set { this.SetValue(RightInsertionPointVisibilityProperty, value); }
        }
    }

    /// <summary>
    /// The panel above the grid that shows its group descriptors (as cells that sort, reorder and
    /// ungroup) and takes columns dropped on it to group by them.
    /// </summary>
    public class GridViewGroupPanel : ItemsControl
    {
        /// <summary>
        /// Raised from the container and bubbling, so handlers on the panel or its ancestors get
        /// each container as the source.
        /// </summary>
        public static readonly RoutedEvent GroupCellLoadedEvent = EventManager.RegisterRoutedEvent(
            "GroupCellLoaded", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(GridViewGroupPanel));

        public static readonly RoutedEvent GroupCellUnloadingEvent = EventManager.RegisterRoutedEvent(
            "GroupCellUnloading", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(GridViewGroupPanel));

        static GridViewGroupPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewGroupPanel), new FrameworkPropertyMetadata(typeof(GridViewGroupPanel)));
        }

        /// <summary>
        /// Gets the position at which a dropped column would be grouped.
        /// </summary>
        public int InsertionPointIndex { get; private set; }

        /// <summary>
        /// Shows the insertion mark nearest the point: before the first item whose middle lies right of it, else after the last.
        /// </summary>
        public void ToggleInsertionPointVisibility(Point position, GridViewGroupPanel panel)
        {
            // Every mark is hidden first, so at most one stays visible.
            this.HideInsertionPoints();
            // Count means "after the last item"; it is kept unless some item's middle lies right
            // of the point.
            int index = this.Items.Count;
            for (int i = 0; i < this.Items.Count; i++)
            {
                // Items with no realized container are skipped and can't be chosen.
                var container = this.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (container == null)
                {
                    continue;
                }

                // Left edges are taken relative to the given panel, or to this panel when it is
                // null; the position must use the same coordinates.
                var left = container.TranslatePoint(new Point(0, 0), panel ?? this).X;
                // Example: items at left 0 width 100 and left 100 width 80. At X=130, item 0's
                // middle is 50 (no match) and item 1's middle is 140, so index is 1 and item 1
                // shows its left mark. At X=150 no middle matches, so index is 2 and item 1 shows
                // its right mark.
                if (position.X < left + (container.ActualWidth / 2))
                {
                    index = i;
                    break;
                }
            }

            this.InsertionPointIndex = index;
            // With no items, index is 0 and no mark is shown.
            if (index < this.Items.Count)
            {
                this.SetInsertionPointVisibility(index, Visibility.Visible);
            }
            else if (this.Items.Count > 0)
            {
                this.SetRightInsertionPointVisibility(this.Items.Count - 1, Visibility.Visible);
            }
        }

        public void HideInsertionPoints()
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                this.SetInsertionPointVisibility(i, Visibility.Collapsed);
                this.SetRightInsertionPointVisibility(i, Visibility.Collapsed);
            }
        }

        public void SetInsertionPointVisibility(int index, Visibility visibility)
        {
            // ContainerFromIndex gives null for an out-of-range or unrealized index, so nothing is
            // set then.
            var container = this.ItemContainerGenerator.ContainerFromIndex(index) as GridViewGroupPanelItem;
            if (container != null)
            {
                container.InsertionPointVisibility = visibility;
            }
        }

        public void SetRightInsertionPointVisibility(int index, Visibility visibility)
        {
            var container = this.ItemContainerGenerator.ContainerFromIndex(index) as GridViewGroupPanelItem;
            if (container != null)
            {
                container.RightInsertionPointVisibility = visibility;
            }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that already are GridViewGroupPanelItem serve as their own containers.
            return item is GridViewGroupPanelItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewGroupPanelItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The base call runs first; for a ContentControl it may set Content to the item, and
            // that is replaced by the cell below.
            base.PrepareContainerForItemOverride(element, item);
            var container = element as GridViewGroupPanelItem;
            var descriptor = item as IGroupDescriptor;
            if (container == null)
            {
                return;
            }

            // The cell's DataContext is always the item. It shows the descriptor's DisplayContent,
            // or the item itself when the item is not a descriptor.
            var cell = new GridViewGroupPanelCell { DataContext = item, Content = descriptor != null ? descriptor.DisplayContent : item };
            if (descriptor != null)
            {
                // The sort direction is copied once, when the container is prepared.
                cell.SortDirection = descriptor.SortDirection;
            }

            container.Content = cell;
            // Raised after Content is set, so handlers can reach the cell through Cell.
            container.RaiseEvent(new RadRoutedEventArgs(GroupCellLoadedEvent, container));
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var container = element as GridViewGroupPanelItem;
            if (container != null)
            {
                // Raised before the content is cleared, so handlers can still reach the cell.
                container.RaiseEvent(new RadRoutedEventArgs(GroupCellUnloadingEvent, container));
                container.Content = null;
            }

            base.ClearContainerForItemOverride(element, item);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GridViewGroupPanelAutomationPeer(this);
        }
    }
}
