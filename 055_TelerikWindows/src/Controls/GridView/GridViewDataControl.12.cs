using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using Telerik.Windows.Controls.Primitives;
using Telerik.Windows.Controls.GridView.Commands;
using Telerik.Windows.Controls.GridView.Export;
using Telerik.Windows.Controls.GridView.PropertyGrid;
using Telerik.Windows.Controls.GridView.Scrolling;
using Telerik.Windows.Controls.GridView.Selection;
using Telerik.Windows.Data;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents a RadGridView user interface (UI) for displaying and editing tabular data.
    /// </summary>
    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, IScrollingInfo, IDataControl, IWeakEventListener<PropertyChangedEventArgs>, IWeakEventListener<Telerik.Windows.Data.DataErrorsChangedEventArgs>
    {
        #region GroupDescriptors
        /// <summary>
        /// Keeps the grid's aggregate functions on every group descriptor and hides or restores
        /// columns grouped by while ShowColumnWhenGrouped is false. Only Add, Replace and Remove
        /// touch column visibility; Move and Reset leave it unchanged, so a Reset never restores
        /// hidden columns here.
        /// </summary>
        void OnGroupDescriptorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                // OfType skips entries that are not GroupDescriptor, so a plain IGroupDescriptor
                // added here gets no aggregates.
                foreach (GroupDescriptor descriptor in e.NewItems.OfType<GroupDescriptor>())
                {
                    // Adds only functions the descriptor lacks, so adding the same descriptor
                    // again does not duplicate its aggregates. The Where is lazy and checks the
                    // collection while it grows; a function listed twice in AggregateFunctions is
                    // added at most once.
                    descriptor.AggregateFunctions.AddRange(this.AggregateFunctions.Where(ag => !descriptor.AggregateFunctions.Contains(ag)));
                }
            }

            //Manages the visibility of the group-by columns if ShowColumnWhenGrouped is false.
            IEnumerable<ColumnGroupDescriptor> oldList = null;
            IEnumerable<ColumnGroupDescriptor> newList = null;

            // Each list stays null for actions that do not carry it, and the null checks below
            // depend on that.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                newList = e.NewItems.OfType<ColumnGroupDescriptor>();
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // A replaced descriptor gets its column restored before the new descriptor's
                // column is hidden. If both name the same column, the column ends hidden and its
                // stored state is the restored value.
                oldList = e.OldItems.OfType<ColumnGroupDescriptor>();
                newList = e.NewItems.OfType<ColumnGroupDescriptor>();
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                oldList = e.OldItems.OfType<ColumnGroupDescriptor>();
            }

            if (oldList != null)
            {
                foreach (ColumnGroupDescriptor item in oldList)
                {
                    // A descriptor without a column has no stored state;
                    // RestoreOriginalVisibleState would index the map with a null key.
                    if (item.Column != null)
                    {
                        RestoreOriginalVisibleState(item);
                    }
                }
            }

            // Update new items
            if (newList != null)
            {
                foreach (ColumnGroupDescriptor item in newList)
                {
                    UpdateColumnVisibility(item);
                }
            }
        }

        /// <summary>
        /// Records the column's visibility before hiding it, so that removing the group can restore
        /// it. Columns that show when grouped are left alone and get no entry.
        /// </summary>
        private void UpdateColumnVisibility(ColumnGroupDescriptor item)
        {
            if (item.Column != null && !item.Column.ShowColumnWhenGrouped)
            {
                // Must run before IsVisible is set to false, or the stored state would always be
                // false.
                UpdateOriginalIsVisibleState(item);
                item.Column.IsVisible = false;
            }
        }

        /// <summary>
        /// Restores only columns that were hidden by grouping. A column with no stored entry keeps
        /// its current visibility. The entry is not removed, so the value stays until the column is
        /// hidden again.
        /// </summary>
        private void RestoreOriginalVisibleState(ColumnGroupDescriptor item)
        {
            bool originalIsVisible;
            if (this.ColumnOriginalIsVisibleState.TryGetValue(item.Column, out originalIsVisible))
            {
                item.Column.IsVisible = originalIsVisible;
            }
        }

        /// <summary>
        /// Overwrites any earlier entry. A column already hidden by one group descriptor and
        /// grouped again stores false, so removing the later descriptor leaves it hidden.
        /// </summary>
        internal void UpdateOriginalIsVisibleState(ColumnGroupDescriptor item)
        {
            if (this.ColumnOriginalIsVisibleState.ContainsKey(item.Column))
            {
                this.ColumnOriginalIsVisibleState[item.Column] = item.Column.IsVisible;
            }
            else
            {
                this.ColumnOriginalIsVisibleState.Add(item.Column, item.Column.IsVisible);
            }
        }
        #endregion

        #region RowDetails
        #region Properties

        /// <summary>
        /// Gets or sets the template selector for the details templates.
        /// </summary>
        public DataTemplateSelector RowDetailsTemplateSelector
        {
            get { return (DataTemplateSelector)this.GetValue(GridViewDataControl.RowDetailsTemplateSelectorProperty); }
            set { this.SetValue(GridViewDataControl.RowDetailsTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template of the details presenters.
        /// </summary> 
        public DataTemplate RowDetailsTemplate
        {
            get { return (DataTemplate)this.GetValue(GridViewDataControl.RowDetailsTemplateProperty); }
            set { this.SetValue(GridViewDataControl.RowDetailsTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the visibility mode of the details presenters.
        /// </summary>
        public GridViewRowDetailsVisibilityMode RowDetailsVisibilityMode
        {
            get { return (GridViewRowDetailsVisibilityMode)this.GetValue(GridViewDataControl.RowDetailsVisibilityModeProperty); }
            set { this.SetValue(GridViewDataControl.RowDetailsVisibilityModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the details presenters should stay frozen when scrolling (the details content will scroll only its inner parts). This property has no effect for SelectedRowDetailsVisibilityMode.
        /// </summary>
        public bool AreRowDetailsFrozen
        {
            get { return (bool)this.GetValue(GridViewDataControl.AreRowDetailsFrozenProperty); }
            set { this.SetValue(GridViewDataControl.AreRowDetailsFrozenProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style that is used when rendering the details presenters.
        /// </summary>
        public Style RowDetailsStyle
        {
            get { return (Style)this.GetValue(GridViewDataControl.RowDetailsStyleProperty); }
            set { this.SetValue(GridViewDataControl.RowDetailsStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets custom style-selection logic for a style that can be applied to each generated details presenter item.
        /// </summary>
        public StyleSelector RowDetailsStyleSelector
        {
            get { return (StyleSelector)this.GetValue(GridViewDataControl.RowDetailsStyleSelectorProperty); }
            set { this.SetValue(GridViewDataControl.RowDetailsStyleSelectorProperty, value); }
        }

        /// <summary>
        /// Gets the IDetailsProvider that is used to provide details for the container of the selected item.
        /// </summary>
        public IDetailsProvider RowDetailsProvider
        {
            get { return this.rowDetailsProvider; }
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when the RowDetails for a RadGridViewRow begins to load.
        /// </summary>
        public event EventHandler<GridViewRowDetailsEventArgs> LoadingRowDetails;

        /// <summary>
        /// Occurs when the RowDetails for a RadGridViewRow are about to unload.
        /// </summary>
        public event EventHandler<GridViewRowDetailsEventArgs> UnloadingRowDetails;

        /// <summary>
        /// Occurs when the visibility of the RowDetails for a RadGridViewRow is about to change.
        /// </summary>
        public event EventHandler<RowDetailsVisibilityChangingEventArgs> RowDetailsVisibilityChanging;

        /// <summary>
        /// Occurs when the visibility of the RowDetails for a RadGridViewRow has changed.
        /// </summary>
        public event EventHandler<GridViewRowDetailsEventArgs> RowDetailsVisibilityChanged;
        #endregion

        #region Trigger events
        /// <summary>
        /// The overloads without a row act on the row of SelectedItem, found through the layout
        /// strategy. That row is null when the selected item has no realized container.
        /// </summary>
        internal void OnLoadingRowDetails(FrameworkElement detailsElement)
        {
            this.OnLoadingRowDetails(this.SelectedRow, detailsElement);
        }

        internal void OnLoadingRowDetails(GridViewRow row, FrameworkElement detailsElement)
        {
            this.OnLoadingRowDetails(new GridViewRowDetailsEventArgs(row, detailsElement));
        }

        internal void OnUnloadingRowDetails(FrameworkElement detailsElement)
        {
            this.OnUnloadingRowDetails(this.SelectedRow, detailsElement);
        }

        internal void OnUnloadingRowDetails(GridViewRow row, FrameworkElement detailsElement)
        {
            this.OnUnloadingRowDetails(new GridViewRowDetailsEventArgs(row, detailsElement));
        }

        internal bool OnRowDetailsVisibilityChanging(Visibility? newVisibility)
        {
            return this.OnRowDetailsVisibilityChanging(this.SelectedRow, newVisibility);
        }

        /// <summary>
        /// Returns true when a handler cancelled the change. Callers must treat true as "do not
        /// change visibility".
        /// </summary>
        internal bool OnRowDetailsVisibilityChanging(GridViewRow row, Visibility? newVisibility)
        {
            RowDetailsVisibilityChangingEventArgs e = new RowDetailsVisibilityChangingEventArgs(row, newVisibility);
            this.OnRowDetailsVisibilityChanging(e);
            return e.Cancel;
        }

        internal void OnRowDetailsVisibilityChanged(FrameworkElement detailsElement)
        {
            this.OnRowDetailsVisibilityChanged(this.SelectedRow, detailsElement);
        }

        internal void OnRowDetailsVisibilityChanged(GridViewRow row, FrameworkElement detailsElement)
        {
            // The scroll host is refreshed after handlers run, so it measures the details panel at
            // its new visibility.
            this.OnRowDetailsVisibilityChanged(new GridViewRowDetailsEventArgs(row, detailsElement));
            this.RefreshInternalScrollHost();
        }
        #endregion

        /// <summary>
        /// Points the shared details provider at the new row while it is in edit mode, otherwise at
        /// the selected row. With neither, it clears data and template and collapses. The edit-mode
        /// new row takes priority even when a row is selected.
        /// </summary>
        internal void UpdateDetailsProvider()
        {
            if (this.NewRow != null && this.NewRow.IsInEditMode)
            {
                this.rowDetailsProvider.DataContext = this.NewRow.DataContext;
                this.rowDetailsProvider.Template = this.NewRow.EffectiveDetailsTemplate;
                this.rowDetailsProvider.Visibility = Visibility.Visible;
                return;
            }
            else if (this.SelectedRow != null)
            {
                this.rowDetailsProvider.DataContext = this.SelectedRow.DataContext;
                this.rowDetailsProvider.Template = this.SelectedRow.EffectiveDetailsTemplate;
                this.rowDetailsProvider.Visibility = Visibility.Visible;
                return;
            }
            this.rowDetailsProvider.DataContext = null;
            this.rowDetailsProvider.Template = null;
            this.rowDetailsProvider.Visibility = Visibility.Collapsed;
        }

        #region Event triggers

        /// <summary>
        /// Invoked before LoadingRowDetails event occurs.
        /// </summary>
        /// <param name="e">The <see cref="Telerik.Windows.Controls.GridViewRowDetailsEventArgs"/> instance containing the event data.</param>
        protected virtual void OnLoadingRowDetails(GridViewRowDetailsEventArgs e)
        {
            EventHandler<GridViewRowDetailsEventArgs> handler = this.LoadingRowDetails;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invoked before UnloadingRowDetails event occurs.
        /// </summary>
        /// <param name="e">The <see cref="Telerik.Windows.Controls.GridViewRowDetailsEventArgs"/> instance containing the event data.</param>
        protected virtual void OnUnloadingRowDetails(GridViewRowDetailsEventArgs e)
        {
            EventHandler<GridViewRowDetailsEventArgs> handler = this.UnloadingRowDetails;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invoked before RowDetailsVisibilityChanging event occurs.
        /// </summary>
        /// <param name="e">The <see cref="Telerik.Windows.Controls.RowDetailsVisibilityChangingEventArgs"/> instance containing the event data.</param>
        protected virtual void OnRowDetailsVisibilityChanging(RowDetailsVisibilityChangingEventArgs e)
        {
            EventHandler<RowDetailsVisibilityChangingEventArgs> handler = this.RowDetailsVisibilityChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invoked before RowDetailsVisibilityChanged event occurs.
        /// </summary>
        /// <param name="e">The <see cref="Telerik.Windows.Controls.GridViewRowDetailsEventArgs"/> instance containing the event data.</param>
        protected virtual void OnRowDetailsVisibilityChanged(GridViewRowDetailsEventArgs e)
        {
            EventHandler<GridViewRowDetailsEventArgs> handler = this.RowDetailsVisibilityChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion
        #region Property Changed methods
        /// <summary>
        /// Template changes are pushed to the rows, and the shared provider picks up the new
        /// effective template.
        /// </summary>
        private static void OnRowDetailsTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)d;
            FixMemoryLeakOnDataTemplateChanged(d, e);
            dataControl.NotifyPropertyChanged(dataControl, GridViewDataControl.RowDetailsTemplatePropertyName, e, UpdateTarget.Rows);
            dataControl.UpdateDetailsProvider();
        }

        /// <summary>
        /// Scrolls to the top before rows are refreshed, because a mode change alters row heights
        /// and an old offset could point past the end.
        /// </summary>
        private static void OnRowDetailsVisibilityModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)d;
            if (dataControl != null)
            {
                dataControl.ScrollToTop();
                dataControl.RefreshVisualizedRows();
            }
            dataControl.UpdateDetailsProvider();
        }

        /// <summary>
        /// The provider is refreshed as well, so the selected row's details follow the frozen
        /// setting.
        /// </summary>
        private static void OnAreRowDetailsFrozenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)d;
            dataControl.NotifyPropertyChanged(dataControl, GridViewDataControl.AreRowDetailsFrozenPropertyName, e, UpdateTarget.Rows);
            dataControl.UpdateDetailsProvider();
        }
        #endregion
        #endregion

        #region Scrolling

        /// <summary>
        /// Scrolls the item/collection most recently specified by ScrollIntoView("item") into view.
        /// </summary>
        public void ScrollIntoView(object dataItem)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new DispatcherOperationCallback(this.OnScrollIntoView), dataItem);
        }

        /// <summary>
        /// Scrolls into the view the item at the given index in your ItemsSource.
        /// </summary>
        public void ScrollIndexIntoView(int index)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new DispatcherOperationCallback(this.OnScrollIndexIntoView), index);
        }

        /// <summary>
        /// The queued argument is either an object[] { index, column } from the two-argument
        /// overload or a boxed int. A null index entry means only the column is scrolled.
        /// </summary>
        private object OnScrollIndexIntoView(object arg)
        {
            object[] item = arg as object[];

            if (item != null)
            {
                if (item[0] != null)
                {
                    this.ScrollCellIndexIntoView((int)item[0], (GridViewColumn)item[1]);
                }
                else
                {
                    this.ScrollColumnIntoView((GridViewColumn)item[1]);
                }
            }
            else
            {
                this.ScrollIndexIntoViewAsync((int)arg);
            }
            return null;
        }

        /// <summary>
        /// Scrolls the item and a specified column into view.
        /// </summary>
        public void ScrollIntoView(object dataItem, GridViewColumn column)
        {
            if (column == null)
            {
                this.ScrollIntoView(dataItem);
                return;
            }

            if (!column.IsVisible)
            {
                return;
            }

            // With containers already generated the scroll starts right away, otherwise it waits
            // for Loaded. The cell path is still asynchronous in both cases.
            if (this.ItemContainerGeneratorInternal != null && this.ItemContainerGeneratorInternal.ContainersAreGenerated)
            {
                // A null item scrolls only the column, through the first tracked row.
                if (dataItem == null)
                {
                    this.ScrollColumnIntoView(column);
                }
                else
                {
                    this.ScrollCellIntoView(dataItem, column);
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new DispatcherOperationCallback(this.OnScrollIntoView), new object[] { dataItem, column });
            }
        }

        /// <summary>
        /// Scrolls into view the item and a specified column at the given index in your ItemsSource.
        /// </summary>
        public void ScrollIndexIntoView(int index, GridViewColumn column)
        {
            if (column == null)
            {
                this.ScrollIndexIntoView(index);
                return;
            }

            if (!column.IsVisible)
            {
                return;
            }

            if (this.ItemContainerGeneratorInternal != null && this.ItemContainerGeneratorInternal.ContainersAreGenerated)
            {
                this.ScrollCellIndexIntoView(index, column);
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new DispatcherOperationCallback(this.OnScrollIndexIntoView), new object[] { index, column });
            }
        }

        /// <summary>
        /// Scrolls the specified item into view.
        /// </summary>
        /// <param name="dataItem">Data item to scroll into view.</param>
        /// <param name="scrollFinishedCallback">Callback invoked after finishing the scroll operation.</param>
        /// <param name="scrollFailedCallback">Callback executed when cannot guarantee scroll.</param>
        public void ScrollIntoViewAsync(object dataItem, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
        {
            // Queued at Render priority, so several calls run in order and the last one decides
            // where the view ends.
            Action scrollAction = () => this.ScrollRowIntoViewInternal(dataItem, scrollFinishedCallback, scrollFailedCallback);

            this.Dispatcher.BeginInvoke(scrollAction, DispatcherPriority.Render);
        }

        /// <summary>
        /// Scrolls into the view the item at the given index in the ItemsSource.
        /// </summary>
        /// <param name="index">Index of the item to be scrolled into view.</param>
        /// <param name="scrollFinishedCallback">Callback invoked after finishing the scroll operation.</param>
        /// <param name="scrollFailedCallback">Callback executed when cannot guarantee scroll.</param>
        public void ScrollIndexIntoViewAsync(int index, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
        {
            Action scrollAction = null;
            // While grouping, the flat index maps to Items[index], which is evaluated only when
            // the action runs and is then scrolled to by item. Without grouping it goes by index
            // through the layout strategy.
            if (this.IsGrouping)
            {
                scrollAction = () => this.ScrollIntoViewAsync(this.Items[index], scrollFinishedCallback, scrollFailedCallback);
            }
            else
            {
                scrollAction = () => this.ScrollRowIndexIntoViewInternal(index, scrollFinishedCallback, scrollFailedCallback);
            }

            this.Dispatcher.BeginInvoke(scrollAction, DispatcherPriority.Render);
        }

        /// <summary>
        /// Scrolls into the view the item at the given index in the ItemsSource.
        /// </summary>
        /// <param name="index">Index of the item to be scrolled into view.</param>
        /// <param name="scrollFinishedCallback">Callback invoked after finishing the scroll operation.</param>
        public void ScrollIndexIntoViewAsync(int index, Action<FrameworkElement> scrollFinishedCallback)
        {
            this.ScrollIndexIntoViewAsync(index, scrollFinishedCallback, null);
        }

        /// <summary>
        /// Scrolls the specified item into view.
        /// </summary>
        /// <param name="dataItem">Data item to scroll into view.</param>
        /// <param name="scrollFinishedCallback">Callback invoked after finishing the scroll operation.</param>
        public void ScrollIntoViewAsync(object dataItem, Action<FrameworkElement> scrollFinishedCallback)
        {
            this.ScrollIntoViewAsync(dataItem, scrollFinishedCallback, null);
        }

        /// <summary>
        /// Scrolls the specified item into and the specified column into view.
        /// </summary>
        /// <param name="dataItem">Data item to scroll into view.</param>
        /// <param name="column">Column to scroll into view.</param>
        /// <param name="scrollFinishedCallback">Callback invoked after finishing the scroll operation.</param>
        /// <param name="scrollFailedCallback">Callback executed when cannot guarantee scroll finish.</param>
        public void ScrollIntoViewAsync(object dataItem, GridViewColumn column, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
        {
            this.ScrollIntoViewAsync(dataItem, this.CallbackAction(column, scrollFinishedCallback), scrollFailedCallback);
        }

        /// <summary>
        /// Wraps the finished callback so the column is scrolled in after the row is in view and
        /// before the caller's callback runs. Either argument may be null.
        /// </summary>
        private Action<FrameworkElement> CallbackAction(
            GridViewColumn column,
            Action<FrameworkElement> scrollFinishedCallback)
        {
            return (FrameworkElement f) =>
                {
                    if (column != null)
                    {
                        this.ScrollColumnIntoView(column);
                    }

                    if (scrollFinishedCallback != null)
                    {
                        scrollFinishedCallback(f);
                    }
                };
        }

        /// <summary>
        /// Scrolls the item at given index and a specified column into view.
        /// </summary>
        /// <param name="index">Index of the item to be scrolled into view.</param>
        /// <param name="column">Column to scroll into view.</param>
        /// <param name="scrollFinishedCallback">Callback invoked after finishing the scroll operation.</param>
        /// <param name="scrollFailedCallback">Callback executed when cannot guarantee scroll finish.</param>
        public void ScrollIndexIntoViewAsync(int index, GridViewColumn column, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
        {
            this.ScrollIndexIntoViewAsync(index, this.CallbackAction(column, scrollFinishedCallback), scrollFailedCallback);
        }

        /// <summary>
        /// Scrolls the specified item into and the specified column into view.
        /// </summary>
        /// <param name="dataItem">Data item to scroll into view.</param>
        /// <param name="column">Column to scroll into view.</param>
        /// <param name="scrollFinishedCallback">Callback invoked after finishing the scroll operation.</param>
        public void ScrollIntoViewAsync(object dataItem, GridViewColumn column, Action<FrameworkElement> scrollFinishedCallback)
        {
            this.ScrollIntoViewAsync(dataItem, column, scrollFinishedCallback, null);
        }

        /// <summary>
        /// Same argument shape as OnScrollIndexIntoView, but with the item in slot 0 instead of the
        /// index.
        /// </summary>
        private object OnScrollIntoView(object arg)
        {
            object[] item = arg as object[];

            if (item != null)
            {
                if (item[0] != null)
                {
                    this.ScrollCellIntoView(item[0], (GridViewColumn)item[1]);
                }
                else
                {
                    this.ScrollColumnIntoView((GridViewColumn)item[1]);
                }
            }
            else
            {
                this.ScrollIntoViewAsync(arg);
            }
            return null;
        }

        /// <summary>
        /// Column scrolling needs a realized row to move. It uses the first tracked row, or a new
        /// row at the top when no rows are tracked. A column not in InternalColumns is ignored on
        /// the first path.
        /// </summary>
        internal void ScrollColumnIntoView(GridViewColumn column)
        {
            if (this.rowTrackingRoot != null && this.rowTrackingRoot.Count > 0)
            {
                GridViewRow row = this.rowTrackingRoot.First() as GridViewRow;
                if (row != null)
                {
                    int index = this.InternalColumns.IndexOf(column);
                    if (index > -1)
                    {
                        row.ScrollCellIntoView(index);
                    }
                }
            }
            else if (column != null && this.EffectiveNewRowPosition == NewRowPosition.Top && this.NewRow != null && this.NewRow != null)
            {
                // IndexOf returns -1 for a column that is not found, and that -1 is passed on to
                // the new row unchecked.
                int columnIndex = this.InternalColumns.IndexOf(column);
                this.NewRow.ScrollCellIntoView(columnIndex);
            }
        }

        /// <summary>
        /// Visibility is checked again because the queued path may run after the column was hidden.
        /// The cell is scrolled only when the container brought into view is a GridViewRow, not a
        /// group row.
        /// </summary>
        private void ScrollCellIndexIntoView(int index, GridViewColumn column)
        {
            if (!column.IsVisible)
            {
                return;
            }

            Action<FrameworkElement> callback = delegate(FrameworkElement broughtIntoViewElement)
            {
                GridViewRow row = broughtIntoViewElement as GridViewRow;

                if (row != null)
                {
                    int columnIndex = this.InternalColumns.IndexOf(column);
                    row.ScrollCellIntoView(columnIndex);
                }
            };

            this.ScrollIndexIntoViewAsync(index, callback);
        }

        private void ScrollCellIntoViewByIndex(int itemIndex, GridViewColumn column)
        {
            if (!column.IsVisible)
            {
                return;
            }

            Action<FrameworkElement> callback = broughtIntoViewElement =>
               {
                   GridViewRow row = broughtIntoViewElement as GridViewRow;

                   if (row != null)
                   {
                       int columnIndex = this.InternalColumns.IndexOf(column);
                       row.ScrollCellIntoView(columnIndex);
                   }
               };

            this.ScrollIndexIntoViewAsync(itemIndex, callback);
        }

        /// <summary>
        /// Same as the index form, but locates the row by data item.
        /// </summary>
        private void ScrollCellIntoView(object item, GridViewColumn column)
        {
            if (!column.IsVisible)
            {
                return;
            }

            Action<FrameworkElement> callback = broughtIntoViewElement =>
                {
                    GridViewRow row = broughtIntoViewElement as GridViewRow;

                    if (row != null)
                    {
                        int columnIndex = this.InternalColumns.IndexOf(column);
                        row.ScrollCellIntoView(columnIndex);
                    }
                };

            this.ScrollIntoViewAsync(item, callback);
        }
        #endregion

        #region Scrolling helpers

        private void ScrollIndexIntoViewAsync(int index)
        {
            this.ScrollIndexIntoViewAsync(index, (Action<FrameworkElement>)null);
        }

        private void ScrollIntoViewAsync(object dataItem)
        {
            this.ScrollIntoViewAsync(dataItem, (Action<FrameworkElement>)null);
        }

        private void ScrollRowIndexIntoViewInternal(int index, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
        {
            this.LayoutStrategy.ScrollRowIndexIntoView(index, scrollFinishedCallback, scrollFailedCallback);
        }

        /// <summary>
        /// While Items is loading no row is scrolled; only the failure callback runs, if one was
        /// given.
        /// </summary>
        private void ScrollRowIntoViewInternal(object dataItem, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
        {
            if (this.Items.IsLoading)
            {
                if (scrollFailedCallback != null)
                {
                    scrollFailedCallback();
                }
            }
            else
            {
                this.LayoutStrategy.ScrollRowIntoView(dataItem, scrollFinishedCallback, scrollFailedCallback);
            }
        }
        #endregion
        #region Selection
        #region Properties

        /// <summary>
        /// Gets the SelectionDrag instance of the current GridViewDataControl.
        /// </summary>
        internal SelectionDrag SelectionDrag { get; private set; }

        /// <summary>
        /// Gets the SelectionHandler instance using which selection relatively to Current selection can be done.
        /// </summary>
        internal CompositeSelectionHandler Selection { get; private set; }

        /// <summary>
        /// Gets the ISelectionDispatcher used by the GridViewDataControl to preserve the selection.
        /// Internal.
        /// </summary>
        internal ISelectionDispatcher SelectionDispatcher { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the container is performing drag selection.
        /// </summary>
        internal virtual bool IsPerformingDragSelection
        {
            get
            {
                return this.SelectionDrag.IsDragging;
            }
        }

        internal bool CanSelectMultipleItems
        {
            get
            {
                return this.SelectionMode != System.Windows.Controls.SelectionMode.Single;
            }
        }

        internal CellSelectionHandler CellSelection { get; set; }

        /// <summary>
        /// Finds the container of SelectedItem, so it is null when nothing is selected or the row
        /// is virtualized away.
        /// </summary>
        private GridViewRow SelectedRow
        {
            get
            {
                return this.FindContainerForDataItem(this.SelectedItem) as GridViewRow;
            }
        } 
        #endregion

        #region Methods
        internal RadRowItem FindContainerForDataItem(object item)
        {
            return this.LayoutStrategy.FindContainerForDataItem(item);
        }

        /// <summary>
        /// Selection is reset only when a previous source existed; the first binding keeps any
        /// selection already set.
        /// </summary>
        private bool ShouldResetSelectionOnSourceChanged(object oldSource)
        {
            return this.ItemSelection != null && oldSource != null;
        } 
        #endregion

        #region DragElementAction
        /// <summary>
        /// Gets or sets the action for the drag drop operation.
        /// </summary>
        public DragAction DragElementAction
        {
            get
            {
                return (DragAction)this.GetValue(DragElementActionProperty);
            }
            set
            {
                this.SetValue(DragElementActionProperty, value);
            }
        }
        #endregion

        #region SelectionMode

        /// <summary>
        /// Gets or sets the type of selection the gridview is using.
        /// </summary>
        public SelectionMode SelectionMode
        {
            get
            {
                return (SelectionMode)this.GetValue(GridViewDataControl.SelectionModeProperty);
            }
            set
            {
                this.SetValue(GridViewDataControl.SelectionModeProperty, value);
            }
        }

        /// <summary>
        /// Pushes the mode to item and cell selection. The selected-indices holder exists only in
        /// Extended mode with FullRow unit; any other mode drops it.
        /// </summary>
        static void OnSelectionModeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl gridView = dependencyObject as GridViewDataControl;
            var selectionMode = (SelectionMode)e.NewValue;

            if (gridView.ItemSelection != null)
            {
                gridView.ItemSelection.SelectionMode = selectionMode;
            }

            if (gridView.CellSelection != null)
            {
                gridView.CellSelection.SelectionMode = selectionMode;
            }

            if (gridView.ShouldInitializeSelectedIndexHolder())
            {
                gridView.InitializeSelectedIndexHolder();
            }
            else
            {
                gridView.ResetSelectedIndexHolder();
            }
        }

        private bool ShouldInitializeSelectedIndexHolder()
        {
            return this.SelectionMode == System.Windows.Controls.SelectionMode.Extended && this.SelectionUnit == GridViewSelectionUnit.FullRow;
        }

        private void InitializeSelectedIndexHolder()
        {
            this.SelectedIndicesHolder = new SelectedIndicesHolder(this);
        }

        private void ResetSelectedIndexHolder()
        {
            this.SelectedIndicesHolder = null;
        }
        #endregion //SelectionMode       

        private bool CanPerformSelectionOnItem(GridViewRowItem row)
        {
            return row != null && row.IsSelectable() && this.CanUserSelect;
        }

        private bool CanPerformSelectionOnCell(GridViewCell cell)
        {
            return cell != null && cell.ParentRow != null && this.CanUserSelect;
        }

        /// <summary>
        /// With a unit other than FullRow, item selection is always allowed here. With FullRow it
        /// requires a selectable parent row.
        /// </summary>
        private bool CanPerformItemSelectionOnCell(GridViewCell cell)
        {
            return this.SelectionUnit != GridViewSelectionUnit.FullRow ||
                (this.CanPerformSelectionOnCell(cell) && cell.ParentRow.IsSelectable());
        }

        /// <summary>
        /// Extends the drag selection to the current selection unit.
        /// </summary>
        internal void ExtendSelectionToCurrentUnit()
        {
            if (!this.GetCanPerformSelectionOnCurrentUnit())
            {
                return;
            }

            this.SelectionDispatcher.HandleSelectionForCellInput(this.CurrentCell, Telerik.Windows.Data.Selection.SelectionModificationOptions.ExtendOnly);
        }
        #endregion        
    }
}
