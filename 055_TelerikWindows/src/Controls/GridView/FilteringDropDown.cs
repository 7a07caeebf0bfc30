namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using Telerik.Windows.Automation.Peers;
    using Telerik.Windows.Input.Touch;
    using Telerik.Windows.Touch.Behaviors;
    using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;

    /// <summary>
    /// FilterDropDown is used in HeaderCell and it is used to call filter popup.
    /// </summary>
    public class FilteringDropDown : Control, IPopupWrapperOwner
    {
        /// <summary>
        /// Identifies the <see cref="FunnelFillVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FunnelFillVisibilityProperty = 
            DependencyProperty.Register("FunnelFillVisibility", typeof(Visibility), typeof(FilteringDropDown), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Identifies the <see cref="IsDropDownOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty = 
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(FilteringDropDown), new PropertyMetadata(OnIsDropDownOpenChanged));

        /// <summary>
        /// Identifies the <see cref="Column"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnProperty = 
            DependencyProperty.Register("Column", typeof(GridViewColumn), typeof(FilteringDropDown), new PropertyMetadata(OnColumnChanged));

        /// <summary>
        /// Created in InitializeDropDownPopup from the template part; its Child is always a new
        /// ContentControl that hosts the column's filtering control.
        /// </summary>
        private Popup dropDownPopup;
        private ButtonBase dropDownButton;
        private IPopupWrapper dropDownPopupWrapper;
        /// <summary>
        /// Header cell drag state saved when the popup opens and restored on close, so dragging is
        /// paused only while the popup is open.
        /// </summary>
        private bool canDragParentCell;

        static FilteringDropDown()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FilteringDropDown), new FrameworkPropertyMetadata(typeof(FilteringDropDown)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilteringDropDown"/> class.
        /// </summary>
        public FilteringDropDown()
        {
            this.IsTabStop = false;
            // Touch taps go through FilteringDropDownTouchInputBehavior, which toggles
            // IsDropDownOpen and closes the drop-down opened by the previous tap.
            TouchInteraction.SetBehavior(this, new FilteringDropDownTouchInputBehavior());
        }

        /// <summary>
        /// Gets or sets the <see cref="Visibility" /> of the small red rectangle over the image.
        /// </summary>
        /// <value>The visibility.</value>
        public Visibility FunnelFillVisibility
        {
            get
            {
                return (Visibility)GetValue(FilteringDropDown.FunnelFillVisibilityProperty);
            }
            set
            {
                this.SetValue(FilteringDropDown.FunnelFillVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether filteringcontrol is open.
        /// </summary>
        /// <value> </value>
        public bool IsDropDownOpen
        {
            get
            {
                return (bool)GetValue(FilteringDropDown.IsDropDownOpenProperty);
            }
            set
            {
                this.SetValue(FilteringDropDown.IsDropDownOpenProperty, value);
            }
        }

        private static void OnIsDropDownOpenChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((FilteringDropDown)sender).OnIsDropDownOpenChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Gets or sets the parent header cell.
        /// </summary>
        /// <value>The parent header cell.</value>
        internal GridViewHeaderCell ParentHeaderCell { get; set; }
        
        /// <summary>
        /// Gets or sets the column.
        /// </summary>
        /// <value>The column.</value>
        public GridViewColumn Column
        {
            get
            {
                return (GridViewColumn)this.GetValue(FilteringDropDown.ColumnProperty);
            }
            set
            {
                this.SetValue(FilteringDropDown.ColumnProperty, value);
            }
        }

        private static void OnColumnChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((FilteringDropDown)sender).OnColumnChanged();
        }

        private void OnColumnChanged()
        {
            // A new column brings a different filtering control, so the popup content is swapped
            // at once.
            this.InsertFilteringControlInPopupContentControl();
        }

        /// <summary>
        /// Gets the filtering control.
        /// </summary>
        /// <value>The filtering control.</value>
        internal IFilteringControl FilteringControl
        {
            get
            {
                if (this.Column != null)
                {
                    return this.Column.EffectiveFilteringControl;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the popup content control.
        /// </summary>
        /// <value>The popup content control.</value>
        private ContentControl PopupContentControl
        {
            get
            {
                if (this.dropDownPopup != null)
                {
                    return this.dropDownPopup.Child as ContentControl;
                }

                return null;
            }
        }

        /// <summary>
        /// Occurs when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The popup must be set up before the filtering control is inserted, since the insert
            // needs PopupContentControl to be non-null.
            this.InitializeDropDownPopup();
            this.InitializeDropDownButton();

            // The Column may already be set before the template is applied; this insert covers
            // that case.
            this.InsertFilteringControlInPopupContentControl();
        }

        /// <summary>
        /// Re-Bind the FunnelFillVisibility to the FilteringControl.IsActive.
        /// </summary>
        internal void ReBindFunnelFillVisibility()
        {
            // Clearing first drops any binding to the filtering control of a previous column, so
            // the funnel never follows a stale control.
            this.ClearValue(FilteringDropDown.FunnelFillVisibilityProperty);

            if (this.Column != null && this.FilteringControl != null)
            {
                Binding b = new Binding("IsActive")
                    {
                        Source = this.FilteringControl,
                        Mode = BindingMode.OneWay,
                        Converter = new Telerik.Windows.Controls.BooleanToVisibilityConverter()
                    };
                this.SetBinding(FilteringDropDown.FunnelFillVisibilityProperty, b);
            }
        }

        private void InsertFilteringControlInPopupContentControl()
        {
            // A WPF element can have only one logical parent, so the shared filtering control is
            // taken off any ContentControl that still holds it before it is inserted here.
            this.DetachFilteringControlFromItsOldParentIfAny();

            // Skipped when the template has not been applied yet or when the control is already
            // the content, so the binding is not rebuilt on every call.
            if (this.PopupContentControl != null && this.FilteringControl != null && this.PopupContentControl.Content != this.FilteringControl)
            {
                this.PopupContentControl.Content = this.FilteringControl;

                // The popup content is kept out of touch hit testing, so taps inside the filter
                // editor are not treated as taps on this drop-down.
                TouchManager.SetIsTouchHitTestVisible(this.FilteringControl as DependencyObject, false);
                this.ReBindFunnelFillVisibility();
            }
        }

        private void DetachFilteringControlFromItsOldParentIfAny()
        {
            DependencyObject filteringControlAsDependencyObject = this.FilteringControl as DependencyObject;

            if (filteringControlAsDependencyObject != null)
            {
                ContentControl parentContentControl = filteringControlAsDependencyObject.ParentOfType<ContentControl>();

                if (parentContentControl != null)
                {
                    parentContentControl.Content = null;
                }
            }
        }

        /// <summary>
        /// Called when IsDropDownOpen property got changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void OnIsDropDownOpenChanged(bool oldValue, bool newValue)
        {
            // The content may have been cleared by ClearPopupContentControl or taken by another
            // drop-down, so it is put back before the popup shows.
            if (this.PopupContentControl != null && this.PopupContentControl.Content == null)
            {
                this.InsertFilteringControlInPopupContentControl();
            }

            // Skipped when no PART_DropDownPopup template part was found, because the wrapper is
            // then null.
            if (this.dropDownPopupWrapper != null)
            {
                this.dropDownPopupWrapper.IsOpen = newValue;
            }
        }

        /// <inheritdoc/>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(FilteringDropDown));

            // Clearing DataContext stops the header's inherited data from flowing into the
            // filtering control's bindings.
            this.DataContext = null;
        }

        /// <summary>
        /// Returns class-specific AutomationPeer subclass to call the appropriate set of peer methods.
        /// </summary>
        /// <returns>An AutomationPeer that exposes information and provides functionality appropriate to the Silverlight infrastructure.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new FilteringDropDownAutomationPeer(this);
        }

        /// <summary>
        /// Invoked before an unhandled MouseUp event reaches this element in its route.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.MouseButtonEventArgs" /> that contains the event data. The event data reports that the mouse button was released.</param>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // The FilteringDropDown may be part of a toggle button and if it does not handle the mouse button event its parent label will get pressed too.
            e.Handled = true;

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Invoked before an unhandled MouseDown event reaches this element in its route.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.MouseButtonEventArgs" /> that contains the event data. The event data reports that the mouse button was pressed.</param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // The FilteringDropDown may be part of a toggle button and if it does not handle the mouse button event its parent label will get pressed too.
            e.Handled = true;
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Internals the prepare filtering control.
        /// </summary>
        internal void PrepareFilteringControl()
        {
            if (this.FilteringControl != null && this.Column != null)
            {
                // Ensures that the FilteringControl is prepared before the IsDropDownOpenProperty setting.
                if (this.GetBindingExpression(FilteringDropDown.FunnelFillVisibilityProperty) == null)
                {
                    this.ReBindFunnelFillVisibility();
                }

                // Prepare runs on every open, so the editor reflects the column's current filter
                // state.
                this.FilteringControl.Prepare(this.Column);
            }
        }

        /// <summary>
        /// Clears the popup content control.
        /// </summary>
        internal void ClearPopupContentControl()
        {
            if (this.PopupContentControl != null && this.PopupContentControl.Content != null)
            {
                this.PopupContentControl.Content = null;
            }
        }
        
        private void InitializeDropDownPopup()
        {
            if (this.dropDownPopup != null)
            {
                // Handlers from an earlier template are removed, so reapplying the template never
                // subscribes twice or leaves the old popup holding this control.
                this.dropDownPopup.KeyDown -= this.OnDropDownPopupKeyDown;
                if (this.dropDownPopup.Child != null)
                {
                    this.dropDownPopup.Child = null;
                }
            }

            if (this.dropDownPopupWrapper != null)
            {
                this.dropDownPopupWrapper.Closed -= this.OnDropDownPopupClosed;
                this.dropDownPopupWrapper.Opened -= this.OnDropDownPopupOpened;
                // The old wrapper is disposed before the new template popup is wrapped, so only
                // one wrapper drives auto-closing.
                this.dropDownPopupWrapper.Dispose();
                this.dropDownPopupWrapper = null;
            }

            this.dropDownPopup = this.GetTemplateChild("PART_DropDownPopup") as Popup;

            if (this.dropDownPopup != null)
            {
                this.dropDownPopup.Child = new ContentControl();                
                this.dropDownPopup.KeyDown += this.OnDropDownPopupKeyDown;
                this.dropDownPopupWrapper = new AutoClosePopupWrapper(this.dropDownPopup, this, true);
                this.dropDownPopupWrapper.Closed += this.OnDropDownPopupClosed;
                this.dropDownPopupWrapper.Opened += this.OnDropDownPopupOpened;
            }
        }

        private void OnDropDownPopupKeyDown(object sender, KeyEventArgs e)
        {
            GridViewDataControl gridControl = ((UIElement)sender).ParentOfType<GridViewDataControl>();
            if (gridControl != null)
            {
                // Keys pressed inside the popup are marked for the grid to skip, so typing in the
                // filter editor does not also drive grid navigation.
                gridControl.ShouldSkipKeyDownEvent = true;
            }

            this.OnKeyDown(e);
        }

        private void InitializeDropDownButton()
        {
            if (this.dropDownButton != null)
            {
                this.dropDownButton.Click -= this.OnDropDownButtonClick;
            }

            this.dropDownButton = this.GetTemplateChild("PART_DropDownButton") as ButtonBase;

            if (this.dropDownButton != null)
            {
                this.dropDownButton.IsTabStop = false;
                this.dropDownButton.Click += this.OnDropDownButtonClick;
            }
        }

        private void OnDropDownButtonClick(object sender, RoutedEventArgs e)
        {
            this.IsDropDownOpen = !this.IsDropDownOpen;
        }

        private void OnDropDownPopupOpened(object sender, EventArgs e)
        {
            if (this.ParentHeaderCell != null)
            {
                // The current AllowDrag is stored before it is turned off, so closing restores the
                // value the cell had before, not simply true.
                this.canDragParentCell = this.ParentHeaderCell.GetAllowDrag();
                this.ParentHeaderCell.SetAllowDrag(false);
            }

            this.PrepareFilteringControl();
            
            // Keeps the property in step when the wrapper opens the popup itself; setting the same
            // value again raises no change callback.
            this.IsDropDownOpen = true;
        }

        private void OnDropDownPopupClosed(object sender, EventArgs e)
        {
            if (this.ParentHeaderCell != null)
            {
                this.ParentHeaderCell.SetAllowDrag(this.canDragParentCell);
            }
            
            // When the wrapper auto-closes on an outside click, this writes the state back so the
            // next button click opens the popup rather than closing it.
            this.IsDropDownOpen = false;
        }

        #region IPopupWrapperOwner
        bool IPopupWrapperOwner.ShouldCloseOnKeyboardFocusWithinChanged(UIElement eventOriginalSource)
        {
            // A focus change never closes the popup, so focus can move between the editor's inner
            // controls.
            return false;
        }

        bool IPopupWrapperOwner.ShouldCloseOnMouseButtonDown(UIElement eventOriginalSource)
        {
            return this.ShouldCloseOnMouseButton(eventOriginalSource);
        }

        bool IPopupWrapperOwner.ShouldCloseOnMouseButtonUp(UIElement eventOriginalSource)
        {
            return this.ShouldCloseOnMouseButton(eventOriginalSource);
        }

        private bool ShouldCloseOnMouseButton(UIElement eventOriginalSource)
        {
            // A null source never closes the popup.
            if (eventOriginalSource == null)
            {
                return false;
            }

            IFilteringControl originaSourceFilteringControl = eventOriginalSource.GetParents().OfType<IFilteringControl>().FirstOrDefault();
            ButtonBase originaSourceButtonBase = eventOriginalSource.ParentOfType<ButtonBase>();
            // Clicks inside this filtering control or on this drop-down button keep the popup
            // open; the button click toggles the state itself, and closing here as well would
            // reopen it at once.
            if (originaSourceFilteringControl == this.FilteringControl || originaSourceButtonBase == this.dropDownButton)
            {
                return false;
            }

            return true;
        }

        bool IPopupWrapperOwner.ShouldRecaptureMouse(DependencyObject eventOriginalSource)
        {
            // A source that is another popup owner, or lies inside one, is left to that owner, so
            // nested popups such as the editor's own drop-downs keep their mouse input.
            if (eventOriginalSource is IPopupWrapperOwner && eventOriginalSource != this)
            {
                return false;
            }

            IPopupWrapperOwner popupOwner = eventOriginalSource.GetParents().OfType<IPopupWrapperOwner>().FirstOrDefault();
            if (popupOwner != null && popupOwner != this)
            {
                return false;
            }

            // The mouse is taken back only for input from inside this drop-down's own filtering
            // control.
            IFilteringControl eventOriginalSourceFilteringControl = eventOriginalSource.GetParents().OfType<IFilteringControl>().FirstOrDefault();
            if (eventOriginalSourceFilteringControl == this.FilteringControl)
            {
                return true;
            }

            return false;
        }
        #endregion IPopupWrapperOwner
    }
}
