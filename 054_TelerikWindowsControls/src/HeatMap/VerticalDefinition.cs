/*
 * Lays out a member-based heat map in which columns come from the items of ItemsSource and rows
 * come from MemberMappings, mirroring the horizontal layout. A VerticalCachedColorizedListSource
 * does the data work. Its header, row, column and color events are forwarded to the base class,
 * with header changes reported as column header changes. Selection is tracked by column index.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <exclude/>
    public sealed class VerticalDefinition : MemberDefinitionBase
    {
        /// <summary>
        /// Created in the constructor; MemberDefinitionBase reads it through MemberSource.
        /// </summary>
        private VerticalCachedColorizedListSource source;
        private HashSet<int> selectedItemsSet;

        /// <exclude/>
        public VerticalDefinition()
        {
            this.source = new VerticalCachedColorizedListSource();
            this.source.HeaderChanged += this.Source_HeaderChanged;
            this.source.RowsChanged += this.Source_RowsChanged;
            this.source.ColumnsChanged += this.Source_ColumnsChanged;
            this.source.ColorChanged += this.Source_ColorChanged;
        }

        internal override IHeatMapMemberSource MemberSource
        {
            get { return this.source; }
        }

        internal override object GetRowHeader(int index)
        {
            // Row i takes the header of MemberMappings[i], relying on the alignment that
            // MemberDefinitionBase keeps between the mappings and the source.
            return this.MemberMappings[index].Header;
        }

        internal override object GetColumnHeader(int index)
        {
            return this.source.GetColumnHeader(index);
        }

        internal override void OnSelectedItemsChanged()
        {
            this.selectedItemsSet = null;
            if (this.SelectedItems != null)
            {
                var rowData = new HashSet<object>();
                foreach (var item in this.SelectedItems)
                {
                    rowData.Add(item);
                }

                if (rowData.Count != 0)
                {
                    // Scans columns: row -1 is passed to ask the source for a column's whole item,
                    // and matching column indexes go into the set, which stays null when nothing
                    // matches.
                    for (int i = 0; i < this.ColumnsCount; i++)
                    {
                        if (rowData.Contains(this.source.GetDataItem(-1, i)))
                        {
                            if (this.selectedItemsSet == null)
                            {
                                this.selectedItemsSet = new HashSet<int>();
                            }

                            this.selectedItemsSet.Add(i);
                        }
                    }
                }
            }

            base.OnSelectedItemsChanged();
        }

        /// <summary>
        /// Looks the index up among the selected column indexes, and returns false when the last
        /// selection matched no column.
        /// </summary>
        internal override bool IsColumnSelected(int rowIndex)
        {
            if (this.selectedItemsSet == null)
            {
                return false;
            }

            return this.selectedItemsSet.Contains(rowIndex);
        }

        /// <summary>
        /// The source owns the column headers here, so its header changes are raised as column
        /// header changes.
        /// </summary>
        private void Source_HeaderChanged(object sender, HeaderChangedEventArgs e)
        {
            this.RaiseColumnHeaderChanged(e);
        }

        private void Source_RowsChanged(object sender, TableChangedEventArgs e)
        {
            this.RaiseRowsChanged(e);
        }

        private void Source_ColumnsChanged(object sender, TableChangedEventArgs e)
        {
            this.RaiseColumnsChanged(e);
        }

        private void Source_ColorChanged(object sender, ColorChangedEventArgs e)
        {
            this.RaiseColorChanged(e);
        }
    }
}
