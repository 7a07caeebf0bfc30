namespace Telerik.Windows.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using Telerik.Windows.Controls.GridView;
    using Telerik.Windows.Data;

    /// <summary>
    /// Column-side contract for filtering. It exposes the column's filter state and lets the
    /// filtering code raise the column's filtering events.
    /// </summary>
    internal interface IFilterableColumn
    {
        /// <summary>
        /// The composite filter for this column, made of a distinct-values part and a field part
        /// (see IColumnFilterDescriptor).
        /// </summary>
        IColumnFilterDescriptor ColumnFilterDescriptor { get; }

        /// <summary>
        /// Maps a data value to the object shown for it in the filtering interface. It takes and
        /// returns object, so any value type can pass through.
        /// </summary>
        Func<object, object> FilteringDisplayFunc { get; }

        /// <summary>
        /// The collection the column's filter descriptors are added to and removed from when
        /// filtering is applied.
        /// </summary>
        FilterDescriptorCollection TargetFilters { get; }

        /// <summary>
        /// When true, filter changes are meant to be collected and applied later rather than as
        /// each one is made.
        /// </summary>
        bool IsFilteringDeferred { get; }

        /// <summary>
        /// The operators offered for this column's field filters.
        /// </summary>
        IEnumerable<FilterOperator> AvailableFilterOperators { get; }

        /// <summary>
        /// The type used to pick operators and interpret filter values for this column.
        /// </summary>
        Type EffectiveFilteringType { get; }

        /// <summary>
        /// Raises the pre-filtering event with the descriptors about to be added and removed, and
        /// returns the event args. Callers read the returned args after the handlers have run.
        /// </summary>
        GridViewFilteringEventArgs CallFiltering(IEnumerable<IFilterDescriptor> added, IEnumerable<IFilterDescriptor> removed);

        /// <summary>
        /// Raises the post-filtering event with the same added and removed sets, once the change
        /// has been applied.
        /// </summary>
        GridViewFilteredEventArgs CallFiltered(IEnumerable<IFilterDescriptor> added, IEnumerable<IFilterDescriptor> removed);

        /// <summary>
        /// Raises the event that lets handlers adjust the operator list, and returns its args so
        /// the caller can use the result.
        /// </summary>
        FilterOperatorsLoadingEventArgs CallFilterOperatorsLoading();

        /// <summary>
        /// Builds one operator/value descriptor for this column, as used for a single distinct
        /// value or a single field condition.
        /// </summary>
        OperatorValueFilterDescriptorBase CreateSimpleFilterDescriptor(object value, FilterOperator filterOperator);

        /// <summary>
        /// Values for the distinct-values list. This returns a non-generic IEnumerable, so callers
        /// must not assume an element type.
        /// </summary>
        IEnumerable GetDistinctValues();

        /// <summary>
        /// Removes every filter this column contributed.
        /// </summary>
        void ClearFilters();

        /// <summary>
        /// Flag that lets the distinct-values query be built in an optimized form; how the flag is
        /// used is up to the caller.
        /// </summary>
        bool OptimizeDistinctFilterQuery { get; }
    }

    /// <summary>
    /// Denotes an element whose content can be scrolled horizontally.
    /// </summary>
    internal interface IHorizontallyScrollable
    {
        /// <summary>
        /// Gets the current horizontal offset.
        /// </summary>
        double HorizontalOffset { get; }

        /// <summary>
        /// Sets the horizontal scroll offset.
        /// </summary>
        /// <param name="newHorizontalOffset">The new horizontal offset.</param>
        void SetHorizontalScrollOffset(double newHorizontalOffset);
    }
}

namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.ComponentModel;
    using Telerik.Windows.Data;

    ///<summary>
    /// Defines a column filter - composed of a distinct values filter and a field filter
    ///</summary>
    public interface IColumnFilterDescriptor : IFilterDescriptor, INotifyPropertyChanged, ISuspendNotifications
    {
        /// <summary>
        /// The part that matches rows against a set of chosen distinct values.
        /// </summary>
        IDistinctValuesFilterDescriptor DistinctFilter { get; }

        /// <summary>
        /// The part that matches rows against up to two operator conditions joined by a logical
        /// operator.
        /// </summary>
        IFieldFilterDescriptor FieldFilter { get; }

        /// <summary>
        /// Whether this descriptor currently filters anything; the grid can use it to skip inactive
        /// columns.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// The column this descriptor belongs to.
        /// </summary>
        GridViewColumn Column { get; }

        /// <summary>
        /// Resets both the distinct and field parts.
        /// </summary>
        void Clear();

        /// <summary>
        /// Re-evaluates the descriptor and notifies listeners. Combined with ISuspendNotifications,
        /// this is how a batch of changes can raise a single update.
        /// </summary>
        void Refresh();
    }
}

namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;

    /// <summary>
    /// Defines a method that is called every time an object from virtualized collection was cleaned up.
    /// </summary>
    public delegate void CleanUpVirtualizedItemEventHandler(object sender, CleanUpVirtualizedItemEventArgs e);

    /// <summary>
    /// Denotes the action performed in RadGridView's column collection
    /// </summary>
    internal enum ColumnCollectionChangedAction
    {
        /// <summary>
        /// One or more items were added to the collection.
        /// </summary>
        Add = 0,

        /// <summary>
        /// One or more items were removed from the collection.
        /// </summary>
        Remove,

        /// <summary>
        /// One or more items were replaced in the collection.
        /// </summary>
        Replace,

        /// <summary>
        /// One or more items were moved within the collection.
        /// </summary>
        Move,

        /// <summary>
        /// The content of the collection was cleared.
        /// </summary>
        Reset
    }

    /// <summary>
    /// Defines available column reorder options.
    /// </summary>
    [Flags]
    public enum ColumnReorderOptions
    {
        /// <summary>
        /// The new column position is represented through a drop marker.
        /// </summary>
        DropIndicator = 0x0001,

        /// <summary>
        /// Disables column reordering and the new column position is represented through a drop marker.
        /// </summary>
        None = 0x0002,

        /// <summary>
        /// The new column position is represented through reordering of columns.
        /// </summary>
        ReorderColumns = 0x0004,

        /// <summary>
        /// Enables reordering of columns and the new column position is represented through a drop marker.
        /// </summary>
        Interactive = DropIndicator | ReorderColumns
    }

    /// <summary>
    /// Defines how records in RadDataPager or grids will be loaded.
    /// </summary>
    public enum DataLoadMode
    {
        /// <summary>
        /// Defines that synchronous execution mode will be used for processing data source operations, e.g. sorting and filtering.
        /// </summary>
        Synchronous,

        /// <summary>
        /// Defines that asynchronous execution mode will be used for processing data source operations, e.g. sorting and filtering. The execution is performed on a thread from the thread pool and once done the results
        /// are brought back to the UI thread to finish with the creation of the view.
        /// </summary>
        Asynchronous,
    }

    /// <summary>
    /// Denotes the alignment of the mark, relative to the marked element.
    /// </summary>
    internal enum DropMarkAlignment
    {
        /// <summary>
        /// Specifies that the mark should be placed before the marked element.
        /// </summary>
        Near,

        /// <summary>
        /// Specifies that the mark should be placed after the marked element.
        /// </summary>
        Far,
    }

    /// <summary>
    /// Describes the data type of an ExcelML cell value.
    /// </summary>
    public enum ExcelMLDataType
    {
        /// <summary>
        /// A numeric cell.
        /// </summary>
        Number,

        /// <summary>
        /// A date cell.
        /// </summary>
        DateTime,

        /// <summary>
        /// A boolean cell.
        /// </summary>
        Boolean,

        /// <summary>
        /// A string cell.
        /// </summary>
        String,
    }

    /// <summary>
    /// Describes the horizontal alignment of an ExcelML cell value.
    /// </summary>
    public enum ExcelMLHorizontalAlignment
    {
        /// <summary>
        /// The alignment depends on the type of value.
        /// </summary>
        Automatic,

        /// <summary>
        /// Left justified.
        /// </summary>
        Left,

        /// <summary>
        /// Centered.
        /// </summary>
        Center,

        /// <summary>
        /// Right justified.
        /// </summary>
        Right,

        /// <summary>
        /// Fill cell with the value.
        /// </summary>
        Fill,

        /// <summary>
        /// Justify cell justified.
        /// </summary>
        Justify,

        /// <summary>
        /// Centered across selection.
        /// </summary>
        CenterAcrossSelection,

        /// <summary>
        /// Distributed.
        /// </summary>
        Distributed,

        /// <summary>
        /// Justified distributed.
        /// </summary>
        JustifyDistributed,
    }

    /// <summary>
    /// Describes the pattern of an ExcelML cell background.
    /// </summary>
    public enum ExcelMLPattern
    {
        /// <summary>
        /// No pattern.
        /// </summary>
        None,

        /// <summary>
        /// Solid.
        /// </summary>
        Solid,

        /// <summary>
        /// 75% grey.
        /// </summary>
        Gray75,

        /// <summary>
        /// 50% grey.
        /// </summary>
        Gray50,

        /// <summary>
        /// 25% grey.
        /// </summary>
        Gray25,

        /// <summary>
        /// 12.5% grey.
        /// </summary>
        Gray125,

        /// <summary>
        /// 6.25% grey.
        /// </summary>
        Gray0625,

        /// <summary>
        /// Horizontal stripe.
        /// </summary>
        HorzStripe,

        /// <summary>
        /// Vertical stripe.
        /// </summary>
        VertStripe,

        /// <summary>
        /// Reverse diagonal stripe.
        /// </summary>
        ReverseDiagStripe,

        /// <summary>
        /// Diagonal stripe.
        /// </summary>
        DiagStripe,

        /// <summary>
        /// Diagonal cross-hatch.
        /// </summary>
        DiagCross,

        /// <summary>
        /// Thick diagonal cross-hatch.
        /// </summary>
        ThickDiagCross,

        /// <summary>
        /// Thin horizontal stripe.
        /// </summary>
        ThinHorizStripe,

        /// <summary>
        /// Thin vertical stripe.
        /// </summary>
        ThinVertStripe,

        /// <summary>
        /// Thin reverse diagonal stripe.
        /// </summary>
        ThinReverseDiagStripe,

        /// <summary>
        /// Thin diagonal stripe.
        /// </summary>
        ThinDiagStripe,

        /// <summary>
        /// Thin horizontal cross-hatch.
        /// </summary>
        ThinHorizCross,

        /// <summary>
        /// Thin diagonal cross-hatch.
        /// </summary>
        ThinDiagCross,
    }

    /// <summary>
    /// Describes the underline of an ExcelML cell value.
    /// </summary>
    public enum ExcelMLUnderline
    {
        /// <summary>
        /// No underline.
        /// </summary>
        None,

        /// <summary>
        /// Single line.
        /// </summary>
        Single,

        /// <summary>
        /// Double lines.
        /// </summary>
        Double,

        /// <summary>
        /// Single line suited for accounting.
        /// </summary>
        SingleAccounting,

        /// <summary>
        /// Double lines suited for accounting.
        /// </summary>
        DoubleAccounting,
    }

    /// <summary>
    /// Describes the vertical alignment of an ExcelML cell value.
    /// </summary>
    public enum ExcelMLVerticalAlignment
    {
        /// <summary>
        /// The alignment depends on the type of value.
        /// </summary>
        Automatic,

        /// <summary>
        /// Text is aligned to the top of the cell.
        /// </summary>
        Top,

        /// <summary>
        /// Text is centered in the cell.
        /// </summary>
        Center,

        /// <summary>
        /// Text is aligned to the bottom of the cell.
        /// </summary>
        Bottom,

        /// <summary>
        /// Text is spaced evenly in the cell.
        /// </summary>
        Justify,

        /// <summary>
        /// Text is distributed in the cell.
        /// </summary>
        Distributed,

        /// <summary>
        /// Text is distributed and justified in the cell.
        /// </summary>
        JustifyDistributed,
    }

    /// <summary>
    /// Describes the possible values of the Filtering mode
    /// </summary>
    public enum FilteringMode
    {
        /// <summary>
        /// Default filtering mode - Popup Window
        /// </summary>
        Popup = 0,

        /// <summary>
        /// Alternative filtering mode - FilterRow
        /// </summary>
        FilterRow,
    }

    /// <summary>
    /// Describes the navigation direction.
    /// </summary>
    public enum FocusNavigationDirection
    {
        /// <summary>
        /// The next element in the logical sequence of a tab order traversal.
        /// </summary>
        Next,

        /// <summary>
        /// The previous element in the logical sequence of a tab order traversal.
        /// </summary>
        Previous,

        /// <summary>
        /// The first element in the logical sequence of a tab order traversal.
        /// </summary>
        First,

        /// <summary>
        /// The last element in the logical sequence of a tab order traversal.
        /// </summary>
        Last,

        /// <summary>
        /// The element to the left of the active element.
        /// </summary>
        Left,

        /// <summary>
        /// The element to the right of the active element.
        /// </summary>
        Right,

        /// <summary>
        /// The element above the active element.
        /// </summary>
        Up,

        /// <summary>
        /// The element below the active element.
        /// </summary>
        Down,

        /// <summary>
        /// First element.
        /// </summary>
        Home,

        /// <summary>
        /// Last element.
        /// </summary>
        End,

        /// <summary>
        /// Move to the top of the RadGridView.
        /// </summary>
        Top,

        /// <summary>
        /// Move to the bottom of the RadGridView.
        /// </summary>
        Bottom,

        /// <summary>
        /// Moves a page of elements down.
        /// </summary>
        PageDown,

        /// <summary>
        /// Moves a page of elements up.
        /// </summary>
        PageUp,
    }

    /// <summary>
    /// Specifies the lines visibility.
    /// </summary>
    [Flags]
    public enum GridLinesVisibility
    {
        /// <summary>
        /// Indicates that no grid lines are visible.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Indicates that only horizontal lines are visible.
        /// </summary>
        Horizontal = 0x01,

        /// <summary>
        /// Indicates that only vertical lines are visible.
        /// </summary>
        Vertical = 0x02,

        /// <summary>
        /// Indicates that both lines are visible.
        /// </summary>
        Both = Horizontal | Vertical
    }

    /// <summary>
    /// Describes the state of an edit operation.
    /// </summary>
    public enum GridViewEditAction
    {
        /// <summary>
        /// The edit operation was cancelled.
        /// </summary>
        Cancel,

        /// <summary>
        /// The edit operation was committed.
        /// </summary>
        Commit
    }

    /// <summary>
    /// Different types of actions which might cause entering edit mode.
    /// </summary>
    public enum GridViewEditOperationType
    {
        /// <summary>
        /// A new item is being inserted.
        /// </summary>
        Insert,

        /// <summary>
        /// An existing item is being edited.
        /// </summary>
        Edit
    }

    /// <summary>
    /// Specifies which actions will trigger enter in edit mode
    /// Those options can also be combined to achieve custom results.
    /// </summary>
    [Flags]
    public enum GridViewEditTriggers
    {
        /// <summary>
        /// Nothing triggers enter in edit mode
        /// </summary>
        None = 1,

        /// <summary>
        /// Call enter in edit mode, when click on cell
        /// </summary>
        CellClick = 2,

        /// <summary>
        /// Call enter in edit mode, when current cell is clicked again
        /// </summary>
        CurrentCellClick = 4,

        /// <summary>
        /// Call enter in edit mode, when F2 is pressed
        /// </summary>
        F2 = 8,

        /// <summary>
        /// Call enter in edit mode, when user starts typing
        /// </summary>
        TextInput = 16,

        /// <summary>
        /// The default combination of triggers.
        /// </summary>
        Default = CurrentCellClick | F2 | TextInput
    }

    /// <summary>
    /// Represents the position where the new data item template row should appear
    /// </summary>
    public enum GridViewNewRowPosition
    {
        /// <summary>
        /// A flag indicating that the new data item template row should be at the top
        /// </summary>
        Top,

        /// <summary>
        /// A flag indicating that the new data item template row should be at the bottom
        /// </summary>
        Bottom,

        /// <summary>
        /// A flag indicating that the new data item template row should not be added
        /// </summary>
        None
    }

    /// <summary>
    /// Specifies under what conditions the RowDetails template is shown
    /// </summary>
    public enum GridViewRowDetailsVisibilityMode
    {
        /// <summary>
        /// RowDetails template is never shown.
        /// </summary>
        Collapsed = 0,

        /// <summary>
        /// RowDetails template is always shown.
        /// </summary>
        Visible = 1,

        /// <summary>
        /// RowDetails template is shown only for selected items.
        /// </summary>
        VisibleWhenSelected = 2,
    }

    /// <summary>
    /// Defines the available selection units.
    /// </summary>
    public enum GridViewSelectionUnit
    {
        /// <summary>
        /// Indicates the selection unit is an individual cell.
        /// </summary>
        Cell = 1,

        /// <summary>
        /// Indicates the selection unit is a full row.
        /// </summary>
        FullRow,

        /// <summary>
        /// Indicates that multiple selection units are supported.
        /// </summary>
        Mixed
    }

    /// <summary>
    /// Specifies whether cells can be selected with Tab key in RadGridView.
    /// </summary>
    [Flags]
    public enum GridViewTabStop
    {
        /// <summary>
        /// Indicates that all cells will be skipped when Tab key is pressed.
        /// </summary>
        Skip = 0x01,

        /// <summary>
        /// Indicates that cells will be selected when Tab key is pressed and the grid is not in edit mode.
        /// </summary>
        StopInViewMode = 0x02,

        /// <summary>
        /// Indicates that cells will be selected when Tab key is pressed and the grid is in edit mode.
        /// </summary>
        StopInEditMode = 0x04,

        /// <summary>
        /// Indicates that all cells will be selected when Tab key is pressed.
        /// </summary>
        Stop = StopInViewMode | StopInEditMode,
    }

    /// <summary>
    /// Defines the way groups are rendered
    /// </summary>
    public enum GroupRenderMode
    {
        /// <summary>
        /// Groups are rendered as nested elements
        /// </summary>
        Nested,

        /// <summary>
        /// Groups are rendered as flat rows
        /// </summary>
        Flat,
    }

    /// <summary>
    /// Describes a RadGridView GroupRow type
    /// </summary>
    public enum GroupRowType
    {
        /// <summary>
        /// Specifies a GroupHeaderRow type
        /// </summary>
        GroupHeader,

        /// <summary>
        /// Specifies a GroupFooterRow type
        /// </summary>
        GroupFooter,
    }

    /// <summary>
    /// Specifies the type of grouping request.
    /// </summary>
    internal enum GroupingActionRequestType
    {
        /// <summary>
        /// Denotes a request to ungroup fields.
        /// </summary>
        Ungroup,

        /// <summary>
        /// Denotes a request to sort fields.
        /// </summary>
        Sort,
    }
}

namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;
    using Telerik.Windows.Controls.GridView.Helpers;
    using Telerik.Windows.Data;

    /// <summary>
    /// Resolves a cell description into the cell element currently shown for it.
    /// </summary>
    internal interface ICellLocator
    {
        /// <summary>
        /// The cell shown for the given info. Because of virtualization, a cell that is not
        /// realized has no element to return.
        /// </summary>
        GridViewCell FindCell(GridViewCellInfo info);
    }

    /// <summary>
    /// Defines the methods required for generating containers
    /// from items.
    /// </summary>
    public interface IContainerGenerator : System.IDisposable
    {
        /// <summary>
        /// Gets the container that was used to display the specified item.
        /// </summary>
        /// <param name="item">An item that is being displayed by one of the containers managed by the generator. </param>
        /// <returns>
        /// The container that was used to display the specified item, provided it is one of the containers managed by the generator; otherwise null.
        /// </returns>
        DependencyObject ContainerFromItem(object item);

        /// <summary>
        /// Gets the item that was used to generate the specified container.
        /// </summary>
        /// <param name="container">A container managed by the generator. </param>
        /// <returns>
        /// The item that was used to generate the container, provided it is one of the containers managed by the generator; otherwise null.
        /// </returns>
        object ItemFromContainer(DependencyObject container);

        /// <summary>
        /// Returns the container that was created at the specified index within the generator's collection.
        /// </summary>
        /// <param name="index">The index of the container to retrieve from the generator. </param>
        /// <returns>The indicated container; otherwise null.</returns>
        DependencyObject ContainerFromIndex(int index);

        /// <summary>
        /// Returns the position of the container within the generator's collection.
        /// </summary>
        /// <param name="container">The container to locate within the generator's collection. </param>
        /// <returns>The index of the container at the given position.</returns>
        int IndexFromContainer(DependencyObject container);
    }

    /// <summary>
    /// Provides optimized functionality for managed containers.
    /// </summary>
    internal interface IContainerGeneratorInternal : IContainerGenerator
    {
        /// <summary>
        /// All containers will be recreated by the generator.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Releases items that were generated for out of viewport containers.
        /// </summary>
        void Release();

        /// <summary>
        /// Notifies the generator that the alternation count has changed.
        /// </summary>
        void ChangeAlternationCount();

        /// <summary>
        /// Indicates if containers are generated - none of the other methods
        /// can be used before containers are generated.
        /// </summary>
        bool ContainersAreGenerated { get; }
    }

    /// <summary>
    /// Defines a panel that can be added to RadGridView's control panel.
    /// </summary>
    public interface IControlPanelItem
    {
        /// <summary>
        /// Gets the content of the item.
        /// </summary>
        object Content { get; }

        /// <summary>
        /// Gets the content of the button part for the item.
        /// </summary>
        object ButtonContent { get; }

        /// <summary>
        /// Gets the tooltip of the button part for the item.
        /// </summary>
        string ButtonTooltip { get; }
    }

    /// <summary>
    /// Defines an element that should be cared about when entering or leaving edit mode.
    /// </summary>
    internal interface IDataControl
    {
        /// <summary>
        /// Edit state. Selection and navigation logic consult it before they act.
        /// </summary>
        bool IsInEditMode { get; }

        /// <summary>
        /// Whether the user can change the selection at all. When false, user input is not expected
        /// to alter the selection.
        /// </summary>
        bool CanUserSelect { get; }

        /// <summary>
        /// Single, multiple or extended selection, using the WPF SelectionMode values.
        /// </summary>
        SelectionMode SelectionMode { get; }

        /// <summary>
        /// Whether selection works on cells, full rows, or both (Mixed).
        /// </summary>
        GridViewSelectionUnit SelectionUnit { get; }
    }

    /// <summary>
    /// Provides functionality for getting the Visibility, Template and DataContext of
    /// the <see cref="RadGridView"/> RowDetails.
    /// </summary>
    public interface IDetailsProvider : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the DataTemplate of the row details.
        /// </summary>
        DataTemplate Template { get; }

        /// <summary>
        /// Gets the Visibility of the details.
        /// </summary>
        Visibility Visibility { get; }

        /// <summary>
        /// Gets the DataContext of the row details.
        /// </summary>
        object DataContext { get; }

        /// <summary>
        /// Gets a value indicating whether the row details are frozen.
        /// </summary>
        bool AreFrozen { get; }

        /// <summary>
        /// Denotes a action called when the row details content loaded. The FrameworkElement parameter refers to the RowDetails template.
        /// </summary>
        System.Action<FrameworkElement> LoadingContentCallback { get; }

        /// <summary>
        /// Denotes a action called when the row details content unloaded. The FrameworkElement parameter refers to the RowDetails template.
        /// </summary>
        System.Action<FrameworkElement> UnloadingContentCallback { get; }

        /// <summary>
        /// Denotes a function called when RowDetails visibility is changing.
        /// </summary>
        System.Func<Visibility?, bool> VisibilityChangingCallback { get; }

        /// <summary>
        /// Denotes a action called when RowDetails visibility is changed.
        /// </summary>
        System.Action<FrameworkElement> VisibilityChangedCallback { get; }
    }

    ///<summary>
    /// Defines a filter - a composite filter descriptor built from distinct values
    ///</summary>
    public interface IDistinctValuesFilterDescriptor : IFilterDescriptor, INotifyPropertyChanged
    {
        /// <summary>
        /// The values currently chosen. Each chosen value has a matching descriptor in
        /// FilterDescriptors.
        /// </summary>
        IEnumerable<object> DistinctValues { get; }

        /// <summary>
        /// One operator/value descriptor per chosen distinct value.
        /// </summary>
        IEnumerable<OperatorValueFilterDescriptorBase> FilterDescriptors { get; }

        /// <summary>
        /// Whether any distinct value is chosen, which makes this part an active filter.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// The operator each per-value descriptor uses to compare against its value. It is
        /// settable, so it can change after values have been added.
        /// </summary>
        FilterOperator DistinctValuesComparisonOperator { get; set; }

        /// <summary>
        /// Looks up the descriptor already created for a value, if there is one. Use it before
        /// adding, to avoid duplicate descriptors for the same value.
        /// </summary>
        OperatorValueFilterDescriptorBase TryFindDescriptor(object distinctValue);

        /// <summary>
        /// Adds a value and its descriptor to the chosen set.
        /// </summary>
        void AddDistinctValue(object distinctValue);

        /// <summary>
        /// Removes a value and its descriptor. The bool result reports whether anything was
        /// removed.
        /// </summary>
        bool RemoveDistinctValue(object distinctValue);

        /// <summary>
        /// Empties the chosen set, so the part becomes inactive.
        /// </summary>
        void Clear();
    }

    /// <summary>
    /// Describes a control that can be exported.
    /// </summary>
    public interface IExportableElement
    {
        /// <summary>
        /// Gets a reference to the control that will be exported.
        /// </summary>
        object Content { get; }

        /// <summary>
        /// Gets the width of the exported element.
        /// </summary>
        double ExportedElementWidth { get; }

        /// <summary>
        /// Gets the column span that the element occupies.
        /// </summary>
        int ExportedElementColumnSpan { get; }
    }

    ///<summary>
    /// Defines a filter - logical operator between two sub-filters
    ///</summary>
    public interface IFieldFilterDescriptor : IFilterDescriptor, INotifyPropertyChanged
    {
        /// <summary>
        /// First condition. It only takes part in the filter when it is set up with a value.
        /// </summary>
        OperatorValueFilterDescriptorBase Filter1 { get; }

        /// <summary>
        /// Second condition, joined to the first by LogicalOperator.
        /// </summary>
        OperatorValueFilterDescriptorBase Filter2 { get; }

        /// <summary>
        /// And/Or between the two conditions. It is settable, so it can switch without rebuilding
        /// either condition.
        /// </summary>
        FilterCompositionLogicalOperator LogicalOperator { get; set; }

        /// <summary>
        /// Whether at least one of the two conditions currently filters.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Resets both conditions.
        /// </summary>
        void Clear();
    }

    /// <summary>
    /// Defines interface for controls that are capable to do filtering.
    /// </summary>
    public interface IFilteringControl
    {
        /// <summary>
        /// Gets or sets a value indicating whether the control is currently active.
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Prepares the control.
        /// </summary>
        /// <param name="columnToPrepare">The column the filter will be prepared for.</param>
        void Prepare(GridViewColumn columnToPrepare);
    }

    /// <summary>
    /// Indicates an element capable of "generating" containers.
    /// </summary>
    internal interface IGeneratorHost
    {
        /// <summary>
        /// Gets the value indicating the AlternationCount of the RadGridView
        /// when the containers are generated.
        /// </summary>
        int AlternationCount { get; }

        /// <summary>
        /// Gets the DataItemCollection. This is used to get information about Grouping.
        /// </summary>
        DataItemCollection View { get; }

        /// <summary>
        /// Clears a container that was prepared for the given item. 
        /// </summary>
        /// <param name="container">The container element to clear.</param>
        /// <param name="item">The item to clear.</param>
        void ClearContainerForItem(DependencyObject container, object item);

        /// <summary>
        /// Gets the element that is used to display the given item. 
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        DependencyObject GetContainerForItem(object item);

        /// <summary>
        /// Check whether this element is its own item container.
        /// </summary>
        /// <param name="container"></param>
        /// <returns>The value indicating if this is item's own container.</returns>
        bool IsHostForItemContainer(DependencyObject container);

        /// <summary>
        /// Prepares a container for displaying the given item. 
        /// </summary>
        /// <param name="container">The container element to prepare for display.</param>
        /// <param name="item">The item to display.</param>
        void PrepareItemContainer(DependencyObject container, object item);

        /// <summary>
        /// Gets the expected type of the container.
        /// </summary>
        Type DefaultContainerType { get; }

        /// <summary>
        /// Enables or disables grouping on the panel.
        /// </summary>
        /// <param name="isGrouping"></param>
        void SetIsGrouping(bool isGrouping);
    }

    /// <summary>
    /// Defines a grouping header row.
    /// </summary>
    public interface IGroupRow
    {
        /// <summary>
        /// Gets the group that this row is describing.
        /// </summary>
        IGroup Group { get; }

        /// <summary>
        /// Gets or sets whether the this group is expanded.
        /// </summary>
        bool IsExpanded { get; set; }

        /// <summary>
        /// Gets the grouping level of the row.
        /// </summary>
        int Level { get; }

        /// <summary>
        /// The result of applying the aggregate functions to the contents of this group
        /// </summary>
        AggregateResultCollection AggregateResults { get; }

        /// <summary>
        /// Gets or sets the header of the row.
        /// </summary>
        object Header { get; set; }
    }

    /// <summary>
    /// Defines a grouping component.
    /// </summary>
    internal interface IGroupsProvider
    {
        /// <summary>
        /// Gets the collection of row groupings.
        /// </summary>
        IEnumerable<IGroup> Groups { get; }
    }

    /// <summary>
    /// Defines an object that can be used by RadGridView in order to 
    /// provide reaction to a keyboard event.
    /// </summary>
    public interface IKeyboardCommandProvider
    {
        /// <summary>
        /// Provides the commands that should be executed when specific key is pressed.
        /// </summary>
        /// <param name="key">The key that is pressed.</param>
        /// <returns>A collection of commands that should be executed.</returns>
        IEnumerable<System.Windows.Input.ICommand> ProvideCommandsForKey(System.Windows.Input.Key key);
    }

    /// <summary>
    /// Denotes an element that contains reference to a grid view column.
    /// </summary>
    internal interface IProvideGridViewColumn
    {
        /// <summary>
        /// The column reference.
        /// </summary>
        GridViewColumn Column { get; }
    }

    /// <summary>
    /// Defines a content element that can tell whether it is in the viewport.
    /// </summary>
    internal interface IScrollContentElement
    {
        /// <summary>
        /// Determines whether the current item is in the viewport.
        /// </summary>
        /// <param name="scrollInfo">The scroll info.</param>
        /// <param name="element">The current element.</param>
        /// <returns><c>true</c> if the specified element is in viewport; otherwise, <c>false</c>.</returns>
        bool IsInViewport(IScrollInfo scrollInfo, UIElement element);
    }

    /// <summary>
    /// IVirtualizedContainer objects are RadGridView's virtualized elements.
    /// </summary>
    internal interface IVirtualizedContainer
    {
        /// <summary>
        /// Gets or sets the arrange location of the container.
        /// </summary>
        Point ArrangeLocation { get; set; }

        /// <summary>
        /// Gets the data item for the container.
        /// </summary>
        object Item { get; }

        /// <summary>
        /// Gets the container itself.
        /// </summary>
        UIElement Container { get; }

        /// <summary>
        /// Gets the expected container type.
        /// </summary>
        Type ContainerType { get; }

        /// <summary>
        /// Gets a bool value indicating whether the container is not intended for recycling.
        /// </summary>
        bool ShouldNotRecycle { get; }

        /// <summary>
        /// Gets or sets a value indicating that the container should be prepared.
        /// </summary>
        bool ShouldPrepare { get; set; }

        /// <summary>
        /// Prepares the container for use.
        /// </summary>
        /// <param name="item">The data item for the container.</param>
        /// <param name="parentGrid">The parent grid.</param>
        void Prepare(object item, GridViewDataControl parentGrid);

        /// <summary>
        /// Clears the container.
        /// </summary>
        /// <param name="parentGrid">The parent grid.</param>
        void Clear(GridViewDataControl parentGrid);
    }
}

