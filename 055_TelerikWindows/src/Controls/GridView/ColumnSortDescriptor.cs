/*
 * Ties a sort descriptor to a grid column. The column's effective sort member path becomes a
 * SortDescription, and the column builds the sort key expression. Assigning Column through its
 * dependency property runs a change callback that hooks the column's PropertyChanged. After that,
 * a change to the column's binding or sort path raises a property change with an empty name, which
 * asks listeners to re-evaluate the whole descriptor.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;

using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls.GridView {
    public class ColumnSortDescriptor : Data.SortDescriptorBase {
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register("Column", typeof(GridViewColumn), typeof(ColumnSortDescriptor), new PropertyMetadata(null, OnColumnPropertyChanged));

        public GridViewColumn Column {
            get { return (GridViewColumn)this.GetValue(ColumnProperty); }
            set { this.SetValue(ColumnProperty, value); }
        }

        /// <summary>
        /// Returns null when there is no column or when its effective sort member path is null or
        /// empty, so such a descriptor yields no SortDescription. Otherwise it pairs that path with
        /// the current SortDirection.
        /// </summary>
        internal override SortDescription? ToSortDescription() {
            if (this.Column != null && !String.IsNullOrEmpty(this.Column.EffectiveSortMemberPath)) {
                return new SortDescription { PropertyName = this.Column.EffectiveSortMemberPath, Direction = this.SortDirection };
            }

            return null;
        }

        /// <summary>
        /// Falls back to the base expression only when no column is set; otherwise the column
        /// builds the key with this descriptor's ExpressionBuilderOptions.
        /// </summary>
        protected override System.Linq.Expressions.Expression CreateSortKeyExpression(ParameterExpression parameterExpression) {
            if (this.Column != null) {
                return this.Column.CreateSortKeyExpression(parameterExpression, this.ExpressionBuilderOptions);
            }
            return base.CreateSortKeyExpression(parameterExpression);
        }

        private static void OnColumnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            ColumnSortDescriptor columnBinding = sender as ColumnSortDescriptor;
            if (columnBinding != null) {
                columnBinding.OnColumnChanged(e.OldValue as GridViewColumn, e.NewValue as GridViewColumn);
            }
        }

        private void OnColumnChanged(GridViewColumn oldColumn, GridViewColumn newColumn) {
            // Setting the column to null returns early, so the handler on the old column stays
            // attached; a change is still raised so listeners rebuild the sort.
            if (newColumn == null) {
                this.InitializeColumn();
                this.OnPropertyChanged("Column");
                return;
            }

            this.InitializeColumn();
            this.ReAttachColumnEventHandler(oldColumn, newColumn);
            this.OnPropertyChanged("Column");
        }

        /// <summary>
        /// Moves the PropertyChanged handler from the old column to the new one, so a single column
        /// drives re-evaluation; newColumn must be non-null here.
        /// </summary>
        private void ReAttachColumnEventHandler(GridViewColumn oldColumn, GridViewColumn newColumn) {
            if (oldColumn != null) {
                oldColumn.PropertyChanged -= this.ColumnPropertyChanged;
            }

            newColumn.PropertyChanged += this.ColumnPropertyChanged;
        }

        /// <summary>
        /// Property changes on the column other than DataMemberBinding and SortMemberPath are
        /// ignored.
        /// </summary>
        private void ColumnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "DataMemberBinding") {
                this.InitializeColumnBinding();
                return;
            }

            if (e.PropertyName == "SortMemberPath") {
                this.ForceDescriptorReEvaluation();
                return;
            }
        }

        private void InitializeColumn() {
            this.InitializeColumnBinding();
        }

        private void InitializeColumnBinding() {
            this.ForceDescriptorReEvaluation();
        }

        /// <summary>
        /// An empty property name follows the INotifyPropertyChanged convention for "all properties
        /// changed".
        /// </summary>
        private void ForceDescriptorReEvaluation() {
            this.OnPropertyChanged(String.Empty);
        }
    }
}
