using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView.GridView;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Base class for controls based on the <see cref="GridViewDataControl"/>.
    /// </summary>
    [StyleTypedProperty(Property = "GroupPanelStyle", StyleTargetType = typeof(GridViewGroupPanel))]
    [StyleTypedProperty(Property = "GroupPanelItemStyle", StyleTargetType = typeof(GridViewGroupPanelItem))]
    [StyleTypedProperty(Property = "HierarchyExpandButtonStyle", StyleTargetType = typeof(GridViewToggleButton))]
    [TemplateVisualState(Name = "Busy", GroupName = "GridViewActivity")]
    [TemplateVisualState(Name = "Idle", GroupName = "GridViewActivity")]
    [StyleTypedProperty(Property = "HeaderRowStyle", StyleTargetType = typeof(GridViewHeaderRow))]
    [StyleTypedProperty(Property = "RowStyle", StyleTargetType = typeof(GridViewRow))]
    [StyleTypedProperty(Property = "AlternateRowStyle", StyleTargetType = typeof(GridViewRow))]
    [StyleTypedProperty(Property = "GroupRowStyle", StyleTargetType = typeof(GridViewGroupRow))]
    [StyleTypedProperty(Property = "GroupFooterRowStyle", StyleTargetType = typeof(GridViewGroupFooterRow))]
    [StyleTypedProperty(Property = "RowDetailsStyle", StyleTargetType = typeof(DetailsPresenter))]
    public partial class GridViewDataControl : BaseItemsControl
        , IScrollingServiceCore
        , IScrollingInfo
        , IDataControl
        , IWeakEventListener<PropertyChangedEventArgs>
        , IWeakEventListener<DataErrorsChangedEventArgs>
    {
        /// <summary>
        /// Raises the ColumnReordering routed event.
        /// </summary>
        /// <param name="e">Event data for this event.</param>
        private ColumnReorderingEventArgs RaiseColumnReorderingEvent(ColumnReorderingEventArgs e)
        {
            // Builds a fresh args object instead of raising the caller's, so the routed event
            // always carries ColumnReorderingEvent. Callers must read the result from the returned
            // instance, not from the one passed in.
            var coreArgs = new ColumnReorderingEventArgs(e.Column, e.NewDisplayIndex)
                               {
                                   RoutedEvent = GridViewDataControl.ColumnReorderingEvent
                               };

            this.RaiseEvent(coreArgs);
            return coreArgs;
        }

        internal void HideAddNewRow()
        {
            if (this.NewRow != null)
            {
                this.NewRow.CancelEdit();
            }
        }

        internal void ScheduleHideAddNewRow()
        {
            // Deferred so that hiding the new row runs after the current input or layout work.
            // CancelEdit then runs on the UI thread later.
            this.Dispatcher.BeginInvoke(new Action(this.HideAddNewRow), DispatcherPriority.Normal);
        }

        private static void ClearRowReferences(GridViewRowItem row)
        {
            if (row != null)
            {
                row.GridViewDataControl = null;
            }
        }

        private static void SetRowReferences(GridViewRowItem row, GridViewDataControl dataControl)
        {
            if (row != null)
            {
                row.GridViewDataControl = dataControl;
            }
        }

        private void WireUpEvents()
        {
            this.AddHandler(GridViewHeaderCell.ColumnsReorderingEvent, new EventHandler<RadRoutedEventArgs>(this.ColumnsReorderingRequested));
            this.AddHandler(GridViewHeaderCell.PreviewColumnsReorderingEvent, new EventHandler<CancelRoutedEventArgs>(this.PreviewColumnsReorderingRequested));
        }

        internal GridViewGroupPanel GetGroupPanel()
        {
            // Template parts exist only after a template is applied.
            if (this.Template == null)
            {
                return null;
            }

            return this.GetTemplateChild("PART_GroupPanel") as GridViewGroupPanel;
        }

        /// <summary>
        /// Applies visual presentation changes based on the properties that are set.
        /// </summary>
        /// <param name="useTransitions">Indicates whether visual state changes should use transitions.</param>
        internal void ChangeVisualState(bool useTransitions)
        {

            if (this.ShowColumnHeaders)
            {
                GridVisualStates.GoToState(this, useTransitions, "ColumnHeadersVisible");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "ColumnHeadersCollapsed");
            }

            if (ShowColumnFooters)
            {
                GridVisualStates.GoToState(this, useTransitions, "ColumnFootersVisible");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "ColumnFootersCollapsed");
            }

            if (this.ShowGroupPanel)
            {
                GridVisualStates.GoToState(this, useTransitions, "GroupPanelVisible");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "GroupPanelCollapsed");
            }

            if (this.IsNewRowVisible)
            {
                GridVisualStates.GoToState(this, useTransitions, "InsertRowVisible");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "InsertRowCollapsed");
            }
        }

        private static void OnShowColumnHeadersChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl grid = (GridViewDataControl)sender;

            grid.OnShowColumnHeadersChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private static void OnShowColumnFootersChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl grid = (GridViewDataControl)sender;

            grid.OnShowColumnFootersChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Invoked when the <see cref="P:ShowColumnHeaders" /> property changed.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        /// <param name="newValue">The new property value.</param>
        protected virtual void OnShowColumnHeadersChanged(bool oldValue, bool newValue)
        {
            this.ChangeVisualState(true);

            if (this.HeaderRow != null && this.HeaderRow.CommonHeaderPresenter != null)
            {
                this.HeaderRow.CommonHeaderPresenter.RefreshCommonHeaders();
            }
        }

        /// <summary>
        /// Invoked when the <see cref="P:ShowColumnFooters" /> property changed.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        /// <param name="newValue">The new property value.</param>
        protected virtual void OnShowColumnFootersChanged(bool oldValue, bool newValue)
        {
            this.ChangeVisualState(true);
        }

        private static void OnShowGroupPanelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl grid = (GridViewDataControl)sender;

            grid.OnShowGroupPanelChanged((bool)e.OldValue, (bool)e.NewValue);
            // The group panel state also changes header-related properties, so listeners for those
            // are notified after the visual state updates.
            OnNotifyColumnHeaderPropertyChanged(sender, e);
            grid.OnPropertyChanged("ShowGroupPanel");

        }

        /// <summary>
        /// Invoked when the <see cref="P:ShowGroupPanel"/> property changed.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        /// <param name="newValue">The new property value.</param>
        protected virtual void OnShowGroupPanelChanged(bool oldValue, bool newValue)
        {
            this.ChangeVisualState(true);
        }

       
        private static void OnScrollModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var grid = sender as GridViewDataControl;
            if (grid != null)
            {
                grid.UpdateScrollViewer();
            }
        }

        private void UpdateScrollViewer()
        {
            if (this.ItemsScrollViewer != null)
            {
                // Deferred scrolling is enabled only for the Deferred mode. Any other mode turns
                // it off.
                this.ItemsScrollViewer.IsDeferredScrollingEnabled = this.ScrollMode == ScrollUpdateMode.Deferred;
            }
        }

        /// <summary>
        /// Provides methods to support creation of rows.
        /// </summary>
        /// <returns>A System.Windows.DependencyObject for a UI display item that represents a row.</returns>
        protected virtual DependencyObject CreateItem()
        {
            return new GridViewRow();
        }

        internal void ApplyRowStyle(GridViewRow row)
        {
            if (row == null)
            {
                return;
            }

            bool dummy;
            this.ApplyRowStyle(row, out dummy);
            row.ApplyHierarchyExpandButtonStyle();
        }

        internal void ApplyRowStyle(GridViewRow row, out bool isExpandablePropertyCleared)
        {
            isExpandablePropertyCleared = false;

            if (row == null)
            {
                return;
            }

            Style effectiveStyle = this.CalculateEffectiveStyle(row);

            if (effectiveStyle != null)
            {
                var isExpandableSetter = effectiveStyle.Setters         
                    .OfType<Setter>()
                    .Where(s => s.Property == GridViewRow.IsExpandableProperty)
                    .FirstOrDefault();

                if (isExpandableSetter != null)
                {
                    // A local binding on IsExpandable would take priority over the style setter,
                    // so it is cleared and the caller is told this happened.
                    row.ClearValue(GridViewRow.IsExpandableProperty);
                    isExpandablePropertyCleared = true;
                }

                row.Style = effectiveStyle;
            }
            else if(row.IsAlternating && this.AlternateRowBackground != null)
            {
                row.Background = this.AlternateRowBackground;
            }
        }

        private Style CalculateEffectiveStyle(GridViewRow row)
        {
            if (row.IsAlternating)
            {
                return CalculateEffectiveStyle(row, this.AlternateRowStyle, this.AlternateRowStyleSelector);
            }

            return CalculateEffectiveStyle(row, this.RowStyle, this.RowStyleSelector);
        }

        private static Style CalculateEffectiveStyle(GridViewRow row, Style style, StyleSelector styleSelector)
        {
            // An explicit style wins over the selector. The selector is asked only when no style
            // is set.
            if (style != null)
            {
                return style;
            }

            if (styleSelector != null)
            {
                return styleSelector.SelectStyle(row.DataContext, row);
            }

            return null;
        }

        private bool IsCurrentCellCreated()
        {
            return this.currentCellContainer != null;
        }

        /// <summary>
        /// This method resets <see cref="P:ContainerForItemOverride"/>, setting the <see cref="T:System.Windows.Controls.ContentPresenter"/> element to an empty <see cref="T:GridViewRow"/> and adding to the GridViewRow properties found in the element <see cref="P:ContainerForItemOverride"/> method argument.
        /// </summary>
        /// <param name="element">The container element used to display the specified item.</param>
        /// <param name="item">The specified item to display.</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var row = element as GridViewRow;
            if (row != null)
            {
                // Moves the row from the live set to the recycled set.
                // PrepareContainerForItemOverride relies on this pairing to spot reused
                // containers.
                this.rowTrackingRoot.Remove(row);
                this.recycledTracikingRoot.Add(row);

                // Per-item values are stored before ClearRow wipes the row, so they can be
                // restored when the item is shown again in any container.
                this.PersistItemPropeprties(item, row);
                row.ClearDetailsProvider();
                row.ClearHierarchy();
                this.ClearSubscriptions(item);
                this.ClearIctdSubscriptions(item);
                this.OnRowUnloaded(new RowUnloadedEventArgs(row, row.GridViewDataControl));
                row.ClearRow(this);

                row.ClearIsCurrentProperty(true);
                row.ClearIsSelectedProperty(true);

                // If the current cell lives in this container, it is dropped so it does not point
                // at a row that now belongs to a different item.
                if (this.IsCurrentCellCreated() && row.Equals(this.CurrentCell.ParentRow))
                {
                    this.CurrentCell = null;
                }
            }

        }

        private void ClearSubscriptions(object item)
        {
            if (item != null)
            {
                WeakEvent.WeakEventToken<PropertyChangedEventArgs> token = null;
                if (this.InpcSubscriptions.TryGetValue(item, out token))
                {
                    token.Unsubscribe();
                    this.InpcSubscriptions.Remove(item);
                }

                WeakEvent.WeakEventToken<DataErrorsChangedEventArgs> dataErrorToken = null;
                if (this.IndeiSubscriptions.TryGetValue(item, out dataErrorToken))
                {
                    dataErrorToken.Unsubscribe();
                    this.IndeiSubscriptions.Remove(item);
                    this.IndeiSubscriptions.Remove(item);
                }
            }
        }

        private void ClearIctdSubscriptions(object item)
        {
            if (item is DynamicClass)
            {
                return;
            }


            if (item != null && this.PropertyDescriptorValueChangedSubscriptions.ContainsKey(item))
            {
                var subscriptions = this.PropertyDescriptorValueChangedSubscriptions[item];

                foreach (IDisposable subscription in subscriptions)
                {
                    subscription.Dispose();
                }

                this.PropertyDescriptorValueChangedSubscriptions.Remove(item);
            }
        }

        private Dictionary<object, WeakEvent.WeakEventToken<PropertyChangedEventArgs>> InpcSubscriptions
        {
            get
            {
                if (this.inpcSubscriptions == null)
                {
                    this.inpcSubscriptions = new Dictionary<object, WeakEvent.WeakEventToken<PropertyChangedEventArgs>>(new IdentityEqualityComparer<object>());
                }

                return this.inpcSubscriptions;
            }
        }

        private Dictionary<object, List<PropertyChangedInfo>> ObjectsPropertiesChanged
        {
            get
            {
                if (this.objectsPropertiesChanged == null)
                {
                    this.objectsPropertiesChanged = new Dictionary<object, List<PropertyChangedInfo>>(new IdentityEqualityComparer<object>());
                }

                return this.objectsPropertiesChanged;
            }
        }

        void IWeakEventListener<PropertyChangedEventArgs>.ReceiveWeakEvent(object sender, PropertyChangedEventArgs args)
        {
            this.Dispatcher.BeginInvoke(
             new Action(() =>
             {
                 // This runs later on the dispatcher, so the sender may have been recycled or
                 // cleared. The dictionary compares keys by reference, so two items that are equal
                 // by value still get separate entries.
                 if (!this.ObjectsPropertiesChanged.Keys.Contains(sender))
                 {
                     this.ObjectsPropertiesChanged.Add(sender, new List<PropertyChangedInfo>());
                 }

                 this.ObjectsPropertiesChanged[sender].Add(new PropertyChangedInfo() { PropertyName = args.PropertyName, Handled = false });
                 // Only the first queued notice for an item refreshes the row. Later notices for
                 // the same item are appended but are not processed here while the list holds more
                 // than one entry.
                 if (this.ObjectsPropertiesChanged[sender].Count == 1)
                 {
                     var row = this.GetRowForItem(sender);
                     if (row != null)
                     {
                         row.ProcessDataItemPropertyChanged(this, sender, args.PropertyName);
                         // The handled mark is set only when a realized row was found. With no
                         // row, the entry stays unhandled in the list.
                         this.ObjectsPropertiesChanged[sender].FirstOrDefault().Handled = true;
                     }
                 }
             }));

        }

        private Dictionary<object, WeakEvent.WeakEventToken<DataErrorsChangedEventArgs>> IndeiSubscriptions
        {
            get
            {
                if (this.indeiSubscriptions == null)
                {
                    this.indeiSubscriptions = new Dictionary<object, WeakEvent.WeakEventToken<DataErrorsChangedEventArgs>>(new IdentityEqualityComparer<object>());
                }

                return this.indeiSubscriptions;
            }
        }

        void IWeakEventListener<DataErrorsChangedEventArgs>.ReceiveWeakEvent(object sender, DataErrorsChangedEventArgs args)
        {
            var row = this.GetRowForItem(sender);
            // Row and cell validation visuals update only in InViewMode. In other modes the event
            // is ignored, and rows not realized are skipped.
            if (row != null && this.ValidatesOnDataErrors.IsGridViewValidationModeSet(GridViewValidationMode.InViewMode))
            {
                GridViewCell cell;
                if (row.TryGetCellFromPropertyName(args.PropertyName, out cell))
                {
                    cell.UpdateIsValidState();
                }

                var notifyDataErrorInfo = sender as INotifyDataErrorInfo;

                if (notifyDataErrorInfo != null)
                {
                    row.IsRowValid = !notifyDataErrorInfo.HasErrors;
                    // An empty property name asks for the errors that belong to the whole object,
                    // not to one property. The result is copied into a list so that the row keeps
                    // a snapshot.
                    var iEnumerable = notifyDataErrorInfo.GetErrors(string.Empty);
                    if (iEnumerable != null)
                    {
                        List<object> errors = new List<object>();
                        errors.AddRange(iEnumerable.Cast<object>());
                        row.DataErrors = errors;
                    }
                    else
                    {
                        // With no entity-level errors, every cell is re-checked so that cells
                        // which became valid drop their error state.
                        foreach (var rowCell in row.Cells.OfType<GridViewCell>())
                        {
                            rowCell.UpdateIsValidState();
                        }

                        row.DataErrors = null;
                    }
                }
                else
                {
                    // A sender that is not INotifyDataErrorInfo is treated as valid, and per-cell
                    // state is still refreshed.
                    row.IsRowValid = true;
                    foreach (var rowCell in row.Cells.OfType<GridViewCell>())
                    {
                        rowCell.UpdateIsValidState();
                    }

                    row.DataErrors = null;
                }
            }
        }

        private IDictionary<object, IEnumerable<IDisposable>> PropertyDescriptorValueChangedSubscriptions
        {
            get
            {
                if (this.propertyDescriptorValueChangedSubscriptions == null)
                {
                    this.propertyDescriptorValueChangedSubscriptions = new Dictionary<object, IEnumerable<IDisposable>>(new IdentityEqualityComparer<object>());
                }

                return this.propertyDescriptorValueChangedSubscriptions;
            }
        }

        private void PropertyDescriptorValueChanged(object sender, string propertyName)
        {
            // Deferred to the dispatcher because descriptor value changes can be raised from any
            // thread. The row is looked up again when the call runs.
            this.Dispatcher.BeginInvoke(
               new Action(() =>
               {
                   var row = this.GetRowForItem(sender);
                   if (row != null)
                   {
                       row.ProcessDataItemPropertyChanged(this, sender, propertyName);
                   }
               }));
        }

        /// <summary>
        /// Prepares a container for an item. This method restyles <see cref="GridViewRow"/> for Binding and adds all the necessary properties to the <see cref="GridViewRow"/> in GridView.
        /// </summary>
        /// <param name="element">The container element used to display the specified item.</param>
        /// <param name="item">The specified item to display.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            this.EnsureInternalScrollControls();
            StyleManager.SetThemeFromParent(element, this);

            var row = element as GridViewRow;
            if (row != null)
            {
                // A container that is not tracked yet is either coming back from recycling or
                // brand new. A new one, which the Remove call fails to find, empties the recycled
                // set.
                if (!this.rowTrackingRoot.Contains(row))
                {
                    this.rowTrackingRoot.Add(row);
                    if (!this.recycledTracikingRoot.Remove(row))
                    {
                        this.recycledTracikingRoot.Clear();
                    }
                }

                // Selection and current state are applied before PrepareRow, so the row starts out
                // in the state its item had.
                this.PersistIsSelectedProperty(row, item);
                this.PersistIsCurrentPropertry(row, item);

                row.PrepareRow(item, this);
                this.SubscribeForEvents(item, row);

                // Stored values are restored after PrepareRow so they override the defaults that
                // preparing the row sets.
                this.RestoreItemPropeprties(item, row);

                if (this.AlternationCount > 0)
                {
                    // The index comes from the item's position within its group, so alternation
                    // restarts for each group. For example, with AlternationCount 3, indices
                    // 0,1,2,3 map to 0,1,2,0. Only index 2 is flagged as alternating.
                    int groupIndex = this.Items.GroupIndexOf(((FrameworkElement)element).DataContext);
                    int alternationIndex = groupIndex % this.AlternationCount;
                    BaseItemsControl.SetAlternationIndex(element, alternationIndex);
                    row.IsAlternating = alternationIndex == this.AlternationCount - 1;
                }

                InitializeDisplayOfVisualCues(row);

                this.InitializeHierarchyProperties(row, item);
                // The style is applied after the hierarchy bindings. A style that sets
                // IsExpandable causes the local binding to be cleared, so the style's value takes
                // effect.
                this.ApplyRowStyle(row);

                row.UpdateDetailsProvider();

                row.UpdateGridLines();
                row.PropagateRowDetailsStyle();

                row.PopulateHierarchyContent();
                
            }
        }

        private void SubscribeForEvents(object item, GridViewRow gridViewRow)
        {
            if (item == null || gridViewRow == null)
            {
                return;
            }

            var inpcItem = item as INotifyPropertyChanged;
            if (inpcItem != null)
            {
                // One weak subscription is kept per item instance. Reused containers for the same
                // item do not subscribe twice.
                if (!this.InpcSubscriptions.ContainsKey(item))
                {
                    var token = WeakEvent.Subscribe<INotifyPropertyChanged, PropertyChangedEventArgs>("PropertyChanged", inpcItem, this);
                    this.InpcSubscriptions.Add(item, token);
                }
            }
            else
            {
                // Items without INotifyPropertyChanged are watched through the property
                // descriptors of the bound columns instead.
                this.AddIctdSubscriptions(item);
            }

            var dei = item as INotifyDataErrorInfo;
            if (dei != null && !this.IndeiSubscriptions.ContainsKey(item))
            {
                var token = WeakEvent.Subscribe<INotifyDataErrorInfo, DataErrorsChangedEventArgs>("ErrorsChanged", dei, this);
                this.IndeiSubscriptions.Add(item, token);

                // Initial validity is seeded only when the subscription is first made. Later
                // changes arrive through ErrorsChanged.
                if (this.ValidatesOnDataErrors.IsGridViewValidationModeSet(GridViewValidationMode.InViewMode))
                {
                    gridViewRow.IsRowValid = !dei.HasErrors;
                    gridViewRow.DataErrors = dei.GetErrors(string.Empty);
                }
            }
        }

        private void AddIctdSubscriptions(object item)
        {
            // DynamicClass items are skipped here and also in ClearIctdSubscriptions, which keeps
            // the add and clear steps symmetric.
            if (item is DynamicClass)
            {
                return;
            }

            if (item != null)
            {
                if (!this.PropertyDescriptorValueChangedSubscriptions.ContainsKey(item))
                {
                    // Only bound columns with resolved property info contribute. Distinct avoids
                    // subscribing twice when several columns share a descriptor.
                    var descriptors = this
                        .Columns
                        .OfType<GridViewBoundColumnBase>()
                        .Where(i => i.ItemPropertyInfo != null)
                        .Select(i => i.ItemPropertyInfo.Descriptor)
                        .OfType<PropertyDescriptor>()
                        .Distinct();

                    // ToArray makes the subscriptions happen right away rather than lazily.
                    // Otherwise nothing would be subscribed, and Dispose would later act on new
                    // enumerations.
                    var subscriptions = descriptors.Select(descriptor => PropertyDescriptorValueChangedWeakEvent.Subscribe(descriptor, item, (d, s) => this.PropertyDescriptorValueChanged(item, d.Name))).ToArray();
                    this.PropertyDescriptorValueChangedSubscriptions.Add(item, subscriptions);
                }
            }
        }

        internal virtual void InitializeHierarchyProperties(GridViewRowItem gridViewRow, object item)
        {
            var isExpandableBinding = new System.Windows.Data.Binding
                                          {
                                              Converter = new ChildTableDefinitionsConverter(),
                                              ConverterParameter = this.ChildTableDefinitions.Count > 0
                                          };

            gridViewRow.SetBinding(GridViewRow.IsExpandableProperty, isExpandableBinding);
            gridViewRow.HasHierarchy = this.ChildTableDefinitions.Count > 0;
        }

        private static void InitializeDisplayOfVisualCues(GridViewRow gridViewRow)
        {
            if (gridViewRow != null)
            {
                gridViewRow.UpdateDisplayOfVisualCues();
            }
        }

        internal void PrepareContainerForGroupItemOverrideInternal(DependencyObject element, object item)
        {
            this.PrepareContainerForGroupItemOverride(element, item);
        }

        internal void RaiseRowLoaded(GridViewRowItem row)
        {
            if (row != null && row.ShouldRaiseLoaded)
            {
                row.ShouldRaiseLoaded = false;
                // Non-column widths are measured only while the grid is visible. ShouldRaiseLoaded
                // is cleared first so the event fires once per preparation.
                if (this.Visibility == Visibility.Visible)
                {
                    row.SetNonColumnElementsWidth();
                }

                var args = new RowLoadedEventArgs(row, this);
                this.OnRowLoaded(args);
            }
        }

        internal void RaiseRowActivated(GridViewRowItem row, object source)
        {
            RowEventArgs e = new RowEventArgs(GridViewDataControl.RowActivatedEvent, source, row);
            this.RaiseEvent(e);
        }

        private void PersistItemPropeprties(object item, GridViewRow gridViewRow)
        {
            // Row handlers are suspended while values are stored or set, so the row does not react
            // to its own state being persisted.
            BeginRowPersistRestore(gridViewRow);

            this.ItemStorage.StoreValue(gridViewRow, GridViewRow.DetailsVisibilityProperty, item);
            this.ItemStorage.StoreValue(gridViewRow, GridViewRow.IsExpandableProperty, item);
            this.ItemStorage.StoreValue(gridViewRow, GridViewRow.IsExpandedProperty, item);
            // Errors are stored but not restored in RestoreItemPropeprties.
            this.ItemStorage.StoreValue(gridViewRow, GridViewRow.ErrorsProperty, item);

            // Height is stored only when it was set explicitly, so auto-sized rows do not carry a
            // fixed height over to another item.
            if (!double.IsNaN(gridViewRow.Height))
            {
                this.ItemStorage.StoreValue(gridViewRow, GridViewRow.HeightProperty, item);
            }

            EndRowPersistRestore(gridViewRow);
        }

        private void RestoreItemPropeprties(object item, GridViewRow gridViewRow)
        {
            BeginRowPersistRestore(gridViewRow);

            this.RestoreItemValue(gridViewRow, GridViewRow.DetailsVisibilityProperty, item);
            this.RestoreItemValue(gridViewRow, GridViewRow.IsExpandableProperty, item);
            this.RestoreItemValue(gridViewRow, GridViewRow.IsExpandedProperty, item);         
            this.RestoreItemValue(gridViewRow, GridViewRow.HeightProperty, item);            

            EndRowPersistRestore(gridViewRow);
        }

        private static void BeginRowPersistRestore(GridViewRow row)
        {
            row.SuspendHandlers();
        }

        private static void EndRowPersistRestore(GridViewRow row)
        {
            row.ResumeHandlers();
        }

        private void RestoreItemValue(DependencyObject container, DependencyProperty property, object item)
        {
            object value;

            if (this.ItemStorage.TryGetValue(item, property, out value))
            {
                container.SetValue(property, value);
            }
        }

        /// <summary>
        /// Provides an opportunity to select the container element to use for the specified item.
        /// </summary>
        /// <param name="item">Specify an item for which to retrieve a container. Passed from the GridView parent class so that the new container returned would be appropriate for displaying this item.</param>
        /// <returns>Returns a container appropriate for holding an element that represents our custom items.</returns>
        protected override DependencyObject GetContainerForItemOverride(object item)
        {
            if (item is IGroup)
            {
                return new GridViewGroupRow();
            }

            return new GridViewRow();
        }

        internal GridViewRow GetRowFromIndex(int index)
        {
            return this.ItemContainerGenerator.ContainerFromIndex(index) as GridViewRow;
        }

        internal void PrepareContainerForItemInternal(DependencyObject element, object item)
        {
            this.PrepareContainerForItemOverride(element, item);
        }

        internal void ClearContainerForGroupOverrideInternal(DependencyObject element, object item)
        {
            this.ClearContainerForGroupOverride(element, item);
        }

        internal void ClearContainerForItemInternal(DependencyObject element, object item)
        {
            this.ClearContainerForItemOverride(element, item);
        }

        internal DependencyObject GetContainerForItemInternal(object item)
        {
            return this.GetContainerForItemOverride(item);
        }

        internal ItemAttachedStorage ItemStorage { get; private set; }

        internal ItemDataCellPresenterHeightStorage ItemHeightsStorage { get; private set; }

        /// <summary>
        /// Handles changes to the <see cref="P:ItemsControl.AlternationCount" /> property.
        /// </summary>
        /// <param name="oldAlternationCount">The old value of the <see cref="P:ItemsControl.AlternationCount" /> property.</param>
        /// <param name="newAlternationCount">The new value of the <see cref="P:ItemsControl.AlternationCount" /> property.</param>
        protected override void OnAlternationCountChanged(int oldAlternationCount, int newAlternationCount)
        {
            this.ItemContainerGeneratorInternal.ChangeAlternationCount();
            this.RefreshVisualizedRows();
        }

        internal HashSet<GridViewRowItem> GetRowTrackingRoot()
        {
            HashSet<GridViewRowItem> result = this.rowTrackingRoot;
            return result;
        }

        internal int GetNumberOfTrackedRows()
        {
            return this.rowTrackingRoot.Count;
        }

        internal int GetNumberOfTrackedCells()
        {
            int rows = this.GetNumberOfTrackedRows();
            // This is an estimate: tracked rows times columns, regardless of how many cells are
            // realized. For example, 20 rows and 5 columns give 100.
            return rows * this.Columns.Count;
        }

        /// <summary>
        /// Fires when the mouse is moved.
        /// </summary>
        /// <param name="e">Describes the mouse event.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            try
            {
                // A move without the left button ends any drag left over, for example from a
                // release outside the control.
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    this.SelectionDrag.End();
                }

                var position = e.GetPosition(this);
                this.SelectionDrag.ProcessMouseMove(position);

                if (this.SelectionDrag.IsDragging)
                {
                    this.handleSelectionOnMouseUp = false;
                }
            }
            catch
            {
                this.SelectionDrag.End();
                this.handleSelectionOnMouseUp = false;
            }

            e.Handled = true;
        }

        ///<summary>
        /// Gets or sets the columns reorder mode. If setting to all mode - all columns can be used for drag. If setting to custom mode - only columns with <see cref="P:CanUserReorder"/> property set to true can be used for drag.
        ///</summary>
        public ColumnReorderOptions ReorderColumnsMode
        {
            get
            {
                return (ColumnReorderOptions)this.GetValue(GridViewDataControl.ReorderColumnsModeProperty);
            }
            set
            {
                this.SetValue(GridViewDataControl.ReorderColumnsModeProperty, value);
            }
        }

        internal DataErrorEventArgs RaiseDataErrorEvent(DataErrorEventArgs args)
        {
            this.RaiseEvent(args);
            // An unhandled data error is rethrown to the caller. Handlers must set Handled to
            // suppress it.
            if (!args.Handled)
            {
                throw args.Exception;
            }

            return args;
        }

        /// <summary>
        /// Responds to an <see cref="E:System.Windows.Controls.ItemsControl.ItemsChanged" /> event.
        /// </summary>
        /// <param name="e">Details about the event.</param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // Scroll-keeping state is read before the base reset runs, because that base work
            // changes what it would see.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.InitializeShouldKeepScrollState();
            }

            base.OnItemsChanged(e);

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // The current cell is cleared first so the edit commit or cancel does not target a
                // container that is being reset. If the commit fails, the edit is cancelled.
                this.CurrentCell = null;

                if (!this.CommitEdit())
                {
                    this.CancelEdit();
                }

                if (this.ItemsScrollViewer != null && !this.ShouldKeepScrollState)
                {
                    this.ItemsScrollViewer.ScrollToTop();
                    this.ItemsScrollViewer.InvalidateScrollInfo();
                }

                if (this.IsGrouping)
                {
                    this.ClearGroupRows();
                }

                if (this.VirtualizingPanel != null)
                {
                    this.VirtualizingPanel.ClearBringIntoViewContainer();

                    // When containers are destroyed, the recycled set is emptied too, so it holds
                    // no references to discarded rows.
                    if (this.ShouldDestroyContainersOnReset())
                    {
                        this.recycledTracikingRoot.Clear();
                        this.VirtualizingPanel.DestroyContainers();
                    }
                    else
                    {
                        this.VirtualizingPanel.ReuseContainers();
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                // Removed or replaced items lose their stored row state and column references, so
                // memory does not keep growing for items that are gone.
                foreach (object o in e.OldItems)
                {
                    this.ItemStorage.ClearItem(o);

                    foreach (GridViewBoundColumnBase column in this.Columns.OfType<GridViewBoundColumnBase>())
                    {
                        column.ClearOldItemReference(o);
                    }
                }
            }

            this.ClearBringIntoViewContainerOnCollectionChanged(e);
        }
    }
}
