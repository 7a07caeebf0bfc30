/*
 * Displays one group of a grouped grid. It shows a header and an optional footer for the IGroup
 * taken from its DataContext, and, only while expanded, hosts that group's items (data rows or
 * nested group rows) in a virtualizing panel. PrepareItemContainer sets up the row in a fixed
 * order: it restores the expand state from the parent control's item storage or AutoExpandGroups,
 * derives Level from the generator, fills the GroupViewModel, picks a header template and assigns
 * ItemsSource. When ParentDataControl is set, creating and clearing containers is handed to it.
 * The parent can veto a change of IsExpanded; the change handler then writes the old value back
 * with handlers suspended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using Telerik.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.GridView.Helpers;
using Telerik.Windows.Data;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.GridView
{
    ///<summary>
    /// Represents a <see cref="GridViewDataControl"/> row that contains group information in a grouped scenario.
    ///</summary>
    [TemplateVisualState(Name = "Collapsed", GroupName = "ExpandStateGroup")]
    [TemplateVisualState(Name = "Expanded", GroupName = "ExpandStateGroup")]
    public class GridViewGroupRow : BaseItemsControl, IGroupRow, GridViewVirtualizingPanel.IProvideStackingSize, ILayoutObserver, IScrollContentElement
    {
        #region Dependency Properties

        /// <summary>
        /// Level can only change through this key, so outside code can read it but only the private
        /// setter, used in PrepareItemContainer, can write it.
        /// </summary>
        private static readonly DependencyPropertyKey LevelPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "Level",
            typeof(int),
            typeof(GridViewGroupRow),
            new PropertyMetadata(0));

        private static readonly DependencyPropertyKey AggregateResultsPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
           "AggregateResults",
           typeof(AggregateResultCollection),
           typeof(GridViewGroupRow),
           new PropertyMetadata(null));

        /// <summary>
        /// The Dependency property underlying the AggregateResults.
        /// </summary>
        public static readonly DependencyProperty AggregateResultsProperty = AggregateResultsPropertyKey.DependencyProperty;

        /// <summary>
        /// The Dependency property underlying the Level.
        /// </summary>
        public static readonly DependencyProperty LevelProperty = LevelPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets or sets the group view model.
        /// </summary>
        public GroupViewModel GroupViewModel
        {
            get
            {
                return (GroupViewModel)GetValue(GroupViewModelProperty);
            }
            set
            {
                this.SetValue(GroupViewModelProperty, value);
            }
        }

        /// <summary>
        /// GroupViewModel Dependency Property.
        /// </summary>
        public static readonly DependencyProperty GroupViewModelProperty =
            DependencyProperty.Register("GroupViewModel", typeof(GroupViewModel), typeof(GridViewGroupRow), new PropertyMetadata(null));

        /// <summary>
        /// Nothing happens while GroupViewModel is null; otherwise AggregateResults and the footer
        /// row's Item both receive the view model's collection.
        /// </summary>
        private void UpdateAggregateResults()
        {
            if (this.GroupViewModel != null)
            {
                this.AggregateResults = this.GroupViewModel.AggregateResults;

                if (this.groupFooterRow != null)
                {
                    this.groupFooterRow.Item = this.GroupViewModel.AggregateResults;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether header group aggregates should be displayed.
        /// </summary>
        public bool ShowHeaderAggregates
        {
            get
            {
                return (bool)this.GetValue(ShowHeaderAggregatesProperty);
            }
            set
            {
                this.SetValue(ShowHeaderAggregatesProperty, value);
            }
        }

        /// <summary>
        /// ShowHeaderAggregates Dependency Property.
        /// </summary>
        public static readonly DependencyProperty ShowHeaderAggregatesProperty =
            DependencyProperty.Register("ShowHeaderAggregates", typeof(bool), typeof(GridViewGroupRow), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets the group header template.
        /// </summary>
        /// <value>
        /// The group header template.
        /// </value>
        public DataTemplate GroupHeaderTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(GroupHeaderTemplateProperty);
            }
            set
            {
                this.SetValue(GroupHeaderTemplateProperty, value);
            }
        }

        /// <summary>
        /// GroupHeaderTemplate Dependency Property.
        /// </summary>
        public static readonly DependencyProperty GroupHeaderTemplateProperty =
            DependencyProperty.Register("GroupHeaderTemplate", typeof(DataTemplate), typeof(GridViewGroupRow),
            new PropertyMetadata(GridViewDataControl.FixMemoryLeakOnDataTemplateChanged));

        /// <summary>
        /// Gets or sets the value indicating if the contents of the group are currently visible to the user. This is a dependency property.
        /// </summary>
        /// <value><c>true</c> if this instance is the expanded group row; otherwise, <c>false</c>.</value>
        public bool IsExpanded
        {
            get
            {
                return (bool)this.GetValue(IsExpandedProperty);
            }
            set
            {
                this.SetValue(IsExpandedProperty, value);
            }
        }

        /// <summary>
        /// Identifies the IsExpanded dependency property.
        /// </summary>
        /// <value>The is expanded property.</value>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(GridViewGroupRow), new PropertyMetadata(false, OnIsExpandedChanged));

        /// <summary>
        /// Gets the level.
        /// </summary>
        /// <value>The level.</value>
        public int Level
        {
            get
            {
                return (int)this.GetValue(LevelProperty);
            }
            private set
            {
                this.SetValue(LevelPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the aggregate results.
        /// </summary>
        public AggregateResultCollection AggregateResults
        {
            get
            {
                return (AggregateResultCollection)this.GetValue(AggregateResultsProperty);
            }
            private set
            {
                this.SetValue(AggregateResultsPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets or sets the header content.
        /// </summary>
        /// <value>The header.</value>
        public object Header
        {
            get
            {
                return this.GetValue(HeaderProperty);
            }
            set
            {
                this.SetValue(HeaderProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Header dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(GridViewGroupRow), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets the height of the header.
        /// </summary>
        /// <value>The height of the header.</value>
        public double HeaderHeight
        {
            get
            {
                if (this.headerPresenter != null)
                {
                    return this.headerPresenter.ActualHeight;
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets or sets the indent background.
        /// </summary>
        /// <value>The indent background.</value>
        public Brush IndentBackground
        {
            get
            {
                return (Brush)this.GetValue(IndentBackgroundProperty);
            }
            set
            {
                this.SetValue(IndentBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Identifies the IndentBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty IndentBackgroundProperty =
            DependencyProperty.Register("IndentBackground", typeof(Brush), typeof(GridViewGroupRow), null);

        #endregion

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewGroupRow"/> class.
        /// </summary>
        public GridViewGroupRow()
        {
            // The group row is not a tab stop, so keyboard focus moves past it.
            this.IsTabStop = false;
            // The binding path runs through the GroupViewModel dependency property on this same
            // control, so assigning a new view model makes Header take that model's Header.
            this.SetBinding(HeaderProperty, new Binding("GroupViewModel.Header") { Source = this });
        }
        #endregion

        #region Properties

        /// <summary>
        /// Most steps below skip their work, or fall back to base behaviour, while this is null.
        /// </summary>
        internal GridViewDataControl ParentDataControl { get; set; }
        /// <summary>
        /// Holds the Group's hash code and serves as the key for per-group values in the parent's
        /// ItemStorage.
        /// </summary>
        internal int GroupUniqueKey { get; set; }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The style key is derived with ParentDataControl as input, so it uses whichever
            // parent is assigned when initialization runs.
            this.DefaultStyleKey = this.GetDefaultStyleKey(this.ParentDataControl);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Template parts looked up with "as" casts stay null when the template lacks them, and
            // later code checks them before use.
            this.ItemsHost = this.GetTemplateChild("PART_GridViewVirtualizingPanel") as Panel;

            this.headerPresenter = this.GetTemplateChild("ToggleButtonBorder") as FrameworkElement;

            // A new template replaces the footer, so the old footer's bindings, hierarchy flag and
            // grid reference are cleared first and it stops following the parent control.
            if (this.groupFooterRow != null)
            {
                this.groupFooterRow.ClearValue(GridViewGroupFooterRow.VisibilityProperty);
                this.groupFooterRow.ClearValue(GridViewRowItem.IndentLevelProperty);
                this.groupFooterRow.HasHierarchy = false;
                this.groupFooterRow.GridViewDataControl = null;
            }

            this.groupFooterRow = this.GetTemplateChild("Footer") as GridViewGroupFooterRow;

            if (this.ParentDataControl != null)
            {
                // Choosing the template and finding the group's column both depend on the parent,
                // so these steps run only when it is set.
                UpdateGroupHeaderTemplate();

                this.UpdateGroupViewModelAndAggregatesResults();

                if (this.groupFooterRow != null)
                {
                    this.groupFooterRow.GridViewDataControl = this.ParentDataControl;
                    this.UpdateHierarchyState();

                    // The footer is visible only while the parent's ShowGroupFooters is true. Its
                    // indent equals the number of group descriptors: with two descriptors it is
                    // indented two levels.
                    this.groupFooterRow.SetBinding(GridViewGroupFooterRow.VisibilityProperty, new Binding("ShowGroupFooters") { Source = this.ParentDataControl, Converter = new BooleanToVisibilityConverter() });
                    this.groupFooterRow.SetBinding(GridViewRowItem.IndentLevelProperty, new Binding("GroupDescriptors.Count") { Source = this.ParentDataControl });
                }

                this.SetBinding(GridViewGroupRow.RowIndicatorVisibilityProperty, new Binding("RowIndicatorVisibility") { Source = ParentDataControl });
            }

            // The visual state is set without transitions, so a freshly templated row shows its
            // expand state at once.
            this.ChangeVisualState();
        }

        /// <summary>
        /// Picks the header template in priority order: the column's GroupHeaderTemplate, then the
        /// result of the column's selector, then the parent's GroupHeaderTemplate.
        /// </summary>
        private void UpdateGroupHeaderTemplate()
        {
            if (ParentDataControl == null)
            {
                return;
            }

            DataTemplate template = ParentDataControl.GroupHeaderTemplate;

            if (this.GroupViewModel != null && this.GroupViewModel.Column != null)
            {
                if (this.GroupViewModel.Column.GroupHeaderTemplate != null)
                {
                    template = this.GroupViewModel.Column.GroupHeaderTemplate;
                }
                else if (this.GroupViewModel.Column.GroupHeaderTemplateSelector != null)
                {
                    template = this.GroupViewModel.Column.GroupHeaderTemplateSelector.SelectTemplate(this.GroupViewModel, this);
                }
            }

            // The local value is cleared before the new template is assigned. When every source
            // yields null, the property falls back to its default or style value and does not keep
            // a stale template.
            this.ClearValue(GroupHeaderTemplateProperty);
            if (template != null)
            {
                this.GroupHeaderTemplate = template;
            }
        }

        /// <summary>
        /// Keeps the footer's HasHierarchy equal to the parent control's HasHierarchy;
        /// OnApplyTemplate calls this after attaching a footer.
        /// </summary>
        internal void UpdateHierarchyState()
        {
            if (this.groupFooterRow != null)
            {
                this.groupFooterRow.HasHierarchy = ParentDataControl.HasHierarchy;
            }
        }

        protected override void OnItemsSourceChanged(object oldValue, object newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            var collection = newValue as System.Collections.IEnumerable;

            // A binding expression in the local value shows that ItemsSource is bound. A null
            // coming from a binding therefore still goes through SetItemsSource and does not clear
            // the items.
            var expression = this.ReadLocalValue(GridViewGroupRow.ItemsSourceProperty) as BindingExpressionBase;

            if (newValue == null && expression == null)
            {
                this.Items.ClearItemsSource();
            }
            else
            {
                Type itemType = null;
                if (this.ParentDataControl != null && this.ParentDataControl.Items != null)
                {
                    // The item type comes from the parent's Items when available and stays null
                    // otherwise.
                    itemType = this.ParentDataControl.Items.ItemType;
                }
                this.Items.SetItemsSource(collection, itemType);
            }

            // After the source changes, the panel's layout, its index storage and the footer are
            // invalidated. The generator is then refreshed so containers are rebuilt for the new
            // items.
            if (this.ItemsHost != null)
            {
                this.ItemsHost.InvalidateMeasure();
                this.ItemsHost.InvalidateArrange();
            }

            if (this.VirtualizingPanel != null)
            {
                this.VirtualizingPanel.InvalidateIndexStorage();
            }

            if (this.groupFooterRow != null)
            {
                this.groupFooterRow.InvalidateMeasure();
                this.groupFooterRow.InvalidateArrange();
            }

            this.ItemContainerGeneratorInternal.Refresh();
        }

        internal void PrepareItemContainer()
        {
            GridViewDataControl dataControl = this.ParentDataControl;

            if (dataControl != null)
            {
                // Because the key is the group's hash code, a group whose hash stays the same
                // across regeneration finds its stored expand state again.
                this.GroupUniqueKey = this.Group.GetHashCode();

                object isExpanded;

                // A stored value wins over AutoExpandGroups. For example, a stored false keeps the
                // group collapsed even when AutoExpandGroups is true.
                if (dataControl.ItemStorage.TryGetValue(this.GroupUniqueKey, GridViewGroupRow.IsExpandedProperty, out isExpanded))
                {
                    this.IsExpanded = (bool)isExpanded;
                }
                else
                {
                    this.IsExpanded = dataControl.AutoExpandGroups;
                }
            }

            GridViewItemContainerGenerator generator = this.ItemContainerGenerator as GridViewItemContainerGenerator;
            if (generator != null)
            {
                // The generator's level minus one, clamped at zero: generator level 2 gives Level
                // 1, and generator levels 1 and 0 both give 0. Level then chooses which group
                // descriptor applies.
                this.Level = Math.Max(0, generator.Level - 1);
            }

            // This must run before the header template is chosen, because that choice reads
            // GroupViewModel.Column.
            this.UpdateGroupViewModelAndAggregatesResults();

            UpdateGroupHeaderTemplate();

            // While collapsed this does nothing, so a collapsed group gets no items.
            this.SetItemsSource();
        }

        private void UpdateContainerGeneratorItems()
        {
            // Only a GridViewItemContainerGenerator is told to refresh its group references; other
            // generators are left alone.
            GridViewItemContainerGenerator gridViewGenerator = this.ItemContainerGenerator as GridViewItemContainerGenerator;
            if (gridViewGenerator != null)
            {
                gridViewGenerator.UpdateGroupReferences();
            }
        }

        /// <summary>
        /// With a parent, this and the following container overrides go through the parent grid, so
        /// rows inside groups are created, prepared and cleared like top-level rows.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            GridViewDataControl dataControl = this.ParentDataControl;
            if (dataControl != null)
            {
                dataControl.PrepareContainerForItemInternal(element, item);
            }
            else
            {
                base.PrepareContainerForItemOverride(element, item);
            }
        }

        protected override DependencyObject GetContainerForItemOverride(object item)
        {
            GridViewDataControl dataControl = this.ParentDataControl;
            if (dataControl != null)
            {
                return dataControl.GetContainerForItemInternal(item);
            }

            return base.GetContainerForItemOverride(item);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            GridViewDataControl dataControl = this.ParentDataControl;
            if (dataControl != null)
            {
                dataControl.ClearContainerForItemInternal(element, item);
            }
            else
            {
                base.ClearContainerForItemOverride(element, item);
            }
        }

        protected override void ClearContainerForGroupOverride(DependencyObject element, object item)
        {
            GridViewDataControl dataControl = this.ParentDataControl;
            if (dataControl != null)
            {
                dataControl.ClearContainerForGroupOverrideInternal(element, item);
            }
            else
            {
                base.ClearContainerForGroupOverride(element, item);
            }
        }

        protected override void PrepareContainerForGroupItemOverride(DependencyObject element, object item)
        {
            GridViewDataControl dataControl = this.ParentDataControl;
            if (dataControl != null)
            {
                dataControl.PrepareContainerForGroupItemOverrideInternal(element, item);
            }
            else
            {
                base.PrepareContainerForGroupItemOverride(element, item);
            }
        }

        /// <summary>
        /// Brings the item with the specified index into the view.
        /// </summary>
        /// <param name="item">The index to the item.</param>
        public void BringItemIntoView(object item)
        {
            // The item's position in Items is used as the index to scroll to. An item that is not
            // in Items gives -1, which is passed on unchanged.
            int rowIndex = this.Items.IndexOf(item);
            this.BringIndexIntoView(rowIndex);
        }
        #endregion

        #region Implementation
        internal void NotifyPropertyChanged(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            // Propagation depends on a footer row: without one, neither the footer nor the nested
            // group rows are notified.
            if (GridViewPropertyUpdater.ShouldUpdateRowSubtree(target) && this.groupFooterRow != null)
            {
                groupFooterRow.NotifyPropertyChanged(d, propertyName, e, target);

                if (this.ContainsSubGroupRows)
                {
                    // ContainsSubGroupRows checks only the first child, so this cast relies on the
                    // panel holding only group rows whenever its first child is one.
                    foreach (GridViewGroupRow groupRow in this.VirtualizingPanel.Children)
                    {
                        groupRow.NotifyPropertyChanged(d, propertyName, e, target);
                    }
                }
            }
        }

        private bool ContainsSubGroupRows
        {
            get
            {
                // Returns true only when the panel exists, has children and its first child is a
                // group row.
                if (this.VirtualizingPanel != null && this.VirtualizingPanel.Children.Count > 0 && this.VirtualizingPanel.Children[0] is GridViewGroupRow)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// The header presenter's desired height, or 0 before the template supplies one.
        /// HeaderHeight reports the actual height of the same element instead.
        /// </summary>
        double GridViewVirtualizingPanel.IProvideStackingSize.HeaderSize()
        {
            if (this.headerPresenter != null)
            {
                return this.headerPresenter.DesiredSize.Height;
            }

            return 0;
        }

        double GridViewVirtualizingPanel.IProvideStackingSize.EstimatedContainerSize()
        {
            // Returns a constant 25, whatever the row contains.
            return 25;
        }

        /// <summary>
        /// Depth first: clears this panel's index storage, recurses into every nested group row,
        /// then refreshes the generator. Without a panel, nothing happens.
        /// </summary>
        internal void InvalidateIndexStorage()
        {
            if (this.VirtualizingPanel != null)
            {
                this.VirtualizingPanel.InvalidateIndexStorage();

                foreach (GridViewGroupRow groupRow in this.VirtualizingPanel.Children.OfType<GridViewGroupRow>())
                {
                    groupRow.InvalidateIndexStorage();
                }

                this.ItemContainerGeneratorInternal.Refresh();
            }
        }
        #endregion

        public override string ToString()
        {
            if (this.Group != null && this.Group.Key != null)
            {
                // Produces text such as "[GVGR: Group.Key=A;]" when the group has a key, otherwise
                // the base text.
                return string.Format("[GVGR: Group.Key={0};]", this.Group.Key.ToString());
            }
            return base.ToString();
        }

        private void ChangeVisualState()
        {
            this.ChangeVisualState(false);
        }

        private void ChangeVisualState(bool useTransitions)
        {
            // Moves between the Expanded and Collapsed states of ExpandStateGroup declared on the
            // class.
            if (this.IsExpanded)
            {
                GridVisualStates.GoToState(this, useTransitions, "Expanded");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "Collapsed");
            }
        }

        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewGroupRow parent = (GridViewGroupRow)d;

            // While handlers are suspended, the write-back below re-enters this handler and
            // returns here, so it raises no events and does no further work.
            if (parent.areHandlersSuspended)
            {
                return;
            }

            // A true result from RaiseGroupRowIsExpandedChanging means the change was cancelled,
            // so the old value is restored and nothing else happens.
            if (parent.ParentDataControl != null && parent.ParentDataControl.RaiseGroupRowIsExpandedChanging(parent))
            {
                parent.SuspendHandlers();
                parent.IsExpanded = (bool)e.OldValue;
                parent.ResumeHandlers();
                return;
            }

            // On expand this assigns the group's items. On collapse SetItemsSource returns early
            // and the previous ItemsSource is kept.
            parent.SetItemsSource();

            if (parent.ItemsHost != null)
            {
                parent.ItemsHost.InvalidateMeasure();

                if (parent.ParentDataControl != null)
                {
                    if (parent.ParentDataControl.VirtualizingPanel != null)
                    {
                        // The parent panel recalculates the expected height of this group and the
                        // scroll host is invalidated, so scrolling reflects the new height.
                        parent.ParentDataControl.VirtualizingPanel.UpdateGroupExpectedHeight(parent.Group);
                    }
                    parent.ParentDataControl.InvalidateScrollHost();
                }
            }

            parent.ChangeVisualState();

            GridViewDataControl dataControl = parent.ParentDataControl;
            // When the parent has no valid current cell and this group directly holds data items,
            // the current cell moves to this group's first item. It uses the current column, or
            // else the first GridViewColumn.
            if (dataControl != null && !dataControl.IsCurrentCellInfoValid() && parent.Group != null && !parent.Group.HasSubgroups)
            {
                dataControl.CurrentCellInfo = new GridViewCellInfo(parent.Items[0], dataControl.CurrentColumn ?? dataControl.Columns.OfType<GridViewColumn>().FirstOrDefault());
            }

            if (parent.ParentDataControl != null)
            {
                // The changed event is raised only after layout and the current cell are updated,
                // and the new state is then stored through the parent for this group.
                parent.ParentDataControl.RaiseGroupRowIsExpandedChanged(parent);
                parent.ParentDataControl.StoreGroupExpandState(parent.Group, parent.IsExpanded);
            }
        }

        private void SetItemsSource()
        {
            // Collapsed rows keep whatever ItemsSource they had.
            if (!this.IsExpanded)
            {
                return;
            }

            // Assigning ItemsSource runs OnItemsSourceChanged, which refreshes the generator
            // before the group references are updated.
            this.ItemsSource = this.Group.Items;

            this.UpdateContainerGeneratorItems();
        }

        #region RowIndicatorVisibility DP

        /// <summary>
        /// Gets or sets the visibility of the GridViewGroupRowIndicator.
        /// </summary>
        public Visibility RowIndicatorVisibility
        {
            get { return (Visibility)this.GetValue(RowIndicatorVisibilityProperty); }
            set { this.SetValue(RowIndicatorVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the RowIndicatorVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty RowIndicatorVisibilityProperty = DependencyProperty.Register(
            "RowIndicatorVisibility",
            typeof(Visibility),
            typeof(GridViewGroupRow),
            new PropertyMetadata(Visibility.Visible));
        #endregion

        /// <summary>
        /// Group rows take no part in selection; SetIsSelected and SetIsCurrent below are likewise
        /// empty.
        /// </summary>
        protected override bool ShouldHandleSelection
        {
            get
            {
                return false;
            }
        }

        private void UpdateGroupViewModelAndAggregatesResults()
        {
            // GroupDescriptor and the column lookup read the parent's GroupDescriptors and
            // Columns, using Level as the index.
            this.EnsureGroupViewModel();

            this.GroupViewModel.Group = this.Group;
            this.GroupViewModel.GroupDescriptor = this.GroupDescriptor;
            this.GroupViewModel.Column = this.GetColumnByGroupDescriptor();
            // Header is reset to null here, so the header shown through the Header binding comes
            // from whatever sets the view model's Header after this.
            this.GroupViewModel.Header = null;

            this.UpdateAggregateResults();
        }

        /// <summary>
        /// A ColumnGroupDescriptor gives its column directly. A plain GroupDescriptor matches the
        /// first GridViewColumn whose EffectiveGroupMemberPath equals its Member; for example,
        /// Member "A" matches a column grouped by "A". Any other descriptor gives null.
        /// </summary>
        private GridViewColumn GetColumnByGroupDescriptor()
        {
            ColumnGroupDescriptor cgd = this.GroupDescriptor as ColumnGroupDescriptor;

            if (cgd != null)
            {
                return cgd.Column;
            }

            GroupDescriptor gd = this.GroupDescriptor as GroupDescriptor;

            if (gd != null)
            {
                return this.ParentDataControl.Columns.OfType<GridViewColumn>().Where(c => c.EffectiveGroupMemberPath == gd.Member).FirstOrDefault();
            }

            return null;
        }

        private void EnsureGroupViewModel()
        {
            // The view model is created once and reused on later preparations, which only
            // overwrite its fields.
            if (this.GroupViewModel == null)
            {
                this.GroupViewModel = new GroupViewModel();
            }
        }

        /// <summary>
        /// Gets the group descriptor.
        /// </summary>
        internal IGroupDescriptor GroupDescriptor
        {
            get
            {
                // The descriptor at index Level, or null when Level is past the end. For example,
                // Level 1 with two descriptors gives the second one.
                return this.ParentDataControl.GroupDescriptors.ElementAtOrDefault(Level);
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        /// <value>The group.</value>
        public IGroup Group
        {
            // Null whenever DataContext is not an IGroup.
            get { return this.DataContext as IGroup; }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GridViewGroupRowAutomationPeer(this);
        }

        internal bool IsTapped { get; set; }
        /// <summary>
        /// True only between SuspendHandlers and ResumeHandlers; OnIsExpandedChanged returns
        /// immediately while it is set.
        /// </summary>
        private bool areHandlersSuspended;
        /// <summary>
        /// The template part named "Footer"; it is replaced on each template application.
        /// </summary>
        private GridViewGroupFooterRow groupFooterRow;
        /// <summary>
        /// The template part named "ToggleButtonBorder"; HeaderHeight and HeaderSize both read
        /// their sizes from it.
        /// </summary>
        private FrameworkElement headerPresenter;

        #region ILayoutObserver

        /// <summary>
        /// Callbacks run after each measure and before each arrange. Both lists are created on
        /// first use through the properties below.
        /// </summary>
        private WeakReferenceList<Action> arrangeTokens;
        private WeakReferenceList<Action> measureTokens;

        private WeakReferenceList<Action> ArrangeTokens
        {
            get
            {
                if (this.arrangeTokens == null)
                {
                    this.arrangeTokens = new WeakReferenceList<Action>();
                }
                return this.arrangeTokens;
            }
        }

        private WeakReferenceList<Action> MeasureTokens
        {
            get
            {
                if (this.measureTokens == null)
                {
                    this.measureTokens = new WeakReferenceList<Action>();
                }
                return this.measureTokens;
            }
        }

        void ILayoutObserver.SubscribeToMeasure(Action action)
        {
            this.MeasureTokens.Add(action);
        }

        void ILayoutObserver.SubscribeToArrange(Action action)
        {
            this.ArrangeTokens.Add(action);
        }

        /// <summary>
        /// MeasureOverride
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The items panel is re-measured only while expanded, and the footer always, so nested
            // content measures along with the row.
            if (this.ItemsHost != null && this.IsExpanded)
            {
                this.ItemsHost.InvalidateMeasure();
            }

            if (this.groupFooterRow != null)
            {
                this.groupFooterRow.InvalidateMeasure();
            }

            Size measured = base.MeasureOverride(availableSize);

            // Measure subscribers run after the base measure, so they see the new desired size.
            GridViewRowItem.Notify(this.MeasureTokens);

            return measured;
        }

        /// <summary>
        /// ArrangeOverride
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Arrange subscribers run before the base arrange.
            GridViewRowItem.Notify(this.ArrangeTokens);

            return base.ArrangeOverride(finalSize);
        }

        #endregion

        #region IScrollContentElement

        bool IScrollContentElement.IsInViewport(IScrollInfo scrollInfo, UIElement element)
        {
            // The element's top-left corner is mapped into the coordinates of the scrolling
            // element.
            GeneralTransform transform = element.TransformToVisualSafe(scrollInfo as UIElement);
            Point originPoint = transform.Transform(new Point(0, 0));
            double height = element.DesiredSize.Height;
            // An element with zero desired height, for example one not yet measured, never counts
            // as in view.
            if (height == 0)
            {
                return false;
            }

            bool isInViewport = false;

            // An element whose top is above the viewport is visible while part of its height
            // reaches past the top edge. For example, a top at -10 with height 25 gives 15 > 0.
            if (originPoint.Y < 0)
            {
                isInViewport = (height + originPoint.Y) > 0;
            }
            else
            {
                // A top inside the viewport counts as visible. With a viewport height of 300, a
                // top at 299 is visible and a top at 300 is not.
                isInViewport = originPoint.Y < scrollInfo.ViewportHeight;
            }

            return isInViewport;
        }

        #endregion

        /// <summary>
        /// Group rows keep no selected or current state, so this and SetIsCurrent do nothing.
        /// </summary>
        protected override void SetIsSelected(object item, bool isSelected)
        {
        }

        protected override void SetIsCurrent(object item, bool isCurrent)
        {
        }

        /// <summary>
        /// SuspendHandlers and ResumeHandlers are used in pairs around writes to IsExpanded that
        /// must not run the change handler.
        /// </summary>
        internal void SuspendHandlers()
        {
            this.areHandlersSuspended = true;
        }

        internal void ResumeHandlers()
        {
            this.areHandlersSuspended = false;
        }

        internal override void RecreateItemContainerGenerator()
        {
            // A group row's generator cannot be replaced; any call throws.
            throw new InvalidOperationException("Cannot recreate the generator of a GridViewGroupRow.");
        }
    }
}
