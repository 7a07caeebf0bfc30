/*
 * Keeps one grid row's state in step with its owning GridViewDataControl: validation, hierarchy
 * expansion, row details, edit-mode entry, visual states and user row resizing. PrepareRow runs
 * when the container is bound to an item and resets validation before the base binding. ClearRow
 * runs when the row is released and undoes style, validation and resize wiring. Validation is
 * split across hasInvalidCells, isRowValid, DataErrors and UserErrors, which together produce
 * IsValid and Errors. Expansion goes through a cancellable changing step before child content is
 * built lazily. Row details are handed to a DetailsProvider that the row creates and keeps
 * updated, and many state changes end in ChangeVisualState.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using Telerik.Windows.Data;
using Telerik.Windows.Automation.Peers;
using System.ComponentModel;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using Telerik.Windows.Input.Touch;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents a System.Windows.UIElement that is a row within a grid view control.
    /// </summary>
    [TemplatePart(Name = "PART_HierarchyChildPresenter", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_DetailsPresenter", Type = typeof(DetailsPresenter))]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "TemplateVisualState")]
    [TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
    [TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "EditMode", GroupName = "EditStates")]
    [TemplateVisualState(Name = "InvalidEditMode", GroupName = "EditStates")]
    [TemplateVisualState(Name = "ReadOnlyMode", GroupName = "EditStates")]
    [TemplateVisualState(Name = "RowInvalid", GroupName = "ValueStates")]
    [TemplateVisualState(Name = "RowValid", GroupName = "ValueStates")]
    public class GridViewRow : GridViewRowItem, IScrollContentElement, IVirtualizedContainer
    {
        #region Fields

        /// <summary>
        /// Read-only key for DisplayVisualCues. Only code holding the key can set the value, which
        /// is why the setter is internal and uses it. The public identifier below is taken from
        /// this key in the static constructor.
        /// </summary>
        private static readonly DependencyPropertyKey DisplayVisualCuesPropertyKey;
        public static readonly DependencyProperty DisplayVisualCuesProperty;

        /// <summary>
        /// Identifies the IsInEditMode dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty;

        /// <summary>
        /// Identifies the IsExpandable dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandableProperty;

        /// <summary>
        /// Identifies the IsExpanded dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty;

        /// <summary>
        /// The content presenter hosting the child presentation of the row component.
        /// </summary>
        private ContentPresenter hierarchyChildPresenter;

        /// <summary>
        /// Identifies the IsExpandedChanging routed event.
        /// </summary>
        public static readonly RoutedEvent IsExpandedChangingEvent;

        /// <summary>
        /// Identifies the IsExpandedChanged routed event.
        /// </summary>
        public static readonly RoutedEvent IsExpandedChangedEvent;

        /// <summary>
        /// Created on first read of ChildDataControls, so callers never see null. ClearHierarchy
        /// empties it when the hierarchy is torn down.
        /// </summary>
        private IList<GridViewDataControl> childDataControls;

        /// <summary>
        /// Two error sources that UpdateErrors merges into Errors. Assigning either one through its
        /// property rebuilds Errors at once.
        /// </summary>
        private IEnumerable userErrors;
        private IEnumerable dataErrors;

        /// <summary>
        /// Identifies the Errors dependency property.
        /// </summary>
        public static readonly DependencyProperty ErrorsProperty;

        /// <summary>
        /// Backing value for HasInvalidCells. Its setter combines it with isRowValid and DataErrors
        /// to produce IsValid.
        /// </summary>
        private bool hasInvalidCells;
        public static readonly DependencyProperty IsValidProperty;
        /// <summary>
        /// Starts true, so a new row counts as valid until validation finds errors.
        /// </summary>
        private bool isRowValid = true;
        /// <summary>
        /// The PART_RowResizer border is found in AttachRowResizeEvents and reset to null in
        /// DetachRowResizeEvents. It is non-null only while the resize handlers are attached.
        /// </summary>
        private Border rowResizer;
        /// <summary>
        /// Cache for EffectiveHierarchyExpandButtonStyle, where null means not yet resolved.
        /// ClearRowStyle clears it so the next item resolves it again.
        /// </summary>
        private Style effectiveHierarchyExpandButtonStyle;
        public static readonly DependencyProperty DetailsTemplateProperty;
        public static readonly DependencyProperty DetailsVisibilityProperty;

        /// <summary>
        /// When set true, changing DetailsVisibility property has no effect.
        /// </summary>
        private bool areHandlersSuspended;
        /// <summary>
        /// Field copy of the DetailsProvider dependency property. The code tests this field, not
        /// the property, to decide whether a provider must be created.
        /// </summary>
        private DetailsProvider detailsProvider;
        public static readonly DependencyProperty DetailsProviderProperty;
        /// <summary>
        /// Template-part caches filled lazily by their properties. OnApplyTemplate resets them
        /// because a new template brings new parts.
        /// </summary>
        private DetailsPresenter detailsPresenter;
        private GridViewToggleButton hierarchyExpandButton;

        #endregion

        #region Visual cues states

        /// <summary>
        /// Gate for the MouseOver, Selected and invalid visual states: the ShouldEnter checks
        /// return false whenever this is false. UpdateDisplayOfVisualCues sets it from the owning
        /// grid.
        /// </summary>
        public bool DisplayVisualCues
        {
            get
            {
                return (bool)this.GetValue(GridViewRow.DisplayVisualCuesProperty);
            }
            internal set
            {
                this.SetValue(GridViewRow.DisplayVisualCuesPropertyKey, value);
            }
        }

        /// <summary>
        /// Re-runs the visual states with transitions, so turning cues on or off takes effect at
        /// once.
        /// </summary>
        private static void OnDisplayVisualCuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewRow row = (GridViewRow)d;
            if (row != null)
            {
                row.ChangeVisualState(true);
            }
        }

        /// <summary>
        /// Passes the owning grid's setting through, and falls back to None while the row is not
        /// attached to a grid.
        /// </summary>
        public override ActionOnLostFocus ActionOnLostFocus
        {
            get
            {
                if (this.GridViewDataControl != null)
                {
                    return this.GridViewDataControl.ActionOnLostFocus;
                }

                return ActionOnLostFocus.None;
            }
        }

        #endregion

        /// <summary>
        /// The IsInEditModeChanged callback registers the row as the grid's RowInEditMode, or
        /// clears that registration, and refreshes the visual state.
        /// </summary>
        public bool IsInEditMode
        {
            get { return (bool)this.GetValue(IsInEditModeProperty); }
            set { this.SetValue(IsInEditModeProperty, value); }
        }

        #region IsExpandable

        /// <summary>
        /// Static callback that forwards to the virtual instance method, so derived rows can change
        /// the reaction.
        /// </summary>
        private static void IsExpandableChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            GridViewRow gridViewRow = (GridViewRow)dependencyObject;
            gridViewRow.IsExpandableChanged();
        }

        /// <summary>
        /// Recomputes the grid's HasHierarchy from the number of child table definitions, not from
        /// this row's own IsExpandable value. For example, a grid with one child table definition
        /// gets HasHierarchy true even when this row is not expandable.
        /// </summary>
        internal virtual void IsExpandableChanged()
        {
            GridViewDataControl parentGridView = this.GridViewDataControl;            
            if (parentGridView != null)
            {
                parentGridView.HasHierarchy = parentGridView.ChildTableDefinitions.Count > 0;
            }
        }

        public bool IsExpandable
        {
            get { return (bool)this.GetValue(IsExpandableProperty); }
            set { this.SetValue(IsExpandableProperty, value); }
        }

        #endregion

        #region IsExpanded

        /// <summary>
        /// Ignores the change while handlers are suspended, which the rollback below relies on.
        /// Otherwise it asks the row event and then the grid event whether to cancel. Example:
        /// false to true with a handler setting Cancel leads to SuspendHandlers, IsExpanded set
        /// back to false with no callback reaction, the button binding refreshed, then
        /// ResumeHandlers.
        /// </summary>
        private static void OnIsExpandedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            GridViewRow gridViewRow = dependencyObject as GridViewRow;
            if (gridViewRow != null && !gridViewRow.AreHandlersSuspended)
            {
                if (gridViewRow.ShouldCancelExpandedChangedOperation)
                {
                    gridViewRow.SuspendHandlers();
                    gridViewRow.RollbackToOldHierarchyExpandedState((bool)e.OldValue);
                    gridViewRow.ResumeHandlers();
                }
                else
                {
                    gridViewRow.OnIsExpandedChanged((bool)e.OldValue, (bool)e.NewValue);
                }
            }
        }

        /// <summary>
        /// Writing the old value back moves the property only. The toggle button may already show
        /// the new state, so its IsChecked binding target is re-read from the source. The code
        /// expects the button's IsChecked to carry a binding whenever the button exists.
        /// </summary>
        internal virtual void RollbackToOldHierarchyExpandedState(bool oldState)
        {
            this.IsExpanded = oldState;

            if (this.HierarchyExpandButton != null)
            {
                BindingExpression bindingExpression = this.HierarchyExpandButton.GetBindingExpression(ToggleButton.IsCheckedProperty);
                bindingExpression.UpdateTarget();
            }
        }

        /// <summary>
        /// Content is populated before the IsExpandedChanged event, so handlers already find the
        /// child presenter filled. The grid then records the item's expanded state, raises its own
        /// event and invalidates the scroll host, because the row's height changes. Finally the
        /// cells presenter height is pinned so the new child area does not stretch the cells.
        /// </summary>
        protected virtual void OnIsExpandedChanged(bool oldValue, bool newValue)
        {            
            GridViewDataControl gridView = this.GridViewDataControl;
            this.PopulateHierarchyContent();
            RadRoutedEventArgs args = new RadRoutedEventArgs(GridViewRow.IsExpandedChangedEvent) { Source = this };
            this.RaiseEvent(args);

            if (gridView != null)
            {
                gridView.ToggleHierarchyItemExpandStateCore(this.Item, newValue, false);
                gridView.RaiseRowIsExpandedChanged(this);
                gridView.InvalidateScrollHost();
            }
            
            this.EnsureDataCellsPresenterSize();
        }

        /// <summary>
        /// Returns false (do not cancel) when the row has no grid. Otherwise it returns the grid's
        /// answer from its RowIsExpandedChanging handling.
        /// </summary>
        private bool RaiseDataControlRowIsExpandedChangingEvent()
        {
            if (this.GridViewDataControl != null)
            {
                var res = this.GridViewDataControl.RaiseRowIsExpandedChanging(this);
                return res;
            }

            return false;
        }

        /// <summary>
        /// Looked up from the template on first use. ClearHierarchy sets it to null, so the next
        /// read searches the template again.
        /// </summary>
        internal ContentPresenter HierarchyChildPresenter
        {
            get
            {
                if (this.hierarchyChildPresenter == null)
                {
                    this.hierarchyChildPresenter = this.GetTemplateChild("PART_HierarchyChildPresenter") as ContentPresenter;
                }

                return this.hierarchyChildPresenter;
            }
            set
            {
                this.hierarchyChildPresenter = value;
            }
        }

        /// <summary>
        /// Builds the child content at most once per presenter, because it returns early when
        /// Content is already set. Nothing happens unless the row has a grid and is both expandable
        /// and expanded.
        /// </summary>
        internal virtual void PopulateHierarchyContent()
        {
            if (this.GridViewDataControl == null)
            {
                return;
            }

            if (!this.IsExpandable)
            {
                return;
            }

            if (!this.IsExpanded)
            {
                return;
            }

            if (this.HierarchyChildPresenter != null && this.HierarchyChildPresenter.Content == null)
            {
                // The grid's fixed HierarchyChildTemplate wins. The selector is consulted only
                // when no fixed template is set, and it gets the row's DataContext.
                DataTemplate hierarchyChildTemplate = this.GridViewDataControl.HierarchyChildTemplate;
                if (hierarchyChildTemplate == null && this.GridViewDataControl.HierarchyChildTemplateSelector != null)
                {
                    hierarchyChildTemplate = this.GridViewDataControl.HierarchyChildTemplateSelector.SelectTemplate(this.DataContext, this);
                }

                // With several child tables, or no template at all, a ChildDataControlsPresenter
                // hosts the children and still receives the template. Example: two child table
                // definitions plus a template still take this branch. Only a single table with a
                // template loads the template's content directly.
                if (this.GridViewDataControl.ChildTableDefinitions.Count > 1 || hierarchyChildTemplate == null)
                {
                    ChildDataControlsPresenter cdcp = new ChildDataControlsPresenter();
                    StyleManager.SetThemeFromParent(cdcp, this);
                    cdcp.HierarchyChildTemplate = hierarchyChildTemplate;
                    cdcp.ParentRow = this;
                    this.HierarchyChildPresenter.Content = cdcp;
                }
                else
                {
                    this.HierarchyChildPresenter.Content = hierarchyChildTemplate.LoadContent();
                }

                // The presenter gets new content, so it is told to measure again.
                this.HierarchyChildPresenter.InvalidateMeasure();
            }
        }

        public bool IsExpanded
        {
            get { return (bool)this.GetValue(IsExpandedProperty); }
            set { this.SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// Bubbling routed event whose CancelRoutedEventArgs let a handler veto an expand or
        /// collapse.
        /// </summary>
        public event EventHandler<CancelRoutedEventArgs> IsExpandedChanging
        {
            add
            {
                this.AddHandler(GridViewRow.IsExpandedChangingEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewRow.IsExpandedChangingEvent, value);
            }
        }

        /// <summary>
        /// Raises the event on this row and reports whether any handler set Cancel.
        /// </summary>
        private bool RaiseIsExpandedChangingEvent()
        {
            CancelRoutedEventArgs args = new CancelRoutedEventArgs(GridViewRow.IsExpandedChangingEvent, this);
            this.RaiseEvent(args);
            return args.Cancel;
        }

        /// <summary>
        /// Reading this raises events each time. Because of the short-circuit, the grid-level
        /// changing event is skipped when a row-level handler has already cancelled.
        /// </summary>
        internal bool ShouldCancelExpandedChangedOperation
        {
            get
            {
                return this.RaiseIsExpandedChangingEvent() ||
                    this.RaiseDataControlRowIsExpandedChangingEvent();
            }
        }

        /// <summary>
        /// Bubbling routed event raised after expansion content is in place.
        /// </summary>
        public event RoutedEventHandler IsExpandedChanged
        {
            add
            {
                this.AddHandler(GridViewRow.IsExpandedChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewRow.IsExpandedChangedEvent, value);
            }
        }

        #endregion

        /// <summary>
        /// Created on first read, so callers never get null.
        /// </summary>
        public IList<GridViewDataControl> ChildDataControls
        {
            get
            {
                if (this.childDataControls == null)
                {
                    this.childDataControls = new List<GridViewDataControl>();
                }

                return this.childDataControls;
            }
        }

        /// <summary>
        /// Assigning this rebuilds Errors from both error sources.
        /// </summary>
        internal IEnumerable UserErrors
        {
            get
            {
                return this.userErrors;
            }
            set
            {
                this.userErrors = value;
                this.UpdateErrors();
            }
        }

        /// <summary>
        /// Holds the item-level validation results set by PrepareRow, GetFirstInvalidColumn and
        /// UpdateRowIsValidState. Assigning it rebuilds Errors.
        /// </summary>
        internal IEnumerable DataErrors
        {
            get
            {
                return this.dataErrors;
            }
            set
            {
                this.dataErrors = value;
                this.UpdateErrors();
            }
        }

        /// <summary>
        /// Merges user errors and then data errors by their ToString text, dropping repeats.
        /// Example: user errors A and data errors A and B give A, B. When both sources are null,
        /// Errors becomes an empty list, not null.
        /// </summary>
        private void UpdateErrors()
        {
            List<string> errorsList = new List<string>();

            if (this.UserErrors != null)
            {
                foreach (object userError in this.UserErrors)
                {
                    if (!errorsList.Contains(userError.ToString()))
                    {
                        errorsList.Add(userError.ToString());
                    }
                }
            }

            if (this.DataErrors != null)
            {
                foreach (object dataError in this.DataErrors)
                {
                    if (!errorsList.Contains(dataError.ToString()))
                    {
                        errorsList.Add(dataError.ToString());
                    }
                }
            }
            this.Errors = errorsList;
        }

        /// <summary>
        /// Gets the row validation errors.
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

        /// <summary>
        /// Each assignment recomputes IsValid from three conditions: no invalid cells, isRowValid,
        /// and no DataErrors. It also rebuilds Errors even when the value did not change.
        /// </summary>
        internal bool HasInvalidCells
        {
            get
            {
                return this.hasInvalidCells;
            }
            set
            {
                this.hasInvalidCells = value;
                this.IsValid = !this.hasInvalidCells && this.IsRowValid && (this.DataErrors == null || this.DataErrors.Count() <= 0);

                if (!this.IsValid)
                {
                    // An invalid row lists the string entries already in Errors (others are
                    // dropped by OfType), followed by each cell error not yet present. Example:
                    // Errors A plus two cells both reporting X gives A, X.
                    List<string> list = new List<string>();

                    if (this.Errors != null && this.Errors.Count() > 0)
                    {
                        list.AddRange(this.Errors.OfType<string>());
                    }

                    foreach (GridViewCell cell in this.Cells)
                    {
                        if (cell.Errors != null)
                        {
                            foreach (string error in cell.Errors.OfType<string>())
                            {
                                if (!list.Contains(error))
                                {
                                    list.Add(error);
                                }
                            }
                        }
                    }

                    this.Errors = list;
                }
                else
                {
                    // A valid row reports null Errors, unlike UpdateErrors, which leaves an empty
                    // list.
                    this.Errors = null;
                }
            }
        }

        /// <summary>
        /// Updates the HasInvalidCells property so the visual state of the row is updated properly
        /// </summary>
        internal void UpdateHasInvalidCells()
        {
            // The row has invalid cells when at least one of its GridViewCells reports IsValid
            // false.
            this.HasInvalidCells = this.Cells.OfType<GridViewCell>().Any(c => !c.IsValid);
        }

        /// <summary>
        /// The setter acts only on a real change. It recomputes IsValid from invalid cells and this
        /// flag but, unlike the HasInvalidCells setter, does not look at DataErrors.
        /// </summary>
        internal bool IsRowValid
        {
            get
            {
                return this.isRowValid;
            }
            set
            {
                if (this.isRowValid != value)
                {
                    this.isRowValid = value;

                    this.IsValid = !this.HasInvalidCells && this.isRowValid;
                }
            }
        }

        /// <summary>
        /// Defaults to true when registered. Its change callback pushes the value to the cells and
        /// refreshes the visual states.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return (bool)this.GetValue(IsValidProperty);
            }
            internal set
            {
                this.SetValue(IsValidProperty, value);
            }
        }

        /// <summary>
        /// Cells learn the parent's validity first, so the cell and row visual states match when
        /// the row state changes.
        /// </summary>
        private static void IsValidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewRow row = d as GridViewRow;
            if (row != null)
            {
                row.UpdateParentValidationOfCells();
                row.ChangeVisualState(false);
            }
        }

        /// <summary>
        /// Cells that are not GridViewCell are passed on as null, and SetValidationState skips
        /// them.
        /// </summary>
        private void UpdateParentValidationOfCells()
        {
            foreach (GridViewCellBase cell in this.Cells)
            {
                this.SetValidationState(cell as GridViewCell);
            }
        }

        /// <summary>
        /// Initializes a new instance of the GridViewRow class.
        /// </summary>
        public GridViewRow()
        {
            // The row is not a tab stop itself, so keyboard focus moves between its cells. Loaded
            // and Unloaded attach and detach the expand-button focus handlers and the resize
            // handlers.
            this.IsTabStop = false;
            this.Unloaded += new RoutedEventHandler(this.GridViewRow_Unloaded);
            this.Loaded += new RoutedEventHandler(this.GridViewRow_Loaded);
        }

        /// <summary>
        /// Returns false when the click began inside the details presenter, the hierarchy child
        /// presenter, or a GridViewToggleButton such as the expander. Double-clicks on nested
        /// content or on the expander therefore do not activate the row. A source that is not a
        /// UIElement counts as a row double-click.
        /// </summary>
        private bool ShouldHandleMouseDoubleClick(MouseButtonEventArgs e)
        {
            UIElement originalSource = e.OriginalSource as UIElement;

            if (originalSource == null)
            {
                return true;
            }   

            bool result = (this.DetailsPresenter == null || !this.DetailsPresenter.IsAncestorOf(originalSource)) &&
                          (this.HierarchyChildPresenter == null || !this.HierarchyChildPresenter.IsAncestorOf(originalSource)) &&
                          originalSource.ParentOfType<GridViewToggleButton>() == null;
            return result;
        }

        /// <summary>
        /// Point-based variant. It uses the elements that the grid hit-tests under the position and
        /// treats an empty hit list as a row double-click. It tests whether the presenters
        /// themselves are among the hit elements, not their descendants.
        /// </summary>
        private bool ShouldHandleMouseDoubleClick(Point position)
        {
            IEnumerable<UIElement> elements = this.GridViewDataControl.GetElementsInHostCoordinates<UIElement>(position);

            if (elements == null || elements.Count() == 0)
            {
                return true;
            }
            
            bool result = (this.DetailsPresenter == null || !elements.Contains(this.DetailsPresenter)) &&
                          (this.HierarchyChildPresenter == null || !elements.Contains(this.HierarchyChildPresenter)) &&
                          elements.OfType<GridViewToggleButton>().Count() == 0;
            return result;
        }

        /// <summary>
        /// Called when the row is double-clicked.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Handles only a ClickCount of 2 and raises RowActivated with this row as both the
            // sender and the row.
            if (e.ClickCount == 2 && this.GridViewDataControl != null && this.ShouldHandleMouseDoubleClick(e))
            {
                this.GridViewDataControl.RaiseRowActivated(this, this);
            }
        }

        /// <summary>
        /// The expand button is looked up here because it exists only once the template is
        /// realized. Resize handlers are detached before being attached, so a repeated Loaded does
        /// not add them twice. Rows without an expand button skip this and get their resize
        /// handlers from PrepareRow or OnApplyTemplate.
        /// </summary>
        private void GridViewRow_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.HierarchyExpandButton != null)
            {
                this.HierarchyExpandButton.GotFocus += new RoutedEventHandler(this.HierarchyExpandButton_GotFocus);
                this.HierarchyExpandButton.LostFocus += new RoutedEventHandler(this.HierarchyExpandButton_LostFocus);
                TouchManager.SetIsTouchHitTestVisible(this.HierarchyExpandButton, false);

                this.DetachRowResizeEvents();
                this.AttachRowResizeEvents();
            }
        }

        /// <summary>
        /// Focus leaving the expander is reported to the grid's lost-focus handling, as for focus
        /// leaving a cell.
        /// </summary>
        private void HierarchyExpandButton_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.GridViewDataControl != null)
            {
                this.GridViewDataControl.HandleLostFocus();
            }
        }

        /// <summary>
        /// Marks the grid as containing focus, which ChangeVisualState reads to choose between
        /// Selected and SelectedUnfocused.
        /// </summary>
        private void HierarchyExpandButton_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.GridViewDataControl != null)
            {
                this.GridViewDataControl.ContainsFocus = true;
            }
        }

        /// <summary>
        /// Each cell's column is asked to clear its old item reference, and the button handlers are
        /// removed. A new delegate instance removes the earlier one because delegates compare equal
        /// by target and method.
        /// </summary>
        private void GridViewRow_Unloaded(object sender, RoutedEventArgs e)
        {
            this.DetachRowResizeEvents();

            foreach (GridViewCellBase cell in this.Cells)
            {
                if (cell.DataColumn != null)
                {
                    cell.DataColumn.ClearOldItemReference();
                }
            }

            if (this.HierarchyExpandButton != null)
            {
                this.HierarchyExpandButton.GotFocus -= new RoutedEventHandler(this.HierarchyExpandButton_GotFocus);
                this.HierarchyExpandButton.LostFocus -= new RoutedEventHandler(this.HierarchyExpandButton_LostFocus);
            }
        }

        /// <summary>
        /// Registers the row's dependency properties and routed events. Errors defaults to null and
        /// IsValid to true. DetailsVisibility is a nullable Visibility whose null default means the
        /// grid's RowDetailsVisibilityMode decides. DetailsProvider has no metadata, so changes
        /// there run no callback.
        /// </summary>
        static GridViewRow()
        {
            DisplayVisualCuesPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
                "DisplayVisualCues",
                typeof(bool),
                typeof(GridViewRow),
                new PropertyMetadata(false, OnDisplayVisualCuesChanged));
            DisplayVisualCuesProperty = DisplayVisualCuesPropertyKey.DependencyProperty;

            GridViewRow.IsInEditModeProperty = DependencyProperty.Register("IsInEditMode",
                typeof(bool), typeof(GridViewRow),
                new PropertyMetadata(false, IsInEditModeChanged));

            GridViewRow.IsExpandableProperty = DependencyProperty.Register("IsExpandable",
                typeof(bool), typeof(GridViewRow),
                new PropertyMetadata(false, IsExpandableChanged));

            GridViewRow.IsExpandedProperty = DependencyProperty.Register("IsExpanded",
                typeof(bool), typeof(GridViewRow),
                new PropertyMetadata(false, OnIsExpandedChanged));

            GridViewRow.IsExpandedChangingEvent = EventManager.RegisterRoutedEvent(
                "IsExpandedChanging",
                RoutingStrategy.Bubble,
                typeof(EventHandler<CancelRoutedEventArgs>),
                typeof(GridViewRow));

            GridViewRow.IsExpandedChangedEvent = EventManager.RegisterRoutedEvent(
                "IsExpandedChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(GridViewRow));

            GridViewRow.ErrorsProperty = DependencyProperty.Register(
                "Errors",
                typeof(IEnumerable),
                typeof(GridViewRow),
                new PropertyMetadata(null));

            GridViewRow.IsValidProperty = DependencyProperty.Register(
                "IsValid",
                typeof(bool),
                typeof(GridViewRow),
                new PropertyMetadata(true, IsValidChanged));

            GridViewRow.DetailsTemplateProperty = DependencyProperty.Register(
                "DetailsTemplate",
                typeof(DataTemplate),
                typeof(GridViewRow),
                new PropertyMetadata(OnDetailsTemplatePropertyChanged));

            GridViewRow.DetailsVisibilityProperty = DependencyProperty.Register(
                "DetailsVisibility",
                typeof(Visibility?),
                typeof(GridViewRow),
                new PropertyMetadata(OnDetailsVisibilityPropertyChanged));

            GridViewRow.DetailsProviderProperty = DependencyProperty.Register(
                "DetailsProvider",
                typeof(IDetailsProvider),
                typeof(GridViewRow),
                null);

            // Points the default style lookup at GridViewRow so the theme's row style applies to
            // this type.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(GridViewRow), 
                new FrameworkPropertyMetadata(typeof(GridViewRow)));
        }

        /// <summary>
        /// Raises the Initialized event. This method is invoked whenever IsInitialized is set to true internally.
        /// </summary>
        /// <param name="e">The RoutedEventArgs that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            // After base initialization, the StyleManager default style key is also set to
            // GridViewRow.
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(GridViewRow));
        }

        /// <summary>
        /// Every cell this row creates is a GridViewCell. RecycleCell casts to it directly, and
        /// MakeFirstEnabledCellCurrent uses Cast, which both rely on this.
        /// </summary>
        internal override GridViewCellBase CreateItem()
        {
            return new GridViewCell();
        }

        internal override void PrepareRow(object item, GridViewDataControl owningDataGrid)
        {
            // Validation state is reset before anything else. A recycled container must not carry
            // the previous item's errors into the new item.
            this.IsCleared = false;
            this.IsRowValid = true;
            this.HasInvalidCells = false;
            
            #region DataErrors
            
            // Item-level errors are read here only when the grid validates in view mode. They are
            // skipped for the row being inserted (the collection's CurrentAddItem).
            if (owningDataGrid != null && owningDataGrid.ValidatesOnDataErrors.IsGridViewValidationModeSet(GridViewValidationMode.InViewMode))
            {
                // No matter if the binding is ValidatesOnErrors or not, here we are checking for IErrorInfo or BusinessObject validation
                // and we are doing it only if InViewMode is set
                if (!IsContainerInsertedRow(owningDataGrid, item))
                {
                    // Example: an item reporting two IDataErrorInfo messages gives DataErrors with
                    // two entries. Setting IsRowValid false then drives IsValid to false through
                    // its setter.
                    var errors = GetErrors(item, owningDataGrid);

                    if (errors.Count() > 0)
                    {
                        this.DataErrors = errors;
                        this.IsRowValid = false;
                    }
                    else
                    {
                        this.DataErrors = null;
                        this.isRowValid = true; // If no data errors found, mark the row valid
                    }
                }
            }

            #endregion

            base.PrepareRow(item, owningDataGrid);
            // The base binding has set the item, so the visual state is refreshed for the new
            // validation and selection values.
            this.ChangeVisualState(false);

            // Handlers are detached while the height is set from storage and attached again
            // afterwards. This also picks up the current PART_RowResizer and CanUserResizeRows.
            this.DetachRowResizeEvents();
            this.SetDataCellsPresenterHeight(item, owningDataGrid);
            this.AttachRowResizeEvents();
        }

        /// <summary>
        /// Combines item errors from the data error info with any errors stored for this item in
        /// the grid's ItemStorage under ErrorsProperty. Stored errors belong to the item, not to
        /// the container. A stored value is used only if it is an IEnumerable of object, which a
        /// List of string satisfies through covariance. The result is never null and may be empty.
        /// </summary>
        private static List<object> GetErrors(object item, GridViewDataControl owningDataGrid)
        {
            var errors = new List<object>();
            var idataErrorInfoErrors = GridViewDataControl.GetAllDataErrorsForItem(item);
            if (idataErrorInfoErrors != null)
            {
                errors.AddRange(idataErrorInfoErrors);
            }

            object retVal = null;
            bool isExistingError = owningDataGrid.ItemStorage.TryGetValue(item, GridViewRow.ErrorsProperty, out retVal);
            if (isExistingError && retVal != null && retVal is IEnumerable<object>)
            {
                errors.AddRange(retVal as IEnumerable<object>);
            }

            return errors;
        }

        /// <summary>
        /// Uses the height stored for this item, for example 48 after a user resize, giving a
        /// presenter height of 48. A stored 0 means no entry, so the row's own Height is used; when
        /// that is unset (NaN) the presenter sizes itself.
        /// </summary>
        private void SetDataCellsPresenterHeight(object item, GridViewDataControl owningDataGrid)
        {
            double itemHeight = owningDataGrid.ItemHeightsStorage.GetHeight(item);
            if (itemHeight == 0)
                itemHeight = this.Height;

            if (this.CellsPresenter != null)
            {
                this.CellsPresenter.Height = itemHeight;
            }
        }

        /// <summary>
        /// The resizer is looked up again on each call and shown only when the grid lets users
        /// resize rows. The drag-over handler goes on the grid, not the thin resizer, because the
        /// pointer leaves the resizer during the drag. Double-click reset runs through
        /// MouseLeftButtonDown and its ClickCount.
        /// </summary>
        private void AttachRowResizeEvents()
        {
            this.rowResizer = this.GetTemplateChild("PART_RowResizer") as Border;
            if (this.rowResizer != null && this.GridViewDataControl != null)
            {
                this.rowResizer.Visibility = this.GridViewDataControl.CanUserResizeRows ? Visibility.Visible : Visibility.Collapsed;

                DragDropManager.SetAllowDrag(this.rowResizer, this.GridViewDataControl.CanUserResizeRows);
                TouchManager.SetIsTouchHitTestVisible(rowResizer, false);

                DragDropManager.AddDragInitializeHandler(this.rowResizer, this.OnRowResizeDragInitialize);
                DragDropManager.AddGiveFeedbackHandler(this.rowResizer, this.OnRowResizeGiveFeedBack);
                DragDropManager.AddDragOverHandler(this.GridViewDataControl, this.OnRowResizeDragOver);
                this.rowResizer.MouseLeftButtonDown += this.OnRowResizeDoubleClicked;
            }
        }

        /// <summary>
        /// When the row gets a new item, the resize handlers are detached and the details provider
        /// is refreshed for it. The handlers are attached again by PrepareRow or OnApplyTemplate.
        /// </summary>
        protected override void OnItemChanged(object oldItem, object newItem)
        {
            base.OnItemChanged(oldItem, newItem);

            this.ResetEventsSubscriptionsAndUpdateDetailsProvider();
        }

        internal void ResetEventsSubscriptionsAndUpdateDetailsProvider()
        {
            this.DetachRowResizeEvents();
            this.UpdateDetailsProvider();
        }

        /// <summary>
        /// rowResizer is set to null in every case, so AttachRowResizeEvents must find the part
        /// again. The grid for the drag-over handler is found by walking up the visual tree.
        /// </summary>
        private void DetachRowResizeEvents()
        {
            if (this.rowResizer != null)
            {
                DragDropManager.RemoveDragInitializeHandler(this.rowResizer, this.OnRowResizeDragInitialize);
                DragDropManager.RemoveGiveFeedbackHandler(this.rowResizer, this.OnRowResizeGiveFeedBack);

                GridViewDataControl gridViewDataControl = this.ParentOfType<GridViewDataControl>();
                if (gridViewDataControl != null)
                {
                    DragDropManager.RemoveDragOverHandler(gridViewDataControl, this.OnRowResizeDragOver);
                }

                this.rowResizer.MouseLeftButtonDown -= this.OnRowResizeDoubleClicked;
            }
            this.rowResizer = null;            
        }

        /// <summary>
        /// The first of the Columns, which has IsValid == false, otherwise null.
        /// </summary>
        internal GridViewBoundColumnBase GetFirstInvalidColumn(GridViewValidationMode validationMode)
        {
            // Returns null when the row has no grid.
            if (this.GridViewDataControl == null)
            {
                return null;
            }
            // Only bound columns whose effective validation mode includes the requested mode are
            // checked, in Columns order. The first column whose value for the current item has
            // errors is returned, and its errors mark the row invalid.
            var columns = this.GridViewDataControl.Columns.OfType<GridViewBoundColumnBase>()
                .Where(c => c.GetEffectiveValidationMode().IsGridViewValidationModeSet(validationMode)).ToList();
            GridViewBoundColumnBase column = null;
            foreach (var c in columns)
            {
                var info = c.CreatePropertyInfoTuple(this.Item);
                var errors = c.GetValidationErrors(info.Item1, info.Item2);
                if (errors.Count() > 0)
                {
                    column = c;
                    DataErrors = errors;
                    this.HasInvalidCells = true;
                    this.IsRowValid = false;
                    break;
                }
            }

            // returning the Column with the DataErrorValidationResult returned by the Dataitem
            if (column == null && this.GridViewDataControl.ValidatesOnDataErrors.IsGridViewValidationModeSet(validationMode))
            {
                var errors = GridViewBoundColumnBase.GetDataErrorValidationErrors(this.Item, String.Empty);
                if (errors.Count() > 0)
                {
                    if (this.GridViewDataControl != null && this.GridViewDataControl.CurrentColumn.CanEdit(this.Item))
                    {
                        column = this.GridViewDataControl.CurrentColumn as GridViewBoundColumnBase;
                    }
                    else
                    {
                        var editableCell = this.Cells.OfType<GridViewCell>().Where(c => c.DataColumn != null && c.DataColumn.CanEdit(this.Item)).FirstOrDefault();
                        if (editableCell != null)
                        {
                            column = editableCell.DataColumn;
                        }
                    }
                    this.IsRowValid = false;
                    this.DataErrors = errors;                 
                }
            }

            return column;
        }

        /// <summary>
        /// Indent cells fill the space for group levels; UpdateIndentLevel sets their count.
        /// </summary>
        public override System.Windows.Controls.ContentControl CreateIndentItem()
        {
            return new GridViewIndentCell();
        }

        /// <summary>
        /// Order: style, cell element, properties, tooltip, validity check, current and selection
        /// state, visual cues, parent validity, and finally the cell's visual state, so it sees all
        /// earlier settings. This only sets HasInvalidCells to true, never back to false;
        /// PrepareRow does the reset.
        /// </summary>
        internal override void PrepareCell(GridViewCellBase cellBase, GridViewColumn column)
        {
            GridViewCell cell = cellBase as GridViewCell;
            if (cell != null && column != null)
            {
                this.PrepareCellStyle(column, cell);
                cell.SetCellElement();
                cell.PrepareCellProperties();
                cell.PrepareCellToolTip();

                if (this.DataContext != null
                    && ShouldUpdateValidState(this.GridViewDataControl)
                    && !cell.IsValid
                    //only the lowest level row which cell is invalid will change its visual state to invalid
                    //DataGridRow.IsValid property of the the upper rows in the hierarchical datagrid will return false, because
                    //the invalid row will tell the parent rows, it is valid
                    && !IsContainerInsertedRow(this.GridViewDataControl, this.DataContext))
                {
                    this.HasInvalidCells = true;
                }

                this.InitializeCellCurrentState(cell);
                this.InitializeCellSelectionState(cell);
                InitializeDisplayOfVisualCues(cell);
                this.SetValidationState(cell);

                cell.ChangeVisualState(false);
            }
            base.PrepareCell(cellBase, column);
        }

        /// <summary>
        /// A detached row always updates. Otherwise the grid's ValidatesOnDataErrors must include
        /// the flag for the row's mode: InEditMode while editing, InViewMode otherwise.
        /// </summary>
        private bool ShouldUpdateValidState(GridViewDataControl dataControl)
        {
            if (dataControl == null)
            {
                return true;
            }

            if (this.IsInEditMode)
            {
                return dataControl.ValidatesOnDataErrors.IsGridViewValidationModeSet(GridViewValidationMode.InEditMode);
            }

            return dataControl.ValidatesOnDataErrors.IsGridViewValidationModeSet(GridViewValidationMode.InViewMode);
        }

        /// <summary>
        /// True when the item is the collection's CurrentAddItem, the item being inserted.
        /// Object.Equals also handles a null item.
        /// </summary>
        internal static bool IsContainerInsertedRow(GridViewDataControl dataControl, object dataItem)
        {
            return dataControl != null && dataControl.Items != null && Object.Equals(dataControl.Items.CurrentAddItem, dataItem);
        }

        private void SetValidationState(GridViewCell cell)
        {
            if (cell != null)
            {
                cell.ParentRowValid = this.IsValid;
            }
        }

        private void InitializeCellSelectionState(GridViewCell cell)
        {
            if (this.GridViewDataControl != null)
            {
                this.GridViewDataControl.InitializeCellSelectionState(cell);
            }
        }

        private void InitializeCellCurrentState(GridViewCell cell)
        {
            if (this.GridViewDataControl != null)
            {
                this.GridViewDataControl.InitializeCellCurrentState(cell, this.Item);
            }
        }

        /// <summary>
        /// The column's CellStyle wins. Its CellStyleSelector is consulted only when there is no
        /// CellStyle and the row has a DataContext.
        /// </summary>
        private void PrepareCellStyle(GridViewColumn column, GridViewCell cell)
        {
            Style style = column.CellStyle;

            if (style == null && column.CellStyleSelector != null && this.DataContext != null && cell != null)
            {
                style = column.CellStyleSelector.SelectStyle(this.DataContext, cell);
            }

            if (style != null)
            {
                cell.SetValue(GridViewCell.StyleProperty, style);
            }
            else
            {
                //This is done to cover the following scenario:
                //The theme of the grid is set and after that a style is set on any of the columns. 
                //Then when the cell-style is cleared we should set the right theme
                Theme gridTheme = StyleManager.GetTheme(this);
                // With no style, the local style is cleared. When the cell's theme differs from
                // the row's and no selector is involved, the row's theme is copied, so the cleared
                // cell does not keep a stale theme.
                Theme cellTheme = StyleManager.GetTheme(cell);
                if (gridTheme != cellTheme && column.CellStyleSelector == null)
                {
                    StyleManager.SetTheme(cell, gridTheme);
                }
                cell.ClearValue(GridViewCell.StyleProperty);
            }
        }

        internal override void ClearCell(GridViewCellBase cellBase, GridViewColumn column)
        {
            // The base clears first, then a recycled cell drops its per-column values.
            base.ClearCell(cellBase, column);

            // WPF-22550: Calling ClearCell with column == null happens only when the cell is being recycled.
            if (column == null)
            {
                RecycleCell(cellBase);
            }
        }

        /// <summary>
        /// Clears the local style, background, content, IsCurrent flag and tooltip, so a reused
        /// cell carries nothing from its previous column or item.
        /// </summary>
        private static void RecycleCell(GridViewCellBase cellBase)
        {
            cellBase.ClearValue(GridViewCellBase.StyleProperty);
            cellBase.ClearValue(GridViewCellBase.BackgroundProperty);
            cellBase.ClearValue(GridViewCellBase.ContentProperty);
            ((GridViewCell)cellBase).ClearValue(GridViewCell.IsCurrentProperty);
            ToolTipService.SetToolTip(cellBase, null);
        }

        /// <summary>
        /// Editing is cancelled by the grid, which owns the edit transaction. The call does nothing
        /// while the row is detached.
        /// </summary>
        public virtual void CancelEdit()
        {
            if (this.GridViewDataControl != null)
            {
                this.GridViewDataControl.CancelRowEdit(this);
            }
        }

        /// <summary>
        /// Rows are the same when both exist and their DataContext values are the same reference.
        /// Two rows whose DataContext is null therefore count as the same.
        /// </summary>
        internal static bool AreRowsTheSame(GridViewRowItem rowA, GridViewRowItem rowB)
        {
            return rowA != null && rowB != null
                && rowA.DataContext == rowB.DataContext;
        }

        /// <summary>
        /// Edit mode is left first because UpdateRowIsValidState returns at once while IsInEditMode
        /// is true. Reversing the order would skip revalidation.
        /// </summary>
        internal virtual void SetOutOfEditMode()
        {
            this.IsInEditMode = false;
            this.UpdateRowIsValidState(false);
        }

        /// <summary>
        /// Empty in this class; virtual so derived rows can run steps when an edit ends.
        /// </summary>
        internal virtual void RowEditFinalize()
        {
        }

        /// <summary>
        /// Keeps the grid's RowInEditMode pointing at this row while it edits, and sets it to null
        /// when the row leaves edit mode. The visual state then switches between the edit and
        /// read-only states.
        /// </summary>
        private static void IsInEditModeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            GridViewRow row = dependencyObject as GridViewRow;
            GridViewDataControl dataControl = row.GridViewDataControl;
            if (dataControl != null)
            {
                dataControl.RowInEditMode = row.IsInEditMode ? row : null;
            }
            row.ChangeVisualState(false);
        }

        /// <summary>
        /// UI automation sees the row through a GridViewRowAutomationPeer.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GridViewRowAutomationPeer(this);
        }

        /// <summary>
        /// Tells automation clients about the selection change and updates the visual state. The
        /// details update is queued on the dispatcher so it runs after the current selection
        /// processing; details shown only when selected depend on IsSelected.
        /// </summary>
        protected override void SelectionPropertyChanged(object sender, DependencyPropertyChangedEventArgs rowSelectionArgs)
        {
            base.SelectionPropertyChanged(sender, rowSelectionArgs);
            if (this.GridViewDataControl != null)
            {
                this.GridViewDataControl.RaiseIsSelectedChangedAutomationEvent(this, (bool)rowSelectionArgs.NewValue);
            }
            this.ChangeVisualState(true);
            this.Dispatcher.BeginInvoke(new Action(this.UpdateDetailsProvider), DispatcherPriority.Normal);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A new template means new parts, so the cached expand button and presenters are
            // dropped and looked up again on demand.
            this.hierarchyExpandButton = null;
            this.detailsPresenter = null;
            this.hierarchyChildPresenter = null;

            this.UpdateIndentLevel();
            this.PropagateRowDetailsStyle();
            // Rows already expanded before the template existed get their child content now that
            // the presenter is available.
            this.PopulateHierarchyContent();
            this.ChangeVisualState(true);

            // The expand-button style can come from a selector that receives the item, so it is
            // applied only when the row has one.
            if (this.Item != null)
            {
                this.ApplyHierarchyExpandButtonStyle();                
            }
            
            this.AttachRowResizeEvents();
        }

        /// <summary>
        /// Reacts only to ClickCount of 2 or more. Marks the event handled when a row was found, so
        /// the click does not also start selection.
        /// </summary>
        private void OnRowResizeDoubleClicked(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount >= 2)
            {
                e.Handled = HandleRowResizeDoubleClick(sender);
            }
        }

        /// <summary>
        /// A double-click sets the presenter height to NaN so the cells size to content, and resets
        /// the index storage. There the NaN is replaced by the grid's RowHeight.
        /// </summary>
        private static bool HandleRowResizeDoubleClick(object sender)
        {
            UIElement senderElement = sender as UIElement;
            if (senderElement != null)
            {
                GridViewRow row = senderElement.ParentOfType<GridViewRow>();
                if (row != null)
                {
                    SetDataCellsPresenterHeight(row, double.NaN);
                    SetRowIndexStorageHeight(row, double.NaN);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Set by drag initialize and cleared at the end of each drag-over. Mouse-down and tap-down
        /// read it when deciding how selection is handled.
        /// </summary>
        private bool IsResizing
        {
            get;
            set;
        }

        /// <summary>
        /// The resizer is stored in the payload under the key UIElement. The drag-over handler on
        /// the grid can then find which row is being resized.
        /// </summary>
        private void OnRowResizeDragInitialize(object sender, DragInitializeEventArgs e)
        {
            e.AllowedEffects = System.Windows.DragDropEffects.All;
            UIElement senderElement = sender as UIElement;
            if (senderElement != null)
            {
                IDragPayload payload = DragPayload.GetDragPayload(null);
                if (payload != null)
                {
                    payload.SetData("UIElement", senderElement);
                    e.Data = payload;
                }
            }

            this.IsResizing = true;
            e.Handled = true;
        }

        /// <summary>
        /// Shows the vertical resize cursor for the whole drag and marks the feedback handled.
        /// </summary>
        private void OnRowResizeGiveFeedBack(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs args)
        {
            args.Handled = true;
            args.SetCursor(Cursors.SizeNS);
        }

        /// <summary>
        /// The offset is the pointer's Y relative to the resizer. Example: a 30-pixel row dragged
        /// 12 pixels down gives a new height of 42. The cells presenter is resized by the same
        /// offset, and when 42 is at least the grid's RowHeight, the row's fixed Height is removed
        /// and 42 goes to the panel's index storage.
        /// </summary>
        private void OnRowResizeDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            UIElement senderElement = DataObjectHelper.GetData(e.Data, "UIElement", false) as UIElement;
            if (senderElement != null)
            {
                GridViewRow row = senderElement.ParentOfType<GridViewRow>();
                if (row != null && row.GridViewDataControl != null)
                {
                    double verticalOffset = e.GetPosition(senderElement).Y;
                    double newHeight = row.ActualHeight + verticalOffset;

                    ResizeDataCellsPresenter(row, verticalOffset);

                    if (newHeight >= row.GridViewDataControl.RowHeight)
                    {
                        row.Height = double.NaN;
                        SetRowIndexStorageHeight(row, newHeight);
                    }
                }
            }
            this.IsResizing = false;
        }

        /// <summary>
        /// Also records the height per item in the grid's ItemHeightsStorage, which PrepareRow and
        /// EnsureDataCellsPresenterSize read back. When the row has no Item, the item is taken from
        /// the panel's generator.
        /// </summary>
        private static void SetDataCellsPresenterHeight(GridViewRow row, double newHeight)
        {
            row.CellsPresenter.Height = newHeight;
            
            GridViewVirtualizingPanel panel = row.ParentOfType<GridViewVirtualizingPanel>();
            if (panel != null)
            {
                object item = row.Item ?? panel.ItemContainerGenerator.ItemFromContainer(row);
                row.GridViewDataControl.ItemHeightsStorage.SetHeight(item, newHeight);
            }
        }

        /// <summary>
        /// Example with RowHeight 24 and MinHeight 0: ActualHeight 30 with offset -10 gives 20, not
        /// above 24, so 24. Offset +6 gives 36, kept. With MinHeight 28, offset -5 gives 25, raised
        /// to 28. NaN becomes MinHeight, or RowHeight if MinHeight is unset. A handler can cancel
        /// RowResizing to stop the change.
        /// </summary>
        private static void ResizeDataCellsPresenter(GridViewRow row, double verticalOffset)
        {
            if (row.GridViewDataControl == null)
                return;

            double newValue = row.CellsPresenter.ActualHeight + verticalOffset;
            if ((!double.IsNaN(row.MinHeight) && row.MinHeight != 0) || newValue > row.GridViewDataControl.RowHeight)
            {
                if (double.IsNaN(newValue))
                {
                    newValue = double.IsNaN(row.MinHeight) || row.MinHeight == 0 ? row.GridViewDataControl.RowHeight : row.MinHeight;
                }
                else if (newValue <= row.MinHeight)
                {
                    newValue = row.MinHeight;
                }
            }
            else
            {
                newValue = row.GridViewDataControl.RowHeight;
            }

            RowResizingEventArgs args = new RowResizingEventArgs(row, newValue);
            row.GridViewDataControl.OnRowResizing(args);

            if (args.Cancel)
            {
                return;
            }

            SetDataCellsPresenterHeight(row, newValue);
        }

        /// <summary>
        /// Raises RowResizing, and a cancel stops everything. Otherwise the panel's IndexStorage
        /// gets the new height at the row's container index, with NaN replaced by RowHeight.
        /// RowResized is raised even when no panel is found.
        /// </summary>
        private static void SetRowIndexStorageHeight(GridViewRow row, double newHeight)
        {
            if (row.GridViewDataControl == null)
            {
                return;
            }

            RowResizingEventArgs args = new RowResizingEventArgs(row, newHeight);
            row.GridViewDataControl.OnRowResizing(args);

            if (args.Cancel)
            {
                return;
            }

            GridViewVirtualizingPanel panel = row.ParentOfType<GridViewVirtualizingPanel>();
            if (panel != null)
            {
                int rowIndex = panel.ItemContainerGenerator.IndexFromContainer(row);
                if (double.IsNaN(newHeight))
                {
                    newHeight = row.GridViewDataControl.RowHeight;
                }
                panel.IndexStorage.Update(rowIndex, newHeight);
            }

            row.GridViewDataControl.OnRowResized(new RowResizedEventArgs(row));
        }

        /// <summary>
        /// The button's style is replaced only when a grid-level style or selector gives one;
        /// otherwise the template's own style stays.
        /// </summary>
        internal void ApplyHierarchyExpandButtonStyle()
        {
            Style effectiveStyle = this.EffectiveHierarchyExpandButtonStyle;
            if (effectiveStyle != null && this.HierarchyExpandButton != null)
            {
                this.HierarchyExpandButton.Style = effectiveStyle;
            }
        }

        /// <summary>
        /// A null result is not cached, so it is resolved again on each read until a style is
        /// found.
        /// </summary>
        internal Style EffectiveHierarchyExpandButtonStyle
        {
            get
            {
                if (this.effectiveHierarchyExpandButtonStyle == null)
                {
                    this.effectiveHierarchyExpandButtonStyle = this.GetEffectiveHierarchyExpandButtonStyle();
                }

                return this.effectiveHierarchyExpandButtonStyle;
            }
        }

        /// <summary>
        /// The grid's fixed style wins over its selector, and the selector gets the item and the
        /// button. With neither, null is returned and the button is made invisible to touch
        /// hit-testing.
        /// </summary>
        private Style GetEffectiveHierarchyExpandButtonStyle()
        {
            if (this.GridViewDataControl != null)
            {
                if (this.GridViewDataControl.HierarchyExpandButtonStyle != null)
                {
                    return this.GridViewDataControl.HierarchyExpandButtonStyle;
                }

                if (this.GridViewDataControl.HierarchyExpandButtonStyleSelector != null)
                {
                    return this.GridViewDataControl.HierarchyExpandButtonStyleSelector.SelectStyle(this.Item, this.HierarchyExpandButton);
                }

                if (this.HierarchyExpandButton != null)
                {
                    TouchManager.SetIsTouchHitTestVisible(this.HierarchyExpandButton, false);
                }
            }

            return null;
        }

        private void ClearEffectiveHierarchyExpandButtonStyle()
        {
            this.effectiveHierarchyExpandButtonStyle = null;
        }

        /// <summary>
        /// One indent per group descriptor. Example: grouping by two fields gives IndentLevel 2.
        /// </summary>
        internal virtual void UpdateIndentLevel()
        {
            if (this.GridViewDataControl != null)
            {
                this.IndentLevel = this.GridViewDataControl.GroupDescriptors.Count;
            }
        }

        /// <summary>
        /// A template set on the row itself wins over the grid's template and selector.
        /// </summary>
        public DataTemplate DetailsTemplate
        {
            get
            {
                return this.GetValue(GridViewRow.DetailsTemplateProperty) as DataTemplate;
            }
            set
            {
                this.SetValue(GridViewRow.DetailsTemplateProperty, value);
            }
        }

        /// <summary>
        /// With no provider yet, UpdateDetailsProvider may create one; otherwise only the template
        /// is swapped. A selected row also asks the grid to refresh its details provider.
        /// </summary>
        private static void OnDetailsTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewRow row = (GridViewRow)d;
            if (row.detailsProvider == null)
            {
                row.UpdateDetailsProvider();
            }
            else
            {
                row.detailsProvider.Template = row.EffectiveDetailsTemplate;
            }

            if (row.GridViewDataControl != null && row.IsSelected)
            {
                row.GridViewDataControl.UpdateDetailsProvider();
            }
        }

        /// <summary>
        /// Null means the grid's RowDetailsVisibilityMode decides; a value overrides it for this
        /// row.
        /// </summary>
        public Visibility? DetailsVisibility
        {
            get
            {
                return (Visibility?)this.GetValue(GridViewRow.DetailsVisibilityProperty);
            }
            set
            {
                this.SetValue(GridViewRow.DetailsVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Does nothing while SetValueNoCallback runs. The provider's resulting Visibility is
        /// compared with the requested one. If they differ, the property is set back to the
        /// provider's old visibility without reacting again. Example: asking for Visible and ending
        /// with Collapsed stores Collapsed, even if the property was null before.
        /// </summary>
        private static void OnDetailsVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewRow row = (GridViewRow)d;
            if (row.areHandlersSuspended)
            {
                return;
            }

            if (row.detailsProvider != null)
            {
                Visibility oldVisibility = row.detailsProvider.Visibility;
                Visibility newVisibility = row.EffectiveDetailsVisibility;
                row.detailsProvider.Visibility = newVisibility;
                row.EnsureDataCellsPresenterSize();

                if (row.detailsProvider.Visibility != newVisibility)
                {
                    row.SetValueNoCallback(GridViewRow.DetailsVisibilityProperty, oldVisibility);
                    return;
                }
            }

            if (row.GridViewDataControl != null && row.IsSelected)
            {
                row.GridViewDataControl.UpdateDetailsProvider();
            }
        }

        /// <summary>
        /// Pins the presenter to the stored height, or to its current ActualHeight when none is
        /// stored (0). Example: no stored height and ActualHeight 30 sets Height 30, so later
        /// layout changes in details or children do not resize the cells.
        /// </summary>
        internal void EnsureDataCellsPresenterSize()
        {
            if (this.CellsPresenter != null && this.GridViewDataControl != null)
            {
                double height = this.GridViewDataControl.ItemHeightsStorage.GetHeight(this.Item);
                this.CellsPresenter.Height = height == 0 ? this.CellsPresenter.ActualHeight : height;
            }
        }

        /// <summary>
        /// The try/finally clears the flag even when SetValue throws. Only the DetailsVisibility
        /// callback reads this field; the IsExpanded callback uses the separate
        /// AreHandlersSuspended property.
        /// </summary>
        internal void SetValueNoCallback(DependencyProperty property, object value)
        {
            this.areHandlersSuspended = true;
            try
            {
                this.SetValue(property, value);
            }
            finally
            {
                this.areHandlersSuspended = false;
            }
        }

        /// <summary>
        /// Public view of the provider; the private setter keeps it equal to the detailsProvider
        /// field.
        /// </summary>
        public IDetailsProvider DetailsProvider
        {
            get
            {
                return this.GetValue(GridViewRow.DetailsProviderProperty) as IDetailsProvider;
            }
            private set
            {
                this.SetValue(GridViewRow.DetailsProviderProperty, value);
            }
        }

        /// <summary>
        /// Combines the row's own template with the grid's, using the precedence in
        /// GetEffectiveDetailsTemplate.
        /// </summary>
        internal DataTemplate EffectiveDetailsTemplate
        {
            get
            {
                return this.GetEffectiveDetailsTemplate(this.DetailsTemplate, this.GridViewDataControl);
            }
        }

        /// <summary>
        /// Gets the effective DetailsTemplate for this row.
        /// </summary>
        /// <param name="localTemplate">The template defined locally in the row.</param>
        /// <param name="parentGrid">The parent data grid.</param>
        /// <returns>Returns the proper template that should be applied to this row element.</returns>
        internal DataTemplate GetEffectiveDetailsTemplate(DataTemplate localTemplate, GridViewDataControl parentGrid)
        {
            if (localTemplate != null)
            {
                return localTemplate;
            }

            // The selector is consulted only when the grid has no fixed RowDetailsTemplate. A
            // selector that returns null falls through to that template, which is then null as
            // well.
            if (parentGrid != null)
            {
                if (parentGrid.RowDetailsTemplate == null && parentGrid.RowDetailsTemplateSelector != null)
                {
                    var selectedTemplate = parentGrid.RowDetailsTemplateSelector.SelectTemplate(this.DataContext, this);
                    if (selectedTemplate != null)
                    {
                        return selectedTemplate;
                    }
                }

                return parentGrid.RowDetailsTemplate;
            }

            return null;
        }

        /// <summary>
        /// Virtual so derived rows can change the rule; the base combines the local value, the grid
        /// mode and IsSelected.
        /// </summary>
        internal virtual Visibility EffectiveDetailsVisibility
        {
            get
            {
                return GridViewRow.GetEffectiveDetailsVisibility(this.DetailsVisibility, this.GridViewDataControl, this.IsSelected);
            }
        }

        /// <summary>
        /// A local value wins. Otherwise the grid mode decides: VisibleWhenSelected gives Visible
        /// only for a selected row. A missing grid or any other mode gives Collapsed.
        /// </summary>
        internal static Visibility GetEffectiveDetailsVisibility(Visibility? localVisibility, GridViewDataControl parentGrid, bool isSelected)
        {
            if (localVisibility.HasValue)
            {
                return localVisibility.Value;
            }

            if (parentGrid != null)
            {
                switch (parentGrid.RowDetailsVisibilityMode)
                {
                    case GridViewRowDetailsVisibilityMode.Collapsed:
                        return Visibility.Collapsed;
                    case GridViewRowDetailsVisibilityMode.Visible:
                        return Visibility.Visible;
                    case GridViewRowDetailsVisibilityMode.VisibleWhenSelected:
                        if (!isSelected)
                        {
                            return Visibility.Collapsed;
                        }
                        return Visibility.Visible;
                }
            }

            return Visibility.Collapsed;
        }

        /// <summary>
        /// False for a detached row; otherwise the grid's AreRowDetailsFrozen value.
        /// </summary>
        internal bool AreDetailsFrozen
        {
            get
            {
                return this.GridViewDataControl != null && this.GridViewDataControl.AreRowDetailsFrozen;
            }
        }

        /// <summary>
        /// The provider's template is cleared before both references are dropped, so the next
        /// UpdateDetailsProvider call builds a fresh provider.
        /// </summary>
        internal void ClearDetailsProvider()
        {
            if (this.detailsProvider != null)
            {
                this.detailsProvider.Template = null;
            }

            this.detailsProvider = null;
            this.DetailsProvider = null;
        }

        /// <summary>
        /// With the content and presenter reference cleared, PopulateHierarchyContent builds new
        /// child content the next time the row is expanded.
        /// </summary>
        internal void ClearHierarchy()
        {
            if (this.HierarchyChildPresenter != null)
            {
                this.HierarchyChildPresenter.Content = null;
            }

            this.ChildDataControls.Clear();
            this.HierarchyChildPresenter = null;
        }

        internal void UpdateDetailsProvider()
        {
            this.UpdateDetailsProvider(false);
        }

        /// <summary>
        /// A provider is created when forced, which replaces any existing one, or when none exists
        /// and a template is available. It receives the row's load, unload and visibility
        /// callbacks. An existing provider then has its template, frozen flag, data context and
        /// visibility refreshed from the current effective values.
        /// </summary>
        internal void UpdateDetailsProvider(bool forceCreation)
        {
            if (forceCreation || (this.detailsProvider == null && this.EffectiveDetailsTemplate != null))
            {
                this.detailsProvider = new DetailsProvider(
                    this.EffectiveDetailsTemplate,
                    this.EffectiveDetailsVisibility,
                    this.DataContext,
                    this.AreDetailsFrozen,
                    this.OnLoadingDetails,
                    this.OnUnloadingDetails,
                    this.OnDetailsVisibilityChanging,
                    this.OnDetailsVisibilityChanged);

                this.DetailsProvider = this.detailsProvider;
            }

            if (this.detailsProvider != null)
            {
                this.detailsProvider.Template = this.EffectiveDetailsTemplate;
                this.detailsProvider.AreFrozen = this.AreDetailsFrozen;
                this.detailsProvider.DataContext = this.DataContext;
                this.detailsProvider.Visibility = this.EffectiveDetailsVisibility;
            }
        }

        /// <summary>
        /// Looked up from the template on first use and reset by OnApplyTemplate.
        /// </summary>
        internal DetailsPresenter DetailsPresenter
        {
            get
            {
                if (this.detailsPresenter == null)
                {
                    this.detailsPresenter = this.GetTemplateChild("PART_DetailsPresenter") as DetailsPresenter;
                }

                return this.detailsPresenter;
            }
        }

        /// <summary>
        /// Searched by name among the row's descendants rather than through GetTemplateChild,
        /// taking the first match. A null result is searched again on the next read; a found button
        /// stays cached until OnApplyTemplate.
        /// </summary>
        internal virtual GridViewToggleButton HierarchyExpandButton
        {
            get
            {
                if (this.hierarchyExpandButton == null)
                {
                    this.hierarchyExpandButton =
                        (from b in this.ChildrenOfType<GridViewToggleButton>()
                         where b.Name == "PART_HierarchyExpandButton"
                         select b).FirstOrDefault();
                }

                return this.hierarchyExpandButton;
            }
        }

        /// <summary>
        /// The grid's RowDetailsStyle wins over its selector. With neither, the presenter's current
        /// style is left as it is.
        /// </summary>
        internal void PropagateRowDetailsStyle()
        {
            if (this.DetailsPresenter!= null && this.GridViewDataControl != null)
            {
                if (this.GridViewDataControl.RowDetailsStyle != null)
                {
                    this.DetailsPresenter.Style = this.GridViewDataControl.RowDetailsStyle;
                }
                else if (this.GridViewDataControl.RowDetailsStyleSelector != null)
                {
                    this.DetailsPresenter.Style = this.GridViewDataControl.RowDetailsStyleSelector.SelectStyle(this.DataContext, this);
                }
            }
        }

        /// <summary>
        /// Called by the details provider when details content loads. The GotFocus handler lets the
        /// grid track focus inside the details.
        /// </summary>
        internal void OnLoadingDetails(FrameworkElement detailsElement)
        {
            if (this.DetailsPresenter != null)
            {
                this.DetailsPresenter.GotFocus += new RoutedEventHandler(DetailsPresenter_GotFocus);
            }

            if (this.GridViewDataControl != null)
            {
                this.GridViewDataControl.OnLoadingRowDetails(this, detailsElement);
            }
        }

        /// <summary>
        /// Focus entering the details of a row that is not the one being edited commits the pending
        /// edit first; the commit result is not checked. Then the grid is told focus is in a row
        /// detail.
        /// </summary>
        private void DetailsPresenter_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.GridViewDataControl != null)
            {
                if (!Object.Equals(this.GridViewDataControl.RowInEditMode, this))
                {
                    this.GridViewDataControl.CommitEdit();
                }

                this.GridViewDataControl.FocusIsInRowDetail = true;
            }
        }

        /// <summary>
        /// Removes the GotFocus handler added on load and forwards the unload to the grid.
        /// </summary>
        internal void OnUnloadingDetails(FrameworkElement detailsElement)
        {
            if (this.DetailsPresenter != null)
            {
                this.DetailsPresenter.GotFocus -= new RoutedEventHandler(DetailsPresenter_GotFocus);
            }

            if (this.GridViewDataControl != null)
            {
                this.GridViewDataControl.OnUnloadingRowDetails(this, detailsElement);
            }
        }

        /// <summary>
        /// Returns false when detached; otherwise the grid's result for the requested visibility.
        /// </summary>
        internal bool OnDetailsVisibilityChanging(Visibility? newVisibility)
        {
            return this.GridViewDataControl != null && this.GridViewDataControl.OnRowDetailsVisibilityChanging(this, newVisibility);
        }

        internal void OnDetailsVisibilityChanged(FrameworkElement detailsElement)
        {
            if (this.GridViewDataControl != null)
            {
                this.GridViewDataControl.OnRowDetailsVisibilityChanged(this, detailsElement);
            }
        }

        /// <summary>
        /// Only changes raised by the owning grid, for targets that update rows, reach
        /// OnParentGridPropertyChanged.
        /// </summary>
        internal override void NotifyPropertyChanged(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            base.NotifyPropertyChanged(d, propertyName, e, target);
            if (GridViewPropertyUpdater.ShouldUpdateRows(target) && d == this.GridViewDataControl)
            {
                this.OnParentGridPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Losing hierarchy collapses the row through IsExpanded, so the normal cancellable change
        /// path runs.
        /// </summary>
        protected override void OnHasHierarchyChanged()
        {
            if (!this.HasHierarchy)
            {
                this.IsExpanded = false;
            }
        }

        /// <summary>
        /// Details-related grid properties refresh the provider, and SelectionUnit recomputes
        /// whether cues display. Other names are ignored.
        /// </summary>
        private void OnParentGridPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "RowDetailsTemplate":
                case "RowDetailsVisibilityMode":
                case "AreRowDetailsFrozen":
                    this.UpdateDetailsProvider();
                    break;
                case "SelectionUnit":
                    this.UpdateDisplayOfVisualCues();
                    break;                    
            }
        }

        /// <summary>
        /// MouseOver depends on IsMouseOver, so entering and leaving re-evaluate the visual states.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            this.ChangeVisualState(true);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.ChangeVisualState(true);
        }

        internal override void ChangeVisualState(bool useTransitions)
        {
            // CommonStates is updated only for unselected rows; a selected row keeps its previous
            // common state.
            if (!this.IsSelected)
            {
                if (this.ShouldEnterMouseOverState())
                {
                    GridVisualStates.GoToState(this, useTransitions, "MouseOver");
                }
                else
                {
                    GridVisualStates.GoToState(this, useTransitions, "Normal");
                }
            }

            if (this.IsSelected)
            {
                // Other rows inside this row (children or details) that belong to the same grid
                // are set to Unfocused, so only this row shows focus cues.
                var allRows = this.ChildrenOfType<GridViewRow>().Where(r => r != this && r.GridViewDataControl == this.GridViewDataControl);
                foreach (var row in allRows)
                {
                    GridVisualStates.GoToState(row, useTransitions, "Unfocused");
                }
                if (this.ShouldEnterSelectedState())
                {
                    // When the grid lacks focus and EnableLostFocusSelectedState is on, the row
                    // goes to Normal and then tries SelectedUnfocused. If the template has no such
                    // state, the plain Selected state is used.
                    if (this.GridViewDataControl != null && !this.GridViewDataControl.ContainsFocus && this.GridViewDataControl.EnableLostFocusSelectedState)
                    {
                        GridVisualStates.GoToState(this, useTransitions, "Normal");
                        bool selectedUnfocusedElementWasFound = GridVisualStates.GoToState(this, useTransitions, "SelectedUnfocused");
                        if (!selectedUnfocusedElementWasFound)
                        {
                            this.GoToSelectedState(useTransitions);
                        }
                        else
                        {
                            GridVisualStates.GoToState(this, useTransitions, "RowIndicatorSelectionNormalState");
                        }
                    }
                    else
                    {
                        this.GoToSelectedState(useTransitions);                        
                    }
                }
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "Unselected");
            }

            // The current row shows Focused. When it is not selected, the row indicator is reset
            // to its normal look.
            if (this.IsCurrent)
            {
                var allRows = this.ChildrenOfType<GridViewRow>().Where(r => r != this && r.GridViewDataControl == this.GridViewDataControl);
                foreach (var row in allRows)
                {
                    GridVisualStates.GoToState(row, useTransitions, "Unfocused");
                }
                GridVisualStates.GoToState(this, useTransitions, "Focused");

                if (!this.IsSelected)
                {
                    GridVisualStates.GoToState(this, useTransitions, "RowIndicatorSelectionNormalState");
                }
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "Unfocused");
            }

            // Four combinations of validity and edit mode. Example: invalid while editing gives
            // RowValid with InvalidEditMode, and invalid while viewing gives RowInvalid with
            // ReadOnlyMode.
            if (this.ShouldEnterInValidState())
            {
                if (this.IsInEditMode)
                {
                    GridVisualStates.GoToState(this, useTransitions, "RowValid"); 
                    GridVisualStates.GoToState(this, useTransitions, "InvalidEditMode");
                }
                else
                {
                    GridVisualStates.GoToState(this, useTransitions, "RowInvalid");
                    GridVisualStates.GoToState(this, useTransitions, "ReadOnlyMode");
                }
            }
            else
            {
                if (this.IsInEditMode)
                {
                    GridVisualStates.GoToState(this, useTransitions, "RowValid");
                    GridVisualStates.GoToState(this, useTransitions, "EditMode"); 
                }
                else
                {
                    GridVisualStates.GoToState(this, useTransitions, "RowValid");
                    GridVisualStates.GoToState(this, useTransitions, "ReadOnlyMode");
                }
            }
        }

        /// <summary>
        /// The row indicator's selected state is entered only while the row is selected; the
        /// Selected state itself is always requested.
        /// </summary>
        private void GoToSelectedState(bool useTransitions)
        {
            if (this.IsSelected)
            {
                GridVisualStates.GoToState(this, useTransitions, "RowIndicatorSelectionState");
            }

            GridVisualStates.GoToState(this, useTransitions, "Selected");
        }

        /// <summary>
        /// Selection, mouse-over and invalid states are each shown only while DisplayVisualCues is
        /// true.
        /// </summary>
        internal bool ShouldEnterSelectedState()
        {
            return this.IsSelected && this.DisplayVisualCues;
        }

        private bool ShouldEnterMouseOverState()
        {
            return this.IsMouseOver && this.DisplayVisualCues;
        }

        internal bool ShouldEnterInValidState()
        {
            return !this.IsValid && this.DisplayVisualCues;
        }

        /// <summary>
        /// Alternation changes can switch the row's look, so the visual states are refreshed.
        /// </summary>
        protected override void OnIsAlternatingChanged(bool oldValue, bool newValue)
        {
            this.ChangeVisualState(true);
        }

		/// <summary>
		/// Checks the focused element of the row's focus scope. Focus on an element that is not a
		/// FrameworkElement also counts as outside the row.
		/// </summary>
		internal bool FocusIsOutOfRow()
		{
			FrameworkElement focusedElement = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) as FrameworkElement;
			if (focusedElement != null && this.IsAncestorOf(focusedElement))
			{
				return false;
			}

			return true;
		}

        /// <summary>
        /// Returns false when detached; otherwise the grid's commit result for this row.
        /// </summary>
        public bool CommitEdit()
        {
            return GridViewDataControl != null && GridViewDataControl.CommitRowEdit(this);
        }

        /// <summary>
        /// Editing events are raised on the grid rather than the row, so handlers attached to the
        /// grid receive them.
        /// </summary>
        internal void RaiseRowRelatedEditingEvent(RadRoutedEventArgs args)
        {
            if (this.GridViewDataControl != null)
            {
                this.GridViewDataControl.RaiseEvent(args);
            }
        }

        internal void SetParentGrid(RadGridView gridView)
        {
            this.GridViewDataControl = gridView;
        }

        /// <summary>
        /// Edit mode is set before searching for a column. With no editable column, the first cell
        /// gets focus once rendering has run.
        /// </summary>
        public virtual void BeginEdit()
        {
            if (this.GridViewDataControl != null)
            {
                this.IsInEditMode = true;
                GridViewColumn columnToEdit = this.GridViewDataControl.GetFirstEditableColumn();

                if (columnToEdit != null)
                {
                    this.BeginEdit(columnToEdit);
                }
                else
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                    {
                        this.FocusFirstVisibleCell();
                    }));
                }
            }
        }

        /// <summary>
        /// Cells holds only realized cells, so index 0 is the first one present, not necessarily
        /// the first column.
        /// </summary>
        private void FocusFirstVisibleCell()
        {
            if (this.Cells.Count > 0)
            {
                this.Cells[0].SetFocus();
            }
        }

        /// <summary>
        /// The cell edit is queued at Render priority so the cells exist once the row has entered
        /// edit mode.
        /// </summary>
        internal void BeginEdit(GridViewColumn columnToEdit)
        {
            this.IsInEditMode = true;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                this.BeginEditByColumn(columnToEdit);
            }));
        }

        /// <summary>
        /// The column is scrolled into view first so a virtualized cell gets created. No cell
        /// matching the column means no edit starts.
        /// </summary>
        internal void BeginEditByColumn(GridViewColumn columnToEdit)
        {
            if (this.Cells.Count > 0)
            {
                if (this.GridViewDataControl != null)
                {
                    this.GridViewDataControl.ScrollColumnIntoView(columnToEdit);
                }

                GridViewCell cell = this.Cells.FirstOrDefault(c => c.Column == columnToEdit) as GridViewCell;

                if (cell != null)
                {
                    cell.BeginEdit();
                }
            }
            else
            {
                // No cells yet: the handler waits for one LayoutUpdated, removes itself, and
                // retries at Render priority. This repeats until cells exist.
                EventHandler layoutUpdateHandler = null;
                layoutUpdateHandler = delegate(object sender, EventArgs args)
                {
                    this.LayoutUpdated -= layoutUpdateHandler;
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                    {
                        this.BeginEditByColumn(columnToEdit);
                    }));
                };
                this.LayoutUpdated += layoutUpdateHandler;
            }
        }

        /// <summary>
        /// Matches by substring, so the property name Name also matches a data member FirstName.
        /// The first realized cell in Cells order wins. An empty name or a missing grid returns
        /// false.
        /// </summary>
        internal bool TryGetCellFromPropertyName(string propertyName, out GridViewCell gridViewCell)
        {
            Func<GridViewBoundColumnBase, bool> dataMemberNameContains = c => c.GetDataMemberName().Contains(propertyName);

            var gridView = this.GridViewDataControl;

            if (!String.IsNullOrEmpty(propertyName) && gridView != null)
            {
                gridViewCell = this.Cells.OfType<GridViewCell>().Where(c => c.DataColumn != null).FirstOrDefault(c => dataMemberNameContains(c.DataColumn));

                return gridViewCell != null;
            }

            gridViewCell = null;
            return false;
        }

        /// <summary>
        /// A column scrolled out of view has no realized cell, so after a miss the column is
        /// scrolled in and the search repeated. The result can still be null.
        /// </summary>
        public GridViewCell GetCellFromPropertyName(string propertyName)
        {
            if (propertyName == null)
            {
                return null;
            }

            GridViewCell gridViewCell;
            if (TryGetCellFromPropertyName(propertyName, out gridViewCell))
            {
                return gridViewCell;
            }

            ScrollColumnIntoViewByPropertyName(propertyName);
            this.TryGetCellFromPropertyName(propertyName, out gridViewCell);

            return gridViewCell;
        }

        /// <summary>
        /// Scrolls to the first bound column whose data member name contains the property name,
        /// using the same substring rule.
        /// </summary>
        private void ScrollColumnIntoViewByPropertyName(string propertyName)
        {
            var gridView = this.GridViewDataControl;

            if (gridView != null)
            {                
                GridViewBoundColumnBase propertyColumn =
                    gridView.Columns.OfType<GridViewBoundColumnBase>().FirstOrDefault(c => c.GetDataMemberName().Contains(propertyName));

                if (propertyColumn != null)
                {
                    gridView.ScrollColumnIntoView(propertyColumn);
                }
            }
        }

        /// <summary>
        /// The item and grid are captured when the call is made, and the processing is queued on
        /// the dispatcher. It runs only if the given item equals the row's item at the time of the
        /// call.
        /// </summary>
        internal void BeginProcessDataItemPropertyChanged(object dataItem, string propertyName)
        {
            object oldItem = this.Item;
            GridViewDataControl grid = GridViewDataControl;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (object.Equals(dataItem, oldItem))
                {
                    this.ProcessDataItemPropertyChanged(grid, dataItem, propertyName);
                }
            }));
        }

        /// <summary>
        /// An empty property name makes every cell re-read its value.
        /// </summary>
        internal void ForceDataItemUpdate()
        {
            this.ProcessDataItemPropertyChanged(this.GridViewDataControl, this.Item, String.Empty);
        }

        /// <summary>
        /// Each cell's column is told about the change, and data cells get their style and tooltip
        /// recomputed, since selectors can depend on the new values. Validity is then rechecked.
        /// The hierarchy presenter reference is dropped before the row style is applied again, and
        /// details are refreshed last.
        /// </summary>
        internal virtual void ProcessDataItemPropertyChanged(GridViewDataControl grid, object dataItem, string propertyName)
        {
            foreach (GridViewCellBase cell in this.Cells)
            {
                cell.Column.OnDataItemPropertyChanged(cell, propertyName);
                GridViewCell gridViewCell = cell as GridViewCell;
                if (gridViewCell != null)
                {
                    this.PrepareCellStyle(gridViewCell.Column, gridViewCell);
                    gridViewCell.PrepareCellToolTip();
                }
            }
            this.UpdateRowIsValidState(true);

            if (this.GridViewDataControl != null)
            {
                this.hierarchyChildPresenter = null;
                this.GridViewDataControl.ApplyRowStyle(this);
            }

            this.UpdateDetailsProvider();
        }

        /// <summary>
        /// Any non-empty set of names leads to a full refresh with an empty name; a null or empty
        /// set does nothing.
        /// </summary>
        internal virtual void ProcessDataItemPropertyChanged(GridViewDataControl grid, object dataItem, IEnumerable<string> propertyNames)
        {
            if (propertyNames != null && propertyNames.Count() > 0)
            {
                this.ProcessDataItemPropertyChanged(grid, dataItem, String.Empty);
            }
        }

        /// <summary>
        /// Skipped during edit mode. In view-mode validation, the item's data errors replace
        /// DataErrors, and IsRowValid comes from the merged Errors, which also includes user
        /// errors. Example: one user error and no data errors gives IsRowValid false. Cell validity
        /// is then folded in, and the HasInvalidCells setter recomputes IsValid and Errors once
        /// more.
        /// </summary>
        internal virtual void UpdateRowIsValidState(bool changeIsDataRelated)
        {
            if (this.IsInEditMode)
            {
                return;
            }

            if (this.GridViewDataControl != null && this.GridViewDataControl.ValidatesOnDataErrors.IsGridViewValidationModeSet(GridViewValidationMode.InViewMode))
            {
                var errors = GridViewDataControl.GetAllDataErrorsForItem(this.DataContext);
                if (errors != null)
                {
                    var list = new List<string>();
                    list.AddRange(errors);
                    this.DataErrors = list;
                    this.IsRowValid = this.Errors.Count() == 0;
                }
            }

            bool cellsAreInvalid = this.Cells.OfType<GridViewCell>().Any(c => !c.IsValid);
            this.IsValid = this.IsRowValid && !cellsAreInvalid;
           
            if (cellsAreInvalid)
            {
                this.HasInvalidCells = true;
            }
            else
            {
                this.HasInvalidCells = false;
            }
        }

        /// <summary>
        /// Does nothing until the cells presenter exists.
        /// </summary>
        internal void ScrollCellIntoView(int index)
        {
            DataCellsPresenter presenter = this.CellsPresenter;
            if (presenter != null)
            {
                presenter.ScrollCellIntoView(index);
            }
        }

        /// <summary>
        /// Rows of this type can always be selected.
        /// </summary>
        protected internal override bool IsSelectable()
        {
            return true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Selection changes only if any edit in another row commits. Clicks on the
            // frozen-columns splitter leave selection alone. The flag passed to the grid is true
            // when no resize is running and the click did not start on the resizer.
            if (this.GridViewDataControl != null && !Object.Equals(this, this.GridViewDataControl.RowInEditMode) && this.GridViewDataControl.CommitEdit())
            {
                FrozenColumnsSplitter freezingSplitter = e.OriginalSource as FrozenColumnsSplitter ?? (e.OriginalSource as FrameworkElement).ParentOfType<FrozenColumnsSplitter>();
                if (this.GridViewDataControl != null && freezingSplitter == null)
                {
                    bool isResizingButton = this.IsResizing == false && e.OriginalSource != this.rowResizer;
                    this.GridViewDataControl.HandleMouseDownSelection(this, isResizingButton, e.GetPosition(this.GridViewDataControl));
                }
            }

            // A current cell is ensured even when selection did not change, and the grid takes
            // focus if focus is outside it. The event is marked handled in every case.
            this.MakeFirstEnabledCellCurrent();

            if (this.GridViewDataControl != null && !GridViewCell.FocusIsInElement(this.GridViewDataControl))
            {
                this.GridViewDataControl.Focus();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Touch version of mouse-down. The splitter and the resizer are found by hit-testing at
        /// the tap position, and nothing is marked handled.
        /// </summary>
        internal override void OnTapDown(Point position, int tapCount)
        {
            if (this.GridViewDataControl != null && !Object.Equals(this, this.GridViewDataControl.RowInEditMode) && this.GridViewDataControl.CommitEdit())
            {
                FrozenColumnsSplitter freezingSplitter = GridViewDataControl.GetElementsInHostCoordinates<FrozenColumnsSplitter>(position).FirstOrDefault();
                if (this.GridViewDataControl != null && freezingSplitter == null)
                {
                    bool isResizingButton = this.IsResizing == false && !GridViewDataControl.GetElementsInHostCoordinates<UIElement>(position).Contains(rowResizer);
                    this.GridViewDataControl.HandleMouseDownSelection(this, isResizingButton, position);
                }
            }

            this.MakeFirstEnabledCellCurrent();

            if (this.GridViewDataControl != null && !GridViewCell.FocusIsInElement(this.GridViewDataControl))
            {
                this.GridViewDataControl.Focus();
            }
        }

        internal void MakeFirstEnabledCellCurrent()
        {
            if (this.GridViewDataControl == null)
            {
                return;
            }

            // An existing current cell in this row is kept. Nothing changes while the grid is
            // editing or the row has no cells.
            GridViewCell currentCell = this.GridViewDataControl.CurrentCell;

            // If there isn't a valid current cell, then make the first enabled cell as default
            if (!this.IsCurrentCellInRow(currentCell) && !this.GridViewDataControl.IsInEditMode && this.Cells.Count > 0)
            {
                GridViewCell newCurrentCell = null;

                // Candidates are enabled cells in visible columns whose tab-stop mode includes
                // StopInViewMode. The lowest DisplayIndex wins. Example: indices 3, 1 (disabled)
                // and 2 give the cell at index 2.
                var result = from c in this.Cells.Cast<GridViewCell>()
                             where c.IsEnabled && c.Column.IsVisible
                             && c.Column.TabStopMode.IsGridViewTabStopSet(GridViewTabStop.StopInViewMode)
                             select c;
                if (result.Count() > 0)
                {
                    newCurrentCell = result.OrderBy(c => c.Column.DisplayIndex).FirstOrDefault();
                }
               
                if (newCurrentCell != null)
                {
                    newCurrentCell.IsCurrent = true;
                }
            }
        }

        /// <summary>
        /// A null current cell is never in this row; otherwise the cell's ParentRow must be this
        /// row.
        /// </summary>
        private bool IsCurrentCellInRow(GridViewCell currentCell)
        {
            if (currentCell == null)
            {
                return false;
            }

            return Object.Equals(currentCell.ParentRow, this);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // The grid is found through the visual tree. A row in edit mode does not change
            // selection on mouse-up, and the event is handled whenever a grid is found.
            GridViewDataControl gridView = this.ParentOfType<GridViewDataControl>();
            if (gridView != null)
            {
                if (gridView != null && !this.IsInEditMode)
                {
                    gridView.HandleMouseUpSelection(this);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Touch version of mouse-up, with the same edit-mode rule and nothing marked handled.
        /// </summary>
        internal override void OnTapUp(Point position)
        {
            GridViewDataControl gridView = this.ParentOfType<GridViewDataControl>();
            if (gridView != null)
            {
                if (gridView != null && !this.IsInEditMode)
                {
                    gridView.HandleMouseUpSelection(this);
                }
            }
        }

        /// <summary>
        /// The grid is the selector that decides selection for this row.
        /// </summary>
        internal override Telerik.Windows.Data.Selection.ISelectorInternal GetSelector()
        {
            return this.GridViewDataControl;
        }

        /// <summary>
        /// Done when the row is released: base clearing, then style reset, validation reset and
        /// resize handler removal.
        /// </summary>
        internal override void ClearRow(GridViewDataControl owningDataGrid)
        {
            base.ClearRow(owningDataGrid);
            this.ClearRowStyle(owningDataGrid);
            this.MarkRowAsValid();
            this.DetachRowResizeEvents();
        }

        /// <summary>
        /// Resets the error sources and every cell's IsValid. The last assignment rebuilds Errors
        /// from two null sources, so Errors ends as an empty list.
        /// </summary>
        internal void MarkRowAsValid()
        {
            this.IsValid = true;
            this.HasInvalidCells = false;
            this.DataErrors = null;
            this.UserErrors = null;

            foreach (GridViewCell cell in this.Cells.OfType<GridViewCell>())
            {
                cell.IsValid = true;
            }
        }
 
        /// <summary>
        /// The background is cleared only when the alternate background, not an alternate style,
        /// supplied it. The cached expand-button style is dropped because a selector may give a
        /// different one for the next item.
        /// </summary>
        internal void ClearRowStyle(GridViewDataControl owningDataGrid)
        {
            if (this.ShouldClearRowBackground(owningDataGrid))
            {
                this.ClearValue(GridViewCell.BackgroundProperty);
            }

            if (this.ShouldClearRowStyle(owningDataGrid))
            {
                this.ClearValue(GridViewCell.StyleProperty);
            }

            this.ClearEffectiveHierarchyExpandButtonStyle();
        }

        /// <summary>
        /// True only for alternating rows whose look comes from AlternateRowBackground with no
        /// AlternateRowStyle.
        /// </summary>
        private bool ShouldClearRowBackground(GridViewDataControl owningDataGrid)
        {
            return this.IsAlternating
                   && owningDataGrid.AlternateRowStyle == null
                   && owningDataGrid.AlternateRowBackground != null;
        }

        /// <summary>
        /// With alternation, alternating rows clear when an alternate style or selector exists, and
        /// other rows when a row style or selector exists. Without alternation, only a
        /// selector-produced style (RowStyleSelector set, RowStyle null) is cleared.
        /// </summary>
        private bool ShouldClearRowStyle(GridViewDataControl owningDataGrid)
        {
            if (owningDataGrid.AlternationCount > 0)
            {
                if (this.IsAlternating)
                {
                    return owningDataGrid.AlternateRowStyle != null || owningDataGrid.AlternateRowStyleSelector != null;
                }

                return owningDataGrid.RowStyle != null || owningDataGrid.RowStyleSelector != null;
            }

            return owningDataGrid.RowStyle == null && owningDataGrid.RowStyleSelector != null;
        }
 
        /// <summary>
        /// Shows the bound item when there is one, which helps when inspecting rows.
        /// </summary>
        public override string ToString()
        {
            if (this.Item != null)
            {
                return String.Format("[GVR: Item={0};]", this.Item.ToString());
            }
            else
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// The cell is taken by the current column's DisplayIndex from the cells panel and marked
        /// current. It does nothing when that cell is not realized or is not a GridViewCell.
        /// </summary>
        internal void UpdateCurrentCell()
        {
            if (this.GridViewDataControl != null && this.CellsPresenter != null
                && this.CellsPresenter.GridViewCellsPanel != null && this.GridViewDataControl.CurrentColumn != null)
            {
                GridViewCell cell = this.CellsPresenter.GridViewCellsPanel.CellFromIndex(this.GridViewDataControl.CurrentColumn.DisplayIndex) as GridViewCell;
                if (cell != null)
                {
                    cell.IsCurrent = true;
                }
            }
        }

        /// <summary>
        /// Suspends only the IsExpanded callback, used around the rollback. It is separate from the
        /// areHandlersSuspended field that guards DetailsVisibility.
        /// </summary>
        private bool AreHandlersSuspended
        {
            get;
            set;
        }

        internal void SuspendHandlers()
        {
            this.AreHandlersSuspended = true;
        }

        internal void ResumeHandlers()
        {
            this.AreHandlersSuspended = false;
        }

        /// <summary>
        /// The grid decides whether rows show visual cues; the row only stores the answer.
        /// </summary>
        internal void UpdateDisplayOfVisualCues()
        {
            if (this.GridViewDataControl == null)
            {
                return;
            }

            this.DisplayVisualCues = this.GridViewDataControl.ShouldRowDisplayVisualCues();
        }

        /// <summary>
        /// Each cell computes its own display of visual cues.
        /// </summary>
        internal static void InitializeDisplayOfVisualCues(GridViewCell cell)
        {
            if (cell != null)
            {
                cell.UpdateDisplayOfVisualCues();
            }
        }

        /// <summary>
        /// A row with zero desired height never counts as visible. Example with a 400-pixel
        /// viewport and 20-pixel rows: Y=380 gives 400-400=0, visible; Y=390 gives 410-400=10, not
        /// visible unless Y is 0. A negative Y also needs more than 1 pixel below the top: Y=-10
        /// passes, Y=-30 fails.
        /// </summary>
        bool IScrollContentElement.IsInViewport(IScrollInfo scrollInfo, UIElement element)
        {
            GeneralTransform transform = element.TransformToVisualSafe(scrollInfo as UIElement);
            Point rowPositionInViewport = transform.Transform(new Point(0, 0));
            double rowHeight = element.DesiredSize.Height;

            if (rowHeight == 0)
            {
                return false;
            }

            bool result = (Math.Abs(rowPositionInViewport.Y + rowHeight) - Math.Abs(scrollInfo.ViewportHeight)) < 1 || rowPositionInViewport.Y == 0;

            if (rowPositionInViewport.Y < 0)
            {
                result = result && rowPositionInViewport.Y + rowHeight > 1;
            }

            return result;
        }

        /// <summary>
        /// DataContext is set before the grid prepares the container, so preparation sees the new
        /// item.
        /// </summary>
        void IVirtualizedContainer.Prepare(object item, GridViewDataControl parentGrid)
        {
            this.SetValue(GridViewRow.DataContextProperty, item);
            ((IGeneratorHost)parentGrid).PrepareItemContainer(this, item);
        }

        /// <summary>
        /// The grid clears the container for the item currently bound to the row.
        /// </summary>
        void IVirtualizedContainer.Clear(GridViewDataControl parentGrid)
        {
            ((IGeneratorHost)parentGrid).ClearContainerForItem(this, this.Item);
        }

        object IVirtualizedContainer.Item
        {
            get { return this.Item; }
        }

        UIElement IVirtualizedContainer.Container
        {
            get { return this; }
        }

        Type IVirtualizedContainer.ContainerType
        {
            get { return this.GetType(); }
        }

        /// <summary>
        /// Arrange position stored for the virtualizing panel through IVirtualizedContainer.
        /// </summary>
        private Point arrangeLocation;
        Point IVirtualizedContainer.ArrangeLocation
        {
            get
            {
                return this.arrangeLocation;
            }
            set
            {
                this.arrangeLocation = value;
            }
        }

        /// <summary>
        /// A row in edit mode is kept rather than recycled, so the edit survives scrolling.
        /// </summary>
        bool IVirtualizedContainer.ShouldNotRecycle
        {
            get { return this.IsInEditMode; }
        }

        /// <summary>
        /// Flag kept for the virtualizing code through IVirtualizedContainer; the row itself does
        /// not read it.
        /// </summary>
        bool IVirtualizedContainer.ShouldPrepare { get; set; }
    }
}
