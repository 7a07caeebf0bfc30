/*
 * Base TreeMap control that owns read-only data, mapping and layout-strategy properties,
 * single-item selection, hover tracking and a shared tooltip. Selection goes through
 * ChangeSelection, which guards against reentry and calls SetSelection to raise a cancellable
 * tunneling preview event before updating item flags, SelectedItem, SelectedValue and the bubbling
 * event. Each mouse move hit-tests the items under the pointer and feeds the topmost one to both
 * the tooltip logic and, when enabled, the hover logic. Tooltips share one RadToolTip and one
 * DispatcherTimer that moves through initial-delay, show-duration and between-show phases. The
 * active phase is whichever Tick handler is attached, and StopTimers detaches every handler before
 * a new phase begins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Data;
using Telerik.Windows.DragDrop;
namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents the base class for the <see cref="RadTreeMap"/> control.
    /// </summary>
    public abstract class RadTreeMapBase : Control, ISupportInitialize
    {
        /// <summary>
        /// Read-only registrations; only code holding these keys can write the values, and the
        /// public identifiers below expose each key's DependencyProperty.
        /// </summary>
        private static readonly DependencyPropertyKey MappingsPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("Mappings", typeof(IEnumerable<ObjectMappingBase>), typeof(RadTreeMapBase), new PropertyMetadata());

        private static readonly DependencyPropertyKey LayoutStrategiesPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("LayoutStrategies", typeof(IEnumerable<LayoutStrategyBase>), typeof(RadTreeMapBase), new PropertyMetadata());

        private static readonly DependencyPropertyKey DataViewPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("DataView", typeof(IEnumerable), typeof(RadTreeMapBase), new PropertyMetadata());

        private static readonly DependencyPropertyKey DataMappingSelectorPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("DataMappingSelector", typeof(DataMappingSelector), typeof(RadTreeMapBase), new PropertyMetadata());

        private static readonly DependencyPropertyKey SelectedItemPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("SelectedItem", typeof(object), typeof(RadTreeMapBase), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="PreviewSelectionChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent PreviewSelectionChangedEvent = EventManager.RegisterRoutedEvent("PreviewSelectionChanged", RoutingStrategy.Tunnel, typeof(SelectionChangedRoutedEventHandler), typeof(RadTreeMapBase));

        /// <summary>
        /// Identifies the <see cref="SelectionChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedRoutedEventHandler), typeof(RadTreeMapBase));

        /// <summary>
        /// Identifies the <see cref="Mappings"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MappingsProperty = MappingsPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets the collection of layout strategies. 
        /// </summary>
        public static readonly DependencyProperty LayoutStrategiesProperty = LayoutStrategiesPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="DataView"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataViewProperty = DataViewPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="DataMappingSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataMappingSelectorProperty = DataMappingSelectorPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(RadTreeMapBase), new PropertyMetadata(OnItemsSourceChanged));

        /// <summary>
        /// Identifies the <see cref="ItemTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(RadTreeMapBase), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="LayoutStrategy"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LayoutStrategyProperty = DependencyProperty.Register("LayoutStrategy", typeof(LayoutStrategyBase), typeof(RadTreeMapBase), new PropertyMetadata(OnLayoutStrategyChanged));

        /// <summary>
        /// Identifies the <see cref="SelectedItem"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = SelectedItemPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="SelectedValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(object), typeof(RadTreeMapBase), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="SelectedValuePath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(RadTreeMapBase), new PropertyMetadata(null, OnSelectedValuePathChanged));

        /// <summary>
        /// Identifies the <see cref="IsSelectionEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectionEnabledProperty = DependencyProperty.Register("IsSelectionEnabled", typeof(bool), typeof(RadTreeMapBase), new PropertyMetadata(false, OnIsSelectionEnabledChanged));

        /// <summary>
        /// Identifies the <see cref="IsHoverEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsHoverEnabledProperty = DependencyProperty.Register("IsHoverEnabled", typeof(bool), typeof(RadTreeMapBase), new PropertyMetadata(false, OnIsHoverEnabledChanged));

        /// <summary>
        /// Items this control last marked IsHovered and IsSelected; the hover and selection code
        /// keeps at most one of each.
        /// </summary>
        private RadTreeMapItem currentHoveredElement;
        private RadTreeMapItem currentSelectedElement;
        /// <summary>
        /// Cached by the RootItem getter on first successful lookup.
        /// </summary>
        private RadTreeMapItem rootItem;

        /// <summary>
        /// A single timer drives all tooltip phases, so a new phase must detach the previous Tick
        /// handler first.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Item the tooltip logic is following, either the one under the pointer or the owner a
        /// pending timer phase refers to.
        /// </summary>
        private RadTreeMapItem currentElement;
        /// <summary>
        /// Set while the between-show window is open, so moving onto another item shows its tooltip
        /// without the initial delay.
        /// </summary>
        private bool skipInitialShowDelay;
        private RadToolTip defaultTooltip;
        /// <summary>
        /// Kept relative to the root through GetPosition(null) and handed to the tooltip when it
        /// opens.
        /// </summary>
        private Point mousePosition;

        internal RadTreeMapBase()
        {
            // The timer and tooltip exist from construction on, so the mouse handlers can use them
            // without null checks.
            this.SetUpTooltips();
        }

        #region Properties

        /// <summary>
        /// Occurs when the selection changes.
        /// </summary>
        [Description("Occurs when the selection changes.")]
        public event SelectionChangedRoutedEventHandler PreviewSelectionChanged
        {
            add
            {
                // Handlers go into the routed-event store through AddHandler rather than a
                // delegate field, so they take part in tunneling.
                lock (this)
                {
                    this.AddHandler(RadTreeMapBase.PreviewSelectionChangedEvent, value);
                }
            }

            remove
            {
                lock (this)
                {
                    this.RemoveHandler(RadTreeMapBase.PreviewSelectionChangedEvent, value);
                }
            }
        }

        /// <summary>
        /// Occurs when the selection changed.
        /// </summary>
        [Description("Occurs when the selection changed.")]
        public event SelectionChangedRoutedEventHandler SelectionChanged
        {
            add
            {
                lock (this)
                {
                    this.AddHandler(RadTreeMapBase.SelectionChangedEvent, value);
                }
            }

            remove
            {
                lock (this)
                {
                    this.RemoveHandler(RadTreeMapBase.SelectionChangedEvent, value);
                }
            }
        }

        /// <summary>
        /// Gets the data view.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable DataView
        {
            get
            {
                return (IEnumerable)this.GetValue(RadTreeMapBase.DataViewProperty);
            }
        }

        /// <summary>
        /// Gets or sets the items source.
        /// </summary>
        [Description("Gets or sets the items source.")]
        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)this.GetValue(RadTreeMapBase.ItemsSourceProperty);
            }
            set
            {
                this.SetValue(RadTreeMapBase.ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the layout strategy.
        /// </summary>
        [Description("Gets or sets the layout strategy.")]
        public LayoutStrategyBase LayoutStrategy
        {
            get
            {
                return (LayoutStrategyBase)this.GetValue(RadTreeMapBase.LayoutStrategyProperty);
            }
            set
            {
                this.SetValue(RadTreeMapBase.LayoutStrategyProperty, value);
            }
        }

        /// <summary>
        /// Gets the map mappings.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public IEnumerable<ObjectMappingBase> Mappings
        {
            get
            {
                return (IEnumerable<ObjectMappingBase>)this.GetValue(RadTreeMapBase.MappingsProperty);
            }
        }

        /// <summary>
        /// Gets or sets the custom logic for choosing a template used to display each item.
        /// </summary>
        [Description("Gets or sets the custom logic for choosing a template used to display each item.")]
        public DataTemplateSelector ItemTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(RadTreeMapBase.ItemTemplateSelectorProperty);
            }
            set
            {
                this.SetValue(RadTreeMapBase.ItemTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Gets the data mapping selector.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public DataMappingSelector DataMappingSelector
        {
            get
            {
                return (DataMappingSelector)this.GetValue(RadTreeMapBase.DataMappingSelectorProperty);
            }
            // Writes through the key because the property is read-only outside this class
            // hierarchy.
            protected set
            {
                this.SetValue(RadTreeMapBase.DataMappingSelectorPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the layout strategies.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public IEnumerable<LayoutStrategyBase> LayoutStrategies
        {
            get
            {
                return (IEnumerable<LayoutStrategyBase>)this.GetValue(RadTreeMapBase.LayoutStrategiesProperty);
            }
        }

        /// <summary>
        /// Gets the selected item.
        /// </summary>
        [Description("Gets the selected item.")]
        public object SelectedItem
        {
            get
            {
                return this.GetValue(RadTreeMapBase.SelectedItemProperty);
            }
            // Only SetSelection assigns it, after the preview event was not cancelled.
            private set
            {
                this.SetValue(RadTreeMapBase.SelectedItemPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of the SelectedItem, obtained by using SelectedValuePath.
        /// </summary>
        [Description("Gets or sets the value of the SelectedItem, obtained by using SelectedValuePath.")]
        public object SelectedValue
        {
            get
            {
                return this.GetValue(RadTreeMapBase.SelectedValueProperty);
            }
            set
            {
                this.SetValue(RadTreeMapBase.SelectedValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the path that is used to get the SelectedValue from the SelectedItem.
        /// </summary>
        [Description("Gets or sets the path that is used to get the SelectedValue from the SelectedItem.")]
        public string SelectedValuePath
        {
            get
            {
                return (string)this.GetValue(RadTreeMapBase.SelectedValuePathProperty);
            }
            set
            {
                this.SetValue(RadTreeMapBase.SelectedValuePathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if selection is enabled.
        /// </summary>
        [Description("Gets or sets a value indicating if selection is enabled.")]
        public bool IsSelectionEnabled
        {
            get
            {
                return (bool)this.GetValue(RadTreeMapBase.IsSelectionEnabledProperty);
            }
            set
            {
                this.SetValue(RadTreeMapBase.IsSelectionEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if hover is enabled.
        /// </summary>
        [Description("Gets or sets a value indicating if hover is enabled.")]
        public bool IsHoverEnabled
        {
            get
            {
                return (bool)this.GetValue(RadTreeMapBase.IsHoverEnabledProperty);
            }
            set
            {
                this.SetValue(RadTreeMapBase.IsHoverEnabledProperty, value);
            }
        }

        /// <summary>
        /// Written by code outside this class; nothing here reads it.
        /// </summary>
        internal DataItemCollection DataItems { get; set; }

        /// <summary>
        /// True while ChangeSelection runs; any nested ChangeSelection call in that window returns
        /// without effect.
        /// </summary>
        internal bool IsSelectionChangeActive { get; private set; }

        internal RadTreeMapItem RootItem
        {
            get
            {
                // A failed visual-tree search leaves the field null, so the search repeats on the
                // next read until an item exists.
                if (this.rootItem == null)
                {
                    this.rootItem = this.FindChildByType<RadTreeMapItem>();
                }

                return this.rootItem;
            }
        }

        #endregion

        #region Methods

        internal void SetMappings(IEnumerable<ObjectMappingBase> collection)
        {
            this.SetValue(RadTreeMapBase.MappingsPropertyKey, collection);
        }

        internal void SetLayoutStrategies(IEnumerable<LayoutStrategyBase> collection)
        {
            this.SetValue(RadTreeMapBase.LayoutStrategiesPropertyKey, collection);
        }

        /// <summary>
        /// Builds the strategy list with the directly set LayoutStrategy first, then the definition
        /// strategies; for example, a set strategy plus two definition strategies yields three
        /// entries in that order.
        /// </summary>
        internal void SynchronizeLayoutStrategies()
        {
            IEnumerable<LayoutStrategyBase> newValue = new List<LayoutStrategyBase>();

            if (this.LayoutStrategy != null)
            {
                ((IList<LayoutStrategyBase>)newValue).Add(this.LayoutStrategy);
            }

            var explicitDefinitionLayoutStrategies = this.GetDefinitionLayoutStrategies();
            // Concat returns a deferred sequence, so the stored value enumerates the list and the
            // definition sequence again on each pass.
            newValue = newValue.Concat(explicitDefinitionLayoutStrategies);

            this.SetLayoutStrategies(newValue);
        }

        /// <summary>
        /// The base supplies none; derived maps may contribute strategies from their definitions.
        /// </summary>
        internal virtual IEnumerable<LayoutStrategyBase> GetDefinitionLayoutStrategies()
        {
            return new List<LayoutStrategyBase>();
        }

        /// <summary>
        /// Three outcomes: selecting a container that is not current selects it, any call for the
        /// current container clears the selection, and deselecting another container does nothing.
        /// For example, ClearSelection passes (null, null, true); with an item selected, the null
        /// container differs from the current one and SetSelection(null, null, true) clears it.
        /// </summary>
        internal virtual void ChangeSelection(object data, RadTreeMapItem container, bool selected)
        {
            if (this.IsSelectionChangeActive)
            {
                return;
            }

            // Set before any event is raised, so handlers and IsSelected changes that call back in
            // are ignored.
            this.IsSelectionChangeActive = true;

            try
            {
                if (selected && container != this.currentSelectedElement)
                {
                    this.SetSelection(data, container, selected);
                }
                else if (container == this.currentSelectedElement)
                {
                    this.SetSelection(null, null, selected);
                }
            }
            finally
            {
                // Reset in finally so a throwing handler does not leave selection permanently
                // blocked.
                this.IsSelectionChangeActive = false;
            }
        }

        /// <summary>
        /// Called when initialization of a component is completed.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Sets the style key to the base type, so derived controls resolve the style
            // registered for RadTreeMapBase.
            StyleManager.SetDefaultStyleKey(this, typeof(RadTreeMapBase));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The root-relative point goes to the tooltip, while the control-relative point below
            // drives hit testing.
            this.mousePosition = e.GetPosition(null);

            Point position = e.GetPosition(this);
            var items = this.GetElementsInHostCoordinates<RadTreeMapItem>(position);
            // The first element returned is treated as the topmost item under the pointer.
            var topmostItem = items.FirstOrDefault();
            // Tooltip handling runs before the hover check, so tooltips work even when hover is
            // disabled.
            this.ToggleTooltip(items, topmostItem);

            if (!this.IsHoverEnabled)
            {
                return;
            }

            // Moving over empty space keeps the last hovered item; it is cleared on mouse leave or
            // when hover is switched off.
            if (topmostItem != null && topmostItem != this.currentHoveredElement)
            {
                this.UnhoverCurrentElement();
                this.SetCurrentHoverElement(topmostItem);
            }
        }
        
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // Leaving the control hides the tooltip and forgets the tracked item, without opening
            // the between-show window.
            if (this.currentElement != null)
            {
                this.HideTooltip(this.currentElement);
                this.currentElement = null;
            }

            if (this.IsHoverEnabled)
            {
                this.UnhoverCurrentElement();
            }
        }

        protected void SetDataView(IEnumerable collection)
        {
            this.SetValue(RadTreeMapBase.DataViewPropertyKey, collection);
        }

        protected virtual void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Any new source, including null, drops the current selection through the normal
            // selection path and its events.
            this.ClearSelection();
        }

        protected virtual void OnLayoutStrategyChanged(object sender, LayoutStrategyBase newValue)
        {
        }

        protected void ClearSelection()
        {
            // Skips when nothing is selected, so no selection events are raised for an already
            // empty selection.
            if (this.SelectedItem != null)
            {
                this.ChangeSelection(null, null, true);
            }
        }

        private static void OnItemsSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadTreeMapBase).OnItemsSourceChanged(e.OldValue as IEnumerable, e.NewValue as IEnumerable);
        }

        private static void OnLayoutStrategyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadTreeMapBase).OnLayoutStrategyChanged(sender, e.NewValue as LayoutStrategyBase);
        }

        private static void OnSelectedValuePathChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadTreeMapBase map = sender as RadTreeMapBase;
            // Recomputes SelectedValue from the current item using the new path.
            map.UpdateSelectedValue(map.SelectedItem);
        }

        private static void OnIsHoverEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadTreeMapBase map = sender as RadTreeMapBase;
            // Disabling clears the hovered flag at once; enabling needs no action until the next
            // mouse move.
            if (!map.IsHoverEnabled)
            {
                map.UnhoverCurrentElement();
            }
        }

        private static void OnIsSelectionEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadTreeMapBase map = sender as RadTreeMapBase;
            if (!map.IsSelectionEnabled && map.SelectedItem != null)
            {
                // Clears the reentry guard so this deselect always runs. Because the container
                // passed is the current one, ChangeSelection calls SetSelection(null, null,
                // false), which unmarks the item unless the preview is cancelled.
                map.IsSelectionChangeActive = false;
                map.ChangeSelection(map.SelectedItem, map.currentSelectedElement, false);
            }

            // Applies the hand cursor to every descendant while selection is enabled, otherwise
            // clears their local cursor. The root item itself is left unchanged.
            map.ChangeCursor(map.RootItem, map.IsSelectionEnabled ? Cursors.Hand : null);
        }

        private void ChangeCursor(RadTreeMapItem item, Cursor cursor)
        {
            if (item == null)
            {
                return;
            }

            // Depth-first walk; each child is updated before its own children.
            foreach (RadTreeMapItem element in item.GetChildren())
            {
                if (cursor != null)
                {
                    element.Cursor = cursor;
                }
                else
                {
                    element.ClearValue(FrameworkElement.CursorProperty);
                }

                this.ChangeCursor(element, cursor);
            }
        }

        private void UpdateSelectedValue(object selectedItem)
        {
            // A missing item or path yields a null SelectedValue instead of an evaluated path.
            if (selectedItem == null || this.SelectedValuePath == null)
            {
                this.SelectedValue = null;
                return;
            }

            // A getter is built for the item's runtime type on each call; for example, path "Name"
            // on an object with a Name property returns that property's value.
            Func<object, object> valueGetter = DataHelper.CreateExpressionGetter(selectedItem.GetType(), this.SelectedValuePath);
            this.SelectedValue = valueGetter(selectedItem);
        }

        private void UnhoverCurrentElement()
        {
            if (this.currentHoveredElement != null)
            {
                this.currentHoveredElement.IsHovered = false;
            }

            this.currentHoveredElement = null;
        }

        private void SetCurrentHoverElement(RadTreeMapItem element)
        {
            element.IsHovered = true;
            this.currentHoveredElement = element;
        }

        private void SetSelection(object data, RadTreeMapItem container, bool selected)
        {
            // One args instance serves both events: first as the tunneling preview, then, if not
            // cancelled, retagged and raised as the bubbling change.
            SelectionChangedRoutedEventArgs args = new SelectionChangedRoutedEventArgs(PreviewSelectionChangedEvent, data);
            this.RaiseEvent(args);
            // On cancel, the item flags are restored: a given container gets the opposite of the
            // requested state, and a clear request re-marks the still current item as selected.
            if (args.Cancel)
            {
                if (container != null)
                {
                    container.IsSelected = !selected;
                }
                else if (this.currentSelectedElement != null)
                {
                    this.currentSelectedElement.IsSelected = true;
                }

                return;
            }

            if (this.currentSelectedElement != null)
            {
                // The old item stays selected only if it is also the new container; any other
                // request unmarks it.
                this.currentSelectedElement.IsSelected = this.currentSelectedElement == container;
            }

            if (container != null)
            {
                // The comparison uses currentSelectedElement before it is reassigned below, so a
                // new container is marked selected.
                container.IsSelected = this.currentSelectedElement != container;
            }

            // State is updated before SelectionChanged fires, so its handlers read the new
            // SelectedItem and SelectedValue.
            this.currentSelectedElement = container;
            this.SelectedItem = data;
            this.UpdateSelectedValue(data);

            args.RoutedEvent = SelectionChangedEvent;
            this.RaiseEvent(args);
        }
        #endregion

        #region ToolTip implementataion
        public void HideTooltip(RadTreeMapItem item)
        {
            // Items whose tooltip is disabled or empty return early, so the timers and the
            // Unloaded subscription are left untouched for them.
            if (!IsToolTipEnabled(item))
                return;

            this.StopTimers();
            // Detaches the Unloaded handler that ShowTooltip attached.
            item.Unloaded -= this.OnElementUnloaded;
                
            RadToolTip toolTip = this.GetToolTipObject();
            toolTip.IsOpen = false;
        }

        internal RadToolTip GetToolTipObject()
        {
            return this.defaultTooltip;
        }

        private static bool IsToolTipEnabled(RadTreeMapItem o)
        {
            // A tooltip counts as active only when it is enabled and has non-null content.
            bool hasContent = RadTreeMapBase.GetToolTipContent(o) != null;
            bool isEnabled = RadTreeMapBase.GetIsEnabled(o);

            return isEnabled && hasContent;
        }

        private static object GetToolTipContent(RadTreeMapItem item)
        {
            // For TreeMapData items the data object supplies the value unless a local value was
            // set on the item through RadToolTipService, which then takes precedence; the template
            // and enabled lookups below follow the same rule.
            var data = item.DataContext as TreeMapData;
            if (data != null && !item.IsLocalValueSet(RadToolTipService.ToolTipContentProperty))
            {
                return data.ToolTip;
            }

            return RadToolTipService.GetToolTipContent(item);
        }

        private static DataTemplate GetToolTipContentTemplate(RadTreeMapItem item)
        {
            var data = item.DataContext as TreeMapData;
            if (data != null && !item.IsLocalValueSet(RadToolTipService.ToolTipContentTemplateProperty))
            {
                return data.ToolTipTemplate;
            }

            return RadToolTipService.GetToolTipContentTemplate(item);
        }

        private static bool GetIsEnabled(RadTreeMapItem item)
        {
            var data = item.DataContext as TreeMapData;
            if (data != null && !item.IsLocalValueSet(RadToolTipService.IsEnabledProperty))
            {
                return data.ToolTipAvailable;
            }

            return RadToolTipService.GetIsEnabled(item);
        }

        private static void UpdateToolTip(RadToolTip toolTip, RadTreeMapItem owner)
        {
            // The tooltip is shared by all items, so each opening copies the owner's content, data
            // context and placement settings onto it.
            toolTip.Owner = owner;
            toolTip.DataContext = owner.DataContext;
            toolTip.Content = RadTreeMapBase.GetToolTipContent(owner);
            DataTemplate contentTemplate = RadTreeMapBase.GetToolTipContentTemplate(owner);
            if (contentTemplate != null)
            {
                toolTip.ContentTemplate = contentTemplate;
            }
            toolTip.HorizontalOffset = RadToolTipService.GetHorizontalOffset(owner);
            toolTip.VerticalOffset = RadToolTipService.GetVerticalOffset(owner);
            toolTip.Placement = RadToolTipService.GetPlacement(owner);
            toolTip.PlacementTarget = RadToolTipService.GetPlacementTarget(owner);
            toolTip.PlacementRectangle = RadToolTipService.GetPlacementRectangle(owner);
        }

        private void SetUpTooltips()
        {
            // One timer and one tooltip serve every item; they are created once and reused.
            this.timer = new DispatcherTimer();
            this.defaultTooltip = new RadToolTip();
        }

        private void OnElementUnloaded(object sender, RoutedEventArgs e)
        {
            RadTreeMapItem toolTipOwner = sender as RadTreeMapItem;
            // Unsubscribes first so a second Unloaded on the same item does not hide the tooltip
            // again.
            toolTipOwner.Unloaded -= this.OnElementUnloaded;

            this.timer.Stop();
            this.HideTooltip(toolTipOwner);
        }

        private void ToggleTooltip(IEnumerable<RadTreeMapItem> hittableItems, RadTreeMapItem topmostItem)
        {
            // Moving to a different item leaves the old one and enters the new. Staying off every
            // item while the tracked one is no longer hit only leaves it. Staying on the same item
            // does nothing.
            if (topmostItem != null && this.currentElement != topmostItem)
            {
                this.OnMouseLeaveElement(this.currentElement);
                this.OnMouseEnterElement(topmostItem);
            }
            else if (this.currentElement != null && !hittableItems.Contains(this.currentElement))
            {
                this.OnMouseLeaveElement(this.currentElement);
            }
        }

        private void OnMouseEnterElement(RadTreeMapItem element)
        {
            if (element == null)
            {
                return;
            }

            // Cancels any pending phase so a timer for the previous item cannot fire for the new
            // one.
            this.StopTimers();
            if (this.currentElement != null)
            {
                RadToolTip toolTip = this.GetToolTipObject();
                if (toolTip.IsOpen)
                {
                    this.HideTooltip(this.currentElement);
                }
            }

            // Only items with an active tooltip start the show sequence, immediately or after the
            // initial delay.
            if (IsToolTipEnabled(element))
            {
                this.BeginShowToolTip(element);
            }

            // Tracked even when its tooltip is inactive, so later moves can tell that the pointer
            // left it.
            this.currentElement = element;
        }

        private void OnMouseLeaveElement(RadTreeMapItem element)
        {
            if (element == null)
            {
                return;
            }

            this.StopTimers();

            RadToolTip toolTip = this.GetToolTipObject();
            // The between-show window opens only when an open tooltip was closed, so a quick move
            // to a neighbour shows its tooltip at once.
            if (IsToolTipEnabled(element) && toolTip.IsOpen)
            {
                this.HideTooltip(element);
                this.StartBetweenShowTimer(this.currentElement);
            }

            // Overrides the owner that StartBetweenShowTimer stored; that phase does not read
            // currentElement.
            this.currentElement = null;
        }

        private void BeginShowToolTip(RadTreeMapItem toolTipOwner)
        {
            // Inside the between-show window the tooltip opens immediately.
            if (this.skipInitialShowDelay)
            {
                this.ShowTooltip(toolTipOwner);
                return;
            }

            this.StartInitialShowTimer(toolTipOwner);
        }

        private void ShowTooltip(RadTreeMapItem owner)
        {
            if (!IsToolTipEnabled(owner))
                return;

            RadToolTip toolTip = this.GetToolTipObject();
            RadTreeMapBase.UpdateToolTip(toolTip, owner);
            // Closes the tooltip if its owner leaves the tree; HideTooltip removes this
            // subscription again.
            owner.Unloaded += this.OnElementUnloaded;

            toolTip.MousePosition = this.mousePosition;
            toolTip.IsOpen = true;

            // Opening starts the show-duration phase, whose end hides the tooltip and starts the
            // between-show window.
            this.StartShowTimer(owner);
        }

        private void StartInitialShowTimer(RadTreeMapItem owner)
        {
            this.currentElement = owner;

            this.timer.Tick += this.OnInitialShowTimerEnded;
            // Delays are read per owner from RadToolTipService in milliseconds; for example, 400
            // gives a 0.4-second interval.
            this.timer.Interval = TimeSpan.FromMilliseconds(RadToolTipService.GetInitialShowDelay(owner));
            this.timer.Start();
        }

        private void StartShowTimer(RadTreeMapItem owner)
        {
            this.currentElement = owner;

            this.timer.Tick += this.OnShowTimerEnded;
            this.timer.Interval = TimeSpan.FromMilliseconds(RadToolTipService.GetShowDuration(owner));
            this.timer.Start();
        }

        private void StartBetweenShowTimer(RadTreeMapItem owner)
        {
            int delay = RadToolTipService.GetBetweenShowDelay(owner);
            // A zero delay disables the between-show window and leaves skipInitialShowDelay
            // unchanged.
            if (delay == 0)
            {
                return;
            }

            this.skipInitialShowDelay = true;
            this.currentElement = owner;

            this.timer.Tick += this.OnBetweenShowTimerEnded;
            this.timer.Interval = TimeSpan.FromMilliseconds(delay);
            this.timer.Start();
        }

        /// <summary>
        /// Removing a handler that is not attached has no effect, so all three can be detached
        /// whatever the active phase.
        /// </summary>
        private void StopTimers()
        {
            this.timer.Tick -= this.OnInitialShowTimerEnded;
            this.timer.Tick -= this.OnShowTimerEnded;
            this.timer.Tick -= this.OnBetweenShowTimerEnded;

            this.timer.Stop();
        }

        private void OnInitialShowTimerEnded(object sender, EventArgs e)
        {
            // Detaches and stops so the timer fires once per phase.
            this.timer.Tick -= this.OnInitialShowTimerEnded;
            this.timer.Stop();

            // A null element here means the pointer left before the delay expired, so nothing is
            // shown.
            if (this.currentElement != null)
            {
                this.ShowTooltip(this.currentElement);
            }
        }

        private void OnShowTimerEnded(object sender, EventArgs e)
        {
            this.timer.Tick -= this.OnShowTimerEnded;
            this.timer.Stop();

            // Hides after the show duration and opens the between-show window for quick follow-up
            // tooltips.
            this.HideTooltip(this.currentElement);
            this.StartBetweenShowTimer(this.currentElement);
        }

        private void OnBetweenShowTimerEnded(object sender, EventArgs e)
        {
            this.timer.Tick -= this.OnBetweenShowTimerEnded;
            this.timer.Stop();

            // Once the window ends, the next tooltip again waits for the full initial delay.
            this.skipInitialShowDelay = false;
        }

        #endregion
    }
}
