/*
 * Colours a table of numeric cells, one column per value path, by wrapping a CachedListSource and
 * keeping a lazily filled cache of integer colours, one per cell. Absolute colorizers map a value
 * straight to a colour. Relative colorizers map it within the minimum and maximum found over every
 * column that shares that colorizer; that range and the cells holding its extremes are tracked per
 * colorizer. When the source reports value or row changes, or columns are inserted, removed or
 * replaced, the class shifts the stored extreme positions, clears or recomputes cached colours,
 * and re-raises the change. It forwards the exact add, remove or replace, or raises a Reset when a
 * shared range moved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Keeps three parallel views in step: colorizers[c], the value path at index c in the source,
    /// and cachedColors[r][c] all describe the same column. Every insert, remove or replace
    /// therefore edits all three at the same index before any range is checked.
    /// </summary>
    internal class HorizontalCachedColorizedListSource : IHeatMapMemberSource, IDisposable
    {
        private readonly CachedListSource source;
        /// <summary>
        /// One entry per column, aligned with the value paths. An entry may be null, in which case
        /// GetColor returns 0 for that column. The same colorizer instance may appear in several
        /// columns, and those columns then share one value range.
        /// </summary>
        private readonly List<HeatMapColorizer> colorizers;
        /// <summary>
        /// Number of columns currently holding each colorizer. The ColorizerChanged handler is
        /// attached when the count goes from 0 to 1 and removed when it drops back to 0, so a
        /// shared colorizer reaches Colorizer_Changed once per change.
        /// </summary>
        private readonly Dictionary<HeatMapColorizer, int> colorizersToCount;
        /// <summary>
        /// Row-major colour cache, cachedColors[row][column]. Null marks a colour not yet computed,
        /// which FetchColor fills on first read. The outer list is created only by
        /// ResetCachedValues.
        /// </summary>
        private List<List<int?>> cachedColors;
        /// <summary>
        /// Range data for relative colorizers only: the current minimum and maximum over all their
        /// columns and the cell where each was found. A missing entry is not an error, because
        /// FetchRegionInfo rescans and adds it on demand, so removing an entry is how a range is
        /// marked stale.
        /// </summary>
        private Dictionary<HeatMapColorizer, ColorizerRegionInfo> colorizerToRegionInfo;

        public HorizontalCachedColorizedListSource()
        {
            this.colorizerToRegionInfo = new Dictionary<HeatMapColorizer, ColorizerRegionInfo>();
            this.colorizersToCount = new Dictionary<HeatMapColorizer, int>();

            this.colorizers = new List<HeatMapColorizer>();
            this.source = new CachedListSource();

            // Value, header and row notifications from the cached source drive all cache and range
            // upkeep below; Dispose removes these same three handlers.
            this.source.ValueChanged += this.Source_ValueChanged;
            this.source.HeaderChanged += this.Source_HeaderChanged;
            this.source.RowsChanged += this.Source_RowsChanged;
        }

        public event EventHandler<TableChangedEventArgs> RowsChanged;

        public event EventHandler<TableChangedEventArgs> ColumnsChanged;

        public event EventHandler<ColorChangedEventArgs> ColorChanged;

        public event EventHandler<HeaderChangedEventArgs> HeaderChanged;

        public IEnumerable ItemsSource
        {
            get
            {
                return this.source.ItemsSource;
            }

            set
            {
                this.source.ItemsSource = value;
            }
        }

        public int RowsCount
        {
            get
            {
                return this.source.RowsCount;
            }
        }

        public int ColumnsCount
        {
            get { return this.source.ColumnsCount; }
        }

        public string HeaderPath
        {
            get
            {
                return this.source.HeaderPath;
            }

            set
            {
                this.source.HeaderPath = value;
            }
        }

        public double GetValue(int rowIndex, int columnIndex)
        {
            double result = this.source.GetValue(rowIndex, columnIndex);
            return result;
        }

        public object GetDataItem(int rowIndex, int columnIndex)
        {
            return this.source.GetDataItem(rowIndex, columnIndex);
        }

        /// <summary>
        /// Reads through the lazy cache. A column without a colorizer yields 0, and columnIndex
        /// must lie within the colorizers list.
        /// </summary>
        public int GetColor(int rowIndex, int columnIndex)
        {
            if (this.colorizers == null ||
                this.colorizers[columnIndex] == null)
            {
                return default(int);
            }
            else
            {
                int result = this.FetchColor(rowIndex, columnIndex);
                return result;
            }
        }

        public object GetRowHeader(int index)
        {
            return this.source.GetRowHeader(index);
        }

        public void RaiseColorChanged(int rowIndex, int columnIndex, int newColor)
        {
            if (this.ColorChanged != null)
            {
                this.ColorChanged(this, new ColorChangedEventArgs(rowIndex, columnIndex, newColor));
            }
        }

        public void RaiseHeaderChanged(int rowIndex)
        {
            if (this.HeaderChanged != null)
            {
                this.HeaderChanged(this, new HeaderChangedEventArgs(rowIndex));
            }
        }

        /// <summary>
        /// Detaches once per column entry. Because colorizersToCount drops by one on each call, a
        /// colorizer used by three columns is unsubscribed on the third call.
        /// </summary>
        public void Dispose()
        {
            this.source.ValueChanged -= this.Source_ValueChanged;
            this.source.HeaderChanged -= this.Source_HeaderChanged;
            this.source.RowsChanged -= this.Source_RowsChanged;

            this.source.Dispose();

            foreach (var colorizer in this.colorizers)
            {
                this.DetachFromColorizerChanged(colorizer);
            }
        }

        /// <summary>
        /// Inserts a column at index. Every later column shifts right, so stored extreme positions
        /// at or after index move by one: a minimum recorded in column 2 moves to column 3 when
        /// inserting at 2. The colorizer goes in first so that the range scans below already see
        /// the new column. If the new column moves a relative colorizer's range, all of that
        /// colorizer's colours are recomputed and listeners get Reset instead of Add.
        /// </summary>
        public void InsertValuePathAndColorizer(int index, string valuePath, HeatMapColorizer colorizer)
        {
            this.colorizers.Insert(index, colorizer);
            this.AttachToColorizerChanged(colorizer);

            // Each cached row gets a null slot for the new column, so its colours are computed on
            // first read; this expects cachedColors to hold one list per source row.
            for (int i = 0; i < this.RowsCount; i++)
            {
                this.cachedColors[i].Insert(index, default(int?));
            }

            var valuePaths = this.source.GetValuePaths();
            valuePaths.Insert(index, valuePath);

            foreach (var regionInfo in this.colorizerToRegionInfo.Values)
            {
                if (index <= regionInfo.ColumnIndexOfMinimum)
                {
                    regionInfo.ColumnIndexOfMinimum += 1;
                }

                if (index <= regionInfo.ColumnIndexOfMaximum)
                {
                    regionInfo.ColumnIndexOfMaximum += 1;
                }
            }

            var resetColumns = false;

            // Absolute colorizers have no range, so only relative ones can force a full recolour.
            if (colorizer != null && !colorizer.IsAbsolute)
            {
                if (this.MinimumOrMaximumChangedByInsertedOrReplacedColumn(index))
                {
                    this.UpdateColors(colorizer);
                    resetColumns = true;
                }
            }

            if (resetColumns)
            {
                this.RaiseColumnsChanged(NotifyCollectionChangedAction.Reset, -1, -1);
            }
            else
            {
                this.RaiseColumnsChanged(NotifyCollectionChangedAction.Add, index, 1);
            }
        }

        /// <summary>
        /// Removes a column. Extremes in later columns shift left by one; an extreme in the removed
        /// column itself keeps its index and is handled below.
        /// </summary>
        public void RemoveValuePathAndColorizer(int index)
        {
            var removedColorizer = this.colorizers[index];
            this.DetachFromColorizerChanged(removedColorizer);

            this.colorizers.RemoveAt(index);

            for (int i = 0; i < this.RowsCount; i++)
            {
                this.cachedColors[i].RemoveAt(index);
            }

            var valuePaths = this.source.GetValuePaths();
            valuePaths.RemoveAt(index);

            foreach (var regionInfo in this.colorizerToRegionInfo.Values)
            {
                if (index < regionInfo.ColumnIndexOfMinimum)
                {
                    regionInfo.ColumnIndexOfMinimum -= 1;
                }

                if (index < regionInfo.ColumnIndexOfMaximum)
                {
                    regionInfo.ColumnIndexOfMaximum -= 1;
                }
            }

            // Counted after removal. A count of 0 means no column uses the colorizer any more, so
            // its range is dropped. Otherwise, if the removed column held that shared colorizer's
            // minimum or maximum, the range is rescanned over the remaining columns and all of its
            // colours are recomputed, which listeners see as a Reset.
            var colorizerCount = this.colorizers.Count(c => c == removedColorizer);
            var resetColumns = false;
            if (colorizerCount == 0)
            {
                this.colorizerToRegionInfo.Remove(removedColorizer);
            }
            else if (!removedColorizer.IsAbsolute)
            {
                if (this.colorizerToRegionInfo.ContainsKey(removedColorizer))
                {
                    var regionInfo = this.colorizerToRegionInfo[removedColorizer];
                    if (index == regionInfo.ColumnIndexOfMinimum || index == regionInfo.ColumnIndexOfMaximum)
                    {
                        this.UpdateColors(removedColorizer);
                        resetColumns = true;
                    }
                }
            }

            if (resetColumns)
            {
                this.RaiseColumnsChanged(NotifyCollectionChangedAction.Reset, -1, -1);
            }
            else
            {
                this.RaiseColumnsChanged(NotifyCollectionChangedAction.Remove, index, 1);
            }
        }

        /// <summary>
        /// Replaces the colorizer, the value path, or both, for one column; when neither differs
        /// nothing is cleared or raised. colorizerCount is taken before the swap, so a value of 1
        /// means the old colorizer served only this column.
        /// </summary>
        public void ReplaceValuePathAndColorizer(int index, string newValuePath, HeatMapColorizer newColorizer)
        {
            var colorizerOrValuePathChanged = false;
            var oldColorizer = this.colorizers[index];
            var colorizerCount = this.colorizers.Count(c => c == oldColorizer);

            if (oldColorizer != newColorizer)
            {
                this.DetachFromColorizerChanged(oldColorizer);

                this.colorizers[index] = newColorizer;
                this.AttachToColorizerChanged(newColorizer);

                colorizerOrValuePathChanged = true;
            }

            var valuePaths = this.source.GetValuePaths();
            if (valuePaths[index] != newValuePath)
            {
                valuePaths[index] = newValuePath;
                colorizerOrValuePathChanged = true;
            }

            if (colorizerOrValuePathChanged)
            {
                // The column's old colours no longer apply, so they are nulled and recomputed
                // lazily.
                this.ResetCachedColorsForColumn(index);

                var resetColumns = false;
                // A colorizer used only here loses its range entry outright. A shared relative one
                // keeps its entry unless this column held one of its extremes, in which case its
                // range is rebuilt from the remaining columns.
                if (colorizerCount == 1)
                {
                    this.colorizerToRegionInfo.Remove(oldColorizer);
                }
                else if (!oldColorizer.IsAbsolute)
                {
                    var regionInfo = this.FetchRegionInfo(oldColorizer);
                    if (index == regionInfo.ColumnIndexOfMinimum || index == regionInfo.ColumnIndexOfMaximum)
                    {
                        this.UpdateColors(oldColorizer);
                        resetColumns = true;
                    }
                }

                // The new colorizer's range is then checked against the values of the replaced
                // column; any change recolours all its columns and turns the notification into a
                // Reset.
                if (newColorizer != null && !newColorizer.IsAbsolute)
                {
                    if (this.MinimumOrMaximumChangedByInsertedOrReplacedColumn(index))
                    {
                        this.UpdateColors(newColorizer);
                        resetColumns = true;
                    }
                }

                if (resetColumns)
                {
                    this.RaiseColumnsChanged(NotifyCollectionChangedAction.Reset, -1, -1);
                }
                else
                {
                    this.RaiseColumnsChanged(NotifyCollectionChangedAction.Replace, index, 1);
                }
            }
        }

        /// <summary>
        /// Appends by inserting at the current column count.
        /// </summary>
        public void AddValuePathAndColorizer(string valuePath, HeatMapColorizer colorizer)
        {
            this.InsertValuePathAndColorizer(this.colorizers.Count, valuePath, colorizer);
        }

        /// <summary>
        /// Lets RegionMinimumOrMaximumChanged ignore NaN and infinities.
        /// </summary>
        private static bool IsANumber(double newValue)
        {
            if (double.IsNaN(newValue) ||
                double.IsInfinity(newValue))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reacts to a change in a colorizer's own settings. Range data is dropped only for
        /// absolute colorizers, since a relative range depends on the data values, not on the
        /// colorizer. Cached colours of every column using it are cleared. A single using column
        /// gets a Replace for that column; several get a Reset. IndexOf returns the first matching
        /// column, which is the only one when the count is 1.
        /// </summary>
        private void Colorizer_Changed(object sender, EventArgs e)
        {
            if (this.colorizers == null)
            {
                return;
            }

            var colorizer = (HeatMapColorizer)sender;

            if (colorizer.IsAbsolute)
            {
                this.colorizerToRegionInfo.Remove(colorizer);
            }

            this.ClearCachedColorsForColorizer(colorizer);

            if (this.colorizersToCount[colorizer] == 1)
            {
                int columnIndex = this.colorizers.IndexOf(colorizer);
                this.RaiseColumnsChanged(NotifyCollectionChangedAction.Replace, columnIndex, 1);
            }
            else
            {
                this.RaiseColumnsChanged(NotifyCollectionChangedAction.Reset, -1, -1);
            }
        }

        private void RaiseColumnsChanged(NotifyCollectionChangedAction action, int startIndex, int affectedElementsCount)
        {
            if (this.ColumnsChanged != null)
            {
                this.ColumnsChanged(this, new TableChangedEventArgs(action, startIndex, affectedElementsCount));
            }
        }

        private void RaiseColumnsChanged(TableChangedEventArgs e)
        {
            if (this.ColumnsChanged != null)
            {
                this.ColumnsChanged(this, e);
            }
        }

        /// <summary>
        /// Handles one cell's value change. For a relative colorizer it first decides whether the
        /// shared range moved: a new value outside [Minimum, Maximum] widens it, and an old value
        /// equal to an extreme may shrink it. Example: with range 0..10, the 10 becomes 7 and the
        /// rescan finds a new maximum of 9, so all columns of that colorizer are recoloured and a
        /// Reset is raised. Otherwise only this cell's colour is recomputed.
        /// </summary>
        private void Source_ValueChanged(object sender, CachedValueChangedEventArgs e)
        {
            var colorizer = this.colorizers[e.ColumnIndex];
            var shouldStartColorizingFromZero = false;
            ColorizerRegionInfo colorizerRegionInfo;
            ColorizerRegionInfo newRegionInfo;
            ColorizerRegionInfo maximumRescanInfo;

            if (!colorizer.IsAbsolute)
            {
                // colorizerRegionInfo keeps the pre-change object. UpdateRegionInfo stores a new
                // instance in the dictionary rather than editing this one, so the comparisons
                // below set old bounds against rescanned ones.
                colorizerRegionInfo = this.FetchRegionInfo(colorizer);
                if (e.NewValue < colorizerRegionInfo.Minimum ||
                    colorizerRegionInfo.Maximum < e.NewValue)
                {
                    shouldStartColorizingFromZero = true;
                }
                else
                {
                    if (e.OldValue == colorizerRegionInfo.Minimum)
                    {
                        this.UpdateRegionInfo(colorizer);
                        newRegionInfo = this.FetchRegionInfo(colorizer);
                        if (newRegionInfo.Minimum != colorizerRegionInfo.Minimum)
                        {
                            shouldStartColorizingFromZero = true;
                        }
                    }

                    if (e.OldValue == colorizerRegionInfo.Maximum)
                    {
                        this.UpdateRegionInfo(colorizer);
                        maximumRescanInfo = this.FetchRegionInfo(colorizer);
                        if (maximumRescanInfo.Maximum != colorizerRegionInfo.Maximum)
                        {
                            shouldStartColorizingFromZero = true;
                        }
                    }
                }
            }

            if (shouldStartColorizingFromZero)
            {
                this.UpdateColors(colorizer);
                this.RaiseColumnsChanged(NotifyCollectionChangedAction.Reset, -1, -1);
                return;
            }

            // Reads the cell through GetColor before overwriting it. If the slot was still null,
            // this computes a colour from the current source value. ColorChanged is raised only
            // when the two colours differ.
            var oldColor = this.GetColor(e.RowIndex, e.ColumnIndex);

            int newColor;
            if (colorizer.IsAbsolute)
            {
                newColor = this.colorizers[e.ColumnIndex].GetColorInAbsoluteValues(e.NewValue);
            }
            else
            {
                var colintRegionInfo = this.FetchRegionInfo(colorizer);
                newColor = this.colorizers[e.ColumnIndex].GetColorInRelativeValues(e.NewValue, colintRegionInfo.Minimum, colintRegionInfo.Maximum);
            }

            this.cachedColors[e.RowIndex][e.ColumnIndex] = newColor;

            if (oldColor != newColor)
            {
                this.RaiseColorChanged(e.RowIndex, e.ColumnIndex, newColor);
            }
        }

        private void Source_HeaderChanged(object sender, HeaderChangedEventArgs e)
        {
            this.RaiseHeaderChanged(e.Index);
        }

        /// <summary>
        /// Mirrors row changes from the source into cachedColors and the stored extreme positions.
        /// If any relative colorizer's range changed, the forwarded event becomes a Reset;
        /// otherwise the source's own event args are passed on. RowsChanged is raised only after
        /// the cache matches the source.
        /// </summary>
        private void Source_RowsChanged(object sender, TableChangedEventArgs e)
        {
            bool minMaxChanged = false;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Every new row enters the cache before any bound is checked, so the cache
                    // matches the source whenever colours are recomputed.
                    bool insertOnly = true;
                    for (int i = 0; i < e.AffectedElementsCount; i++)
                    {
                        int addIndex = e.StartIndex + i;
                        // insertOnly starts true and is passed as the helper's minMaxChanged flag,
                        // so the helper skips its own range check and only inserts the row and
                        // shifts positions.
                        this.Source_RowsChanged_Add(addIndex, ref insertOnly);
                    }

                    // Once one row reports a range change, the short-circuit stops the checks for
                    // the remaining rows.
                    for (int i = 0; i < e.AffectedElementsCount; i++)
                    {
                        if (!minMaxChanged && this.MinimumOrMaximumChangedByInserterOrReplacedRow(e.StartIndex + i))
                        {
                            minMaxChanged = true;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.AffectedElementsCount; i++)
                    {
                        // Each removal shifts the following rows up, so removing at StartIndex
                        // repeatedly deletes rows StartIndex through StartIndex + count - 1. For
                        // StartIndex 3 and count 2, rows 3 and 4 are removed.
                        int removeIndex = e.StartIndex; // intentionally
                        this.Source_RowsChanged_Remove(removeIndex, ref minMaxChanged);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < e.AffectedElementsCount; i++)
                    {
                        int replaceIndex = e.StartIndex + i;
                        this.Source_RowsChanged_Replace(replaceIndex, ref minMaxChanged);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset rebuilds the cache as all-null rows sized to the source and drops
                    // every range, so ranges are rescanned on demand.
                    this.ResetCachedValues();
                    this.colorizerToRegionInfo.Clear();
                    minMaxChanged = true;
                    break;
            }

            if (this.RowsChanged != null)
            {
                if (minMaxChanged)
                {
                    this.RowsChanged(this, new TableChangedEventArgs(NotifyCollectionChangedAction.Reset, -1, -1));
                }
                else
                {
                    this.RowsChanged(this, e);
                }
            }
        }

        /// <summary>
        /// Inserts a null row at rowIndex and moves extremes at or below it down by one, matching
        /// the new row positions.
        /// </summary>
        private void Source_RowsChanged_Add(int rowIndex, ref bool minMaxChanged)
        {
            var newRow = this.CreateEmptyRow();
            this.cachedColors.Insert(rowIndex, newRow);

            foreach (var regionInfo in this.colorizerToRegionInfo.Values)
            {
                if (rowIndex <= regionInfo.RowIndexOfMinimum)
                {
                    regionInfo.RowIndexOfMinimum += 1;
                }

                if (rowIndex <= regionInfo.RowIndexOfMaximum)
                {
                    regionInfo.RowIndexOfMaximum += 1;
                }
            }

            if (!minMaxChanged && this.MinimumOrMaximumChangedByInserterOrReplacedRow(rowIndex))
            {
                minMaxChanged = true;
            }
        }

        /// <summary>
        /// Removes a cache row. A colorizer whose minimum or maximum sat in the removed row loses
        /// its range entry and cached colours, to be rebuilt lazily; other extremes below the row
        /// move up by one. Colorizers are collected first because the dictionary cannot be changed
        /// while its keys are enumerated.
        /// </summary>
        private void Source_RowsChanged_Remove(int rowIndex, ref bool minMaxChanged)
        {
            this.cachedColors.RemoveAt(rowIndex);

            List<HeatMapColorizer> colorizersToRemove = new List<HeatMapColorizer>();
            foreach (var colorizer in this.colorizerToRegionInfo.Keys)
            {
                var regionInfo = this.colorizerToRegionInfo[colorizer];

                if (rowIndex == regionInfo.RowIndexOfMinimum ||
                   rowIndex == regionInfo.RowIndexOfMaximum)
                {
                    colorizersToRemove.Add(colorizer);
                    minMaxChanged = true;
                }

                if (rowIndex < regionInfo.RowIndexOfMinimum)
                {
                    regionInfo.RowIndexOfMinimum -= 1;
                }

                if (rowIndex < regionInfo.RowIndexOfMaximum)
                {
                    regionInfo.RowIndexOfMaximum -= 1;
                }
            }

            foreach (var colorizer in colorizersToRemove)
            {
                this.ClearCachedColorsForColorizer(colorizer);
                this.colorizerToRegionInfo.Remove(colorizer);
            }
        }

        /// <summary>
        /// A replaced row's colours are discarded. Colorizers whose extreme lay in that row lose
        /// their range; otherwise the new row's values are checked against each range.
        /// </summary>
        private void Source_RowsChanged_Replace(int rowIndex, ref bool minMaxChanged)
        {
            this.cachedColors[rowIndex] = this.CreateEmptyRow();

            List<HeatMapColorizer> colorizersToRemove = new List<HeatMapColorizer>();
            foreach (var colorizer in this.colorizerToRegionInfo.Keys)
            {
                var regionInfo = this.colorizerToRegionInfo[colorizer];
                if (rowIndex == regionInfo.RowIndexOfMinimum ||
                   rowIndex == regionInfo.RowIndexOfMaximum)
                {
                    colorizersToRemove.Add(colorizer);
                    minMaxChanged = true;
                }
            }

            foreach (var colorizer in colorizersToRemove)
            {
                //// colours in other rows were computed with the old range, so they are cleared as well
                this.ClearCachedColorsForColorizer(colorizer);
                this.colorizerToRegionInfo.Remove(colorizer);
            }

            if (!minMaxChanged && this.MinimumOrMaximumChangedByInserterOrReplacedRow(rowIndex))
            {
                minMaxChanged = true;
            }
        }

        /// <summary>
        /// Checks each relative column of one row against its colorizer's range. It stops at the
        /// first change and recolours that colorizer before returning true. Every column needs a
        /// colorizer here, since IsAbsolute is read for each one.
        /// </summary>
        private bool MinimumOrMaximumChangedByInserterOrReplacedRow(int rowIndex)
        {
            for (int i = 0; i < this.ColumnsCount; i++)
            {
                if (!this.colorizers[i].IsAbsolute)
                {
                    var newValue = this.source.GetValue(rowIndex, i);
                    if (this.RegionMinimumOrMaximumChanged(this.colorizers[i], rowIndex, i, newValue))
                    {
                        this.UpdateColors(this.colorizers[i]);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Scans every row of one column against its colorizer's range and stops at the first value
        /// that moves it. No colours change here; callers do the recolouring.
        /// </summary>
        private bool MinimumOrMaximumChangedByInsertedOrReplacedColumn(int columnIndex)
        {
            var colorizer = this.colorizers[columnIndex];
            if (colorizer.IsAbsolute)
            {
                return false;
            }

            for (int rowIndex = 0; rowIndex < this.RowsCount; rowIndex++)
            {
                var newValue = this.source.GetValue(rowIndex, columnIndex);
                if (this.RegionMinimumOrMaximumChanged(colorizer, rowIndex, columnIndex, newValue))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds one all-null row sized to the source's column count.
        /// </summary>
        private List<int?> CreateEmptyRow()
        {
            var row = new List<int?>();
            for (int columnIndex = 0; columnIndex < this.source.ColumnsCount; columnIndex++)
            {
                row.Add(null);
            }

            return row;
        }

        private void AttachToColorizerChanged(HeatMapColorizer colorizer)
        {
            if (colorizer == null)
            {
                return;
            }

            if (this.colorizersToCount.ContainsKey(colorizer))
            {
                this.colorizersToCount[colorizer] = this.colorizersToCount[colorizer] + 1;
            }
            else
            {
                this.colorizersToCount[colorizer] = 1;
                colorizer.ColorizerChanged += this.Colorizer_Changed;
            }
        }

        /// <summary>
        /// For a non-null colorizer this needs a matching earlier attach, since the count is read
        /// without a presence check.
        /// </summary>
        private void DetachFromColorizerChanged(HeatMapColorizer colorizer)
        {
            if (colorizer == null)
            {
                return;
            }

            if (this.colorizersToCount[colorizer] == 1)
            {
                this.colorizersToCount.Remove(colorizer);
                colorizer.ColorizerChanged -= this.Colorizer_Changed;
            }
            else
            {
                this.colorizersToCount[colorizer] = this.colorizersToCount[colorizer] - 1;
            }
        }

        /// <summary>
        /// Computes a missing colour from the source value and stores it, so the cast to int below
        /// always finds a value.
        /// </summary>
        private int FetchColor(int rowIndex, int columnIndex)
        {
            if (this.cachedColors[rowIndex][columnIndex] == null)
            {
                var value = this.source.GetValue(rowIndex, columnIndex);
                var color = this.GetColor(value, columnIndex);
                this.cachedColors[rowIndex][columnIndex] = color;
            }

            return (int)this.cachedColors[rowIndex][columnIndex];
        }

        /// <summary>
        /// Relative colours use the colorizer's shared range, which FetchRegionInfo may build by
        /// scanning all of its columns on first use.
        /// </summary>
        private int GetColor(double value, int columnIndex)
        {
            int result;
            var colorizer = this.colorizers[columnIndex];
            if (!colorizer.IsAbsolute)
            {
                var colorizerRegionInfo = this.FetchRegionInfo(colorizer);
                result = this.colorizers[columnIndex].GetColorInRelativeValues(value, colorizerRegionInfo.Minimum, colorizerRegionInfo.Maximum);
            }
            else
            {
                result = this.colorizers[columnIndex].GetColorInAbsoluteValues(value);
            }

            return result;
        }

        private int GetColor(double value, int columnIndex, double minimum, double maximum)
        {
            var result = this.colorizers[columnIndex].GetColorInRelativeValues(value, minimum, maximum);
            return result;
        }

        private void ClearCachedColorsForColorizer(HeatMapColorizer colorizer)
        {
            for (int columnIndex = 0; columnIndex < this.colorizers.Count; columnIndex++)
            {
                if (this.colorizers[columnIndex] == colorizer)
                {
                    this.ResetCachedColorsForColumn(columnIndex);
                }
            }
        }

        /// <summary>
        /// Allocates one all-null row per source row.
        /// </summary>
        private void ResetCachedValues()
        {
            this.cachedColors = new List<List<int?>>(this.source.RowsCount);
            for (int rowIndex = 0; rowIndex < this.source.RowsCount; rowIndex++)
            {
                List<int?> newRow = this.CreateEmptyRow();
                this.cachedColors.Add(newRow);
            }
        }

        /// <summary>
        /// Skipped while the cache has not been created yet.
        /// </summary>
        private void ResetCachedColorsForColumn(int columnIndex)
        {
            if (this.cachedColors != null)
            {
                for (int i = 0; i < this.RowsCount; i++)
                {
                    this.cachedColors[i][columnIndex] = null;
                }
            }
        }

        /// <summary>
        /// Rescans the colorizer's range and eagerly writes a colour into every cell of each of its
        /// columns. Does nothing for an empty table or an absolute colorizer.
        /// </summary>
        private void UpdateColors(HeatMapColorizer colorizer)
        {
            if (this.ColumnsCount == 0 || this.RowsCount == 0 || colorizer.IsAbsolute)
            {
                return;
            }

            this.UpdateRegionInfo(colorizer);
            var colorizerRegionInfo = this.FetchRegionInfo(colorizer);

            for (int columnIndex = 0; columnIndex < this.colorizers.Count; columnIndex++)
            {
                if (this.colorizers[columnIndex] == colorizer)
                {
                    for (int rowIndex = 0; rowIndex < this.RowsCount; rowIndex++)
                    {
                        var value = this.source.GetValue(rowIndex, columnIndex);
                        var newColor = this.colorizers[columnIndex].IsAbsolute ? this.GetColor(value, columnIndex) : this.GetColor(value, columnIndex, colorizerRegionInfo.Minimum, colorizerRegionInfo.Maximum);
                        this.cachedColors[rowIndex][columnIndex] = newColor;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the range with a full scan of every column using this colorizer, column by
        /// column and then row by row. Bounds start at double.MaxValue and double.MinValue with
        /// positions -1, so the first value sets both. Comparisons are strict, so among equal
        /// extremes the first cell in scan order is kept. NaN never becomes an extreme because
        /// every comparison with it is false. With no rows, the sentinel bounds and -1 positions
        /// remain.
        /// </summary>
        private void UpdateRegionInfo(HeatMapColorizer colorizer)
        {
            if (colorizer.IsAbsolute)
            {
                return;
            }

            this.colorizerToRegionInfo[colorizer] =
                new ColorizerRegionInfo
                {
                    RowIndexOfMinimum = -1,
                    ColumnIndexOfMinimum = -1,
                    Minimum = double.MaxValue,
                    RowIndexOfMaximum = -1,
                    ColumnIndexOfMaximum = -1,
                    Maximum = double.MinValue
                };

            for (int columnIndex = 0; columnIndex < this.colorizers.Count; columnIndex++)
            {
                if (this.colorizers[columnIndex] == colorizer)
                {
                    for (int rowIndex = 0; rowIndex < this.RowsCount; rowIndex++)
                    {
                        var value = this.source.GetValue(rowIndex, columnIndex);
                        if (value < this.colorizerToRegionInfo[colorizer].Minimum)
                        {
                            this.colorizerToRegionInfo[colorizer].Minimum = value;
                            this.colorizerToRegionInfo[colorizer].RowIndexOfMinimum = rowIndex;
                            this.colorizerToRegionInfo[colorizer].ColumnIndexOfMinimum = columnIndex;
                        }

                        if (this.colorizerToRegionInfo[colorizer].Maximum < value)
                        {
                            this.colorizerToRegionInfo[colorizer].Maximum = value;
                            this.colorizerToRegionInfo[colorizer].RowIndexOfMaximum = rowIndex;
                            this.colorizerToRegionInfo[colorizer].ColumnIndexOfMaximum = columnIndex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lazily builds a missing range; entries removed elsewhere are rebuilt here on next use.
        /// </summary>
        private ColorizerRegionInfo FetchRegionInfo(HeatMapColorizer colorizer)
        {
            if (!this.colorizerToRegionInfo.ContainsKey(colorizer))
            {
                this.UpdateRegionInfo(colorizer);
            }

            return this.colorizerToRegionInfo[colorizer];
        }

        /// <summary>
        /// Decides whether newValue at this cell moves the range. At the cell holding the recorded
        /// minimum or maximum, only a different value counts; elsewhere, any value outside
        /// [Minimum, Maximum] does. Example: with range 2..8 and the 8 at this cell, a new value of
        /// 8 gives false and 6 gives true. At another cell, 6 gives false and 9 gives true. NaN and
        /// infinities always give false.
        /// </summary>
        private bool RegionMinimumOrMaximumChanged(HeatMapColorizer colorizer, int rowIndex, int columnIndex, double newValue)
        {
            if (!HorizontalCachedColorizedListSource.IsANumber(newValue))
            {
                return false;
            }

            var regionInfo = this.FetchRegionInfo(colorizer);
            if (regionInfo.RowIndexOfMinimum == rowIndex && regionInfo.ColumnIndexOfMinimum == columnIndex)
            {
                if (newValue != regionInfo.Minimum)
                {
                    return true;
                }

                return false;
            }

            if (regionInfo.RowIndexOfMaximum == rowIndex && regionInfo.ColumnIndexOfMaximum == columnIndex)
            {
                if (newValue != regionInfo.Maximum)
                {
                    return true;
                }

                return false;
            }

            if (regionInfo.Minimum <= newValue && newValue <= regionInfo.Maximum)
            {
                return false;
            }

            return true;
        }
    }
}
