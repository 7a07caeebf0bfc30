using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Collections.Generic;
using System.Windows.Input;
using System.Collections;
using System.IO;
using System.Text;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.GridView.GridView;
using Telerik.Windows.Controls.GridView.Keyboard;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using Telerik.Windows.Controls.Primitives;
using Telerik.Windows.Threading;
using Telerik.Windows.Controls.GridView.ComponentModel;
using Telerik.Windows.Controls.GridView.Helpers;
using Telerik.Windows.Controls.GridView.Rows;
using System.Linq.Expressions;
using Telerik.Windows.Controls.GridView.Commands;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView.Resources.Localization;
using Telerik.Windows.Controls.GridView.Layouting.Strategies;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView.Layouting;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.GridView.Automation.Peers;
using Telerik.Windows.Data.WeakEvent;
using Telerik.Windows.Controls.GridView.FilteringUI;
using System.Globalization;
using Telerik.Windows.Controls.GridView.Validation;
using System.Windows.Media;
using Telerik.Windows.Controls.GridView.Editing;
using Telerik.Windows.Globalization;
using Telerik.Windows.Controls.GridView.Grouping;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// A control that implements bound and unbound RadGridView columns.
    /// Use the RadGridView class in your applications to present tabularized data, 
    /// display and edit the data with different cell editors, sort, filter and group the data at run-time.
    /// </summary>
    [TemplateVisualState(Name = "Busy", GroupName = "GridViewActivity")]
    [TemplateVisualState(Name = "Idle", GroupName = "GridViewActivity")]
    [StyleTypedProperty(Property = "HeaderRowStyle", StyleTargetType = typeof(GridViewHeaderRow))]
    [StyleTypedProperty(Property = "RowStyle", StyleTargetType = typeof(GridViewRow))]
    [StyleTypedProperty(Property = "AlternateRowStyle", StyleTargetType = typeof(GridViewRow))]
    [StyleTypedProperty(Property = "GroupRowStyle", StyleTargetType = typeof(GridViewGroupRow))]
    [StyleTypedProperty(Property = "GroupFooterRowStyle", StyleTargetType = typeof(GridViewGroupFooterRow))]
    [StyleTypedProperty(Property = GridViewDataControl.RowDetailsStylePropertyName, StyleTargetType = typeof(DetailsPresenter))]
    [StyleTypedProperty(Property = "GroupPanelStyle", StyleTargetType = typeof(GridViewGroupPanel))]
    [StyleTypedProperty(Property = "GroupPanelItemStyle", StyleTargetType = typeof(GridViewGroupPanelItem))]
    [StyleTypedProperty(Property = "HierarchyExpandButtonStyle", StyleTargetType = typeof(GridViewToggleButton))]
    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, IScrollingInfo, IDataControl, IWeakEventListener<PropertyChangedEventArgs>, IWeakEventListener<DataErrorsChangedEventArgs>
    {
        #region Fields
        
        /// <summary>
        /// Row height in device-independent pixels used when none is set.
        /// </summary>
        internal const double DefaultRowHeight = 25d;
        /// <summary>
        /// Upper bound used as a measure size instead of infinity.
        /// </summary>
        internal const double MeasureLimit = 30000;
        /// <summary>
        /// Interval used for checking queued property changes; kept as one constant so the checker
        /// timer can be tuned in one place.
        /// </summary>
        private const int PropertyChangedUpdateInterval = 25000;
        private const string ItemsScrollViewerPartName = "PART_ItemsScrollViewer";
        internal const string GridLinesVisibilityPropertyName = "GridLinesVisibility";
        internal const string VerticalGridLinesBrushPropertyName = "VerticalGridLinesBrush";
        internal const string HorizontalGridLinesBrushPropertyName = "HorizontalGridLinesBrush";
        /// <summary>
        /// Default cap on how many distinct values are loaded for a column.
        /// </summary>
        internal const int DefaultDistinctValueCount = 1000;
        internal const string RowDetailsTemplatePropertyName = "RowDetailsTemplate";
        internal const string RowDetailsVisibilityModePropertyName = "RowDetailsVisibilityMode";
        internal const string AreRowDetailsFrozenPropertyName = "AreRowDetailsFrozen";
        internal const string RowDetailsStylePropertyName = "RowDetailsStyle";
        internal const string RowDetailsStyleSelectorPropertyName = "RowDetailsStyleSelector";
        internal const string SelectionUnitPropertyName = "SelectionUnit";

        private List<ICommand> pendingCommands;
        private ObservableCollection<IControlPanelItem> controlPanelItems;

        public static readonly DependencyProperty GroupHeaderTemplateProperty;
        public static readonly DependencyProperty RowHeightProperty;
        public static readonly DependencyProperty RowIndicatorVisibilityProperty;
        public static readonly DependencyProperty FrozenColumnsSplitterVisibilityProperty;
        public static readonly DependencyProperty ShowInsertRowProperty;
        public static readonly DependencyProperty NewRowPositionProperty;
        public static readonly RoutedEvent DeletingEvent;
        public static readonly RoutedEvent DeletedEvent;
        public static readonly DependencyProperty CanUserResizeRowsProperty;
        public static readonly DependencyProperty CurrentColumnProperty;

        private EventHandler<GridViewAddingNewEventArgs> AddingNewDataItem;

        public static readonly DependencyProperty ValidatesOnDataErrorsProperty;

        private EventHandler<RowLoadedEventArgs> RowLoaded;
        private EventHandler<RowUnloadedEventArgs> RowUnloaded;

        public static readonly RoutedEvent CellUnloadedEvent;
        public static readonly RoutedEvent CellLoadedEvent;

        private static object newItemPlaceholder;

        public static readonly DependencyProperty AutoGenerateColumnsProperty;
        public static readonly DependencyProperty ActionOnLostFocusProperty;
        public static readonly DependencyProperty IsReadOnlyProperty;

        private Binding isReadOnlyBinding;
        private bool childTablesCollectionChangedAttached;
        private double nonColumnElementsWidth;
        private double expanderIndent;

        public static readonly DependencyProperty CanUserFreezeColumnsProperty;
        public static readonly DependencyProperty EditTriggersProperty;
        public static readonly DependencyProperty GroupCountProperty;
        public static readonly DependencyProperty CanUserSortColumnsProperty;
        public static readonly DependencyProperty ShowGroupFootersProperty;
        public static readonly DependencyProperty CanUserReorderColumnsProperty;
        public static readonly DependencyProperty CanUserInsertRowsProperty;
        public static readonly DependencyProperty CanUserSortGroupsProperty;
        public static readonly DependencyProperty DataLoadModeProperty;
        private static readonly DependencyProperty LanguagePropertyRelayProperty;
        public static readonly DependencyProperty IsLocalizationLanguageRespectedProperty;
        public static readonly DependencyProperty HierarchyChildTemplateProperty;
        public static readonly DependencyProperty HeaderRowStyleProperty;
        public static readonly DependencyProperty FooterRowStyleProperty;
        public static readonly DependencyProperty GroupFooterRowStyleProperty;
        public static readonly DependencyProperty GroupFooterRowStyleSelectorProperty;
        public static readonly DependencyProperty RowStyleProperty;
        public static readonly DependencyProperty RowStyleSelectorProperty;
        public static readonly DependencyProperty AlternateRowStyleSelectorProperty;
        public static readonly DependencyProperty NewRowStyleProperty;
        public static readonly DependencyProperty GroupPanelStyleProperty;
        public static readonly DependencyProperty HierarchyExpandButtonStyleProperty;
        public static readonly DependencyProperty HierarchyExpandButtonStyleSelectorProperty;
        public static readonly DependencyProperty GroupPanelItemStyleProperty;
        public static readonly DependencyProperty ScrollPositionIndicatorTemplateProperty;
        public static readonly DependencyProperty AlternateRowStyleProperty;
        public static readonly DependencyProperty AlternateRowBackgroundProperty;
        public static readonly DependencyProperty GroupRowStyleProperty;
        public static readonly DependencyProperty GroupRowStyleSelectorProperty;

        private EventHandler<GridViewDataLoadingEventArgs> DataLoading;
        private EventHandler<EventArgs> DataLoaded;
        private EventHandler<RowResizingEventArgs> RowResizing;
        private EventHandler<RowResizedEventArgs> RowResized;
        private EventHandler<GridViewElementExportingEventArgs> ElementExporting;
        private EventHandler<GridViewElementExportedEventArgs> ElementExported;
        private EventHandler<ExcelMLStylesEventArgs> InitializingExcelMLStyles;

        public static readonly RoutedEvent BeginningEditEvent;
        public static readonly RoutedEvent CurrentCellChangedEvent;
        public static readonly RoutedEvent RowValidatedEvent;
        public static readonly RoutedEvent CellValidatedEvent;
        public static readonly RoutedEvent CellValidatingEvent;
        public static readonly RoutedEvent RowValidatingEvent;
        public static readonly RoutedEvent CellEditEndedEvent;
        public static readonly RoutedEvent RowEditEndedEvent;
        public static readonly RoutedEvent RowActivatedEvent;
        public static readonly RoutedEvent RowIsExpandedChangedEvent;
        public static readonly RoutedEvent RowIsExpandedChangingEvent;
        public static readonly RoutedEvent GroupRowIsExpandedChangedEvent;
        public static readonly RoutedEvent GroupRowIsExpandedChangingEvent;

        private ScrollPositionIndicator scrollIndicator;

        public static readonly DependencyProperty IsBusyProperty;
        public static readonly DependencyProperty HierarchyChildTemplateSelectorProperty;
        public static readonly DependencyProperty AutoExpandGroupsProperty;
        public static readonly DependencyProperty CanUserDeleteRowsProperty;
        public static readonly DependencyProperty ColumnBackgroundProperty;

        #region SelectionBehavior

        private bool shouldBind;

        /// <summary>
        /// Weak so a pending new data source is not kept alive by the grid.
        /// </summary>
        private WeakReference newDataSource;
        #endregion

        #region Events

        /// <summary>
        /// Occurs when auto generating a new column to allow you to customize the column settings.
        /// </summary>
        private EventHandler<GridViewAutoGeneratingColumnEventArgs> AutoGeneratingColumn;
        
        private IKeyboardCommandProvider keyboardCommandProvider;
        #endregion

        private List<Control> focusableControls;
        private bool focusIsInRowDetail;

        #region BaseGridView
        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.ColumnReordering"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ColumnReorderingEvent = EventManager.RegisterRoutedEvent(
           "ColumnReordering",
           RoutingStrategy.Bubble,
           typeof(EventHandler<GridViewColumnEventArgs>),
           typeof(GridViewDataControl));

        private EventHandler<GridViewColumnEventArgs> ColumnReordering;

        /// <summary>
        /// Set while a new item is being inserted, so that work is not started twice.
        /// </summary>
        private bool insertNewItemIsInProgress = false;
        /// <summary>
        /// Records whether the last insertion of a new item succeeded.
        /// </summary>
        private bool dataAddedSuccessfully = false;

        #endregion

        #region AutoFit

        /// <summary>
        /// Gets or sets the ScrollViwer responsible for the horizontal scrolling in the DataControl.
        /// </summary>
        private GridViewScrollViewer internalScrollHost;

        private System.Windows.Controls.ScrollContentPresenter internalScrollContentPresenter;

        /// <summary>
        /// Identifies the HorizontalScrollOffset dependency property.
        /// </summary>
        internal static readonly DependencyProperty HorizontalScrollOffsetProperty = DependencyProperty.Register("HorizontalScrollOffset", typeof(double), typeof(GridViewDataControl), new PropertyMetadata(0d));

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.ColumnWidthChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ColumnWidthChangedEvent = EventManager.RegisterRoutedEvent(
           "ColumnWidthChanged",
           RoutingStrategy.Bubble,
           typeof(EventHandler<GridViewColumnEventArgs>),
           typeof(GridViewDataControl));
        public static readonly RoutedEvent ColumnWidthChangingEvent = EventManager.RegisterRoutedEvent("ColumnWidthChanging",
          RoutingStrategy.Bubble,
          typeof(EventHandler<GridViewColumnEventArgs>),
          typeof(GridViewDataControl));

        private EventHandler<GridViewColumnEventArgs> ColumnWidthChanged;

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.CanUserResizeColumns"/> dependency property.
        /// Gets or sets a value that indicates whether grid view columns can be resized by the user with the mouse. In other words, defines whether the complete grid view supports user-specified resizing. Set the property to false to disable column resizing by users. The default is true.
        /// </summary>
        /// <returns>true if grid view columns can be resized by the user with the mouse; otherwise, false. The default is true.</returns>
        public static readonly DependencyProperty CanUserResizeColumnsProperty = DependencyProperty.Register(
           "CanUserResizeColumns",
           typeof(bool),
           typeof(GridViewDataControl),
           new PropertyMetadata(true, GridViewDataControl.OnCanUserResizeColumnsChanged));

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.ColumnWidth"/> dependency property.
        /// Gets or sets the initial width of columns in all grid view columns, as measured in device-independent pixels (1/96th of an inch per pixel).
        /// </summary>
        /// <returns>The initial width of each column. The default is <see cref="F:System.Double.NaN"/>, meaning the Auto method of sizing columns.</returns>
        public static readonly DependencyProperty ColumnWidthProperty = DependencyProperty.Register("ColumnWidth", typeof(GridViewLength), typeof(GridViewDataControl), new PropertyMetadata(GridViewLength.Auto, GridViewDataControl.OnColumnWidthChanged));
        /// <summary>
        /// Identifies the MinColumnWidthProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty MinColumnWidthProperty = DependencyProperty.Register("MinColumnWidth", typeof(double), typeof(GridViewDataControl), null);
        /// <summary>
        /// Identifies the MaxColumnWidthProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxColumnWidthProperty = DependencyProperty.Register("MaxColumnWidth", typeof(double), typeof(GridViewDataControl), null);

        public static readonly DependencyProperty EnableLostFocusSelectedStateProperty;
        public static readonly DependencyProperty EnableRowVirtualizationProperty;
        public static readonly DependencyProperty EnableColumnVirtualizationProperty;
        #endregion

        #region ScrollViewer BoundElements

        /// <summary>
        /// Read-only: only this class can set the offset through the key; outside code may only
        /// read or bind to it.
        /// </summary>
        private static readonly DependencyPropertyKey CellsPanelHorizontalOffsetPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "CellsPanelHorizontalOffset",
                typeof(double),
                typeof(GridViewDataControl),
                new PropertyMetadata(0.0, GridViewDataControl.OnCellsPanelHorizontalOffsetChanged));

        /// <summary>
        /// Public identifier of the read-only offset; SetValue must go through the private key.
        /// </summary>
        public static readonly DependencyProperty CellsPanelHorizontalOffsetProperty = CellsPanelHorizontalOffsetPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.FrozenColumnCount"/> dependency property. 
        /// Gets or sets the number of columns in grid view that will be frozen initially.
        /// </summary>
        /// <returns>A value of type int. The default is 0.</returns>
        public static readonly DependencyProperty FrozenColumnCountProperty = DependencyProperty.Register("FrozenColumnCount", typeof(int), typeof(GridViewDataControl), new PropertyMetadata(0, OnFrozenColumnCountChanged));

        /// <summary>
        /// Private key for the read-only horizontal offset of the non-frozen columns viewport.
        /// </summary>
        private static readonly DependencyPropertyKey NonFrozenColumnsViewportHorizontalOffsetPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "NonFrozenColumnsViewportHorizontalOffset",
                typeof(double),
                typeof(GridViewDataControl),
                new PropertyMetadata(0.0, GridViewDataControl.OnNonFrozenColumnsViewportHorizontalOffsetChanged));

        /// <summary>
        /// Public identifier of the read-only non-frozen offset; writes must use the private key.
        /// </summary>
        public static readonly DependencyProperty NonFrozenColumnsViewportHorizontalOffsetProperty = NonFrozenColumnsViewportHorizontalOffsetPropertyKey.DependencyProperty;

        internal static readonly DependencyProperty CellsPanelActualWidthProperty = DependencyProperty.Register("CellsPanelActualWidth", typeof(double), typeof(GridViewDataControl), null);

        internal static readonly DependencyProperty CellStyleProperty = DependencyProperty.Register(
            "CellStyle",
            typeof(System.Windows.Style),
            typeof(GridViewDataControl),
            null);

        internal static readonly DependencyProperty ColumnHeaderStyleProperty =
            DependencyProperty.Register(
                "ColumnHeaderStyle",
                typeof(System.Windows.Style),
                typeof(GridViewDataControl),
                null);

        internal static readonly DependencyProperty RowHeaderStyleProperty =
            DependencyProperty.Register(
                "RowHeaderStyle",
                typeof(System.Windows.Style),
                typeof(GridViewDataControl),
                null);

        internal static readonly DependencyProperty RowHeaderTemplateProperty =
            DependencyProperty.Register(
                "RowHeaderTemplate",
                typeof(DataTemplate),
                typeof(GridViewDataControl),
                null);

        internal static readonly DependencyProperty RowHeaderTemplateSelectorProperty =
            DependencyProperty.Register(
                "RowHeaderTemplateSelector",
                typeof(DataTemplateSelector),
                typeof(GridViewDataControl),
                null);

        /// <summary>
        /// Viewport width at the start of a change, compared with the final width to decide whether
        /// to notify.
        /// </summary>
        private double originalViewportWidth;
        private double finalViewportWidth;
        /// <summary>
        /// Set while a viewport width change notification is still pending, so it is raised only
        /// once.
        /// </summary>
        private bool viewportWidthChangeNotificationPending;

        #endregion
                
        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.ShowColumnHeaders"/> dependency property.
        /// Gets or sets a value indicating whether the column headers area is visible.
        /// </summary>
        /// <returns>True if the column headers area is visible; otherwise, false. The default is true.</returns>
        public static readonly DependencyProperty ShowColumnHeadersProperty = DependencyProperty.Register("ShowColumnHeaders", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.ShowColumnFooters"/> dependency property.
        /// Gets or sets a value indicating whether the column footers area is visible.
        /// </summary>
        /// <returns>True if the column footers area is visible; otherwise, false. The default is false.</returns>
        public static readonly DependencyProperty ShowColumnFootersProperty = DependencyProperty.Register("ShowColumnFooters", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.ScrollMode"/> dependency property.
        /// Gets or sets the scroll mode used by the GridView.
        /// </summary>
        /// <returns>A <see cref="T:Telerik.Windows.Controls.GridView.GridViewScrollMode"/> value specifying how the GridView will be scrolled. Default value is <c>GridViewScrollMode.Deferred.</c></returns>
        public static readonly DependencyProperty ScrollModeProperty = DependencyProperty.Register(
           "ScrollMode",
           typeof(GridViewScrollMode),
           typeof(GridViewDataControl),
           new PropertyMetadata(GridViewScrollMode.Deferred, GridViewDataControl.OnScrollModeChanged));

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.IsScrolling"/> dependency property. 
        /// Gets a value that indicates whether the GridView is scrolling.
        /// </summary>
        /// <returns>True if the GridView is scrolling; otherwise, false.</returns>
        public static readonly DependencyProperty IsScrollingProperty = DependencyProperty.Register(
           "IsScrolling",
           typeof(bool),
           typeof(GridViewDataControl),
           new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridViewDataControl.ShowGroupPanel"/> dependency property.
        /// Gets or sets the visibility of the grouping panel.
        /// </summary>
        /// <returns>True if the group panel is visible; otherwise, false. The default is true.</returns>
        public static readonly DependencyProperty ShowGroupPanelProperty = DependencyProperty.Register(
           "ShowGroupPanel",
           typeof(bool),
           typeof(GridViewDataControl),
           new PropertyMetadata(true, GridViewDataControl.OnShowGroupPanelChanged));

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridViewDataControl.VisibleRowsHeight"/> dependency property.
        /// Gets or sets the number of rows which should be visible in the grid view. This value is used when the height of the grid view is not manually specified.
        /// </summary>
        public static readonly DependencyProperty VisibleRowsHeightProperty = DependencyProperty.Register("VisibleRowsHeight", typeof(double), typeof(GridViewDataControl), new PropertyMetadata(DefaultValues.Height));

        /// <summary>
        /// Identifies the GroupPanelBackground dependency property
        /// </summary>
        /// <value>The property that corresponds to the GroupPanelBackground</value>
        public static readonly DependencyProperty GroupPanelBackgroundProperty = DependencyProperty.Register(
            "GroupPanelBackground",
            typeof(Brush),
            typeof(GridViewDataControl),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the GroupPanelForeground dependency property
        /// </summary>
        /// <value>The property that corresponds to the GroupPanelForeground</value>
        public static readonly DependencyProperty GroupPanelForegroundProperty = DependencyProperty.Register(
            "GroupPanelForeground",
            typeof(Brush),
            typeof(GridViewDataControl),
            new PropertyMetadata());

        #region Events

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.DataError"/> routed event.
        /// Occurs when an unhandled exception is throwing due to data entry by the user in a GridView.
        /// </summary>
        public static readonly RoutedEvent DataErrorEvent = EventManager.RegisterRoutedEvent("DataError", RoutingStrategy.Bubble, typeof(EventHandler<GridViewDataErrorEventArgs>), typeof(GridViewDataControl));

        /// <summary>
        /// Identifies a key iteraction with a selection.
        /// </summary>
        public static readonly RoutedEvent SelectionKeyEvent = EventManager.RegisterRoutedEvent("SelectionKey", RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventArgs>), typeof(GridViewDataControl));
        #endregion

        /// <summary>
        /// Reflects the parent element when the grid is inside a HierarchyChildTemplate. Usually this is a DataTemplate of another grid.
        /// </summary>
        public static readonly DependencyProperty ParentRowProperty = DependencyProperty.Register(
            "ParentRow",
            typeof(GridViewRowItem),
            typeof(GridViewDataControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.HasHierarchy"/> dependency property.
        /// Gets whether the GridView has hierarchy items.
        /// </summary>
        private static readonly DependencyPropertyKey HasHierarchyPropertyKey = DependencyProperty.RegisterReadOnly(
            "HasHierarchy",
            typeof(bool),
            typeof(GridViewDataControl),
            new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.HasHierarchy"/> dependency property.
        /// Gets whether the GridView has hierarchy items.
        /// </summary>
        public static readonly DependencyProperty HasHierarchyProperty = HasHierarchyPropertyKey.DependencyProperty;

        private FrameworkElement frozenColumnsPreview;
        private DragDropController dragDropController;
        /// <summary>
        /// One weak subscription per item raising PropertyChanged, keyed by the item, so the grid
        /// does not keep items alive.
        /// </summary>
        private Dictionary<object, WeakEventToken<PropertyChangedEventArgs>> inpcSubscriptions = new Dictionary<object, WeakEventToken<PropertyChangedEventArgs>>();
        /// <summary>
        /// Property changes collected per item so they can be processed together rather than one at
        /// a time.
        /// </summary>
        private Dictionary<object, List<PropertyChangedInfo>> objectsPropertiesChanged = new Dictionary<object, List<PropertyChangedInfo>>();
        /// <summary>
        /// Weak subscriptions to DataErrorsChanged, keyed by the item, kept apart from the
        /// PropertyChanged ones.
        /// </summary>
        private Dictionary<object, WeakEventToken<DataErrorsChangedEventArgs>> indeiSubscriptions = new Dictionary<object, WeakEventToken<DataErrorsChangedEventArgs>>();
        private IDictionary<object, IEnumerable<IDisposable>> propertyDescriptorValueChangedSubscriptions;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.ReorderColumnsMode"/> dependency property.
        /// </summary>
        /// <value>The reorder columns mode.</value>
        public static readonly DependencyProperty ReorderColumnsModeProperty =
            DependencyProperty.Register(
                "ReorderColumnsMode",
                typeof(ReorderColumnsMode),
                typeof(GridViewDataControl),
                new PropertyMetadata(ReorderColumnsMode.ShowPreview));

        #region GridLines

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.GridLinesVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GridLinesVisibilityProperty = DependencyProperty.Register(
           "GridLinesVisibility",
           typeof(GridLinesVisibility),
           typeof(GridViewDataControl),
           new PropertyMetadata(GridLinesVisibility.Both));

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.VerticalGridLinesBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalGridLinesBrushProperty = DependencyProperty.Register(
           "VerticalGridLinesBrush",
           typeof(Brush),
           typeof(GridViewDataControl),
           null);

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.HorizontalGridLinesBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalGridLinesBrushProperty = DependencyProperty.Register(
           "HorizontalGridLinesBrush",
           typeof(Brush),
           typeof(GridViewDataControl),
           null);

        #endregion
        #region Localization

        private CultureInfo cultureInfo;

        /// <summary>
        /// Timer that checks queued property changes.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer propertyChangedCheckerTimer;
        private bool isInitialized;
        private EventHandler<EditorCreatedEventArgs> EditorCreated;

        #endregion
		#region Filtering

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.IsFilteringAllowed"/> dependency property.
        /// </summary>
        /// <value>A dependency property identifier.</value>
        public static readonly DependencyProperty IsFilteringAllowedProperty = DependencyProperty.Register("IsFilteringAllowed", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true, GridViewDataControl.OnIsFilteringAllowedChanged));

		/// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.FilteringMode"/> dependency property.
        /// </summary>
        /// <value>A dependency property identifier.</value>
        public static readonly DependencyProperty FilteringModeProperty =
                DependencyProperty.Register("FilteringMode", typeof(GridViewFilteringMode), typeof(GridViewDataControl), new PropertyMetadata(GridViewFilteringMode.Popup, GridViewDataControl.OnFilteringModeChanged));

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.Filtering"/> routed event.
        /// </summary>
        public static readonly RoutedEvent FilteringEvent = EventManager.RegisterRoutedEvent("Filtering", RoutingStrategy.Bubble, typeof(EventHandler<GridViewFilteringEventArgs>), typeof(GridViewDataControl));

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.Filtered"/> routed event.
        /// </summary>
        public static readonly RoutedEvent FilteredEvent = EventManager.RegisterRoutedEvent("Filtered", RoutingStrategy.Bubble, typeof(EventHandler<GridViewFilteredEventArgs>), typeof(GridViewDataControl));

        /// <summary>
        /// Occurs when the filter operators for the FilterOperatorsUI are about to be loaded. 
        /// </summary>
        private EventHandler<FilterOperatorsLoadingEventArgs> FilterOperatorsLoading;

        /// <summary>
        /// Occurs when a the distinct values for the ExcelLikeFilteringUI are about to be loaded. 
        /// </summary>
        private EventHandler<GridViewDistinctValuesLoadingEventArgs> DistinctValuesLoading;

		#endregion
        
        #region GroupPanel

        private LayoutStrategyBase layoutStrategy;
        
        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.Grouping"/> routed event.
        /// </summary>
        public static readonly RoutedEvent GroupingEvent = EventManager.RegisterRoutedEvent(
           "Grouping",
           RoutingStrategy.Bubble,
           typeof(EventHandler<GroupingEventArgs>),
           typeof(GridViewDataControl));
        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.Grouped"/> routed event.
        /// </summary>
        public static readonly RoutedEvent GroupedEvent = EventManager.RegisterRoutedEvent(
           "Grouped",
           RoutingStrategy.Bubble,
           typeof(EventHandler<RoutedEventArgs>),
           typeof(GridViewDataControl));
        private GridViewGroupPanel groupPanel;
        /// <summary>
        /// Column original state for some hierarchy feautures
        /// </summary>
        private Dictionary<GridViewColumn, bool> columnOriginalIsVisibleState = new Dictionary<GridViewColumn, bool>();
        #endregion

        #region RowDetails

	    /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.RowDetailsTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RowDetailsTemplateSelectorProperty = DependencyProperty.Register("RowDetailsTemplateSelector", typeof(DataTemplateSelector), typeof(GridViewDataControl), new PropertyMetadata(null, OnRowDetailsTemplateModeChanged));

	    /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.RowDetailsTemplate"/> dependency property.
        /// </summary>
        /// <returns>The object which holds the row details template defintion for all rows in the GridView. The default is null.</returns>
        public static readonly DependencyProperty RowDetailsTemplateProperty = DependencyProperty.Register("RowDetailsTemplate", typeof(DataTemplate), typeof(GridViewDataControl), new PropertyMetadata(OnRowDetailsTemplateModeChanged));

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.RowDetailsVisibilityMode"/> dependency property.
        /// </summary>
        /// <returns>A value of enumeration type <c>DetailsVisibilityMode</c>. The default is <c>DetailsVisibilityMode.Collapsed.</c></returns>        
        public static readonly DependencyProperty RowDetailsVisibilityModeProperty = DependencyProperty.Register("RowDetailsVisibilityMode", typeof(DetailsVisibilityMode), typeof(GridViewDataControl), new PropertyMetadata(OnRowDetailsTemplateModeChanged));

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.AreRowDetailsFrozen"/> dependency property.
        /// </summary>
        /// <returns>True if the row details container should be frozen. The default is false.</returns>
        public static readonly DependencyProperty AreRowDetailsFrozenProperty = DependencyProperty.Register("AreRowDetailsFrozen", typeof(bool), typeof(GridViewDataControl), null);

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.RowDetailsStyle"/> dependency property.
        /// </summary>
        /// <returns>A <see cref="T:System.Windows.Style"/> that defines the container for the row details templates. The default is null.</returns>
        public static readonly DependencyProperty RowDetailsStyleProperty =
            DependencyProperty.Register(
                "RowDetailsStyle",
                typeof(Style),
                typeof(GridViewDataControl),
                new PropertyMetadata(OnRowDetailsTemplateModeChanged));
 
        /// <summary>
        /// Identifies the<see cref="P:Telerik.Windows.Controls.GridView.GridView.RowDetailsStyleSelector"/> dependency property.
        /// </summary>                  
        public static readonly DependencyProperty RowDetailsStyleSelectorProperty =
            DependencyProperty.Register(
                "RowDetailsStyleSelector",
                typeof(StyleSelector),
                typeof(GridViewDataControl),
                new PropertyMetadata(null, OnRowDetailsTemplateModeChanged));		

        /// <summary>
        /// Readonly: the row details provider is fixed for the life of the control.
        /// </summary>
        private readonly DetailsProvider rowDetailsProvider;

        /// <summary>
        /// Occurs when a row details need to be initialized.
        /// </summary>
        private EventHandler<GridViewRowDetailsEventArgs> RowDetailsNeeded;

        /// <summary>
        /// Occurs when a row details is unloaded.
        /// </summary>
        private EventHandler<GridViewRowDetailsEventArgs> RowDetailsUnloaded;

        /// <summary>
        /// Occurs when row details are about to change its visibitlity.
        /// </summary>
        private EventHandler<RowDetailsVisibilityChangingEventArgs> RowDetailsVisibilityChanging;

        /// <summary>
        /// Occurs after row details visibility is changed.
        /// </summary>
        private EventHandler<GridViewRowDetailsEventArgs> RowDetailsVisibilityChanged;

        #endregion

        #region SelectionBehaviour
        /// <summary>
        /// When set, selection is applied on mouse up instead of mouse down.
        /// </summary>
        private bool handleSelectionOnMouseUp;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.DragElementAction"/> dependency property.
        /// </summary>
        /// <value>The drag element action.</value>
        public static readonly DependencyProperty DragElementActionProperty = DependencyProperty.Register("DragElementAction", typeof(DragElementAction), typeof(GridViewDataControl), new PropertyMetadata(DragElementAction.ClickMouseDown, GridViewDataControl.OnDragElementActionChanged));
        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.SelectionMode"/> dependency property.
        /// </summary>
        /// <returns>The SelectionMode. A value of type <see cref="T:System.Windows.Controls.SelectionMode"/>. The default is <see cref="F:Telerik.Windows.Controls.SelectionMode.Extended"/></returns>
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(Telerik.Windows.Controls.GridView.SelectionMode), typeof(GridViewDataControl), new PropertyMetadata(Telerik.Windows.Controls.GridView.SelectionMode.Extended, GridViewDataControl.OnSelectionModePropertyChanged));
        /// <summary>
        /// Occurs when the selected cells changed.
        /// </summary>
        private EventHandler<GridViewSelectedCellsChangedEventArgs> SelectedCellsChanged;
        /// <summary>
        /// Occurs when the selected cells changing.
        /// </summary>
        private EventHandler<GridViewSelectedCellsChangingEventArgs> SelectedCellsChanging;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.SelectionUnit"/> dependency property.
        /// </summary>
        /// <value>The selection unit.</value>
        public static readonly DependencyProperty SelectionUnitProperty = DependencyProperty.Register("SelectionUnit", typeof(Telerik.Windows.Controls.GridView.GridViewSelectionUnit), typeof(GridViewDataControl), new PropertyMetadata(GridViewSelectionUnit.FullRow, GridViewDataControl.OnSelectionUnitChanged));

        /// <summary>
        /// Holds the selected indices used by the selection logic.
        /// </summary>
        private Telerik.Windows.Controls.GridView.Selection.SelectedIndicesHolder selectedIndicesHolder;
        #endregion

        #region Sorting	

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.Sorted"/> routed event.
        /// </summary>
        public static readonly RoutedEvent SortedEvent = EventManager.RegisterRoutedEvent(
           "Sorted",
           RoutingStrategy.Bubble,
           typeof(EventHandler<RoutedEventArgs>),
           typeof(GridViewDataControl));

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.Sorting"/> routed event.
        /// </summary>
        public static readonly RoutedEvent SortingEvent = EventManager.RegisterRoutedEvent(
           "Sorting",
           RoutingStrategy.Bubble,
           typeof(EventHandler<GridViewSortingEventArgs>),
           typeof(GridViewDataControl));

        private bool showColumnSortIndexes;
        #endregion

        #region Validation

        /// <summary>
        /// The row currently in edit mode; null when no row is being edited.
        /// </summary>
        private GridViewRow rowInEditMode;

        /// <summary>
        /// Starts as true so a grid that has never validated counts as valid.
        /// </summary>
        private bool contentIsValid = true;

        #endregion

        #region Editing

        private bool containsFocus;

        /// <summary>
        /// Occurs when a cell is preparing for edit. It allows customization of <see cref="P:Telerik.Windows.Controls.GridViewPreparingCellForEditEventArgs.EditingElement"/>.
        /// </summary>
        private EventHandler<GridViewPreparingCellForEditEventArgs> PreparingCellForEdit;

        /// <summary>
        /// Occurs when a row is preparing for edit. It allows customization of <see cref="P:Telerik.Windows.Controls.GridViewPreparingCellForEditEventArgs.EditingElement"/>.
        /// </summary>
        private EventHandler<GridViewPreparingCellForEditEventArgs> PreparingRowForEdit;
        
        /// <summary>
        /// Holds the event args that were used to initiate the editing.
        /// </summary>
        private RoutedEventArgs editingEventArgs;

        /// <summary>
        /// Holds the data before the edit started.
        /// </summary>
        private Dictionary<string, object> currentlyEditedRowOldValues;
        #endregion
                
        /// <summary>
        /// The container of the current cell, cached alongside its cell info.
        /// </summary>
        private GridViewCell currentCellContainer;
        private GridViewCellInfo currentCellInfo;
        #endregion

	    #region Properties

        #region Export

        
        /// <summary>
        /// Rendering runs through the writer's async path; shouldDisposeString decides whether the
        /// stream is disposed when writing hits a disposed object.
        /// </summary>
        public void ExportAsync(Stream stream, GridViewExportOptions options, bool shouldDisposeString)
		{
            GridViewExportWriter writer = this.InitializeWriter(stream, options);

            try
            {
                // An ObjectDisposedException from rendering is caught here, not passed to the
                // caller; other exceptions still propagate.
                writer.RenderAsync(shouldDisposeString);
            }
            catch (ObjectDisposedException)
            {
                // Whatever the writer has buffered is flushed before the stream may be disposed.
                writer.Flush();

                // The stream is disposed only when the caller asked for it; otherwise ownership
                // stays with the caller.
                if (shouldDisposeString)
                {
                    writer.BaseStream.Dispose();
                }
            }
		}

        
        /// <summary>
        /// Synchronous export: the writer renders straight into the caller's stream, and the stream
        /// is neither flushed nor disposed here.
        /// </summary>
        public void Export(Stream stream, GridViewExportOptions options)
        {
            GridViewExportWriter writer = this.InitializeWriter(stream, options);

            writer.Render();
        }

        
        /// <summary>
        /// Builds the writer for the requested format with this grid as Source and the given
        /// options attached.
        /// </summary>
        private GridViewExportWriter InitializeWriter(Stream stream, GridViewExportOptions options)
        {
            // Null and read-only streams are rejected here, before any writer exists, so both
            // Export and ExportAsync fail early with ArgumentException.
            if (stream == null || (stream != null && !stream.CanWrite))
            {
                throw new ArgumentException("Please provide writable stream for export!");
            }

            // Options are required because the format and encoding are read from them below.
            if (options == null)
            {
                throw new ArgumentException("Please provide options for export!");
            }

            GridViewExportWriter writer = null;

            // Any format other than Html, Csv or ExcelML falls to the plain text writer, including
            // values added to ExportFormat later.
            switch (options.Format)
            {
                case ExportFormat.Html:
                    {
                        // When options give no encoding, UTF-8 is used; the same fallback applies
                        // to every format.
                        writer = new GridViewHtmlExportWriter(stream, options.Encoding ?? new UTF8Encoding())
                        {
                            Source = this,
                            Options = options
                        };
                        break;
                    }
                case ExportFormat.Csv:
                    {
                        writer = new GridViewCsvExportWriter(stream, options.Encoding ?? new UTF8Encoding())
                        {
                            Source = this,
                            Options = options
                        };
                        break;
                    }
                case ExportFormat.ExcelML:
                    {
                        writer = new GridViewExcelMLExportWriter(stream, options.Encoding ?? new UTF8Encoding())
                        {
                            Source = this,
                            Options = options
                        };
                        break;
                    }
                default:
                    {
                        writer = new GridViewPlainTextExportWriter(stream, options.Encoding ?? new UTF8Encoding())
                        {
                            Source = this,
                            Options = options
                        };
                        break;
                    }
            }

            // Never null: every branch of the switch, including default, assigns a writer.
            return writer;
        }
        #endregion
        #endregion
    }
}
