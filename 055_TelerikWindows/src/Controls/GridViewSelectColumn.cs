using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Input.Touch;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a column that supports multi-row selection through check boxes
    /// </summary>
    public class GridViewSelectColumn : GridViewColumn
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewSelectColumn" /> class.
        /// </summary>
        public GridViewSelectColumn()
         {
             // The column holds only a check box, so it is fixed in place and auto-sized, at least
             // 25 wide.
             this.IsResizable = false;
             this.IsReorderable = false;
             this.Width = GridViewLength.Auto;
             this.MinWidth = 25;            
        }
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="CheckBoxStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckBoxStyleProperty = DependencyPropertyExtensions.Register("CheckBoxStyle", typeof(Style), typeof(GridViewSelectColumn), new PropertyMetadata(null, OnCheckBoxStylePropertyChanged));

        /// <summary>
        /// Both style callbacks refresh the cells that exist so a style change shows at once.
        /// </summary>
        internal static void OnCheckBoxStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl.FixMemoryLeakOnDataTemplateChanged(d, e);
            GridViewColumn.OnNotifyCellPropertyChanged(d, e);
        }

        /// <summary>
        /// Gets or sets the style that is applied to the <see cref="CheckBox"/> that appears in the rows of the column.
        /// </summary>
        public Style CheckBoxStyle
        {
            get
            {
                return (Style)this.GetValue(CheckBoxStyleProperty);
            }
            set
            {
                this.SetValue(CheckBoxStyleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="HeaderCheckBoxStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderCheckBoxStyleProperty = DependencyPropertyExtensions.Register("HeaderCheckBoxStyle", typeof(Style), typeof(GridViewSelectColumn), new PropertyMetadata(null, OnHeaderCheckBoxStylePropertyChanged));

        internal static void OnHeaderCheckBoxStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl.FixMemoryLeakOnDataTemplateChanged(d, e);
            GridViewColumn.OnNotifyCellPropertyChanged(d, e);
        }

        /// <summary>
        /// Gets or sets the style that is applied to the <see cref="CheckBox"/> that appears in the column header. 
        /// </summary>
        public Style HeaderCheckBoxStyle
        {
            get
            {
                return (Style)this.GetValue(HeaderCheckBoxStyleProperty);
            }
            set
            {
                this.SetValue(HeaderCheckBoxStyleProperty, value);
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Returns a <see cref="Boolean"/> value that indicates whether an item of this column and an item belonging to a row can be edited.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>true when <paramref name="item"/> can be edited; otherwise, false.</returns>
        public override bool CanEdit(object item)
        {
            // Selection changes through the check box binding, never through cell editing, and the
            // column is also kept out of filtering, sorting and grouping.
            return false;
        }

        /// <summary>
        /// Gets the ability of filtering.
        /// </summary>
        public override bool CanFilter()
        {
            return false;
        }

        /// <summary>
        /// Gets the ability of sorting.
        /// </summary>
        /// <returns>Boolean value.</returns>
        public override bool CanSort()
        {
            return false; 
        }

        /// <summary>
        /// Gets the ability of grouping.
        /// </summary>
        public override bool CanGroup()
        {
            return false;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Called when the owner has changed.
        /// </summary>
        /// <param name="oldOwner">The old owner.</param>
        /// <param name="newOwner">The new owner.</param>
        internal override void OnOwnerChanged(GridViewDataControl oldOwner, GridViewDataControl newOwner)
        {
            // Handlers move from the old owner to the new one so the header box never tracks a
            // grid the column has left.
            base.OnOwnerChanged(oldOwner, newOwner);

            if (oldOwner != null)
            {
                oldOwner.SelectionChanged -= this.NewOwner_SelectionChanged;
                oldOwner.Items.CollectionChanged -= this.Items_CollectionChanged;
            }

            if (newOwner != null)
            {
                newOwner.SelectionChanged += this.NewOwner_SelectionChanged;
                newOwner.Items.CollectionChanged += this.Items_CollectionChanged;
            }
        }

        /// <summary>
        /// Adding or removing items can change whether every item is selected, so the header box is
        /// recomputed.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateIsCheckedState(this.GetCheckBoxInHeader());
        }  

        private void NewOwner_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            this.UpdateIsCheckedState(this.GetCheckBoxInHeader());
        }

        private void UpdateIsCheckedState(CheckBox checkBox)
        {
            // Null when there is no header check box, for example in single selection mode or with
            // a custom header.
            if (checkBox == null)
            {
                return;
            }

            checkBox.IsChecked = this.DataControl.GetAreAllItemsSelected();
        }

        /// <summary>
        /// Creates the visual structure that will be displayed when the cell is not in edit mode.
        /// </summary>
        /// <param name="cell">Owner cell</param>
        /// <param name="dataItem">The data context</param>
        /// <returns>visual structure relevent to the column's UIProfile</returns>
        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            if (cell != null)
            {
                // A cell element that is reused keeps its check box and handlers; only the binding
                // is renewed, so a check box never gets a second set of handlers.
                CheckBox cb = cell.Content as CheckBox;

                if (cb == null)
                {
                    cb = new CheckBox();
                    if (cell.ParentDataControl != null)
                    {
                        SetThemeForCheckBox(cb, cell.ParentDataControl);
                    }

                    if (this.CheckBoxStyle != null)
                    {
                        cb.Style = this.CheckBoxStyle;
                    }

                    // Touch hit-testing is off so that touch input goes to the row and not to the
                    // check box.
                    TouchManager.SetIsTouchHitTestVisible(cb, false);
                    cb.GotFocus += this.OnCheckBoxGotFocus;
                    cb.LostFocus += this.OnCheckBoxLostFocus;
                    // Marking this handled stops the grid from scrolling when a check box gets
                    // focus.
                    cb.RequestBringIntoView += (s, e) => e.Handled = true;
                  }

                GridViewRowItem row = cell.ParentRow;
                if (row != null)
                {
                    // The binding is two-way with the row's IsSelected, so a click selects the row
                    // and a selection change ticks the box.
                    cb.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSelected") { Source = row, Mode = BindingMode.TwoWay });
                }

                return cb;
            }
            else
            {
                return base.CreateCellElement(cell, dataItem);
            }
        }

        private void OnCheckBoxGotFocus(object sender, RoutedEventArgs e)
        {
            HandleFocusEvents(sender, "GotFocus");
        }

        private void OnCheckBoxLostFocus(object sender, RoutedEventArgs e)
        {
            HandleFocusEvents(sender, "LostFocus");
        }

        private static void SetThemeForCheckBox(CheckBox checkBox, FrameworkElement parent)
        {
            if (StyleManager.IsEnabled)
            {
                StyleManager.SetThemeFromParent(checkBox, parent);
                // If the box got no theme from its parent, it uses the application theme or the
                // default standard theme.
                if (StyleManager.GetTheme(checkBox) == null && FilterEditorFactory.IsCoreFrameworkElement(checkBox))
                {
                    Theme theme = StyleManager.ApplicationTheme ?? ThemeManager.StandardThemes[ThemeManager.DefaultThemeName];
                    StyleManager.SetTheme(checkBox, theme);
                }
            }
        }

        /// <summary>
        /// Gets or sets the content of the header.
        /// </summary>
        /// <value>The header.</value>
        public override object Header
        {
            get
            {
                // The header box is built lazily and only in multiple or extended selection, once
                // a grid owns the column; an explicit Header always wins.
                if (base.Header == null && this.DataControl != null && this.DataControl.SelectionMode != SelectionMode.Single)
                {
                    CheckBox cb = new CheckBox();
            
                    SetThemeForCheckBox(cb, this.DataControl);
                    if (this.HeaderCheckBoxStyle != null)
                    {
                        cb.Style = this.HeaderCheckBoxStyle;
                    }

                    cb.Click += this.HeaderCheckBox_Click;
                    // Checked resets the box when the grid has no items, so an empty grid never
                    // shows "all selected".
                    cb.Checked += this.HeaderCheckBox_Checked;                    
                    
                    base.Header = cb;
                }

                return base.Header;
            }
            set
            {
                base.Header = value;
            }
        }
        #endregion

        #region Initialization        

        private void HeaderCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox headerCheckBox = (CheckBox)sender;

            if (!this.DataControl.GetIsNotNullAndHasItems())
            {
                headerCheckBox.IsChecked = false;
            }
        }

        private void HeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var headerCheckBox = (CheckBox)sender ;

            if (this.DataControl == null)
            {
                return;
            }

            this.SelectOrDeselectAllItems(headerCheckBox);
        }

        private void SelectOrDeselectAllItems(CheckBox headerCheckBox)
        {
            // A null (indeterminate) state changes neither selection.
            if (headerCheckBox.IsChecked == true)
            {
                this.DataControl.SelectAllItems();
            }
            else if (headerCheckBox.IsChecked == false)
            {
                this.DataControl.UnselectAllItems();
            }
        }

        internal CheckBox GetCheckBoxInHeader()
        {
            return this.Header as CheckBox;
        }
        #endregion
    }
}
