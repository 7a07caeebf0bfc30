/*
 * Implements a grid cell that keeps its selection, current, edit and validity state in dependency
 * properties, derives its visual states from them and passes mouse, touch and text input to the
 * owning grid. SetCellElement builds display content through the column, while ToggleEditor
 * follows IsInEditMode: ShowEditor swaps Content for a lazily created editor presenter and
 * HideEditor restores the display element. UpdateIsValidState gathers binding errors from logical
 * descendants and marks either the cell or the editor presenter invalid. Focus-loss handling
 * commits edits or forwards them to the grid, and TryConvertValueFromEditor converts the edited
 * value when editing ends.
 */
namespace Telerik.Windows.Controls.GridView
{
    #region using directives
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using Telerik.Windows.Automation.Peers;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView.Commands;
    using Telerik.Windows.Data;
    using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;
    #endregion

    /// <summary>
    /// Represents a cell element in GridView
    /// </summary>
    [TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
    [TemplateVisualState(Name = "CellInvalid", GroupName = "ValueStates")]
    [TemplateVisualState(Name = "Current", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Edited", GroupName = "EditingStates")]
    [TemplateVisualState(Name = "Display", GroupName = "EditingStates")]
    [TemplateVisualState(Name = "CellValid", GroupName = "ValueStates")]
    [TemplateVisualState(Name = "CellInvalidUnfocused", GroupName = "ValueStates")]
    [TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
    [TemplatePart(Name = "PART_EditorPresenter", Type = typeof(ContentPresenter))]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class GridViewCell : GridViewCellBase
    {
        /// <summary>
        /// Identifies the
        /// <xref:Telerik.Windows.Controls.GridView.GridViewCell.IsSelected> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(GridViewCell), new FrameworkPropertyMetadata(false, OnIsSelectedChanged));

        /// <summary>
        /// Identifies the Selected routed event.
        /// </summary>
        public static readonly RoutedEvent SelectedEvent = EventManager.RegisterRoutedEvent("Selected", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(GridViewCell));

        /// <summary>
        /// Identifies the Unselected routed event.
        /// </summary>
        public static readonly RoutedEvent UnselectedEvent = EventManager.RegisterRoutedEvent("Unselected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GridViewCell));

        /// <summary>
        /// Set while SyncIsSelected writes IsSelected, so OnIsSelectedChanged refreshes visuals but
        /// raises neither Selected nor Unselected for changes pushed from the owner.
        /// </summary>
        private bool updatingIsSelected;
        /// <summary>
        /// Set while SyncIsCurrent writes IsCurrentProperty, so IsCurrentChanged only refreshes
        /// visual state and skips UpdateOnIsCurrentChanged, which would otherwise write back to the
        /// grid's CurrentCellInfo or leave edit mode.
        /// </summary>
        private bool updatingIsCurrent;

        /// <summary>
        /// Gets or sets a value that indicates whether the <see cref="T:Telerik.Windows.Controls.GridView.GridViewCell" /> instance is selected
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return (bool)this.GetValue(GridViewCell.IsSelectedProperty);
            }
            set
            {
                this.SetValue(GridViewCell.IsSelectedProperty, value);
            }
        }

        /// <summary>
        /// Occurs when the <see cref="P:Telerik.Windows.Controls.GridView.GridViewCell.IsSelected" /> property is changed to
        /// <see langword="true" /> and the current cell is successfully updated with the new selection
        /// </summary>
        public event RoutedEventHandler Selected
        {
            add
            {
                this.AddHandler(GridViewCell.SelectedEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewCell.SelectedEvent, value);
            }
        }

        /// <summary>
        /// Occurs when the <see cref="P:Telerik.Windows.Controls.GridView.GridViewCell.IsSelected" /> property is changed to
        /// <see langword="false" /> and the selection is successfully removed
        /// </summary>
        public event RoutedEventHandler Unselected
        {
            add
            {
                this.AddHandler(GridViewCell.UnselectedEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewCell.UnselectedEvent, value);
            }
        }

        /// <summary>
        /// Applies a selection value from the owner without raising Selected or Unselected; the
        /// flag can be cleared right after SetValue because the property-changed callback runs
        /// synchronously inside it.
        /// </summary>
        internal void SyncIsSelected(bool isSelected)
        {
            this.updatingIsSelected = true;
            this.IsSelected = isSelected;
            this.updatingIsSelected = false;
        }

        /// <summary>
        /// The equality check skips SetValue when nothing changes, and the flag keeps
        /// IsCurrentChanged from calling UpdateOnIsCurrentChanged for this owner-driven write.
        /// </summary>
        internal void SyncIsCurrent(bool isCurrent)
        {
            this.updatingIsCurrent = true;
            if (this.IsCurrent != isCurrent)
            {
                this.SetValue(GridViewCell.IsCurrentProperty, isCurrent);
            }

            this.updatingIsCurrent = false;
        }

        /// <summary>
        /// Raises the <see cref="E:Telerik.Windows.Controls.GridView.GridViewCell.Selected"/> event.
        /// </summary>
        protected virtual void OnSelected(RadRoutedEventArgs e)
        {
            // Overridable hook; an override that does not call the base method suppresses the
            // Selected event, since raising it is the only work done here.
            this.RaiseEvent(e);
        }

        /// <summary>
        /// Raises the <see cref="E:Telerik.Windows.Controls.GridView.GridViewCell.Unselected"/> event.
        /// </summary>
        protected virtual void OnUnselected(RadRoutedEventArgs e)
        {
            // Overridable hook; an override that does not call the base method suppresses the
            // Unselected event.
            this.RaiseEvent(e);
        }

        /// <summary>
        /// Visual state is refreshed on every change, including synced ones; the routed events fire
        /// only for changes not made through SyncIsSelected.
        /// </summary>
        private static void OnIsSelectedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            GridViewCell cell = (GridViewCell)sender;
            bool newValue = (bool)e.NewValue;

            cell.ChangeVisualState(true);

            if (cell.updatingIsSelected)
            {
                return;
            }

            cell.RaiseSelectionChangedEvent(newValue);
        }

        /// <summary>
        /// True raises Selected through OnSelected and false raises Unselected through
        /// OnUnselected, so overrides of either method can intercept the matching event.
        /// </summary>
        private void RaiseSelectionChangedEvent(bool isSelected)
        {
            if (isSelected)
            {
                this.OnSelected(new RadRoutedEventArgs(GridViewCell.SelectedEvent, this));
            }
            else
            {
                this.OnUnselected(new RadRoutedEventArgs(GridViewCell.UnselectedEvent, this));
            }
        }

        #region ParentRowValid

        /// <summary>
        /// Read-only key: only the internal ParentRowValid setter can write the value, and a false
        /// value with DisplayVisualCues on selects the CellInvalidUnfocused state in
        /// ChangeVisualState.
        /// </summary>
        private static readonly DependencyPropertyKey ParentRowValidPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "ParentRowValid",
            typeof(bool),
            typeof(GridViewCell),
            new PropertyMetadata(false, OnParentRowValidChanged));

        /// <summary>
        /// Identifies the <see cref="ParentRowValidProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ParentRowValidProperty = GridViewCell.ParentRowValidPropertyKey.DependencyProperty;


        /// <summary>
        /// Gets a value that indicates whether the <see cref="P:Telerik.Windows.Controls.GridView.GridViewCell.ParentRow" /> of this cell is valid.
        /// </summary>
        public bool ParentRowValid
        {
            get { return (bool)this.GetValue(ParentRowValidProperty); }
            internal set { this.SetValue(GridViewCell.ParentRowValidPropertyKey, value); }
        }

        private static void OnParentRowValidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The as-cast means a non-cell owner is ignored instead of throwing.
            GridViewCell cell = d as GridViewCell;
            if (cell != null)
            {
                cell.ChangeVisualState(true);
            }
        }

        #endregion

        #region DisplayVisualCues

        /// <summary>
        /// Written through this key by UpdateDisplayOfVisualCues; the value gates the Selected,
        /// MouseOver and CellInvalidUnfocused states in ChangeVisualState.
        /// </summary>
        private static readonly DependencyPropertyKey DisplayVisualCuesPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "DisplayVisualCues",
            typeof(bool),
            typeof(GridViewCell),
            new PropertyMetadata(false, OnDisplayVisualCuesChanged));

