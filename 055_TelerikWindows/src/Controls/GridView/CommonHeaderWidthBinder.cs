/*
 * Keeps one ColumnDefinition of the common-header Grid as wide as the visible part of one
 * GridViewColumn. A binding on the column's ActualWidth calls UpdateWidth on each change, and
 * assigning a ColumnDefinition also updates it right away. With frozen columns, a scrolled
 * column's width shrinks by the part hidden under the frozen area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// A FrameworkElement only so it can hold a data binding and react through a dependency
    /// property callback.
    /// </summary>
    internal class CommonHeaderWidthBinder : FrameworkElement
    {
        public static readonly DependencyProperty BoundWidthProperty = DependencyProperty.Register("BoundWidth", typeof(double),
                                typeof(CommonHeaderWidthBinder), new PropertyMetadata(new PropertyChangedCallback(OnBoundWidthPropertyChanged)));

        private readonly GridViewDataControl gridView;
        private ColumnDefinition columnDefinition;

        public CommonHeaderWidthBinder(ColumnDefinition boundColumnDefinition, GridViewColumn column, GridViewDataControl gridView)
        {
            this.gridView = gridView;
            this.Column = column;

            this.ColumnDefinition = boundColumnDefinition;
            // Binds BoundWidth to the column's ActualWidth, so every width change runs
            // OnBoundWidthPropertyChanged.
            this.SetBinding(CommonHeaderWidthBinder.BoundWidthProperty, new Binding("ActualWidth") { Source = column });
        }

        internal ColumnDefinition ColumnDefinition
        {
            get
            {
                return this.columnDefinition;
            }
            set
            {
                this.columnDefinition = value;
                this.UpdateWidth();
            }
        }

        /// <summary>
        /// Visible columns in display order, recomputed on every access.
        /// </summary>
        internal IList<GridViewColumn> OrderedColumns
        {
            get
            {
                return this.gridView.Columns.OfType<GridViewColumn>()
                    .Where(c => c.IsVisible)
                    .OrderBy(c => c.DisplayIndex)
                    .ToList();
            }
        }

        internal GridViewColumn Column { get;  private set; }

        internal void UpdateWidth()
        {
            if (this.ColumnDefinition != null)
            {
                this.ColumnDefinition.Width = this.GetVisibleWidth();
            }
        }

        private static void OnBoundWidthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((CommonHeaderWidthBinder)sender).UpdateWidth();
        }

        /// <summary>
        /// Example: frozen width 100, column offset 60 and actual width 80 give 80 - (100 - 60) =
        /// 40. An offset of -50 gives a negative result, which is clamped to 0.
        /// </summary>
        private GridLength GetVisibleWidth()
        {
            if (this.gridView.FrozenColumnCount > 0)
            {
                var frozensWidth = this.gridView.Columns.OfType<GridViewColumn>()
                    .Where(c => c.IsVisible && c.DisplayIndex < this.gridView.FrozenColumnCount)
                    .Sum(c => c.ActualWidth);

                var columnOffset = this.GetColumnOffset();

                if (!Column.IsFrozen && columnOffset < frozensWidth)
                {
                    return new GridLength(Math.Max(0, Column.ActualWidth - (frozensWidth - columnOffset)));
                }
            }

            return new GridLength(this.Column.ActualWidth);
        }

        /// <summary>
        /// Left edge of the column within the viewport: the widths of the visible columns before
        /// it, minus the horizontal scroll offset.
        /// </summary>
        private double GetColumnOffset()
        {
            return OrderedColumns.Where(c => c.DisplayIndex < this.Column.DisplayIndex)
                .Sum(col => col.ActualWidth) - this.gridView.HorizontalScrollOffset;
        }
    }
}
