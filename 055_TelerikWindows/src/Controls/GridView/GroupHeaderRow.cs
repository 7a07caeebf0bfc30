/*
 * Displays one group header row of a grouped grid and is recycled by a virtualizing panel through
 * the IVirtualizedContainer members. Prepare binds the row to a group item and its parent grid: it
 * sets theme and style, restores the expanded state, sets the nesting level, rebuilds the
 * GroupViewModel with its aggregates, and picks the header template. A change to IsExpanded runs
 * through OnIsExpandedChanged. That method may commit a pending edit, lets the grid cancel the
 * change, then expands or collapses the group and raises the changed event. Reverts and
 * restorations are wrapped in SuspendHandlers/ResumeHandlers so that this pipeline ignores them.
 * OnApplyTemplate attaches a footer row from the template that shows aggregate results, and the
 * measure and arrange passes notify subscribed actions.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.GridView.Helpers;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represent a custom control containing Expander control used for grouping rows.
    /// </summary>
    [TemplateVisualState(Name = "Expanded", GroupName = "ExpandStateGroup")]
    [TemplateVisualState(Name = "Collapsed", GroupName = "ExpandStateGroup")]
    public class GroupHeaderRow : Control, IGroupRow, IVirtualizedContainer, ILayoutObserver
    {
        /// <summary>
        /// While true, OnIsExpandedChanged returns at once, so programmatic assignments made
        /// between SuspendHandlers and ResumeHandlers never commit edits, raise events or expand or
        /// collapse the group.
        /// </summary>
        private bool areHandlersSuspended;
        /// <summary>
        /// Set by Prepare and reset to null by Clear; Group reads through it, so Group is null
        /// whenever the row is not prepared.
        /// </summary>
        private GroupRowItem groupRowItem;
        /// <summary>
        /// Assigned only in Prepare; OnIsExpandedChanged, GroupDescriptor, ApplyCustomStyle and
        /// ShouldBeExpanded use it directly, so they require Prepare to have run first, while
        /// OnApplyTemplate checks it for null.
        /// </summary>
        private GridViewDataControl parentDataControl;
        /// <summary>
        /// The "ToggleButtonBorder" template part; HeaderHeight reports 0 while no template or no
        /// such part is present.
        /// </summary>
        private FrameworkElement headerPresenter;
        /// <summary>
        /// Footer row found in the template and used to show this group's aggregate results; it is
        /// detached from the grid before a new template replaces it.
        /// </summary>
        private GridViewGroupFooterRow groupFooterRowForHeaderAggregates;
        /// <summary>
        /// Created lazily on the first subscription; GridViewRowItem.Notify runs its actions at the
        /// start of every arrange pass of this row.
        /// </summary>
        private WeakReferenceList<Action> arrangeTokens;
        private WeakReferenceList<Action> measureTokens;
        /// <summary>
        /// Header is bound to GroupViewModel.Header on the row itself, so it follows whichever view
        /// model Prepare later assigns or creates; IsTabStop false keeps keyboard focus off the row
        /// element.
        /// </summary>
        public GroupHeaderRow()
        {
            this.IsTabStop = false;

            this.SetBinding(GroupHeaderRow.HeaderProperty, new Binding("GroupViewModel.Header") { Source = this });
        }

        /// <summary>
        /// Initializes static members of the GroupHeaderRow class.
        /// </summary>
        static GroupHeaderRow()
        {
            ShowGroupHeaderColumnAggregatesProperty = DependencyProperty.Register("ShowGroupHeaderColumnAggregates", typeof(bool), typeof(GroupHeaderRow), new PropertyMetadata(false));
            GroupViewModelProperty = DependencyProperty.Register("GroupViewModel", typeof(GroupViewModel), typeof(GroupHeaderRow), new PropertyMetadata(null));

            LevelPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("Level", typeof(int), typeof(GroupHeaderRow), new PropertyMetadata(0));
            LevelProperty = LevelPropertyKey.DependencyProperty;

            IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(GroupHeaderRow), new PropertyMetadata(false, GroupHeaderRow.OnIsExpandedChanged));

            AggregateResultsPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("AggregateResults", typeof(AggregateResultCollection), typeof(GroupHeaderRow), new PropertyMetadata(null));
            AggregateResultsProperty = AggregateResultsPropertyKey.DependencyProperty;

            ShowHeaderAggregatesProperty = DependencyProperty.Register("ShowHeaderAggregates", typeof(bool), typeof(GroupHeaderRow), new PropertyMetadata(true));
            HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(GroupHeaderRow), new PropertyMetadata(string.Empty));
            GroupHeaderTemplateProperty = DependencyProperty.Register("GroupHeaderTemplate", typeof(DataTemplate), typeof(GroupHeaderRow), new PropertyMetadata(GridViewDataControl.FixMemoryLeakOnDataTemplateChanged));
            RowIndicatorVisibilityProperty = DependencyProperty.Register("RowIndicatorVisibility", typeof(Visibility), typeof(GroupHeaderRow), new PropertyMetadata(Visibility.Visible));

            // Makes the framework resolve the default style for GroupHeaderRow instead of the one
            // for Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupHeaderRow), new FrameworkPropertyMetadata(typeof(GroupHeaderRow)));
        }

        public static readonly DependencyProperty ShowGroupHeaderColumnAggregatesProperty;
        public static readonly DependencyProperty GroupViewModelProperty;
        private static readonly DependencyPropertyKey LevelPropertyKey;
        public static readonly DependencyProperty LevelProperty;
        public static readonly DependencyProperty IsExpandedProperty;
        private static readonly DependencyPropertyKey AggregateResultsPropertyKey;
        public static readonly DependencyProperty AggregateResultsProperty;
        public static readonly DependencyProperty ShowHeaderAggregatesProperty;
        public static readonly DependencyProperty HeaderProperty;
        public static readonly DependencyProperty GroupHeaderTemplateProperty;
        public static readonly DependencyProperty RowIndicatorVisibilityProperty;

        /// <summary>
        /// Sets the default style key when the control is initialized.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Registers the same key with StyleManager after base initialization, so themed styles
            // are looked up for this type.
            StyleManager.SetDefaultStyleKey(this, typeof(GroupHeaderRow));
        }

        /// <summary>
        /// Gets the underlying group [IGroup].
        /// </summary>
        /// <value>The group.</value>
        public IGroup Group
        {
            get
            {
                if (this.groupRowItem != null)
                {
                    return this.groupRowItem.Group;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to display components for aggregates when column is grouped.
        /// </summary>
        /// <value><c>true</c> if show group header column aggregates; otherwise, <c>false</c>.</value>
        public bool ShowGroupHeaderColumnAggregates
        {
            get
            {
                return (bool)GetValue(ShowGroupHeaderColumnAggregatesProperty);
            }
            set
            {
                SetValue(ShowGroupHeaderColumnAggregatesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets GroupViewModel. Bind it to your custom DataTemplate for GroupHeader.
        /// </summary>
        /// <value>The group view model.</value>
        public GroupViewModel GroupViewModel
        {
            get { return (GroupViewModel)this.GetValue(GroupViewModelProperty); }
            set { this.SetValue(GroupViewModelProperty, value); }
        }

        /// <summary>
        /// Gets the depth of the nested group in relation to other GroupHeaderRows in RadGridView.
        /// </summary>
        /// <value>The level.</value>
        public int Level
        {
            get { return (int)this.GetValue(GroupHeaderRow.LevelProperty); }
            private set { this.SetValue(GroupHeaderRow.LevelPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets whether the group is expanded.
        /// </summary>
        /// <value><c>true</c> if this instance is expanded; otherwise, <c>false</c>.</value>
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
        /// Indicates whether IsExpanded changes and IsExpandedChanged should be handled.
        /// </summary>
        internal void SuspendHandlers()
        {
            // The flag is a plain bool rather than a counter, so the first ResumeHandlers ends
            // suspension even if SuspendHandlers was called twice.
            this.areHandlersSuspended = true;
        }

        /// <summary>
        /// Indicates whether IsExpanded changes and IsExpandedChanged should be handled.
        /// </summary>
        internal void ResumeHandlers()
        {
            this.areHandlersSuspended = false;
        }

        /// <summary>
        /// The static property callback only forwards to the instance handler of the row whose
        /// value changed.
        /// </summary>
        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GroupHeaderRow)d).OnIsExpandedChanged(e);
        }

        /// <summary>
        /// Runs the full expand/collapse sequence in a fixed order: an edit check, a cancellable
        /// changing event, the visual state, the group change in the grid, current cell repair, and
        /// finally the changed event. Each early exit restores the old value silently, so the
        /// property ends where it started.
        /// </summary>
        private void OnIsExpandedChanged(DependencyPropertyChangedEventArgs e)
        {
            if (areHandlersSuspended)
            {
                return;
            }

            // The check runs only on collapse. When the grid is editing an item that is a direct
            // member of this group, the edit must be committed before the rows disappear.
            if (!(bool)e.NewValue)
            {
                bool isEditingItemInCurrentRow = false;

                if (this.parentDataControl.IsInEditMode)
                {
                    QueryableCollectionViewGroup queryableCollectionViewGroup = this.Group as QueryableCollectionViewGroup;
                    if (queryableCollectionViewGroup != null)
                    {
                        // IndexOf returns -1 when the edited row's data item is not in this group;
                        // if Group is not a QueryableCollectionViewGroup, no commit is attempted.
                        isEditingItemInCurrentRow = queryableCollectionViewGroup.IndexOf(this.parentDataControl.RowInEditMode.DataContext) > -1;
                    }
                }

                if (isEditingItemInCurrentRow && this.parentDataControl.CommitEdit() == false)
                {
                    // A failed commit keeps the group open: the old value is written back with
                    // handlers suspended, and no changing or changed event is raised.
                    this.SetIsExpandedValueWithoutNotification((bool)e.OldValue);

                    return;
                }
            }

            //Raise events for the row that will be expaned or collapsed - e.g. IsExpandedChanging.
            if (this.parentDataControl.RaiseGroupRowIsExpandedChanging(this))
            {
                // A true result from the changing call cancels the toggle; the old value is
                // restored without re-entering this handler.
                this.SetIsExpandedValueWithoutNotification((bool)e.OldValue);

                return;
            }

            // Transitions are used here because this is a live toggle, unlike Prepare and
            // OnApplyTemplate, which switch state without animation.
            this.ChangeVisualState(true);

            if (this.IsExpanded)
            {
                this.parentDataControl.ExpandGroup(this.Group);
            }
            else
            {
                this.parentDataControl.CollapseGroup(this.Group);
            }

            // When the grid reports its current cell invalid after the change, the current cell
            // moves to the first item of a leaf group, in the current column or else in the first
            // column. For an empty group the item is null.
            if (!this.parentDataControl.IsCurrentCellInfoValid() && this.Group != null && !this.Group.HasSubgroups)
            {
                this.parentDataControl.CurrentCellInfo = new GridViewCellInfo(this.Group.Items.OfType<object>().FirstOrDefault(), this.parentDataControl.CurrentColumn ?? this.parentDataControl.Columns.OfType<GridViewColumn>().FirstOrDefault());
            }

            // The changed event is raised last, so its handlers see the grid already expanded or
            // collapsed.
            parentDataControl.RaiseGroupRowIsExpandedChanged(this);
        }

        private void SetIsExpandedValueWithoutNotification(bool oldValue)
        {
            // The suspension makes the write-back invisible to OnIsExpandedChanged; without it,
            // reverting would recurse into the edit and event logic.
            this.SuspendHandlers();
            this.IsExpanded = oldValue;
            this.ResumeHandlers();
        }

        /// <summary>
        /// Gets the list of AggregatesResult objects for the given group if ShowGroupAggregates of the owner RadGridView is set to true.
        /// </summary>
        /// <value>The aggregate results.</value>
        public AggregateResultCollection AggregateResults
        {
            get
            {
                return (AggregateResultCollection)GetValue(GroupHeaderRow.AggregateResultsProperty);
            }
            private set
            {
                SetValue(GroupHeaderRow.AggregateResultsPropertyKey, value);
            }
        }

        /// <summary>
        /// Get or set whether aggregates results will be visualized.
        /// </summary>
        /// <value><c>true</c> if show header aggregates; otherwise, <c>false</c>.</value>
        public bool ShowHeaderAggregates
        {
            get { return (bool)GetValue(ShowHeaderAggregatesProperty); }
            set { SetValue(ShowHeaderAggregatesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Header.
        /// </summary>
        /// <value>The header.</value>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DataTemplate for group header.
        /// </summary>
        public DataTemplate GroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(GroupHeaderTemplateProperty); }
            set { SetValue(GroupHeaderTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the current GroupHeaderRow will display indicators for group details and aggregates.
        /// </summary>
        public Visibility RowIndicatorVisibility
        {
            get { return (Visibility)this.GetValue(RowIndicatorVisibilityProperty); }
            set { this.SetValue(RowIndicatorVisibilityProperty, value); }
        }
        /// <summary>
        /// Gets the height of the inner part of the group header row.
        /// </summary>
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

        internal IGroupDescriptor GroupDescriptor
        {
            // Descriptor is picked by row Level. For a group whose Level is 2, the row Level is 1
            // and this returns GroupDescriptors[1]; ElementAtOrDefault yields null when there are
            // fewer descriptors.
            get { return parentDataControl.GroupDescriptors.ElementAtOrDefault(Level); }
        }

        /// <summary>
        /// Returns class-specific <see cref="T:Telerik.Windows.Automation.Peers.GroupHeaderRowAutomationPeer"/> implementations for the automation infrastructure.
        /// </summary>
        /// <returns>The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GroupHeaderRowAutomationPeer(this);
        }

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both template lookups use "as" casts, so a template without these parts leaves the
            // fields null instead of throwing.
            this.headerPresenter = this.GetTemplateChild("ToggleButtonBorder") as FrameworkElement;

            // Before the template child is replaced, the old footer is unhooked: its indent
            // binding is cleared, its hierarchy flag is reset and its grid reference is removed.
            if (this.groupFooterRowForHeaderAggregates != null)
            {
                this.groupFooterRowForHeaderAggregates.ClearValue(GridViewRowItem.IndentLevelProperty);
                this.groupFooterRowForHeaderAggregates.HasHierarchy = false;
                this.groupFooterRowForHeaderAggregates.GridViewDataControl = null;
            }

            this.groupFooterRowForHeaderAggregates = this.GetTemplateChild("FooterRowForHeaderAggregates") as GridViewGroupFooterRow;

            // On an unprepared row only the visual state is set; the view model and the footer's
            // link to the grid are wired only when a parent grid is known.
            if (this.parentDataControl != null)
            {
                this.UpdateGroupViewModelAndAggregatesResults();

                if (this.groupFooterRowForHeaderAggregates != null)
                {
                    this.groupFooterRowForHeaderAggregates.GridViewDataControl = this.parentDataControl;
                    this.groupFooterRowForHeaderAggregates.HasHierarchy = this.parentDataControl.HasHierarchy;
                    // Footer indentation follows the grid's descriptor count, not this row's
                    // Level; with three group descriptors the footer indent level is 3 for every
                    // group row.
                    this.groupFooterRowForHeaderAggregates.SetBinding(GridViewRowItem.IndentLevelProperty, new Binding("GroupDescriptors.Count") { Source = parentDataControl });
                }

                this.SetBinding(RowIndicatorVisibilityProperty, new Binding("RowIndicatorVisibility") { Source = this.parentDataControl });
            }

            // The initial state is applied without transitions so that a freshly templated row
            // does not animate.
            this.ChangeVisualState(false);
        }

        internal void ChangeVisualState(bool useTransitions)
        {
            // Maps IsExpanded to the "Expanded" or "Collapsed" state of ExpandStateGroup declared
            // on the class.
            if (this.IsExpanded)
            {
                GridVisualStates.GoToState(this, useTransitions, "Expanded");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "Collapsed");
            }
        }

        private void UpdateGroupViewModelAndAggregatesResults()
        {
            // One view model per row instance is kept across recycling; each preparation
            // overwrites its group, descriptor and column, so stale values from a previous group
            // are replaced.
            if (this.GroupViewModel == null)
            {
                this.GroupViewModel = new GroupViewModel();
            }

            this.GroupViewModel.Group = this.Group;
            this.GroupViewModel.GroupDescriptor = this.GroupDescriptor;
            this.GroupViewModel.Column = this.GetColumnByGroupDescriptor();
            // Header is reset each time the view model is retargeted; the row's Header property
            // reads it through the binding set in the constructor.
            this.GroupViewModel.Header = null;

            this.UpdateAggregateResults();
        }

        private void UpdateAggregateResults()
        {
            if (this.GroupViewModel != null)
            {
                // AggregateResults and the footer's Item are both taken from the view model, so
                // header text and footer aggregates show the same results.
                this.AggregateResults = this.GroupViewModel.AggregateResults;

                if (this.groupFooterRowForHeaderAggregates != null)
                {
                    this.groupFooterRowForHeaderAggregates.Item = this.GroupViewModel.AggregateResults;
                }
            }
        }

        internal void NotifyPropertyChanged(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            // Property changes are forwarded to the footer only when the target asks for the row
            // subtree to be updated and a footer exists.
            if (GridViewPropertyUpdater.ShouldUpdateRowSubtree(target) && this.groupFooterRowForHeaderAggregates != null)
            {
                this.groupFooterRowForHeaderAggregates.NotifyPropertyChanged(d, propertyName, e, target);
            }
        }

        /// <summary>
        /// Resolves the grouped column in two ways. A ColumnGroupDescriptor carries its column
        /// directly; a plain GroupDescriptor is matched to the first column whose
        /// EffectiveGroupMemberPath equals its Member. Any other descriptor, or no match, gives
        /// null.
        /// </summary>
        private GridViewColumn GetColumnByGroupDescriptor()
        {
            ColumnGroupDescriptor columnGroupDescriptor = this.GroupDescriptor as ColumnGroupDescriptor;
            if (columnGroupDescriptor != null)
            {
                return columnGroupDescriptor.Column;
            }
            else
            {
                GroupDescriptor groupDescriptor = this.GroupDescriptor as GroupDescriptor;
                if (groupDescriptor != null)
                {
                    return this.parentDataControl.Columns.OfType<GridViewColumn>().Where(c => c.EffectiveGroupMemberPath == groupDescriptor.Member).FirstOrDefault();
                }
            }

            return null;
        }

        #region IVirtualizedContainer members

        /// <summary>
        /// The order of steps matters: the grid reference comes first because styling and expansion
        /// lookups read it, the item precedes ShouldBeExpanded because that uses Group, and Level
        /// is set before the view model update because GroupDescriptor indexes by Level.
        /// </summary>
        void IVirtualizedContainer.Prepare(object item, GridViewDataControl parentGrid)
        {
            this.parentDataControl = parentGrid;
            StyleManager.SetThemeFromParent(this, this.parentDataControl);

            this.groupRowItem = (GroupRowItem)item;
            // The group becomes the DataContext, which is also the object passed to the grid's
            // style selector.
            this.DataContext = this.Group;

            this.ApplyCustomStyle();

            // The stored or default expanded state is applied silently, and the visual state is
            // switched without transitions only when the value actually differs.
            bool shouldExpand = this.ShouldBeExpanded();
            if (this.IsExpanded != shouldExpand)
            {
                this.SuspendHandlers();
                this.IsExpanded = shouldExpand;
                this.ResumeHandlers();

                this.ChangeVisualState(false);
            }

            this.Level = this.groupRowItem.Group.Level - 1;

            this.UpdateGroupViewModelAndAggregatesResults();
            this.UpdateGroupHeaderTemplate();
        }

        /// <summary>
        /// GroupRowStyle takes precedence over GroupRowStyleSelector. When neither is set, Style is
        /// left unchanged, so a recycled row keeps whatever style it already had.
        /// </summary>
        private void ApplyCustomStyle()
        {
            if (this.parentDataControl.GroupRowStyle != null)
            {
                this.Style = this.parentDataControl.GroupRowStyle;
                return;
            }

            if (this.parentDataControl.GroupRowStyleSelector != null)
            {
                this.Style = this.parentDataControl.GroupRowStyleSelector.SelectStyle(this.DataContext, this);
            }
        }

        bool IVirtualizedContainer.ShouldNotRecycle
        {
            // Every group header row may be recycled; the panel is never told to keep it.
            get
            {
                return false;
            }
        }

        bool IVirtualizedContainer.ShouldPrepare { get; set; }

        /// <summary>
        /// Template precedence is the column's GroupHeaderTemplate, then the column's selector,
        /// then the grid's template. When a selector exists and returns null, the grid template is
        /// not used either.
        /// </summary>
        private void UpdateGroupHeaderTemplate()
        {
            DataTemplate template = this.parentDataControl.GroupHeaderTemplate;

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

            // The local value is cleared first so that, when no template is found, the property
            // falls back to its style or default value instead of keeping the template of the
            // previously shown group.
            this.ClearValue(GroupHeaderRow.GroupHeaderTemplateProperty);

            if (template != null)
            {
                this.GroupHeaderTemplate = template;
            }
        }

        private bool ShouldBeExpanded()
        {
            object value;
            // Expanded state stored on the grid is keyed by the group's hash code together with
            // IsExpandedProperty. When nothing is stored, the grid's AutoExpandGroups decides.
            if (this.parentDataControl.ItemStorage.TryGetValue(this.Group.GetHashCode(), GroupHeaderRow.IsExpandedProperty, out value))
            {
                return (bool)value;
            }

            return this.parentDataControl.AutoExpandGroups;
        }

        void IVirtualizedContainer.Clear(GridViewDataControl parentGrid)
        {
            // Only the item is dropped; the grid reference, view model and template stay until the
            // next Prepare overwrites them.
            this.groupRowItem = null;
        }

        object IVirtualizedContainer.Item
        {
            get
            {
                return this.groupRowItem;
            }
        }

        UIElement IVirtualizedContainer.Container
        {
            get
            {
                return this;
            }
        }

        Type IVirtualizedContainer.ContainerType
        {
            get
            {
                return this.GetType();
            }
        }

        /// <summary>
        /// Position stored on behalf of the virtualizing panel; the row itself does not read it
        /// during layout.
        /// </summary>
        Point arrangeLocation;
        Point IVirtualizedContainer.ArrangeLocation
        {
            get
            {
                return this.arrangeLocation;
            }
            set
            {
                this.arrangeLocation = value;
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Subscribers are notified before the base arrange runs.
            GridViewRowItem.Notify(this.ArrangeTokens);

            return base.ArrangeOverride(finalSize);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Measure subscribers are notified first, and the footer is invalidated so it is
            // measured again each time this row is.
            GridViewRowItem.Notify(this.MeasureTokens);

            if (this.groupFooterRowForHeaderAggregates != null)
            {
                this.groupFooterRowForHeaderAggregates.InvalidateMeasure();
            }

            return base.MeasureOverride(availableSize);
        }

        private WeakReferenceList<Action> ArrangeTokens
        {
            get
            {
                // Both token lists are created on first access, so rows without subscribers
                // allocate none.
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
            // Each call adds the action to the list, even if the same action was already added.
            this.MeasureTokens.Add(action);
        }

        void ILayoutObserver.SubscribeToArrange(Action action)
        {
            this.ArrangeTokens.Add(action);
        }
        #endregion
        internal bool IsTapped { get; set; }
    }
}