namespace Telerik.Windows.Controls.GridView.Helpers
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;

    /// <summary>
    /// Denotes an element that can be observed for measure and arrange.
    /// </summary>
    internal interface ILayoutObserver
    {
        /// <summary>
        /// Subscribes for the measure event.
        /// </summary>
        void SubscribeToMeasure(Action action);

        /// <summary>
        /// Subscribes for the arrange event.
        /// </summary>
        void SubscribeToArrange(Action action);
    }
}

namespace Telerik.Windows.Controls.GridView.Selection
{
    using System.Windows;

    /// <summary>
    /// Defines the possible drag actions.
    /// </summary>
    public enum DragAction
    {
        /// <summary>
        /// Specifies no drag action.
        /// </summary>
        None = 0,

        /// <summary>
        /// Specifies a select drag action.
        /// </summary>
        Select,
        
        /// <summary>
        /// Specifies an extended select drag action.
        /// </summary>
        ExtendedSelect
    }

    /// <summary>
    /// Specifies the type of a cell info collection change.
    /// </summary>
    internal enum CellInfoCollectionChangeType
    {
        /// <summary>
        /// The change is critical.
        /// </summary>
        Critical,
        /// <summary>
        /// The change is normal.
        /// </summary>
        Normal
    }

    /// <summary>
    /// Denotes an element that can validate a cell
    /// </summary>
    public interface ICellInfoValidator
    {
        /// <summary>
        /// Determines whether the specified cell info is valid.
        /// </summary>
        /// <param name="info"></param>
        /// <returns>The value indicating if the provided cell info is valid.</returns>
        bool IsCellValid(GridViewCellInfo info);

