using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Input.Touch;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a column that contains a toggle button that shows/hides row details
    /// </summary>
    public class GridViewToggleRowDetailsColumn : GridViewColumn, IWeakEventListener<GridViewRowDetailsEventArgs>
    {
        #region dependency properties

        /// <summary>
        /// Identifies the <see cref="ToggleButtonStyle" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonStyleProperty = DependencyProperty.Register("ToggleButtonStyle", typeof(Style), typeof(GridViewToggleRowDetailsColumn), new PropertyMetadata(null, GridViewColumn.OnNotifyCellPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ExpandMode" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpandModeProperty = DependencyProperty.Register("ExpandMode", typeof(GridViewToggleRowDetailsColumnExpandMode), typeof(GridViewToggleRowDetailsColumn), new PropertyMetadata(GridViewToggleRowDetailsColumnExpandMode.Multiple));
        #endregion

        /// <summary>
        /// Weak subscription to the owner's RowDetailsVisibilityChanged, replaced whenever the
        /// owner changes.
        /// </summary>
        private WeakEvent.WeakEventToken<GridViewRowDetailsEventArgs> visbilityChangedToken;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewToggleRowDetailsColumn" /> class.
        /// </summary>
        public GridViewToggleRowDetailsColumn()
        {
            this.IsResizable = false;
            this.IsReorderable = false;
            this.Width = GridViewLength.Auto;
            this.MinWidth = 25;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the style that is applied to the toggle button.
        /// </summary>
        public Style ToggleButtonStyle
        {
            get { return (Style)this.GetValue(ToggleButtonStyleProperty); }
            set { this.SetValue(ToggleButtonStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expandable.
        /// </summary>
        public GridViewToggleRowDetailsColumnExpandMode ExpandMode
        {
            get
            {
                return (GridViewToggleRowDetailsColumnExpandMode)this.GetValue(ExpandModeProperty);
            }
            set { this.SetValue(ExpandModeProperty, value); }
        }

        /// <summary>
        /// Weakly held, so the remembered expanded item never keeps a removed data item alive.
        /// </summary>
        private WeakReference lastExpandedDataItemWeakRef;

        private object LastExpandedDataItem
        {
            get
            {
                if (this.lastExpandedDataItemWeakRef != null && this.lastExpandedDataItemWeakRef.IsAlive)
                {
                    return this.lastExpandedDataItemWeakRef.Target;
                }

                return null;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns a <see cref="Boolean"/> value that indicates the capabilities of the column to filter.
        /// </summary>
        /// <returns>
        /// True, if the column can filter; otherwise false.
        /// </returns>
        public override bool CanFilter()
        {
            return false;
        }

        /// <summary>
        /// Returns a <see cref="Boolean"/> value that indicates the capabilities of the column to sort.
        /// </summary>
        /// <returns>
        /// True, if the column can sort; otherwise false
        /// </returns>
        public override bool CanSort()
        {
            return false;
        }

        /// <summary>
        /// Returns a <see cref="Boolean"/> value that indicates the capabilities of the column to group.
        /// </summary>
        /// <returns>
        /// True, if the column can group; otherwise false.
        /// </returns>
        public override bool CanGroup()
        {
            return false;
        }

        /// <summary>
        /// Returns a <see cref="Boolean"/> value that indicates whether an item of this column and an item belonging to a row can be edited.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        /// true when <paramref name="item"/> can be edited; otherwise, false.
        /// </returns>
        public override bool CanEdit(object item)
        {
            return false;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Copy the properties specified in <see cref="P:Telerik.Windows.Controls.GridViewColumn.CopyableProperties" /> from the source <see cref="T:Telerik.Windows.Controls.GridViewColumn" /> instance to the current instance.
        /// </summary>
        /// <param name="source">The source <see cref="T:Telerik.Windows.Controls.GridViewColumn" />.</param>
        public override void CopyPropertiesFrom(GridViewColumn source)
        {
            base.CopyPropertiesFrom(source);

            GridViewToggleRowDetailsColumn toggleColumn = source as GridViewToggleRowDetailsColumn;
            if (toggleColumn != null)
            {
                this.ToggleButtonStyle = toggleColumn.ToggleButtonStyle;
            }
        }

        /// <summary>
        /// Creates the visual structure that will be displayed when the cell is not in edit mode.
        /// </summary>
        /// <param name="cell">Owner cell.</param>
        /// <param name="dataItem">The data context.</param>
        /// <returns>
        /// Visual structure relevent to the column's UIProfile.
        /// </returns>
        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            if (cell != null)
            {
                GridViewToggleButton button = cell.Content as GridViewToggleButton;

                // A button that is reused keeps its style and handlers; a new one is kept out of
                // tab navigation.
                if (button == null)
                {
                    button = new GridViewToggleButton();
                    button.IsTabStop = false;
                    this.ApplyButtonStyle(button);
                    button.GotFocus += this.OnExpandButtonGotFocus;
                    button.LostFocus += this.OnExpandButtonLostFocus;
                    button.RequestBringIntoView += (s, e) => e.Handled = true;
                }

                GridViewRow row = cell.ParentRow as GridViewRow;

                if (row != null)
                {
                    button.SetBinding(ToggleButton.IsCheckedProperty, new Binding("DetailsVisibility") { Source = row, Mode = BindingMode.TwoWay, Converter = new VisibilityToBooleanConverter() });

                    // Starts checked when the grid shows all details and several may be open; in
                    // Single mode it follows only the binding.
                    if (row.GridViewDataControl != null && row.GridViewDataControl.RowDetailsVisibilityMode == GridViewRowDetailsVisibilityMode.Visible && this.ExpandMode == GridViewToggleRowDetailsColumnExpandMode.Multiple)
                    {
                        button.IsChecked = true;
                    }
                }

                TouchManager.SetIsTouchHitTestVisible(button, false);
                return button;
            }
            else
            {
                return base.CreateCellElement(cell, dataItem);
            }
        }

        private void OnExpandButtonLostFocus(object sender, RoutedEventArgs e)
        {
            HandleFocusEvents(sender, "LostFocus");
        }

        private void OnExpandButtonGotFocus(object sender, RoutedEventArgs e)
        {
            HandleFocusEvents(sender, "GotFocus");
        }
        #endregion

        #region Internals

        /// <summary>
        /// Called when the owner has changed.
        /// </summary>
        /// <param name="oldOwner">The old owner.</param>
        /// <param name="newOwner">The new owner.</param>
        internal override void OnOwnerChanged(GridViewDataControl oldOwner, GridViewDataControl newOwner)
        {
            base.OnOwnerChanged(oldOwner, newOwner);

            // The remembered item belongs to the old grid, so it is dropped together with the old
            // subscription.
            lastExpandedDataItemWeakRef = null;

            if (this.visbilityChangedToken != null)
            {
                this.visbilityChangedToken.Unsubscribe();
                this.visbilityChangedToken = null;
            }

            if (newOwner != null)
            {
                this.visbilityChangedToken = WeakEvent.Subscribe<GridViewDataControl, GridViewRowDetailsEventArgs>("RowDetailsVisibilityChanged", newOwner, this);
            }
        }

        /// <summary>
        /// Refreshes the specified dependency property on the element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="dependencyProperty">The dependency property.</param>
        protected internal override void RefreshCellElement(FrameworkElement element, DependencyProperty dependencyProperty)
        {
            GridViewToggleButton button = element as GridViewToggleButton;
            if (button != null && dependencyProperty == ToggleButtonStyleProperty)
            {
                this.ApplyButtonStyle(button);
            }
        }
        #endregion

        void IWeakEventListener<GridViewRowDetailsEventArgs>.ReceiveWeakEvent(object sender, GridViewRowDetailsEventArgs args)
        {
            // Only Single mode acts: opening one row's details closes the ones opened before.
            if (this.ExpandMode == GridViewToggleRowDetailsColumnExpandMode.Multiple)
            {
                return;
            }

            if (args.Visibility != Visibility.Visible || !args.Visibility.HasValue)
            {
                return;
            }

            object dataItem = args.Row.Item;
            if (dataItem == null)
            {
                return;
            }

            // Reopening the same item does nothing; otherwise the previous item is collapsed
            // before this one is remembered.
            if (dataItem != this.LastExpandedDataItem)
            {
                this.CollapseRowDetails(this.LastExpandedDataItem);

                this.lastExpandedDataItemWeakRef = null;
                this.lastExpandedDataItemWeakRef = new WeakReference(dataItem);
            }
        }

        private void CollapseRowDetails(object dataItem)
        {
            if (dataItem != null)
            {
                // A row that is not realized gets the collapsed state through ItemStorage, so it
                // appears once the row is created.
                GridViewRow row = this.DataControl.GetRowForItem(dataItem, false);
                if (row != null)
                {
                    row.DetailsVisibility = Visibility.Collapsed;
                }
                else
                {
                    this.DataControl.ItemStorage.SetValue(dataItem, GridViewRow.DetailsVisibilityProperty, Visibility.Collapsed);
                }
            }
        }

        private void ApplyButtonStyle(GridViewToggleButton button)
        {
            if (this.ToggleButtonStyle != null)
            {
                // An explicit style wins; otherwise the button takes the grid's theme.
                button.Style = this.ToggleButtonStyle;
            }
            else if (this.DataControl != null)
            {
                StyleManager.SetTheme(button, StyleManager.GetTheme(this.DataControl));
            }
        }
    }
}
