using System;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Carries grid and column settings down to rows, cells and editors: which parts a change
    /// reaches, values that fall back from a column to its grid, and values copied to elements
    /// only when set.
    /// </summary>
    internal static class GridViewPropertyUpdater
    {
        public static bool ShouldUpdateCells(UpdateTarget target)
        {
            return (target & UpdateTarget.Cells) == UpdateTarget.Cells;
        }

        public static bool ShouldUpdateCellsPresenter(UpdateTarget target)
        {
            return (target & UpdateTarget.CellsPresenter) == UpdateTarget.CellsPresenter;
        }

        public static bool ShouldUpdateCellContent(UpdateTarget target)
        {
            return (target & UpdateTarget.RefreshCellContent) == UpdateTarget.RefreshCellContent;
        }

        public static bool ShouldUpdateColumns(UpdateTarget target)
        {
            return (target & UpdateTarget.Columns) == UpdateTarget.Columns;
        }

        public static bool ShouldUpdateColumnCollection(UpdateTarget target)
        {
            return (target & UpdateTarget.ColumnCollection) == UpdateTarget.ColumnCollection;
        }

        public static bool ShouldUpdateColumnHeaders(UpdateTarget target)
        {
            return (target & UpdateTarget.ColumnHeaders) == UpdateTarget.ColumnHeaders;
        }

        public static bool ShouldUpdateColumnHeadersPresenter(UpdateTarget target)
        {
            return (target & UpdateTarget.ColumnHeadersPresenter) == UpdateTarget.ColumnHeadersPresenter;
        }

        public static bool ShouldUpdateRows(UpdateTarget target)
        {
            return (target & UpdateTarget.Rows) == UpdateTarget.Rows;
        }

        /// <summary>
        /// True when the change reaches anything inside a row: the row, its cells panel or its cells.
        /// </summary>
        public static bool ShouldUpdateRowSubtree(UpdateTarget target)
        {
            return (target & (UpdateTarget.Rows | UpdateTarget.CellsPresenter | UpdateTarget.Cells | UpdateTarget.RefreshCellContent)) != UpdateTarget.None;
        }

        /// <summary>
        /// The value held between min and max (max applied first, so min wins when they cross).
        /// </summary>
        public static double CoerceToMinMax(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        /// <summary>
        /// True when the property has no value of its own (local, style, binding...): only its default.
        /// </summary>
        public static bool IsDefaultValue(DependencyObject d, DependencyProperty property)
        {
            return DependencyPropertyHelper.GetValueSource(d, property).BaseValueSource == BaseValueSource.Default;
        }

        /// <summary>
        /// The target's own value when it has one, else the source's value (a column falls back to
        /// its grid's setting).
        /// </summary>
        public static object GetCoercedUpdatePropertyValue(DependencyObject target, object baseValue, DependencyProperty targetProperty, DependencyObject source, DependencyProperty sourceProperty)
        {
            if (source != null && IsDefaultValue(target, targetProperty))
            {
                return source.GetValue(sourceProperty);
            }

            return baseValue;
        }

        /// <summary>
        /// The target's value of a property that has no fallback: the value as it stands.
        /// </summary>
        public static object GetCoercedUpdatePropertyValue(DependencyObject target, object baseValue, DependencyProperty targetProperty)
        {
            return baseValue;
        }

        /// <summary>
        /// The target's own value when it has one, else the first source's own value, else the
        /// second source's value (a header cell falls back to its column, then to its grid).
        /// </summary>
        public static object GetCoercedUpdatePropertyValue(DependencyObject target, object baseValue, DependencyProperty targetProperty, DependencyObject firstSource, DependencyProperty firstSourceProperty, DependencyObject secondSource, DependencyProperty secondSourceProperty)
        {
            if (!IsDefaultValue(target, targetProperty))
            {
                return baseValue;
            }

            if (firstSource != null && !IsDefaultValue(firstSource, firstSourceProperty))
            {
                return firstSource.GetValue(firstSourceProperty);
            }

            return GetCoercedUpdatePropertyValue(target, baseValue, targetProperty, secondSource, secondSourceProperty);
        }

        /// <summary>
        /// Coerces the property again, so a fallback value is read anew.
        /// </summary>
        public static void UpdateProperty(DependencyObject d, DependencyProperty property)
        {
            d.CoerceValue(property);
        }

        /// <summary>
        /// Copies the source's value to the target when the source has one of its own; otherwise
        /// clears the target's.
        /// </summary>
        public static void UpdateValue(DependencyObject source, DependencyObject target, DependencyProperty sourceProperty, DependencyProperty targetProperty)
        {
            if (IsDefaultValue(source, sourceProperty))
            {
                target.ClearValue(targetProperty);
            }
            else
            {
                target.SetValue(targetProperty, source.GetValue(sourceProperty));
            }
        }

        /// <summary>
        /// A column width changed: the element and its cells panel are measured again.
        /// </summary>
        public static void OnColumnWidthChanged(UIElement element, DependencyPropertyChangedEventArgs e)
        {
            element.InvalidateMeasure();
            var panel = VisualTreeHelper.GetParent(element) as UIElement;
            if (panel != null)
            {
                panel.InvalidateMeasure();
                panel.InvalidateArrange();
            }
        }

        /// <summary>
        /// How far right of its row the element (the first cell or header) starts.
        /// </summary>
        public static double GetParentCellsPanelHorizontalOffset(IProvideGridViewColumn cellOrHeader)
        {
            var element = cellOrHeader as FrameworkElement;
            var row = element != null ? element.ParentOfType<GridViewRowItem>() : null;
            if (row == null)
            {
                return 0;
            }

            return element.TransformToVisualSafe(row).Transform(new Point(0, 0)).X;
        }
    }
}