        /// <summary>
        /// Determines whether the specified cell info is valid for public API usage.
        /// </summary>
        /// <param name="info"></param>
        /// <returns>The value indicating if the provided cell info is valid.</returns>
        bool IsPublicCellValid(GridViewCellInfo info);
    }

    /// <summary>
    /// Denotes the unit of a drag selection.
    /// </summary>
    internal enum SelectionDragUnit
    {
        /// <summary>
        /// Invalid unit. No drag selection will be performed.
        /// </summary>
        None,

        /// <summary>
        /// Denotes that the drag selection is performed on rows only.
        /// </summary>
        Row,

        /// <summary>
        /// Denotes that the drag selection is performed on cells.
        /// </summary>
        Cell
    }

    /// <summary>
    /// Handler signature for changes to a cell-info collection. The change type (Critical or
    /// Normal) travels in the event args.
    /// </summary>
    internal delegate void NotifyCellInfoCollectionChangedEventHandler(object sender, NotifyCellInfoCollectionChangedEventArgs e);

    /// <summary>
    /// Defines an object that can query for rows and cells under the mouse.
    /// </summary>
    internal interface IMouseInfoProvider
    {
        /// <summary>
        /// Gets the cell under the specified mouse position.
        /// </summary>
        GridViewCell GetCellUnderMouse(Point mousePosition);

