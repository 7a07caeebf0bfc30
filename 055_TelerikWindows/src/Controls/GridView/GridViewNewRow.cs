namespace Telerik.Windows.Controls.GridView
{
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Threading;

    /// <summary>
    /// Represents a visual element that is used in order to insert a new row in the <see cref="RadGridView" />.
    /// </summary>
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
    public class GridViewNewRow : GridViewRow
    {
        /// <summary>
        /// Private property bound to the grid's HorizontalScrollOffset in OnApplyTemplate; it only
        /// exists so that scrolling re-runs ArrangeOverride and the cells follow the scroll.
        /// </summary>
        private static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(GridViewNewRow), new FrameworkPropertyMetadata((double)0, OnHorizontalOffsetChanged));

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewNewRow"/> class.
        /// </summary>
        public GridViewNewRow()
        {
            // The row itself takes no keyboard focus; it reacts to clicks and taps and then edits
            // its cells.
            this.IsTabStop = false;
        }

        static GridViewNewRow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewNewRow), new FrameworkPropertyMetadata(typeof(GridViewNewRow)));
        }

        internal Size DesiredSizeInternal { get; set; }

        private static void OnHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewNewRow row = d as GridViewNewRow;
            if (row != null)
            {
                // When the new row sits at the bottom it is laid out by the base row logic, so
                // scroll changes need no extra arrange here.
                if (row.GridViewDataControl != null && row.GridViewDataControl.EffectiveNewRowPosition == GridViewNewRowPosition.Bottom)
                {
                    return;
                }

                row.InvalidateArrange();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(GridViewNewRow));
        }

        /// <summary>
        /// When implemented in a derived class, returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to be used by the automation infrastructure.
        /// </summary>
        /// <returns>
        /// The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new Telerik.Windows.Automation.Peers.GridViewNewRowAutomationPeer(this);
        }

        /// <summary>
        /// Arranges the content of a <see cref="T:System.Windows.Controls.Panel"/> element.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (this.GridViewDataControl != null && this.GridViewDataControl.EffectiveNewRowPosition == GridViewNewRowPosition.Bottom)
            {
                // At the bottom position the row is arranged like any other row, with no manual
                // offset or clip.
                return base.ArrangeOverride(finalSize);
            }

            // Shifting the first visual child left by the scroll offset scrolls the cells
            // horizontally inside this row instead of moving the row.
            UIElement child = VisualTreeHelper.GetChildrenCount(this) > 0 ? VisualTreeHelper.GetChild(this, 0) as UIElement : null;
            if (child != null)
            {
                Rect childRect = new Rect(finalSize);
                if (this.GridViewDataControl != null)
                {
                    childRect.X = -this.GridViewDataControl.HorizontalScrollOffset;

                    // The child is at least as wide as the cells panel plus its offset, and at
                    // least the scroll extent, so cells past the viewport still get their full
                    // width when scrolled into view.
                    childRect.Width = System.Math.Max(finalSize.Width, this.GridViewDataControl.CellsPanelActualWidth + this.GridViewDataControl.CellsPanelHorizontalOffset);
                    if (this.GridViewDataControl != null && this.GridViewDataControl.InternalScrollHost != null)
                    {
                        childRect.Width = System.Math.Max(childRect.Width, this.GridViewDataControl.InternalScrollHost.ExtentWidth);
                    }
                }

                child.Arrange(childRect);
            }

            // The child can be wider than the row and is shifted left, so clipping to finalSize
            // keeps it from drawing outside the row.
            this.Clip = new RectangleGeometry() { Rect = new Rect(0, 0, finalSize.Width, finalSize.Height) };
            
            return finalSize;
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        /// <summary>
        /// Attaches to the events defined in the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (this.GridViewDataControl != null)
            {
                Binding newRowIndicatorVisibilityBinding = new Binding("RowIndicatorVisibility");
                newRowIndicatorVisibilityBinding.Source = this.GridViewDataControl;
                this.SetBinding(RadRowItem.RowIndicatorVisibilityProperty, newRowIndicatorVisibilityBinding);

                // Indent by one level per group descriptor so the cells line up with the data
                // cells under group headers.
                this.IndentLevel = this.GridViewDataControl.GroupDescriptors.Count;

                Binding horizontalOffsetBinding = new Binding("HorizontalScrollOffset");
                horizontalOffsetBinding.Source = this.GridViewDataControl;
                this.SetBinding(HorizontalOffsetProperty, horizontalOffsetBinding);

                if (this.GridViewDataControl.Items != null)
                {
                    // Group descriptors can change while the items change, so the indent is
                    // recomputed on every collection change; the handler is removed again in
                    // OnGridViewDataControlChanged.
                    this.GridViewDataControl.Items.CollectionChanged += this.UpdateIndentLevel;
                }
            }

            this.AlignToExpanderIndent(this.GridViewDataControl);
        }

        private void UpdateIndentLevel(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.IndentLevel = this.GridViewDataControl.GroupDescriptors.Count;
        }

        internal override void UpdateHasHierarchy()
        {
            if (this.GridViewDataControl != null && !(this.GridViewDataControl is RadTreeListView))
            {
                base.UpdateHasHierarchy();
            }
        }

        internal void ApplyStyle()
        {
            if (this.GridViewDataControl != null)
            {
                if (this.GridViewDataControl.NewRowStyle != null)
                {
                    this.Style = this.GridViewDataControl.NewRowStyle;
                }
                else
                {
                    this.ClearValue(FrameworkElement.StyleProperty);
                    this.ClearValue(StyleManager.ThemeProperty);
                    // With no NewRowStyle the row takes the grid's theme, so it matches the grid
                    // instead of keeping a stale style or theme.
                    StyleManager.SetTheme(this, StyleManager.GetTheme(this.GridViewDataControl));
                }
            }
        }

        internal override void OnGridViewDataControlChanged(GridViewDataControl oldDataControl, GridViewDataControl newDataControl)
        {
            if (oldDataControl != null)
            {
                if (oldDataControl.Items != null)
                {
                    // Unsubscribe from the old grid before switching so the old grid's items no
                    // longer call back into this row.
                    oldDataControl.Items.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.UpdateIndentLevel);
                }
            }

            base.OnGridViewDataControlChanged(oldDataControl, newDataControl);
            this.UpdateDisplayOfVisualCues();
            this.ApplyStyle();
        }

        private void AlignToExpanderIndent(GridViewDataControl parentItemsControl)
        {
            if (parentItemsControl != null)
            {
                double treeLinesLength = parentItemsControl.ExpanderIndent;
                // This assumes the template contains PART_DataCellsPresenter; if it is missing
                // while ExpanderIndent is positive, setting the margin throws.
                DataCellsPresenter dataCellsPresenter = this.GetChildByName("PART_DataCellsPresenter") as DataCellsPresenter;

                // Only the left margin changes, pushing the cells right by the expander indent so
                // they line up with hierarchical rows.
                if (treeLinesLength > 0)
                {
                    dataCellsPresenter.Margin = new Thickness(treeLinesLength, dataCellsPresenter.Margin.Top, dataCellsPresenter.Margin.Right, dataCellsPresenter.Margin.Bottom);
                }
            }
        }

        /// <summary>
        /// Stops the edit.
        /// </summary>
        public override void CancelEdit()
        {
            base.CancelEdit();
            // The base call may leave the row in edit mode; the row is cleared only once editing
            // has really ended.
            if (!this.IsInEditMode)
            {
                this.RowEditFinalize();
            }
        }

        internal override void RowEditFinalize()
        {
            base.RowEditFinalize();
            // Clearing the item and data context returns the row to its empty placeholder state,
            // ready for the next insert.
            this.Item = null;

            this.DataContext = null;
            this.MarkRowAsValid();
            this.DetailsVisibility = System.Windows.Visibility.Collapsed;
            this.SetValueNoCallback(DetailsVisibilityProperty, null);

            if (this.GridViewDataControl != null)
            {
                // The current cell keeps its column but drops the item, so the discarded new item
                // is no longer referenced as current.
                this.GridViewDataControl.CurrentCellInfo = new GridViewCellInfo(null, this.GridViewDataControl.CurrentColumn);
            }
        }

        /// <summary>
        /// Called when the Item property changed.
        /// </summary>
        protected override void OnItemChanged(object oldItem, object newItem)
        {
            // The new row is not bound through an items container, so the item is pushed to
            // DataContext and the cells presenter by hand.
            this.DataContext = newItem;
            if (this.CellsPresenter != null)
            {
                this.CellsPresenter.Item = newItem;
            }

            this.ResetEventsSubscriptionsAndUpdateDetailsProvider();
        }

        /// <summary>
        /// Begins the edit.
        /// </summary>
        public override void BeginEdit()
        {
            base.BeginEdit();
            // Unlike SetOutOfEditMode, this has no null check, so it assumes the row is attached
            // to a grid.
            this.GridViewDataControl.UpdateDetailsProvider();
        }

        internal override void SetOutOfEditMode()
        {
            base.SetOutOfEditMode();
            if (this.GridViewDataControl != null)
            {
                this.GridViewDataControl.UpdateDetailsProvider();
            }

            this.ChangeVisualState(false);
        }

        internal override void UpdateRowIsValidState(bool changeIsDataRelated)
        {
            // Only non-data changes reset the row to valid; data-related validation results are
            // left as they are.
            if (!changeIsDataRelated)
            {
                this.HasInvalidCells = false;
                this.IsRowValid = true;
            }
        }

        internal override Visibility EffectiveDetailsVisibility
        {
            get
            {
                if (this.DetailsVisibility != null)
                {
                    return this.DetailsVisibility.Value;
                }

                // This has no null check on the grid; an explicit DetailsVisibility wins,
                // otherwise any mode other than Collapsed shows details.
                if (this.GridViewDataControl.RowDetailsVisibilityMode != Telerik.Windows.Controls.GridView.GridViewRowDetailsVisibilityMode.Collapsed)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// Raises the <see cref="E:System.Windows.UIElement.MouseLeftButtonDown"/> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            this.HandleUserInteraction();
        }

        /// <summary>
        /// Performs the actual action that occurs when the tap gesture occurs.
        /// </summary>
        /// <param name="position">The tap position relative to the element that catches the gesture.</param>
        /// <param name="tapCount">The number of times the element has been tapped in a series of taps.</param>
        internal override void OnTapDown(Point position, int tapCount)
        {
            this.HandleUserInteraction();
        }

        internal void HandleUserInteraction()
        {
            // The row is marked selected even without a grid, so its visual state reflects the
            // click before the grid is checked.
            this.IsSelected = true;

            if (this.GridViewDataControl == null)
            {
                return;
            }

            // A second click while editing commits the pending insert; otherwise a new insert
            // begins only if the grid allows inserts and is not read-only.
            if (this.IsInEditMode)
            {
                this.GridViewDataControl.CommitEdit();
            }
            else if (this.GridViewDataControl.CanUserInsertRows && !this.GridViewDataControl.IsReadOnly)
            {
                this.GridViewDataControl.BeginInsert();
            }
        }

        /// <summary>
        /// Determines whether this instance is selectable.
        /// </summary>
        /// <returns></returns>
        protected internal override bool IsSelectable()
        {
            // The new row never joins the grid's selection, even though HandleUserInteraction sets
            // IsSelected.
            return false;
        }

        internal override void RowItemsCreated()
        {
            base.RowItemsCreated();

            GridViewCell editableCell = null;
            foreach (GridViewCellBase c in this.Cells)
            {
                // Picks the first cell in cell order whose column is visible and editable for its
                // data context, and that cell receives editing focus.
                if (c.Column.IsVisible && c.Column.CanEdit(c.DataContext))
                {
                    editableCell = c as GridViewCell;
                    break;
                }
            }

            if (editableCell != null)
            {
                // Deferred through the dispatcher so editing starts after the cells just created
                // have finished loading.
                this.Dispatcher.BeginInvoke(new System.Action<Telerik.Windows.Controls.GridViewColumn>(this.BeginEdit), editableCell.Column);
            }
        }

        /// <summary>
        /// Sets the size that the parent element calculates for a child element during layout.
        /// </summary>
        /// <param name="availableSize">The available size that is provided by the parent element.</param>
        /// <returns>
        /// The size that the parent element calculates for the child element during layout.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (this.GridViewDataControl != null && this.GridViewDataControl.EffectiveNewRowPosition == GridViewNewRowPosition.Bottom)
            {
                return base.MeasureOverride(availableSize);
            }

            Size desiredSize;
            Size availableInfinityWidth = availableSize;
            // The content is measured with unlimited width so every column reports its full size;
            // the result is stored in DesiredSizeInternal before it is narrowed.
            availableInfinityWidth.Width = double.PositiveInfinity;
            this.DesiredSizeInternal = desiredSize = base.MeasureOverride(availableInfinityWidth);

            // With no items the row widens to the scroll extent so the empty grid can still scroll
            // horizontally; otherwise it never asks for more width than it is given.
            if (this.GridViewDataControl != null && this.GridViewDataControl.Items.IsEmpty && this.GridViewDataControl.InternalScrollHost != null)
            {
                desiredSize.Width = System.Math.Max(desiredSize.Width, this.GridViewDataControl.InternalScrollHost.ExtentWidth);
            }
            else
            {
               desiredSize.Width = System.Math.Min(availableSize.Width, desiredSize.Width);
            }

            return desiredSize;
        }

        internal override void ChangeVisualState(bool useTransitions)
        {
            base.ChangeVisualState(useTransitions);

            // As in GridViewRow, in edit mode an invalid row keeps RowValid and shows
            // InvalidEditMode. Outside edit mode it shows RowInvalid.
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
        }
    }
}
