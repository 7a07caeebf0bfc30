using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// The <see cref="FilteringControl"/> represents the drop down area in which the user is performing filtering operations over the data. 
    /// It is displayed when the filter button is clicked or pressed.
    /// </summary>
    /// <seealso cref="System.Windows.Controls.Control" />
    /// <seealso cref="IFilteringControl" />
    public class FilteringControl : FilteringControlBase
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used; Prepare and OnApplyTemplate both
        /// check or assign it before relying on it.
        /// </summary>
        private GridViewColumn column;
        /// <summary>
        /// Recreated each time a different non-null column is set, and also used as the
        /// DataContext, so template bindings always follow the current column.
        /// </summary>
        private FilteringViewModel viewModel;
        private RadButton closeFilterButton;
        private Button clearFilterButton;
        private Button applyFilterButton;
        private ContentControl filter1ContentControl;
        private ContentControl filter2ContentControl;

        /// <summary>
        /// Identifies the <see cref="DistinctFiltersVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DistinctFiltersVisibilityProperty = DependencyProperty.Register("DistinctFiltersVisibility", typeof(Visibility), typeof(FilteringControl), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Identifies the <see cref="FieldFiltersVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FieldFiltersVisibilityProperty = DependencyProperty.Register("FieldFiltersVisibility", typeof(Visibility), typeof(FilteringControl), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Identifies the <see cref="FilterButtonVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FilterButtonVisibilityProperty = DependencyProperty.Register("FilterButtonVisibility", typeof(Visibility), typeof(FilteringControl), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets the visibility of the distinct filters.
        /// </summary>
        /// <value>The distinct filters visibility.</value>
        public Visibility DistinctFiltersVisibility
        {
            get
            {
                return (Visibility)this.GetValue(FilteringControl.DistinctFiltersVisibilityProperty);
            }

            set
            {
                this.SetValue(FilteringControl.DistinctFiltersVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the field filters.
        /// </summary>
        /// <value>The field filters visibility.</value>
        public Visibility FieldFiltersVisibility
        {
            get
            {
                return (Visibility)this.GetValue(FilteringControl.FieldFiltersVisibilityProperty);
            }

            set
            {
                this.SetValue(FilteringControl.FieldFiltersVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the filter button.
        /// </summary>
        /// <value>The filter button visibility.</value>
        public Visibility FilterButtonVisibility
        {
            get
            {
                return (Visibility)this.GetValue(FilteringControl.FilterButtonVisibilityProperty);
            }

            set
            {
                this.SetValue(FilteringControl.FilterButtonVisibilityProperty, value);
            }
        }

        static FilteringControl()
        {
            // Points WPF's default style lookup at this type so the generic theme template, with
            // its PART_ children, is applied.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FilteringControl), new FrameworkPropertyMetadata(typeof(FilteringControl)));
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Controls.UserControl.Initialized" /> event. This method is invoked whenever <see cref="P:System.Windows.UIElement.IsInitialized" /> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs" /> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Sets the Telerik StyleManager default key as well; without it, themes chosen through
            // StyleManager would not find this control's style.
            StyleManager.SetDefaultStyleKey(this, typeof(FilteringControl));
        }

        /// <summary>
        /// Called before the <see cref="E:System.Windows.UIElement.MouseUp" /> event occurs.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Marks the mouse-up as handled so clicks inside the panel do not bubble to the grid
            // header or the drop-down host and close or re-sort it.
            e.Handled = true;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Called before the <see cref="E:System.Windows.UIElement.MouseDown" /> event occurs.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Handled for the same reason as mouse-up: a press inside the panel must not reach the
            // parent column header.
            e.Handled = true;
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Gets the column to which filtering is applied.
        /// </summary>
        /// <value>The column.</value>
        protected GridViewColumn Column
        {
            get
            {
                return this.column;
            }

            private set
            {
                // Assigning the same column again is a no-op, so the existing view model and its
                // pending filter state are kept.
                if (this.column != value)
                {
                    this.column = value;

                    // Null clears the column but leaves the previous view model and DataContext in
                    // place.
                    if (this.Column != null)
                    {
                        this.viewModel = new FilteringViewModel(this.Column);
                        this.DataContext = viewModel;
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilteringControl"/> class.
        /// </summary>
        /// <param name="column">The column to which filtering is applied.</param>
        public FilteringControl(GridViewColumn column)
        {
            // Passing null here skips view-model creation, so Prepare must run before any button
            // handler touches viewModel.
            this.Column = column;
            // The panel itself is not focusable by Tab; keyboard focus goes straight to the
            // editors and buttons inside it.
            this.IsTabStop = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilteringControl"/> class.
        /// </summary>
        public FilteringControl()
            : this(null)
        {
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Button setup unhooks the previous template's parts first, so reapplying a template
            // does not leave duplicate Click handlers.
            this.InitializeClearFilterButton();
            this.InitializeApplyFilterButton();
            this.InitializeCloseFilterButton();
            this.filter1ContentControl = this.GetTemplateChild("PART_Filter1ContentControl") as ContentControl;
            this.filter2ContentControl = this.GetTemplateChild("PART_Filter2ContentControl") as ContentControl;           

            // Editors are built here only when a column is already known; otherwise Prepare builds
            // them once it supplies one.
            if (this.Column != null)
            {
                this.CreateFieldFilterEditors(this.Column);
            }

            ListBox valuesList = this.GetTemplateChild("PART_DistinctValuesList") as ListBox;
            if (valuesList != null)
            {
                // Swallows the list's deferred-scroll command, so the thumb drag scrolls the
                // distinct values live instead of waiting for release.
                valuesList.CommandBindings.Add(new CommandBinding(ScrollBar.DeferScrollToVerticalOffsetCommand,
                    (s, e) => { },
                    (s, e) => { e.Handled = true; }));
            }
        }

        /// <summary>
        /// Prepares this instance for usage.
        /// </summary>
        /// <param name="columnToPrepare">The column to which filtering is applied.</param>
        public override void Prepare(GridViewColumn columnToPrepare)
        {
            this.Column = columnToPrepare;
            // Refresh follows Column because the setter may have just replaced viewModel for a new
            // column.
            this.viewModel.Refresh();

            this.DistinctFiltersVisibility = columnToPrepare.ShowDistinctFilters ? Visibility.Visible : Visibility.Collapsed;
            this.FieldFiltersVisibility = columnToPrepare.ShowFieldFilters ? Visibility.Visible : Visibility.Collapsed;
            this.FilterButtonVisibility = columnToPrepare.ShowFilterButton ? Visibility.Visible : Visibility.Collapsed;

            // The first Prepare skips editor creation because OnApplyTemplate already built them;
            // every later Prepare rebuilds them for the possibly new column.
            if (!this.createEditorsOnNextPrepare)
            {
                this.createEditorsOnNextPrepare = true;
                return;
            }

            // Rebuilt on each later Prepare so the editors always match the current column's data
            // type.
            CreateFieldFilterEditors(this.Column);
        }

        private void CreateFieldFilterEditors(GridViewColumn c)
        {
            // When field filters are hidden, the two content controls keep whatever editors they
            // held before.
            if (c.ShowFieldFilters)
            {
                if (this.filter1ContentControl != null)
                {
                    // Each filter slot gets its own editor instance, since one FrameworkElement
                    // cannot have two visual parents.
                    filter1ContentControl.Content = CreateFieldFilterEditor(c);
                }

                if (this.filter2ContentControl != null)
                {
                    filter2ContentControl.Content = CreateFieldFilterEditor(c);
                }
            }
        }

        private FrameworkElement CreateFieldFilterEditor(GridViewColumn c)
        {
            FrameworkElement element = c.CreateFieldFilterEditor();

            // The theme is set before the event so handlers of FieldFilterEditorCreated see the
            // final theme and can override it.
            SetTheme(element);

            EditorCreatedEventArgs editorArgs = new EditorCreatedEventArgs(c, element);
            // Lets the grid's consumers customise or replace the editor's settings before it is
            // shown.
            c.DataControl.OnFieldFilterEditorCreated(editorArgs);

            return element;
        }

        private void SetTheme(FrameworkElement editor)
        {
            // set theme from the parent filtering control
            StyleManager.SetThemeFromParent(editor, this);
                       
            // Only when nothing was inherited from the parent does a fallback apply; an explicit
            // theme is never overwritten.
            if (StyleManager.GetTheme(editor) == null)
            {
                // Plain WPF controls such as TextBox and CheckBox get the application or default
                // theme so they match the Telerik editors beside them.
                if (FilterEditorFactory.IsCoreFrameworkElement(editor))
                {
                    // Set default theme 
                    Theme defaultTheme = StyleManager.ApplicationTheme ?? ThemeManager.StandardThemes[ThemeManager.DefaultThemeName];
                    StyleManager.SetTheme(editor, defaultTheme); 
                }
            }
        }

        private void InitializeCloseFilterButton()
        {
            if (this.closeFilterButton != null)
            {
                this.closeFilterButton.Click -= OnCloseFilterButtonClick;
            }

            this.closeFilterButton = this.GetTemplateChild("PART_FilterCloseButton") as RadButton;

            if (this.closeFilterButton != null)
            {
                this.closeFilterButton.Click += OnCloseFilterButtonClick;
            }
        }

        private void InitializeClearFilterButton()
        {
            if (this.clearFilterButton != null)
            {
                this.clearFilterButton.Click -= OnClearFilterButtonClick;
            }

            // Hard cast: a template part of another type throws here, whereas the close button
            // uses 'as' and is skipped.
            this.clearFilterButton = (Button)this.GetTemplateChild("PART_ClearFilterButton");

            if (this.clearFilterButton != null)
            {
                this.clearFilterButton.Click += OnClearFilterButtonClick;
            }
        }

        private void InitializeApplyFilterButton()
        {
            if (this.applyFilterButton != null)
            {
                this.applyFilterButton.Click -= OnApplyFilterButtonClick;
            }

            this.applyFilterButton = (Button)this.GetTemplateChild("PART_ApplyFilterButton");

            if (applyFilterButton != null)
            {
                applyFilterButton.Click += OnApplyFilterButtonClick;
            }
        }

        private bool createEditorsOnNextPrepare;

        private void OnClearFilterButtonClick(object sender, RoutedEventArgs e)
        {
            this.OnClearFilter();
        }

        /// <summary>
        /// Called when clicking the ClearFilterButton.
        /// </summary>
        protected virtual void OnClearFilter()
        {
            this.viewModel.ClearFilters();
        }

        private void OnApplyFilterButtonClick(object sender, RoutedEventArgs e)
        {
            this.OnApplyFilter();
        }

        /// <summary>
        /// Called when clicking the ApplyFilterButton.
        /// </summary>
        protected virtual void OnApplyFilter()
        {
            this.viewModel.ApplyFilters();
        }

        private void OnCloseFilterButtonClick(object sender, RoutedEventArgs e)
        {
            // Closing is done through the hosting drop-down; when the control is hosted elsewhere
            // the button does nothing.
            FilteringDropDown dropDown = this.ParentOfType<FilteringDropDown>();
            if (dropDown != null)
            {
                dropDown.IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> subclass to associate with this <see cref="T:System.Windows.Controls.Control" />.
        /// </summary>
        /// <returns>An instance of a <see cref="FilteringControlAutomationPeer" /> class.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new FilteringControlAutomationPeer(this);
        }
    }
}
