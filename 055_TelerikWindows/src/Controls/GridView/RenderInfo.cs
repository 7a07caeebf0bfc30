/*
 * Tracks which rows of a vertically virtualized panel fall inside the viewport, on top of an
 * IndexStorage that maps row indexes to offsets. UpdateFrom turns the scroll offset and viewport
 * height into a current index window and keeps the previous window, so that MinStartIndex,
 * MaxEndIndex and ShouldRecycleWholeViewPort can compare the two. The index storage members
 * forward to the storage, which UpdateIndexStorage replaces with a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace Telerik.Windows.Controls.GridView
{
    internal class RenderInfo : IRenderInfo
    {
        private IndexStorage indexStorage;
        /// <summary>
        /// Kept so that UpdateIndexStorage builds the replacement storage with the same per-row
        /// default value as the constructor did.
        /// </summary>
        private readonly double defaultValue;

        public RenderInfo(GridViewVirtualizingPanel owner, int itemCount, double defaultValue)
        {
            this.indexStorage = new IndexStorage(itemCount, defaultValue);
            // A window of -1..-1 means no window has been computed yet; the previous indexes stay
            // 0 until the first UpdateFrom copies these over.
            this.CurrentStartIndex = -1;
            this.CurrentEndIndex = -1;
            this.Panel = owner;
            this.defaultValue = defaultValue;
        }

        public int Count
        {
            get
            {
                return this.indexStorage.Count;
            }
        }

        public GridViewVirtualizingPanel Panel { get; private set; }

        public int PreviousStartIndex { get; private set; }

        public int PreviousEndIndex { get; private set; }

        public int CurrentStartIndex { get; private set; }

        public int CurrentEndIndex { get; private set; }

        public double DesiredWidth { get; set; }

        public double DesiredHeight { get; set; }

        /// <summary>
        /// Together with MaxEndIndex this spans both windows, e.g. previous 10..20 and current
        /// 15..25 give 10..25.
        /// </summary>
        public int MinStartIndex
        {
            get
            {
                return Math.Min(this.PreviousStartIndex, this.CurrentStartIndex);
            }
        }

        public int MaxEndIndex
        {
            get
            {
                return Math.Max(this.PreviousEndIndex, this.CurrentEndIndex);
            }
        }

        public void UpdateFrom(IScrollInfo scrollInfo)
        {
            this.PreviousStartIndex = this.CurrentStartIndex;
            this.PreviousEndIndex = this.CurrentEndIndex;

            double startOffset = scrollInfo.VerticalOffset;
            double endOffset = scrollInfo.VerticalOffset + scrollInfo.ViewportHeight;

            if (this.Panel.ParentGrid.EnableRowVirtualization)
            {
                // The window is widened by one row on each side: if the offsets map to 5 and 20 it
                // becomes 4..21, with the end clamped to Count - 1; the start is -1 when the
                // offset maps to index 0.
                this.CurrentStartIndex = IndexFromOffset(startOffset) - 1;
                this.CurrentEndIndex = Math.Min(IndexFromOffset(endOffset) + 1, this.indexStorage.Count - 1);
            }
            else
            {
                // Without row virtualization every row is in the window; with no items the end is
                // -1.
                this.CurrentStartIndex = 0;
                this.CurrentEndIndex = this.indexStorage.Count - 1;
            }
        }

        /// <summary>
        /// True only when the two windows do not overlap, e.g. previous 0..10 and current 15..25.
        /// </summary>
        public bool ShouldRecycleWholeViewPort()
        {
            return this.CurrentStartIndex > this.PreviousEndIndex || this.CurrentEndIndex < this.PreviousStartIndex;
        }

        /// <summary>
        /// Values stored per index in the old storage are dropped; every row starts again at the
        /// default value.
        /// </summary>
        public void UpdateIndexStorage(int itemCount)
        {
            this.indexStorage = new IndexStorage(itemCount, this.defaultValue);
        }

        #region Index Storage

        public double OffsetFromIndex(int index)
        {
            return this.indexStorage.OffsetFromIndex(index);
        }

        public int IndexFromOffset(double offset)
        {
            return this.indexStorage.IndexFromOffset(offset);
        }

        public void Clear()
        {
            this.indexStorage.Clear();
        }

        public void Insert(int index, double value)
        {
            this.indexStorage.Insert(index, value);
        }

        public void InsertRange(int index, double value, int count)
        {
            this.indexStorage.InsertRange(index, value, count);
        }

        public void Add(double value)
        {
            this.indexStorage.Add(value);
        }

        public void Update(int index, double value)
        {
            this.indexStorage.Update(index, value);
        }

        public double ValueForIndex(int index)
        {
            return this.indexStorage.ValueForIndex(index);
        }

        public void RemoveAt(int index)
        {
            this.indexStorage.RemoveAt(index);
        }

        public void RemoveRange(int index, int count)
        {
            this.indexStorage.RemoveRange(index, count);
        }

        #endregion
    }
}