        /// <summary>
        /// Gets the row under the specified mouse position.
        /// </summary>
        GridViewRow GetRowUnderMouse(Point mousePosition);
    }

    /// <summary>
    /// Defines an object that specifies an entity that controls the selection at the back-end.
    /// </summary>
    internal interface ISelectionDispatcher
    {
        /// <summary>
        /// Determines whether the current modification should toggle selection.
        /// </summary>
        bool ShouldToggleSelection { get; }

        /// <summary>
        /// Handles the selection for input that was originated from row element.
        /// </summary>
        /// <param name="row">The row that originated the input.</param>
        /// <param name="allowedModifications">The allowed modifications.</param>
        void HandleSelectionForRowInput(GridViewRow row, Telerik.Windows.Data.Selection.SelectionModificationOptions allowedModifications);

        /// <summary>
        /// Handles the selection for input that was originated from cell element.
        /// </summary>
        /// <param name="cell">The cell that originated the input.</param>
        /// <param name="allowedModifications">The allowed modifications.</param>
        void HandleSelectionForCellInput(GridViewCell cell, Telerik.Windows.Data.Selection.SelectionModificationOptions allowedModifications);
    }
}

namespace Telerik.Windows.Controls.TreeListView
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;

    /// <summary>
    /// Defines the modes of rendering lines for the tree.
    /// </summary>
    public enum TreeLinesVisibility
    {
        /// <summary>
        /// Disables the rendering of lines for the tree.
        /// </summary>
        Hidden,

        /// <summary>
        /// Enables the rendering of lines for the tree.
        /// </summary>
        Visible
    }
}