        /// <summary>
        /// Identifies the <xref:Telerik.Windows.Controls.GridView.GridViewCell.DisplayVisualCuesProperty> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayVisualCuesProperty = GridViewCell.DisplayVisualCuesPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets a value that indicates whether the cell instance should display its visual cues.
        /// </summary>
        public bool DisplayVisualCues
        {
            get { return (bool)this.GetValue(DisplayVisualCuesProperty); }
            internal set { this.SetValue(GridViewCell.DisplayVisualCuesPropertyKey, value); }
        }

        private static void OnDisplayVisualCuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewCell cell = d as GridViewCell;
            if (cell != null)
            {
                cell.ChangeVisualState(true);
            }
        }

        #endregion

        #region Value

        /// <summary>
        /// Identifies the
        /// <see cref="P:Telerik.Windows.Controls.GridView.GridViewCell.Value" />
        /// dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(GridViewCell), new PropertyMetadata(null));

        /// <summary>
        /// Receives the column's DisplayBinding in OnColumnChanged. Its value is not read anywhere
        /// here; the binding only serves to call OnValueChangedListenerPropertyChanged whenever the
        /// bound source value changes.
        /// </summary>
        private static readonly DependencyProperty ValueChangedListenerProperty = DependencyProperty.Register("ValueChangedListener", typeof(object), typeof(GridViewCell), new PropertyMetadata(OnValueChangedListenerPropertyChanged));

        /// <summary>
        /// Re-prepares the cell through its row when the bound display value changes. Nothing
        /// happens without a parent grid, without a GridViewRow parent, or while the chosen
        /// virtualizing panel is inside its measure pass, so no preparation runs during layout.
        /// </summary>
        private static void OnValueChangedListenerPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            GridViewCell cell = (GridViewCell)dependencyObject;
            if (cell.ParentDataControl != null)
            {
                // Flat group render mode always uses the grid's VirtualizingPanel; in any other
                // mode the nearest GridViewVirtualizingPanel ancestor is used while grouping, and
                // the grid's panel otherwise.
                GridViewVirtualizingPanel panel = cell.ParentDataControl.GroupRenderMode == GroupRenderMode.Flat ? cell.ParentDataControl.VirtualizingPanel : (cell.ParentDataControl.IsGrouping ? cell.ParentOfType<GridViewVirtualizingPanel>() : cell.ParentDataControl.VirtualizingPanel);
                if (panel != null && !panel.IsInMeasure)
                {
                    GridViewRow row = cell.ParentRow as GridViewRow;
                    if (row != null)
                    {
                        row.PrepareCell(cell, cell.DataColumn);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the cell instance.
        /// </summary>
        public object Value
        {
            get { return this.GetValue(GridViewCell.ValueProperty); }
            set { this.SetValue(GridViewCell.ValueProperty, value); }
        }

        #endregion

        #region IsInEditMode

        /// <summary>
        /// Identifies the
        /// <see cref="P:Telerik.Windows.Controls.GridView.GridViewCell.IsInEditMode" />
        /// dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty = DependencyPropertyExtensions.Register("IsInEditMode", typeof(bool), typeof(GridViewCell), new PropertyMetadata(false, IsInEditModeChanged));

        /// <summary>
        /// Gets or sets a value that indicates whether the cell instance 
        /// is in edit mode.
        /// </summary>
        public bool IsInEditMode
        {
            get
            {
                return (bool)this.GetValue(GridViewCell.IsInEditModeProperty);
            }
            set
            {
                this.SetValue(GridViewCell.IsInEditModeProperty, value);
            }
        }

        /// <summary>
        /// Each change, whether entering or leaving edit mode, is reported to the parent grid; a
        /// cell without a parent grid only stores the value.
        /// </summary>
        private static void IsInEditModeChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            GridViewCell cell = (GridViewCell)target;
            if (cell.ParentDataControl != null)
            {
                cell.ParentDataControl.OnCellEditModeChanged(cell, (bool)e.NewValue);
            }
        }

        #endregion

        #region IsCurrent

        /// <summary>
        /// Identifies the
        /// <see cref="P:Telerik.Windows.Controls.GridView.GridViewCell.IsCurrent" />
        /// dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register("IsCurrent", typeof(bool), typeof(GridViewCell), new PropertyMetadata(false, IsCurrentChanged));

        /// <summary>
        /// Visual state is always refreshed without transitions; for synced changes that is all,
        /// otherwise UpdateOnIsCurrentChanged first pushes the change to the grid or ends editing.
        /// </summary>
        private static void IsCurrentChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            bool isCurrent = (bool)e.NewValue;
            GridViewCell cell = (GridViewCell)dependencyObject;

            if (cell.updatingIsCurrent)
            {
                cell.ChangeVisualState(false);
                return;
            }

            cell.UpdateOnIsCurrentChanged(isCurrent);
            cell.ChangeVisualState(false);
        }        
       
        /// <summary>
        /// Gets or sets a value that indicates whether this instance is the current cell.
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                return (bool)this.GetValue(GridViewCell.IsCurrentProperty);
            }
            set
            {
                this.SetValue(GridViewCell.IsCurrentProperty, value);
            }
        }

        /// <summary>
        /// When the cell becomes current while the grid's CurrentCell is a different cell and a
        /// parent row exists, the grid's CurrentCellInfo is replaced by info built from this cell.
        /// When the cell stops being current, edit mode is turned off, and IsInEditModeChanged then
        /// notifies the grid.
        /// </summary>
        private void UpdateOnIsCurrentChanged(bool newValue)
        {
            if (newValue)
            {
                if (this.ParentDataControl != null)
                {
                    GridViewCell currentCell = this.ParentDataControl.CurrentCell;
                    if (!object.Equals(this, currentCell) && this.ParentRow != null)
                    {
                        this.ParentDataControl.CurrentCellInfo = new GridViewCellInfo(this);
                    }
                }
            }
            else
            {
                this.IsInEditMode = false;
            }
        }

        #endregion

        #region IsValid

        /// <summary>
        /// Identifies the
        /// <see cref="P:Telerik.Windows.Controls.GridView.GridViewCell.IsValid" />
        /// dependency property.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(bool), typeof(GridViewCell), new PropertyMetadata(true, IsValidChanged));

        /// <summary>
        /// Validity only drives visuals here; the value itself is written by the constructor and
        /// UpdateIsValidState.
        /// </summary>
        private static void IsValidChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            GridViewCell cell = (GridViewCell)dependencyObject;
            cell.ChangeVisualState(true);
        }

        /// <summary>
        /// Gets a value indicating whether the cell is valid.
        /// </summary>
        public bool IsValid
        {
            get { return (bool)this.GetValue(GridViewCell.IsValidProperty); }
            internal set { this.SetValue(GridViewCell.IsValidProperty, value); }
        }

        #endregion

        #region Errors

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridViewCell.Errors"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ErrorsProperty = DependencyProperty.Register("Errors", typeof(IEnumerable), typeof(GridViewCell), new PropertyMetadata(null));

        /// <summary>
        /// Gets the errors collection.
        /// </summary>
        public IEnumerable Errors
        {
            get
            {
                return (IEnumerable)this.GetValue(ErrorsProperty);
            }
            internal set
            {
                this.SetValue(ErrorsProperty, value);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Created on the first read of EditorPresenter and dropped by ResetEditor, so each edit
        /// session after a reset gets a new presenter.
        /// </summary>
        private GridViewEditorPresenter editorPresenter;

        /// <summary>
        /// The getter never returns null: the first read builds a collapsed presenter, gives it
        /// this cell's theme and binds its DataContext to the parent row's item, so ParentRow must
        /// be set at that moment.
        /// </summary>
        internal GridViewEditorPresenter EditorPresenter
        {
            get
            {
                if (this.editorPresenter == null)
                {
                    this.editorPresenter = new GridViewEditorPresenter();
                    GridViewBoundColumnBase.SetTheme(this.editorPresenter, this);
                    this.editorPresenter.Visibility = Visibility.Collapsed;
                    // The binding source is the row item as it is at creation time; a later change
                    // of the row's item is not picked up until ResetEditor clears the presenter
                    // and it is recreated.
                    this.editorPresenter.SetBinding(DataContextProperty, new Binding { Source = this.ParentRow.Item });
                }

                return this.editorPresenter;
            }
            set
            {
                this.editorPresenter = value;
            }
        }

        internal bool ValidationPassed
        {
            get;
            set;
        }

        /// <summary>
        /// RaiseCellEditEndedEvent reports this as the old value in the CellEditEnded arguments;
        /// this class only reads it.
        /// </summary>
        internal object OldValue { get; set; }

        internal bool CellValueIsChanged { get; set; }

        #endregion

        #region HasValidationErrors

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridViewCell.HasValidationErrors" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty HasValidationErrorsProperty = DependencyProperty.Register(
            "HasValidationErrors", typeof(bool), typeof(GridViewCell), new PropertyMetadata(false));

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewCell"/> class.
        /// </summary>
        public GridViewCell()
        {
            // Enable changes refresh visual state, the cell starts valid and stays out of the tab
            // order, and the empty error template removes the default validation adornment so
            // errors show only through the cell's own states.
            this.IsEnabledChanged += this.GridViewCell_IsEnabledChanged;
            this.IsValid = true;
            this.IsTabStop = false;
            Validation.SetErrorTemplate(this, new ControlTemplate());
            // handledEventsToo is true, so Validation.Error events from descendant editors reach
            // OnValidationError even after another handler marked them handled.
            this.AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(this.OnValidationError), true);
        }

        /// <summary>
        /// An error added or removed anywhere below the cell re-runs the full validity check rather
        /// than using the single error in the event arguments.
        /// </summary>
        private void OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            this.UpdateIsValidState();
        }

        /// <summary>
        /// Handles the TextInput event.
        /// When TextInput is fired send the key to the column so it can 
        /// use it as a trigger to put the cell into edit mode and
        /// use the text in any fashion it wants to.
        /// When the column is done it's work its time to mark the event as handled.
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            // A data column always gets the typed text; a non-data column gets it only when it
            // defines a CellEditTemplate.
            if (this.DataColumn != null)
            {
                SendInputToColumn(this.DataColumn, e);
            }
            else if (this.Column != null && this.Column.CellEditTemplate != null)
            {
                SendInputToColumn(this.Column, e);
            }
        }

        /// <summary>
        /// Text is forwarded only when the column's effective edit triggers include TextInput and
        /// the args are text composition args; once the column's OnInput has run, the event is
        /// marked handled so it stops bubbling.
        /// </summary>
        internal static void SendInputToColumn(GridViewColumn column, RoutedEventArgs e)
        {
            var args = e as TextCompositionEventArgs;
            if (column != null && GridViewEditTriggerExtensions.IsGridViewEditTriggerSet(column.GetEffectiveEditTriggers(), GridViewEditTriggers.TextInput) && args != null)
            {
                //If the user has a Backspace or Delete key pressed we shouldn't trigger the editing mode.
                if (args.Text.Any(c => char.IsControl(c)))
                {
                    return;
                }

                // For example, typing the letter a reaches OnInput and is handled, while a
                // backspace character returns above with the event left unhandled.
                column.OnInput(e);
                args.Handled = true;
            }
        }

        /// <summary>
        /// Called when ApplyTemplate is called.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Visual states are applied again once the template's parts exist.
            this.ChangeVisualState(true);
        }

        private void GridViewCell_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.ChangeVisualState(false);
        }

        /// <summary>
        /// Raises the MouseLeftButtonDown event.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // The grid sees the press first; only if it leaves the event unhandled does the cell
            // take focus and mark the event handled. Without a grid the cell just focuses itself
            // when the event is still unhandled.
            GridViewDataControl grid = this.ParentDataControl;
            if (grid != null)
            {
                grid.OnCellMouseDown(this, e);
                if (!e.Handled)
                {
                    this.SetFocus();
                    e.Handled = true;
                }

                // Selection on press runs when this cell is already current or the current cell is
                // valid. For example, with an invalid current cell A, a press on cell B skips
                // HandleMouseDownSelection, while a press on A itself still selects.
                bool shouldHandleMouseDownSelection = false;
                if (object.Equals(this, grid.CurrentCell))
                {
                    shouldHandleMouseDownSelection = true;
                }
                else if (grid.CurrentCell != null && grid.CurrentCell.IsValid)
                {
                    shouldHandleMouseDownSelection = true;
                }

                if (shouldHandleMouseDownSelection)
                {
                    grid.HandleMouseDownSelection(this, true, e.GetPosition(grid));
                }
            }
            else if (!e.Handled)
            {
                this.SetFocus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Touch counterpart of the mouse press: the grid gets the tap count, and the cell always
        /// takes focus, unlike the mouse path, which focuses only when the grid left the event
        /// unhandled; the same current-cell validity rule gates selection.
        /// </summary>
        internal override void OnTapDown(Point position, int tapCount)
        {
            base.OnTapDown(position, tapCount);

            var grid = this.ParentDataControl;
            if (grid != null)
            {
                grid.OnTapDown(this, position,tapCount);

                this.SetFocus();

                bool shouldHandleMouseDownSelection = false;
                if (object.Equals(this, grid.CurrentCell))
                {
                    shouldHandleMouseDownSelection = true;
                }
                else if (grid.CurrentCell != null && grid.CurrentCell.IsValid)
                {
                    shouldHandleMouseDownSelection = true;
                }

                if (shouldHandleMouseDownSelection)
                {
                    grid.HandleMouseDownSelection(this, true, position);
                }
            }
            else
            {
                this.SetFocus();
            }
        }

        /// <summary>
        /// Called when the cell is clicked with the left mouse button.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Release selection is skipped while editing, so a click inside the editor leaves
            // selection alone; the event is marked handled whether or not a grid exists.
            if (this.ParentDataControl != null && !this.IsInEditMode)
            {
                this.ParentDataControl.HandleMouseUpSelection(this);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Touch release follows the same rule as the mouse release: no selection change while
        /// editing.
        /// </summary>
        internal override void OnTapUp(Point position)
        {
            if (this.ParentDataControl != null && !this.IsInEditMode)
            {
                this.ParentDataControl.HandleMouseUpSelection(this);
            }
        }

        /// <summary>
        /// Refreshes display content for the row's item, then re-reads Value and validity; it does
        /// nothing while the grid's items are loading. Without an element as Content, a visual tree
        /// is built from the column only when no content template or selector exists; otherwise
        /// Content becomes the item for the template to render. With an element as Content, the
        /// column's cached value is cleared and the element recreated.
        /// </summary>
        internal void SetCellElement()
        {
            if (this.ParentRow != null && this.ParentRow.GridViewDataControl != null && this.ParentRow.GridViewDataControl.Items.IsLoading)
            {
                return;
            }

            object dataContext = null;
            if (this.ParentRow != null)
            {
                dataContext = this.ParentRow.Item;
            }
           
            FrameworkElement elem = this.Content as FrameworkElement;
            if (elem == null)
            {
                if (this.NeedsVisualTree && this.DataColumn != null)
                {
                    this.DataColumn.ClearCachedValue();
                }

                this.BuildVisualTree();
                if (!this.NeedsVisualTree)
                {
                    this.Content = dataContext;
                }
            }
            else
            {
                if (this.DataColumn != null)
                {
                    this.DataColumn.ClearCachedValue();
                }

                // CreateCellElement returns early in edit mode, so the editor presenter held in
                // Content survives this call.
                this.CreateCellElement(this.Column, dataContext);
            }

            this.UpdateValue();
        }

        /// <summary>
        /// Builds only when no template drives the content, and reads ParentRow.Item directly, so a
        /// parent row is required whenever a column is set.
        /// </summary>
        internal void BuildVisualTree()
        {
            if (this.NeedsVisualTree)
            {
                GridViewColumn column = this.Column;
                if (column != null)
                {
                    object dataContext = this.ParentRow.Item;
                    this.CreateCellElement(column, dataContext);
                }
            }
        }

        /// <summary>
        /// Edit mode blocks the replacement so the editor presenter shown as Content is not
        /// overwritten by a display element.
        /// </summary>
        private void CreateCellElement(GridViewColumn column, object dataItem)
        {
            if (!this.IsInEditMode && column != null)
            {
                this.Content = column.CreateCellElement(this, dataItem);
            }
        }

        /// <summary>
        /// True when neither ContentTemplate nor ContentTemplateSelector is set, meaning the column
        /// has to create the display element itself.
        /// </summary>
        private bool NeedsVisualTree
        {
            get
            {
                return this.ContentTemplate == null && this.ContentTemplateSelector == null;
            }
        }

        /// <summary>
        /// Skipped while editing or without a data column. Element content is rebuilt through
        /// SetCellElement; simple content is refreshed by assigning Value, and only when Value has
        /// no binding, since a bound Value follows its source.
        /// </summary>
        internal override void UpdateCellValue()
        {
            if (this.IsInEditMode || this.DataColumn == null)
            {
                return;
            }

            object newContent = this.DataColumn.GetCellContent(this.ParentRow.Item);

            BindingExpression bindingExpression = this.GetBindingExpression(GridViewCell.ValueProperty);
            if (this.Content is FrameworkElement)
            {
                this.SetCellElement();
            }
            else if (bindingExpression == null)
            {
                // The comparison is by reference, so an equal value boxed into a distinct object
                // still causes a write.
                if (newContent != this.Value)
                {
                    this.Value = newContent;
                }

                //// no need to update the whole visual tree for simple values
            }

            this.UpdateIsValidState();
        }


        /// <summary>
        /// Runs only when the row item's type and the items' element type are assignable in either
        /// direction. A cell without a data column is forced valid; otherwise validation continues
        /// only if the column's effective validation mode includes InViewMode, then sets
        /// HasValidationErrors and Errors from the collected errors.
        /// </summary>
        internal void UpdateIsValidState()
        {
            if (this.ParentRow != null && this.ParentDataControl != null && 
                this.ParentRow.Item != null && this.ParentDataControl.Items.ElementType != null)
            {
                if (this.ParentRow.Item.GetType().IsAssignableFrom(this.ParentDataControl.Items.ElementType)
                    || this.ParentDataControl.Items.ElementType.IsAssignableFrom(this.ParentRow.Item.GetType()))
                {
                    if (this.DataColumn == null)
                    {
                        this.SetValue(GridViewCell.IsValidProperty, true);
                        return;
                    }

                    if (!this.DataColumn.GetEffectiveValidationMode().IsGridViewValidationModeSet(GridViewValidationMode.InViewMode))
                    {
                        return;
                    }

                    IEnumerable dataErrors = this.GetDataErrors();
                    bool isInvalid = dataErrors != null && dataErrors.Count() > 0;

                    if (isInvalid)
                    {
                        this.HasValidationErrors = true;
                        this.Errors = dataErrors;
                    }
                    else
                    {
                        this.HasValidationErrors = false;
                        this.Errors = null;
                    }

                    // When invalid in edit mode, the editor presenter is marked invalid instead of
                    // the cell, and only if the column does not use binding; the messages are
                    // joined by new lines, so two errors give a two-line ErrorMessage. Outside
                    // edit mode IsValid becomes false.
                    if (isInvalid)
                    {
                        if (this.IsInEditMode)
                        {
                            bool shouldUseValidationForEditMode = true;

                            if (this.DataColumn != null && this.DataColumn.ShouldUseBinding)
                            {
                                shouldUseValidationForEditMode = false;
                            }

                            if (shouldUseValidationForEditMode)
                            {
                                this.EditorPresenter.SetValue(GridViewEditorPresenter.IsContentValidProperty, false);

                                //// dataErrors is not null because this method is called when validation fails
                                this.EditorPresenter.ErrorMessage = string.Join(Environment.NewLine, dataErrors.Cast<object>().Select(e => e.ToString()).ToArray());
                            }
                        }
                        else
                        {
                            this.SetValue(GridViewCell.IsValidProperty, false);
                        }
                    }
                    else
                    {
                        // Clearing happens only when IsValid is currently false: in edit mode the
                        // presenter is set valid with no message, otherwise IsValid returns to
                        // true.
                        if (!this.IsValid)
                        {
                            if (this.IsInEditMode)
                            {
                                this.EditorPresenter.SetValue(GridViewEditorPresenter.IsContentValidProperty, true);
                                this.EditorPresenter.ErrorMessage = null;
                            }
                            else
                            {
                                this.SetValue(GridViewCell.IsValidProperty, true);
                            }
                        }
                    }

                    // The row recalculates its invalid-cells flag only when it is a GridViewRow
                    // that is not in edit mode.
                    GridViewRow row = this.ParentRow as GridViewRow;
                    if (row != null && !row.IsInEditMode)
                    {
                        row.UpdateHasInvalidCells();
                    }                    
                }
            }
        }

        /// <summary>
        /// Collects the ErrorContent text of every validation error on the cell's logical
        /// descendants down to item depth; with no errors it returns an empty list, not null, which
        /// UpdateIsValidState reads as a count of zero.
        /// </summary>
        internal IEnumerable<string> GetDataErrors()
        {
            List<string> errors = new List<string>();
            var validationErrors = DependencyObjectHelper.GetLogicalDescendants<UIElement>(this, LogicalTreeDepth.Items);

           foreach (UIElement element in validationErrors)
            {
                var validationError = Validation.GetErrors(element);
                if (validationError.Any())
                {
                     validationError.ToList().ForEach(e => errors.Add(e.ErrorContent.ToString()));  
                }
            }

            return errors;
        }

        /// <summary>
        /// Gets or sets a value that tells whether the cell holds validation errors at the moment.
        /// </summary>
        public bool HasValidationErrors
        {
            get { return (bool)this.GetValue(GridViewCell.HasValidationErrorsProperty); }
            set { this.SetValue(GridViewCell.HasValidationErrorsProperty, value); }
        }


        /// <summary>
        /// Each time editing is shown the column creates a new edit element for the row item; a
        /// null result leaves the presenter's previous content in place.
        /// </summary>
        private void SetEditorContent()
        {
            if (this.EditorPresenter != null && this.Column != null && this.IsInEditMode)
            {
                object dataContext = this.ParentRow.Item;

                FrameworkElement contentEdit = this.Column.CreateCellEditElement(this, dataContext);
                if (contentEdit != null)
                {
                    this.EditorPresenter.Content = contentEdit;
                }
            }
        }
        #region IEditableCollectionView

        /// <summary>
        /// Registers the default style key and sets Tab navigation to Local, so the tab order of
        /// the cell's children is resolved within the cell.
        /// </summary>
        static GridViewCell()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewCell), new FrameworkPropertyMetadata(typeof(GridViewCell)));
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(GridViewCell), new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
        }

        /// <summary>
        /// Raises the <see cref="System.Windows.FrameworkElement.Initialized"/> event and setting the Default style key
        /// </summary>
        /// <param name="e">A <see cref="System.EventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Also records the default style key with StyleManager, alongside the DefaultStyleKey
            // override made in the static constructor.
            StyleManager.SetDefaultStyleKey(this, typeof(GridViewCell));
        }

        /// <summary>
        /// Commits the pending cell edit initiated by the current cell.
        /// </summary>
        public bool CommitEdit()
        {
            // Delegates the commit to the grid with true as the second argument; returns false
            // when there is no grid, otherwise the grid's result.
            if (this.ParentDataControl != null)
            {
                return this.ParentDataControl.CommitCellEdit(this, true);
            }

            return false;
        }

        /// <summary>
        /// Ends the editing view: clears Value, detaches the handlers ShowEditor attached, returns
        /// focus to the grid if it was inside the editor, collapses the presenter and rebuilds
        /// display content, which re-reads Value. A bound column whose width is not absolute then
        /// recomputes its width.
        /// </summary>
        private void HideEditor()
        {
            this.ClearValue(ValueProperty);

            FrameworkElement editorFrameWorkElement = this.EditorPresenter.Content as FrameworkElement;

            if (editorFrameWorkElement != null)
            {
                editorFrameWorkElement.LostFocus -= this.OnEditorLostFocus;
                editorFrameWorkElement.Loaded -= this.OnEditorLoaded;
            }

            if (GridViewCell.FocusIsInElement(this.EditorPresenter))
            {
                this.ReturnFocusToGridView();
            }

            this.EditorPresenter.Visibility = Visibility.Collapsed;

            this.SetCellElement();

            GridViewBoundColumnBase boundColumn = this.Column as GridViewBoundColumnBase;
            if (boundColumn != null)
            {
                if (!boundColumn.Width.IsAbsolute)
                {
                    boundColumn.UpdateWidth();
                }
            }
        }

        private void ReturnFocusToGridView()
        {
            if (this.ParentDataControl != null)
            {
                this.ParentDataControl.PreserveFocus();
            }
        }

        /// <summary>
        /// Drops the editor content and the presenter; the next read of EditorPresenter builds a
        /// new one bound to the then-current row item.
        /// </summary>
        internal void ResetEditor()
        {
            this.EditorPresenter.Content = null;
            this.EditorPresenter = null;
        }

        /// <summary>
        /// Handles manually the LostFocus event.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Pending edits are handled here only outside edit mode; while editing, the editor's
            // LostFocus handler attached in ShowEditor runs the same check.
            if (!this.IsInEditMode)
            {
                this.HandlePendingEditOnLostFocus();
            }

            base.OnLostFocus(e);
        }

        /// <summary>
        /// Order matters: the editor content is created first, then the presenter becomes Content
        /// and is shown, and only then are LostFocus and Loaded attached to the new editor element;
        /// HideEditor detaches both.
        /// </summary>
        private void ShowEditor()
        {
            this.SetEditorContent();

            this.Content = this.EditorPresenter;
            this.EditorPresenter.Visibility = Visibility.Visible;

            FrameworkElement editorFrameWorkElement = this.EditorPresenter.Content as FrameworkElement;

            if (editorFrameWorkElement != null)
            {
                editorFrameWorkElement.LostFocus += this.OnEditorLostFocus;
                editorFrameWorkElement.Loaded += this.OnEditorLoaded;
            }
        }

        /// <summary>
        /// When the grid raises PreparingCellForEdit, which happens only for data columns, a cancel
        /// stops everything before focusing and preparation. Otherwise a custom edit template gets
        /// its first focusable element focused, the column prepares the editor with the grid's
        /// stored editing args, and PreparedCellForEdit gets the same args object, which is null
        /// for non-data columns.
        /// </summary>
        private void OnEditorLoaded(object sender, RoutedEventArgs e)
        {
            GridViewPreparingCellForEditEventArgs args = null;
            if (this.EditorPresenter != null)
            {
                FrameworkElement editingElement = this.EditorPresenter.Content as FrameworkElement;

                if (this.DataColumn != null && this.ParentDataControl != null)
                {
                    args = this.ParentDataControl.RaisePreparingCellForEdit(editingElement);
                }

                if (args != null && args.Cancel)
                {
                    return;
                }

                //// this is in case of custom edit template - it should get focus
                //// _generally_ it shouldn't cause harm
                if (this.Column != null && this.Column.CellEditTemplate != null)
                {
                    FocusFirstFocusableElement(sender);
                }

                if (this.Column != null && this.ParentDataControl != null)
                {
                    this.Column.PrepareCellForEdit(editingElement, this.ParentDataControl.EditingEventArgs);
                }

                if (this.ParentDataControl != null)
                {
                    this.ParentDataControl.RaisePreparedCellForEdit(args);
                }
            }
        }

        /// <summary>
        /// Only the first candidate is used: an IGridViewEditor or TextBox gets select-all plus
        /// focus, and any other control just gets focus.
        /// </summary>
        private static void FocusFirstFocusableElement(object sender)
        {
            FrameworkElement container = sender as FrameworkElement;
            if (container != null)
            {
                List<Control> allChildFocusableControls = GetAllFocusableElements(container);

                if (allChildFocusableControls.Count > 0)
                {
                    if (HandleIGridViewEditorCase(allChildFocusableControls[0]) || HandleTextBoxCase(allChildFocusableControls[0]))
                    {
                        return;
                    }

                    GridViewBoundColumnBase.SetFocusToElement(allChildFocusableControls[0]);
                }
            }
        }

        private static bool HandleIGridViewEditorCase(Control controlToTakeFocus)
        {
            IGridViewEditor editor = controlToTakeFocus as IGridViewEditor;
            if (editor != null)
            {
                editor.SelectAll();
                editor.FocusEditor();
                return true;
            }

            return false;
        }

        private static bool HandleTextBoxCase(Control controlToTakeFocus)
        {
            TextBox textBox = controlToTakeFocus as TextBox;
            if (textBox != null)
            {
                textBox.SelectAll();
                GridViewBoundColumnBase.SetFocusToElement(textBox);
                return true;
            }

            return false;
        }

        /// <summary>
        /// A container that is itself an enabled, visible tab stop or an IGridViewEditor is the
        /// only result; otherwise its descendants are searched.
        /// </summary>
        private static List<Control> GetAllFocusableElements(FrameworkElement container)
        {
            List<Control> result = new List<Control>();
            Control control = container as Control;
            if ((control != null && control.IsTabStop && control.IsEnabled && control.Visibility == Visibility.Visible) ||
                control is IGridViewEditor)
            {
                result.Add(control);
            }
            else
            {
                result = GetAllChildFocusableControls(container);
            }

            return result;
        }

        /// <summary>
        /// Keeps descendant controls, found via ChildrenOfType with GridViewDataControl passed in,
        /// that are enabled visible tab stops or IGridViewEditor, then drops any with a non-visible
        /// ancestor or a disabled ancestor control. The order ChildrenOfType yields is kept, so its
        /// first survivor is what FocusFirstFocusableElement focuses.
        /// </summary>
        internal static List<Control> GetAllChildFocusableControls(UIElement container)
        {
            return new List<Control>(
                from c in container.ChildrenOfType<Control>(typeof(GridViewDataControl))
                where (c.IsTabStop && c.Visibility == Visibility.Visible && c.IsEnabled) || c is IGridViewEditor
                where !(from u in c.GetAncestors<UIElement>() where u.Visibility != Visibility.Visible select u).Any()
                where !(from t in c.GetAncestors<Control>() where !t.IsEnabled select t).Any()
                select c);
        }

        /// <summary>
        /// Focus still inside the cell, on the grid, or in an element whose nearest grid ancestor
        /// is this grid ends the check. Focus outside this grid marks the grid as not containing
        /// focus and hands off to HandlePendingEdit. What remains is focus inside a grid nested in
        /// this grid, which commits the edit unless that focus lies within this cell's own row.
        /// </summary>
        internal void HandlePendingEditOnLostFocus()
        {
            if (this.ParentDataControl != null)
            {
                if (FocusIsInElement(this))
                {
                    return;
                }

                UIElement focusedElement = FocusManagerHelper.GetFocusedElement(this.ParentDataControl) as UIElement;
                if (object.Equals(focusedElement, this.ParentDataControl) || object.Equals(focusedElement.ParentOfType<GridViewDataControl>(), this.ParentDataControl))
                {
                    return;
                }

                if (this.FocusIsLeavingGridViewDataControl(focusedElement))
                {
                    this.ParentDataControl.ContainsFocus = false;
                    this.HandlePendingEdit(focusedElement);
                }
                else
                {
                    // Walks the focused element's ancestors for rows; meeting this cell's row
                    // means focus stayed within the same row, so no commit happens.
                    var rows = focusedElement.GetParents().OfType<GridViewRow>().ToList();
                    bool shouldHandlePendingOper = true;
                    foreach (GridViewRow row in rows)
                    {
                        if (object.Equals(row, this.ParentRow))
                        {
                            shouldHandlePendingOper = false;
                            break;
                        }
                    }

                    if (shouldHandlePendingOper)
                    {
                        this.CommitEdit();
                    }
                }
            }
        }

        /// <summary>
        /// The editor's focus loss takes the same decision path as the cell's own.
        /// </summary>
        private void OnEditorLostFocus(object sender, RoutedEventArgs e)
        {
            this.HandlePendingEditOnLostFocus();
        }
        
        /// <summary>
        /// Null focus counts as leaving. Ancestor grids are scanned so focus in a grid nested
        /// inside this one still counts as staying; an element with no grid ancestor stays only if
        /// it is this grid itself.
        /// </summary>
        private bool FocusIsLeavingGridViewDataControl(UIElement focusedElement)
        {
            if (focusedElement == null)
            {
                return true;
            }

            List<GridViewDataControl> parentGridViewDataControls = focusedElement.GetParents().OfType<GridViewDataControl>().ToList();

            if (parentGridViewDataControls.Count == 0)
            {
                if (object.Equals(focusedElement, this.ParentDataControl)) //Custom case - it is possible the focused element to be the GridViewDataControl itself
                {
                    return false;
                }

                return true;
            }

            //Also need to make sure the container of the focused element is the current GridViewDataControl - it is possible we can have editing cells nested in each other parent-child relations wise 
            foreach (GridViewDataControl grid in parentGridViewDataControls)
            {
                if (object.Equals(grid, this.ParentDataControl))
                {
                    return false;
                }
            }

            return true;
        }

        internal static bool FocusIsInElement(UIElement element)
        {
            if (element == null)
            {
                return false;
            }

            IInputElement focusedElement = null;
            // The focus scope's focused element is logical focus; when one exists, the result
            // falls back to whether keyboard focus is within the element.
            focusedElement = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(element));
            if (focusedElement == null)
            {
                return false;
            }

            if (focusedElement == element)
            {
                return true;
            }

            return element.IsKeyboardFocusWithin;
        }

        /// <summary>
        /// With no focused element, only the parent grid's lost-focus action runs.
        /// </summary>
        internal void HandlePendingEdit()
        {
            this.HandlePendingEdit(null);
        }

        /// <summary>
        /// Acts only while the grid has a pending edit: the grid runs its lost-focus action, then
        /// each ancestor grid that does not also contain the new focus runs its own. For example,
        /// with Inner inside Outer and focus moving elsewhere in Outer, only Inner acts; when focus
        /// leaves both, Outer acts too.
        /// </summary>
        internal void HandlePendingEdit(UIElement focusedElement)
        {
            if (this.ParentDataControl != null && this.ParentDataControl.HasPendingEdit)
            {
                var gridView = this.ParentDataControl;
                if (gridView != null)
                {
                    gridView.PerformLostFocusAction();
                }

                if (focusedElement != null && gridView != null)
                {
                    var controlParents = focusedElement.GetParents().OfType<GridViewDataControl>().ToList();

                    var gridViewParents = gridView.GetParents().OfType<GridViewDataControl>().ToList();

                    foreach (GridViewDataControl grid in gridViewParents)
                    {
                        if (controlParents.Contains(grid))
                        {
                            continue;
                        }

                        grid.PerformLostFocusAction();
                    }
                }
            }
        }

        /// <summary>
        /// The row becomes current only when it reports itself selectable.
        /// </summary>
        internal void MakeParentRowCurrent()
        {
            if (this.ParentRow != null && this.ParentRow.IsSelectable())
            {
                this.ParentRow.IsCurrent = true;
            }
        }

        /// <summary>
        /// Ignores both arguments and returns true, so in OnGotFocus only IsCurrent decides whether
        /// the cell claims currency.
        /// </summary>
        private static bool IsThisFocusedElement(RoutedEventArgs e, GridViewCell cell)
        {
            return true;
        }

        /// <summary>
        /// Handles manually the GotFocus event.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // A cell without a grid counts as recycled and ignores focus entirely, including the
            // base handling.
            if (this.IsRecycled)
            {
                return;
            }

            if (!this.IsCurrent && IsThisFocusedElement(e, this))
            {
                var info = new GridViewCellInfo(this);
                if (this.ParentDataControl != null)
                {
                    var grid = this.ParentDataControl;

                    grid.CurrentCellInfo = info;

                    // After assignment, CurrentCellInfo is compared with the info just built; only
                    // a match marks the cell current and clears FocusIsInRowDetail.
                    if (grid.CurrentCellInfo == info)
                    {
                        this.IsCurrent = true;
                        grid.FocusIsInRowDetail = false;
                    }
                }
            }

            base.OnGotFocus(e);
        }

        /// <summary>
        /// Recycled is defined purely as having no parent grid.
        /// </summary>
        private bool IsRecycled
        {
            get
            {
                return ParentDataControl == null;
            }
        }

        /// <summary>
        /// Follows IsInEditMode, so that property must be set before the call: true shows the
        /// editor, false hides it.
        /// </summary>
        internal void ToggleEditor()
        {
            if (this.IsInEditMode)
            {
                this.ShowEditor();
            }
            else
            {
                this.HideEditor();
            }
        }

        /// <summary>
        /// Matches the cell's DataContext reference against the info's Item and requires an equal,
        /// non-null column; a null argument gives false.
        /// </summary>
        internal static bool AreCellsTheSame(GridViewCell cellLeft, GridViewCellInfo cellRight)
        {
            if (cellLeft == null || cellRight == null)
            {
                return false;
            }

            return (cellLeft.DataContext == cellRight.Item && object.Equals(cellLeft.Column, cellRight.Column) && cellLeft.Column != null);
        }

        /// <summary>
        /// Target type is the dynamic type, or object, for dynamic item types, otherwise the
        /// column's DataType. The property-descriptor converter is tried first, then an exact type
        /// match, case-insensitive Enum.Parse, or Convert.ChangeType with the current culture. Any
        /// exception yields false, and so does a missing data column or null target type, with a
        /// null result.
        /// </summary>
        internal bool TryConvertValueFromEditor(out object returnValue)
        {
            var newValue = this.GetNewValueFromEditor();
            returnValue = null;

            bool success = false;
            try
            {
                if (this.DataColumn != null)
                {
                    Type toType;
                    if (this.DataColumn.ItemType != null && this.DataColumn.ItemType.IsDynamic())
                    {
                        toType = this.DataColumn.DynamicType ?? typeof(object);
                    }
                    else
                    {
                        toType = this.DataColumn.DataType;
                    }

                    // For example, an int? target with editor text 42 is unwrapped to int, and if
                    // no converter accepts string, ChangeType yields 42; a null editor value
                    // succeeds at once with null.
                    if (toType != null && toType.IsNullableType())
                    {
                        if (newValue == null)
                        {
                            returnValue = null;
                            success = true;
                        }

                        toType = toType.GetNonNullableType();
                    }

                    if (!success && toType != null)
                    {
                        TypeConverter typeConverter = null;
                        if (this.DataColumn != null)
                        {
                            typeConverter = this.DataColumn.GetPropertyDescriptorConverter();
                        }
                        
                        if (typeConverter != null)
                        {
                            // A null editor value is checked as convertible from object.
                            Type fromType = newValue != null ? newValue.GetType() : typeof(object);
                            if (typeConverter.CanConvertFrom(fromType))
                            {
                                returnValue = typeConverter.ConvertFrom(newValue);
                                success = true;
                            }
                        }

                        if (!success)
                        {
                            if (newValue != null && newValue.GetType() == toType)
                            {
                                returnValue = newValue;
                            }
                            else if (toType.IsCompatibleWith(typeof(Enum)))
                            {
                                returnValue = Enum.Parse(toType, newValue.ToString(), true);
                            }
                            else
                            {
                                // For example, under a culture with a comma decimal separator, the
                                // text 1,5 becomes 1.5 for a double target.
                                returnValue = Convert.ChangeType(newValue, toType, CultureInfo.CurrentCulture);
                            }
                            success = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Reports the converted value, or the raw editor value if conversion fails, together with
        /// OldValue and the edit action through the grid's CellEditEnded event. GetEditingElement
        /// is read before ResetEditor, so the args still reference the editor.
        /// </summary>
        internal void RaiseCellEditEndedEvent(GridViewEditAction editAction)
        {
            object val = null;
            if (!this.TryConvertValueFromEditor(out val))
            {
                val = this.GetNewValueFromEditor();
            }

            GridViewCellEditEndedEventArgs args = new GridViewCellEditEndedEventArgs(this, val, this.OldValue, GridViewDataControl.CellEditEndedEvent);
            args.EditAction = editAction;
            args.EditingElement = this.GetEditingElement();
            if (this.ParentDataControl != null)
            {
                this.ParentDataControl.RaiseEvent(args);
                // The grid's stored editing args are cleared only after the event has been raised.
                this.ParentDataControl.EditingEventArgs = null;
            }

            // Leaving edit mode notifies the grid through IsInEditModeChanged before the presenter
            // is discarded.
            this.IsInEditMode = false;

            this.ResetEditor();
        }

        /// <summary>
        /// Is called to create GridViewCell automation peer.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // A cell peer is created only when the row and grid exist and the grid's peer is a
            // GridViewDataControlAutomationPeer; any other grid peer type yields no peer at all.
            if (this.ParentRow != null && this.ParentDataControl != null)
            {
                GridViewDataControlAutomationPeer parentPeer = UIElementAutomationPeer.CreatePeerForElement(this.ParentDataControl) as GridViewDataControlAutomationPeer;
                if (parentPeer == null)
                {
                    return null;
                }

                return new Telerik.Windows.Automation.Peers.GridViewCellAutomationPeer(this, parentPeer);
            }
            else
            {
              return base.OnCreateAutomationPeer();
            }
        }

        #endregion

        #region State Handling

        /// <summary>
        /// Sets every state group from current properties: Enabled or Disabled without transitions,
        /// Edited or Display, then validity, where an invalid cell takes priority over
        /// CellInvalidUnfocused, then common and selection states. For example, a valid cell in an
        /// invalid row shows CellInvalidUnfocused only while visual cues are on.
        /// </summary>
        internal override void ChangeVisualState(bool useTransitions)
        {
            if (this.IsEnabled)
            {
                GridVisualStates.GoToState(this, false, "Enabled");
            }
            else
            {
                GridVisualStates.GoToState(this, false, "Disabled");
            }

            if (this.IsInEditMode)
            {
                GridVisualStates.GoToState(this, useTransitions, "Edited");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "Display");
            }

            if (!this.IsValid)
            {
                GridVisualStates.GoToState(this, useTransitions, "CellInvalid");
            }
            else if (this.ShouldEnterInvalidUnfocusedState())
            {
                GridVisualStates.GoToState(this, useTransitions, "CellInvalidUnfocused");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "CellValid");
            }

            ChangeCommonVisualStates(useTransitions);
            ChangeSelectionVisualState(useTransitions);
        }

        private void ChangeSelectionVisualState(bool useTransitions)
        {
            if (this.ShouldEnterSelectedState())
            {
                GridVisualStates.GoToState(this, useTransitions, "Selected");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "Unselected");
            }
        }

        /// <summary>
        /// Either branch picks Current for the current cell; only outside edit mode can MouseOver
        /// appear, with Normal passed as a second state name, so an editing cell never shows
        /// MouseOver.
        /// </summary>
        private void ChangeCommonVisualStates(bool useTransitions)
        {
            if (!this.IsInEditMode)
            {
                if (this.IsCurrent)
                {
                    GridVisualStates.GoToState(this, useTransitions, "Current");
                }
                else if (this.ShouldEnterMouseOverState())
                {
                    GridVisualStates.GoToState(this, useTransitions, "MouseOver", "Normal");
                }
                else
                {
                    GridVisualStates.GoToState(this, useTransitions, "Normal");
                }
            }
            else
            {
                if (this.IsCurrent)
                {
                    GridVisualStates.GoToState(this, useTransitions, "Current");
                }
                else
                {
                    GridVisualStates.GoToState(this, useTransitions, "Normal");
                }
            }
        }

        /// <summary>
        /// Selection highlight needs both IsSelected and DisplayVisualCues; with cues off, a
        /// selected cell shows Unselected.
        /// </summary>
        private bool ShouldEnterSelectedState()
        {
            return this.IsSelected && this.DisplayVisualCues;
        }

        private bool ShouldEnterInvalidUnfocusedState()
        {
            return !this.ParentRowValid && this.DisplayVisualCues;
        }

        private bool ShouldEnterMouseOverState()
        {
            return this.IsMouseOver && this.DisplayVisualCues;
        }
        #endregion

        #region ICellEditorHost

        /// <summary>
        /// Returns the GridViewCell editing element.
        /// </summary>
        public object GetEditingElement()
        {
            // The getter creates a presenter when none exists, so after ResetEditor this returns
            // the empty content of a newly created presenter.
            if (this.EditorPresenter == null)
            {
                return null;
            }

            return this.EditorPresenter.Content;
        }

        #endregion

        /// <summary>
        /// Notifications from a column other than this cell's column are ignored, as are targets
        /// that GridViewPropertyUpdater says do not affect cells. Each recognized property maps to
        /// one refresh: width, style, tab index, a rebuilt element for a format string or Content
        /// change, a new tooltip, or visual cues after a selection-unit change.
        /// </summary>
        internal override void NotifyPropertyChanged(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            base.NotifyPropertyChanged(d, propertyName, e, target);
            
            GridViewColumn column = d as GridViewColumn;
            if (column != null && column != this.Column)
            {
                return;
            }

            if (GridViewPropertyUpdater.ShouldUpdateCells(target))
            {
                if (e.Property == GridViewColumn.WidthProperty)
                {
                    GridViewPropertyUpdater.OnColumnWidthChanged(this, e);
                }
                else if (e.Property == GridViewDataControl.CellStyleProperty || e.Property == GridViewColumn.CellStyleProperty || e.Property == FrameworkElement.StyleProperty)
                {
                    GridViewPropertyUpdater.UpdateProperty(this, FrameworkElement.StyleProperty);
                }
                else if (e.Property == GridViewColumn.DisplayIndexProperty)
                {
                    // TabIndex follows the column's DisplayIndex, so tab order tracks the
                    // displayed column order.
                    this.TabIndex = column.DisplayIndex;
                }
                else if (e.Property == GridViewBoundColumnBase.DataFormatStringProperty)
                {
                    this.SetCellElement();
                }
                else if (e.Property == GridViewColumn.ToolTipTemplateProperty)
                {
                    this.PrepareCellToolTip();
                }
                else if (e.Property == GridViewColumn.ToolTipTemplateSelectorProperty)
                {
                    this.PrepareCellToolTip();
                }
                else if (e.Property == GridViewDataControl.SelectionUnitProperty)
                {
                    this.UpdateDisplayOfVisualCues();
                }
                else if (propertyName == "Content")
                {
                    this.SetCellElement();
                }
            }
        }

        /// <summary>
        /// A non-default column background is copied onto the cell when it differs. Otherwise a
        /// cell background that differs from the column's and is not transparent is cleared. For
        /// example, a red column brush makes the cell red; if the column reverts to the default
        /// brush, the red value is cleared.
        /// </summary>
        internal void PrepareCellProperties()
        {
            if (this.Column == null)
            {
                return;
            }

            var background = this.Background;            
            var columnBackground = this.Column.Background;
            if (!object.Equals(background, columnBackground) && columnBackground != null && columnBackground != GridViewColumn.DefaultBackgroundBrush)
            {
                this.SetValue(Control.BackgroundProperty, columnBackground);
            }
            else if (background != null && !object.Equals(background, columnBackground) && !IsDefaultBackgroundBrush(background))
            {
                this.ClearValue(Control.BackgroundProperty);
            }
        }

        /// <summary>
        /// Only a SolidColorBrush whose color is exactly Transparent counts; any other brush type
        /// never matches.
        /// </summary>
        private static bool IsDefaultBackgroundBrush(Brush background)
        {
            if (background is SolidColorBrush solidColorBrush)
            {
                return solidColorBrush.Color.Equals(Colors.Transparent);
            }

            return false;
        }

        /// <summary>
        /// Holds the tooltip last set by SetToolTip; OnColumnChanged nulls it and then
        /// RestoreOriginalToolTip applies that null, which removes the custom tooltip.
        /// </summary>
        internal System.Windows.Controls.ToolTip ToolTipCache
        {
            get;
            set;
        }

        internal void SetToolTip(System.Windows.Controls.ToolTip toolTip)
        {
            this.ToolTipCache = toolTip;

            System.Windows.Controls.ToolTipService.SetToolTip(this, toolTip);
        }

        internal void RestoreOriginalToolTip()
        {
            System.Windows.Controls.ToolTipService.SetToolTip(this, this.ToolTipCache);
        }

        /// <summary>
        /// Each call makes a new ToolTip when the column has a template or selector, and its
        /// content is built only when it opens. Column is read without a null check, so one must be
        /// set.
        /// </summary>
        internal void PrepareCellToolTip()
        {
            if (this.Column.ToolTipTemplate != null || this.Column.ToolTipTemplateSelector != null)
            {
                var customCellToolTip = new System.Windows.Controls.ToolTip();
                customCellToolTip.Opened -= this.ToolTip_Opened;
                customCellToolTip.Opened += this.ToolTip_Opened;

                this.SetToolTip(customCellToolTip);
            }
        }

        /// <summary>
        /// At open time DataContext is copied from the cell, and the content comes from the
        /// column's ToolTipTemplate or else the template the selector picks for the cell's
        /// DataContext. Without any content the tooltip is collapsed, so no empty box appears.
        /// </summary>
        private void ToolTip_Opened(object sender, RoutedEventArgs e)
        {
            var toolTip = (System.Windows.Controls.ToolTip)sender;
            toolTip.DataContext = this.DataContext;

            var dataTemplate = this.Column.ToolTipTemplate;
            if (dataTemplate == null && this.Column.ToolTipTemplateSelector != null)
            {
                dataTemplate = this.Column.ToolTipTemplateSelector.SelectTemplate(this.DataContext, this);
            }

            if (dataTemplate != null)
            {
                toolTip.Content = dataTemplate.LoadContent();
            }

            if (toolTip.Content == null)
            {
                toolTip.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Editing is started by the grid with the triggering event args; without a grid the call
        /// is ignored.
        /// </summary>
        internal void BeginEdit(RoutedEventArgs editingEventArgs)
        {
            if (this.ParentDataControl != null)
            {
                this.ParentDataControl.BeginEdit(this, editingEventArgs);
            }
        }

        /// <summary>
        /// Begins an edit operation on this cell.
        /// </summary>
        public void BeginEdit()
        {
            // Starts editing with no triggering event.
            this.BeginEdit(null /*editingEventArgs*/);
        }

        /// <summary>
        /// Falls back to GridViewEditTriggers.Default when the cell has no column.
        /// </summary>
        internal GridViewEditTriggers GetEffectiveEditTriggers()
        {
            if (this.Column != null)
            {
                return this.Column.GetEffectiveEditTriggers();
            }

            return GridViewEditTriggers.Default;
        }

        /// <summary>
        /// The data column extracts the edited value from the presenter's content; without a data
        /// column the result is null.
        /// </summary>
        internal object GetNewValueFromEditor()
        {
            if (this.DataColumn != null)
            {
                return this.DataColumn.GetNewValueFromEditor(this.EditorPresenter.Content);
            }

            return null;
        }

        /// <summary>
        /// Blocks a commit only in edit mode with a data column that has a BindingTarget, when the
        /// editor holds a local BindingExpression on that target whose DataItem is null. An editor
        /// that is not a DependencyObject, or one without such a binding, allows the commit.
        /// </summary>
        internal bool CanCommitEdit()
        {
            if (this.IsInEditMode && this.DataColumn != null && this.DataColumn.BindingTarget != null)
            {
                DependencyObject editorDependencyObject = this.EditorPresenter.Content as DependencyObject;
                if (editorDependencyObject == null)
                {
                    return true;
                }

                BindingExpression bindingExpression = editorDependencyObject.ReadLocalValue(this.DataColumn.BindingTarget) as BindingExpression;

                if (bindingExpression != null)
                {
                    return bindingExpression.DataItem != null;
                }
            }

            return true;
        }

        internal bool HasErrors()
        {
            // Without a data column there are never errors; otherwise the column inspects the
            // editor content.
            return this.DataColumn != null && this.DataColumn.HasErrors(this.EditorPresenter.Content);
        }

        internal IList<string> UpdateSourceWithEditorValue()
        {
            if (this.DataColumn != null)
            {
                // The column writes the editor's value back to the source and returns its list of
                // messages; null without a data column.
                return this.DataColumn.UpdateSourceWithEditorValue(this);
            }

            return null;
        }

        #region Overrides

        /// <summary>
        /// Called when the Column the element is bound to has changed.
        /// </summary>
        /// <param name="oldColumn">The old column.</param>
        /// <param name="newColumn">The new column.</param>
        protected override void OnColumnChanged(GridViewColumn oldColumn, GridViewColumn newColumn)
        {
            // If the current element was built from the new column's CellTemplate, as shown by
            // GetElementHashCode matching the template's hash code, the element is kept and only
            // Value and validity are refreshed.
            var currentElement = this.Content as FrameworkElement;
            if (currentElement != null && newColumn != null && newColumn.CellTemplate != null && object.Equals(GridViewColumn.GetElementHashCode(currentElement), newColumn.CellTemplate.GetHashCode()))
            {
                this.UpdateValue();
                return;
            }

            var textBlock = this.Content as TextBlock;
            // A TextBlock left from an old column that set TextDecorations locally drops those
            // decorations so they do not carry over.
            if (textBlock != null && oldColumn != null && oldColumn.ReadLocalValue(GridViewColumn.TextDecorationsProperty) != DependencyProperty.UnsetValue)
            {
                textBlock.ClearValue(TextBlock.TextDecorationsProperty);
            }
            
            if (this.Content != null)
            {
                // Content is cleared when the cell loses its column or the old column had a custom
                // style, so the next SetCellElement builds fresh content; an old custom style also
                // clears the cell's theme.
                if (newColumn == null || (oldColumn != null && oldColumn.HasCustomStyle))
                {
                    this.ClearValue(ContentProperty);
                }
            }

            if (oldColumn != null && oldColumn.HasCustomStyle)
            {
                this.ClearValue(StyleManager.ThemeProperty);
            }

            if (this.ToolTipCache != null)
            {
                this.ToolTipCache = null;
                this.RestoreOriginalToolTip();
            }

            // A data column that uses binding and has a DisplayBinding gets the listener binding,
            // so source changes reach OnValueChangedListenerPropertyChanged; every other case
            // clears it.
            if (this.DataColumn != null)
            {
                if (this.DataColumn.ShouldUseBinding && this.DataColumn.DisplayBinding != null)
                {
                    this.SetBinding(ValueChangedListenerProperty, this.DataColumn.DisplayBinding);
                }
                else
                {
                    this.ClearValue(ValueChangedListenerProperty);
                }
            }
            else
            {
                this.ClearValue(ValueChangedListenerProperty);
            }
        }

        #endregion

        /// <summary>
        /// Reads content from the row's DataContext, whereas SetCellElement and BuildVisualTree use
        /// ParentRow.Item; validity is re-checked even when Value is not set.
        /// </summary>
        internal void UpdateValue()
        {
            if (this.DataColumn != null && this.ParentRow != null && this.ParentRow.DataContext != null)
            {
                this.Value = this.DataColumn.GetCellContent(this.ParentRow.DataContext);
            }

            this.UpdateIsValidState();
        }

        /// <summary>
        /// Compares old and new as boxed objects and writes through the read-only key only on a
        /// real change.
        /// </summary>
        internal void UpdateDisplayOfVisualCues()
        {
            if (this.ParentDataControl == null)
            {
                return;
            }

            object oldValue = this.GetValue(DisplayVisualCuesProperty);
            object displayVisualCues = this.ParentDataControl.ShouldCellDisplayVisualCues();
            if (!object.Equals(oldValue, displayVisualCues))
            {
                this.SetValue(DisplayVisualCuesPropertyKey, displayVisualCues);
            }
        }
    }
}
