/*
 * A column header cell for the grid view: it shows the column's header content, sorts on press and
 * release, hosts the left and right resize grippers, shows filtering UI for the active filtering
 * mode, and draws drop marks during column drags. OnColumnChanged binds SortingState and
 * SortingIndex to the new column, and Prepare applies style, content, gripper visibility,
 * filtering and sort state. OnApplyTemplate re-fetches template parts and refreshes the same
 * pieces. Later changes on the column, the data control or this cell reach NotifyPropertyChanged,
 * which picks what to refresh. Per-gesture state is isPressed, which links button down to button
 * up, and aggregatedColumnWidthChange, which sums DragDelta steps until DragCompleted resets it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.GridView.Commands;
using Telerik.Windows.DragDrop;
using Telerik.Windows.Input.Touch;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents a GridViewCell that shows in the ColumnHeaderRow
    /// </summary>
    [TemplateVisualState(Name = "Ascending", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "None", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Descending", GroupName = "CommonStates")]
    public class GridViewHeaderCell : GridViewCellBase
    {
        /// <summary>
        /// Template part names looked up in HookupGripperEvents. HeaderToResize maps the right
        /// gripper to this cell's column and the left gripper to the previous visible column.
        /// </summary>
        private const string LeftHeaderGripperTemplateName = "PART_LeftHeaderGripper";
        private const string RightHeaderGripperTemplateName = "PART_RightHeaderGripper";
        /// <summary>
        /// Used as content when the column header is null, so the cell still gets a string it can
        /// wrap in a TextBlock.
        /// </summary>
        private const string BLANKSPACE = " ";

        /// <summary>
        /// Thumbs from the current template. UnhookGripperEvents detaches their handlers and nulls
        /// them before each re-fetch, so reapplying the template never leaves handlers subscribed
        /// twice.
        /// </summary>
        private Thumb leftGripper;
        private Thumb rightGripper;
        /// <summary>
        /// Running sum of the DragDelta HorizontalChange values for the current resize drag.
        /// OnColumnHeaderResize reads it to compute the width it reports, and DragCompleted resets
        /// it to zero when the gripper resolves to a column.
        /// </summary>
        private double aggregatedColumnWidthChange;
        /// <summary>
        /// PART_OuterGrid from the template. RefreshFieldFilterRowDefinitionHeight shows or hides
        /// its second row to match the filtering mode.
        /// </summary>
        private Grid outerGrid;

        /// <summary>
        /// Identifies the ColumnsReordering RoutedEvent
        /// </summary>
        public readonly static RoutedEvent ColumnsReorderingEvent = EventManager.RegisterRoutedEvent(
            "ColumnsReordering", 
            RoutingStrategy.Bubble, 
            typeof(EventHandler<RadRoutedEventArgs>), 
            typeof(GridViewHeaderCell));

        /// <summary>
        /// Identifies the PreviewColumnsReordering RoutedEvent
        /// </summary>
        public readonly static RoutedEvent PreviewColumnsReorderingEvent = EventManager.RegisterRoutedEvent(
            "PreviewColumnsReordering", 
            RoutingStrategy.Bubble, 
            typeof(EventHandler<CancelRoutedEventArgs>), 
            typeof(GridViewHeaderCell));

        /// <summary>
        /// Indicates whether a column is being resized through this GridViewHeaderCell
        /// </summary>
        internal bool ColumnIsResizing { get; private set; }

        /// <summary>
        /// Identifies the DropIndicatorThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty DropIndicatorThicknessProperty =
            DependencyProperty.Register("DropIndicatorThickness", typeof(double), typeof(GridViewHeaderCell), new PropertyMetadata((double)2, OnDropIndicatorThicknessPropertyChanged));

        /// <summary>
        /// Identifies the DropIndicatorBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty DropIndicatorBrushProperty;

        /// <summary>
        /// Gets the DropIndicatorThickness of drop marks in header cell.
        /// </summary>
        public double DropIndicatorThickness
        {
            get
            {
                return (double)this.GetValue(GridViewHeaderCell.DropIndicatorThicknessProperty);
            }
            set
            {
                this.SetValue(GridViewHeaderCell.DropIndicatorThicknessProperty, value);
            }
        }

        /// <summary>
        /// Typed as SolidColorBrush. Each change rebuilds DropMarkPen from the new brush and the
        /// current DropIndicatorThickness, and the default is white.
        /// </summary>
        public SolidColorBrush DropIndicatorBrush
        {
            get
            {
                return (SolidColorBrush)this.GetValue(GridViewHeaderCell.DropIndicatorBrushProperty);
            }
            set
            {
                this.SetValue(GridViewHeaderCell.DropIndicatorBrushProperty, value);
            }
        }

        /// <summary>
        /// Identifies the FilteringUIVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty FilteringUIVisibilityProperty =
            DependencyProperty.Register("FilteringUIVisibility", typeof(Visibility), typeof(GridViewHeaderCell), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Identifies the FieldFilterControlVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty FieldFilterControlVisibilityProperty =
            DependencyProperty.Register("FieldFilterControlVisibility", typeof(Visibility), typeof(GridViewHeaderCell), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Set by RefreshFiltering. It becomes Visible only in Popup filtering mode when the column
        /// can filter, and it is Collapsed in FilterRow mode.
        /// </summary>
        public Visibility FilteringUIVisibility
        {
            get
            {
                return (Visibility)this.GetValue(GridViewHeaderCell.FilteringUIVisibilityProperty);
            }
            set
            {
                this.SetValue(GridViewHeaderCell.FilteringUIVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Set by RefreshFiltering. It becomes Visible only in FilterRow mode when the data control
        /// allows filtering, and it is Collapsed in Popup mode.
        /// </summary>
        public Visibility FieldFilterControlVisibility
        {
            get
            {
                return (Visibility)this.GetValue(GridViewHeaderCell.FieldFilterControlVisibilityProperty);
            }
            set
            {
                this.SetValue(GridViewHeaderCell.FieldFilterControlVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Lazily fetched from the applied template. OnApplyTemplate and ClearFiltering null this
        /// cache so the getter picks up the part from the current template. A null lookup result is
        /// not cached, so the getter keeps retrying until the part exists.
        /// </summary>
        private FilteringDropDown filteringDropDown;
        private FilteringDropDown FilteringDropDown
        {
            get
            {
                if (this.filteringDropDown == null)
                    this.filteringDropDown = this.GetTemplateChild("PART_DistinctFilterControl") as FilteringDropDown;
                return this.filteringDropDown;
            }
        }

        /// <summary>
        /// Same lazy pattern as the drop-down. Whoever nulls this cache first disposes the
        /// control's view model.
        /// </summary>
        private FieldFilterControl fieldFilterControl;
        private FieldFilterControl FieldFilterControl
        {
            get
            {
                if (this.fieldFilterControl == null)
                {
                    this.fieldFilterControl = this.GetTemplateChild("PART_FieldFilterControl") as FieldFilterControl;
                }

                return this.fieldFilterControl;
            }
        }

        /// <summary>
        /// Delegates to the data column's filtering control, and returns null when the cell's
        /// DataColumn is null.
        /// </summary>
        public IFilteringControl FilteringControl
        {
            get
            {
                if (this.DataColumn != null)
                {
                    return this.DataColumn.FilteringControl;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the SortingState property. This dependency property 
        /// indicates the SortingState of the Column.
        /// </summary>
        public SortingState SortingState
        {
            get { return (SortingState)this.GetValue(GridViewHeaderCell.SortingStateProperty); }
            set { this.SetValue(GridViewHeaderCell.SortingStateProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="GridViewHeaderCell.SortingState"/> dependency property
        /// </summary>
        public static readonly DependencyProperty SortingStateProperty =
            DependencyProperty.Register("SortingState", typeof(SortingState), typeof(GridViewHeaderCell), new PropertyMetadata(SortingState.None, OnSortingStateChanged));

        /// <summary>
        /// SortingState is normally fed by the binding set in OnColumnChanged. Each change moves
        /// the template to the visual state whose name equals the enum value, such as Ascending,
        /// None or Descending.
        /// </summary>
        private static void OnSortingStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewHeaderCell headerCell = (GridViewHeaderCell)d;
            headerCell.ChangeVisualState(true);
        }

        /// <summary>
        /// Set on mouse or tap down and consumed by PerformUserSort on release. A gripper drag
        /// start clears it, so releasing after a resize does not also sort.
        /// </summary>
        private bool isPressed;

        /// <summary>
        /// DropMark Adorner added on demand
        /// </summary>
        private DropMarkAdorner dropMarkAdorner;

        /// <summary>
        /// Identifies the DropMarkPen dependency property.
        /// </summary>
        public static readonly DependencyProperty DropMarkPenProperty =
            DependencyProperty.Register("DropMarkPen", typeof(Pen), typeof(GridViewHeaderCell), new PropertyMetadata(null));

        /// <summary>
        /// Gets the Pen used to draw drop marks in header cell.        
        /// </summary>
        public Pen DropMarkPen
        {
            get
            {
                return (Pen)this.GetValue(GridViewHeaderCell.DropMarkPenProperty);
            }
            set
            {
                this.SetValue(GridViewHeaderCell.DropMarkPenProperty, value);
            }
        }

        /// <summary>
        /// Creates an adorner with the current DropMarkPen and adds it to the adorner layer when
        /// one exists above this cell. The field is set even when no layer is found.
        /// </summary>
        private void InitializeDropMarkAdorner()
        {
            var layer = AdornerLayer.GetAdornerLayer(this);

            dropMarkAdorner = new DropMarkAdorner(this, this.DropMarkPen);
            if (layer != null)
            {
                layer.Add(dropMarkAdorner);
            }
        }

        /// <summary>
        /// Builds a new Pen from the current brush and the new thickness instead of changing the
        /// old one. Together with the brush callback, this keeps DropMarkPen in step with both
        /// properties. Example: thickness 2 to 3 gives a new pen of thickness 3 with the current
        /// brush.
        /// </summary>
        private static void OnDropIndicatorThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewHeaderCell headerCell = d as GridViewHeaderCell;

            if (headerCell != null)
            {
                headerCell.DropMarkPen = new Pen();
                headerCell.DropMarkPen.Brush = headerCell.DropIndicatorBrush;
                headerCell.DropMarkPen.Thickness = (double)e.NewValue;
            }
        }

        /// <summary>
        /// Registers DropIndicatorBrushProperty with a white default brush. It also overrides
        /// ContentControl and Style metadata so changes on this cell go through
        /// OnNotifyPropertyChanged and values are coerced against column and grid level settings.
        /// </summary>
        static GridViewHeaderCell()
        {
            GridViewHeaderCell.DropIndicatorBrushProperty = DependencyProperty.Register("DropIndicatorBrush", typeof(SolidColorBrush), typeof(GridViewHeaderCell), new PropertyMetadata(new SolidColorBrush(Colors.White), OnDropIndicatorBrushPropertyChanged));

            //ContentControl properties
            ContentTemplateProperty.OverrideMetadata(typeof(GridViewHeaderCell), new FrameworkPropertyMetadata(null, OnNotifyPropertyChanged, OnCoerceContentTemplate));
            ContentTemplateSelectorProperty.OverrideMetadata(typeof(GridViewHeaderCell), new FrameworkPropertyMetadata(null, OnNotifyPropertyChanged, OnCoerceContentTemplateSelector));
            ContentStringFormatProperty.OverrideMetadata(typeof(GridViewHeaderCell), new FrameworkPropertyMetadata(null, OnNotifyPropertyChanged, OnCoerceStringFormat));

            //Framework element properties
            StyleProperty.OverrideMetadata(typeof(GridViewHeaderCell), new FrameworkPropertyMetadata(null, OnNotifyPropertyChanged, OnCoerceStyle));

            // Points default style lookup at this type, so derived classes without their own key
            // still get the header cell template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewHeaderCell), new FrameworkPropertyMetadata(typeof(GridViewHeaderCell)));
        }

        /// <summary>
        /// Mirror of the thickness callback. It rebuilds DropMarkPen with the new brush and keeps
        /// the current DropIndicatorThickness.
        /// </summary>
        private static void OnDropIndicatorBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewHeaderCell gridViewHeaderCell = d as GridViewHeaderCell;

            if (gridViewHeaderCell != null)
            {
                gridViewHeaderCell.DropMarkPen = new Pen();
                gridViewHeaderCell.DropMarkPen.Brush = (Brush)e.NewValue;
                gridViewHeaderCell.DropMarkPen.Thickness = gridViewHeaderCell.DropIndicatorThickness;
            }
        }

        /// <summary>
        /// Coercion is left to GridViewPropertyUpdater with this cell as context. The same pattern
        /// follows for the template selector and the string format.
        /// </summary>
        private static object OnCoerceContentTemplate(DependencyObject d, object baseValue)
        {
            GridViewHeaderCell cell = d as GridViewHeaderCell;
            return GridViewPropertyUpdater.GetCoercedUpdatePropertyValue(cell, baseValue, ContentControl.ContentTemplateProperty);
        }

        private static object OnCoerceContentTemplateSelector(DependencyObject d, object baseValue)
        {
            GridViewHeaderCell cell = d as GridViewHeaderCell;
            return GridViewPropertyUpdater.GetCoercedUpdatePropertyValue(cell, baseValue, ContentControl.ContentTemplateSelectorProperty);
        }

        private static object OnCoerceStringFormat(DependencyObject d, object baseValue)
        {
            GridViewHeaderCell cell = d as GridViewHeaderCell;
            return GridViewPropertyUpdater.GetCoercedUpdatePropertyValue(cell, baseValue, ContentControl.ContentStringFormatProperty);
        }

        /// <summary>
        /// Style coercion offers two fallback sources to GridViewPropertyUpdater: the column's
        /// HeaderCellStyle and the data control's ColumnHeaderStyle. When the cell has no column,
        /// both providers are passed as null.
        /// </summary>
        private static object OnCoerceStyle(DependencyObject d, object baseValue)
        {
            GridViewHeaderCell cell = d as GridViewHeaderCell;

            var headerCellStyleProvider = cell.Column;
            var headerCellStyleHost = headerCellStyleProvider != null ? headerCellStyleProvider.DataControl : null;

            return GridViewPropertyUpdater.GetCoercedUpdatePropertyValue(
                cell, 
                baseValue, 
                FrameworkElement.StyleProperty,  
                headerCellStyleProvider, GridViewColumn.HeaderCellStyleProperty, 
                headerCellStyleHost, GridViewDataControl.ColumnHeaderStyleProperty);
        }

        /// <summary>
        /// Initializes a new instance of the GridViewHeaderCell class.
        /// </summary>
        public GridViewHeaderCell()
        {
            // Header cells are kept out of keyboard tab navigation.
            this.IsTabStop = false;
        }

        /// <summary>
        /// Handles the Initialized event of this GridViewHeaderCell
        /// </summary>
        /// <param name="e">Contains information about the Initialized event.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Registers the default style key with StyleManager so themed styles resolve for this
            // cell type.
            StyleManager.SetDefaultStyleKey(this, typeof(GridViewHeaderCell));
        }

        /// <summary>
        /// Handles any mouse left button down actions that have not been handled earlier by derived classes.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only records the press and marks the event handled so it stops bubbling. Sorting
            // waits for the button-up in the same cell.
            this.isPressed = true;
            
            e.Handled = true;
        }

        /// <summary>
        /// Touch counterpart of the mouse press. It only arms isPressed.
        /// </summary>
        internal override void OnTapDown(Point position, int tapCount)
        {
            this.isPressed = true;
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event of the HeaderCell control.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // The sort fires only if the press also began on this cell, which PerformUserSort
            // checks through isPressed.
            this.PerformUserSort();
            e.Handled = true;
        }

        internal override void OnTapUp(Point position)
        {
            this.PerformUserSort();
        }

        /// <summary>
        /// Sorts only when a press is pending, a column exists, the column can sort and the grid
        /// allows user sorting. isPressed is cleared only on that path. Exactly Shift gives
        /// appendToExisting true, while Ctrl+Shift or no modifier gives false. The visual state is
        /// refreshed whether or not a sort happened.
        /// </summary>
        private void PerformUserSort()
        {
            if (this.isPressed && this.Column != null && this.Column.CanSort() && this.ParentDataControl.CanUserSortColumns)
            {
                this.isPressed = false;
                bool appendToExisting = Keyboard.Modifiers == ModifierKeys.Shift;
                this.RequestSort(appendToExisting);
            }

            this.ChangeVisualState(true);
        }

        /// <summary>
        /// Callable apart from the press gesture, so it re-checks CanSort and CanUserSortColumns
        /// before passing the column and the append flag to the data control's Sort. It expects
        /// Column and ParentDataControl to be set.
        /// </summary>
        internal void RequestSort(bool appendToExisting)
        {
            if (this.Column.CanSort() && this.ParentDataControl.CanUserSortColumns)
            {
                this.ParentDataControl.Sort(this.Column, appendToExisting);
            }
        }

        /// <summary>
        /// A UIElement header can have only one parent. If it already sits inside some header
        /// cell's content, that cell's Content is cleared first so the element can be hosted here.
        /// </summary>
        private void PrepareHeaderContent()
        {
            if (this.Column != null)
            {
                var header = this.Column.Header as UIElement;

                //remove the header from any other visual tree (it can be one of the standard templates) 
                if (header != null)
                {
                    var cell = header.ParentOfType<GridViewHeaderCell>();
                    if (cell != null)
                    {
                        cell.Content = null;
                        cell = null;
                    }
                }

                // Content is rebuilt from the column header each time, so header or template
                // changes replace any earlier TextBlock.
                this.Content = this.GetContentFromColumn();
            }
        }

        /// <summary>
        /// A null header becomes a single space, and string content is wrapped in a TextBlock when
        /// there is no ContentTemplate. Example: Header "Price" with no template gives a TextBlock
        /// with Text "Price", and a null header gives a TextBlock holding " ". Non-string headers
        /// are returned unchanged.
        /// </summary>
        private object GetContentFromColumn()
        {
            object content = this.Column.Header;
            if (content == null)
            {
                content = BLANKSPACE;
            }

            if (this.ShouldWrapContentInTextBlock(content))
            {
                content = this.WrapContentInTextBlock(content);
            }

            return content;
        }

        /// <summary>
        /// With a ContentTemplate set, the raw string goes to the template untouched.
        /// </summary>
        private bool ShouldWrapContentInTextBlock(object content)
        {
            return content != null && content is string && this.ContentTemplate == null;
        }

        /// <summary>
        /// Looks for a template child named ContentPresenter. If its Tag equals "office2013", the
        /// text is upper-cased with the current culture, so "Price" becomes "PRICE"; otherwise the
        /// text is used as is. The TextBlock then gets the column's alignment and a Foreground
        /// binding.
        /// </summary>
        private TextBlock WrapContentInTextBlock(object content)
        {
            var textBlock = new TextBlock();
            var contentPresenter = this.GetTemplateChild("ContentPresenter") as ContentControl;
            if (contentPresenter != null && contentPresenter.Tag != null && contentPresenter.Tag.Equals("office2013"))
            {
                textBlock.Text = (content as string).ToUpper();
            }
            else
            {
                textBlock.Text = content as string;
            }
            
            this.ApplyTextProperties(textBlock);
            this.BindStylePropeties(textBlock);
            
            return textBlock;
        }

        /// <summary>
        /// Also reached through PrepareCellTextProperties when HeaderTextAlignment changes. Without
        /// a column, the TextBlock keeps its default alignment.
        /// </summary>
        private void ApplyTextProperties(TextBlock textBlock)
        {
            if (this.Column != null)
            {
                textBlock.TextAlignment = this.Column.HeaderTextAlignment;
            }
        }

        /// <summary>
        /// Searches visual descendants for a ContentControl named ContentPresenter and binds
        /// Foreground two-way to it, so the header text follows the presenter's foreground. If no
        /// such descendant exists yet, no binding is made.
        /// </summary>
        private void BindStylePropeties(TextBlock textBlock)
        {
            ContentControl contentPresenter = this.ChildrenOfType<ContentControl>().FirstOrDefault(c => c.Name == "ContentPresenter");

            if (contentPresenter != null)
            {
                textBlock.SetBinding(TextBlock.ForegroundProperty, new Binding("Foreground") { Source = contentPresenter, Mode = BindingMode.TwoWay});
            }
        }

        /// <summary>
        /// Prefers the column's UniqueName. Without a column, it uses the PropertyName of a
        /// PropertyGroupDescription data context, and otherwise returns null.
        /// </summary>
        internal string GetUniqueName()
        {
            if (this.Column != null)
            {
                return this.Column.UniqueName;
            }

            if (this.DataContext != null && this.DataContext is PropertyGroupDescription)
            {
                return ((PropertyGroupDescription)this.DataContext).PropertyName;
            }

            return null;
        }

        /// <summary>
        /// The sort state name doubles as the visual state name, matching the TemplateVisualState
        /// attributes on this class.
        /// </summary>
        internal override void ChangeVisualState(bool useTransitions)
        {
            base.ChangeVisualState(useTransitions);
            
            GridVisualStates.GoToState(this, useTransitions, this.SortingState.ToString());
        }

        /// <summary>
        /// Gripper handlers are moved to the new template's thumbs first. Filtering parts cached
        /// from the old template are detached or disposed so the lazy getters fetch the new ones
        /// during RefreshFiltering. The drop-down then gets this cell as its parent.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.HookupGripperEvents();
            this.ChangeVisualState(false);

            if (this.filteringDropDown != null)
            {
                this.filteringDropDown.ParentHeaderCell = null;
                this.filteringDropDown = null;
            }

            if (this.fieldFilterControl != null)
            {
                this.fieldFilterControl.DisposeViewModel();
                this.fieldFilterControl = null;
            }

            this.RefreshFiltering();

            if (this.FilteringDropDown != null)
            {
                this.FilteringDropDown.ParentHeaderCell = this;
            }

            // If the headerCell is loaded and the Header is set in advance 
            // the PrepareHeaderCell() method is not called after the HeaderCell is loaded,
            // because the IsLoadedProperty is set after setting the HeaderProperty.
            this.PrepareHeaderContent();

            // outerGrid is assigned only here, after RefreshFiltering already ran its own
            // row-height update against the previous grid. The explicit call below applies the
            // height to the new grid.
            this.outerGrid = this.GetTemplateChild("PART_OuterGrid") as Grid;
            this.RefreshFieldFilterRowDefinitionHeight();
        }

        /// <summary>
        /// Popup mode shows the drop-down when the column can filter. FilterRow mode shows the
        /// field filter when the grid allows filtering. Any other mode leaves both visibilities as
        /// they were. Example: Popup with CanFilter true gives FilteringUIVisibility Visible and
        /// FieldFilterControlVisibility Collapsed.
        /// </summary>
        private void RefreshFiltering()
        {
            if (this.Column != null && this.Column.DataControl != null)
            {
                switch (this.Column.DataControl.FilteringMode)
                {
                    case FilteringMode.Popup:
                        this.FilteringUIVisibility = this.Column.CanFilter() ? Visibility.Visible : Visibility.Collapsed;
                        this.FieldFilterControlVisibility = Visibility.Collapsed;
                        break;
                    case FilteringMode.FilterRow:
                        this.FilteringUIVisibility = Visibility.Collapsed;
                        this.FieldFilterControlVisibility = this.Column.DataControl.IsFilteringAllowed ? Visibility.Visible : Visibility.Collapsed;
                        break;
                    default:
                        break;
                }
            }

            // The column is handed only to filter controls whose own Visibility is Visible.
            if (this.FilteringDropDown != null && this.FilteringDropDown.Visibility == Visibility.Visible)
            {
                this.FilteringDropDown.Column = this.Column;
            }

            if (this.FieldFilterControl != null && this.FieldFilterControl.Visibility == Visibility.Visible)
            {
                // Assigning the same column again would not refresh the control, so an unchanged
                // column gets an explicit RefreshContent instead.
                if (this.FieldFilterControl.Column != this.Column)
                {
                    this.FieldFilterControl.Column = this.Column;
                }
                else
                {
                    this.FieldFilterControl.RefreshContent();
                }
            }

            this.RefreshFieldFilterRowDefinitionHeight();
        }

        /// <summary>
        /// Needs a column with a data control and an outer grid with at least two rows. Row 1 is
        /// set to 0 pixels in Popup mode and to 1 star in FilterRow mode. Any other mode leaves the
        /// height as it was.
        /// </summary>
        private void RefreshFieldFilterRowDefinitionHeight()
        {
            if (this.Column == null || this.Column.DataControl == null)
            {
                return;
            }

            if (this.outerGrid != null && this.outerGrid.RowDefinitions.Count >= 2)
            {
                switch (this.Column.DataControl.FilteringMode)
                {
                    case FilteringMode.Popup:
                        this.outerGrid.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Pixel);
                        break;
                    case FilteringMode.FilterRow:
                        this.outerGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Touch hit testing is turned off on both thumbs. Both thumbs share the same handlers, and
        /// HeaderToResize tells them apart by sender. Left visibility depends on the previous
        /// column, right visibility on this column.
        /// </summary>
        private void HookupGripperEvents()
        {
            this.UnhookGripperEvents();

            this.leftGripper = this.GetTemplateChild(LeftHeaderGripperTemplateName) as Thumb;
            if (this.leftGripper != null)
            {
                TouchManager.SetIsTouchHitTestVisible(this.leftGripper, false);
            }

            this.rightGripper = this.GetTemplateChild(GridViewHeaderCell.RightHeaderGripperTemplateName) as Thumb;
            if (this.rightGripper != null)
            {
                TouchManager.SetIsTouchHitTestVisible(this.rightGripper, false);
            }

            if (this.leftGripper != null)
            {
                this.leftGripper.DragStarted += this.OnColumnHeaderGripperDragStarted;
                this.leftGripper.DragDelta += this.OnColumnHeaderResize;
                this.leftGripper.DragCompleted += this.OnColumnHeaderGripperDragCompleted;
                this.leftGripper.MouseDoubleClick += this.OnGripperDoubleClicked;

                this.SetLeftGripperVisibility();
            }

            if (this.rightGripper != null)
            {
                this.rightGripper.DragStarted += this.OnColumnHeaderGripperDragStarted;
                this.rightGripper.DragDelta += this.OnColumnHeaderResize;
                this.rightGripper.DragCompleted += this.OnColumnHeaderGripperDragCompleted;
                this.rightGripper.MouseDoubleClick += this.OnGripperDoubleClicked;

                this.SetRightGripperVisibility();
            }
        }

        /// <summary>
        /// Detaches all four handlers from each thumb and nulls the field, so a later hookup starts
        /// from the new template's parts.
        /// </summary>
        private void UnhookGripperEvents()
        {
            if (this.leftGripper != null)
            {
                this.leftGripper.DragStarted -= this.OnColumnHeaderGripperDragStarted;
                this.leftGripper.DragDelta -= this.OnColumnHeaderResize;
                this.leftGripper.DragCompleted -= this.OnColumnHeaderGripperDragCompleted;
                this.leftGripper.MouseDoubleClick -= this.OnGripperDoubleClicked;

                this.leftGripper = null;
            }

            if (this.rightGripper != null)
            {
                this.rightGripper.DragStarted -= this.OnColumnHeaderGripperDragStarted;
                this.rightGripper.DragDelta -= this.OnColumnHeaderResize;
                this.rightGripper.DragCompleted -= this.OnColumnHeaderGripperDragCompleted;
                this.rightGripper.MouseDoubleClick -= this.OnGripperDoubleClicked;

                this.rightGripper = null;
            }
        }

        /// <summary>
        /// Double-click auto-fits the column that the gripper resizes, unless its width is
        /// star-sized. WidthChanging is raised with a change of 0, and the width becomes Auto only
        /// if no handler cancels. It returns true whenever the change was allowed, even if
        /// canceled, so the double-click is still marked handled.
        /// </summary>
        private bool HandleDoubleClick(object sender)
        {
            GridViewColumn header = this.HeaderToResize(sender);

            if (header != null)
            {
                if (GridViewHeaderCell.IsWidthChangeAllowed(header))
                {
                    this.OriginalGridViewLength = header.Width;
                    bool isCanceled = this.ParentDataControl.RaiseColumnWidthChanging(header, this.OriginalGridViewLength, 0);
                    if (!isCanceled)
                    {
                        header.Width = GridViewLength.Auto;
                        this.ParentDataControl.RaiseColumnWidthChanged(header, this.OriginalGridViewLength, GridViewLength.Auto);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only non-star widths can be auto-fitted by double-click, and a null column counts as not
        /// allowed.
        /// </summary>
        private static bool IsWidthChangeAllowed(GridViewColumn header)
        {
            if (header != null)
            {
                return !header.Width.IsStar;
            }

            return false;
        }

        /// <summary>
        /// Checks the column at display index minus one, which must be both resizable and visible.
        /// Example: a cell at display index 3 shows its left gripper only if column 2 qualifies,
        /// and index 0 always gives false.
        /// </summary>
        private void SetLeftGripperVisibility()
        {
            if (this.leftGripper == null || this.Column == null || (this.Column != null && this.Column.DataControl == null))
            {
                return;
            }

            int currentIndex = this.Column.DisplayIndex;
            bool canPreviousColumnResize = currentIndex > 0 ? this.Column.DataControl.ColumnFromDisplayIndex(currentIndex - 1).IsResizable && this.Column.DataControl.ColumnFromDisplayIndex(currentIndex - 1).IsVisible : false;
            this.SetLeftGripperVisibility(canPreviousColumnResize);
        }

        /// <summary>
        /// The gripper is Visible only when the grid allows user resizing and the previous column
        /// can resize; every other case collapses it.
        /// </summary>
        private void SetLeftGripperVisibility(bool canPreviousColumnResize)
        {
            if (this.leftGripper == null || this.Column == null)
            {
                return;
            }

            var dataControl = this.Column.DataControl;
            if (dataControl != null && dataControl.CanUserResizeColumns)
            {
                if (canPreviousColumnResize)
                {
                    this.leftGripper.Visibility = Visibility.Visible;
                    return;
                }
            }

            this.leftGripper.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The right gripper follows this cell's own column: Visible only when the grid allows user
        /// resizing and the column's IsResizable is true.
        /// </summary>
        private void SetRightGripperVisibility()
        {
            if (this.rightGripper == null || this.Column == null)
            {
                return;
            }

            var dataControl = this.Column.DataControl;
            if (dataControl != null && dataControl.CanUserResizeColumns && this.Column.IsResizable)
            {
                this.rightGripper.Visibility = Visibility.Visible;
                return;
            }

            this.rightGripper.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Uses the data control's previous-visible lookup from this display index. It is null for
        /// display index 0 or when there is no data control.
        /// </summary>
        private GridViewColumn PreviousHeader
        {
            get
            {
                GridViewColumn header = this.Column;
                if (header != null && header.DataControl != null && header.DisplayIndex > 0)
                {
                    return header.DataControl.GetPreviousVisibleColumnFromDisplayIndex(header.DisplayIndex);
                }

                return null;
            }
        }

        /// <summary>
        /// Any sender other than the right gripper, the left gripper included, resolves to the
        /// previous column.
        /// </summary>
        private GridViewColumn HeaderToResize(object gripper)
        {
            if (gripper != this.rightGripper)
            {
                return this.PreviousHeader;
            }

            return this.Column;
        }

        /// <summary>
        /// Clearing isPressed stops the mouse-up after the drag from sorting. The drag flags are
        /// written back through the wrapper properties. AllowCapturedDrag stays true only if it
        /// already was and the grid allows column reordering or shows the group panel.
        /// </summary>
        private void OnColumnHeaderGripperDragStarted(object sender, DragStartedEventArgs e)
        {
            this.isPressed = false;
            this.ColumnIsResizing = true;

            GridViewColumn header = this.HeaderToResize(sender);

            this.AllowDrag = DragDropManager.GetAllowDrag(this);
            this.AllowCapturedDrag = this.GetAllowCapturedDrag();

            if (header != null)
            {
                GridViewDataControl dataControl = header.DataControl;
                if (dataControl != null)
                {
                    // Tells the column collection a resize session has begun, paired with
                    // OnColumnResizeCompleted in DragCompleted.
                    dataControl.InternalColumns.OnColumnResizeStarted();
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Widths are recomputed for each delta before any validation, then the delta is added to
        /// the running total. Example: deltas of +5 and +3 give a total of 8, and with ActualWidth
        /// 120 the width reported to WidthChanging is 112. An invalid gripper or a canceling
        /// handler stops the thumb drag.
        /// </summary>
        internal void OnColumnHeaderResize(object sender, DragDeltaEventArgs e)
        {
            GridViewColumn header = this.HeaderToResize(sender);
            if (header != null)
            {
                GridViewHeaderCell.RecomputeColumnWidthsOnColumnResize(header, e.HorizontalChange);
                e.Handled = true;

                GridViewDataControl dataControl = header.DataControl;
                var thumb = sender as Thumb;
                if (dataControl != null && thumb != null)
                {
                    this.aggregatedColumnWidthChange += e.HorizontalChange;
                    double newWidth = header.ActualWidth - this.aggregatedColumnWidthChange;

                    // Dragging the right gripper of the last column while star-sized columns exist cancels the drag
                    bool isValidResizableCell = this.IsValidResizableCell(sender);

                    bool isCanceled = !isValidResizableCell || dataControl.RaiseColumnWidthChanging(header, (GridViewLength)newWidth, this.aggregatedColumnWidthChange);
                    if (isCanceled)
                    {
                        // Ends the thumb drag; WPF's Thumb then raises DragCompleted with Canceled
                        // set, which reaches OnColumnHeaderGripperDragCompleted.
                        thumb.CancelDrag();
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when all three hold: the resized column's DisplayIndex equals
        /// Columns.Count minus one, the sender is its cell's right gripper, and at least one column
        /// has a star width. Example: four columns, a right-gripper drag on display index 3 and one
        /// star column gives false. The count includes hidden columns.
        /// </summary>
        private bool IsValidResizableCell(object gripper)
        {
            var resizer = gripper as Thumb;
            var currentColumn = this.HeaderToResize(gripper);
            var headerCell = (gripper as FrameworkElement).ParentOfType<GridViewHeaderCell>();
            var starSizeColumns = headerCell.ParentDataControl.Columns.OfType<GridViewColumn>().Where(x => x.Width.IsStar);
            if (currentColumn.DisplayIndex == currentColumn.DataControl.Columns.Count - 1 &&
                resizer == headerCell.rightGripper &&
                starSizeColumns.Count() > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns quietly for a null column or one without a data control. Otherwise it forwards
        /// the delta to the column collection with false as the third argument.
        /// </summary>
        private static void RecomputeColumnWidthsOnColumnResize(GridViewColumn header, double horizontalChange)
        {
            if (header == null)
            {
                return;
            }

            GridViewDataControl dataControl = header.DataControl;
            if (dataControl == null)
            {
                return;
            }

            dataControl.InternalColumns.RecalculateColumnWidthsOnColumnResize(header, horizontalChange, false);
        }

        /// <summary>
        /// Resets ColumnIsResizing and the drag flags set at drag start, then ends the resize
        /// session with the canceled flag. WidthChanged is raised only for an uncanceled drag that
        /// moved. Example: ActualWidth 150 after a +30 drag reports an old width of 120 and a new
        /// width of 150.
        /// </summary>
        internal void OnColumnHeaderGripperDragCompleted(object sender, DragCompletedEventArgs e)
        {
            this.ColumnIsResizing = false;

            GridViewColumn header = this.HeaderToResize(sender);

            DragDropManager.SetAllowDrag(this, this.AllowDrag);
            DragDropManager.SetAllowCapturedDrag(this, this.AllowCapturedDrag);

            if (header != null)
            {
                GridViewDataControl dataControl = header.DataControl;
                if (dataControl != null)
                {
                    dataControl.InternalColumns.OnColumnResizeCompleted(e.Canceled);

                    if (!e.Canceled && !DoubleUtil.AreClose(e.HorizontalChange, 0))
                    {
                        double oldWidth = header.ActualWidth - e.HorizontalChange;
                        dataControl.RaiseColumnWidthChanged(header, (GridViewLength)oldWidth, (GridViewLength)header.ActualWidth);
                    }
                }

                // The running total is cleared only when the gripper resolved to a column, ready
                // for the next drag.
                this.aggregatedColumnWidthChange = 0;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Marked handled only when an auto-fit was attempted.
        /// </summary>
        private void OnGripperDoubleClicked(object sender, MouseButtonEventArgs e)
        {
            e.Handled = this.HandleDoubleClick(sender);
        }

        /// <summary>
        /// True only when this cell has a parent data control and it is the same instance as the
        /// argument.
        /// </summary>
        internal bool IsOwnerGridViewItemsControl(GridViewDataControl dataControl)
        {
            return this.ParentDataControl != null && this.ParentDataControl == dataControl;
        }

        /// <summary>
        /// True for any grid cell, not just header cells, that has a column assigned.
        /// </summary>
        internal static bool CellHasColumn(FrameworkElement source)
        {
            GridViewCellBase cellBase = source as GridViewCellBase;
            return cellBase != null && cellBase.Column != null;
        }

        /// <summary>
        /// Raises the bubbling preview event with a ColumnReorderingEventArgs. A true result means
        /// no handler set Cancel, so the reorder may continue.
        /// </summary>
        internal bool RaisePreviewColumnsReordering(GridViewColumn column, int newDisplayIndex)
        {
            ColumnReorderingEventArgs args = new ColumnReorderingEventArgs(column, newDisplayIndex)
            {
                RoutedEvent = GridViewHeaderCell.PreviewColumnsReorderingEvent
            };

            this.RaiseEvent(args);

            return !args.Cancel;
        }

        /// <summary>
        /// Same contract as the preview, but for the ColumnsReordering event: true means not
        /// canceled.
        /// </summary>
        internal bool RaiseColumnsReordering(GridViewColumn column, int newDisplayIndex)
        {
            ColumnReorderingEventArgs args = new ColumnReorderingEventArgs(column, newDisplayIndex)
            {
                RoutedEvent = GridViewHeaderCell.ColumnsReorderingEvent
            };

            this.RaiseEvent(args);

            return !args.Cancel;
        }

        /// <summary>
        /// Returns -1 without a parent data control; otherwise it expects Column to be set and
        /// returns its DisplayIndex.
        /// </summary>
        internal int GetColumnIndex()
        {
            if (this.ParentDataControl == null)
            {
                return -1;
            }

            return this.Column.DisplayIndex;
        }

        /// <summary>
        /// False when the cell is not hosted in a data control.
        /// </summary>
        private bool CanUserReorderColumns
        {
            get
            {
                return (this.ParentDataControl != null) && this.ParentDataControl.CanUserReorderColumns;
            }
        }

        /// <summary>
        /// Requires a reorderable column and a grid that allows user reordering.
        /// </summary>
        internal bool ColumnCanBeReordered
        {
            get
            {
                return this.Column != null && this.Column.IsReorderable && this.CanUserReorderColumns;
            }
        }

        /// <summary>
        /// Requires a groupable column and a grid with CanUserGroup, and reads ParentDataControl
        /// whenever a column exists.
        /// </summary>
        internal bool ColumnCanBeGrouped
        {
            get
            {
                return this.Column != null && this.Column.IsGroupable && this.ParentDataControl.CanUserGroup;
            }
        }

        /// <summary>
        /// Read by ShowDropMark for each update of the drop mark.
        /// </summary>
        internal DropMarkAlignment DropMarkAlignment
        {
            get;
            set;
        }

        /// <summary>
        /// Removes the adorner from the layer found above this cell, if any, and drops the
        /// reference. The next ShowDropMark then builds a fresh adorner with the current
        /// DropMarkPen.
        /// </summary>
        internal void HideDropMark()
        {
            if (this.dropMarkAdorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);

                if (layer != null)
                {
                    layer.Remove(dropMarkAdorner);
                }

                this.dropMarkAdorner = null;
            }
        }

        /// <summary>
        /// Creates and attaches the adorner only on the first call after a hide. Every call,
        /// including the first, updates its alignment from DropMarkAlignment.
        /// </summary>
        internal void ShowDropMark(Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (this.dropMarkAdorner == null)
            {
                this.dropMarkAdorner = new DropMarkAdorner(this, this.DropMarkPen);
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                {
                    layer.Add(dropMarkAdorner);
                }
            }

            this.dropMarkAdorner.UpdateAlignment(this.DropMarkAlignment);
        }

        /// <summary>
        /// Splits the cell at half its rendered width. Example: for a 100 by 30 cell, the point
        /// (30, 10) is Near and (70, 10) is Far.
        /// </summary>
        internal DropMarkAlignment CalculateAlignment(Point mousePosition)
        {
            Rect rect = new Rect(0, 0, this.RenderSize.Width / 2.0, this.RenderSize.Height);

            if (rect.Contains(mousePosition))
            {
                return DropMarkAlignment.Near;
            }
            return DropMarkAlignment.Far;
        }

        #region Automation

        /// <summary>
        /// When overridden in a derived class, is implemented to return class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass instances. 
        /// </summary>
        /// <returns>The class-specific subclass instance. </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The header-specific peer is used only when the cell has both a parent row and a
            // column; otherwise the base peer is returned.
            if (this.ParentRow != null && this.Column != null)
            {
                return new GridViewHeaderCellAutomationPeer(this);
            }
            return base.OnCreateAutomationPeer();
        }

        #endregion Automation

        /// <summary>
        /// Metadata callback for the ContentControl and Style overrides. It passes the cell itself
        /// as d to the instance dispatcher.
        /// </summary>
        private static void OnNotifyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewHeaderCell)d).NotifyPropertyChanged(d, e);
        }

        /// <summary>
        /// Changes from a column other than this cell's column are ignored, while changes from the
        /// cell or data control pass through. Each property maps to one refresh step, and unlisted
        /// properties do nothing.
        /// </summary>
        internal void NotifyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn column = d as GridViewColumn;
            if (column != null && column != this.Column)
            {
                return;
            }

            if (e.Property == GridViewColumn.WidthProperty)
            {
                GridViewPropertyUpdater.OnColumnWidthChanged(this, e);
            }
            else if (e.Property == GridViewColumn.HeaderProperty)
            {
                this.PrepareHeaderContent();
            }
            else if (e.Property == ContentControl.ContentTemplateProperty)
            {
                GridViewPropertyUpdater.UpdateProperty(this, ContentControl.ContentTemplateProperty);
            }
            else if (e.Property == ContentControl.ContentTemplateSelectorProperty)
            {
                GridViewPropertyUpdater.UpdateProperty(this, ContentControl.ContentTemplateSelectorProperty);
            }
            else if (e.Property == ContentControl.ContentStringFormatProperty)
            {
                GridViewPropertyUpdater.UpdateProperty(this, ContentControl.ContentStringFormatProperty);
            }
            else if (e.Property == GridViewDataControl.ColumnHeaderStyleProperty || e.Property == GridViewColumn.HeaderCellStyleProperty || e.Property == FrameworkElement.StyleProperty)
            {
                this.PrepareHeaderCellStyle();
            }
            else if (e.Property == GridViewColumn.DisplayIndexProperty)
            {
                // Keeps TabIndex equal to the column's display position.
                TabIndex = column.DisplayIndex;
            }
            else if (e.Property == GridViewDataControl.CanUserResizeColumnsProperty)
            {
                this.OnCanUserResizeColumnsChanged();
            }
            else if (e.Property == GridViewColumn.SortingStateProperty)
            {
                // Re-evaluates this cell's SortingState after the column's sort state changes.
                this.CoerceValue(GridViewHeaderCell.SortingStateProperty);
            }
            else if (e.Property == GridViewColumn.IsResizableProperty)
            {
                this.OnCanUserResizeChanged();
            }
            else if (e.Property == GridViewColumn.HeaderTextAlignmentProperty)
            {
                this.PrepareCellTextProperties();
            }
            else if (e.Property == GridViewColumn.IsFilterableProperty || e.Property == GridViewDataControl.IsFilteringAllowedProperty || e.Property == GridViewDataControl.FilteringModeProperty)
            {
                this.RefreshFiltering();
            }
            else if (e.Property == GridViewDataControl.CanUserReorderColumnsProperty || e.Property == GridViewDataControl.ShowGroupPanelProperty)
            {
                // Dragging is allowed for reordering or for grouping through the group panel.
                // Dropping is allowed only for reordering.
                if (this.ParentDataControl != null)
                {
                    this.SetAllowDrag(this.CanUserReorderColumns || this.ParentDataControl.ShowGroupPanel);
                    this.SetAllowDrop(this.CanUserReorderColumns);
                }
            }
        }

        /// <summary>
        /// Handles notifications that arrive by property name. For this cell's column, an
        /// EffectiveFilteringType change refreshes filtering. A FilteringControl change first drops
        /// the cached filter parts so they are re-fetched. Every notification then also goes
        /// through the dependency-property dispatcher.
        /// </summary>
        internal override void NotifyPropertyChanged(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            if (d == this.Column)
            {
                switch (propertyName)
                {
                    case "EffectiveFilteringType":
                        this.RefreshFiltering();
                        break;
                    case "FilteringControl":
                        this.ClearFiltering();
                        this.RefreshFiltering();
                        break;
                }
            }

            this.NotifyPropertyChanged(d, e);
        }

        /// <summary>
        /// Expects Column to be set. Both grippers are re-evaluated because either can change when
        /// grid-wide resizing is switched.
        /// </summary>
        private void OnCanUserResizeColumnsChanged()
        {
            if (this.Column.DataControl != null)
            {
                this.SetLeftGripperVisibility();
                this.SetRightGripperVisibility();
            }
        }

        private void OnCanUserResizeChanged()
        {
            GridViewDataControl dataControl = this.Column.DataControl;
            if (dataControl != null)
            {
                // This cell's column resizability drives the left gripper of the cell after it,
                // so that neighbour is refreshed. The cell before it is refreshed too, and this
                // cell's left gripper follows that neighbour's own IsResizable flag.
                GridViewHeaderCell nextHeaderCell = dataControl.HeaderCellFromDisplayIndex(this.Column.DisplayIndex + 1);
                if (nextHeaderCell != null)
                {
                    nextHeaderCell.SetLeftGripperVisibility();
                }

                GridViewHeaderCell headerToResize = dataControl.HeaderCellFromDisplayIndex(this.Column.DisplayIndex - 1);
                if (headerToResize != null)
                {
                    headerToResize.SetRightGripperVisibility();
                    // This overload uses only the neighbour's IsResizable. The parameterless
                    // overload also requires the previous column to be visible.
                    this.SetLeftGripperVisibility(headerToResize.Column.IsResizable);
                }
                this.SetRightGripperVisibility();
            }
        }

        /// <summary>
        /// Style comes first and content second, since wrapping reads ContentTemplate.
        /// UpdateColumnSpecificProperties sets this cell's left gripper from the neighbour's
        /// IsResizable alone. The following SetLeftGripperVisibility call replaces that with the
        /// check that also requires visibility. Sort state is coerced last.
        /// </summary>
        internal void Prepare()
        {
            this.PrepareHeaderCellStyle();
            this.PrepareHeaderContent();
            this.UpdateColumnSpecificProperties();
            this.SetLeftGripperVisibility();
            this.RefreshFiltering();
            this.CoerceValue(GridViewHeaderCell.SortingStateProperty);
        }

        private void UpdateColumnSpecificProperties()
        {
            if (this.Column != null)
            {
                this.OnCanUserResizeChanged();
            }
        }

        /// <summary>
        /// Resets content and any local style, clears the theme only if the old column supplied a
        /// header cell style, and releases filtering parts.
        /// </summary>
        internal void Clear(GridViewColumn oldColumn)
        {
            this.ClearValue(ContentControl.ContentProperty);
            this.ClearValue(FrameworkElement.StyleProperty);
            this.ClearStyle(oldColumn);
            this.ClearFiltering();
        }

        private void ClearStyle(GridViewColumn oldColumn)
        {
            if (oldColumn != null && oldColumn.HeaderCellStyle != null)
            {
                this.ClearValue(StyleManager.ThemeProperty);
            }
        }

        /// <summary>
        /// A column HeaderCellStyle takes priority. Otherwise the theme value is cleared and copied
        /// from the parent row, if the cell has one.
        /// </summary>
        private void PrepareHeaderCellStyle()
        {
            if (this.Column != null && this.Column.HeaderCellStyle != null)
            {
                this.Style = this.Column.HeaderCellStyle;
            }
            else
            {
                this.ClearValue(StyleManager.ThemeProperty);
                this.TrySetThemeFromParentRow();
            }
        }

        private void TrySetThemeFromParentRow()
        {
            if (this.ParentRow != null)
            {
                StyleManager.SetTheme(this, StyleManager.GetTheme(this.ParentRow));
            }
        }

        /// <summary>
        /// Only a TextBlock built from a string header is re-aligned. Template or UIElement headers
        /// are left alone.
        /// </summary>
        private void PrepareCellTextProperties()
        {
            if (this.ShouldUpdateTextProperties)
            {
                this.ApplyTextProperties(this.Content as TextBlock);
            }
        }

        private bool ShouldUpdateTextProperties
        {
            get
            {
                return this.Content is TextBlock && (this.Column != null && this.Column.Header is string);
            }
        }

        /// <summary>
        /// Clears the drop-down's popup content and disposes the field filter's view model, then
        /// nulls both caches. The lazy getters then fetch fresh parts on the next access.
        /// </summary>
        private void ClearFiltering()
        {
            if (this.filteringDropDown != null)
            {
                this.filteringDropDown.ClearPopupContentControl();
                this.filteringDropDown = null;
            }

            if (this.fieldFilterControl != null)
            {
                this.fieldFilterControl.DisposeViewModel();
                this.fieldFilterControl = null;
            }
        }

        /// <summary>
        /// Called when the Column property has changed to update internal references, rebind property values to the new column, etc.
        /// </summary>
        /// <param name="oldColumn">The old column.</param>
        /// <param name="newColumn">The new column.</param>
        protected override void OnColumnChanged(GridViewColumn oldColumn, GridViewColumn newColumn)
        {
            // Filtering is torn down and rebuilt for the new column. SortingState and SortingIndex
            // are rebound only when the new column is not null. A null column leaves the earlier
            // bindings in place.
            base.OnColumnChanged(oldColumn, newColumn);

            this.ClearFiltering();
            this.RefreshFiltering();

            if (newColumn != null)
            {
                this.SetBinding(GridViewHeaderCell.SortingStateProperty, new Binding("SortingState") { Source = newColumn });
                this.SetBinding(GridViewHeaderCell.SortingIndexProperty, new Binding("SortingIndex") { Source = newColumn, Mode = BindingMode.OneWay });
            }
        }

        protected override void OnContentTemplateChanged(DataTemplate oldContentTemplate, DataTemplate newContentTemplate)
        {
            base.OnContentTemplateChanged(oldContentTemplate, newContentTemplate);
            // A string header is wrapped in a TextBlock only when there is no ContentTemplate.
            // Template changes therefore rebuild the content.
            this.PrepareHeaderContent();
        }

        internal void SetAllowDrag(bool value)
        {
            DragDropManager.SetAllowDrag(this, value);
        }

        internal void SetAllowCapturedDrag(bool value)
        {
            DragDropManager.SetAllowCapturedDrag(this, value);
        }

        internal void SetAllowDrop(bool value)
        {
            this.AllowDrop = value;
        }

        /// <summary>
        /// The attached AllowDrag flag counts only while the grid allows column reordering or shows
        /// the group panel.
        /// </summary>
        internal bool GetAllowDrag()
        {
            return DragDropManager.GetAllowDrag(this) && (this.ParentDataControl.CanUserReorderColumns || this.ParentDataControl.ShowGroupPanel);
        }

        internal bool GetAllowCapturedDrag()
        {
            return DragDropManager.GetAllowCapturedDrag(this) && (this.ParentDataControl.CanUserReorderColumns || this.ParentDataControl.ShowGroupPanel);
        }

        /// <summary>
        /// Gets or sets whether the user is allowed to drag this GridViewHeaderCell
        /// </summary>
        private bool AllowDrag
        {
            // The getter returns the combined GetAllowDrag result, not just the stored attached
            // value. A read followed by a write can therefore turn dragging off.
            get { return this.GetAllowDrag(); }
            set { this.SetAllowDrag(value); }
        }

        /// <summary>
        /// Gets or sets whether the user is allowed to drag this GridViewHeaderCell
        /// </summary>
        private bool AllowCapturedDrag
        {
            get { return this.GetAllowCapturedDrag(); }
            set { this.SetAllowCapturedDrag(value); }
        }

        /// <summary>
        /// Width captured before a double-click auto-fit, and reported as the old width in
        /// WidthChanging and WidthChanged.
        /// </summary>
        private GridViewLength OriginalGridViewLength { get; set; }

        /// <summary>
        /// Identifies the SortingIndex dependency property.
        /// </summary>
        public static readonly DependencyProperty SortingIndexProperty =
            DependencyProperty.Register("SortingIndex", typeof(int), typeof(GridViewHeaderCell), new PropertyMetadata(-1));
        /// <summary>
        /// Gets or sets the SortingIndex dependency property.
        /// </summary>
        public int SortingIndex
        {
            // Defaults to -1 and is bound one-way to the column's SortingIndex in OnColumnChanged.
            get { return (int)this.GetValue(GridViewHeaderCell.SortingIndexProperty); }
            set { this.SetValue(GridViewHeaderCell.SortingIndexProperty, value); }
        }
   }
}
