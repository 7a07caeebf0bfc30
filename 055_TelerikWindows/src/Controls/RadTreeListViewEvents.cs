namespace Telerik.Windows.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Telerik.Windows.Controls.TreeListView;

    /// <summary>
    /// Defines the location where an items can be dropped, relative to another item.
    /// </summary>
    public enum TreeListViewDropPosition
    {
        /// <summary>
        /// The place before a certain element.
        /// </summary>
        Before = 1,

        /// <summary>
        /// The place within a certain element.
        /// </summary>
        Inside = 2,

        /// <summary>
        /// The place after a certain element.
        /// </summary>
        After = 4
    }

    /// <summary>
    /// Specifies a RadGridView column sorting state.
    /// </summary>
    public enum SortingState
    {
        /// <summary>
        /// Indicates a sorting state with ascending order.
        /// </summary>
        Ascending,

        /// <summary>
        /// Indicates a sorting state with descending order.
        /// </summary>
        Descending,

        /// <summary>
        /// Indicates no sorting state.
        /// </summary>
        None
    }

    /// <summary>
    /// Represents the method that handles drag ended events of the RadTreeListView.
    /// </summary>
    /// <param name="sender">The event source.</param>
    /// <param name="e">The event data.</param>
    public delegate void RadTreeListViewDragEndedEventHandler(object sender, RadTreeListViewDragEndedEventArgs e);

    /// <summary>
    /// Represents the method that handles drag events of the RadTreeListView.
    /// </summary>
    /// <param name="sender">The event source.</param>
    /// <param name="e">The event data.</param>
    public delegate void RadTreeListViewDragEventHandler(object sender, RadTreeListViewDragEventArgs e);
}

namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Represents the method that handles a change of the items.
    /// </summary>
    /// <param name="sender">The event source.</param>
    /// <param name="e">The event data.</param>
    public delegate void ItemsChangedEventHandler(object sender, ItemsChangedEventArgs e);

    /// <summary>
    /// Indicates if the grid should update on item property changed realtime, or deferred.
    /// </summary>
    public enum ScrollUpdateMode
    {
        /// <summary>
        /// Rows will be grouped / sorted / etc. when the scrolling is over.
        /// </summary>
        Deferred,

        /// <summary>
        /// Rows will be grouped / sorted / etc. when a property is changed.
        /// </summary>
        RealTime,
    }
    
    /// <summary>
    /// Denotes the possible ways in which a RadGridView can control horizontal scrolling for its child grids.
    /// </summary>
    public enum SelectiveScrollingOrientation
    {
        /// <summary>
        /// Indicates that no child grids will be horizontally scrolled.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Indicates that only child grids which can be horizontally scrolled in their viewports will be horizontally scrolled.
        /// </summary>
        Horizontal = 0x01,

        /// <summary>
        /// Indicates that only child grids which can be vertically scrolled in their viewports will be horizontally scrolled.
        /// </summary>
        Vertical = 0x02,

        /// <summary>
        /// Indicates that both the child grids which can be horizontally or/and vertically scrolled will be horizontally scrolled.
        /// </summary>
        Both = Horizontal | Vertical
    }
    
    /// <summary>
    /// Specifies which parts of GridViewDataControl should be updated.
    /// </summary>
    [Flags]
    internal enum UpdateTarget
    {
        /// <summary>
        /// Bit flags, combined with |. Each named member below is a single bit, and All sets every
        /// bit from 0 through 11.
        /// </summary>
        None = 0,
        /// <summary>
        /// Bit 0, value 1.
        /// </summary>
        Cells = 1 << 0,
        CellsPresenter = 1 << 1,
        Columns = 1 << 2,
        ColumnCollection = 1 << 3,
        /// <summary>
        /// Bit 4, value 16.
        /// </summary>
        ColumnHeaders = 1 << 4,
        ColumnHeadersPresenter = 1 << 5,
        /// <summary>
        /// Bit 6, value 64: the grid itself rather than one of its parts.
        /// </summary>
        Grid = 1 << 6,
        DetailsPresenter = 1 << 7,
        /// <summary>
        /// Bit 8, value 256: refreshes cell content only, as a flag separate from Cells.
        /// </summary>
        RefreshCellContent = 1 << 8,
        RowHeaders = 1 << 9,
        /// <summary>
        /// Bit 10, value 1024, the highest named single bit.
        /// </summary>
        Rows = 1 << 10,
        /// <summary>
        /// (1 &lt;&lt; 12) - 1 = 4095, which is bits 0 through 11 all set. Bit 11 (2048) belongs to
        /// no named member, yet All includes it, so checks against All also see that bit.
        /// </summary>
        All = (1 << 12) - 1
    }
}
