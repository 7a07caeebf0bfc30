/*
 * Shows a flat items source as a heat map whose rows and columns are the categories read through
 * two member paths, and turns each cell's number, read through a third path, into a color with the
 * Colorizer. The three path properties and ItemsSource are copied into a private
 * CategoricalSource, which the base class reads through Source and which answers all header and
 * value lookups. Colors are computed lazily into a per-cell cache. The cache is dropped, and
 * RaiseReset called, whenever the source resets or the colorizer changes or is swapped. Selected
 * data items are turned into a set of flattened cell indexes on each selection change, and
 * IsCellSelected checks that set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <exclude/>
    public sealed class CategoricalDefinition : HeatMapDefinition
    {
        /// <exclude/>
        public static readonly DependencyProperty RowGroupMemberPathProperty =
            DependencyProperty.Register("RowGroupMemberPath", typeof(string), typeof(CategoricalDefinition),
            new PropertyMetadata(null, RowGroupMemberPathPropertyChanged));

        /// <exclude/>
        public static readonly DependencyProperty ColumnGroupMemberPathProperty =
            DependencyProperty.Register("ColumnGroupMemberPath", typeof(string), typeof(CategoricalDefinition),
            new PropertyMetadata(null, ColumnGroupMemberPathPropertyChanged));

        /// <exclude/>
        public static readonly DependencyProperty ValuePathProperty =
            DependencyProperty.Register("ValuePath", typeof(string), typeof(CategoricalDefinition),
            new PropertyMetadata(null, ValuePathPropertyChanged));

        /// <exclude/>
        public static readonly DependencyProperty ColorizerProperty =
            DependencyProperty.Register("Colorizer", typeof(HeatMapColorizer), typeof(CategoricalDefinition),
            new PropertyMetadata(null, ColorizerPropertyChanged));

        /// <exclude/>
        [Description("Gets or sets the name of the property which determines the row-category of a cell.")]
        public string RowGroupMemberPath
        {
            get { return (string)this.GetValue(RowGroupMemberPathProperty); }
            set { this.SetValue(RowGroupMemberPathProperty, value); }
        }

        /// <exclude/>
        [Description("Gets or sets the name of the property which determines the column-category of a cell.")]
        public string ColumnGroupMemberPath
        {
            get { return (string)this.GetValue(ColumnGroupMemberPathProperty); }
            set { this.SetValue(ColumnGroupMemberPathProperty, value); }
        }

        /// <exclude/>
        [Description("Gets or sets the name of the property which determines the value of a cell.")]
        public string ValuePath
        {
            get { return (string)this.GetValue(ValuePathProperty); }
            set { this.SetValue(ValuePathProperty, value); }
        }

        /// <exclude/>
        [Description("Gets or sets the Colorizer which should generate a color according to the value of a cell.")]
        public HeatMapColorizer Colorizer
        {
            get { return (HeatMapColorizer)this.GetValue(ColorizerProperty); }
            set { this.SetValue(ColorizerProperty, value); }
        }

        /// <summary>
        /// Created once in the constructor and not assigned anywhere else, so the path callbacks
        /// and the event subscriptions always refer to the same instance.
        /// </summary>
        private CategoricalSource source;
        /// <summary>
        /// Readonly and set to true here, so GetColor always takes the cached path.
        /// </summary>
        private readonly bool isCachingColorsEnabled = true;
        /// <summary>
        /// Per-cell color cache indexed [row, column]. A null array means it is not allocated, and
        /// a null entry means that cell's color has not been computed yet. It is set back to null
        /// on every reset, so the next GetColor allocates it again with the source's current
        /// dimensions.
        /// </summary>
        private int?[,] cachedColors;
        /// <summary>
        /// Flattened indexes (see GetArrayIndex) of cells whose data item is selected. It stays
        /// null when nothing matched, so IsCellSelected can return false without a lookup.
        /// </summary>
        private HashSet<int> selectedItemsSet;

        /// <exclude/>
        public CategoricalDefinition()
        {
            this.source = new CategoricalSource();
            this.source.Reset += this.Source_Reset;
            this.source.ValueChanged += this.Source_ValueChanged;

            // Assigning the default colorizer runs ColorizerPropertyChanged, which subscribes to
            // it, clears the cache and raises a reset. With IsAbsolute false, colors are scaled
            // between the source's current minimum and maximum.
            this.Colorizer = new HeatMapValueGradientColorizer
            {
                IsAbsolute = false,
                GradientStops = new GradientStopCollection
                {
                    new GradientStop { Offset = 0d, Color = Color.FromArgb(255, 255, 196, 92) },
                    new GradientStop { Offset = 1d, Color = Color.FromArgb(255, 237, 69, 6) }
                }
            };
        }

        internal override IHeatMapSource Source
        {
            get { return this.source; }
        }

        internal override object GetRowHeader(int index)
        {
            return this.source.GetRowCategory(index);
        }

        internal override object GetColumnHeader(int index)
        {
            return this.source.GetColumnCategory(index);
        }

        internal override int GetColor(int rowIndex, int columnIndex)
        {
            // With no colorizer every cell gets 0, and the cache is neither allocated nor filled.
            if (this.Colorizer == null)
            {
                return default(int);
            }

            if (this.isCachingColorsEnabled)
            {
                if (this.cachedColors == null)
                {
                    // Allocated on the first request after a reset, sized from the source's row
                    // and column counts at that moment.
                    this.cachedColors = new int?[this.source.RowsCount, this.source.ColumnsCount];
                }

                // Example: the first call for (1, 2) reads the source value, converts it and
                // stores it. Later calls for (1, 2) return the stored color until a reset drops
                // the cache or Source_ValueChanged overwrites that entry.
                if (!this.cachedColors[rowIndex, columnIndex].HasValue)
                {
                    var value = this.source.GetValue(rowIndex, columnIndex);
                    this.cachedColors[rowIndex, columnIndex] = this.GetColor(value);
                }

                return this.cachedColors[rowIndex, columnIndex].Value;
            }

            var currentValue = this.source.GetValue(rowIndex, columnIndex);
            return this.GetColor(currentValue);
        }

        internal override bool IsCellSelected(int rowIndex, int columnIndex)
        {
            if (this.selectedItemsSet == null)
            {
                return false;
            }

            var index = this.GetArrayIndex(rowIndex, columnIndex);
            return this.selectedItemsSet.Contains(index);
        }

        /// <summary>
        /// Rebuilds the selected-cell set. The selected items are copied into a hash set for
        /// constant-time lookups, then the data item of every cell is tested, so the cost grows
        /// with RowsCount times ColumnsCount. A cell counts as selected when its data item equals
        /// any selected item.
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
                        for (int j = 0; j < this.ColumnsCount; j++)
                        {
                            if (rowData.Contains(this.source.GetDataItem(i, j)))
                            {
                                if (this.selectedItemsSet == null)
                                {
                                    this.selectedItemsSet = new HashSet<int>();
                                }

                                this.selectedItemsSet.Add(this.GetArrayIndex(i, j));
                            }
                        }
                    }
                }
            }

            base.OnSelectedItemsChanged();
        }

        protected override void OnItemsSourceChanged()
        {
            // Grouping is done by the source; this definition only hands it the new collection.
            this.source.ItemsSource = this.ItemsSource;
        }

        /// <summary>
        /// Each path callback copies the new value into the source. Cache invalidation then depends
        /// on the events the source raises.
        /// </summary>
        private static void RowGroupMemberPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var def = (CategoricalDefinition)sender;
            def.source.RowGroupPath = def.RowGroupMemberPath;
        }

        private static void ColumnGroupMemberPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var def = (CategoricalDefinition)sender;
            def.source.ColumnGroupPath = def.ColumnGroupMemberPath;
        }

        private static void ValuePathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var def = (CategoricalDefinition)sender;
            def.source.ValuePath = def.ValuePath;
        }

        private static void ColorizerPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Reference comparison: reassigning the same colorizer instance does nothing, so its
            // ColorizerChanged handler is not attached twice.
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            var def = (CategoricalDefinition)sender;
            def.OnColorizerChanged(e.OldValue as HeatMapColorizer);
        }

        /// <summary>
        /// Moves the ColorizerChanged subscription from the old colorizer to the new one, so edits
        /// to a detached colorizer no longer reset this definition. It then drops every cached
        /// color, because all of them were produced by the previous colorizer.
        /// </summary>
        private void OnColorizerChanged(HeatMapColorizer oldColorizer)
        {
            if (oldColorizer != null)
            {
                oldColorizer.ColorizerChanged -= this.Colorizer_ColorizerChanged;
            }

            if (this.Colorizer != null)
            {
                this.Colorizer.ColorizerChanged += this.Colorizer_ColorizerChanged;
            }

            this.cachedColors = null;

            this.RaiseReset();
        }

        /// <summary>
        /// Any change inside the current colorizer invalidates all cached colors at once.
        /// </summary>
        private void Colorizer_ColorizerChanged(object sender, EventArgs e)
        {
            this.cachedColors = null;
            this.RaiseReset();
        }

        /// <summary>
        /// An absolute colorizer maps the value on its own scale. A relative one also receives the
        /// source's current Minimum and Maximum, so a cell's color depends on the whole data set.
        /// </summary>
        private int GetColor(double value)
        {
            if (this.Colorizer == null)
            {
                return default(int);
            }

            if (this.Colorizer.IsAbsolute)
            {
                return this.Colorizer.GetColorInAbsoluteValues(value);
            }

            return this.Colorizer.GetColorInRelativeValues(value, this.source.Minimum, this.source.Maximum);
        }

        private void Source_Reset(object sender, EventArgs e)
        {
            this.cachedColors = null;
            this.RaiseReset();
        }

        /// <summary>
        /// Under a relative colorizer, one changed value can move the minimum or maximum and so
        /// alter every other cell's color. In that case the whole cache is dropped and a reset is
        /// raised. With an absolute colorizer, or with none (giving color 0), only the changed cell
        /// is recomputed, written into the cache if the cache exists, and reported through
        /// ColorChanged.
        /// </summary>
        private void Source_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (this.Colorizer != null && !this.Colorizer.IsAbsolute)
            {
                this.cachedColors = null;
                this.RaiseReset();
                return;
            }

            var newColor = this.GetColor(e.NewValue);
            if (this.cachedColors != null)
            {
                this.cachedColors[e.RowIndex, e.ColumnIndex] = newColor;
            }

            this.RaiseColorChanged(new ColorChangedEventArgs(e.RowIndex, e.ColumnIndex, newColor));
        }

        /// <summary>
        /// Row-major flattening: with 5 columns, cell (2, 3) becomes 2 * 5 + 3 = 13. Indexes stay
        /// meaningful only while ColumnsCount equals its value when the selection set was built.
        /// </summary>
        private int GetArrayIndex(int rowIndex, int columnIndex)
        {
            return rowIndex * this.ColumnsCount + columnIndex;
        }
    }
}
