using System;
using Telerik.Windows.Automation.Peers;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents a control that is displayed as the content part of the <see cref="RadPropertyGrid" />. It is used for displaying the <see cref="PropertyDefinition"/>
    /// collection.
    /// </summary>
	public class PropertyGridPresenter : ContentPresenter, IWeakEventListener<ItemChangedEventArgs<GroupDefinition>>
    {
        /// <summary>
        /// Identifies the <see cref="PropertyGridPresenter.PropertyGridLayoutState"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PropertyGridLayoutStateProperty =
         DependencyProperty.Register(
           "PropertyGridLayoutState",
           typeof(PropertyGridLayoutStates),
           typeof(PropertyGridPresenter),
           new PropertyMetadata(PropertyGridLayoutStates.Flat));

        /// <summary>
        /// Identifies the <see cref="PropertyGridPresenter.SelectedPropertyDefinition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedPropertyDefinitionProperty = DependencyProperty.Register("SelectedPropertyDefinition", typeof(PropertyDefinition), typeof(PropertyGridPresenter), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="PropertyGridPresenter.LabelColumnWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelColumnWidthProperty = DependencyProperty.Register("LabelColumnWidth", typeof(GridLength), typeof(PropertyGridPresenter), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="PropertyGridPresenter.FilterText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FilterTextProperty = DependencyProperty.Register("FilterText", typeof(string), typeof(PropertyGridPresenter), new PropertyMetadata(new PropertyChangedCallback(PropertyGridPresenter.OnFilterTextChanged)));

        /// <summary>
        /// Identifies the <see cref="PropertyGridPresenter.RenderMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RenderModeProperty = DependencyProperty.Register("RenderMode", typeof(RenderMode), typeof(PropertyGridPresenter), new PropertyMetadata(RenderMode.Hierarchical));

        /// <summary>
        /// Identifies the <see cref="PropertyGridPresenter.IsGrouped"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsGroupedProperty = DependencyProperty.Register("IsGrouped", typeof(bool), typeof(PropertyGridPresenter), new PropertyMetadata(false, new PropertyChangedCallback(PropertyGridPresenter.OnIsGroupedPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="PropertyGridPresenter.PropertyDefinitions"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PropertyDefinitionsProperty = DependencyProperty.Register("PropertyDefinitions", typeof(PropertyDefinitionCollection), typeof(PropertyGridPresenter), new PropertyMetadata(new PropertyChangedCallback(PropertyGridPresenter.OnPropertyDefinitionsPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="PropertyGridPresenter.SearchInNestedProperties" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty SearchInNestedPropertiesProperty = DependencyProperty.Register("SearchInNestedProperties", typeof(bool), typeof(PropertyGridPresenter), new PropertyMetadata(false, new PropertyChangedCallback(PropertyGridPresenter.OnSearchInNestedPropertiesChanged)));

        /// <summary>
        /// Called when <see cref="IsGroupedProperty"/> has changed.
        /// </summary>
        /// <param name="d">The <see cref="DependencyObject"/> whose <see cref="IsGroupedProperty"/> property has changed.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnIsGroupedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as PropertyGridPresenter;

            if (presenter != null && presenter.RenderMode == RenderMode.Hierarchical)
            {
                // Rebuilding only matters in Hierarchical mode, because the grouped layout is
                // produced only there. The group list is regenerated so that it matches the new
                // grouping state.
                presenter.UpdateContent(true);
            }
        }

        internal FilterDescriptor SearchAsYouTypeFilterDescriptor
        {
            get
            {
                // Created lazily with an empty Contains value, so that until the first filter
                // change every DisplayName matches.
                if (this.searchAsYouTypeFilterDescriptor == null)
                {
                    this.searchAsYouTypeFilterDescriptor = new FilterDescriptor()
                                                           {
                                                               Member = "DisplayName",
                                                               Operator =
                                                                   FilterOperator.Contains,
                                                               Value = string.Empty
                                                           };
                }
                return this.searchAsYouTypeFilterDescriptor;
            }
        }

        internal Dictionary<PropertyDefinition, FrameworkElement> EditorsCache
        {
            get
            {
                if (editorsCache == null)
                {
                    // Uses identity comparison, so two distinct definitions that compare equal
                    // still get separate cached editors.
                    editorsCache = new Dictionary<PropertyDefinition, FrameworkElement>(new IdentityEqualityComparer<PropertyDefinition>());
                }
                return editorsCache;
            }
        }

        public PropertyGridLayoutStates PropertyGridLayoutState
        {
            get { return (PropertyGridLayoutStates)this.GetValue(PropertyGridLayoutStateProperty); }
            set { this.SetValue(PropertyGridLayoutStateProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridPresenter" /> class.
        /// </summary>
        public PropertyGridPresenter()
        {
            // Subscriptions are tied to Loaded and Unloaded, so a presenter removed from the tree
            // stops listening to the grid's group collection.
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.GenerateSubscriptions();
        }

        private void GenerateSubscriptions()
        {
            if (this.ParentPropertyGrid != null)
            {
                // A weak subscription means the grid's group collection does not keep this
                // presenter alive. The token is kept so the subscription can be removed later.
                this.itemChangedToken = WeakEvent.Subscribe<ObservableItemCollection<GroupDefinition>, ItemChangedEventArgs<GroupDefinition>>("ItemChanged", this.ParentPropertyGrid.GroupsSourceCollection, this);
            }
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.ClearSubscriptions();
        }

        private void ClearSubscriptions()
        {
            // Removing the subscription is idempotent. The token is cleared, so a second call does
            // nothing.
            if (this.itemChangedToken != null)
            {
                this.itemChangedToken.Unsubscribe();
                this.itemChangedToken = null;
            }
        }

        void IWeakEventListener<ItemChangedEventArgs<GroupDefinition>>.ReceiveWeakEvent(object sender, ItemChangedEventArgs<GroupDefinition> e)
        {
            this.OnGroupsSourceCollectionItemChanged(sender, e);
        }

        /// <summary>
        /// When implemented in a derived class, returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> subclass to represent the <see cref="T:System.Windows.FrameworkElement" />.
        /// </summary>
        /// <returns>
        /// The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> that is used for the <see cref="T:System.Windows.FrameworkElement" />.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new PropertyGridPresenterAutomationPeer(this);
        }

        /// <summary>
        /// Gets or sets the selected <see cref="PropertyDefinition"/>.
        /// </summary>
        /// <value>The <see cref="PropertyDefinition"/> that is currently selected.</value>
        public PropertyDefinition SelectedPropertyDefinition
        {
            get
            {
                return this.GetValue(PropertyGridPresenter.SelectedPropertyDefinitionProperty) as PropertyDefinition;
            }
            set
            {
                this.SetValue(PropertyGridPresenter.SelectedPropertyDefinitionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the width of the label column.
        /// </summary>
        /// <value>The width of the label column.</value>
        public GridLength LabelColumnWidth
        {
            get
            {
                return (GridLength)this.GetValue(PropertyGridPresenter.LabelColumnWidthProperty);
            }
            set
            {
                this.SetValue(PropertyGridPresenter.LabelColumnWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the filter string by which the properties will be filtered.
        /// </summary>
        /// <value>The current filter text.</value>
        public string FilterText
        {
            get
            {
                return (string)this.GetValue(PropertyGridPresenter.FilterTextProperty);
            }
            set
            {
                this.SetValue(PropertyGridPresenter.FilterTextProperty, value);
            }
        }

        /// <summary>
        /// Called when the <see cref="FilterText"/> has been changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnFilterTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var presenter = sender as PropertyGridPresenter;
            if (presenter != null)
            {
                // The nested-search switch is read from the ancestor grid, not from this
                // presenter's own SearchInNestedProperties property.
                var parentPropertyGrid = presenter.ParentOfType<RadPropertyGrid>();
                if (parentPropertyGrid != null && parentPropertyGrid.SearchInNestedProperties)
                {
                    // In nested-search mode the collection marks matching definitions itself. The
                    // filter then keeps only definitions whose IsFiltered is true, so parents of
                    // matching nested rows can stay visible.
                    presenter.PropertyDefinitions.SearchString = (string)args.NewValue;
                    presenter.searchAsYouTypeFilterDescriptor = new FilterDescriptor()
                    {
                        Member = "IsFiltered",
                        Operator = FilterOperator.IsEqualTo,
                        Value = true
                    };
                }
                else
                {
                    // Otherwise this is a plain substring match on DisplayName. A null filter text
                    // gives a null value here.
                    presenter.searchAsYouTypeFilterDescriptor = new FilterDescriptor()
                                                                {
                                                                    Member = "DisplayName",
                                                                    Operator = FilterOperator.Contains,
                                                                    Value = (string)args.NewValue
                                                                };
                }
                // The filter descriptor has to be replaced before this rebuild, because
                // ProcessPropertyDefinitionCollection reads the current descriptor.
                presenter.UpdateContent(true);
            }
        }

        /// <summary>
        /// Gets or sets the group list. Every group represents a main element, whose child elements are the PropertyDefinitions that it contains.
        /// </summary>
        /// <value>The group list for visualization.</value>
        internal List<GroupDefinition> GroupList { get; private set; }

        private void OnGroupsSourceCollectionItemChanged(object sender, ItemChangedEventArgs<GroupDefinition> e)
        {
            // The grid's group source is displayed directly, not the locally built GroupList.
            this.UpdateGroupedContent();
        }

        /// <summary>
        /// Gets the ancestor <see cref="RadPropertyGrid"/> of this ancestor.
        /// </summary>
        /// <value>The ancestor <see cref="RadPropertyGrid"/>.</value>
        internal RadPropertyGrid ParentPropertyGrid
        {
            get
            {
                // Walks the visual tree on every access without caching, so callers that use it
                // repeatedly pay for the walk each time.
                return this.ParentOfType<RadPropertyGrid>();
            }
        }

        /// <summary>
        /// Updates the content of the <see cref="PropertyGridPresenter"/> in grouped manner considering the latest changes.
        /// </summary>
        internal void UpdateGroupedContent()
        {
            if (this.ParentPropertyGrid != null && this.ParentPropertyGrid.GroupsSourceCollection != null)
            {
                // The grid's indexed content list is invalidated before the content is replaced,
                // so it is rebuilt from the new content.
                this.ParentPropertyGrid.InvalidateContentIdexedList();
                this.Content = this.GetGroupedContent(this.ParentPropertyGrid.GroupsSourceCollection);
            }
        }

        /// <summary>
        /// Updates the content of the presenter based on the current state and <see cref="PropertyDefinitionCollection"/> property.
        /// </summary>
        /// <param name="shouldUpdateGroups">
        /// If true, the group list will be regenerated.
        /// </param>
        internal void UpdateContent(bool shouldUpdateGroups)
        {
            if (this.ParentPropertyGrid != null)
            {
                this.ParentPropertyGrid.InvalidateContentIdexedList();
            }

            if (this.RenderMode == RenderMode.Hierarchical)
            {
                if (this.IsGrouped)
                {
                    if (shouldUpdateGroups && this.PropertyDefinitions != null)
                    {
                        // Groups are built from the definitions after sorting and filtering, so a
                        // group whose members are all filtered out is dropped.
                        var groups = this.ProcessPropertyDefinitionCollection(this.PropertyDefinitions).GroupBy(p => p.GroupName);

                        // The old subscription is removed before the list is replaced, and
                        // subscribed again afterward, so only one ItemChanged token is active at a
                        // time.
                        this.ClearSubscriptions();

                        this.GroupList = groups.Select(g => new GroupDefinition(g.Key, g)).ToList();

                        this.GenerateSubscriptions();
                    }
                    // When shouldUpdateGroups is false, the existing GroupList is reused. This
                    // keeps each group's expanded state, but it can be null if groups were never
                    // built; GetGroupedContent then returns an empty list.
                    this.Content = this.GetGroupedContent(this.GroupList);
                }
                else if (this.PropertyDefinitions != null)
                {
                    this.Content = this.RetrieveNestedPropertyDefinitions(this.ProcessPropertyDefinitionCollection(this.PropertyDefinitions));
                }

                // Deferred to the dispatcher, so the command provider and group sync see the new
                // Content after the current work has finished.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (this.ParentPropertyGrid != null)
                    {
                        var commandProvider = this.ParentPropertyGrid.CommandProvider as PropertyGridCommandProvider;
                        if (commandProvider != null)
                        {
                            commandProvider.UpdateSourceList(this.Content as IEnumerable<object>);
                        }

                        if (this.IsGrouped)
                        {
                            // The grid is told whether the groups were rebuilt, so it can tell a
                            // new group list apart from a re-render of the same one.
                            this.ParentPropertyGrid.SynchronizeGroupDefinitions(this.GroupList, shouldUpdateGroups);
                        }
                    }
                }));
            }
            else
            {
                if (this.PropertyDefinitions != null)
                {
                    // In flat mode nested rows are not expanded, so only the filtered and sorted
                    // top-level definitions are shown.
                    this.Content = this.ProcessPropertyDefinitionCollection(this.PropertyDefinitions);
                }
            }
        }

        /// <summary>
        /// Gets the content in grouped form.
        /// </summary>
        /// <param name="groups">The groups list.</param>
        /// <returns>A grouped content for display.</returns>
        private object GetGroupedContent(IList<GroupDefinition> groups)
        {
            List<object> source = new List<object>();
            if (groups == null)
            {
                // Null groups produce an empty list rather than null, so Content stays enumerable.
                return source;
            }

            foreach (GroupDefinition group in groups)
            {
                // A collapsed group still contributes its header row, but none of its properties.
                if (group.IsExpanded)
                {
                    source.Add(group);
                    source.AddRange(this.RetrieveNestedPropertyDefinitions(this.ProcessPropertyDefinitionCollection(group.Elements)));
                }
                else
                {
                    source.Add(group);
                }
            }

            return source;
        }

        /// <summary>
        /// Gets or sets the render mode.
        /// </summary>
        /// <value>The render mode.</value>
        public RenderMode RenderMode
        {
            get
            {
                return (RenderMode)this.GetValue(PropertyGridPresenter.RenderModeProperty);
            }
            set
            {
                this.SetValue(PropertyGridPresenter.RenderModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the grid should be grouped.
        /// </summary>
        /// <value><c>true</c> if this instance is grouped; otherwise, <c>false</c>.</value>
        public bool IsGrouped
        {
            get
            {
                return (bool)this.GetValue(PropertyGridPresenter.IsGroupedProperty);
            }
            set
            {
                this.SetValue(PropertyGridPresenter.IsGroupedProperty, value);
            }
        }

        private IEnumerable<PropertyDefinition> RetrieveNestedPropertyDefinitions(IEnumerable<PropertyDefinition> propertyDefinitions)
        {
            // Nested rows are flattened into the list only when NestedPropertiesVisibility is
            // Visible. In every other case the input is returned unflattened.
            if (this.ParentPropertyGrid != null && this.ParentPropertyGrid.NestedPropertiesVisibility == Visibility.Visible)
            {
                List<PropertyDefinition> result = new List<PropertyDefinition>();
                foreach (var propertyDef in propertyDefinitions)
                {
                    if (propertyDef.NestedProperties.Count > 0)
                    {
                        // A non-empty search in nested mode expands every parent, so nested
                        // matches are shown even when their parent is collapsed.
                        if (propertyDef.IsExpanded || (this.ParentPropertyGrid.SearchInNestedProperties && (this.SearchAsYouTypeFilterDescriptor.Value != null && !this.SearchAsYouTypeFilterDescriptor.Value.Equals(string.Empty))))
                        {
                            result.Add(propertyDef);
                            // Recurses depth-first, so each parent is directly followed by its own
                            // visible descendants.
                            result.AddRange(RetrieveNestedPropertyDefinitions(this.ProcessPropertyDefinitionCollection(propertyDef.NestedProperties)));
                        }
                        else
                        {
                            result.Add(propertyDef);
                        }
                    }
                    else
                    {
                        result.Add(propertyDef);
                    }
                }
                return result;
            }
            return propertyDefinitions;
        }

        private IEnumerable<PropertyDefinition> ProcessPropertyDefinitionCollection(IEnumerable<PropertyDefinition> propertyDefinitions)
        {
            IQueryable<PropertyDefinition> query = propertyDefinitions.AsQueryable();

            SortDescriptorCollection collection = new SortDescriptorCollection();
            // Sorts by OrderIndex first and then by DisplayName, so entries with the same order
            // are listed alphabetically.
            collection.Add(new SortDescriptor { Member = "OrderIndex" });
            collection.Add(new SortDescriptor { Member = "DisplayName" });

            var filtered = query.Sort(collection);
            {
                CompositeFilterDescriptorCollection filters = new CompositeFilterDescriptorCollection();
                filters.Add(this.SearchAsYouTypeFilterDescriptor);
                // A second filter hides definitions that are not Visible, and nested ones whose
                // parent is collapsed. It is combined with the search filter.
                filters.Add(new FilterDescriptor<PropertyDefinition>
                                {
                                    FilteringExpression = p =>
                                                          //not a nested property OR is nested but parent is expanded
                                                          (p.ParentProperty == null || (p.ParentProperty != null && p.ParentProperty.IsExpanded)) && p.Visibility == Visibility.Visible
                                });

                return filtered.Where(filters).Cast<PropertyDefinition>();
            }
        }

        /// <summary>
        /// Gets or sets the property definitions.
        /// </summary>
        /// <value>The property definitions.</value>
        public PropertyDefinitionCollection PropertyDefinitions
        {
            get
            {
                PropertyDefinitionCollection propertyDefinitions =
                    (PropertyDefinitionCollection)this.GetValue(PropertyGridPresenter.PropertyDefinitionsProperty);

                if (propertyDefinitions == null)
                {
                    // With no local value and no ancestor grid, the result is null. Callers in
                    // this class check for null before using it.
                    if (this.ParentPropertyGrid == null)
                    {
                        return null;
                    }
                    // Falls back to the grid's collection without storing it locally, so a later
                    // change in the grid is still picked up.
                    propertyDefinitions = this.ParentPropertyGrid.PropertyDefinitions;
                }

                return propertyDefinitions;
            }
            set
            {
                this.SetValue(PropertyGridPresenter.PropertyDefinitionsProperty, value);
            }
        }

        /// <summary>
        /// Called when the <see cref="PropertyDefinitions" /> has been changed.
        /// </summary>
        /// <param name="sender">The <see cref="DependencyObject"/> whose <see cref="PropertyDefinitions"/> property has changed.</param>
        /// <param name="args">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnPropertyDefinitionsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var presenter = sender as PropertyGridPresenter;
            if (presenter == null)
            {
                return;
            }

            presenter.UpdateContent(true);
        }


        /// <summary>
        /// Gets or sets a value indicating whether the search will be performed in nested <see cref="PropertyDefinition"/> objects.
        /// </summary>
        /// <value><c>true</c> if the searchWithinNestedProperties; otherwise, <c>false</c>.</value>
        public bool SearchInNestedProperties
        {
            get
            {
                return (bool)this.GetValue(PropertyGridPresenter.SearchInNestedPropertiesProperty);
            }
            set
            {
                this.SetValue(PropertyGridPresenter.SearchInNestedPropertiesProperty, value);
            }
        }

        /// <summary>
        /// Called when the <see cref="SearchInNestedProperties" /> has been changed.
        /// </summary>
        /// <param name="sender">The <see cref="DependencyObject" /> whose <see cref="SearchInNestedProperties" /> property has changed.</param>
        /// <param name="args">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private static void OnSearchInNestedPropertiesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var presenter = sender as PropertyGridPresenter;
            // The existing GroupList is kept. This handler does not check for a null sender,
            // unlike the other callbacks.
            presenter.UpdateContent(false);
        }

        internal void ClearSelectedPropertyDefinition()
        {
            this.ClearValue(PropertyGridPresenter.SelectedPropertyDefinitionProperty);
        }

        FilterDescriptor searchAsYouTypeFilterDescriptor;
        Dictionary<PropertyDefinition, FrameworkElement> editorsCache;
        private WeakEvent.WeakEventToken<ItemChangedEventArgs<GroupDefinition>> itemChangedToken;
    }
}
