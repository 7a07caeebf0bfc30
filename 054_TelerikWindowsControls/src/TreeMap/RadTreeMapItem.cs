/*
 * A tree map tile that also hosts nested tiles. When each child container is generated, the parent
 * pushes its brushes, selector, mappings and layout strategies onto it, and the child passes them
 * on to its own children. Once the item is initialized, the mappings that the DataMappingSelector
 * finds eligible are prepared, applied and remembered so they can be cleared later. The last
 * eligible layout strategy becomes the panel's algorithm. The item tracks the minimum and maximum
 * Value of its data children and re-applies colorizers when that range changes. A left click
 * toggles IsSelected, which is coerced to false unless selection is enabled, and reports the
 * change to the parent tree map.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Automation.Peers;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.TreeMap
{
    [TemplateVisualState(Name = RadTreeMapItem.StateNormal, GroupName = "CommonStates")]
    [TemplateVisualState(Name = RadTreeMapItem.StatePressed, GroupName = "FocusStates")]
    [TemplateVisualState(Name = RadTreeMapItem.StateMouseOver, GroupName = "FocusStates")]
    public sealed class RadTreeMapItem : HeaderedItemsControl
    {
        /// <summary>
        /// Visual state names. Pressed is shown while the item is selected and takes priority over
        /// MouseOver (see ToggleStates).
        /// </summary>
        internal const string StateMouseOver = "MouseOver";
        internal const string StateNormal = "Normal";
        internal const string StatePressed = "Pressed";

        #region DependencyProperties

        /// <summary>
        /// AffectsParentMeasure means that changing a tile's Value triggers a new measure pass on
        /// the panel hosting it, so the layout is recomputed.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(double),
            typeof(RadTreeMapItem),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        /// <summary>
        /// A change is pushed to every realized child and then re-applied to this item.
        /// </summary>
        public static readonly DependencyProperty MappingsProperty =
            DependencyProperty.Register("Mappings",
            typeof(IEnumerable<ObjectMappingBase>),
            typeof(RadTreeMapItem),
            new PropertyMetadata(OnMappingsChanged));

        public static readonly DependencyProperty LayoutStrategiesProperty =
            DependencyProperty.Register("LayoutStrategies",
            typeof(IEnumerable<LayoutStrategyBase>),
            typeof(RadTreeMapItem),
            new PropertyMetadata(OnLayoutStrategiesChanged));

        public static readonly DependencyProperty DataMappingSelectorProperty =
            DependencyProperty.Register("DataMappingSelector",
            typeof(DataMappingSelector),
            typeof(RadTreeMapItem),
            new PropertyMetadata());

        public static readonly DependencyProperty ChildrenBackgroundBrushProperty =
            DependencyProperty.Register("ChildrenBackgroundBrush",
            typeof(Brush),
            typeof(RadTreeMapItem),
            new PropertyMetadata());

        public static readonly DependencyProperty ChildrenForegroundBrushProperty =
            DependencyProperty.Register("ChildrenForegroundBrush",
            typeof(Brush),
            typeof(RadTreeMapItem),
            new PropertyMetadata());

        public static readonly DependencyProperty ChildrenBorderBrushProperty =
            DependencyProperty.Register("ChildrenBorderBrush",
            typeof(Brush),
            typeof(RadTreeMapItem),
            new PropertyMetadata());

        public static readonly DependencyProperty HeaderEffectProperty =
            DependencyProperty.Register("HeaderEffect",
            typeof(Effect),
            typeof(RadTreeMapItem),
            new PropertyMetadata());

        /// <summary>
        /// The public read-only identifier is filled from IsHoveredPropertyKey in the static
        /// constructor. The static field initializers run first, so the key already exists at that
        /// point.
        /// </summary>
        public static readonly DependencyProperty IsHoveredProperty;

        private static readonly DependencyPropertyKey IsHoveredPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly("IsHovered",
            typeof(bool),
            typeof(RadTreeMapItem),
            new PropertyMetadata(OnIsHoveredChanged));

        /// <summary>
        /// The coercion callback forces this to false unless the item has data and its tree map
        /// allows selection.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyPropertyExtensions.Register("IsSelected",
            typeof(bool),
            typeof(RadTreeMapItem),
            new PropertyMetadata(false, OnIsSelectedChanged, CoerceIsSelected));

        #endregion

        /// <summary>
        /// Records exactly the mappings applied by ApplyValueMappers. RemoveValueMappers clears
        /// these, and OnChildrenDataRangeChanged picks its colorizers from them.
        /// </summary>
        private readonly List<ObjectMappingBase> appliedMappings = new List<ObjectMappingBase>();

        /// <summary>
        /// Set only when a strategy is found and applied. RemoveLayoutStrategy clears its value
        /// from the item but leaves this field set.
        /// </summary>
        private LayoutStrategyBase appliedLayoutStrategy;

        /// <summary>
        /// Lazily resolved cache for ParentTreeMap.
        /// </summary>
        private RadTreeMapBase parentTreeMap;

        static RadTreeMapItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadTreeMapItem),
                new FrameworkPropertyMetadata(typeof(RadTreeMapItem)));
            RadTreeMapItem.IsHoveredProperty = RadTreeMapItem.IsHoveredPropertyKey.DependencyProperty;
        }

        public RadTreeMapItem()
        {
            // Sets the tooltip between-show delay to zero for every tile.
            RadToolTipService.SetBetweenShowDelay(this, 0);
        }
        
        #region Properties

        [Description("Gets or sets the value.")]
        public double Value
        {
            get
            {
                return (double)GetValue(RadTreeMapItem.ValueProperty);
            }
            set
            {
                SetValue(RadTreeMapItem.ValueProperty, value);
            }
        }

        [Description("Gets or sets the value mappings.")]
        public IEnumerable<ObjectMappingBase> Mappings
        {
            get
            {
                return (IEnumerable<ObjectMappingBase>)GetValue(MappingsProperty);
            }
            set
            {
                SetValue(MappingsProperty, value);
            }
        }

        [Description("Gets or sets the layout strategies.")]
        public IEnumerable<LayoutStrategyBase> LayoutStrategies
        {
            get
            {
                return (IEnumerable<LayoutStrategyBase>)GetValue(LayoutStrategiesProperty);
            }
            set
            {
                SetValue(LayoutStrategiesProperty, value);
            }
        }

        [Description("Gets or sets the data mapping selector.")]
        public DataMappingSelector DataMappingSelector
        {
            get
            {
                return (DataMappingSelector)GetValue(DataMappingSelectorProperty);
            }
            set
            {
                SetValue(DataMappingSelectorProperty, value);
            }
        }

        [Description("Gets or sets the children brush.")]
        public Brush ChildrenBackgroundBrush
        {
            get
            {
                return (Brush)GetValue(RadTreeMapItem.ChildrenBackgroundBrushProperty);
            }
            set
            {
                SetValue(RadTreeMapItem.ChildrenBackgroundBrushProperty, value);
            }
        }

        [Description("Gets or sets the children foreground brush.")]
        public Brush ChildrenForegroundBrush
        {
            get
            {
                return (Brush)GetValue(RadTreeMapItem.ChildrenForegroundBrushProperty);
            }
            set
            {
                SetValue(RadTreeMapItem.ChildrenForegroundBrushProperty, value);
            }
        }

        [Description("Gets or sets the children border brush.")]
        public Brush ChildrenBorderBrush
        {
            get
            {
                return (Brush)GetValue(RadTreeMapItem.ChildrenBorderBrushProperty);
            }
            set
            {
                SetValue(RadTreeMapItem.ChildrenBorderBrushProperty, value);
            }
        }

        [Description("Gets or sets a value indicating if the mouse is over this item.")]
        public bool IsHovered
        {
            get
            {
                return (bool)GetValue(RadTreeMapItem.IsHoveredProperty);
            }
            internal set
            {
                SetValue(RadTreeMapItem.IsHoveredPropertyKey, value);
            }
        }

        [Description("Gets or sets a value indicating if this item is selected.")]
        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(RadTreeMapItem.IsSelectedProperty);
            }
            set
            {
                SetValue(RadTreeMapItem.IsSelectedProperty, value);
            }
        }

        [Description("Gets or sets the effect applied on the Header.")]
        public Effect HeaderEffect
        {
            get
            {
                return (Effect)GetValue(HeaderEffectProperty);
            }
            set
            {
                SetValue(HeaderEffectProperty, value);
            }
        }

        /// <summary>
        /// Minimum and maximum Value of the TreeMapData children. This stays null until
        /// CalculateDataRange first sees a non-empty set.
        /// </summary>
        internal SelectionRange<double> ChildrenDataRange
        {
            get;
            private set;
        }

        /// <summary>
        /// Looks up the tree map ancestor on first use and caches it. While no ancestor is found,
        /// the lookup repeats on each access and returns null.
        /// </summary>
        internal RadTreeMapBase ParentTreeMap
        {
            get
            {
                if (this.parentTreeMap == null)
                {
                    this.parentTreeMap = this.GetParent<RadTreeMapBase>();
                }

                return this.parentTreeMap;
            }
        }

        #endregion

        /// <summary>
        /// Before initialization the change handlers return early. They are called again here,
        /// after base.EndInit has marked the item initialized, so values set during initialization
        /// are applied once.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();

            this.OnMappingsChanged();
            this.OnLayoutStrategiesChanged();
        }

        /// <summary>
        /// Returns only children whose containers have been generated and are RadTreeMapItems, in
        /// item order. Unrealized items are skipped. The result is a read-only snapshot.
        /// </summary>
        internal IEnumerable<RadTreeMapItem> GetChildren()
        {
            var children = new List<RadTreeMapItem>();
            for (int i = 0; i < this.Items.Count; i++)
            {
                var child = this.ItemContainerGenerator.ContainerFromIndex(i) as RadTreeMapItem;
                if (child != null)
                {
                    children.Add(child);
                }
            }

            return children.AsReadOnly();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeMapItem();
        }

        /// <summary>
        /// A RadTreeMapItem placed directly in Items serves as its own container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeMapItem;
        }

        /// <summary>
        /// Marking the bubbling event handled keeps enclosing tiles, which are also
        /// RadTreeMapItems, from toggling their own selection on the same click.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;

            // The toggle passes through CoerceIsSelected. When selection is disabled, the value
            // stays false and no change callback runs.
            this.IsSelected = !this.IsSelected;

            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(RadTreeMapItem));
        }

        #region Automation

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RadTreeMapItemAutomationPeer(this);
        }

        #endregion

        /// <summary>
        /// For a Replace action, only the first new item is inspected: if its Children is an
        /// ICollectionView, that view is refreshed. The children's data range is recalculated after
        /// every kind of collection change.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                var item = e.NewItems[0] as TreeMapHierarchicalData;
                var collectionView = item != null ? item.Children as ICollectionView : null;
                if (collectionView != null)
                {
                    collectionView.Refresh();
                }
            }

            this.CalculateDataRange();
        }

        /// <summary>
        /// Configures the child from this item's settings. It then subscribes to the data item's
        /// PropertyChanged so that Value edits update ChildrenDataRange.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            var treemapItem = element as RadTreeMapItem;
            this.PrepareTreemapItem(treemapItem);

            var treeData = item as TreeMapData;
            if (treeData != null)
            {
                treeData.PropertyChanged += new PropertyChangedEventHandler(OnChildItemPropertyChanged);
            }
        }

        /// <summary>
        /// Unsubscribes the handler added in PrepareContainerForItemOverride. A new delegate with
        /// the same target and method compares equal, so the removal matches.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var treeData = item as TreeMapData;
            if (treeData != null)
            {
                treeData.PropertyChanged -= new PropertyChangedEventHandler(this.OnChildItemPropertyChanged);
            }

            base.ClearContainerForItemOverride(element, item);
        }

        /// <summary>
        /// Propagates the new mappings to the realized children first, then re-applies them on this
        /// item.
        /// </summary>
        private static void OnMappingsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as RadTreeMapItem;
            item.SetChildrenValueMappers(e.NewValue as IEnumerable<ObjectMappingBase>);
            item.OnMappingsChanged();
        }

        /// <summary>
        /// Same order as OnMappingsChanged: children receive the strategies first, then this item's
        /// applied strategy is replaced.
        /// </summary>
        private static void OnLayoutStrategiesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as RadTreeMapItem;
            item.SetChildrenLayoutStrategies(e.NewValue as IEnumerable<LayoutStrategyBase>);
            item.OnLayoutStrategiesChanged();
        }

        private static void OnIsHoveredChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as RadTreeMapItem;
            item.ToggleStates();
        }

        /// <summary>
        /// Updates the visual state, then reports the new selection to the parent tree map.
        /// </summary>
        private static void OnIsSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadTreeMapItem item = sender as RadTreeMapItem;
            item.ToggleStates();
            item.Select(item.IsSelected);
        }

        /// <summary>
        /// Keeps the requested value only when DataContext is set, a parent tree map exists, and
        /// its IsSelectionEnabled is true; otherwise it returns false. For example, a click on a
        /// tile whose tree map has selection disabled requests true and gets false.
        /// </summary>
        private static object CoerceIsSelected(DependencyObject sender, object value)
        {
            RadTreeMapItem item = sender as RadTreeMapItem;
            if (item.DataContext != null && item.ParentTreeMap != null && item.ParentTreeMap.IsSelectionEnabled)
            {
                return value;
            }

            return false;
        }

        /// <summary>
        /// Brushes are copied only when set, so a child's own or styled brushes survive otherwise.
        /// Selector, mappings and strategies are always copied, even when null, and the child's
        /// change callbacks then carry them further down. The hand cursor marks tiles as clickable
        /// while selection is enabled.
        /// </summary>
        private void PrepareTreemapItem(RadTreeMapItem treemapItem)
        {
            if (treemapItem == null)
            {
                return;
            }

            if (this.ChildrenBackgroundBrush != null)
            {
                treemapItem.Background = this.ChildrenBackgroundBrush;
            }

            if (this.ChildrenForegroundBrush != null)
            {
                treemapItem.Foreground = this.ChildrenForegroundBrush;
            }

            if (this.ChildrenBorderBrush != null)
            {
                treemapItem.BorderBrush = this.ChildrenBorderBrush;
            }

            treemapItem.DataMappingSelector = this.DataMappingSelector;
            treemapItem.Mappings = this.Mappings;
            treemapItem.LayoutStrategies = this.LayoutStrategies;

            if (this.ParentTreeMap != null)
            {
                if (this.ParentTreeMap.IsSelectionEnabled)
                {
                    treemapItem.Cursor = Cursors.Hand;
                }
                else
                {
                    treemapItem.ClearValue(RadTreeMapItem.CursorProperty);
                }
            }
        }

        /// <summary>
        /// Clears the previously applied mappings before applying the current set, so no mapping's
        /// effect lingers after it is removed from the list.
        /// </summary>
        private void OnMappingsChanged()
        {
            if (!this.IsInitialized)
            {
                return;
            }

            this.RemoveValueMappers();
            this.ApplyValueMappers();
        }

        /// <summary>
        /// The old strategy's Clear runs before the new one is applied.
        /// </summary>
        private void OnLayoutStrategiesChanged()
        {
            if (!this.IsInitialized)
            {
                return;
            }

            this.RemoveLayoutStrategy();
            this.ApplyLayoutStrategy();
        }

        private void SetChildrenValueMappers(IEnumerable<ObjectMappingBase> valueMappers)
        {
            IEnumerable<RadTreeMapItem> currentChildren = this.GetChildren();
            foreach (RadTreeMapItem child in currentChildren)
            {
                child.Mappings = valueMappers;
            }
        }

        private void SetChildrenLayoutStrategies(IEnumerable<LayoutStrategyBase> layoutStrategies)
        {
            IEnumerable<RadTreeMapItem> currentChildren = this.GetChildren();
            foreach (RadTreeMapItem child in currentChildren)
            {
                child.LayoutStrategies = layoutStrategies;
            }
        }

        /// <summary>
        /// If the item has no visual children yet, the template is applied first, so the visual
        /// tree exists when mappings are prepared. Each eligible mapping is prepared, then applied,
        /// in collection order, and then recorded.
        /// </summary>
        private void ApplyValueMappers()
        {
            this.EnsureTemplate();

            this.appliedMappings.Clear();

            IEnumerable<ObjectMappingBase> mappings = this.GetMappings();
            foreach (ObjectMappingBase mapping in mappings)
            {
                mapping.Prepare(this);
                mapping.Apply(this);
                this.appliedMappings.Add(mapping);
            }
        }

        private void EnsureTemplate()
        {
            if (VisualTreeHelper.GetChildrenCount(this) == 0)
            {
                this.ApplyTemplate();
            }
        }

        /// <summary>
        /// Calls Clear on every recorded mapping, then forgets them, so a second call does nothing.
        /// </summary>
        private void RemoveValueMappers()
        {
            foreach (ObjectMappingBase mapping in this.appliedMappings)
            {
                mapping.Clear(this);
            }

            this.appliedMappings.Clear();
        }

        /// <summary>
        /// When no strategy is eligible, nothing is applied and any earlier value stays cleared.
        /// </summary>
        private void ApplyLayoutStrategy()
        {
            LayoutStrategyBase strategy = this.GetLayoutStrategy();

            if (strategy != null)
            {
                strategy.Apply(this);
                this.appliedLayoutStrategy = strategy;
            }
        }

        private void RemoveLayoutStrategy()
        {
            if (this.appliedLayoutStrategy != null)
            {
                this.appliedLayoutStrategy.Clear(this);
            }
        }

        /// <summary>
        /// Returns null without strategies or a selector. Among eligible strategies, the last one
        /// in the collection wins: with [A, B] both eligible, B is used. Unlike mappings,
        /// strategies are not filtered by IsValid.
        /// </summary>
        private LayoutStrategyBase GetLayoutStrategy()
        {
            if (this.LayoutStrategies == null || this.DataMappingSelector == null)
            {
                return null;
            }

            LayoutStrategyBase strategy = this.GetEligibleMappings(this.LayoutStrategies)
                .LastOrDefault();

            return strategy;
        }

        /// <summary>
        /// Returns an empty list without mappings or a selector. Otherwise it returns the mappings
        /// that are both IsValid and eligible, materialized so the filters run once.
        /// </summary>
        private IEnumerable<ObjectMappingBase> GetMappings()
        {
            if (this.Mappings == null || this.DataMappingSelector == null)
            {
                return new List<ObjectMappingBase>();
            }

            IEnumerable<ObjectMappingBase> validMappings = this.Mappings.Where(mapping => mapping.IsValid);
            IEnumerable<ObjectMappingBase> appropriateMappings = GetEligibleMappings(validMappings);

            List<ObjectMappingBase> result = appropriateMappings.ToList();
            return result;
        }

        /// <summary>
        /// Filtering is deferred; the selector is queried when the result is enumerated.
        /// </summary>
        private IEnumerable<T> GetEligibleMappings<T>(IEnumerable<T> validMappings) where T : MappingBase
        {
            IEnumerable<T> appropriateMappings = validMappings.Where(mapping =>
                this.DataMappingSelector.IsDataMappingEligible(mapping, this));
            return appropriateMappings;
        }

        /// <summary>
        /// Does nothing while the parent tree map reports a selection change in progress, so
        /// changes made during that change are not reported back to it. Otherwise it passes the
        /// underlying data item, this container and the new state to ChangeSelection.
        /// </summary>
        private void Select(bool selected)
        {
            if (this.ParentTreeMap.IsSelectionChangeActive)
            {
                return;
            }

            var item = (this.DataContext as TreeMapData).DataItem;

            this.ParentTreeMap.ChangeSelection(item, this, selected);
        }

        /// <summary>
        /// Priority is selected, then hovered, then normal. A selected tile stays Pressed even
        /// while hovered.
        /// </summary>
        private void ToggleStates()
        {
            if (this.IsSelected)
            {
                VisualStateManager.GoToState(this, RadTreeMapItem.StatePressed, true);
                return;
            }

            if (this.IsHovered)
            {
                VisualStateManager.GoToState(this, RadTreeMapItem.StateMouseOver, true);
                return;
            }

            VisualStateManager.GoToState(this, RadTreeMapItem.StateNormal, true);
        }

        /// <summary>
        /// Only TreeMapData items count. With none, the stored range is left unchanged. For child
        /// values 3, 8 and 5, the range becomes (3, 8). Colorizers are re-run only when the new
        /// range compares unequal to the stored one.
        /// </summary>
        private void CalculateDataRange()
        {
            IEnumerable<TreeMapData> items = this.Items.OfType<TreeMapData>();
            if (items.Count() == 0)
                return;

            double min = items.Min(c => c.Value);
            double max = items.Max(c => c.Value);

            var range = new SelectionRange<double>(min, max);
            if (this.ChildrenDataRange != range)
            {
                this.ChildrenDataRange = range;
                this.OnChildrenDataRangeChanged();
            }
        }

        /// <summary>
        /// Range and desaturation colorizers depend on the children's range, so those among the
        /// applied mappings are prepared and applied again. Range colorizers run first, then
        /// desaturation colorizers, regardless of their original order.
        /// </summary>
        private void OnChildrenDataRangeChanged()
        {
            if (this.appliedMappings.Count == 0)
            {
                return;
            }

            IEnumerable<RangeColorizerBase> rangeColorizers = this.appliedMappings.OfType<RangeColorizerBase>();
            IEnumerable<DesaturationColorizer> desaturationColorizers = this.appliedMappings.OfType<DesaturationColorizer>();
            IEnumerable<ObjectMappingBase> mappings = rangeColorizers.Cast<ObjectMappingBase>().Concat(desaturationColorizers.Cast<ObjectMappingBase>());

            foreach (var mapping in mappings)
            {
                mapping.Prepare(this);
                mapping.Apply(this);
            }
        }

        /// <summary>
        /// Only changes to a child's Value can move the range.
        /// </summary>
        private void OnChildItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                this.CalculateDataRange();
            }
        }
    }
}
