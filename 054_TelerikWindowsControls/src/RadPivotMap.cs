/*
 * Builds a pivot-style tree map: the items source is loaded into a DataItemCollection, grouped by
 * the GroupDescriptors taken from GroupDefinitions, and wrapped in PivotMapGroupData nodes that
 * become the base class's data view. Changes to group definitions, their mapping collections and
 * the leaf mappings each re-collect mappings, layout strategies and descriptors. Each mapping or
 * strategy is tagged with a marker for its level: root, group level 1..n by definition position,
 * or leaf. Rebind does the rebuilding and returns early until initialization has finished, so
 * EndInit performs the first build. While data is ungrouped, single add, remove, replace and reset
 * changes patch the flat list in place instead of rebuilding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.TreeMap;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a control with which you can aggregate data and visualize it in a pivot map.
    /// </summary>
    [TelerikToolboxCategory("Visualization")]
    public sealed class RadPivotMap : RadTreeMapBase
    {
        /// <summary>
        /// Identifies the <see cref="LeafMappings"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LeafMappingsProperty;

        /// <summary>
        /// Identifies the <see cref="GroupDefinitions"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupDefinitionsProperty;

        /// <summary>
        /// Identifies the <see cref="ValuePath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValuePathProperty;

        /// <summary>
        /// Identifies the <see cref="GroupTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupTemplateProperty;

        /// <summary>
        /// Identifies the <see cref="LeafTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LeafTemplateProperty;

        /// <summary>
        /// Identifies the <see cref="LabelPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelPathProperty;

        /// <summary>
        /// Identifies the <see cref="LabelFormat"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelFormatProperty;

        /// <summary>
        /// Identifies the <see cref="ToolTipPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipPathProperty;

        /// <summary>
        /// Identifies the <see cref="ToolTipFormat"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipFormatProperty;

        /// <summary>
        /// Identifies the <see cref="ToolTipTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipTemplateProperty;

        /// <summary>
        /// Identifies the <see cref="LeafItemStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LeafItemStyleProperty;

        /// <summary>
        /// Key for the read-only LeafMappings property; only this class can set the value, which
        /// happens once in the constructor.
        /// </summary>
        private static readonly DependencyPropertyKey LeafMappingsPropertyKey;

        /// <summary>
        /// Registers every dependency property. Only ValuePath, GroupDefinitions and the two
        /// templates have change callbacks, so changing the label, tooltip or LeafItemStyle values
        /// has no immediate effect here; they are read the next time Rebind or SynchronizeMappings
        /// runs.
        /// </summary>
        static RadPivotMap()
        {
            // No default value is given, so GroupDefinitions starts as null and the constructor's
            // assignment is a real change that fires OnGroupDefinitionsChanged.
            GroupDefinitionsProperty = DependencyProperty.Register("GroupDefinitions", typeof(GroupDefinitionCollection), typeof(RadPivotMap), new PropertyMetadata(OnGroupDefinitionsChanged));

            // Defaults to the empty string, which AddGroupDescriptors treats as "no value path"
            // and leaves the descriptors' aggregates untouched.
            ValuePathProperty = DependencyProperty.Register("ValuePath", typeof(string), typeof(RadPivotMap), new PropertyMetadata(string.Empty, OnValuePathChanged));

            GroupTemplateProperty = DependencyProperty.Register("GroupTemplate", typeof(HierarchicalDataTemplate), typeof(RadPivotMap), new PropertyMetadata(OnGroupTemplateChanged));

            LeafTemplateProperty = DependencyProperty.Register("LeafTemplate", typeof(DataTemplate), typeof(RadPivotMap), new PropertyMetadata(OnLeafTemplateChanged));

            LabelPathProperty = DependencyProperty.Register("LabelPath", typeof(string), typeof(RadPivotMap), new PropertyMetadata());

            LabelFormatProperty = DependencyProperty.Register("LabelFormat", typeof(string), typeof(RadPivotMap), new PropertyMetadata());

            ToolTipPathProperty = DependencyProperty.Register("ToolTipPath", typeof(string), typeof(RadPivotMap), new PropertyMetadata());

            ToolTipFormatProperty = DependencyProperty.Register("ToolTipFormat", typeof(string), typeof(RadPivotMap), new PropertyMetadata());

            ToolTipTemplateProperty = DependencyProperty.Register("ToolTipTemplate", typeof(DataTemplate), typeof(RadPivotMap), new PropertyMetadata());

            LeafItemStyleProperty = DependencyProperty.Register("LeafItemStyle", typeof(Style), typeof(RadPivotMap), new PropertyMetadata());

            LeafMappingsPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("LeafMappings", typeof(ObjectMappingCollection), typeof(RadPivotMap), new PropertyMetadata());

            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadPivotMap), new FrameworkPropertyMetadata(typeof(RadPivotMap)));

            // The public identifier is taken from the key only after the key has been registered,
            // because the key is what creates the property.
            LeafMappingsProperty = RadPivotMap.LeafMappingsPropertyKey.DependencyProperty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadPivotMap"/> class.
        /// </summary>
        public RadPivotMap()
        {
            TelerikLicense.Verify(this);

            // This step and the next run before any collections exist, because assigning
            // GroupDefinitions below already triggers mapping and layout synchronization.
            this.DataMappingSelector = new GroupDataMappingSelector();

            // The selector is built while GroupTemplate and LeafTemplate still hold their null
            // defaults; later template changes are pushed into it by OnGroupTemplateChanged and
            // OnLeafTemplateChanged.
            this.ItemTemplateSelector = this.CreateDefaultTemplateSelector();

            ObjectMappingCollection leafMappings = new ObjectMappingCollection();
            // The handler is attached before the collection is stored, so every mapping added
            // later, including from markup, gets the leaf marker.
            leafMappings.CollectionChanged += this.OnLeafMappingsCollectionChanged;
            this.SetValue(RadPivotMap.LeafMappingsPropertyKey, leafMappings);

            // DataItems must exist before GroupDefinitions is assigned, since that assignment
            // clears and refills DataItems.GroupDescriptors.
            this.DataItems = new DataItemCollection();
            this.DataItems.CollectionChanged += this.OnDataItemsCollectionChanged;

            // Assigned last because its change callback calls SynchronizeMappings, which
            // enumerates LeafMappings, and touches DataItems; both are created above. Rebind does
            // nothing yet because the control is not initialized.
            this.GroupDefinitions = new GroupDefinitionCollection();
        }

        /// <summary>
        /// Gets or sets the group definitions.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the group definitions.")]
        public GroupDefinitionCollection GroupDefinitions
        {
            get
            {
                return (GroupDefinitionCollection)this.GetValue(RadPivotMap.GroupDefinitionsProperty);
            }
            set
            {
                // Replacing the collection moves the change handlers from the old collection and
                // its definitions to the new one, then resynchronizes everything; assigning the
                // same instance again is ignored by the callback.
                this.SetValue(RadPivotMap.GroupDefinitionsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value path.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the value path.")]
        public string ValuePath
        {
            get
            {
                return (string)this.GetValue(RadPivotMap.ValuePathProperty);
            }
            set
            {
                this.SetValue(RadPivotMap.ValuePathProperty, value);
            }
        }

        /// <summary>
        /// Gets the leaf value mappings.
        /// </summary>
        [System.ComponentModel.Description("Gets the leaf value mappings.")]
        public ObjectMappingCollection LeafMappings
        {
            get
            {
                // Never null after construction; entries added to it receive the leaf marker
                // before mappings are resynchronized.
                return (ObjectMappingCollection)this.GetValue(RadPivotMap.LeafMappingsProperty);
            }
        }

        /// <summary>
        /// Gets or sets the group template.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the group template.")]
        public HierarchicalDataTemplate GroupTemplate
        {
            get
            {
                return (HierarchicalDataTemplate)this.GetValue(RadPivotMap.GroupTemplateProperty);
            }
            set
            {
                this.SetValue(RadPivotMap.GroupTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the leaf template.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the leaf template.")]
        public DataTemplate LeafTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(RadPivotMap.LeafTemplateProperty);
            }
            set
            {
                this.SetValue(RadPivotMap.LeafTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the label path.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the label path.")]
        public string LabelPath
        {
            get
            {
                return (string)this.GetValue(RadPivotMap.LabelPathProperty);
            }
            set
            {
                this.SetValue(RadPivotMap.LabelPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the label format.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the label format.")]
        public string LabelFormat
        {
            get
            {
                return (string)this.GetValue(RadPivotMap.LabelFormatProperty);
            }
            set
            {
                this.SetValue(RadPivotMap.LabelFormatProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the tool tip path.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the tool tip path.")]
        public string ToolTipPath
        {
            get
            {
                return (string)this.GetValue(RadPivotMap.ToolTipPathProperty);
            }
            set
            {
                this.SetValue(RadPivotMap.ToolTipPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the tool tip format.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the tool tip format.")]
        public string ToolTipFormat
        {
            get
            {
                return (string)this.GetValue(RadPivotMap.ToolTipFormatProperty);
            }
            set
            {
                this.SetValue(RadPivotMap.ToolTipFormatProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the tool tip template.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the tool tip template.")]
        public DataTemplate ToolTipTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(RadPivotMap.ToolTipTemplateProperty);
            }
            set
            {
                this.SetValue(RadPivotMap.ToolTipTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style for the leaf items.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the style for the leaf items.")]
        public Style LeafItemStyle
        {
            get
            {
                return (Style)this.GetValue(RadPivotMap.LeafItemStyleProperty);
            }
            set
            {
                this.SetValue(RadPivotMap.LeafItemStyleProperty, value);
            }
        }

        /// <summary>
        /// Root of the grouped data built by ProcessGroupedData; it stays null while the data is
        /// flat. Rebind clears it before building again, and a Reset of the data items re-points it
        /// to the view's current root group.
        /// </summary>
        private PivotMapGroupData RootGroup { get; set; }

        /// <summary>
        /// Called when the implementing type has completed (perhaps declarative) initialization.
        /// </summary>
        /// <remarks>
        /// Typically, the debugger jumps to the beginning of the <see cref="M:System.Windows.Markup.ISupportInitialize.EndInit"/> method when the call to it is hit. However, if the caller has
        /// disabled Just-My-Code stepping, the debugger will not stop and instead will break at the first subsequent method call that is subject to debugger stepping.
        ///             </remarks>
        public override void EndInit()
        {
            base.EndInit();
            // The base initialization must complete first, because Rebind returns early while
            // IsInitialized is false; this is the first point at which data is actually built.
            this.Rebind();
        }

        /// <summary>
        /// Gets the definition layout strategies.
        /// </summary>
        /// <returns>An enumerable collection of layout strategies.</returns>
        internal override IEnumerable<LayoutStrategyBase> GetDefinitionLayoutStrategies()
        {
            // An empty list is returned when GroupDefinitions is null, so callers can always
            // enumerate the result.
            IEnumerable<LayoutStrategyBase> strategies = new List<LayoutStrategyBase>();

            if (this.GroupDefinitions != null)
            {
                // Definitions without a layout strategy are skipped, so positions in the result do
                // not match group levels; each strategy carries its own marker instead. The
                // sequence is lazy and reflects the definitions at the time it is enumerated.
                strategies = this.GroupDefinitions.Where<PivotMapGroupDefinitionBase>(definition => definition.LayoutStrategy != null)
                    .Select<PivotMapGroupDefinitionBase, LayoutStrategyBase>(definition => definition.LayoutStrategy);
            }

            return strategies;

        }

        /// <summary>
        /// Returns		
        ///         A new, derived object for this control.
        ///             </summary>
        /// <returns>
        /// An automation peer for this <see cref="T:Telerik.Windows.Controls.RadPivotMap"/>.
        ///             </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RadPivotMapAutomationPeer(this);
        }

        /// <summary>
        /// This method is called whenever the <see cref="P:Telerik.Windows.Controls.TreeMap.RadTreeMapBase.ItemsSource"/> property is being changed.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldData, IEnumerable newData)
        {
            // The base handles its own bookkeeping first; afterwards the data is fed to DataItems
            // so grouping and aggregation apply to it.
            base.OnItemsSourceChanged(oldData, newData);

            if (newData != null)
            {
                this.DataItems.SetItemsSource(newData);
            }
            else
            {
                // With no items source the collection is emptied rather than left holding the
                // previous data, and Rebind then produces an empty view.
                this.DataItems.ClearItemsSource();
            }
            this.Rebind();
        }

        protected override void OnLayoutStrategyChanged(object sender, LayoutStrategyBase newValue)
        {
            if (newValue != null)
            {
                // Tagging the control-level strategy with the root marker keeps it apart from the
                // per-definition strategies, which apply to numbered group levels.
                newValue.Marker = GroupMarker.CreateRootGroupMarker();
            }
            this.SynchronizeLayoutStrategies();
        }

        private static void OnGroupTemplateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadPivotMap pivotMap = sender as RadPivotMap;
            // Template updates only reach the selector when it is still a
            // DefaultGroupTemplateSelector; if ItemTemplateSelector was replaced with another
            // type, the new template is not forwarded.
            DefaultGroupTemplateSelector selector = pivotMap.ItemTemplateSelector as DefaultGroupTemplateSelector;
            if (selector != null)
            {
                selector.GroupTemplate = e.NewValue as HierarchicalDataTemplate;
            }
        }

        private static void OnLeafTemplateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadPivotMap pivotMap = sender as RadPivotMap;
            DefaultGroupTemplateSelector selector = pivotMap.ItemTemplateSelector as DefaultGroupTemplateSelector;
            if (selector != null)
            {
                selector.LeafTemplate = e.NewValue as DataTemplate;
            }
        }

        private static void OnGroupDefinitionsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Skips the rewiring when the same collection instance is assigned again, so handlers
            // are not attached twice.
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            GroupDefinitionCollection oldValue = e.OldValue as GroupDefinitionCollection;
            GroupDefinitionCollection newValue = e.NewValue as GroupDefinitionCollection;
            RadPivotMap pivotMap = sender as RadPivotMap;

            if (oldValue != null)
            {
                oldValue.CollectionChanged -= pivotMap.OnGroupDefinitionsCollectionChanged;
            }

            if (newValue != null)
            {
                newValue.CollectionChanged += pivotMap.OnGroupDefinitionsCollectionChanged;
            }

            // Both whole collections are passed so every definition of the old collection is
            // unhooked and every definition of the new one is hooked.
            pivotMap.SynchronizeGroupDefinitions(oldValue, newValue);
        }

        private static void OnValuePathChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadPivotMap pivotMap = sender as RadPivotMap;

            // Rebind passes the new path to each PivotMapGroupData it creates; before
            // initialization it returns without building.
            pivotMap.Rebind();
        }

        private void Rebind()
        {
            // Before initialization properties can arrive in any order, so building is deferred to
            // EndInit instead of running once per property set.
            if (!this.IsInitialized)
            {
                return;
            }

            if (this.RootGroup != null)
            {
                // The previous grouped root is cleared and dropped; if the new data is flat,
                // RootGroup stays null, which is how the Reset branch of
                // OnDataItemsCollectionChanged tells the two cases apart.
                this.RootGroup.Clear();
                this.RootGroup = null;
            }

            IEnumerable<TreeMapData> data = this.ProcessData(this.DataItems);

            this.SetDataView(data);
        }

        private void SynchronizeMappings()
        {
            // Builds one combined list in a fixed order: leaf mappings, then each definition's
            // mappings in definition order, then per-definition style mappings, then the
            // LeafItemStyle mapping last.
            IEnumerable<ObjectMappingBase> mappings = this.LeafMappings;

            if (this.GroupDefinitions != null)
            {
                IEnumerable<ObjectMappingBase> groupMappings = this.GroupDefinitions.SelectMany(definition => definition.Mappings);
                mappings = mappings.Concat(groupMappings);
            }

            List<ObjectMappingBase> styleMappings = this.SynchronizeStyleMappings();
            // Null when LeafItemStyle is unset, in which case no leaf style mapping is added.
            StyleMapping leafStyleMapping = this.CreateLeafStyleMapping();

            if (leafStyleMapping != null)
            {
                styleMappings.Add(leafStyleMapping);
            }

            IEnumerable<ObjectMappingBase> allMappings = mappings.Concat(styleMappings);

            this.SetMappings(allMappings);
        }

        private List<ObjectMappingBase> SynchronizeStyleMappings()
        {
            List<ObjectMappingBase> styleMappings = new List<ObjectMappingBase>();

            if (this.GroupDefinitions != null)
            {
                // The loop index sets the marker, so a StyleMapping on the first definition gets
                // group marker 1, the second 2, and so on, matching GroupLevel in
                // SynchronizeGroupDefinitions.
                for (int i = 0; i < this.GroupDefinitions.Count; i++)
                {
                    PivotMapGroupDefinitionBase groupDefinition = this.GroupDefinitions[i];

                    if (groupDefinition.StyleMapping != null)
                    {
                        // The marker is rewritten on every call, so reordering definitions moves
                        // each style mapping to its new level.
                        groupDefinition.StyleMapping.Marker = GroupMarker.CreateGroupMarker(i + 1);
                        styleMappings.Add(groupDefinition.StyleMapping);
                    }
                }
            }

            return styleMappings;
        }

        private StyleMapping CreateLeafStyleMapping()
        {
            if (this.LeafItemStyle == null)
            {
                return null;
            }

            // A new StyleMapping is created on each synchronization, so changing LeafItemStyle
            // takes effect the next time mappings are synchronized.
            return new StyleMapping { ItemStyle = this.LeafItemStyle, Marker = GroupMarker.CreateLeafGroupMarker() };
        }

        /// <summary>
        /// Called for a whole collection swap, with both collections, and for item changes within
        /// the collection, with only the added or removed definitions. Removed definitions are
        /// unhooked, added ones hooked, then levels, mappings, strategies, descriptors and data are
        /// all rebuilt in that order.
        /// </summary>
        private void SynchronizeGroupDefinitions(IEnumerable<PivotMapGroupDefinitionBase> oldItems, IEnumerable<PivotMapGroupDefinitionBase> newItems)
        {
            if (oldItems != null)
            {
                foreach (PivotMapGroupDefinitionBase item in oldItems)
                {
                    item.Mappings.CollectionChanged -= this.OnMappingsCollectionChanged;
                    item.PropertyChanged -= this.OnDefinitionPropertyChanged;
                }
            }

            if (newItems != null)
            {
                foreach (PivotMapGroupDefinitionBase item in newItems)
                {
                    item.Mappings.CollectionChanged += this.OnMappingsCollectionChanged;
                    item.PropertyChanged += this.OnDefinitionPropertyChanged;
                }
            }

            //groupping level, synch mappings
            if (this.GroupDefinitions != null)
            {
                // Levels are 1-based by position: with three definitions, index 0 becomes level 1,
                // index 1 level 2 and index 2 level 3. Level 0 is not used for definitions.
                for (int i = 0; i < this.GroupDefinitions.Count; i++)
                {
                    PivotMapGroupDefinitionBase groupDefinition = this.GroupDefinitions[i];

                    groupDefinition.GroupLevel = i + 1;
                }
            }
            this.SynchronizeMappings();
            this.SynchronizeLayoutStrategies();

            // Descriptors are rebuilt from scratch, so removed or reordered definitions leave no
            // stale grouping behind.
            this.DataItems.GroupDescriptors.Clear();
            this.AddGroupDescriptors();
            this.Rebind();
        }

        private void AddGroupDescriptors()
        {
            if (this.GroupDefinitions == null)
            {
                return;
            }

            // Definitions without a GroupDescriptor add no grouping level. The query is lazy and
            // is enumerated twice below; both passes yield the same descriptor instances because
            // they are read from the definitions.
            IEnumerable<GroupDescriptor> descriptors = this.GroupDefinitions.Select(definition => definition.GroupDescriptor)
                .Where(descriptor => descriptor != null);

            // With a value path each descriptor aggregates that field: a descriptor with no
            // aggregate functions first gets a SumFunction, so for ValuePath "Sales" groups are
            // summed over Sales. If functions already exist, only the first one is pointed at the
            // value path.
            if (!string.IsNullOrEmpty(this.ValuePath))
            {
                foreach (GroupDescriptor descriptor in descriptors)
                {
                    if (descriptor.AggregateFunctions.Count < 1)
                    {
                        descriptor.AggregateFunctions.Add(new SumFunction());
                    }

                    EnumerableSelectorAggregateFunction func = descriptor.AggregateFunctions[0] as EnumerableSelectorAggregateFunction;
                    func.SourceField = this.ValuePath;
                }
            }

            this.DataItems.GroupDescriptors.AddRange(descriptors.Cast<IGroupDescriptor>());
        }

        private void OnGroupDefinitionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Either list may be missing depending on the action; a null list simply skips hooking
            // or unhooking in SynchronizeGroupDefinitions.
            IEnumerable<PivotMapGroupDefinitionBase> oldItems = e.OldItems != null ? e.OldItems.Cast<PivotMapGroupDefinitionBase>() : null;
            IEnumerable<PivotMapGroupDefinitionBase> newItems = e.NewItems != null ? e.NewItems.Cast<PivotMapGroupDefinitionBase>() : null;

            this.SynchronizeGroupDefinitions(oldItems, newItems);
        }

        private void OnMappingsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to a definition's mapping collection rebuilds the full combined mapping
            // list, not just the changed part.
            this.SynchronizeMappings();
        }

        private void OnLeafMappingsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (ObjectMappingBase mapping in e.NewItems)
                {
                    // Only added mappings are tagged; the tag makes them apply to leaf items
                    // rather than to a group level.
                    mapping.Marker = GroupMarker.CreateLeafGroupMarker();
                }
            }

            this.SynchronizeMappings();
        }

        private void OnDefinitionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on a definition resynchronizes layout strategies, which covers a
            // definition getting a new LayoutStrategy; mappings and data are not rebuilt here.
            this.SynchronizeLayoutStrategies();
        }

        private void OnDataItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // No data view exists until a Rebind has run, so there is nothing to patch yet.
            if (this.DataView == null)
            {
                return;
            }

            // Only ungrouped data is patched in place; grouped data is left to the group nodes and
            // only the panel is re-measured below.
            if (this.DataItems.Groups == null || this.DataItems.Groups.Count == 0)
            {
                // In the flat case the view comes from ProcessFlatData, an ObservableCollection,
                // so it supports these list edits.
                IList<TreeMapData> data = this.DataView as IList<TreeMapData>;

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // Only the event's first new item is wrapped and appended.
                        data.Add(this.CreateTreeMapData(e.NewItems[0]));
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // Finds the wrapper by comparing its DataItem reference with the removed
                        // object; First throws if no wrapper matches.
                        data.Remove(data.First(c => c.DataItem == e.OldItems[0]));
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        // The replacement is written at the event's index, which assumes the flat
                        // view is in the same order as DataItems.
                        data[e.NewStartingIndex] = this.CreateTreeMapData(e.NewItems[0]);
                        break;
                    case NotifyCollectionChangedAction.Reset:

                        // A non-null RootGroup means the current view came from a grouped build,
                        // so its children are cleared and it is re-pointed at the collection
                        // view's current root group instead of clearing a flat list.
                        if (this.RootGroup != null)
                        {
                            this.RootGroup.ClearChildren();
                            this.RootGroup.Group = this.DataItems.CollectionView.RootQCVGGroup;
                        }
                        else
                        {
                            data.Clear();
                        }
                        break;
                }
            }

            if (this.RootItem != null)
            {
                // Every change ends by invalidating the items panel's measure so the tree map
                // layout is recomputed with the new values.
                Panel itemsPanel = ItemsControlExtensions.GetItemsPanel(this.RootItem);

                if (itemsPanel != null)
                {
                    itemsPanel.InvalidateMeasure();
                }
            }
        }

        private IEnumerable<TreeMapData> ProcessData(DataItemCollection originalData)
        {
            // A non-null Groups collection selects the grouped build;
            // OnDataItemsCollectionChanged, in contrast, also treats an empty Groups collection as
            // flat.
            if (originalData.Groups != null)
            {
                return this.ProcessGroupedData(originalData);
            }

            return this.ProcessFlatData(originalData);
        }

        private IEnumerable<TreeMapData> ProcessFlatData(DataItemCollection originalData)
        {
            // Each data item becomes its own node configured like grouped nodes.
            IEnumerable<TreeMapData> map = originalData.Cast<object>().Select(p => this.CreateTreeMapData(p));

            // Materialized into an ObservableCollection so OnDataItemsCollectionChanged can later
            // add, remove and replace entries in place.
            return new System.Collections.ObjectModel.ObservableCollection<TreeMapData>(map);
        }

        private IEnumerable<TreeMapData> ProcessGroupedData(DataItemCollection originalData)
        {
            // Wraps the collection view's root group with the value path; its children become the
            // top-level items of the map.
            PivotMapGroupData map = new PivotMapGroupData(originalData.CollectionView.RootQCVGGroup, this.ValuePath);
            map.ConfigureItem(this.LabelPath, this.LabelFormat, this.ToolTipPath, this.ToolTipFormat, this.ToolTipTemplate);

            // Stored so the next Rebind can clear it and a Reset of the data items can re-point
            // it.
            this.RootGroup = map;

            return map.GetChildrenIntern();
        }

        private TreeMapData CreateTreeMapData(object item)
        {
            // Uses the same value path and label, format and tooltip settings as grouped nodes, so
            // flat and grouped items display alike.
            PivotMapGroupData map = new PivotMapGroupData(item, this.ValuePath, 0);
            map.ConfigureItem(this.LabelPath, this.LabelFormat, this.ToolTipPath, this.ToolTipFormat, this.ToolTipTemplate);

            return map;
        }

        private DataTemplateSelector CreateDefaultTemplateSelector()
        {
            DefaultGroupTemplateSelector selector = new DefaultGroupTemplateSelector();
            // Copies the templates current at creation time; in the constructor both are still
            // null.
            selector.GroupTemplate = this.GroupTemplate;
            selector.LeafTemplate = this.LeafTemplate;

            return selector;
        }
    }
}
