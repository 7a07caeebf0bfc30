/*
 * Builds and maintains the band of group headers that sits above a GridViewDataControl's column
 * headers. Each row of a child Grid is one level of the column-group tree, and each grid column is
 * one visible data column in display order, sized by a CommonHeaderWidthBinder. Headers are
 * realized from the bottom row upward: the bottom row merges runs of adjacent columns that share a
 * group name, and each higher row merges the headers below it by their parent group. Changes to
 * columns or groups rebuild everything through RefreshCommonHeaders. Scrolling and width changes
 * only realize more headers or adjust widths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents the visual part of the GridView that shows the header(s) on the top.
    /// </summary>
    public class CommonHeaderPresenter : Control
    {
        /// <summary>
        /// Every header created since the last refresh. Later realizations reuse these by group,
        /// row and column instead of adding duplicates, and RefreshCommonHeaders replaces the list.
        /// </summary>
        private List<CommonColumnHeader> realizedHeaders = new List<CommonColumnHeader>();
        /// <summary>
        /// One binder per visible column. Binders survive rebuilds and are reattached to the new
        /// ColumnDefinitions.
        /// </summary>
        private readonly List<CommonHeaderWidthBinder> binders = new List<CommonHeaderWidthBinder>();
        private GridViewDataControl gridView;
        /// <summary>
        /// Lazily built cache of visible columns sorted by DisplayIndex. It is cleared on refresh
        /// so that visibility or order changes are picked up.
        /// </summary>
        private IList<GridViewColumn> orderedColumns;
        /// <summary>
        /// Largest column span any header has had. It widens the range of binders that
        /// AdjustInvalidWidthsOnly refreshes when frozen columns are present.
        /// </summary>
        private int maxColumnSpan;


        /// <summary>
        /// Initializes a new instance of the <see cref="CommonHeaderPresenter"/> class.
        /// </summary>
        public CommonHeaderPresenter()
        {
            // Keeps keyboard Tab navigation from stopping on the header band itself.
            this.IsTabStop= false;
        }

        static CommonHeaderPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CommonHeaderPresenter), new FrameworkPropertyMetadata(typeof(CommonHeaderPresenter)));
        }

        /// <summary>
        /// Finalizes the initialization of this element.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(CommonHeaderPresenter));
        }

        /// <summary>
        /// Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to represent the CommonHeaderPresenter.
        /// Using our class allows creation of custom class-specific AutomationPeers for our elements.
        /// </summary>
        /// <returns>AutomationPeer associated with this Control.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CommonHeaderPresenterAutomationPeer(this);
        }
        /// <summary>
        /// Invoked whenever the control template is applied; initializes the visual parts and places the common headers.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Visibility and header placement need both the parent grid view and the template's
            // container Grid, so both steps are skipped when either is missing.
            if (this.InitializeVisuals())
            {
                this.SetVisibility();

                this.PlaceCommonHeaders();
            }
        }

        /// <summary>
        /// Initializes visual controls.
        /// </summary>
        /// <returns>Returns true if it finds and succesfully initializes all visual controls, otherwise returns false.</returns>
        private bool InitializeVisuals()
        {
            this.gridView = this.ParentOfType<GridViewDataControl>();
            if (this.gridView != null)
            {
                // Column events are only wired after data loads when ItemsSource is not yet set.
                // If it is already set, they are wired immediately below.
                this.gridView.DataLoaded += this.GridView_DataLoaded;
                if (this.gridView.ItemsSource != null)
                {
                    this.SubscribeToColumnsEvents();
                }
            }

            // Headers are added as children of this template part, with Grid.Row, Grid.Column and
            // Grid.ColumnSpan positioning them.
            CommonHeadersGrid = this.GetChildByName("PART_CommonHeadersContainer") as Grid;

            return this.gridView != null &&
                this.CommonHeadersGrid != null;
        }

        private void GridView_DataLoaded(object sender, EventArgs e)
        {
            this.SubscribeToColumnsEvents();
        }

        /// <summary>
        /// Detaching each handler before attaching it keeps one subscription per collection, even
        /// though this runs on every DataLoaded and every template application.
        /// </summary>
        private void SubscribeToColumnsEvents()
        {
            // This is necessary, in case any of these events is already subscribed.
            this.gridView.InternalColumns.CollectionChanged -= this.InternalColumns_CollectionChanged;
            this.gridView.InternalColumns.CollectionChanged += this.InternalColumns_CollectionChanged;

            // This is necessary, in case any of these events is already subscribed.
            this.gridView.ColumnGroups.CollectionChanged -= this.ColumnGroups_CollectionChanged;
            this.gridView.ColumnGroups.CollectionChanged += this.ColumnGroups_CollectionChanged;
        }

        private void InternalColumns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RefreshCommonHeaders();
        }

        private void ColumnGroups_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RefreshCommonHeaders();
        }

        private void PlaceCommonHeaders()
        {
            // With no groups defined, no rows or columns are prepared and no headers are created.
            if (this.ColumnGroups == null || this.ColumnGroups.Count == 0)
            {
                return;
            }

            this.PrepareGrid();
            this.RealizeHeaders();
        }

        internal IList<GridViewColumn> OrderedColumns
        {
            get
            {
                if (this.orderedColumns == null)
                {
                    this.orderedColumns = this.gridView.Columns.OfType<GridViewColumn>()
                                                                .Where(c => c.IsVisible)
                                                                .OrderBy(c => c.DisplayIndex)
                                                                .ToList();
                }

                return this.orderedColumns;
            }
        }

        /// <summary>
        /// A header scrolls only horizontally when the grid has frozen columns, and in both
        /// directions otherwise. Only the first header is checked, and all headers are rewritten if
        /// it differs.
        /// </summary>
        private void SetScrollingOrientation()
        {
            var any = this.realizedHeaders.FirstOrDefault();
            var desiredScrollingOrientation = this.gridView.FrozenColumnCount > 0 ? SelectiveScrollingOrientation.Horizontal : SelectiveScrollingOrientation.Both;
            if (any != null &&
                (SelectiveScrollingOrientation)any.GetValue(SelectiveScrollingGrid.SelectiveScrollingOrientationProperty) != desiredScrollingOrientation)
            {
                this.realizedHeaders.ForEach((header)=>header.SetValue(SelectiveScrollingGrid.SelectiveScrollingOrientationProperty, desiredScrollingOrientation));
            }
        }

        /// <summary>
        /// Walks rows from the deepest level (RowCount - 1) up to 0. Each row is built from the
        /// headers realized in the row below it, and the bottom row starts from the columns
        /// themselves because subHeaders begins as null.
        /// </summary>
        internal void RealizeHeaders()
        {
            List<CommonColumnHeader> subHeaders = null;
            for (int i = this.RowCount - 1; i >= 0; i--)
            {
                subHeaders = this.RealizeHeadersAtRow(i, subHeaders);
            }

            this.SetScrollingOrientation();
        }

        /// <summary>
        /// A new header starts whenever the group changes or the group name is empty. Otherwise the
        /// current header's span grows by the span of the item below. Example: columns A and B in
        /// group G1 and C in G2 give a G1 header at column 0 with span 2 and a G2 header at column
        /// 2 with span 1.
        /// </summary>
        private List<CommonColumnHeader> RealizeHeadersAtRow(int row, List<CommonColumnHeader> subHeaders)
        {
            GridViewColumnGroup group = null;
            CommonColumnHeader commonHeader = null;
            int colSpan = 0;
            int column = 0;

            int cellsCount = this.GetColumnCountToRealize(subHeaders);

            for (int colIndex = 0; colIndex < cellsCount; colIndex++)
            {
                string parentGroupName = this.GetGroupNameByIndex(subHeaders, colIndex);

                GridViewColumnGroup newGroup = FindGroupByName(parentGroupName, this.ColumnGroups);                
                // An empty name forces a new header for every item, so ungrouped columns are never
                // merged into one header.
                if (group != newGroup || string.IsNullOrEmpty(parentGroupName))
                {
                    colSpan = 0;
                    group = newGroup;
                    commonHeader = this.RealizeHeaderForGroup(newGroup, row, column);
                }

                int colspan = GetSubItemsSpan(subHeaders, colIndex);
                colSpan += colspan;
                // The grid column advances by every item's span, so the next new header starts
                // right after the cells already covered.
                column += colspan;
                this.SetSpan(commonHeader, colSpan);
            }

            // The headers of this row become the sub-headers for the row above.
            return this.realizedHeaders.Where(header => header.RowIndex == row).ToList();
        }

        /// <summary>
        /// Also records the largest span seen, for AdjustInvalidWidthsOnly.
        /// </summary>
        private void SetSpan(CommonColumnHeader lastCommonHeader, int span)
        {
            if (this.maxColumnSpan < span)
            {
                this.maxColumnSpan = span;
            }

            if (lastCommonHeader != null)
            {
                lastCommonHeader.SetValue(Grid.ColumnSpanProperty, span);
            }
        }

        /// <summary>
        /// On the bottom row each column counts as a span of 1. Higher rows take the span already
        /// set on the header below.
        /// </summary>
        private static int GetSubItemsSpan(List<CommonColumnHeader> subHeaders, int i)
        {
            if (subHeaders != null)
            {
                return (int)subHeaders[i].GetValue(Grid.ColumnSpanProperty);
            }
            return 1;
        }

        /// <summary>
        /// On the bottom row the name comes from the column itself. Higher rows use the parent
        /// group of the header below, which is empty for a top-level group.
        /// </summary>
        private string GetGroupNameByIndex(List<CommonColumnHeader> subHeaders, int index)
        {
            if (subHeaders != null)
            {
                return this.GetParentGroupName(subHeaders[index].ColumnGroup);
            }
            return this.OrderedColumns[index].ColumnGroupName;
        }

        /// <summary>
        /// On the bottom row, only columns up to the right edge of the viewport are realized,
        /// extended to the end of the group run that crosses that edge. Higher rows realize exactly
        /// as many items as the row below.
        /// </summary>
        private int GetColumnCountToRealize(List<CommonColumnHeader> subHeaders)
        {
            if (this.OrderedColumns.Count == 0)
            {
                return 0;
            }

            if (subHeaders != null)
            {
                return subHeaders.Count;
            }
            
            // Finds the column index at the visible right edge (viewport width plus horizontal
            // scroll offset).
            var index = this.gridView.InternalColumns.IndexStorage.IndexFromOffset(this.gridView.ActualWidth + this.gridView.HorizontalScrollOffset);
            
            var groupName = this.gridView.InternalColumns[index].ColumnGroupName;
            // Keeps a group that is cut by the right edge whole, so its header gets its full span.
            while (index < this.gridView.InternalColumns.Count
                && this.gridView.InternalColumns[index].ColumnGroupName == groupName)
            {
                index++;
            }

            // Capped at the number of visible columns, because the index counts InternalColumns.
            return Math.Min(index, this.OrderedColumns.Count);
        }

        /// <summary>
        /// Returns an already realized header with the same group, row and grid column. This lets
        /// repeated realization during scrolling only add headers for newly reached columns.
        /// </summary>
        private CommonColumnHeader RealizeHeaderForGroup(GridViewColumnGroup group, int gridRow, int gridColumn)
        {
            var savedHeader = this.realizedHeaders.Where(h => h.ColumnGroup == group && h.ColumnIndex == gridColumn && h.RowIndex == gridRow).FirstOrDefault();
            if (savedHeader != null)
            {
                return savedHeader;
            }

            CommonColumnHeader commonHeader = CreateNewCommonHeader(gridRow, gridColumn, group, savedHeader);
            
            return commonHeader;
        }

        /// <summary>
        /// The passed header is always replaced by a new instance.
        /// </summary>
        private CommonColumnHeader CreateNewCommonHeader(int gridRow, int gridColumn, GridViewColumnGroup group, CommonColumnHeader commonHeader)
        {
            commonHeader = new CommonColumnHeader();
            // The theme comes from the application theme if one is set. Otherwise the presenter's
            // theme is used, and then the default standard theme as a last resort.
            var theme = StyleManager.ApplicationTheme;
            if (theme == null)
            {
                StyleManager.SetTheme(commonHeader, StyleManager.GetTheme(this));
                if (StyleManager.GetTheme(commonHeader) == null)
                {
                    StyleManager.SetTheme(commonHeader, ThemeManager.StandardThemes[ThemeManager.DefaultThemeName]);
                }
            }
            else
            {
                StyleManager.SetTheme(commonHeader, theme);
            }

            commonHeader.ColumnGroup = group;
            object content = GetContent(group);

            // A group header that is an element can have only one ContentControl parent in WPF. It
            // is taken from any previous header before being reused here.
            DetachContentFromOldParentifNeeded(content);

            commonHeader.Content = content;
            SetTemplateAndStyle(commonHeader, group);

            commonHeader.SetValue(Grid.ColumnProperty, gridColumn);
            commonHeader.SetValue(Grid.RowProperty, gridRow);
            commonHeader.RowIndex = gridRow;
            commonHeader.ColumnIndex = gridColumn;
            commonHeader.HorizontalAlignment = HorizontalAlignment.Stretch;

            // The new header is added both to the visual Grid and to the reuse list.
            CommonHeadersGrid.Children.Add(commonHeader);
            this.realizedHeaders.Add(commonHeader);

            var desiredScrollingOrientation = this.gridView.FrozenColumnCount > 0 ? SelectiveScrollingOrientation.Horizontal : SelectiveScrollingOrientation.Both;
            commonHeader.SetValue(SelectiveScrollingGrid.SelectiveScrollingOrientationProperty, desiredScrollingOrientation);
            
            return commonHeader;
        }

        /// <summary>
        /// Clears the Content of the nearest ContentControl ancestor of an element, so the element
        /// can be assigned as content elsewhere.
        /// </summary>
        private static void DetachContentFromOldParentifNeeded(object content)
        {
            var contentObject = content as DependencyObject;
            if (contentObject != null)
            {
                ContentControl parent = contentObject.ParentOfType<ContentControl>();
                if (parent != null)
                {
                    parent.Content = null;
                }
            }
        }

        /// <summary>
        /// The band is shown only when groups exist and column headers are shown.
        /// </summary>
        private void SetVisibility()
        {
            if (this.gridView.ColumnGroups.Count > 0 && this.gridView.ShowColumnHeaders)
            {
                this.Visibility = Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A group's own style and template override the defaults only when they are set.
        /// </summary>
        private static void SetTemplateAndStyle(CommonColumnHeader commonHeader, GridViewColumnGroup group)
        {
            if (group == null)
            {
                return;
            }

            if (group.HeaderStyle != null)
            {
                commonHeader.Style = group.HeaderStyle;
            }

            if (group.HeaderTemplate != null)
            {
                commonHeader.ContentTemplate = group.HeaderTemplate;
            }
        }

        /// <summary>
        /// Content is the group's Header, or its Name when Header is null, or an empty string for a
        /// null group (ungrouped column).
        /// </summary>
        private static object GetContent(GridViewColumnGroup group)
        {
            if (group == null)
            {
                return string.Empty;
            }
            if (group.Header == null)
            {
                return group.Name;
            }
            return group.Header;
        }

        private string GetParentGroupName(GridViewColumnGroup group)
        {
            GridViewColumnGroup parent = GetParentGroup(group, this.ColumnGroups);

            if (parent == null)
            {
                return string.Empty;
            }

            return parent.Name;
        }

        /// <summary>
        /// Searches the whole group tree depth first. It returns the group whose ChildGroups
        /// directly contain columnGroup, or null when columnGroup is top level or not found.
        /// </summary>
        private static GridViewColumnGroup GetParentGroup(GridViewColumnGroup columnGroup, ObservableCollection<GridViewColumnGroup> groups)
        {
            foreach (GridViewColumnGroup group in groups)
            {
                if (group.ChildGroups.Contains(columnGroup))
                {
                    return group;
                }

                var parent = GetParentGroup(columnGroup, group.ChildGroups);
                if (parent != null)
                {
                    return parent;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search by name through all nesting levels, returning the first match.
        /// </summary>
        private static GridViewColumnGroup FindGroupByName(string groupName, ObservableCollection<GridViewColumnGroup> groups)
        {
            foreach (GridViewColumnGroup group in groups)
            {
                if (group.Name == groupName)
                {
                    return group;
                }

                var parent = FindGroupByName(groupName, group.ChildGroups);
                if (parent != null)
                {
                    return parent;
                }
            }
            return null;
        }

        private void PrepareGrid()
        {
            this.PrepareGridRows();

            this.PrepareGridColumns();
        }

        /// <summary>
        /// Adds one Grid row per nesting level. Callers must clear old rows first, as
        /// RefreshCommonHeaders does through ResetGrid.
        /// </summary>
        private void PrepareGridRows()
        {
            for (int i = 0; i < this.RowCount; i++)
            {
                this.CommonHeadersGrid.RowDefinitions.Add(new RowDefinition());
            }
        }

        internal int RowCount
        {
            get
            {
                return this.GetDepth(this.ColumnGroups);
            }
        }

        internal ObservableCollection<GridViewColumnGroup> ColumnGroups
        {
            get { return this.gridView != null ? this.gridView.ColumnGroups : null; }
        }

        internal Grid CommonHeadersGrid { get; set; }

        /// <summary>
        /// Depth of the group tree: 0 for no groups, 1 for top-level groups with no children, and 2
        /// when any group has child groups.
        /// </summary>
        private int GetDepth(ObservableCollection<GridViewColumnGroup> groups)
        {
            var childDepts = new List<int>();

            if (groups != null)
            {
                foreach (GridViewColumnGroup group in groups)
                {
                    childDepts.Add(this.GetDepth(group.ChildGroups));
                }
            }

            if (childDepts.Count > 0)
            {
                return 1 + childDepts.Max();
            }

            return 0;
        }

        /// <summary>
        /// Reuses binders for columns still visible and creates binders for new columns. Binders
        /// whose ColumnDefinition is still null after the loop belong to columns no longer shown
        /// and are dropped.
        /// </summary>
        private void PrepareGridColumns()
        {
            // Setting ColumnDefinition to null makes a binder's UpdateWidth do nothing until it is
            // rebound.
            this.ResetBinders();
            for (int index = 0; index < this.OrderedColumns.Count; index++)
            {
                var columnDef = new ColumnDefinition();
                this.BindWidth(this.OrderedColumns[index], columnDef);
                this.CommonHeadersGrid.ColumnDefinitions.Add(columnDef);
            }
            this.ClearLeftOverBinders();
        }

        private void ResetBinders()
        {
            foreach (var binder in this.binders)
            {
                binder.ColumnDefinition = null;
            }
        }

        private void ClearLeftOverBinders()
        {
            // Walks backward so that RemoveAt does not shift entries that are still to be checked.
            for (int index = this.binders.Count - 1; index >= 0; index--)
            {
                var binder = this.binders[index];
                if (binder.ColumnDefinition == null)
                {
                    this.binders.RemoveAt(index);
                }
            }
        }

        private void BindWidth(GridViewColumn column, ColumnDefinition columnDefinition)
        {
            var existingBinder = this.binders.Where(b => b.Column == column).FirstOrDefault();
            if (existingBinder != null)
            {
                existingBinder.ColumnDefinition = columnDefinition;
                return;
            }

            var newBinder = new CommonHeaderWidthBinder(columnDefinition, column, this.gridView);
            this.binders.Add(newBinder);
        }

        /// <summary>
        /// A visibility or frozen-count change rebuilds the whole band. Other property changes only
        /// adjust widths or realize more headers.
        /// </summary>
        internal void NotifyCellsPropertyChanged(string propertyName, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (this.CommonHeadersGrid == null)
            {
                return;
            }

            if (e.Property == GridViewColumn.IsVisibleProperty
                || e.Property == GridViewDataControl.FrozenColumnCountProperty)
            {
                RefreshCommonHeaders();
            }
            else
            {
                // Frozen columns cover part of the scrolled columns, so visible widths shift with
                // them. Width changes themselves are skipped here because binders already follow
                // ActualWidth.
                if (this.gridView.FrozenColumnCount > 0 && e.Property != GridViewColumn.WidthProperty)
                {
                    this.AdjustInvalidWidthsOnly();
                }
                // Scrolling can bring columns past the old right edge into view, and those need
                // headers.
                if (e.Property == GridViewDataControl.HorizontalScrollOffsetProperty)
                {
                    this.RealizeHeaders();
                }
                if (propertyName == "DelayedColumnWidthComputation")
                {
                    this.RealizeHeaders();
                }
            }
        }        

        /// <summary>
        /// Recomputes visible widths around the column hidden under the frozen area.
        /// </summary>
        private void AdjustInvalidWidthsOnly()
        {
            // Total width of the frozen columns, which is the left area that scrolled columns
            // slide under.
            var value = this.gridView.Columns.OfType<GridViewColumn>()
                .Where(c => c.IsVisible && c.DisplayIndex < this.gridView.FrozenColumnCount)
                .Sum(c => c.ActualWidth);

            // Index of the column sitting at the right edge of the frozen area at the current
            // scroll position.
            var clippedColumnIndex = this.gridView.InternalColumns.IndexStorage.IndexFromOffset(this.gridView.HorizontalScrollOffset + value);

            for (int index = 0; index < this.binders.Count; index++)
            {
                // Binders up to the clipped column plus the largest header span are always
                // refreshed. Beyond that, a binder is refreshed only when its grid width no longer
                // matches the column's actual width.
                if (index <= clippedColumnIndex + this.maxColumnSpan)
                {
                    this.binders[index].UpdateWidth();
                }
                else if (this.binders[index].ColumnDefinition.Width.Value != this.binders[index].Column.ActualWidth)
                {
                    this.binders[index].UpdateWidth();
                }
                // When the clipped column is reached, it and every column before it in display
                // order are refreshed.
                if (this.binders[index].Column.DisplayIndex == clippedColumnIndex)
                {
                    this.binders[index].UpdateWidth();
                    foreach (var binder in this.binders.Where(b => b.Column.DisplayIndex < clippedColumnIndex))
                    {
                        binder.UpdateWidth();
                    }
                }
            }
        }

        /// <summary>
        /// Full rebuild: drop cached columns and headers, recompute visibility, clear the Grid and
        /// lay it out again.
        /// </summary>
        internal void RefreshCommonHeaders()
        {
            this.ResetDataForRealizedHeaders();
            this.SetVisibility();
            this.ResetGrid();
            this.PlaceCommonHeaders();
        }

        private void ResetDataForRealizedHeaders()
        {
            this.orderedColumns = null;
            // Old header instances are not reused after a refresh. ResetGrid removes them from the
            // Grid.
            this.realizedHeaders = new List<CommonColumnHeader>();
        }

        private void ResetGrid()
        {
            this.CommonHeadersGrid.Children.Clear();
            this.CommonHeadersGrid.ColumnDefinitions.Clear();
            this.CommonHeadersGrid.RowDefinitions.Clear();
        }

        /// <summary>
        /// Returns the header elements placed in the given Grid row, for export.
        /// </summary>
        internal IEnumerable<IExportableElement> GetExportableCellsAtRow(int row)
        {
            return this.CommonHeadersGrid.ChildrenOfType<CommonColumnHeader>().Where((c=>Grid.GetRow(c)==row)).OfType<IExportableElement>();
        }
    }
}
