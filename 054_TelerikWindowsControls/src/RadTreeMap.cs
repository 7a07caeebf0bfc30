/*
 * Shows hierarchical items as a tree map whose behaviour is driven by the TypeDefinitions
 * collection. The control subscribes to that collection and to each definition's PropertyChanged
 * and Mappings events. Any change is pushed into three shared places: the layout strategies, the
 * mappings passed to SetMappings, and the type-name template table of the
 * DefaultTypeTemplateSelector. The control then rebinds. Rebinding wraps ItemsSource in a
 * HierarchicalDataCollectionView that projects items to TreeMapHierarchicalData using every
 * definition's select descriptors. Rebinding is skipped until the control is initialized, and
 * EndInit performs the first real bind.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls.TreeMap;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// An items control presenting hierarchical data as layered rectangles. 
    /// The size of each rectangle is proportional to the selected numeric 
    /// value associated with that item.
    /// </summary>
    [TelerikToolboxCategory("Visualization")]
    public sealed class RadTreeMap : RadTreeMapBase
    {
        /// <summary>
        /// Identifies the <see cref="TypeDefinitions"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TypeDefinitionsProperty;

        /// <summary>
        /// Identifies the <see cref="DefaultItemTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultItemTemplateProperty;

        /// <summary>
        /// Registers both properties with change callbacks, so assigning a new TypeDefinitions
        /// collection rewires its events and changing DefaultItemTemplate updates the selector.
        /// </summary>
        static RadTreeMap()
        {
            TypeDefinitionsProperty = DependencyProperty.Register("TypeDefinitions", typeof(TypeDefinitionCollection), typeof(RadTreeMap), new PropertyMetadata(OnTypeDefinitionsChanged));
            DefaultItemTemplateProperty = DependencyProperty.Register("DefaultItemTemplate", typeof(DataTemplate), typeof(RadTreeMap), new PropertyMetadata(OnDefaultItemTemplateChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadTreeMap), new FrameworkPropertyMetadata(typeof(RadTreeMap)));
        }

        /// <summary>
        /// Initializes a new instance of the RadTreeMap class.
        /// </summary>
        public RadTreeMap()
        {
            TelerikLicense.Verify(this);

            // Assigning TypeDefinitions here runs OnTypeDefinitionsChanged straight away. An empty
            // collection is attached before any XAML content is added, and its Rebind returns
            // early because the control is not yet initialized.
            this.DataMappingSelector = new HierarchicalDataMappingSelector();
            this.TypeDefinitions = new TypeDefinitionCollection();
            // DefaultItemTemplate and the per-type template table only take effect while
            // ItemTemplateSelector is a DefaultTypeTemplateSelector. A different selector is left
            // untouched.
            this.ItemTemplateSelector = new DefaultTypeTemplateSelector();
        }

        /// <summary>
        /// Gets or sets the type definitions.
        /// </summary>
        [Description("Gets or sets the type definitions.")]
        public TypeDefinitionCollection TypeDefinitions
        {
            get
            {
                return (TypeDefinitionCollection)this.GetValue(RadTreeMap.TypeDefinitionsProperty);
            }
            set
            {
                this.SetValue(RadTreeMap.TypeDefinitionsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the default item template.
        /// </summary>
        [Description("Gets or sets the default item template.")]
        public DataTemplate DefaultItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(RadTreeMap.DefaultItemTemplateProperty);
            }
            set
            {
                this.SetValue(RadTreeMap.DefaultItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// Marks the control as initialized.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            // Before EndInit, IsInitialized is false and Rebind does nothing. This call builds the
            // data view once all XAML-set properties are in place.
            this.Rebind();
        }

        /// <summary>
        /// Gets the collection of layout strategies from the current type definitions.
        /// </summary>
        /// <returns>Collection of a <see cref="LayoutStrategyBase">LayoutStrategyBase</see>.</returns>
        internal override IEnumerable<LayoutStrategyBase> GetDefinitionLayoutStrategies()
        {
            IEnumerable<LayoutStrategyBase> strategies = new List<LayoutStrategyBase>();
            if (this.TypeDefinitions != null)
            {
                // The query is lazy, so it reflects the definitions and their LayoutStrategy
                // values at the time a caller enumerates it. Definitions without a strategy are
                // skipped.
                strategies = this.TypeDefinitions.Where(definition => definition.LayoutStrategy != null).Select(definition => definition.LayoutStrategy);
            }

            return strategies;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new Automation.Peers.RadTreeMapAutomationPeer(this);
        }

        protected override void OnItemsSourceChanged(IEnumerable oldData, IEnumerable newData)
        {
            base.OnItemsSourceChanged(oldData, newData);
            this.Rebind();
        }

        protected override void OnLayoutStrategyChanged(object sender, LayoutStrategyBase newValue)
        {
            if (newValue != null)
            {
                // A strategy set on the control itself is tagged with the root-item marker before
                // all strategies are synchronized.
                newValue.Marker = NodeMarker.CreateRootItemMarker();
            }

            this.SynchronizeLayoutStrategies();
        }

        private static void OnTypeDefinitionsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // This compares references: assigning the same collection instance again does not
            // rewire events or trigger a resync.
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            TypeDefinitionCollection oldTypes = e.OldValue as TypeDefinitionCollection;
            TypeDefinitionCollection newTypes = e.NewValue as TypeDefinitionCollection;

            RadTreeMap owner = sender as RadTreeMap;

            // The old collection's CollectionChanged is removed before the new one is attached, so
            // a replaced collection no longer drives this control.
            if (oldTypes != null)
            {
                owner.DetachTypeDefinitionCollectionChanged(oldTypes);
            }

            if (newTypes != null)
            {
                owner.AttachTypeDefinitionCollectionChanged(newTypes);
            }

            // The item lists are the whole old and new collections, so every old definition is
            // unsubscribed and every new one subscribed, then everything is resynced.
            owner.SynchronizeTypeDefinitions(oldTypes, newTypes);
        }

        private static void OnDefaultItemTemplateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadTreeMap owner = sender as RadTreeMap;
            // The new template becomes the fallback for item types that have no entry in
            // TemplateTable. A null value clears that fallback.
            DefaultTypeTemplateSelector selector = owner.ItemTemplateSelector as DefaultTypeTemplateSelector;
            if (selector != null)
            {
                selector.DefaultTemplate = e.NewValue as DataTemplate;
            }
        }

        private void Rebind()
        {
            if (!this.IsInitialized)
            {
                return;
            }

            // A null ItemsSource gives a null data view, which SetDataView receives as is.
            IEnumerable processedDataSource = this.ProcessData(this.ItemsSource);
            this.SetDataView(processedDataSource);
        }

        private IEnumerable ProcessData(IEnumerable originalData)
        {
            if (originalData == null)
            {
                return null;
            }

            HierarchicalDataCollectionView data = new HierarchicalDataCollectionView(originalData);
            SelectDescriptorCollection descriptors = new SelectDescriptorCollection();
            descriptors.ProjectedType = typeof(TreeMapHierarchicalData);
            // Select descriptors from all definitions are flattened into one collection, and the
            // projection type is TreeMapHierarchicalData.
            IEnumerable<ISelectDescriptor> hierarchicalDescriptors = this.TypeDefinitions != null ? this.TypeDefinitions.SelectMany(typeDefinition => typeDefinition.SelectDescriptors) : Enumerable.Empty<ISelectDescriptor>();
            descriptors.AddRange(hierarchicalDescriptors);

            // Each HierarchySelectDescriptor is handed the same combined collection, so child
            // levels are projected with the full set of descriptors, not only their own.
            foreach (HierarchySelectDescriptor descriptor in hierarchicalDescriptors.OfType<HierarchySelectDescriptor>())
            {
                descriptor.SelectDescriptors = descriptors;
            }

            data.SelectDescriptors = descriptors;
            return data;
        }

        private void SynchronizeMappings()
        {
            IEnumerable<ObjectMappingBase> mappings = null;

            if (this.TypeDefinitions != null)
            {
                // Gathers every definition's mappings plus each non-null StyleMapping. With no
                // TypeDefinitions, SetMappings receives null.
                IEnumerable<ObjectMappingBase> definitionMappings = this.TypeDefinitions.SelectMany(definition => definition.Mappings);
                IEnumerable<ObjectMappingBase> styleMappings = this.TypeDefinitions
                                                                .Where(definition => definition.StyleMapping != null)
                                                                .Select(definition => definition.StyleMapping)
                                                                .Cast<ObjectMappingBase>();
                mappings = definitionMappings.Concat(styleMappings);
            }

            this.SetMappings(mappings);
        }

        private void SynchronizeItemTemplates()
        {
            DefaultTypeTemplateSelector selector = this.ItemTemplateSelector as DefaultTypeTemplateSelector;
            if (selector != null)
            {
                // The table is rebuilt from scratch on every sync. Dictionary.Add throws an
                // ArgumentException when two definitions that have templates share a
                // TargetTypeName.
                selector.TemplateTable.Clear();

                if (this.TypeDefinitions != null)
                {
                    foreach (TreeMapTypeDefinitionBase definition in this.TypeDefinitions.Where(definition => definition.ItemTemplate != null))
                    {
                        // Keys are type names. DefaultTypeTemplateSelector looks them up with
                        // DataItem.GetType().Name, so the short class name, not the full
                        // namespace-qualified name, must match.
                        selector.TemplateTable.Add(definition.TargetTypeName, definition.ItemTemplate);
                    }
                }
            }
        }

        private void OnTypeDefinitionsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // When the event supplies no OldItems or NewItems, null is passed and that side is
            // skipped by SynchronizeTypeDefinitions.
            IEnumerable<TreeMapTypeDefinitionBase> oldItems = e.OldItems != null ? e.OldItems.Cast<TreeMapTypeDefinitionBase>() : null;
            IEnumerable<TreeMapTypeDefinitionBase> newItems = e.NewItems != null ? e.NewItems.Cast<TreeMapTypeDefinitionBase>() : null;

            this.SynchronizeTypeDefinitions(oldItems, newItems);
        }

        private void SynchronizeTypeDefinitions(IEnumerable<TreeMapTypeDefinitionBase> oldItems, IEnumerable<TreeMapTypeDefinitionBase> newItems)
        {
            if (oldItems != null)
            {
                foreach (TreeMapTypeDefinitionBase def in oldItems)
                {
                    // The same handlers are removed and added as pairs, so a definition moved out
                    // of the collection stops triggering resyncs.
                    def.PropertyChanged -= this.DefinitionPropertyChanged;
                    def.Mappings.CollectionChanged -= this.OnTypeDefinitionMappingsCollectionChanged;
                }
            }

            if (newItems != null)
            {
                foreach (TreeMapTypeDefinitionBase def in newItems)
                {
                    def.PropertyChanged += this.DefinitionPropertyChanged;
                    def.Mappings.CollectionChanged += this.OnTypeDefinitionMappingsCollectionChanged;
                }
            }

            // Strategies, mappings and templates are all refreshed before Rebind, so the new data
            // view is built with synchronized state.
            this.SynchronizeLayoutStrategies();
            this.SynchronizeMappings();
            this.SynchronizeItemTemplates();
            this.Rebind();
        }

        private void OnTypeDefinitionMappingsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.SynchronizeMappings();
        }

        private void DefinitionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Each property name triggers only the syncs it affects. LayoutStrategy also resyncs
            // mappings, ItemStyle resyncs mappings because StyleMapping values are part of them,
            // and names not listed here are ignored.
            if (e.PropertyName == "LayoutStrategy")
            {
                this.SynchronizeLayoutStrategies();
                this.SynchronizeMappings();
            }
            else if (e.PropertyName == "ItemStyle")
            {
                this.SynchronizeMappings();
            }
            else if (e.PropertyName == "ItemTemplate")
            {
                this.SynchronizeItemTemplates();
            }
            else if (e.PropertyName == "SelectDescriptors")
            {
                this.Rebind();
            }
        }

        private void AttachTypeDefinitionCollectionChanged(System.Collections.Specialized.INotifyCollectionChanged collection)
        {
            collection.CollectionChanged += this.OnTypeDefinitionsCollectionChanged;
        }

        private void DetachTypeDefinitionCollectionChanged(System.Collections.Specialized.INotifyCollectionChanged collection)
        {
            collection.CollectionChanged -= this.OnTypeDefinitionsCollectionChanged;
        }
    }
}
