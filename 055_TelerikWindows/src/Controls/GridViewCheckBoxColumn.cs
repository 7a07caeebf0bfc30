/*
 * Supplies a grid column whose cells show a check box that ignores hit testing, and whose edit
 * mode swaps in a real CheckBox bound to the column's data member through an edit clone of its
 * binding. Each time a cell element is created, the column records its grid in a weak reference,
 * and whenever a different grid is recorded it subscribes to that grid's KeyDown. Pressing Space
 * on a current cell of this column either toggles the editor directly or sets a flag and starts
 * editing. PrepareCellForEdit then reads that flag, along with mouse clicks and taps, to toggle
 * the value on entry when AutoSelectOnEdit is set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Input.Touch;
using Telerik.Windows.Touch.Behaviors;

namespace Telerik.Windows.Controls
{
    public class GridViewCheckBoxColumn : GridViewBoundColumnBase
    {
        /// <summary>
        /// Holds the grid last seen in CreateCellElement without keeping it alive. It starts with a
        /// null target, so the first non-null grid counts as a change and triggers the KeyDown
        /// subscription.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "It's a weak reference.")]
        private WeakReference ownerGridReference = new WeakReference(null);

        /// <summary>
        /// Set by the Space-key handler just before it calls BeginEdit, so PrepareCellForEdit can
        /// tell that the edit was started from the keyboard; it is reset there only inside the
        /// AutoSelectOnEdit branch.
        /// </summary>
        private bool beginEditWithKeyboard;

        /// <summary>
        /// Copied onto the editor CheckBox when that editor is created, so a change affects only
        /// editors created afterwards; defaults to false.
        /// </summary>
        public bool IsThreeState
        {
            get
            {
                return (bool)this.GetValue(GridViewCheckBoxColumn.IsThreeStateProperty);
            }
            set
            {
                this.SetValue(GridViewCheckBoxColumn.IsThreeStateProperty, value);
            }
        }

        public static readonly DependencyProperty IsThreeStateProperty = DependencyProperty.Register("IsThreeState", typeof(bool), typeof(GridViewCheckBoxColumn), new PropertyMetadata(false));

        /// <summary>
        /// When true, entering edit mode by Space, a mouse button or a tap flips the value at once,
        /// so one action both starts the edit and toggles; defaults to false.
        /// </summary>
        public bool AutoSelectOnEdit
        {
            get
            {
                return (bool)this.GetValue(GridViewCheckBoxColumn.AutoSelectOnEditProperty);
            }
            set
            {
                this.SetValue(GridViewCheckBoxColumn.AutoSelectOnEditProperty, value);
            }
        }

        public static readonly DependencyProperty AutoSelectOnEditProperty = DependencyProperty.Register("AutoSelectOnEdit", typeof(bool), typeof(GridViewCheckBoxColumn), new PropertyMetadata(false));

        public GridViewCheckBoxColumn()
        {
            this.EditTriggers = GridViewEditTriggers.Default;
        }
        
        /// <summary>
        /// Reuses the cell's existing GridViewCheckBox when there is one, so a recycled cell only
        /// gets its value refreshed; a new box gets the theme and has hit testing turned off, so
        /// pointer input goes to the cell.
        /// </summary>
        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            GridViewCheckBox gridViewCheckBox = null;
            if (cell.Content != null)
                gridViewCheckBox = cell.Content as GridViewCheckBox;
            if (gridViewCheckBox == null)
            {
                gridViewCheckBox = new GridViewCheckBox();
                if (cell.ParentDataControl != null)
                    GridViewBoundColumnBase.SetTheme(gridViewCheckBox, cell);
                gridViewCheckBox.IsHitTestVisible = false;
            }
            if (this.DataMemberBinding != null)
            {
                // With binding, IsChecked follows the data member; otherwise the value is read
                // once, and the as-cast turns anything that is not a bool into null.
                if (this.ShouldUseBinding)
                    this.SetBindingIfNeeded(gridViewCheckBox, GridViewCheckBox.IsCheckedProperty);
                else
                    gridViewCheckBox.IsChecked = this.GetCellContent(dataItem) as bool?;
            }
            TouchManager.SetIsTouchHitTestVisible(gridViewCheckBox, false);
            // Runs on every call, but the setter resubscribes to KeyDown only when this grid
            // differs from the one already held.
            this.OwnerGridReference = this.DataControl;
            return ((FrameworkElement)gridViewCheckBox).RemoveErrorTemplate();
        }

        /// <summary>
        /// Builds a fresh CheckBox on every call; the IsChecked binding and BindingTarget are set
        /// only when the data member binding has a non-null path.
        /// </summary>
        public override FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.IsThreeState = this.IsThreeState;
            GridViewDataColumn.ApplyCheckBoxMargin(checkBox, this);
            TouchInteraction.SetBehavior((DependencyObject)checkBox, (TouchInputBehavior)new CheckBoxTouchInputBehavior());
            if (this.DataMemberBinding != null && this.DataMemberBinding.Path != null && this.DataMemberBinding.Path.Path != null)
            {
                GridViewCheckBoxColumn.ConfigureCheckBox(checkBox, this, true);
                this.BindingTarget = ToggleButton.IsCheckedProperty;
            }
            if (cell.ParentDataControl != null)
            {
                // An explicit EditorStyle takes precedence over the theme; neither is applied when
                // the cell has no parent grid.
                if (this.EditorStyle != null)
                    checkBox.Style = this.EditorStyle;
                else
                    GridViewBoundColumnBase.SetTheme(checkBox, cell);
            }
            return checkBox;
        }

        /// <summary>
        /// Runs the base preparation first and returns its result unchanged; this override only
        /// changes the editor's IsChecked.
        /// </summary>
        protected internal override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            object prepareCellForEdit = base.PrepareCellForEdit(editingElement, editingEventArgs);

            CheckBox checkBox = editingElement as CheckBox;
            if (checkBox != null)
            {
                // Only keyboard, mouse-button and tap entries toggle; other ways of starting an
                // edit leave the bound value as it is.
                if (this.beginEditWithKeyboard || editingEventArgs is MouseButtonEventArgs || this.DataControl.IsTapInside)
                {
                    if (this.AutoSelectOnEdit)
                    {
                        // Worked values: true becomes false, false becomes true, and null
                        // (indeterminate) becomes false rather than true.
                        checkBox.IsChecked = checkBox.IsChecked.HasValue ? new bool?(!checkBox.IsChecked.Value) : new bool?(false);
                        this.beginEditWithKeyboard = false;
                    }
                }
            }

            return prepareCellForEdit;
        }

        /// <summary>
        /// Binds IsChecked through a clone of the column's data member binding that uses the
        /// column's effective validation mode; isEditable selects the edit clone in
        /// CreateValueBinding.
        /// </summary>
        private static void ConfigureCheckBox(CheckBox checkBox, GridViewBoundColumnBase dataColumn, bool isEditable)
        {
            checkBox.IsTabStop = false;
            Binding valueBinding = GridViewCheckBoxColumn.CreateValueBinding(dataColumn.DataMemberBinding, dataColumn.GetEffectiveValidationMode(), isEditable);

            checkBox.SetBinding(ToggleButton.IsCheckedProperty, valueBinding);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private GridViewDataControl OwnerGridReference
        {
            get
            {
                return (GridViewDataControl)this.ownerGridReference.Target;
            }
            // Null is ignored, so a missing grid never replaces the one held.
            set
            {
                if (value != null && this.ownerGridReference.Target != value)
                {
                    this.ownerGridReference = new WeakReference(value);
                    this.HookupToKeyDownEvent();
                }
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "Need generic statement.")]
        private void HookupToKeyDownEvent()
        {
            GridViewDataControl ownerGrid = this.ownerGridReference.Target as GridViewDataControl;
            if (ownerGrid != null)
            {
                // Removing the handler before adding it keeps it attached only once, even when
                // this runs again for the same grid.
                ownerGrid.KeyDown -= new KeyEventHandler(this.OwnerGrid_KeyDown);
                ownerGrid.KeyDown += new KeyEventHandler(this.OwnerGrid_KeyDown);
            }
        }

        private void OwnerGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // Reacts only to Space raised by a GridViewCell while the grid's current cell belongs
            // to this column; all other keys pass through unhandled.
            if (e.Key != Key.Space || this.OwnerGridReference.CurrentCell == null || this.OwnerGridReference.CurrentCell.Column != this || !(e.OriginalSource is GridViewCell))
                return;
            GridViewCell cell = e.OriginalSource as GridViewCell;
            // In edit mode, Space toggles the editor directly using the same null-to-false rule;
            // otherwise it flags a keyboard start and begins editing, leaving the toggle to
            // PrepareCellForEdit.
            if (cell.IsInEditMode)
            {
                CheckBox checkBox = cell.ChildrenOfType<CheckBox>().FirstOrDefault();
                if (checkBox != null)
                    checkBox.IsChecked = checkBox.IsChecked.HasValue ? new bool?(!checkBox.IsChecked.Value) : new bool?(false);
            }
            else
            {
                this.beginEditWithKeyboard = true;
                cell.BeginEdit();
            }
            // Marked handled on both paths.
            e.Handled = true;
        }

        private static Binding CreateValueBinding(Binding dataMemberBinding, GridViewValidationMode effectiveValidationMode, bool isEditable)
        {
            Binding binding = null;
            if (isEditable)
                binding = dataMemberBinding.CloneBindingForEdit(effectiveValidationMode);
            else
                binding = dataMemberBinding.CloneBinding(effectiveValidationMode);
            return binding;
        }
    }
}
