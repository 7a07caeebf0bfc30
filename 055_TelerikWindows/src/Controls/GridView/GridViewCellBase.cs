/*
 * A base grid cell control that keeps its column and parent row, copies the parent grid's vertical
 * grid-line settings into two read-only dependency properties, and switches between the Normal and
 * MouseOver visual states as the mouse enters and leaves. A mouse click count of two or a tap
 * count of two raises the bubbling CellDoubleClick routed event. Property changes from the grid or
 * the column arrive through NotifyPropertyChanged and are routed by sender. Changes from the grid
 * update the grid-line properties, and changes from the column refresh the cell content and
 * background. Assigning a new column first asks the parent row to clear the cell, then raises
 * PropertyChanged for "Column".
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;
using System.Windows.Input;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents and visualizes the cell within <see cref="GridViewRow"/>'s columns. 
    /// </summary>
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    public abstract class GridViewCellBase : ContentControl, INotifyPropertyChanged, IProvideGridViewColumn
    {
        /// <summary>
        /// Identifies the CellDoubleClickEvent routed event.
        /// </summary>
        public static readonly RoutedEvent CellDoubleClickEvent = 
            EventManager.RegisterRoutedEvent("CellDoubleClick", RoutingStrategy.Bubble, typeof(EventHandler<RadRoutedEventArgs>), typeof(GridViewCellBase));

        /// <summary>
        /// OnParentGridPropertyChanged compares incoming property names against these constants,
        /// and the brush name is also used as a switch label there.
        /// </summary>
        internal const string VerticalGridLinesBrushPropertyName = "VerticalGridLinesBrush";
        internal const string VerticalGridLinesWidthPropertyName = "VerticalGridLinesWidth";

        /// <summary>
        /// The property is read-only, so only this class can set it, through the key. It starts as
        /// a transparent brush until UpdateGridLines copies the grid's brush.
        /// </summary>
        private static readonly DependencyPropertyKey VerticalGridLinesBrushPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
                    VerticalGridLinesBrushPropertyName,
                    typeof(Brush),
                    typeof(GridViewCellBase),
                    new PropertyMetadata(Telerik.Windows.Media.Brushes.Transparent));

        public static readonly DependencyProperty VerticalGridLinesBrushProperty = VerticalGridLinesBrushPropertyKey.DependencyProperty;

        /// <summary>
        /// The default width of 1 matters. UpdateVerticalGridLines clears the local value to return
        /// to 1 when vertical lines are visible, and sets 0 when they are hidden.
        /// </summary>
        private static readonly DependencyPropertyKey VerticalGridLinesWidthPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
                     VerticalGridLinesWidthPropertyName,
                     typeof(double),
                     typeof(GridViewCellBase),
                     new PropertyMetadata(1D));

        public static readonly DependencyProperty VerticalGridLinesWidthProperty = VerticalGridLinesWidthPropertyKey.DependencyProperty;

        private GridViewColumn column;

        private PropertyChangedEventHandler propertyChanged;

        private GridViewDataControl parentDataGrid;

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Only exactly two clicks raise CellDoubleClick. Any other click count reaching this
            // override is ignored.
            if (e.ClickCount == 2)
            {
                this.RaiseEvent(new RadRoutedEventArgs(CellDoubleClickEvent, this));
            }
        }

        /// <summary>
        /// Occurs when the cell is double clicked.
        /// </summary>
        public event EventHandler<RadRoutedEventArgs> CellDoubleClick
        {
            add { AddHandler(CellDoubleClickEvent, value); }
            remove { RemoveHandler(CellDoubleClickEvent, value); }
        }

        public GridViewColumn Column
        {
            get
            {
                return this.column;
            }

            internal set
            {
                // A reference comparison stops OnColumnChanged and the notification from running
                // again when the same column is reassigned. Assigning null still goes through and
                // notifies.
                if (this.column != value)
                {
                    var oldValue = this.column;
                    this.column = value;
                    // OnColumnChanged runs before PropertyChanged, so handlers of "Column" see a
                    // cell the row has already cleared.
                    this.OnColumnChanged(oldValue, this.column);
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Column"));
                }
            }
        }

        protected virtual void OnColumnChanged(GridViewColumn oldColumn, GridViewColumn newColumn)
        {
            // Nothing is cleared when the cell has no row yet or when the column is being set to
            // null.
            if (this.ParentRow != null && newColumn != null)
            {
                this.ParentRow.ClearCell(this, newColumn);
            }
        }

        protected GridViewCellBase()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.propertyChanged += value; }
            remove { this.propertyChanged -= value; }
        }

        public GridViewRowItem ParentRow { get; internal set; }

        internal GridViewDataControl ParentDataControl
        {
            get
            {
                if (this.ParentRow != null)
                {
                    // The row's grid is cached on each read. After ParentRow is set to null, the
                    // cell still returns the last grid it reached.
                    this.parentDataGrid = this.ParentRow.GridViewDataControl;
                    return this.ParentRow.GridViewDataControl;
                }

                return this.parentDataGrid;
            }
        }

        public System.Windows.Media.Brush VerticalGridLinesBrush
        {
            get
            {
                return (System.Windows.Media.Brush)this.GetValue(GridViewCellBase.VerticalGridLinesBrushProperty);
            }

            private set
            {
                this.SetValue(GridViewCellBase.VerticalGridLinesBrushPropertyKey, value);
            }
        }

        public double VerticalGridLinesWidth
        {
            get
            {
                return (double)this.GetValue(GridViewCellBase.VerticalGridLinesWidthProperty);
            }

            private set
            {
                this.SetValue(GridViewCellBase.VerticalGridLinesWidthPropertyKey, value);
            }
        }

        /// <summary>
        /// This is null when there is no column or the column is not a GridViewBoundColumnBase.
        /// </summary>
        public GridViewBoundColumnBase DataColumn
        {
            get
            {
                return this.Column as GridViewBoundColumnBase;
            }
        }

        internal System.Windows.Controls.Panel OwnerPanel { get; set; }

        internal void UpdateGridLines()
        {
            // This does nothing when no grid is reachable. Otherwise the brush is copied first and
            // the width is recomputed from the grid's visibility flags.
            if (this.ParentDataControl != null)
            {
                this.VerticalGridLinesBrush = this.ParentDataControl.VerticalGridLinesBrush;
                this.UpdateVerticalGridLines();
            }
        }

        private void UpdateVerticalGridLines()
        {
            // This is a flag test, so it is true for any GridLinesVisibility value that includes
            // the Vertical bit, not only for Vertical alone.
            bool verticalVisible = (this.ParentDataControl.GridLinesVisibility & GridLinesVisibility.Vertical) == GridLinesVisibility.Vertical;

            if (verticalVisible)
            {
                this.ClearValue(GridViewCellBase.VerticalGridLinesWidthPropertyKey);
            }
            else
            {
                this.VerticalGridLinesWidth = 0;
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // Enter and leave both call the same method with transitions on. ChangeVisualState
            // reads IsMouseOver to choose the state, so on leave the cell goes to Normal.
            this.ChangeVisualState(true);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            this.ChangeVisualState(true);
        }

        internal virtual void ChangeVisualState(bool useTransitions)
        {
            if (this.IsMouseOver)
            {
                GridVisualStates.GoToState(this, useTransitions, "MouseOver", "Normal");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "Normal");
            }
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, args);
            }
        }

        internal virtual void UpdateCellValue()
        { 
        }

        internal virtual void NotifyPropertyChanged(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            //// To prevent unnecessary updates ignore events which arrive from anything but the target passed by the updater.
            if (GridViewPropertyUpdater.ShouldUpdateCells(target))
            {
                //// Ignore events from a different grid.
                if (d == this.ParentDataControl)
                {
                    this.OnParentGridPropertyChanged(propertyName);
                }
                else if (d == this.Column)
                {
                    this.OnColumnPropertyChanged(e);
                }
            }
        }

        private void OnColumnPropertyChanged(DependencyPropertyChangedEventArgs args)
        {
            // Width changes are skipped so that resizing a column does not refresh the cell's UI.
            // Content that is not a FrameworkElement is not refreshed either.
            if (this.Column != null && args.Property != GridViewColumn.WidthProperty)
            {
                var cellContent = this.Content as FrameworkElement;

                if (cellContent != null)
                {
                    //// The method that's called bellow can update the UI, so it should be called only for the dependency properties that affect directly the appearance of the cell 
                    this.Column.RefreshCellElement(cellContent, args.Property);
                    // The base UpdateCellValue is empty, so this only has an effect in derived
                    // cells that override it.
                    this.UpdateCellValue();
                }
            }

            // This runs even when there is no column or content. A NewValue that is not a Brush
            // sets Background to null.
            if (args.Property == GridViewColumn.BackgroundProperty)
            {    
                this.Background = args.NewValue as Brush;
            }
        }        

        private void OnParentGridPropertyChanged(string propertyName)
        {
            // Only these two grid properties are handled. The brush case copies only the brush,
            // and the visibility case recomputes only the width.
            switch (propertyName)
            {
                case GridViewCellBase.VerticalGridLinesBrushPropertyName:
                    this.VerticalGridLinesBrush = this.ParentDataControl.VerticalGridLinesBrush;
                    break;
                case "GridLinesVisibility":
                    this.UpdateVerticalGridLines();
                    break;
            }
        }

        internal void SetFocus()
        {
            // The cell is briefly made a tab stop so that Focus can take it, then set back.
            // Afterwards IsTabStop is false whatever its earlier value was.
            this.IsTabStop = true;
            this.Focus();
            this.IsTabStop = false;
        }

        internal bool IsBoundToDynamicObject()
        {
            // The null checks short-circuit, so a missing or unbound column or a null ItemType
            // returns false before IsDynamic is called.
            return this.DataColumn != null && this.DataColumn.ItemType != null && this.DataColumn.ItemType.IsDynamic();
        }

        internal virtual void OnTapDown(Point position, int tapCount)
        {
            // A two-tap gesture raises the same routed event as a mouse double-click. It also
            // raises row activation, with the row passed as both arguments, but only when both the
            // row and the grid are reachable.
            if (tapCount == 2)
            {
                this.RaiseEvent(new RadRoutedEventArgs(CellDoubleClickEvent, this));

                if (this.ParentRow != null && this.ParentDataControl != null)
                {
                    this.ParentDataControl.RaiseRowActivated(this.ParentRow, this.ParentRow);
                }
            }
        }

        /// <summary>
        /// This is an empty hook. The base class does nothing on tap release, and derived cells may
        /// override it.
        /// </summary>
        internal virtual void OnTapUp(Point position)
        { 
        }
    }
}
