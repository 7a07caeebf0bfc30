/*
 * Lays out a member-based heat map in which rows come from the items of ItemsSource and columns
 * come from MemberMappings, each cell being read from a row's item through the value path of that
 * column's mapping. The data work is done by a HorizontalCachedColorizedListSource. This class
 * forwards that source's header, row, column and color events to the base class, and reports
 * header changes as row header changes. Selection is tracked by row index.
 */
using System;
using System.Collections.Generic;

using Telerik.Windows.Data;
using System.Windows;
using System.Windows.Markup;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <exclude/>
    public sealed class HorizontalDefinition : MemberDefinitionBase
    {
        /// <summary>
        /// Created in the constructor; MemberDefinitionBase reads it through MemberSource.
        /// </summary>
        private HorizontalCachedColorizedListSource source;
        private HashSet<int> selectedItemsSet;

        /// <exclude/>
        public HorizontalDefinition()
        {
            this.source = new HorizontalCachedColorizedListSource();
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
            return this.source.GetRowHeader(index);
        }

        /// <summary>
        /// Column i takes the header of MemberMappings[i]. This relies on the index alignment that
        /// MemberDefinitionBase keeps between the mappings and the source.
        /// </summary>
        internal override object GetColumnHeader(int index)
        {
            return this.MemberMappings[index].Header;
        }

        /// <summary>
        /// A row is selected when the data item the source returns for it equals a selected item;
        /// column -1 is passed to ask for the row's item. The set stores row indexes and stays null
        /// when no row matches.
        /// </summary>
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
                    for (int i = 0; i < this.RowsCount; i++)
                    {
                        if (rowData.Contains(this.source.GetDataItem(i, -1)))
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
        /// Returns false when the last selection matched no row.
        /// </summary>
        internal override bool IsRowSelected(int rowIndex)
        {
            if (this.selectedItemsSet == null)
            {
                return false;
            }

            return this.selectedItemsSet.Contains(rowIndex);
        }

        /// <summary>
        /// The source owns the row headers here, so its header changes are raised as row header
        /// changes.
        /// </summary>
        private void Source_HeaderChanged(object sender, HeaderChangedEventArgs e)
        {
            this.RaiseRowHeaderChanged(e);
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
