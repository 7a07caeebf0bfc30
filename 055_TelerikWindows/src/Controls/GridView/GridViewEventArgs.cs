using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls.GridView.Selection;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// A column is about to move to another display index; setting Cancel keeps it in place.
    /// </summary>
    public class ColumnReorderingEventArgs : CancelRoutedEventArgs
    {
        public ColumnReorderingEventArgs(GridViewColumn column, int newDisplayIndex)
        {
            this.Column = column;
            this.NewDisplayIndex = newDisplayIndex;
        }

        public GridViewColumn Column { get; private set; }

        public int NewDisplayIndex { get; private set; }
    }

    /// <summary>
    /// A column's width changed from the original to the new length.
    /// </summary>
    public class ColumnWidthChangedEventArgs : RadRoutedEventArgs
    {
        public ColumnWidthChangedEventArgs(RoutedEvent routedEvent, GridViewColumn column, GridViewLength originalWidth, GridViewLength newWidth)
            : base(routedEvent)
        {
            this.Column = column;
            this.OriginalWidth = originalWidth;
            this.NewWidth = newWidth;
        }

        public GridViewColumn Column { get; private set; }

        public GridViewLength OriginalWidth { get; private set; }

        public GridViewLength NewWidth { get; private set; }
    }

    /// <summary>
    /// A column's width is about to change; setting Cancel keeps the original width.
    /// </summary>
    public class ColumnWidthChangingEventArgs : CancelRoutedEventArgs
    {
        public ColumnWidthChangingEventArgs(RoutedEvent routedEvent, GridViewColumn column, GridViewLength originalWidth, GridViewLength newWidth)
            : base(routedEvent)
        {
            this.Column = column;
            this.OriginalWidth = originalWidth;
            this.NewWidth = newWidth;
        }

        public GridViewColumn Column { get; private set; }

        public GridViewLength OriginalWidth { get; private set; }

        public GridViewLength NewWidth { get; private set; }
    }

    /// <summary>
    /// A cell is about to enter edit mode; setting Cancel keeps it in view mode.
    /// </summary>
    public class GridViewBeginningEditRoutedEventArgs : CancelRoutedEventArgs
    {
        public GridViewBeginningEditRoutedEventArgs(GridViewCell cell, GridViewRowItem row, RoutedEvent routedEvent)
            : base(routedEvent)
        {
            this.Cell = cell;
            this.Row = row;
        }

        public GridViewCell Cell { get; private set; }

        public GridViewRowItem Row { get; private set; }
    }

    /// <summary>
    /// A cell left edit mode, with its new and old values.
    /// </summary>
    public class GridViewCellEditEndedEventArgs : RadRoutedEventArgs
    {
        public GridViewCellEditEndedEventArgs(GridViewCell cell, object newData, object oldData, RoutedEvent routedEvent)
            : base(routedEvent)
        {
            this.Cell = cell;
            this.NewData = newData;
            this.OldData = oldData;
        }

        public GridViewCell Cell { get; private set; }

        public object NewData { get; private set; }

        public object OldData { get; private set; }

        public GridViewEditAction EditAction { get; set; }

        public object EditingElement { get; set; }
    }

    /// <summary>
    /// A cell's new value is being validated; setting IsValid to false rejects it with the error message.
    /// </summary>
    public class GridViewCellValidatingEventArgs : RadRoutedEventArgs
    {
        public GridViewCellValidatingEventArgs(GridViewCell cell, GridViewRowItem row, RoutedEvent routedEvent, object oldValue, object newValue)
            : base(routedEvent)
        {
            this.Cell = cell;
            this.Row = row;
            this.OldValue = oldValue;
            this.NewValue = newValue;
            this.IsValid = true;
        }

        public GridViewCell Cell { get; private set; }

        public GridViewRowItem Row { get; private set; }

        public object OldValue { get; private set; }

        public object NewValue { get; private set; }

        public bool IsValid { get; set; }

        public string ErrorMessage { get; set; }

        public object EditingElement { get; set; }
    }

    /// <summary>
    /// A cell was validated, with the result.
    /// </summary>
    public class GridViewCellValidatedEventArgs : RadRoutedEventArgs
    {
        public GridViewCellValidatedEventArgs(RoutedEvent routedEvent, GridViewCellValidationResult validationResult, GridViewCell cell, object editorContent)
            : base(routedEvent)
        {
            this.ValidationResult = validationResult;
            this.Cell = cell;
            this.EditorContent = editorContent;
        }

        public GridViewCellValidationResult ValidationResult { get; private set; }

        public GridViewCell Cell { get; private set; }

        public object EditorContent { get; private set; }
    }

    /// <summary>
    /// A row's values are being validated; handlers add results or set IsValid to false.
    /// </summary>
    public class GridViewRowValidatingEventArgs : RadRoutedEventArgs
    {
        public GridViewRowValidatingEventArgs(GridViewRowItem row, IDictionary<string, object> oldValues, RoutedEvent routedEvent)
            : base(routedEvent)
        {
            this.Row = row;
            this.OldValues = oldValues;
            this.IsValid = true;
            this.ValidationResults = new List<GridViewCellValidationResult>();
        }

        public GridViewRowItem Row { get; private set; }

        public IDictionary<string, object> OldValues { get; private set; }

        public bool IsValid { get; set; }

        public GridViewEditOperationType EditOperationType { get; set; }

        public IList<GridViewCellValidationResult> ValidationResults { get; private set; }
    }

    /// <summary>
    /// A row was validated, with the results.
    /// </summary>
    public class GridViewRowValidatedEventArgs : RadRoutedEventArgs
    {
        public GridViewRowValidatedEventArgs(RoutedEvent routedEvent, GridViewRowItem row)
            : base(routedEvent)
        {
            this.Row = row;
            this.ValidationResults = new List<GridViewCellValidationResult>();
        }

        public GridViewRowItem Row { get; private set; }

        public List<GridViewCellValidationResult> ValidationResults { get; private set; }
    }

    /// <summary>
    /// A row left edit mode; UserDefinedErrors holds the errors handlers report for it.
    /// </summary>
    public class GridViewRowEditEndedEventArgs : RadRoutedEventArgs
    {
        public GridViewRowEditEndedEventArgs(GridViewRowItem row, object editedItem, RoutedEvent routedEvent, IDictionary<string, object> oldValues)
            : base(routedEvent)
        {
            this.Row = row;
            this.EditedItem = editedItem;
            this.OldValues = oldValues;
        }

        public GridViewRowItem Row { get; private set; }

        public object EditedItem { get; private set; }

        public IDictionary<string, object> OldValues { get; private set; }

        public GridViewEditAction EditAction { get; set; }

        public GridViewEditOperationType EditOperationType { get; set; }

        public IList<string> UserDefinedErrors { get; set; }
    }

    /// <summary>
    /// The current cell changed.
    /// </summary>
    public class GridViewCurrentCellChangedEventArgs : RadRoutedEventArgs
    {
        public GridViewCurrentCellChangedEventArgs(GridViewCell oldCell, GridViewCell newCell)
        {
            this.OldCell = oldCell;
            this.NewCell = newCell;
        }

        public GridViewCell OldCell { get; private set; }

        public GridViewCell NewCell { get; private set; }
    }

    /// <summary>
    /// Items are about to be deleted; setting Cancel keeps them.
    /// </summary>
    public class GridViewDeletingEventArgs : CancelRoutedEventArgs
    {
        public GridViewDeletingEventArgs(GridViewDataControl dataControl, IEnumerable<object> items)
        {
            this.DataControl = dataControl;
            this.Items = items;
        }

        public GridViewDataControl DataControl { get; private set; }

        public IEnumerable<object> Items { get; private set; }
    }

    /// <summary>
    /// Items were deleted.
    /// </summary>
    public class GridViewDeletedEventArgs : RadRoutedEventArgs
    {
        public GridViewDeletedEventArgs(GridViewDataControl dataControl, IEnumerable<object> items)
        {
            this.DataControl = dataControl;
            this.Items = items;
        }

        public GridViewDataControl DataControl { get; private set; }

        public IEnumerable<object> Items { get; private set; }
    }

    /// <summary>
    /// A column filter is about to change; setting Cancel keeps the old filters.
    /// </summary>
    public class GridViewFilteringEventArgs : CancelRoutedEventArgs
    {
        public GridViewFilteringEventArgs(IEnumerable<IFilterDescriptor> added, IEnumerable<IFilterDescriptor> removed, IColumnFilterDescriptor columnFilterDescriptor)
        {
            this.Added = added;
            this.Removed = removed;
            this.ColumnFilterDescriptor = columnFilterDescriptor;
        }

        public IEnumerable<IFilterDescriptor> Added { get; private set; }

        public IEnumerable<IFilterDescriptor> Removed { get; private set; }

        public IColumnFilterDescriptor ColumnFilterDescriptor { get; private set; }
    }

    /// <summary>
    /// A column filter changed.
    /// </summary>
    public class GridViewFilteredEventArgs : RadRoutedEventArgs
    {
        public GridViewFilteredEventArgs(IEnumerable<IFilterDescriptor> added, IEnumerable<IFilterDescriptor> removed, IColumnFilterDescriptor columnFilterDescriptor)
        {
            this.Added = added;
            this.Removed = removed;
            this.ColumnFilterDescriptor = columnFilterDescriptor;
        }

        public IEnumerable<IFilterDescriptor> Added { get; private set; }

        public IEnumerable<IFilterDescriptor> Removed { get; private set; }

        public IColumnFilterDescriptor ColumnFilterDescriptor { get; private set; }
    }

    /// <summary>
    /// What a grouping change does.
    /// </summary>
    public enum GroupingEventAction
    {
        Place,
        Move,
        Remove,
        Sort,
    }

    /// <summary>
    /// The grouping is about to change; setting Cancel keeps it.
    /// </summary>
    public class GridViewGroupingEventArgs : CancelRoutedEventArgs
    {
        public GridViewGroupingEventArgs(IGroupDescriptor groupDescriptor, GroupingEventAction action, int? index)
        {
            this.GroupDescriptor = groupDescriptor;
            this.Action = action;
            this.Index = index;
        }

        public IGroupDescriptor GroupDescriptor { get; private set; }

        public GroupingEventAction Action { get; private set; }

        public int? Index { get; private set; }
    }

    /// <summary>
    /// The grouping changed.
    /// </summary>
    public class GridViewGroupedEventArgs : RadRoutedEventArgs
    {
        public GridViewGroupedEventArgs(IGroupDescriptor groupDescriptor, GroupingEventAction action)
        {
            this.GroupDescriptor = groupDescriptor;
            this.Action = action;
        }

        public IGroupDescriptor GroupDescriptor { get; private set; }

        public GroupingEventAction Action { get; private set; }
    }

    /// <summary>
    /// A row's details are about to show or hide; setting Cancel keeps them as they are.
    /// </summary>
    public class RowDetailsVisibilityChangingEventArgs : CancelRoutedEventArgs
    {
        public RowDetailsVisibilityChangingEventArgs(GridViewRow row, Visibility? newVisibility)
        {
            this.Row = row;
            this.NewVisibility = newVisibility;
        }

        public GridViewRow Row { get; private set; }

        public Visibility? NewVisibility { get; private set; }
    }

    /// <summary>
    /// A new item is about to be added; handlers can give it in NewObject or set Cancel.
    /// </summary>
    public class GridViewAddingNewEventArgs : CancelRoutedEventArgs
    {
        public GridViewAddingNewEventArgs(GridViewDataControl owner)
        {
            this.OwnerGridViewItemsControl = owner;
        }

        public GridViewDataControl OwnerGridViewItemsControl { get; private set; }

        public object NewObject { get; set; }
    }

    /// <summary>
    /// The distinct values of a column are about to be loaded; handlers can give them in ItemsSource.
    /// </summary>
    public class GridViewDistinctValuesLoadingEventArgs : CancelRoutedEventArgs
    {
        public GridViewDistinctValuesLoadingEventArgs(GridViewColumn column)
        {
            this.Column = column;
        }

        public GridViewColumn Column { get; private set; }

        public IEnumerable ItemsSource { get; set; }
    }

    /// <summary>
    /// An editor is about to be prepared for a cell; setting Cancel stops the edit.
    /// </summary>
    public class GridViewPreparingCellForEditEventArgs : CancelRoutedEventArgs
    {
        public GridViewPreparingCellForEditEventArgs(GridViewColumn column, GridViewRowItem row, FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            this.Column = column;
            this.Row = row;
            this.EditingElement = editingElement;
            this.EditingEventArgs = editingEventArgs;
        }

        public GridViewColumn Column { get; private set; }

        public GridViewRowItem Row { get; private set; }

        public FrameworkElement EditingElement { get; private set; }

        public RoutedEventArgs EditingEventArgs { get; private set; }
    }

    /// <summary>
    /// The selected cells changed.
    /// </summary>
    public class GridViewSelectedCellsChangedEventArgs : EventArgs
    {
        public GridViewSelectedCellsChangedEventArgs(IList<GridViewCellInfo> addedCells, IList<GridViewCellInfo> removedCells)
        {
            this.AddedCells = addedCells;
            this.RemovedCells = removedCells;
        }

        public IList<GridViewCellInfo> AddedCells { get; private set; }

        public IList<GridViewCellInfo> RemovedCells { get; private set; }
    }

    /// <summary>
    /// The selected cells are about to change; setting Cancel (when cancelable) keeps them.
    /// </summary>
    public class GridViewSelectedCellsChangingEventArgs : EventArgs
    {
        private bool cancel;

        public GridViewSelectedCellsChangingEventArgs(IList<GridViewCellInfo> addedCells, IList<GridViewCellInfo> removedCells, bool isCancelable)
        {
            this.AddedCells = addedCells;
            this.RemovedCells = removedCells;
            this.IsCancelable = isCancelable;
        }

        public IList<GridViewCellInfo> AddedCells { get; private set; }

        public IList<GridViewCellInfo> RemovedCells { get; private set; }

        public bool IsCancelable { get; private set; }

        public bool Cancel
        {
            get { return this.cancel; }
            set { this.cancel = this.IsCancelable && value; }
        }
    }

    /// <summary>
    /// The styles of an ExcelML export are being made; handlers add to Styles.
    /// </summary>
    public class ExcelMLStylesEventArgs : EventArgs
    {
        public ExcelMLStylesEventArgs()
        {
            this.Styles = new List<ExcelMLStyle>();
        }

        public List<ExcelMLStyle> Styles { get; private set; }
    }

    /// <summary>
    /// The grid is about to load its data.
    /// </summary>
    public class GridViewDataLoadingEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A row item event.
    /// </summary>
    public class GridViewRowItemEventArgs : EventArgs
    {
        public GridViewRowItemEventArgs(GridViewRowItem row, GridViewDataControl gridViewDataControl)
        {
            this.Row = row;
            this.GridViewDataControl = gridViewDataControl;
        }

        public GridViewRowItem Row { get; private set; }

        public GridViewDataControl GridViewDataControl { get; private set; }
    }
}
