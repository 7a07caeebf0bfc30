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
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using Telerik.Windows.Controls.GridView.Helpers;
using System.Linq.Expressions;
using Telerik.Windows.Controls.GridView.Commands;
using System.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Automation.Peers;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls.GridView.Clipboard;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Markup;
using Telerik.Windows;
using Telerik.Windows.Controls.GridView.Selection;
using Telerik.Windows.Input.Touch;
using Telerik.Windows.Controls;
using Telerik.Windows.Data.Selection;
using System.Reflection;
using System.Diagnostics;
using System.Data;
using Telerik.Windows.Controls.GridView.Scrolling;
using System.Threading;
using Telerik.Windows.Controls.GridView.ExportHelpers;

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


        public static readonly DependencyProperty ValidatesOnDataErrorsProperty;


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
        public static readonly RoutedEvent ColumnReorderingEvent;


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
        internal static readonly DependencyProperty HorizontalScrollOffsetProperty;

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.ColumnWidthChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ColumnWidthChangedEvent;
        public static readonly RoutedEvent ColumnWidthChangingEvent;


        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.CanUserResizeColumns"/> dependency property.
        /// Gets or sets a value that indicates whether grid view columns can be resized by the user with the mouse. In other words, defines whether the complete grid view supports user-specified resizing. Set the property to false to disable column resizing by users. The default is true.
        /// </summary>
        /// <returns>true if grid view columns can be resized by the user with the mouse; otherwise, false. The default is true.</returns>
        public static readonly DependencyProperty CanUserResizeColumnsProperty;

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.ColumnWidth"/> dependency property.
        /// Gets or sets the initial width of columns in all grid view columns, as measured in device-independent pixels (1/96th of an inch per pixel).
        /// </summary>
        /// <returns>The initial width of each column. The default is <see cref="F:System.Double.NaN"/>, meaning the Auto method of sizing columns.</returns>
        public static readonly DependencyProperty ColumnWidthProperty;
        /// <summary>
        /// Identifies the MinColumnWidthProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty MinColumnWidthProperty;
        /// <summary>
        /// Identifies the MaxColumnWidthProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxColumnWidthProperty;

        public static readonly DependencyProperty EnableLostFocusSelectedStateProperty;
        public static readonly DependencyProperty EnableRowVirtualizationProperty;
        public static readonly DependencyProperty EnableColumnVirtualizationProperty;
        #endregion

        #region ScrollViewer BoundElements

        /// <summary>
        /// Read-only: only this class can set the offset through the key; outside code may only
        /// read or bind to it.
        /// </summary>
        private static readonly DependencyPropertyKey CellsPanelHorizontalOffsetPropertyKey;

        /// <summary>
        /// Public identifier of the read-only offset; SetValue must go through the private key.
        /// </summary>
        public static readonly DependencyProperty CellsPanelHorizontalOffsetProperty;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.FrozenColumnCount"/> dependency property. 
        /// Gets or sets the number of columns in grid view that will be frozen initially.
        /// </summary>
        /// <returns>A value of type int. The default is 0.</returns>
        public static readonly DependencyProperty FrozenColumnCountProperty;

        /// <summary>
        /// Private key for the read-only horizontal offset of the non-frozen columns viewport.
        /// </summary>
        private static readonly DependencyPropertyKey NonFrozenColumnsViewportHorizontalOffsetPropertyKey;

        /// <summary>
        /// Public identifier of the read-only non-frozen offset; writes must use the private key.
        /// </summary>
        public static readonly DependencyProperty NonFrozenColumnsViewportHorizontalOffsetProperty;

        internal static readonly DependencyProperty CellsPanelActualWidthProperty;

        internal static readonly DependencyProperty CellStyleProperty;

        internal static readonly DependencyProperty ColumnHeaderStyleProperty;

        internal static readonly DependencyProperty RowHeaderStyleProperty;

        internal static readonly DependencyProperty RowHeaderTemplateProperty;

        internal static readonly DependencyProperty RowHeaderTemplateSelectorProperty;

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
        public static readonly DependencyProperty ShowColumnHeadersProperty;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.ShowColumnFooters"/> dependency property.
        /// Gets or sets a value indicating whether the column footers area is visible.
        /// </summary>
        /// <returns>True if the column footers area is visible; otherwise, false. The default is false.</returns>
        public static readonly DependencyProperty ShowColumnFootersProperty;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.ScrollMode"/> dependency property.
        /// Gets or sets the scroll mode used by the GridView.
        /// </summary>
        /// <returns>A <see cref="T:Telerik.Windows.Controls.GridView.GridViewScrollMode"/> value specifying how the GridView will be scrolled. Default value is <c>GridViewScrollMode.Deferred.</c></returns>
        public static readonly DependencyProperty ScrollModeProperty;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.IsScrolling"/> dependency property. 
        /// Gets a value that indicates whether the GridView is scrolling.
        /// </summary>
        /// <returns>True if the GridView is scrolling; otherwise, false.</returns>
        public static readonly DependencyProperty IsScrollingProperty;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridViewDataControl.ShowGroupPanel"/> dependency property.
        /// Gets or sets the visibility of the grouping panel.
        /// </summary>
        /// <returns>True if the group panel is visible; otherwise, false. The default is true.</returns>
        public static readonly DependencyProperty ShowGroupPanelProperty;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridViewDataControl.VisibleRowsHeight"/> dependency property.
        /// Gets or sets the number of rows which should be visible in the grid view. This value is used when the height of the grid view is not manually specified.
        /// </summary>
        public static readonly DependencyProperty VisibleRowsHeightProperty;

        /// <summary>
        /// Identifies the GroupPanelBackground dependency property
        /// </summary>
        /// <value>The property that corresponds to the GroupPanelBackground</value>
        public static readonly DependencyProperty GroupPanelBackgroundProperty;

        /// <summary>
        /// Identifies the GroupPanelForeground dependency property
        /// </summary>
        /// <value>The property that corresponds to the GroupPanelForeground</value>
        public static readonly DependencyProperty GroupPanelForegroundProperty;

        #region Events

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.DataError"/> routed event.
        /// Occurs when an unhandled exception is throwing due to data entry by the user in a GridView.
        /// </summary>
        public static readonly RoutedEvent DataErrorEvent;

        /// <summary>
        /// Identifies a key iteraction with a selection.
        /// </summary>
        public static readonly RoutedEvent SelectionKeyEvent;
        #endregion

        /// <summary>
        /// Reflects the parent element when the grid is inside a HierarchyChildTemplate. Usually this is a DataTemplate of another grid.
        /// </summary>
        public static readonly DependencyProperty ParentRowProperty;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.HasHierarchy"/> dependency property.
        /// Gets whether the GridView has hierarchy items.
        /// </summary>
        private static readonly DependencyPropertyKey HasHierarchyPropertyKey;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.HasHierarchy"/> dependency property.
        /// Gets whether the GridView has hierarchy items.
        /// </summary>
        public static readonly DependencyProperty HasHierarchyProperty;

        private FrameworkElement frozenColumnsPreview;
        private DragDropController dragDropController;
        /// <summary>
        /// One weak subscription per item raising PropertyChanged, keyed by the item, so the grid
        /// does not keep items alive.
        /// </summary>
        private Dictionary<object, WeakEvent.WeakEventToken<PropertyChangedEventArgs>> inpcSubscriptions = new Dictionary<object, WeakEvent.WeakEventToken<PropertyChangedEventArgs>>();
        /// <summary>
        /// Property changes collected per item so they can be processed together rather than one at
        /// a time.
        /// </summary>
        private Dictionary<object, List<PropertyChangedInfo>> objectsPropertiesChanged = new Dictionary<object, List<PropertyChangedInfo>>();
        /// <summary>
        /// Weak subscriptions to DataErrorsChanged, keyed by the item, kept apart from the
        /// PropertyChanged ones.
        /// </summary>
        private Dictionary<object, WeakEvent.WeakEventToken<DataErrorsChangedEventArgs>> indeiSubscriptions = new Dictionary<object, WeakEvent.WeakEventToken<DataErrorsChangedEventArgs>>();
        private IDictionary<object, IEnumerable<IDisposable>> propertyDescriptorValueChangedSubscriptions;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.ReorderColumnsMode"/> dependency property.
        /// </summary>
        /// <value>The reorder columns mode.</value>
        public static readonly DependencyProperty ReorderColumnsModeProperty;

        #region GridLines

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.GridLinesVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GridLinesVisibilityProperty;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.VerticalGridLinesBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalGridLinesBrushProperty;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.HorizontalGridLinesBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalGridLinesBrushProperty;

        #endregion
        #region Localization

        private CultureInfo cultureInfo;

        /// <summary>
        /// Timer that checks queued property changes.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer propertyChangedCheckerTimer;
        private bool isInitialized;
        private EventHandler<EditorCreatedEventArgs> iv;

        #endregion
		#region Filtering

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.IsFilteringAllowed"/> dependency property.
        /// </summary>
        /// <value>A dependency property identifier.</value>
        public static readonly DependencyProperty IsFilteringAllowedProperty;

		/// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.FilteringMode"/> dependency property.
        /// </summary>
        /// <value>A dependency property identifier.</value>
        public static readonly DependencyProperty FilteringModeProperty;

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.Filtering"/> routed event.
        /// </summary>
        public static readonly RoutedEvent FilteringEvent;

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.Filtered"/> routed event.
        /// </summary>
        public static readonly RoutedEvent FilteredEvent;

        /// <summary>
        /// Occurs when the filter operators for the FilterOperatorsUI are about to be loaded. 
        /// </summary>
        private EventHandler<FilterOperatorsLoadingEventArgs> iw;

        /// <summary>
        /// Occurs when a the distinct values for the ExcelLikeFilteringUI are about to be loaded. 
        /// </summary>
        private EventHandler<GridViewDistinctValuesLoadingEventArgs> ix;

		#endregion
        
        #region GroupPanel

        private LayoutStrategyBase layoutStrategy;
        
        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.Grouping"/> routed event.
        /// </summary>
        public static readonly RoutedEvent GroupingEvent;
        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.Grouped"/> routed event.
        /// </summary>
        public static readonly RoutedEvent GroupedEvent;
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
        public static readonly DependencyProperty RowDetailsTemplateSelectorProperty;

	    /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.RowDetailsTemplate"/> dependency property.
        /// </summary>
        /// <returns>The object which holds the row details template defintion for all rows in the GridView. The default is null.</returns>
        public static readonly DependencyProperty RowDetailsTemplateProperty;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.RowDetailsVisibilityMode"/> dependency property.
        /// </summary>
        /// <returns>A value of enumeration type <c>DetailsVisibilityMode</c>. The default is <c>DetailsVisibilityMode.Collapsed.</c></returns>        
        public static readonly DependencyProperty RowDetailsVisibilityModeProperty;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.AreRowDetailsFrozen"/> dependency property.
        /// </summary>
        /// <returns>True if the row details container should be frozen. The default is false.</returns>
        public static readonly DependencyProperty AreRowDetailsFrozenProperty;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.RowDetailsStyle"/> dependency property.
        /// </summary>
        /// <returns>A <see cref="T:System.Windows.Style"/> that defines the container for the row details templates. The default is null.</returns>
        public static readonly DependencyProperty RowDetailsStyleProperty;
 
        /// <summary>
        /// Identifies the<see cref="P:Telerik.Windows.Controls.GridView.GridView.RowDetailsStyleSelector"/> dependency property.
        /// </summary>                  
        public static readonly DependencyProperty RowDetailsStyleSelectorProperty;		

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
        public static readonly DependencyProperty DragElementActionProperty;
        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.SelectionMode"/> dependency property.
        /// </summary>
        /// <returns>The SelectionMode. A value of type <see cref="T:System.Windows.Controls.SelectionMode"/>. The default is <see cref="F:Telerik.Windows.Controls.SelectionMode.Extended"/></returns>
        public static readonly DependencyProperty SelectionModeProperty;
        /// <summary>
        /// Occurs when the selected cells changed.
        /// </summary>
        private EventHandler<GridViewSelectedCellsChangedEventArgs> jc;
        /// <summary>
        /// Occurs when the selected cells changing.
        /// </summary>
        private EventHandler<GridViewSelectedCellsChangingEventArgs> jd;

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.GridView.GridView.SelectionUnit"/> dependency property.
        /// </summary>
        /// <value>The selection unit.</value>
        public static readonly DependencyProperty SelectionUnitProperty;

        /// <summary>
        /// Holds the selected indices used by the selection logic.
        /// </summary>
        private Telerik.Windows.Controls.GridView.Selection.SelectedIndicesHolder selectedIndicesHolder;
        #endregion

        #region Sorting	

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.Sorted"/> routed event.
        /// </summary>
        public static readonly RoutedEvent SortedEvent;

        /// <summary>
        /// Identifies the <see cref="E:Telerik.Windows.Controls.GridView.GridView.Sorting"/> routed event.
        /// </summary>
        public static readonly RoutedEvent SortingEvent;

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
        private EventHandler<GridViewPreparingCellForEditEventArgs> je;

        /// <summary>
        /// Occurs when a row is preparing for edit. It allows customization of <see cref="P:Telerik.Windows.Controls.GridViewPreparingCellForEditEventArgs.EditingElement"/>.
        /// </summary>
        private EventHandler<GridViewPreparingCellForEditEventArgs> jf;
        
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
    

        #region Clipboard Copy/Paste methods

        private void PerformPaste(string text)
        {
            if (this.RaisePastingEvent())
            {
                return;
            }

            // The cast assumes SelectedCells is a CellInfoCollection; UpperLeftCellLocation and
            // CellAtLocation are only reachable through that type.
            var selectedCells = this.SelectedCells as Selection.CellInfoCollection;

            // Every paste path except the single-value fill starts from the upper-left selected
            // cell, whatever order the cells were selected in.
            Telerik.Windows.Controls.GridView.Selection.CellLocation gridCellLocation = selectedCells.UpperLeftCellLocation;

            // Cached here so that writes made later in this paste can read whether the item type
            // implements INotifyPropertyChanged.
            this.DataItemsImplementPropertyChanged = this.Items.ElementType.IsCompatibleWith(typeof(INotifyPropertyChanged));

            List<List<string>> tabSeparatedValues = ClipboardHelper.ParseStringToTabSeparatedValues(text);
            // A null or empty parse result falls through to the else branch, which writes the raw
            // text into the single upper-left cell.
            if (tabSeparatedValues != null && tabSeparatedValues.Count > 0)
            {
                // Fill mode applies only when one value was copied (one row, one column) and more
                // than one cell is selected; that value then goes into every selected cell. With a
                // 2x2 selection and clipboard text "5", all four cells receive "5".
                if (this.ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.AllSelectedCells)
                    && selectedCells.Count > 1
                    && tabSeparatedValues.Count == 1
                    && tabSeparatedValues[0].Count == 1)
                {
                    foreach (var selectedCell in selectedCells)
                    {
                        selectedCell.SetPastedValue(tabSeparatedValues[0][0]);
                    }
                }
                else
                {
                    // The parsed rows are replaced by the result of GetAddableItems before the
                    // right boundary is computed, so the boundary is based on the rows that will
                    // actually be pasted.
                    tabSeparatedValues = this.GetAddableItems(gridCellLocation, tabSeparatedValues);
                    // maxRight bounds the columns that each pasted row may write into, starting
                    // from the upper-left cell.
                    int maxRight = this.GetRightBoundaryForPasteOperation(gridCellLocation, tabSeparatedValues);
                    // The paste modes are checked in a fixed order: AllSelectedRows wins over
                    // InsertNewRows, and the plain positional paste is used only when neither flag
                    // is set.
                    if (this.ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.AllSelectedRows))
                    {
                        this.InsertFromClipboardValuesCollectionToAllSelectedCells(tabSeparatedValues, gridCellLocation, maxRight);
                    }
                    else if (this.ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.InsertNewRows))
                    {
                        var insertedItems = this.InsertNewRowsFromClipboardValuesCollection(tabSeparatedValues, maxRight);
                        // The selection is replaced by the inserted cells, so after the paste only
                        // the new rows' cells are selected.
                        selectedCells.Clear();
                        selectedCells.AddRange(insertedItems);
                    }
                    else
                    {
                        this.InsertFromClipboardValuesCollection(tabSeparatedValues, gridCellLocation, maxRight);
                    }
                }
            }
            else
            {
                // This fallback assumes a cell exists at the upper-left location; the raw text is
                // written there unparsed.
                GridViewCellInfo cell = selectedCells.CellAtLocation(gridCellLocation);
                cell.SetPastedValue(text);
            }

            // Pasted is raised on every path that was not cancelled, including the single-value
            // fill and the raw-text fallback.
            this.RaisePastedEvent();
        }

        /// <summary>
        /// Returns true when a Copying handler cancelled the copy.
        /// </summary>
        private bool RaiseCopyingEvent()
        {
            GridViewClipboardEventArgs eventArgs = new GridViewClipboardEventArgs();
            eventArgs.RoutedEvent = CopyingEvent;
            this.RaiseEvent(eventArgs);
            return eventArgs.Cancel;
        }

        private void RaiseCopiedEvent()
        {
            var eventArgs = new Windows.RadRoutedEventArgs(CopiedEvent);
            this.RaiseEvent(eventArgs);
        }

        /// <summary>
        /// Returns true when a Pasting handler cancelled the paste; PerformPaste then stops before
        /// changing any cell.
        /// </summary>
        private bool RaisePastingEvent()
        {
            GridViewClipboardEventArgs eventArgs = new GridViewClipboardEventArgs();
            eventArgs.RoutedEvent = PastingEvent;
            this.RaiseEvent(eventArgs);
            return eventArgs.Cancel;
        }
        private void RaisePastedEvent()
        {
            var eventArgs = new Windows.RadRoutedEventArgs(PastedEvent);
            this.RaiseEvent(eventArgs);
        }

        internal bool DataItemsImplementPropertyChanged { get; private set; }

        #endregion Clipboard Copy/Paste methods

        private bool CanCopyToClipboard
        {
            get
            {
                // Copy needs at least one selected cell, a copy mode without the None flag, and an
                // enabled clipboard provider.
                bool canCopy = this.SelectedCells.Count > 0 && !this.ClipboardCopyMode.HasFlag(GridViewClipboardCopyMode.None);
                canCopy = canCopy && this.ClipboardProvider.GetIsEnabled();
                return canCopy;
            }
        }

        private bool CanPasteFromClipboard
        {
            get
            {
                bool canPaste;
                // A read-only grid, or a paste mode with the None flag, blocks paste even when the
                // clipboard provider is enabled.
                if (this.IsReadOnly || this.ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.None))
                {
                    canPaste = false;
                }
                else
                {
                    canPaste = true;
                }

                canPaste = canPaste && this.ClipboardProvider.GetIsEnabled();

                return canPaste;
            }
        }

        #region IScrollingServiceCore Members

        void IScrollingServiceCore.ScrollHorizontal(double offsetX)
        {
            // All scrolling and extent queries are forwarded to VirtualizingPanel, so it must
            // exist before any of these members are used.
            this.VirtualizingPanel.SetHorizontalOffset(offsetX);
        }

        void IScrollingServiceCore.ScrollVertical(double offsetY)
        {
            this.VirtualizingPanel.SetVerticalOffset(offsetY);
        }

        double IScrollingInfo.ExtentHeight
        {
            get 
            { 
                return this.VirtualizingPanel.ExtentHeight; 
            }
        }

        double IScrollingInfo.ExtentWidth
        {
            get 
            { 
                return this.VirtualizingPanel.ExtentWidth;
            }
        }

        double IScrollingInfo.HorizontalOffset
        {
            get 
            { 
                return this.VirtualizingPanel.HorizontalOffset;
            }
        }

        Point IScrollingInfo.TransformFromDropTargetToViewPort(Point positionInDropTarget)
        {
            // The point is converted from this control's coordinates into the panel's, which is
            // the viewport.
            return this.TranslatePoint(positionInDropTarget, this.VirtualizingPanel);
        }

        double IScrollingInfo.VerticalOffset
        {
            get 
            {
                return this.VirtualizingPanel.VerticalOffset;
            }
        }

        double IScrollingInfo.ViewportHeight
        {
            get 
            { 
                return this.VirtualizingPanel.ViewportHeight; 
            }
        }

        double IScrollingInfo.ViewportWidth
        {
            get 
            { 
                return this.VirtualizingPanel.ViewportWidth; 
            }
        }

        #endregion IScrollingServiceCore Members

        /// <summary>
        /// This holds the argument passed to routed pending commands; when it is a KeyEventArgs,
        /// that key event can be marked handled.
        /// </summary>
        internal object CommandContext
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets what commands a key runs; by default the grid's own key map.
        /// </summary>
        public IKeyboardCommandProvider KeyboardCommandProvider
        {
            get
            {
                if (this.keyboardCommandProvider == null)
                {
                    this.keyboardCommandProvider = this.GetKeyboardCommandProviderOverride();
                }

                return this.keyboardCommandProvider;
            }

            set
            {
                this.keyboardCommandProvider = value;
            }
        }

        internal virtual IKeyboardCommandProvider GetKeyboardCommandProviderOverride()
        {
            return new DefaultKeyboardCommandProvider(this);
        }

        /// <summary>
        /// The value a coercion returns to drop the new value.
        /// </summary>
        internal static readonly object UnsetValue = DependencyProperty.UnsetValue;

        /// <summary>
        /// Gets or sets the items source that arrived before the template was applied.
        /// </summary>
        internal object NewDataSource { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the next key down is left to the editor that set it.
        /// </summary>
        internal bool ShouldSkipKeyDownEvent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the scroll position is kept through the next items change.
        /// </summary>
        internal bool ShouldKeepScrollState { get; set; }

        internal bool HasColumns
        {
            get { return this.Columns.Count > 0; }
        }

        /// <summary>
        /// Gets the aggregate functions of all columns.
        /// </summary>
        internal IEnumerable<AggregateFunction> AggregateFunctions
        {
            get { return this.Columns.OfType<GridViewColumn>().SelectMany(c => c.AggregateFunctions).ToList(); }
        }

        /// <summary>
        /// Gets the results of the columns' aggregate functions over the shown items.
        /// </summary>
        public AggregateResultCollection AggregateResults
        {
            get { return this.aggregateResults; }
        }

        /// <summary>
        /// Computes the aggregates of the columns again over the shown items.
        /// </summary>
        public void CalculateAggregates()
        {
            var results = AggregateResultCollection.Calculate(this.AggregateFunctions, this.Items);
            this.aggregateResults.Clear();
            foreach (var result in results)
            {
                this.aggregateResults.Add(result);
            }

            this.OnPropertyChanged("AggregateResults");
        }

        /// <summary>
        /// The realized row of the item (expanding its groups first when asked), or null.
        /// </summary>
        public GridViewRow GetRowForItem(object item, bool forceGroupExpand = false)
        {
            return this.LayoutStrategy != null ? this.LayoutStrategy.GetRowForItem(item, forceGroupExpand) : null;
        }

        internal void ClearGroupRows()
        {
            if (this.VirtualizingPanel != null)
            {
                this.VirtualizingPanel.ClearGroupRows();
            }
        }

        /// <summary>
        /// Shows the data source.
        /// </summary>
        internal void Bind(object dataSource)
        {
            if (dataSource != null)
            {
                this.ItemsSource = dataSource;
            }
        }

        internal bool GetIsNotNullAndHasItems()
        {
            return this.Items != null && this.Items.Count > 0;
        }

        internal bool GetAreAllItemsSelected()
        {
            return this.GetIsNotNullAndHasItems() && this.SelectedItems.Count == this.Items.Count;
        }

        /// <summary>
        /// True when the item (or the selection, for null) can be deleted by the user.
        /// </summary>
        internal bool GetCanExecuteDelete(object item)
        {
            if (!this.CanUserDeleteRows || this.IsReadOnly || this.Items.IsSourceCollectionFixedSize())
            {
                return false;
            }

            return item != null ? this.Items.Contains(item) : this.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Makes a column for each property of the item type, unless a handler of AutoGeneratingColumn cancels or replaces it.
        /// </summary>
        internal void AddAutoGeneratedColumns()
        {
            if (!this.AutoGenerateColumns || this.Items == null)
            {
                return;
            }

            foreach (var property in this.Items.ItemProperties)
            {
                if (this.Columns.OfType<GridViewBoundColumnBase>().Any(c => c.GetDataMemberName() == property.Name))
                {
                    continue;
                }

                var browsable = property.GetAttribute<BrowsableAttribute>();
                if (browsable != null && !browsable.Browsable)
                {
                    continue;
                }

                var column = new GridViewDataColumn { DataMemberBinding = new Binding(property.Name), Header = property.DisplayName(), IsAutoGenerated = true };
                var args = new GridViewAutoGeneratingColumnEventArgs(property) { Column = column };
                var handler = this.AutoGeneratingColumn;
                if (handler != null)
                {
                    handler(this, args);
                }

                if (!args.Cancel && args.Column != null)
                {
                    this.Columns.Add(args.Column);
                }
            }
        }

        internal void ClearAutoGeneratedColumns()
        {
            foreach (var column in this.Columns.OfType<GridViewColumn>().Where(c => c.IsAutoGenerated).ToList())
            {
                this.Columns.Remove(column);
            }
        }

        internal void ColumnAdded(GridViewColumn column)
        {
            this.CalculateAggregates();
        }

        internal void ColumnRemoved(GridViewColumn column)
        {
            if (this.CurrentColumn == column)
            {
                this.CurrentColumn = null;
            }

            this.CalculateAggregates();
        }

        /// <summary>
        /// Measures the grid's parts again (after a setting that changes their layout).
        /// </summary>
        internal void InvalidateInternalParts(bool invalidateRows)
        {
            this.InvalidateMeasure();
            if (this.ItemsScrollViewer != null)
            {
                this.ItemsScrollViewer.InvalidateMeasure();
            }

            if (invalidateRows)
            {
                foreach (var row in this.ChildrenOfType<GridViewRowItem>())
                {
                    row.InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Gives a prepared row the selection state of its item.
        /// </summary>
        internal void PersistIsSelectedProperty(GridViewRowItem row, object item)
        {
            row.IsSelected = this.SelectedItems.Contains(item);
        }

        /// <summary>
        /// Gives a prepared row the current state of its item.
        /// </summary>
        internal void PersistIsCurrentPropertry(GridViewRowItem row, object item)
        {
            row.IsCurrent = item != null && object.Equals(item, this.CurrentItem);
        }

        /// <summary>
        /// The cell a page up or down (or top, bottom) moves to: as many rows as fit the view, in the current column.
        /// </summary>
        internal NavigationCellInfo OnPageUpOrDownKeyDown(GridViewCellInfo current, FocusNavigationDirection direction)
        {
            int count = this.Items.Count;
            if (count == 0)
            {
                return null;
            }

            int index = this.Items.IndexOf(current.Item);
            double viewport = this.ItemsScrollViewer != null ? this.ItemsScrollViewer.ViewportHeight : 0;
            int page = Math.Max(1, (int)(viewport / Math.Max(1, this.RowHeight)) - 1);
            switch (direction)
            {
                case FocusNavigationDirection.Top:
                    index = 0;
                    break;
                case FocusNavigationDirection.Bottom:
                    index = count - 1;
                    break;
                case FocusNavigationDirection.PageUp:
                    index = Math.Max(0, index - page);
                    break;
                default:
                    index = Math.Min(count - 1, index + page);
                    break;
            }

            return new NavigationCellInfo { ItemIndex = index, Column = current.Column };
        }

        /// <summary>
        /// Records how wide the row's frozen columns splitter is, for the width of its non-column parts.
        /// </summary>
        internal void SetFrozenColumnsSplitterWidth(GridViewRowItem row)
        {
            var splitter = row.ChildrenOfType<FrozenColumnsSplitter>().FirstOrDefault();
            if (splitter != null && splitter.IsVisible)
            {
                this.FrozenSplitterWidth = splitter.ActualWidth;
            }
        }

        /// <summary>
        /// Records how wide the row's indentation (group and hierarchy levels) is.
        /// </summary>
        internal void SetRowIndentationWidth(GridViewRowItem row)
        {
            var indent = row.GetChildByName("PART_IndentPresenter");
            if (indent != null)
            {
                this.RowIndentationWidth = indent.ActualWidth;
            }
        }

        /// <summary>
        /// Ends the value change watching of all items.
        /// </summary>
        internal void ClearPropertyDescriptorValueChangedSubscriptions()
        {
            foreach (var subscription in this.PropertyDescriptorValueChangedSubscriptions.Values.SelectMany(s => s).ToList())
            {
                subscription.Dispose();
            }

            this.PropertyDescriptorValueChangedSubscriptions.Clear();
        }

        /// <summary>
        /// Space (or Ctrl+Space) on the grid selects the current item, or toggles it.
        /// </summary>
        private void SelectionKeyPressed(object sender, RoutedEventArgs e)
        {
            var args = e as SelectionKeyEventArgs;
            if (args == null || this.CurrentItem == null || !this.CanUserSelect)
            {
                return;
            }

            var options = (args.KeyModifiers & ModifierKeys.Shift) == ModifierKeys.Shift ? Telerik.Windows.Data.Selection.SelectionModificationOptions.ExtendOnly : Telerik.Windows.Data.Selection.SelectionModificationOptions.None;
            this.Selection.PerformRowSelection(this.CurrentItem, options);
            e.Handled = true;
        }

        private static bool IsTabMoveCommand(ICommand command)
        {
            return command == RadGridViewCommands.MoveNext || command == RadGridViewCommands.MovePrevious;
        }

        /// <summary>
        /// Shows a DataSet: its first top table as rows, and each relation to a child table as a
        /// child table definition keyed by the relation's columns.
        /// </summary>
        internal void BuildHierarchyFromDataSet()
        {
            var dataSet = (System.Data.DataSet)this.ItemsSource;
            var root = dataSet.Tables.Cast<System.Data.DataTable>().FirstOrDefault(t => t.ParentRelations.Count == 0);
            if (root == null)
            {
                return;
            }

            this.ChildTableDefinitions.Clear();
            AddDataSetChildDefinitions(this.TableDefinition, root);
            this.Items.SetItemsSource(root.DefaultView);
        }

        private static void AddDataSetChildDefinitions(TableDefinition definition, System.Data.DataTable table)
        {
            foreach (System.Data.DataRelation relation in table.ChildRelations)
            {
                var tableRelation = new TableRelation { Name = relation.RelationName };
                for (int i = 0; i < relation.ParentColumns.Length; i++)
                {
                    tableRelation.FieldNames.Add(new FieldDescriptorNamePair(relation.ParentColumns[i].ColumnName, relation.ChildColumns[i].ColumnName));
                }

                var child = new GridViewTableDefinition { Relation = tableRelation, DataSource = relation.ChildTable.DefaultView };
                definition.ChildTableDefinitions.Add(child);
                AddDataSetChildDefinitions(child, relation.ChildTable);
            }
        }

        /// <summary>
        /// Queues the commands of the key and runs them in turn (each handler runs the next).
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || this.KeyboardCommandProvider == null)
            {
                return;
            }

            var commands = this.KeyboardCommandProvider.ProvideCommandsForKey(e.Key == Key.System ? e.SystemKey : e.Key);
            if (commands == null)
            {
                return;
            }

            this.PendingCommands.Clear();
            this.PendingCommands.AddRange(commands);
            if (this.PendingCommands.Count > 0)
            {
                this.CommandContext = e;
                this.ExecutePendingCommand();
            }
        }

        /// <summary>
        /// Gets the collection of commands that will be ported to ExecutePendingCommand execution
        /// that occurs after the user navigates to another item
        /// </summary>
        public List<ICommand> PendingCommands
        {
            // The list is created lazily on first access and is never null after that, so callers
            // may add to it directly.
            get
            {
                if (pendingCommands == null)
                {
                    pendingCommands = new List<ICommand>();
                }

                return this.pendingCommands;
            }
        }

        /// <summary>
        /// Commands are chained: a successful step runs the next queued command, while a failed
        /// step drops the whole queue so later steps never run on an unexpected state.
        /// </summary>
        internal void ExecutePendingCommand(bool lastCommandComletedSuccessfully)
        {
            if (lastCommandComletedSuccessfully)
            {
                this.ExecutePendingCommand();
            }
            else
            {
                this.PendingCommands.Clear();
            }
        }

        /// <summary>
        /// Executes the pending command.
        /// </summary>
        public void ExecutePendingCommand()
        {
            // A requery is requested before the next command is taken, so CanExecute reflects the
            // state left by the previous step.
            this.SuggestCommandRequery();

            if (this.PendingCommands != null && this.PendingCommands.Count > 0)
            {
                ICommand command = this.PendingCommands[0];

                // Every queued command except a tab move marks the originating key event as
                // handled.
                if (!IsTabMoveCommand(command))
                {
                    MarkKeyEventAsHandled(this.CommandContext as KeyEventArgs, true);
                }

                RoutedCommand routedCommand = command as RoutedCommand;

                // The command is dequeued before it runs, so if its handler calls
                // ExecutePendingCommand again, the next command is taken and the same one does not
                // repeat.
                this.PendingCommands.RemoveAt(0);

                if (routedCommand != null)
                {
                    // A routed command is checked and run with CommandContext as its parameter and
                    // this control as its target.
                    if (routedCommand.CanExecute(this.CommandContext, this))
                    {
                        routedCommand.Execute(this.CommandContext, this);
                    }
                    else
                    {
                        // If a queued command cannot run, the remaining queue is cleared instead
                        // of being skipped over.
                        this.PendingCommands.Clear();
                    }
                }
                else
                {
                    // Non-routed commands get a null parameter.
                    if (command.CanExecute(null))
                    {
                        command.Execute(null);
                    }
                    else
                    {
                        this.PendingCommands.Clear();
                    }
                }
            }
        }
        #region Command Registration

        /// <summary>
        /// Bindings are registered per class, so every instance and every subclass of
        /// GridViewDataControl handles these commands.
        /// </summary>
        static void RegisterCommand(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandManager.RegisterClassCommandBinding(typeof(GridViewDataControl), new CommandBinding(command, executed, canExecute));
        }

        static void RegisterCommands()
        {
            RegisterCommand(RadGridViewCommands.CommitEdit, OnCommitEditCommand, CanCommitEditExecute);
            RegisterCommand(RadGridViewCommands.CommitCellEdit, OnCommitCellEditCommand, CanCommitCellEditExecute);
            RegisterCommand(RadGridViewCommands.BeginEdit, OnBeginEditCommand, CanBeginEditExecute);
            RegisterCommand(RadGridViewCommands.BeginInsert, OnBeginInsertCommand, CanBeginInsertExecute);
            RegisterCommand(RadGridViewCommands.Copy, CopyExecuted, CopyCanExecute);
            RegisterCommand(RadGridViewCommands.CancelCellEdit, OnCancelCellEditCommand, CanCancelCellEditExecute);
            RegisterCommand(RadGridViewCommands.CancelRowEdit, OnCancelRowEditCommand, CanCancelRowEditExecute);
            RegisterCommand(RadGridViewCommands.Delete, OnDeleteCommand, CanDeleteExecute);
            RegisterCommand(RadGridViewCommands.MoveLeft, OnMoveLeftCommand, CanMoveLeftExecute);
            RegisterCommand(RadGridViewCommands.MoveRight, OnMoveRightCommand, CanMoveRightExecute);
            RegisterCommand(RadGridViewCommands.MoveUp, OnMoveUpCommand, CanMoveUpExecute);
            RegisterCommand(RadGridViewCommands.MoveDown, OnMoveDownCommand, CanMoveDownExecute);
            RegisterCommand(RadGridViewCommands.MoveNext, OnMoveNextCommand, CanMoveNextExecute);
            RegisterCommand(RadGridViewCommands.Paste, PasteExecuted, PasteCanExecute);
            RegisterCommand(RadGridViewCommands.MovePrevious, OnMovePreviousCommand, CanMovePreviousExecute);
            RegisterCommand(RadGridViewCommands.MoveFirst, OnMoveFirstCommand, CanMoveFirstExecute);
            RegisterCommand(RadGridViewCommands.MoveLast, OnMoveLastCommand, CanMoveLastExecute);
            RegisterCommand(RadGridViewCommands.MoveHome, OnMoveHomeCommand, CanMoveHomeExecute);
            RegisterCommand(RadGridViewCommands.MoveEnd, OnMoveEndCommand, CanMoveEndExecute);
            RegisterCommand(RadGridViewCommands.MovePageDown, OnMovePageDownCommand, CanMovePageDownExecute);
            RegisterCommand(RadGridViewCommands.MovePageUp, OnMovePageUpCommand, CanMovePageUpExecute);
            RegisterCommand(RadGridViewCommands.MoveTop, OnMoveTopCommand, CanMoveTopExecute);
            RegisterCommand(RadGridViewCommands.MoveBottom, OnMoveBottomCommand, CanMoveBottomExecute);
            RegisterCommand(RadGridViewCommands.SelectCurrentItem, OnSelectCurrentItemCommand, CanSelectCurrentItemExecute);
            RegisterCommand(RadGridViewCommands.SelectCurrentUnit, OnSelectCurrentUnitCommand, CanSelectCurrentUnitExecute);
            RegisterCommand(RadGridViewCommands.ExtendSelectionToCurrentUnit, OnExtendSelectionToCurrentUnitCommand, CanExtendSelectionToCurrentUnitExecute);
            RegisterCommand(RadGridViewCommands.ActivateRow, OnActivateRowCommand, CanActivateRowExecute);
            RegisterCommand(RadGridViewCommands.ExpandHierarchyItem, OnExpandHierarchyItemCommand, CanExpandHierarchyItemExecute);
            RegisterCommand(RadGridViewCommands.CollapseHierarchyItem, OnCollapseHierarchyItemCommand, CanCollapseHierarchyItemExecute);

            // The standard application Copy and Paste share their handlers with the grid's own
            // Copy and Paste commands, so both routes behave the same.
            RegisterCommand(ApplicationCommands.SelectAll, SelectAllExecuted, SelectAllCanExecute);
            RegisterCommand(ApplicationCommands.Copy, CopyExecuted, CopyCanExecute);
            RegisterCommand(ApplicationCommands.Paste, PasteExecuted, PasteCanExecute);
        }

        static void OnExpandHierarchyItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = sender as GridViewDataControl;

            object parameter = GetEffectiveCommandParameter(dataControl, e.Parameter);
            dataControl.ExpandHierarchyItem(parameter);

            dataControl.ExecutePendingCommand(true);

            e.Handled = true;
        }

        static void OnCollapseHierarchyItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = sender as GridViewDataControl;

            object parameter = GetEffectiveCommandParameter(dataControl, e.Parameter);
            dataControl.CollapseHierarchyItem(parameter);

            dataControl.ExecutePendingCommand(true);

            e.Handled = true;
        }

        static void CanExpandHierarchyItemExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewDataControl dataControl = sender as GridViewDataControl;
            dataControl.CanExpandHierarchyItemExecute(e);
            e.Handled = true;
        }

        /// <summary>
        /// If the row has no realized container (for example it is virtualized), expand is reported
        /// as possible without checking the row. When ItemContainerGenerator is null, CanExecute is
        /// left unchanged.
        /// </summary>
        internal virtual void CanExpandHierarchyItemExecute(CanExecuteRoutedEventArgs e)
        {
            object parameter = GetEffectiveCommandParameter(this, e.Parameter);

            if (this.ItemContainerGenerator != null)
            {
                // The generator is asked for the container of the effective parameter, which is
                // the current item when the given parameter is not a grid item.
                GridViewRow expandableRow = this.ItemContainerGenerator.ContainerFromItem(parameter) as GridViewRow;

                if (expandableRow != null)
                {
                    e.CanExecute = expandableRow.IsExpandable && !expandableRow.IsExpanded;
                }
                else
                {
                    e.CanExecute = true;
                }
            }
        }

        static void CanCollapseHierarchyItemExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewDataControl dataControl = sender as GridViewDataControl;
            if (dataControl != null)
            {
                dataControl.CanCollapseHierarchyItemExecute(e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// As with expand, an item with no realized row is reported as collapsible.
        /// </summary>
        internal virtual void CanCollapseHierarchyItemExecute(CanExecuteRoutedEventArgs e)
        {
            object parameter = GetEffectiveCommandParameter(this, e.Parameter);

            GridViewRow collapsableRow = this.ItemContainerGenerator.ContainerFromItem(parameter) as GridViewRow;

            if (collapsableRow != null)
            {
                e.CanExecute = collapsableRow.IsExpanded;
            }
            else
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// A null parameter, or one that is not among the Items, is replaced by CurrentItem, so
        /// commands without a valid item apply to the current row.
        /// </summary>
        private static object GetEffectiveCommandParameter(GridViewDataControl dataControl, object parameter)
        {
            if (parameter == null || !dataControl.Items.Contains(parameter))
            {
                return dataControl.CurrentItem;
            }
            else
            {
                return parameter;
            }
        }

        static void OnActivateRowCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            // An explicit parameter is selected only when its exact runtime type equals the
            // element type; derived types do not match. Otherwise an existing selection is kept,
            // and CurrentItem is used only when nothing is selected.
            if (dataControl.Items.ElementType == e.Parameter.GetType() && dataControl.Items.Contains(e.Parameter))
            {
                dataControl.SelectedItem = e.Parameter;
            }
            else if (dataControl.SelectedItem == null)
            {
                dataControl.SelectedItem = dataControl.CurrentItem;
            }

            // RowActivated is raised for SelectedRow, which can be a different row from the one
            // given in the parameter.
            dataControl.RaiseRowActivated(dataControl.SelectedRow, dataControl);

            dataControl.ExecutePendingCommand(true);

            e.Handled = true;
        }

        static void CanActivateRowExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewDataControl dataControl = sender as GridViewDataControl;
            bool isSenderValid = dataControl != null && e.Parameter != null && dataControl.Items.ElementType == e.Parameter.GetType() && dataControl.Items.Contains(e.Parameter);
            // A key-triggered activation needs an existing selection, and activation of any kind
            // is blocked while editing.
            e.CanExecute = (isSenderValid || (e.Parameter is KeyEventArgs && dataControl.SelectedItem != null)) && !dataControl.IsInEditMode;
            e.Handled = true;
        }

        static void OnSelectCurrentItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            dataControl.ItemSelection.SelectJustOneItem(dataControl.CurrentItem);
            // The queued commands continue only if the current item actually became the selected
            // item.
            bool hasSelected = dataControl.SelectedItem == dataControl.CurrentItem;

            dataControl.ExecutePendingCommand(hasSelected);
            e.Handled = true;
        }

        static void CanSelectCurrentItemExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        static void OnSelectCurrentUnitCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            // The queue is cleared when there is no current cell or it has no parent row. The
            // event is left unhandled on this path.
            if (dataControl.CurrentCell == null || dataControl.CurrentCell.ParentRow == null)
            {
                dataControl.ExecutePendingCommand(false);
                return;
            }
            dataControl.SelectCurrentUnit();
            dataControl.ExecutePendingCommand(true);
            e.Handled = true;
        }

        static void CanSelectCurrentUnitExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        static void OnExtendSelectionToCurrentUnitCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl.CurrentCell == null || dataControl.CurrentCell.ParentRow == null)
            {
                dataControl.ExecutePendingCommand(false);
                return;
            }
            dataControl.ExtendSelectionToCurrentUnit();
            dataControl.ExecutePendingCommand(true);
            e.Handled = true;
        }

        static void CanExtendSelectionToCurrentUnitExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        static void OnCommitEditCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                bool wasCommited = dataControl.CommitEdit();
                dataControl.ExecutePendingCommand(wasCommited);
            }

            e.Handled = true;
        }

        static void CanCommitEditExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                e.CanExecute = dataControl.IsInEditMode;
            }

            e.Handled = true;
        }

        static void OnCommitCellEditCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                // Only the current cell is committed; the queue continues only if the commit
                // succeeded.
                bool wasCommited = dataControl.CommitCellEdit(dataControl.CurrentCell, false);

                dataControl.ExecutePendingCommand(wasCommited);
            }

            e.Handled = true;
        }

        static void CanCommitCellEditExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null && dataControl.CurrentCell != null)
            {
                e.CanExecute = dataControl.CurrentCell.IsInEditMode;
            }

            e.Handled = true;
        }

        static void OnBeginEditCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;

            if (dataControl != null)
            {
                // BeginEdit's result decides whether the queued commands continue.
                bool endedEdit = dataControl.BeginEdit(e.Parameter as RoutedEventArgs);
                dataControl.ExecutePendingCommand(endedEdit);
            }

            e.Handled = true;
        }

        static void CanBeginEditExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                bool canBeginEdit = EvaluateBeginEditCanExecute(dataControl);
                e.CanExecute = canBeginEdit;
            }

            e.Handled = true;
        }

        private static bool EvaluateBeginEditCanExecute(GridViewDataControl gridViewDataControl)
        {
            bool canExecute = true;
            if (gridViewDataControl.CurrentCell != null && gridViewDataControl.CurrentCell.Column != null)
            {
                // When there is a current cell in a column, that column decides editability for
                // the row's data and IsReadOnly is not checked. IsReadOnly applies only when there
                // is no current cell or column.
                canExecute &= gridViewDataControl.CurrentCell.Column.CanEdit(gridViewDataControl.CurrentCell.DataContext);
            }
            else
            {
                canExecute &= !gridViewDataControl.IsReadOnly;
            }

            return canExecute;
        }

        static void OnBeginInsertCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                Action<FrameworkElement> beginInsert = (el) =>
                {
                    bool wasInserted = dataControl.BeginInsert();
                    dataControl.ExecutePendingCommand(wasInserted);
                };
                // When the new row is at the bottom, the grid scrolls to the end first so that the
                // new row's container exists before the insert.
                if (dataControl.EffectiveNewRowPosition == GridViewNewRowPosition.Bottom)
                {
                    // Items.Count is one past the last index, so the grid is scrolled just beyond
                    // the final item.
                    int scrollToBottom = dataControl.Items.Count;
                    // Grouped data is scrolled to the bottom synchronously and the insert runs
                    // immediately. Otherwise the insert is deferred until the asynchronous scroll
                    // has completed.
                    if (dataControl.ItemsScrollViewer != null && dataControl.Items.IsGrouped)
                    {
                        dataControl.ItemsScrollViewer.ScrollToBottom();
                        bool wasInserted = dataControl.BeginInsert();
                        dataControl.ExecutePendingCommand(wasInserted);
                    }
                    else
                    {
                        dataControl.ScrollIndexIntoViewAsync(scrollToBottom, beginInsert);
                    }
                }
                else
                {
                    bool wasInserted = dataControl.BeginInsert();
                    dataControl.ExecutePendingCommand(wasInserted);
                }
            }

            e.Handled = true;
        }

        static void CanBeginInsertExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                e.CanExecute = dataControl.CanUserInsertRows && !dataControl.IsReadOnly && !dataControl.IsInEditMode;
            }

            e.Handled = true;
        }

        static void OnCancelCellEditCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.CancelEdit(GridViewEditingUnit.Cell);
                dataControl.ExecutePendingCommand(true);
            }

            e.Handled = true;
        }

        static void CanCancelCellEditExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsGridViewDataControlInEditMode(sender);
            e.Handled = true;
        }

        static void OnCancelRowEditCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.CancelEdit(GridViewEditingUnit.Row);
                dataControl.ExecutePendingCommand(true);
            }

            e.Handled = true;
        }

        static void CanCancelRowEditExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsGridViewDataControlInEditMode(sender);
            e.Handled = true;
        }

        static bool IsGridViewDataControlInEditMode(object sender)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            return dataControl != null && dataControl.IsInEditMode;
        }

        static void OnDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                bool hasDeleted;
                // A missing parameter, or one coming from a key press, deletes the whole
                // selection; any other parameter is treated as a single item to delete.
                if (e.Parameter == null || e.Parameter != null && e.Parameter is KeyEventArgs)
                {
                    hasDeleted = dataControl.TryDeleteSelectedItems();
                }
                else
                {
                    hasDeleted = dataControl.TryDeleteItem(e.Parameter);
                }

                dataControl.ExecutePendingCommand(hasDeleted);

                // After the delete, focus returns to the grid and the current cell is rebuilt from
                // CurrentItem and CurrentColumn.
                dataControl.Focus();
                if (dataControl.CurrentItem != null && dataControl.CurrentColumn != null)
                {
                    dataControl.CurrentCellInfo = new GridViewCellInfo(dataControl.CurrentItem, dataControl.CurrentColumn);
                }
                dataControl.SuggestCommandRequery();
            }
            e.Handled = true;
        }

        static void CanDeleteExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                e.CanExecute = dataControl.GetCanExecuteDelete(e.Parameter);
            }

            e.Handled = true;
        }

        static void OnMoveLeftCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                // A parameter that is not a KeyEventArgs reaches MoveLeft as null.
                dataControl.MoveLeft(e.Parameter as KeyEventArgs);
            }

            e.Handled = true;
        }
        #endregion


        #region CommandHandlers

        /// <summary>
        /// Left is blocked at the leading edge, which depends on flow direction. In left-to-right
        /// layouts that edge is DisplayIndex 0, and in right-to-left layouts it is the last display
        /// index.
        /// </summary>
        private static void CanMoveLeftExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starting from false means the command stays disabled whenever there is no current
            // cell or column.
            e.CanExecute = false;
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            // Called before the null check, so that the current column may be filled in on this
            // query.
            SetCurrentColumnIfNeeded(dataControl);

            if (dataControl != null && dataControl.CurrentCell != null && dataControl.CurrentCell.Column != null)
            {
                if (dataControl.FlowDirection == FlowDirection.LeftToRight)
                {
                    // DisplayIndex is compared, not the position in Columns, so reordered columns
                    // are judged by where they are shown.
                    e.CanExecute = !(dataControl.CurrentCell.Column.DisplayIndex == 0);
                }
                else
                {
                    // In right-to-left layouts the visual left is the highest display index. With
                    // 4 columns, left is blocked at display index 3.
                    e.CanExecute = !(dataControl.CurrentCell.Column.DisplayIndex == dataControl.Columns.Count - 1);
                }
            }

            e.Handled = true;
        }

        private static void OnMoveRightCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveRight(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Mirror of the left check. Right is blocked at the last display index in left-to-right
        /// layouts and at 0 in right-to-left layouts.
        /// </summary>
        private static void CanMoveRightExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            SetCurrentColumnIfNeeded(dataControl);

            if (dataControl != null && dataControl.CurrentCell != null && dataControl.CurrentCell.Column != null)
            {
                if (dataControl.FlowDirection == FlowDirection.LeftToRight)
                {
                    e.CanExecute = !(dataControl.CurrentCell.Column.DisplayIndex == dataControl.Columns.Count - 1);
                }
                else
                {
                    e.CanExecute = !(dataControl.CurrentCell.Column.DisplayIndex == 0);
                }
            }

            e.Handled = true;
        }

        private static void OnMoveUpCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveUp(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Shared check for every vertical command. Up needs a row above the current index, and
        /// Down needs a row below it. A sender that is not a GridViewDataControl gives false.
        /// </summary>
        private static bool CanMoveUpDownExecute(object sender, FocusNavigationDirection direction)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;
            if (gridView != null)
            {
                // This runs before the index lookup so that a later move has a current column to
                // work with, even when navigation starts before any cell was made current.
                SetCurrentColumnIfNeeded(gridView);

                int currentIndex = GetCurrentIndexFromCurrentCellOrItem(gridView);

                if (direction == FocusNavigationDirection.Up)
                {
                    return currentIndex > 0;
                }
                else
                {
                    // The current index must be below the last index. With 5 items, moving down is
                    // allowed only for indexes up to 3.
                    return currentIndex < gridView.Items.Count - 1;
                }
            }
            return false;
        }

        private static void CanMoveUpExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanMoveUpDownExecute(sender, FocusNavigationDirection.Up);
            e.Handled = true;
        }

        private static void OnMoveDownCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveDown(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Makes sure a current column exists. The column of a valid current cell info is used
        /// first, then the first column, and null when there are no columns. An existing
        /// CurrentColumn is never replaced.
        /// </summary>
        private static void SetCurrentColumnIfNeeded(GridViewDataControl dataControl)
        {
            /* Set the CurrentColumn if it is not set */
            if (dataControl != null && dataControl.CurrentColumn == null)
            {
                // An invalid cell info is skipped here, so a stale column is never taken from it.
                if (dataControl.CurrentCellInfo != null && dataControl.CurrentCellInfo.IsValid)
                {
                    dataControl.CurrentColumn = dataControl.CurrentCellInfo.Column;
                }
                else
                {
                    dataControl.CurrentColumn = dataControl.Columns.Count > 0 ? dataControl.Columns[0] : null;
                }
            }
        }

        private static void CanMoveDownExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanMoveUpDownExecute(sender, FocusNavigationDirection.Down);
            e.Handled = true;
        }

        /// <summary>
        /// Returns the row index used for up and down checks, or -1 when neither the current cell's
        /// item nor CurrentItem is in Items. With -1, moving up is refused and moving down is
        /// allowed whenever Items is not empty.
        /// </summary>
        private static int GetCurrentIndexFromCurrentCellOrItem(GridViewDataControl grid)
        {
            int currentIndex = -1;

            object item;
            // The item comes from the current cell info first. It falls back to CurrentItem only
            // when that info is invalid or its item is not in Items, in which case IndexOf gives
            // -1.
            if (grid.CurrentCellInfo != null && TryGetItemFromCell(grid.CurrentCellInfo, out item))
            {
                currentIndex = grid.Items.IndexOf(item);
            }

            if (currentIndex == -1)
            {
                currentIndex = grid.Items.IndexOf(grid.CurrentItem);
            }

            return currentIndex;
        }

        private static bool TryGetItemFromCell(GridViewCellInfo cellInfo, out object item)
        {
            item = null;

            if (cellInfo.IsValid)
            {
                item = cellInfo.Item;
                return true;
            }

            return false;
        }

        private static void OnMoveNextCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveNext(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        private static void CanMoveNextExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GetCanMoveNextExecute(sender, e);
            e.Handled = true;
        }

        /// <summary>
        /// Next and Previous are only enabled when a current cell exists. Unlike the arrow checks,
        /// no edge of the grid is tested here.
        /// </summary>
        private static void GetCanMoveNextExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool canExecute = false;

            GridViewDataControl gridView = sender as GridViewDataControl;
            SetCurrentColumnIfNeeded(gridView);
            if (gridView != null)
            {
                canExecute = (gridView.CurrentCell != null);
            }

            e.CanExecute = canExecute;
        }

        private static void OnMovePreviousCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MovePrevious(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        private static void CanMovePreviousExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Previous uses the same rule as Next, so both are enabled or disabled together.
            GetCanMoveNextExecute(sender, e);
            e.Handled = true;
        }

        private static void OnMoveFirstCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveFirst(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        private static void CanMoveFirstExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // First is enabled under the same condition as Left, so it is blocked when the current
            // cell is already at the leading edge.
            CanMoveLeftExecute(sender, e);
            e.Handled = true;
        }

        private static void OnMoveLastCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveLast(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
            
        }

        private static void CanMoveLastExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Last is enabled under the same condition as Right.
            CanMoveRightExecute(sender, e);
            e.Handled = true;
        }

        private static void OnMoveHomeCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveHome(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Home is enabled when the grid can move either left or up, so it stays active in the
        /// first column while rows remain above.
        /// </summary>
        private static void CanMoveHomeExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The same event args are reused for both checks, so each result is copied out before
            // the next check overwrites CanExecute.
            CanMoveLeftExecute(sender, e);
            bool canMoveLeft = e.CanExecute;
            CanMoveUpExecute(sender, e);
            bool canMoveUp = e.CanExecute;

            e.CanExecute = canMoveLeft || canMoveUp;
            e.Handled = true;
        }

        private static void OnMoveEndCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveEnd(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        /// <summary>
        /// End is enabled when the grid can move either right or down.
        /// </summary>
        private static void CanMoveEndExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CanMoveRightExecute(sender, e);
            bool canMoveRight = e.CanExecute;
            CanMoveDownExecute(sender, e);
            bool canMoveDown = e.CanExecute;

            e.CanExecute = canMoveDown || canMoveRight;
            e.Handled = true;
        }

        private static void OnMovePageDownCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MovePageDown(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Page and top/bottom moves reuse the single-step vertical checks. PageDown is therefore
        /// disabled only on the last row.
        /// </summary>
        private static void CanMovePageDownExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CanMoveDownExecute(sender, e);
            e.Handled = true;
        }

        private static void OnMovePageUpCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MovePageUp(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        private static void CanMovePageUpExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CanMoveUpExecute(sender, e);
            e.Handled = true;
        }

        private static void OnMoveBottomCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveBottom(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        private static void CanMoveBottomExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CanMoveDownExecute(sender, e);
            e.Handled = true;
        }

        private static void OnMoveTopCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveTop(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        private static void CanMoveTopExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CanMoveUpExecute(sender, e);
            e.Handled = true;
        }

        #endregion

        internal void MoveTop(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Top, args);
        }

        internal void MoveBottom(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Bottom, args);
        }

        internal void MovePageUp(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.PageUp, args);
        }

        internal void MovePageDown(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.PageDown, args);
        }

        internal void MoveEnd(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.End, args);
        }

        internal void MoveHome(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Home, args);
        }

        internal void MoveLast(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Last, args);
        }

        internal void MoveFirst(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.First, args);
        }

        internal void MoveNext(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Next, args);
        }

        internal void MovePrevious(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Previous, args);
        }

        internal void MoveLeft(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Left, args);
        }

        internal void MoveRight(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Right, args);
        }

        internal void MoveUp(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Up, args);
        }

        internal void MoveDown(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Down, args);
        }

        /// <summary>
        /// All keyboard moves go through this single entry point. The key arguments may be null
        /// when the command parameter was not a KeyEventArgs.
        /// </summary>
        internal void ExecuteMoveCommands(FocusNavigationDirection direction, KeyEventArgs args)
        {
            this.Move(direction, args);
        }

        /// <summary>
        /// Forces WPF to query the CanExecute handlers again, so the enabled state of the move
        /// commands is refreshed after the current cell changes.
        /// </summary>
        internal virtual void SuggestCommandRequery()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Gets the visual items which considered a part of the GridView control panel. The visual items are contained in a header that
        /// will be placed over regular GridViewControl elements (eg, Grpups panel, Paging etc);
        /// </summary>
        /// <value>The control panel items.</value>
        public ObservableCollection<IControlPanelItem> ControlPanelItems
        {
            // The collection is created on first access, and its change handler is attached only
            // once, at the same time.
            get 
            {
                if (controlPanelItems == null)
                {
                    controlPanelItems = new ObservableCollection<IControlPanelItem>();
                    controlPanelItems.CollectionChanged += new NotifyCollectionChangedEventHandler(OnControlPanelItemsCollectionChanged);
                }
                return controlPanelItems; 
            }
        }

        /// <summary>
        /// Content added as a FrameworkElement gets this grid as its DataContext, so its bindings
        /// resolve against the grid. Content that is removed has the DataContext cleared, which
        /// drops that binding to the grid. Content that is not a FrameworkElement is left alone.
        /// </summary>
        private void OnControlPanelItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    IControlPanelItem controlPanelItem = item as IControlPanelItem;
                    if (controlPanelItem != null)
                    {
                        FrameworkElement frameworkElement = controlPanelItem.Content as FrameworkElement;
                        if (frameworkElement != null)
                        {
                            frameworkElement.DataContext = this;
                        }
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    IControlPanelItem controlPanelItem = item as IControlPanelItem;
                    if (controlPanelItem != null)
                    {
                        FrameworkElement frameworkElement = controlPanelItem.Content as FrameworkElement;
                        if (frameworkElement != null)
                        {
                            frameworkElement.DataContext = null;
                        }
                    }
                }
            }
        }

        #region Fields

        private AggregateResultCollection aggregateResults = new AggregateResultCollection();
        private List<Action> initColumnWidthActions = new List<Action>();
        /// <summary>
        /// Holds a reference to the collection of Rows
        /// </summary>
        private HashSet<GridViewRowItem> rowTrackingRoot = new HashSet<GridViewRowItem>();

        /// <summary>
        /// Holds a reference to the collection of recycled Rows.
        /// </summary>
        private HashSet<GridViewRowItem> recycledTracikingRoot = new HashSet<GridViewRowItem>();

        #endregion

        public GridViewDataControl()
        {
            this.InternalColumns = new GridViewColumnCollectionInternal(this);
            this.InternalColumns.CollectionChanged += this.OnColumnsChanged;
            this.ColumnGroups = new ObservableCollection<GridViewColumnGroup>();

            // Registered with handledEventsToo set to true, so the mouse-up is still seen when a
            // child element has already handled it.
            this.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnAnyMouseUp), true);

            // Row details start collapsed. The callbacks route the details' loading, unloading and
            // visibility changes back into this control.
            this.rowDetailsProvider = new DetailsProvider(null, Visibility.Collapsed, null, false,
                    new Action<FrameworkElement>(this.OnLoadingRowDetails),
                    new Action<FrameworkElement>(this.OnUnloadingRowDetails),
                    new Func<Visibility?, bool>(this.OnRowDetailsVisibilityChanging),
                    new Action<FrameworkElement>(this.OnRowDetailsVisibilityChanged));
            
            this.ItemStorage = new ItemAttachedStorage();
            this.ItemHeightsStorage = new ItemDataCellPresenterHeightStorage();
            this.CellSelection = new CellSelectionHandler(this);
            this.SelectionDispatcher = new CellAndRowSelectionDispatcher(this);
            this.SelectionDrag = new SelectionDrag(this);
            this.CellLocator = new DefaultCellLocator(this);

            this.InitializeCultureInfo();
            this.InitializeGroupCount();
            this.InitializeSelectionMode();
            // The composite selection is created after the cell selection, the dispatcher and the
            // selection mode have been set up.
            this.Selection = new CompositeSelectionHandler(this);

            this.GroupDescriptors.CollectionChanged += this.OnGroupDescriptorsCollectionChanged;
            this.GroupDescriptors.ItemChanged += this.GroupDescriptors_ItemChanged;

            this.BindLanguagePropertyRelay();

            this.Loaded += this.OnLoaded;
            this.Unloaded += this.OnUnloaded;
        }

        /// <summary>
        /// Items shown in rows that do not implement INotifyPropertyChanged get other
        /// subscriptions, so their changes can still be picked up. Null items are skipped.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.VirtualizingPanel != null)
            {
                foreach (GridViewRow item in this.VirtualizingPanel.Children.OfType<GridViewRow>())
                {
                    INotifyPropertyChanged notifyPropertyChanged = item.Item as INotifyPropertyChanged;
                    if (notifyPropertyChanged == null && item.Item != null)
                    {
                        this.AddIctdSubscriptions(item.Item);
                    }
                }
            }

            if (this.propertyChangedCheckerTimer == null)
            {
                this.propertyChangedCheckerTimer = new DispatcherTimer();
                // 25000 ticks are 2.5 ms, because one tick is 100 ns. The timer is only created
                // when none exists, so a repeated Loaded does not start a second one.
                this.propertyChangedCheckerTimer.Interval = TimeSpan.FromTicks(25000);
                this.propertyChangedCheckerTimer.Tick += new EventHandler(this.PropertyChangedCheckerTimer_Tick);
                this.propertyChangedCheckerTimer.Start();
            }

            // Touch support is registered only once per element.
            if (TouchManager.GetTouchableElement(this) == null)
            {
                GridViewTouchableElement.RegisterTouch(this);
            }
        }

        /// <summary>
        /// The timer is stopped, unhooked and released on unload. A later Loaded then creates a
        /// fresh timer.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.ClearPropertyDescriptorValueChangedSubscriptions();
            if (this.propertyChangedCheckerTimer != null)
            {
                this.propertyChangedCheckerTimer.Stop();
                this.propertyChangedCheckerTimer.Tick -= this.PropertyChangedCheckerTimer_Tick;
                this.propertyChangedCheckerTimer = null;
            }
        }

        #region dp's
        #region ShowInsertRow

        /// <summary>
        /// Gets or sets a value determining whether the Insert Row will be shown in the GridView control.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This property is obsolete. Please, use the NewRowPosition=\"Top\"")]
        public bool ShowInsertRow
        {
            get
            {
                return (bool)GetValue(ShowInsertRowProperty);
            }
            set
            {
                this.SetValue(ShowInsertRowProperty, value);
            }
        }

        public GridViewNewRowPosition NewRowPosition
        {
            get { return (GridViewNewRowPosition)GetValue(NewRowPositionProperty); }
            set { this.SetValue(NewRowPositionProperty, value); }
        }

        /// <summary>
        /// The obsolete ShowInsertRow maps to Top only while NewRowPosition is None. An explicit
        /// NewRowPosition always wins.
        /// </summary>
        internal GridViewNewRowPosition EffectiveNewRowPosition
        {
            get
            {
                if (this.ShowInsertRow && this.NewRowPosition == GridViewNewRowPosition.None)
                {
                    return GridViewNewRowPosition.Top;
                }

                return this.NewRowPosition;
            }
        }

        private bool IsNewRowVisible
        {
            get
            {
                return this.EffectiveNewRowPosition != GridViewNewRowPosition.None;
            }
        }

        public Visibility FrozenColumnsSplitterVisibility
        {
            get { return (Visibility)GetValue(FrozenColumnsSplitterVisibilityProperty); }
            set { this.SetValue(FrozenColumnsSplitterVisibilityProperty, value); }
        }

        private static void OnShowInsertRowChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewDataControl)target).OnShowInsertRowChanged((bool)args.OldValue, (bool)args.NewValue);
        }

        /// <summary>
        /// The combination is checked first, so an unsupported setting throws before the new row is
        /// added or removed.
        /// </summary>
        protected virtual void OnShowInsertRowChanged(bool oldValue, bool newValue)
        {
            this.ValidateNewRowPositionAndGroupRenderModeCombination();

            if (this.ItemsScrollViewer != null)
            {
                this.ItemsScrollViewer.AddOrRemoveNewRowIfNeeded();
            }

            // A bottom new row needs a new measure pass of the panel so that it is placed after
            // the last item.
            if (this.EffectiveNewRowPosition == GridViewNewRowPosition.Bottom && this.VirtualizingPanel != null)
            {
                this.VirtualizingPanel.InvalidateMeasure();
            }

            this.ChangeVisualState(true);
        }

        private void ValidateNewRowPositionAndGroupRenderModeCombination()
        {
            // The combination is only checked after initialization, so NewRowPosition and
            // GroupRenderMode can be set in any order during loading. Any later change that leaves
            // Bottom together with a non-Flat mode throws.
            if (this.isInitialized
                && this.GroupRenderMode != Telerik.Windows.Controls.GridView.GroupRenderMode.Flat
                && this.NewRowPosition == GridViewNewRowPosition.Bottom)
            {
                throw new NotSupportedException("NewRowPosition Bottom is supported only when GroupRenderMode is Flat.");
            }
        }

        /// <summary>
        /// Position changes take the same path as ShowInsertRow changes. The old and new values
        /// passed along are not the real values, and the handler reads the current properties
        /// instead.
        /// </summary>
        private static void OnNewRowPositionChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewDataControl)target).OnShowInsertRowChanged(false, false);
        }
        #endregion
        #region CanUserResizeRows

        public bool CanUserResizeRows
        {
            get { return (bool)this.GetValue(CanUserResizeRowsProperty); }
            set { this.SetValue(CanUserResizeRowsProperty, value); }
        }

        #endregion CanUserResizeRows

        #region CurrentColumn

        private static object CurrentColumnCoerce(DependencyObject d, object baseValue)
        {
            GridViewDataControl dataControl = (GridViewDataControl)d;
            int index = -1;
            if (baseValue == null)
            {
                return baseValue;
            }

            if (dataControl.Columns != null)
            {
                index = dataControl.Columns.IndexOf(baseValue as GridViewColumn);
            }

            if (index >= 0)
            {
                return baseValue;
            }

            // A column that is not in Columns is coerced back to the unset value rather than kept,
            // so CurrentColumn can only hold null or a column this grid owns. Null passes through
            // untouched and clears the current column.
            return GridViewDataControl.UnsetValue;
        }

        private static void CurrentColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)d;

            // The value is read back from the property, not taken from e.NewValue, so it reflects
            // the value after coercion.
            GridViewColumn column = d.GetValue(e.Property) as GridViewColumn;

            // Clearing CurrentCell first means a cell container from the previous column never
            // stays current after the column changes.
            dataControl.CurrentCell = null;

            if (dataControl.CurrentCellInfo == null || dataControl.CurrentCellInfo.Column != column)
            {
                // The current cell info is rebuilt from the current item and the new column only
                // when its column differs. Assigning the same column again therefore keeps the
                // existing cell info.
                dataControl.CurrentCellInfo = new GridViewCellInfo(dataControl.CurrentItem, column);
            }

            // If the cell info ends up pointing at another column, CurrentColumn is pushed back to
            // match it. This keeps the two properties in step, and the setter re-enters this
            // callback once more with the cell info's column.
            if (dataControl.CurrentCellInfo != null && dataControl.CurrentCellInfo.Column != column)
            {
                dataControl.CurrentColumn = dataControl.CurrentCellInfo.Column;
            }

            dataControl.OnPropertyChanged("CurrentColumn");
        }

        public GridViewColumn CurrentColumn
        {
            get
            {
                return (GridViewColumn)this.GetValue(CurrentColumnProperty);
            }
            set
            {
                this.SetValue(CurrentColumnProperty, value);
            }
        }
        #endregion CurrentColumn

        #region RowIndicatorVisibility

        /// <summary>
        /// Gets or sets the visibility of the RowIndicator.
        /// </summary>
        public Visibility RowIndicatorVisibility
        {
            get
            {
                return (Visibility)GetValue(RowIndicatorVisibilityProperty);
            }
            set
            {
                this.SetValue(RowIndicatorVisibilityProperty, value);
            }
        }

        #endregion RowIndicatorVisibility

        #region RowHeight
        /// <summary>
        /// Gets or sets the height of the rows in the GridView.
        /// </summary>
        public double RowHeight
        {
            get
            {
                return (double)GetValue(RowHeightProperty);
            }
            set
            {
                this.SetValue(RowHeightProperty, value);
            }
        }
        #endregion RowHeight

        #region GroupHeaderTemplate
        /// <summary>
        /// Gets or sets the template that the GridView control uses to display the GroupHeader.
        /// </summary>
        public DataTemplate GroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(GroupHeaderTemplateProperty); }
            set { SetValue(GroupHeaderTemplateProperty, value); }
        }

        #endregion GroupHeaderTemplate

        #region ValidatesOnDataErrors

        /// <summary>
        /// Gets or sets whether the GridView is validating the business entities (inherit IDataErrorInfo) or not.
        /// </summary>
        public GridViewValidationMode ValidatesOnDataErrors
        {
            get
            {
                return (GridViewValidationMode)GetValue(ValidatesOnDataErrorsProperty);
            }
            set
            {
                this.SetValue(ValidatesOnDataErrorsProperty, value);
            }
        }
        #endregion ValidatesOnDataErrors

        #endregion dp's

        #region Row / Cell loaded +

        #region RowLoaded

        /// <summary>
        /// Occurs when a row is loaded on the screen.
        /// </summary>
        public event EventHandler<RowLoadedEventArgs> RowLoaded;

        /// <summary>
        /// Raises the <see cref="RowLoaded"></see> event.
        /// </summary>
        internal void OnRowLoaded(RowLoadedEventArgs e)
        {
            // With no subscribers, nothing is raised.
            if (this.RowLoaded != null)
            {
                this.RowLoaded(this, e);
            }
        }

        #endregion RowLoaded

        #region RowUnloaded

        /// <summary>
        /// Occurs when a row is unloaded from the screen.
        /// </summary>
        public event EventHandler<RowUnloadedEventArgs> RowUnloaded;

        /// <summary>
        /// Raises the <see cref="RowUnloaded"></see> event.
        /// </summary>
        internal void OnRowUnloaded(RowUnloadedEventArgs e)
        {
            if (this.RowUnloaded != null)
            {
                this.RowUnloaded(this, e);
            }
        }
        #endregion RowUnloaded

        #region CellLoaded

        /// <summary>
        /// Occurs when a cell is loaded on the screen (not only visible).
        /// </summary>
        public event EventHandler<CellEventArgs> CellLoaded
        {
            add
            {
                AddHandler(CellLoadedEvent, value);
            }
            remove
            {
                RemoveHandler(CellLoadedEvent, value);
            }
        }

        #endregion CellLoaded

        #region CellUnloaded

        /// <summary>
        /// Occurs when a cell is unloaded from the screen.
        /// </summary>
        public event EventHandler<CellEventArgs> CellUnloaded
        {
            add
            {
                AddHandler(CellUnloadedEvent, value);
            }
            remove
            {
                RemoveHandler(CellUnloadedEvent, value);
            }
        }
        #endregion CellUnloaded

        #endregion Row / Cell loaded


        #region Deleted

        /// <summary>
        /// Occurs before an item is deleted in the underlying data source associated with the GridView.
        /// </summary>
        public event EventHandler<GridViewDeletingEventArgs> Deleting
        {
            add
            {
                this.AddHandler(GridViewDataControl.DeletingEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewDataControl.DeletingEvent, value);
            }
        }

        /// <summary>
        /// Occurs when an item is deleted in the underlying data source.
        /// </summary>
        public event EventHandler<GridViewDeletedEventArgs> Deleted
        {
            add
            {
                this.AddHandler(GridViewDataControl.DeletedEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewDataControl.DeletedEvent, value);
            }
        }

        #endregion Deleted

        #region AddingNewDataItem

        /// <summary>
        /// Occurs before an item gets added.
        /// </summary>
        public event EventHandler<GridViewAddingNewEventArgs> AddingNewDataItem;

        /// <summary>
        /// Raises the <see cref="AddingNewDataItem"/> event.
        /// </summary>
        /// <param name="e">Arguments of the event. You could determine your new item.</param>
        public virtual void OnAddingNewDataItem(GridViewAddingNewEventArgs e)
        {
            // Handlers can supply the new item through the event arguments before it is added.
            if (this.AddingNewDataItem != null)
            {
                this.AddingNewDataItem(this, e);
            }
        }
        #endregion AddingNewDataItem


		internal void RaiseCellUnloaded(CellEventArgs args)
		{
			args.RoutedEvent = GridViewDataControl.CellUnloadedEvent;
			this.RaiseEvent(args);
		}

		internal void RaiseCellLoaded(CellEventArgs args)
		{
			args.RoutedEvent = GridViewDataControl.CellLoadedEvent;
			this.RaiseEvent(args);
		}

		internal static object NewItemPlaceholder
		{
			get
			{
				return GridViewDataControl.newItemPlaceholder;
			}
		}

		private static void OnAutoGenerateColumnsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			GridViewDataControl element = (GridViewDataControl)dependencyObject;
			bool autoGenerate = (bool)e.NewValue;
			if (autoGenerate)
			{
				element.AddAutoGeneratedColumns();
				return;
			}
			element.ClearAutoGeneratedColumns();
		}

		/// <summary>
		/// Gets or sets if the automatic creation of <see cref="GridViewDataColumn"/>s is enabled.
		/// All automatically created columns can be accessed as any other ones through <see cref="GridViewDataControl.Columns"/> collection of <see cref="GridViewDataControl"/>.
		/// </summary>
		public bool AutoGenerateColumns
		{
			get
			{
				return (bool)this.GetValue(GridViewDataControl.AutoGenerateColumnsProperty);
			}
			set
			{
				base.SetValue(GridViewDataControl.AutoGenerateColumnsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the action for inline editing.
		/// </summary>
		public ActionOnLostFocus ActionOnLostFocus
		{
			get
			{
				return (ActionOnLostFocus)this.GetValue(GridViewDataControl.ActionOnLostFocusProperty);
			}
			set
			{
				base.SetValue(GridViewDataControl.ActionOnLostFocusProperty, value);
			}
		}

		private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GridViewDataControl control = (GridViewDataControl)d;
			control.SuggestCommandRequery();
		}

		/// <summary>
		/// Gets or sets an optional <see cref="Binding"/> which controls whether the GridView is ReadOnly. This <see cref="Binding"/> overrides the ReadOnly state for the GridView instance (if ReadOnly is True - it overrides it to False and vice versa).
		/// </summary>
		public Binding IsReadOnlyBinding
		{
			get
			{
				return this.isReadOnlyBinding;
			}
			set
			{
				// The update runs only for a different Binding instance, and the property
				// notification is directed to the column collection.
				if (this.isReadOnlyBinding != value)
				{
					this.isReadOnlyBinding = value;
					this.NotifyPropertyChanged(this, "IsReadOnlyBinding", default(DependencyPropertyChangedEventArgs), UpdateTarget.ColumnCollection);
				}
			}
		}

		/// <summary>
		/// Gets or sets if this Grid is in Edit or Read Only mode.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return (bool)this.GetValue(GridViewDataControl.IsReadOnlyProperty);
			}
			set
			{
				base.SetValue(GridViewDataControl.IsReadOnlyProperty, value);
			}
		}

		/// <summary>
		/// Gets the child tables definitions collection of this <see cref="GridViewDataControl"/>.
		/// This property is not thread-safe. It is recommended to access this property from the UI-thread unless you are 100% sure that the ChildTableDefinitions collection is not changed during your call.
		/// </summary>
		public TableDefinitionCollection ChildTableDefinitions
		{
			get
			{
				var childTableDefinitions = this.TableDefinition.ChildTableDefinitions;
				// The CollectionChanged handler is attached at most once, on the first read that
				// finds a non-null collection. A collection replaced later on TableDefinition
				// would not be subscribed.
				if (childTableDefinitions != null && !this.childTablesCollectionChangedAttached)
				{
					this.childTablesCollectionChangedAttached = true;
					childTableDefinitions.CollectionChanged += this.ChildTables_CollectionChanged;
				}
				return childTableDefinitions;
			}
		}

		private void ChildTables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (this.ItemContainerGenerator != null && this.ItemsHost != null)
			{
				// The row list is copied before it is modified, because clearing properties and
				// refreshing can change the panel's children.
				var rows = this.ItemsHost.Children.OfType<GridViewRow>().ToList();
				rows.ForEach(r =>
				{
					// The expanded state is stored for each data item in ItemStorage, not on the
					// recycled row. Both it and IsExpandable are cleared so that they are
					// recomputed against the new child table set when the generator refreshes.
					ItemStorage.ClearValue(r.Item, GridViewRow.IsExpandedProperty);
					r.ClearValue(GridViewRow.IsExpandableProperty);
				});
				this.ItemContainerGeneratorInternal.Refresh();
			}
		}

		internal void IndentUIToHierarchyExpanders(double indent)
		{
			// An unchanged indent returns early so that the header and footer rows are not
			// realigned for no change.
			if (this.ExpanderIndent == indent)
			{
				return;
			}

			if (this.HeaderRow != null)
			{
				this.HeaderRow.AlignToExpanderRows(indent);
			}

			if (this.FooterRow != null)
			{
				this.FooterRow.AlignToExpanderRows(indent);
			}

			// Setting ExpanderIndent also shifts NonColumnElementsWidth by the difference. For
			// example, moving from 20 to 30 adds 10.
			this.ExpanderIndent = indent;
		}

		/// <summary>
		/// Sets this control's horizontal scroll offset that will be applied to diverse UI part like <see cref="GridViewHeaderRow"/>, <see cref="GridViewFooterRow"/> and <see cref="GridViewNewRow"/>.
		/// It can be useful when moving an item inside the columns which change column indexes and kind. 
		/// </summary>
		/// <param name="horizontalOffset">Horizontal offset.</param>
		internal void UpdateHorizontalOffset(double horizontalOffset)
		{
			if (this.HeaderRow != null)
			{
				this.HeaderRow.SetHorizontalScrollOffset(horizontalOffset);
			}

			if (this.FooterRow != null)
			{
				this.FooterRow.SetHorizontalScrollOffset(horizontalOffset);
			}

			if (this.NewRow != null)
			{
				this.NewRow.SetHorizontalScrollOffset(horizontalOffset);
			}
		}

		internal double? RowIndentationWidth { get; set; }

		internal double? FrozenSplitterWidth { get; set; }
		
		internal double NonColumnElementsWidth
		{
			get
			{
				return this.nonColumnElementsWidth;
			}
			set
			{
				// An assignment of the same value is ignored, so repeating a width causes no
				// change.
				if (this.nonColumnElementsWidth != value)
				{
					this.nonColumnElementsWidth = value;
				}
			}
		}


		internal void InvalidateInternalRowsArrange()
		{
			if (this.HeaderRow != null)
			{
				this.HeaderRow.InvalidateArrange();
			}

			if (this.FooterRow != null)
			{
				this.FooterRow.InvalidateArrange();
			}

			if (this.NewRow != null)
			{
				this.NewRow.InvalidateArrange();
			}
		}

		internal double ExpanderIndent
		{
			get
			{
				return this.expanderIndent;
			}
			set
			{
				if (this.expanderIndent != value)
				{
					// The width is adjusted by the difference before the field is overwritten,
					// because the old value is needed for the subtraction. This keeps only the
					// current indent counted in the width.
					this.NonColumnElementsWidth += (value - this.expanderIndent);
					this.expanderIndent = value;
				}
			}
		}

		internal void InitializeGroupCount()
		{
			if (this.GroupDescriptors != null)
			{
				// The null check reads this.GroupDescriptors, but the count reads
				// base.GroupDescriptors.
				this.GroupCount = base.GroupDescriptors.Count;
			}
		}

		private static void OnCanUserFreezeColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Rows are refreshed only when freezing is turned on. Turning it off leaves the
			// realized rows as they are.
			if ((bool)e.NewValue)
			{
				GridViewDataControl control = (GridViewDataControl)d;
				control.RefreshVisualizedRows();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating what triggers enter the edit mode on a row.
		/// </summary>
		public GridViewEditTriggers EditTriggers
		{
			get
			{
				return (GridViewEditTriggers)this.GetValue(EditTriggersProperty);
			}
			set
			{
				base.SetValue(EditTriggersProperty, value);
			}
		}

		public GridViewCell CurrentCell
		{
			get
			{
				// Resolves the cell container lazily: after the cached container is cleared, the
				// first read looks up the row for the current item, without creating it, and takes
				// the cell at the column's display index. The result stays null while the row is
				// not realized or the cell info is invalid, and it is retried on the next read.
				if ((this.currentCellContainer == null) && (this.CurrentCellInfo != null) && this.CurrentCellInfo.IsValid)
				{
					var row = this.GetRowForItem(this.CurrentCellInfo.Item, false);
					if (row != null)
					{
						if (this.CurrentCellInfo.Column != null)
						{
							this.currentCellContainer = row.TryGetCell(this.CurrentCellInfo.Column.DisplayIndex) as GridViewCell;
						}
					}
				}
				return this.currentCellContainer;
			}

			// Clearing the container also clears the cached focusable controls and the row-detail
			// focus flag. These belong to the old cell and would send keyboard navigation to stale
			// elements.
			private set
			{
				this.currentCellContainer = value;
				this.FocusableControls = null;
				this.FocusIsInRowDetail = false;
			}
		}

		/// <summary>
		/// Gets or sets the currently focused cell.
		/// </summary>
		public GridViewCellInfo CurrentCellInfo
		{
			get
			{
				if (this.currentCellInfo == null && this.CurrentItem != null && this.CurrentColumn != null)
				{
					this.currentCellInfo = new GridViewCellInfo(this.CurrentItem, this.CurrentColumn);
				}
				return this.currentCellInfo;
			}
			set
			{
				// A null value is always applied, which clears the current cell. A non-null value
				// is applied only when it differs from the stored info and the pending edit, if
				// any, commits. Otherwise the assignment is dropped and no event is raised.
				var performUpdate = true;
				if (value != null)
				{
					if (!value.Equals(this.currentCellInfo) && this.OnCurrentCellInfoChanging(this.currentCellInfo, value))
					{
						// The old cell loses its current flag here, before the info is replaced.
						// After the replacement, CurrentCell resolves against the new info and
						// could no longer reach the old container.
						if(this.CurrentCell != null)
						{
							this.CurrentCell.IsCurrent = false;
						}
					}
					else 
					{
						performUpdate = false;
					}
				}
				
				if(performUpdate)
				{
					// The old cell is captured before the container is reset. Reading CurrentCell
					// after the null assignment re-resolves it from the new info, so the changed
					// event receives both the old and the new container.
					var oldCell = this.CurrentCell;
					this.currentCellInfo = value;
					this.CurrentCell = null;
					this.OnCurrentCellInfoChanged(this.currentCellInfo);
					this.RaiseCurrentCellChangedEvent(oldCell, this.CurrentCell);
					this.OnPropertyChanged("CurrentCell");
				}
			}
		}

		private bool OnCurrentCellInfoChanging(GridViewCellInfo oldCell, GridViewCellInfo newCell)
		{
			// While editing, moving to another cell must commit first. A false result from the
			// commit vetoes the move. The edit resumes on the new cell only when it is on a
			// different item; a move within the same row passes false. A null old or new cell
			// counts as a different item.
			if (this.IsInEditMode)
			{
				var beginEdit = true;
				if (newCell != null && oldCell != null)
				{
					beginEdit = newCell.Item != oldCell.Item;
				}
				return this.CommitCellEdit(this.CurrentCell, beginEdit);
			}
			return true;
		}

		private void OnCurrentCellInfoChanged(GridViewCellInfo currentCell)
		{
			if (currentCell == null)
			{
				return;
			}

			// The column is synchronized only when it differs, so assigning CurrentColumn does not
			// trigger redundant change handling.
			if (this.CurrentColumn != currentCell.Column)
			{
				this.CurrentColumn = currentCell.Column;
			}

			if (currentCell.IsValid)
			{
				// This lookup passes true, unlike the getter's false, so the row for the item is
				// obtained even when its container has to be brought into view or created, and it
				// can then mark its current cell.
				GridViewRow row = this.GetRowForItem(currentCell.Item, true);
				if (row != null)
				{
					row.UpdateCurrentCell();
				}
			}
		}

		internal bool IsCurrentCellInfoValid()
		{
			if (this.CurrentCellInfo == null)
			{
				return false;
			}

			return this.CurrentCellInfo.IsValid;
		}

		/// <exclude/>
		protected override void OnCurrentItemChanged()
		{
			// The cached container belongs to the previous item, so it is dropped before the
			// checks. As a result, CurrentCell in the condition below is re-resolved from the
			// existing CellInfo.
			this.CurrentCell = null;
			// The && binds tighter than ||. A new info is built when none exists, or when its item
			// differs from CurrentItem and the resolved cell is either missing or has a valid
			// parent row.
			if (this.CurrentCellInfo == null || (this.CurrentCellInfo.Item != this.CurrentItem)
				&& (this.CurrentCell == null || (this.CurrentCell != null && this.CurrentCell.ParentRowValid)))
			{
				this.CurrentCellInfo = new GridViewCellInfo(this.CurrentItem, this.CurrentColumn);
			}

			// If the info was kept, for example because an edit commit vetoed the change,
			// CurrentItem is pushed back to the info's item. This keeps the two in agreement, at
			// the cost of undoing the item change.
			if (this.CurrentCellInfo != null && this.CurrentCellInfo.Item != this.CurrentItem)
			{
				this.CurrentItem = this.CurrentCellInfo.Item;
			}
		}

		/// <summary>
		/// Gets the group levels of the grid.
		/// </summary>
		public int GroupCount
		{
			get
			{
				return (int)this.GetValue(GridViewDataControl.GroupCountProperty);
			}
			internal set
			{
				this.SetValue(GridViewDataControl.GroupCountProperty, value);
			}
		}


		private static void OnGroupCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var grid = d as GridViewDataControl;
			// The cached indentation width depends on the number of group levels, so it is reset
			// for recalculation.
			grid.RowIndentationWidth = null;
		}

		private static void CanUserReorderColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The column headers are notified before this control's own property change is raised.
			GridViewDataControl.OnNotifyColumnHeaderPropertyChanged(d, e);
			var element = (GridViewDataControl)d;
			element.OnPropertyChanged("CanUserReorderColumns");
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the user can change the sorting
		/// for a <see cref="RadGridView"/> by changing group headers. 
		/// </summary>
		public bool CanUserSortGroups
		{
			get { return (bool)GetValue(CanUserSortGroupsProperty); }
			set { SetValue(CanUserSortGroupsProperty, value); }
		}

		private static void OnLanguagePropertyRelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GridViewDataControl dataControl = d as GridViewDataControl;
			// The culture is updated before measure and arrange are invalidated, so the next
			// layout pass formats text with the new language.
			dataControl.UpdateCultureInfoIfNeeded();

			dataControl.InvalidateMeasure();
			dataControl.InvalidateArrange();
		}

		/// <summary>
		/// Gets or sets a boolean value indicating whether the RadGridView will use current language in LocalizationManager.  
		/// If this value is true the RadGridView will subscribe for Language changes and apply culture-specific aggregates automatically.
		/// </summary>
		public bool IsLocalizationLanguageRespected
		{
			get { return (bool)GetValue(IsLocalizationLanguageRespectedProperty); }
			set { SetValue(IsLocalizationLanguageRespectedProperty, value); }
		}

		private static void OnIsLocalizationLanguageRespectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GridViewDataControl dataControl = d as GridViewDataControl;
			if (dataControl != null)
			{
				dataControl.InitializeCultureInfo();
			}
		}

		private static void DataLoadModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GridViewDataControl dataControl = d as GridViewDataControl;
			if (dataControl != null && dataControl.Items != null)
			{
				// Asynchronous loading is switched on only for DataLoadMode.Asynchronous. Any
				// other mode makes the items collection synchronous. The update is skipped while
				// Items is null.
				dataControl.Items.IsAsynchronous = dataControl.DataLoadMode == DataLoadMode.Asynchronous;
			}
		}

		private static void OnHeaderRowStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{            
			GridViewDataControl dataControl = d as GridViewDataControl;
			if (dataControl != null)
			{
				// The header row already exists outside the recycled rows, so it is restyled
				// directly. The visualized rows are then refreshed as well.
				if(dataControl.HeaderRow != null)
				{
					dataControl.HeaderRow.ApplyStyle();
				}

				dataControl.RefreshVisualizedRows();
			}
		}

		private static void OnFooterRowStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GridViewDataControl dataControl = d as GridViewDataControl;
			if (dataControl != null)
			{
				if(dataControl.FooterRow != null)
				{
					dataControl.FooterRow.ApplyStyle();
				}

				dataControl.RefreshVisualizedRows();
			}
		}

		/// <summary>
		/// Gets or sets the style applied to the header row.
		/// </summary>
		public Style HeaderRowStyle
		{
			get { return (Style)GetValue(HeaderRowStyleProperty); }
			set { SetValue(HeaderRowStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the style applied to the footer row.
		/// </summary>
		public Style FooterRowStyle
		{
			get { return (Style)GetValue(FooterRowStyleProperty); }
			set { SetValue(FooterRowStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the style to be applied to the group footer rows.
		/// </summary>
		public Style GroupFooterRowStyle
		{
			get { return (Style)this.GetValue(GridViewDataControl.GroupFooterRowStyleProperty); }
			set { this.SetValue(GridViewDataControl.GroupFooterRowStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the style selector used to apply a style to the group footer rows.
		/// </summary>
		public StyleSelector GroupFooterRowStyleSelector
		{
			get { return (StyleSelector)this.GetValue(GridViewDataControl.GroupFooterRowStyleSelectorProperty); }
			set { this.SetValue(GridViewDataControl.GroupFooterRowStyleSelectorProperty, value); }
		}

		internal static void OnRowStylePropertyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GridViewDataControl.FixMemoryLeakOnDataTemplateChanged(d, e);
			AppearancePropertyChanged(d, e);
		}

		/// <summary>
		/// Gets or sets the style that indicates the appearance and behavior of a <see cref='Telerik.Windows.Controls.GridView.GridViewRow'/>..
		/// </summary>
		public Style RowStyle
		{
			get { return (Style)GetValue(RowStyleProperty); }
			set { SetValue(RowStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the style selector that switches the style of the rows.
		/// </summary>
		public StyleSelector RowStyleSelector
		{
			get { return (StyleSelector)this.GetValue(RowStyleSelectorProperty); }
			set { this.SetValue(RowStyleSelectorProperty, value); }
		}

		/// <summary>
		/// Gets or sets the style selector that switches the style of the alternated rows.
		/// </summary>
		public StyleSelector AlternateRowStyleSelector
		{
			get { return (StyleSelector)this.GetValue(AlternateRowStyleSelectorProperty); }
			set { this.SetValue(AlternateRowStyleSelectorProperty, value); }
		}

        private static void OnNewRowStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl.FixMemoryLeakOnDataTemplateChanged(d, e);

            GridViewDataControl dataControl = d as GridViewDataControl;
            if (dataControl != null)
            {
                if (dataControl.NewRow != null)
                {
                    dataControl.NewRow.ApplyStyle();
                }

                dataControl.RefreshVisualizedRows();
            }
        }

        /// <summary>
        /// Gets or sets the style applied to the new row.
        /// </summary>
        public Style NewRowStyle
        {
            get { return (Style)GetValue(NewRowStyleProperty); }
            set { SetValue(NewRowStyleProperty, value); }
        }

		/// <summary>
		/// Gets or sets the style of an hierarchy expand button.
		/// </summary>
		public Style HierarchyExpandButtonStyle
		{
			get { return (Style)this.GetValue(GridViewDataControl.HierarchyExpandButtonStyleProperty); }
			set { this.SetValue(GridViewDataControl.HierarchyExpandButtonStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the style selector that switches the style of the hierarchy expand buttons.
		/// </summary>
		public StyleSelector HierarchyExpandButtonStyleSelector
		{
			get { return (StyleSelector)this.GetValue(GridViewDataControl.HierarchyExpandButtonStyleSelectorProperty); }
			set { this.SetValue(GridViewDataControl.HierarchyExpandButtonStyleSelectorProperty, value); }
		}

		/// <summary>
		/// Gets or sets the styles applied to the GroupPanel.
		/// </summary>
		public Style GroupPanelStyle
		{
			get
			{
				return (Style)this.GetValue(GridViewDataControl.GroupPanelStyleProperty);
			}
			set
			{
				this.SetValue(GridViewDataControl.GroupPanelStyleProperty, value);
			}
		}

		private static void OnGroupPanelStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GridViewDataControl.FixMemoryLeakOnDataTemplateChanged(d, e);

			var grid = (GridViewDataControl)d;
			if (grid.GroupPanel != null)
			{
				grid.GroupPanel.Style = grid.GroupPanelStyle;
			}
		}

		/// <summary>
		/// Gets or sets the styles applied to the group panel items.
		/// </summary>
		public Style GroupPanelItemStyle
		{
			get
			{
				return (Style)this.GetValue(GridViewDataControl.GroupPanelItemStyleProperty);
			}
			set
			{
				this.SetValue(GridViewDataControl.GroupPanelItemStyleProperty, value);
			}
		}

		private static void OnGroupPanelItemStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GridViewDataControl.FixMemoryLeakOnDataTemplateChanged(d, e);

			var grid = (GridViewDataControl)d;
			if (grid.GroupPanel != null)
			{
				grid.GroupPanel.ItemContainerStyle = grid.GroupPanelItemStyle;
			}
		}

		public DataTemplate ScrollPositionIndicatorTemplate
		{
			get { return (DataTemplate)GetValue(ScrollPositionIndicatorTemplateProperty); }
			set { SetValue(ScrollPositionIndicatorTemplateProperty, value); }
		}

		internal static void OnAlternateRowStylePropertyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GridViewDataControl.FixMemoryLeakOnDataTemplateChanged(d, e);
			AppearancePropertyChanged(d, e);
		}

		/// <summary>
		/// Gets or sets the style for alternating rows.
		/// </summary>
		public Style AlternateRowStyle
		{
			get { return (Style)GetValue(AlternateRowStyleProperty); }
			set { SetValue(AlternateRowStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the alternating row background.
		/// </summary>
		public Brush AlternateRowBackground
		{
			get { return (Brush)GetValue(AlternateRowBackgroundProperty); }
			set { SetValue(AlternateRowBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the group row style.
		/// </summary>
		public Style GroupRowStyle
		{
			get { return (Style)GetValue(GroupRowStyleProperty); }
			set { SetValue(GroupRowStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the style selector determining the style of the grouping rows of the RadGridView.
		/// The PropertyGroupDescription.Description property is available in the style selector.
		/// </summary>
		public StyleSelector GroupRowStyleSelector
		{
			get { return (StyleSelector)this.GetValue(GridViewDataControl.GroupRowStyleSelectorProperty); }
			set { this.SetValue(GridViewDataControl.GroupRowStyleSelectorProperty, value); }
		}

		internal static void AppearancePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GridViewDataControl dataControl = d as GridViewDataControl;
			if (dataControl != null)
			{
				dataControl.RefreshVisualizedRows();
			}
		}

		/// <summary>
		/// Occurs when the <see cref="RadGridView"/> is in the process of loading data.
		/// </summary>
		public event EventHandler<GridViewDataLoadingEventArgs> DataLoading;

		/// <summary>
		/// Occurs when the <see cref="RadGridView"/> finishes loading data.
		/// </summary>
		public event EventHandler<EventArgs> DataLoaded;

		/// <summary>
		/// Occurs when a resizing operation on a <see cref="GridViewRow"/> is in progress.
		/// </summary>
		public event EventHandler<RowResizingEventArgs> RowResizing;

		/// <summary>
		/// Occurs on completion of a <see cref="GridViewRow"/> resizing operation.
		/// </summary>
		public event EventHandler<RowResizedEventArgs> RowResized;

		/// <summary>
		/// Occurs during an export operation. 
		/// Fired twice - before and after the export of an item (GridViewRow, GridViewCell, etc...).
		/// Can be used to achieve more complex customizations for your exported documents.
		/// </summary>
		public event EventHandler<GridViewElementExportingEventArgs> ElementExporting;

		/// <summary>
		/// Occurs after the export of an item (row, cell, etc...) is complete.
		/// </summary>
		public event EventHandler<GridViewElementExportedEventArgs> ElementExported;

		/// <summary>
		/// Raised when the system is initializing styles in the Excel ML namespace.
		/// </summary>
		public event EventHandler<ExcelMLStylesEventArgs> InitializingExcelMLStyles;

		/// <summary>
		/// Occurs before a selected cell is actually placed into edit mode.
		/// Can be cancelled.
		/// </summary>
		public event EventHandler<GridViewBeginningEditRoutedEventArgs> BeginningEdit
		{
			add
			{
				this.AddHandler(BeginningEditEvent, value);
			}
			remove
			{
				this.RemoveHandler(BeginningEditEvent, value);
			}
		}


        /// <summary>
        /// Raised after the current cell is changed. The current cell of a <see cref="GridViewDataControl"/> is the cell of the row of the current item,
        /// that is one of the span of the current column or the current column if the current column does not have an associated cell.
        /// </summary>
        /// <values><see cref="EventHandler{RoutedEventArgs}"/>.</values>
        public event EventHandler<GridViewCurrentCellChangedEventArgs> CurrentCellChanged
        {
            add
            {
                this.AddHandler(CurrentCellChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(CurrentCellChangedEvent, value);
            }
        }
        /// <summary>
        /// Raised after the row in edit mode is validated. Can be either because the row was successfully validated or because it was canceled or committed.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GridViewRowValidatedEventArgs> RowValidated
        {
            add
            {
                this.AddHandler(RowValidatedEvent, value);
            }
            remove
            {
                this.RemoveHandler(RowValidatedEvent, value);
            }
        }
        /// <summary>
        /// Raised after the cell in edit mode is validated. Can be either because the cell was successfully validated or because it was canceled or committed.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GridViewCellValidatedEventArgs> CellValidated
        {
            add
            {
                this.AddHandler(CellValidatedEvent, value);
            }
            remove
            {
                this.RemoveHandler(CellValidatedEvent, value);
            }
        }
        /// <summary>
        /// The GridView raises the CellValidating event each time the value of a cell is about to change. Handle this event to validate the new cell value before it is set to its cell.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GridViewCellValidatingEventArgs> CellValidating
        {
            add
            {
                this.AddHandler(CellValidatingEvent, value);
            }
            remove
            {
                this.RemoveHandler(CellValidatingEvent, value);
            }
        }
        /// <summary>
        /// Raised when a row has changed and the GridView is about to validate the row values.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GridViewRowValidatingEventArgs> RowValidating
        {
            add
            {
                this.AddHandler(RowValidatingEvent, value);
            }
            remove
            {
                this.RemoveHandler(RowValidatingEvent, value);
            }
        }
        /// <summary>
        /// Raised when the current cell is exiting edit mode.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GridViewCellEditEndedEventArgs> CellEditEnded
        {
            add
            {
                this.AddHandler(CellEditEndedEvent, value);
            }
            remove
            {
                this.RemoveHandler(CellEditEndedEvent, value);
            }
        }
        /// <summary>
        /// Raised when the current row is exiting edit mode.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GridViewRowEditEndedEventArgs> RowEditEnded
        {
            add
            {
                this.AddHandler(RowEditEndedEvent, value);
            }
            remove
            {
                this.RemoveHandler(RowEditEndedEvent, value);
            }
        }
        /// <summary>
        /// Raised after a row is activated. Active rows are the ones that display indicators to the left of them so that they are clearly visible.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<RowEventArgs> RowActivated
        {
            add
            {
                this.AddHandler(RowActivatedEvent, value);
            }
            remove
            {
                this.RemoveHandler(RowActivatedEvent, value);
            }
        }
        /// <summary>
        /// Raised after when a row is collapsed or expanded.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<RowEventArgs> RowIsExpandedChanged
        {
            add
            {
                this.AddHandler(RowIsExpandedChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(RowIsExpandedChangedEvent, value);
            }
        }
        internal void RaiseRowIsExpandedChanged(GridViewRow row)
        {
            RowEventArgs args = new RowEventArgs(RowIsExpandedChangedEvent, this, row);
            this.RaiseEvent(args);
        }
        /// <summary>
        /// Raised before the row is collapsed or expanded.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<RowCancelEventArgs> RowIsExpandedChanging
        {
            add
            {
                this.AddHandler(RowIsExpandedChangingEvent, value);
            }
            remove
            {
                this.RemoveHandler(RowIsExpandedChangingEvent, value);
            }
        }
        internal bool RaiseRowIsExpandedChanging(GridViewRow row)
        {
            var args = new RowCancelEventArgs(RowIsExpandedChangingEvent, this, row);
            this.RaiseEvent(args);
            // Returns true when a handler canceled the expand or collapse, so the caller must not
            // change the state.
            return args.Cancel;
        }
        /// <summary>
        /// Raised when the IsExpanded property of a GroupRow changes.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GroupRowEventArgs> GroupRowIsExpandedChanged
        {
            add
            {
                this.AddHandler(GroupRowIsExpandedChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(GroupRowIsExpandedChangedEvent, value);
            }
        }
        internal void RaiseGroupRowIsExpandedChanged(IGroupRow row)
        {
            GroupRowEventArgs args = new GroupRowEventArgs(GroupRowIsExpandedChangedEvent, this, row);
            this.RaiseEvent(args);
        }
        /// <summary>
        /// Raised when the IsExpanded property of a GroupRow is about to change.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GroupRowCancelEventArgs> GroupRowIsExpandedChanging
        {
            add
            {
                this.AddHandler(GroupRowIsExpandedChangingEvent, value);
            }
            remove
            {
                this.RemoveHandler(GroupRowIsExpandedChangingEvent, value);
            }
        }
        internal bool RaiseGroupRowIsExpandedChanging(IGroupRow row)
        {
            var args = new GroupRowCancelEventArgs(GroupRowIsExpandedChangingEvent, this, row);
            this.RaiseEvent(args);
            // Returns true when a handler canceled the group expansion change.
            return args.Cancel;
        }

        /// <summary>
        /// Gets a collection of group descriptors used to define the logical structure for grouping items in the <see cref="GridView"/> control.
        /// </summary>
        /// <value>The <see cref="GroupDescriptors"/> collection.</value>
        public GroupDescriptorCollection GroupDescriptors
        {
            get
            {
                // Null until the Items collection exists. SortDescriptors behaves the same way.
                return this.Items == null ? null : this.Items.GroupDescriptors;
            }
        }

        /// <summary>
        /// Gets the sort descriptors collection.
        /// </summary>
        /// <value>The sort descriptors.</value>
        public SortDescriptorCollection SortDescriptors
        {
            get
            {
                return this.Items == null ? null : this.Items.SortDescriptors;
            }
        }

        /// <summary>
        /// Defers the refresh of the view.
        /// </summary>
        /// <returns>A disposable DefferedRefreshSession object.</returns>
        public IDisposable DeferRefresh()
        {
            // Returns null when there is no collection view. A using block accepts a null
            // resource, so callers can still wrap it.
            return this.Items.CollectionView != null ? this.Items.DeferRefresh() : null;
        }

        internal void OnDataLoaded(EventArgs e)
        {
            if (this.DataLoaded != null)
            {
                this.DataLoaded(this, e);
            }
        }

        private void PropertyChangedCheckerTimer_Tick(object sender, EventArgs e)
        {
            // Timer tick that flushes property changes collected from data items, so a burst of
            // notifications turns into one refresh per item instead of one per notification.
            if (this.ObjectsPropertiesChanged.Count > 0)
            {
                foreach (object item in this.ObjectsPropertiesChanged.Keys)
                {
                    var row = this.GetRowForItem(item);
                    if (row != null)
                    {
                        if (this.ObjectsPropertiesChanged[item].Where(x => !x.Handled).Count() > 1)
                        {
                            // When more than one unhandled property change is queued for an item,
                            // the row is told about all of them at once and every bound cell
                            // rebuilds its content from the item. The current cell of a row in
                            // edit mode is skipped so the editor the user is typing in is not
                            // replaced.
                            row.ProcessDataItemPropertyChanged(this, item, this.ObjectsPropertiesChanged[item].Where(x => !x.Handled).Select(x => x.PropertyName));
                            foreach (GridViewCellBase cell in row.Cells)
                            {
                                if (this.RowInEditMode != null && this.CurrentCell == cell)
                                {
                                    continue;
                                }

                                var column = cell.Column as GridViewBoundColumnBase;
                                var gridViewCell = cell as GridViewCell;
                                if (column != null && gridViewCell != null)
                                {
                                    gridViewCell.Content = column.CreateCellElement(gridViewCell, item);
                                }
                            }
                        }
                        else
                        {
                            // With a single pending change only that property is forwarded, and it
                            // is marked handled so it is not forwarded again if the same entry is
                            // seen before the clear below.
                            var properties = this.ObjectsPropertiesChanged[item].FirstOrDefault(x => !x.Handled);
                            if (properties != null)
                            {
                                row.ProcessDataItemPropertyChanged(this, row.Item, properties.PropertyName);
                                properties.Handled = true;
                            }
                        }
                    }
                }
                // Every queued change is dropped after one pass, including items whose row is not
                // realized. A row created later reads current values anyway, so nothing is
                // replayed for it.
                this.ObjectsPropertiesChanged.Clear();
            }
        }

        internal void OnRowResizing(RowResizingEventArgs e)
        {
            if (this.RowResizing != null)
            {
                this.RowResizing(this, e);
            }
        }

        internal void OnRowResized(RowResizedEventArgs e)
        {
            if (this.RowResized != null)
            {
                this.RowResized(this, e);
            }
        }

        internal void OnDataLoading(GridViewDataLoadingEventArgs e)
        {
            EventHandler<GridViewDataLoadingEventArgs> eh = this.DataLoading;

            // A child table with no DataLoading handler of its own takes the handler of its parent
            // grid. The handler is also stored on this control, so later loads use it directly
            // without going back to the parent.
            if (this.ParentRow != null && this.ParentRow.GridViewDataControl != null && eh == null &&
                this.ParentRow.GridViewDataControl.DataLoading != null)
            {
                eh = this.DataLoading = this.ParentRow.GridViewDataControl.DataLoading;
            }

            if (eh != null)
            {
                eh(this, e);
            }
        }

        internal void OnElementExporting(GridViewElementExportingEventArgs e)
        {
            if (this.ElementExporting != null)
            {
                this.ElementExporting(this, e);
            }
        }

        internal void OnElementExported(GridViewElementExportedEventArgs e)
        {
            if (this.ElementExported != null)
            {
                this.ElementExported(this, e);
            }
        }

        internal void OnInitializingExcelMLStyles(ExcelMLStylesEventArgs e)
        {
            if (this.InitializingExcelMLStyles != null)
            {
                this.InitializingExcelMLStyles(this, e);
            }
        }

        internal ScrollPositionIndicator ScrollIndicator
        {
            get
            {
                if (this.scrollIndicator == null)
                {
                    // The template part is looked up lazily and cached once found. It stays null
                    // while the template lacks the part, and the lookup is repeated on later
                    // reads.
                    this.scrollIndicator = this.GetTemplateChild("PART_ScrollPositionIndicator") as ScrollPositionIndicator;
                }

                return this.scrollIndicator;
            }
        }

        internal void UpdateScrollIndicator(bool isScrolling, int itemIndex)
        {
            this.LayoutStrategy.UpdateScrollIndicator(isScrolling, itemIndex);
        }   

        /// <summary>
        /// Identifies the Telerik.Windows.Controls.GridView.GridView.DataLoadMode dependency property.
        /// </summary>
        /// <returns>The identifier for the DataLoadMode dependency property.</returns>
        public DataLoadMode DataLoadMode
        {
            get { return (DataLoadMode)this.GetValue(DataLoadModeProperty); }
            set
            {
                this.SetValue(DataLoadModeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="GridViewDataControl.IsBusy"/> dependency property.
        /// </summary>
        public bool IsBusy
        {
            get { return (bool)this.GetValue(GridViewDataControl.IsBusyProperty); }
            set { this.SetValue(GridViewDataControl.IsBusyProperty, value); }
        }

        /// <summary>
        /// Identifies the HierarchyChildTemplate property.
        /// </summary>
        public DataTemplate HierarchyChildTemplate
        {
            get { return (DataTemplate)this.GetValue(GridViewDataControl.HierarchyChildTemplateProperty); }
            set { this.SetValue(GridViewDataControl.HierarchyChildTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the HierarchyChildTemplateSelector property.
        /// </summary>
        public DataTemplateSelector HierarchyChildTemplateSelector
        {
            get { return (DataTemplateSelector)this.GetValue(GridViewDataControl.HierarchyChildTemplateSelectorProperty); }
            set { this.SetValue(GridViewDataControl.HierarchyChildTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Identifies the CanUserReorderColumns dependency property.
        /// </summary>
        public bool CanUserReorderColumns
        {
            get { return (bool)this.GetValue(GridViewDataControl.CanUserReorderColumnsProperty); }
            set { this.SetValue(GridViewDataControl.CanUserReorderColumnsProperty, value); }
        }

        /// <summary>
        /// Identifies the CanUserFreezeColumns dependency property.
        /// </summary>
        public bool CanUserFreezeColumns
        {
            get { return (bool)this.GetValue(GridViewDataControl.CanUserFreezeColumnsProperty); }
            set { this.SetValue(GridViewDataControl.CanUserFreezeColumnsProperty, value); }
        }

        /// <summary>
        /// Identifies the CanUserSortColumns dependency property.
        /// </summary>
        public bool CanUserSortColumns
        {
            get { return (bool)this.GetValue(GridViewDataControl.CanUserSortColumnsProperty); }
            set { this.SetValue(GridViewDataControl.CanUserSortColumnsProperty, value); }
        }

        /// <summary>
        /// Realized containers are thrown away so that they are rebuilt with the new default
        /// expansion state of the groups.
        /// </summary>
        private static void OnAutoExpandGroupsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            GridViewDataControl gridViewDataControl = obj as GridViewDataControl;
            if (gridViewDataControl != null && gridViewDataControl.VirtualizingPanel != null)
            {
                gridViewDataControl.VirtualizingPanel.DestroyContainers();
            }
        }

        public bool AutoExpandGroups
        {
            get { return (bool)this.GetValue(GridViewDataControl.AutoExpandGroupsProperty); }
            set { this.SetValue(GridViewDataControl.AutoExpandGroupsProperty, value); }
        }

        /// <summary>
        /// Identifies the CanUserResizeColumns dependency property.
        /// </summary>
        public bool CanUserResizeColumns
        {
            get { return (bool)this.GetValue(GridViewDataControl.CanUserResizeColumnsProperty); }
            set { this.SetValue(GridViewDataControl.CanUserResizeColumnsProperty, value); }
        }

        /// <summary>
        /// Identifies the CanUserInsertRows dependency property.
        /// </summary>
        public bool CanUserInsertRows
        {
            get { return (bool)this.GetValue(GridViewDataControl.CanUserInsertRowsProperty); }
            set { this.SetValue(GridViewDataControl.CanUserInsertRowsProperty, value); }
        }        

        private static void OnCanUserDeleteRowsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl gridView = (GridViewDataControl)d;
            // Commands such as delete have their CanExecute re-evaluated so that bound UI reflects
            // the new permission.
            gridView.SuggestCommandRequery();
        }

        /// <summary>
        /// Identifies the CanUserDeleteRows dependency property.
        /// </summary>
        public bool CanUserDeleteRows
        {
            get { return (bool)this.GetValue(GridViewDataControl.CanUserDeleteRowsProperty); }
            set { this.SetValue(GridViewDataControl.CanUserDeleteRowsProperty, value); }
        }

        private static void IsBusyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;
            // Switches the visual state to Busy or Idle with transitions.
            if ((bool)e.NewValue)
            {
                GridVisualStates.GoToState(gridView, true, "Busy");
            }
            else
            {
                GridVisualStates.GoToState(gridView, true, "Idle");
            }
        }

        public Brush ColumnBackground
        {
            get { return (Brush)this.GetValue(GridViewDataControl.ColumnBackgroundProperty); }
            set { this.SetValue(GridViewDataControl.ColumnBackgroundProperty, value); }
        }        

        public bool ShowColumnFooters
        {
            get { return (bool)this.GetValue(GridViewDataControl.ShowColumnFootersProperty); }
            set { this.SetValue(GridViewDataControl.ShowColumnFootersProperty, value); }
        }

        public bool ShowGroupFooters
        {
            get { return (bool)this.GetValue(GridViewDataControl.ShowGroupFootersProperty); }
            set { this.SetValue(GridViewDataControl.ShowGroupFootersProperty, value); }
        }

        public bool ShowColumnHeaders
        {
            get { return (bool)this.GetValue(GridViewDataControl.ShowColumnHeadersProperty); }
            set { this.SetValue(GridViewDataControl.ShowColumnHeadersProperty, value); }
        }

        /// <summary>
        /// Identifies the ShowGroupPanel property.
        /// </summary>
        public bool ShowGroupPanel
        {
            get { return (bool)this.GetValue(GridViewDataControl.ShowGroupPanelProperty); }
            set { this.SetValue(GridViewDataControl.ShowGroupPanelProperty, value); }
        }

        internal virtual bool CanUserGroup
        {
            get { return this.ShowGroupPanel; }
        }

        internal bool IsInEditMode
        {
            get
            {
                var cell = this.CurrentCell;

                // The current cell counts as editing only when it belongs to the row in edit mode
                // and both refer to the same data item. This matters because a realized row
                // container can be reused for a different item.
                if ((cell != null) && (cell.ParentRow != null) && ((cell.ParentRow)).Equals(this.RowInEditMode) && (cell != null))
                {
                    // A cell without its own DataContext falls back to its row's item for the
                    // comparison.
                    if (object.Equals(cell.DataContext ?? cell.ParentRow.Item, this.RowInEditMode.DataContext))
                    {
                        return this.RowInEditMode.IsInEditMode;
                    }
                }
                return false;
            }
        }

        internal void InvalidateScrollHost()
        {
            if (this.InternalScrollHost != null)
            {
                // The three invalidations are queued at ApplicationIdle, in this order, so they
                // run after pending layout and input work. They run in the order measure, arrange,
                // then scroll info.
                this.Dispatcher.BeginInvoke(new Action(this.InternalScrollHost.InvalidateMeasure), DispatcherPriority.ApplicationIdle);
                this.Dispatcher.BeginInvoke(new Action(this.InternalScrollHost.InvalidateArrange), DispatcherPriority.ApplicationIdle);
                this.Dispatcher.BeginInvoke(new Action(this.InternalScrollHost.InvalidateScrollInfo), DispatcherPriority.ApplicationIdle);
            }
        }

        internal virtual bool IsRootDataControl()
        {
            return false;
        }

        internal bool HandleKeyBoardNavigation(Key key)
        {
            // Without a collection view there is nothing to navigate, so the key is left to the
            // caller.
            if (this.Items.CollectionView == null)
            {
                return false;
            }

            // Moving focus to a visible new row has priority. Only when that fails does an upward
            // key (Up, Page Up, Home) scroll the panel to the top. The result tells the caller
            // whether the key was consumed.
            bool isNewRowActivated = this.MoveFocusToNewRow();

            if (!isNewRowActivated && IsUpNavigationKey(key))
            {
                return this.ScrollToTop();
            }

            return false;
        }

        static bool IsUpNavigationKey(Key key)
        {
            return key == Key.Up || key == Key.Prior || key == Key.Home;
        }

        bool ScrollToTop()
        {
            var panel = this.VirtualizingPanel;
            if (panel != null)
            {
                // Scrolling to the top works only when a virtualizing panel exists. Otherwise the
                // key is reported as not handled.
                panel.SetVerticalOffset(0);

                return true;
            }

            return false;
        }

        bool MoveFocusToNewRow()
        {
            GridViewNewRow newRow = this.NewRow;
            if (newRow == null)
            {
                return false;
            }

            if (newRow.Visibility != Visibility.Visible)
            {
                return false;
            }

            // The new row is selected before focus moves. If it is editing, focus goes to the
            // editor of the first cell in edit mode. The search stops at that cell even when it
            // has no editing element.
            newRow.IsSelected = true;

            if (newRow.IsInEditMode)
            {
                foreach (GridViewCell cell in newRow.Cells)
                {
                    if (cell.IsInEditMode)
                    {
                        UIElement element = cell.GetEditingElement() as UIElement;
                        if (element == null)
                        {
                            break;
                        }

                        element.Focus();

                        break;
                    }
                }
            }
            else
            {
                newRow.Focus();
            }

            // Returns true whenever a visible new row exists, even if no element actually received
            // focus.
            return true;
        }

        private static void OnShowGroupFootersPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl gridViewDataControl = (GridViewDataControl)dependencyObject;
            gridViewDataControl.OnShowGroupFootersChange();
        }

        private void OnShowGroupFootersChange()
        {
            this.LayoutStrategy.OnShowGroupFootersChange();
        }

        private void ExecuteAsyncAction(Action actionToExecute)
        {
            // When the collection view loads asynchronously the action cannot run yet. It is
            // deferred to the next CollectionChanged of the view, which marks the arrival of data.
            // In synchronous mode it runs at once.
            bool isItemsSourceInAsyncMode = this.Items.CollectionView != null && this.Items.CollectionView.IsAsynchronous;
            if (!isItemsSourceInAsyncMode)
            {
                actionToExecute();
                return;
            }

            if (this.Items.CollectionView != null)
            {
                NotifyCollectionChangedEventHandler handler = null;
                handler = (s, e) =>
                {
                    // The handler unsubscribes before it runs the action, so the action runs
                    // exactly once even if the action itself changes the collection.
                    this.Items.CollectionView.CollectionChanged -= handler;
                    actionToExecute();
                };
                this.Items.CollectionView.CollectionChanged += handler;
            }
        }

        public GridViewRow ParentRow
        {
            get { return (GridViewRow)this.GetValue(ParentRowProperty); }
            set { this.SetValue(ParentRowProperty, value); }
        }

        private void BindLanguagePropertyRelay()
        {
            // A one-way binding to the control's own Language copies every change into the relay
            // property.
            Binding binding = new Binding("Language");
            binding.Source = this;
            binding.Mode = System.Windows.Data.BindingMode.OneWay;
            this.SetBinding(LanguagePropertyRelayProperty, binding);
        }

        internal CompositeSelectionHandler GetSelectionHandler()
        {
            return this.Selection;
        }

        private static void SelectAllExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;

            if (gridView != null)
            {
                gridView.SelectAll();
            }

            e.Handled = true;
        }

        private static void SelectAllCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;

            if (gridView != null)
            {
                // Select-all needs a selection mode other than Single and user selection enabled.
                // The command is marked handled either way, so it stops here.
                e.CanExecute = gridView.SelectionMode != System.Windows.Controls.SelectionMode.Single && gridView.CanUserSelect;
            }

            e.Handled = true;
        }

        private static void CopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;

            // When copying is not possible the command is left unhandled, so it can route on to
            // other handlers. Paste below behaves the same way.
            if (!gridView.CanCopyToClipboard)
            {
                return;
            }

            gridView.CopyToClipboard();

            e.Handled = true;
        }

        private static void CopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;

            e.CanExecute = gridView.CanCopyToClipboard;
        }

        private static void PasteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;

            if (!gridView.CanPasteFromClipboard)
            {
                return;
            }

            gridView.PasteFromClipboard();

            e.Handled = true;
        }

        private static void PasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;

            e.CanExecute = gridView.CanPasteFromClipboard;
        }

        protected override void InitializeSelection()
        {
            if (this.ItemSelection == null && this.ShouldHandleSelection)
            {
                // A selection handler is created only once, and only when this control is meant to
                // handle selection.
                this.ItemSelection = new GridViewItemSelectionHandler(this.Items, this, false);
            }
        }

        private void InitializeSelectionMode()
        {
            if (this.ItemSelection != null)
            {
                this.ItemSelection.SelectionMode = this.SelectionMode;
            }
        } 

        private void CreateChildTables()
        {
            this.ParentRow = this.ParentOfType<GridViewRow>();

            if (this.ParentRow != null &&
                this.ParentRow.GridViewDataControl != null &&
                this.ParentRow.GridViewDataControl.HierarchyChildTemplate == null &&
                this.ParentRow.GridViewDataControl.HierarchyChildTemplateSelector == null &&
                this.ParentOfType<DetailsPresenter>() == null &&
                this.ItemsSource == null &&
                this.ParentRow.GridViewDataControl.ChildTableDefinitions.ElementAtOrDefault(this.ParentRow.ChildDataControls.Count) != null)
            {
                TableDefinition td = this.ParentRow.GridViewDataControl.ChildTableDefinitions.ElementAt(this.ParentRow.ChildDataControls.Count);
                this.TableDefinition.CopyPropertiesFrom(td);

                // Only a definition with a non-self-reference relation takes this control as
                // owner. A self-reference keeps its owner, which is later read to find the root
                // items.
                if (td.Relation != null && !td.Relation.IsSelfReference)
                {
                    td.Owner = this;
                }

                this.InitializeItemsSourceFromTableDefinition(td);
                this.ParentRow.ChildDataControls.Add(this);
            }
        }

        internal void InitializeItemsSourceFromTableDefinition(TableDefinition definition)
        {
            object dataSource = definition.DataSource;

            RelationBase relation = definition.Relation as RelationBase;
            if (relation != null)
            {
                DataItemCollection rootItems = null;

                // For a self-referencing relation the rows come from the owning grid's items. For
                // any other relation they come from the parent row's grid.
                if (relation.IsSelfReference)
                {
                    GridViewDataControl gridViewDataControl = definition.Owner as GridViewDataControl;
                    if (gridViewDataControl != null)
                    {
                        rootItems = gridViewDataControl.Items;
                    }
                }
                else
                {
                    rootItems = this.ParentRow.GridViewDataControl.Items;
                }

                // An explicit DataSource on the definition takes precedence over both, and is
                // wrapped in a new item collection so the relation can search it.
                if (definition.DataSource != null)
                {
                    rootItems = new DataItemCollection();
                    rootItems.SetItemsSource(TransformItemsSource(definition.DataSource));
                }

                // The relation filters the root items down to those related to the parent row's
                // data item. Without a relation the definition's DataSource is used as is, and it
                // may be null.
                dataSource = relation.GetDataSource(this.ParentRow.DataContext, rootItems);
            }

            this.ItemsSource = dataSource;
        }

        /// <summary>
        /// Occurs when GridViewDataControl.Delete() method is called but before the item is deleted.
        /// </summary>
        internal virtual void OnDeleting(GridViewDeletingEventArgs args)
        {
            args.RoutedEvent = DeletingEvent;
            this.RaiseEvent(args);
        }

        /// <summary>
        /// Occurs when the deleting of item is finished.
        /// </summary>
        internal virtual void OnDeleted(GridViewDeletedEventArgs args)
        {
            args.RoutedEvent = DeletedEvent;
            this.RaiseEvent(args);
        }

        internal bool TryDeleteSelectedItems()
        {
            if (this.GetCanExecuteDelete(null))
            {
                this.DeleteSelectedItems();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes one item through the same Deleting/Deleted sequence. Returns false when deletion
        /// is not allowed or a handler canceled it.
        /// </summary>
        internal bool TryDeleteItem(object item)
        {
            if (this.GetCanExecuteDelete(item))
            {
                var args = new GridViewDeletingEventArgs(this, new object[] { item });
                this.OnDeleting(args);
                if (!args.Cancel)
                {
                    this.DeleteItems(new object[] { item });

                    var e = new GridViewDeletedEventArgs(this, new object[] { item });
                    this.OnDeleted(e);
                    return true;
                }
                return false;
            }
            return false;
        }

        private void DeleteSelectedItems()
        {
            // The selection is copied first because removing items changes SelectedItems while the
            // loop runs. The same snapshot goes to the Deleting and Deleted events and to the
            // removal itself.
            ReadOnlyCollection<object> selectedItems = this.SelectedItems.ToReadOnlyCollection();

            GridViewDeletingEventArgs args = new GridViewDeletingEventArgs(this, selectedItems);
            this.OnDeleting(args);

            // A handler that sets Cancel stops the deletion, and no Deleted event is raised.
            if (!args.Cancel)
            {
                this.DeleteItems(selectedItems);

                var e = new GridViewDeletedEventArgs(this, selectedItems);
                this.OnDeleted(e);
            }
        }

        internal virtual void DeleteItems(IEnumerable<object> itemsToDelete)
        {
            // Aggregates are recalculated only when at least one item was passed. An empty
            // sequence changes nothing.
            bool itemDeleted = false;
            foreach (var item in itemsToDelete)
            {
                itemDeleted = true;
                this.Items.Remove(item);
            }

            if (itemDeleted)
            {
                this.CalculateAggregates();
            }
        }

        private void RefreshNonAutoGeneratedColumnsDataRelatedProperties()
        {
            foreach (GridViewColumn column in this.InternalColumns.OfType<GridViewColumn>().Where(column => !column.IsAutoGenerated))
            {
                column.RefreshDataRelatedProperties();
            }
        }

        internal void InitializeDisplayIndex()
        {
            // The frozen column count is coerced after the display indexes are rebuilt, because
            // its valid range depends on the current columns.
            this.InternalColumns.InitializeDisplayIndexes();
            this.CoerceValue(GridViewDataControl.FrozenColumnCountProperty);
        }

        private void UninitializeDisplayIndexes()
        {
            this.InternalColumns.ClearDisplayIndexMap();
        }


        internal bool ControlLoaded { get; private set; }

        internal double RowPanelHeight { get; set; }

        /// <summary>
        /// Runs on every template application, so each step first drops references to the old
        /// template's parts before looking up the new ones.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Recreated first so no container from the previous template is reused by the new row
            // panel.
            this.RecreateItemContainerGenerator();

            // Cleared before base.OnApplyTemplate so nothing generates into the old panel while
            // the template is swapped.
            this.ItemsHost = null;

            // Unhooked before the presenter reference is dropped below; otherwise the old
            // presenter would keep calling back into this grid.
            if (this.internalScrollContentPresenter != null)
                this.internalScrollContentPresenter.SizeChanged -= this.OnInternalScrollContentPresenterSizeChanged;

            base.OnApplyTemplate();

            // Descriptors bound by ElementName to this grid are re-bound with Source set to this
            // instance, so they do not depend on name lookup within the new template.
            foreach (ColumnGroupDescriptor groupDescriptor in this.GroupDescriptors.OfType<ColumnGroupDescriptor>())
            {
                BindingExpression bindingExpression = groupDescriptor.ReadLocalValue(ColumnGroupDescriptor.ColumnProperty) as BindingExpression;
                if (bindingExpression != null && bindingExpression.ParentBinding != null && bindingExpression.ParentBinding.ElementName == this.Name)
                {
                    // Converter, path, mode, validation and formatting settings are copied so only
                    // the source changes.
                    BindingOperations.SetBinding(groupDescriptor, ColumnGroupDescriptor.ColumnProperty, this.GetBindingForColumnDescriptor(bindingExpression));
                }
            }

            foreach (ColumnSortDescriptor sortDescriptor in this.SortDescriptors.OfType<ColumnSortDescriptor>())
            {
                BindingExpression bindingExpression = sortDescriptor.ReadLocalValue(ColumnSortDescriptor.ColumnProperty) as BindingExpression;
                if (bindingExpression != null && bindingExpression.ParentBinding != null && bindingExpression.ParentBinding.ElementName == this.Name)
                {
                    BindingOperations.SetBinding(sortDescriptor, ColumnSortDescriptor.ColumnProperty, this.GetBindingForColumnDescriptor(bindingExpression));
                }
            }

            this.ItemsScrollViewer = this.GetTemplateChild(ItemsScrollViewerPartName) as GridViewScrollViewer;

            // Old rows are detached from this grid before the fields are replaced; otherwise they
            // would keep a link to it.
            ClearRowReferences(this.HeaderRow);
            ClearRowReferences(this.FooterRow);
            ClearRowReferences(this.NewRow);

            this.HeaderRow = this.GetTemplateChild("PART_HeaderRow") as GridViewHeaderRow;
            this.FooterRow = this.GetTemplateChild("PART_FooterRow") as GridViewFooterRow;
            // Looked up after ItemsScrollViewer is set, because the scroll viewer's own new row
            // takes precedence.
            this.NewRow = this.FindGridViewNewRow();

            this.GroupPanel = this.GetTemplateChild("PART_GroupPanel") as GridViewGroupPanel;

            this.EnsureDragDropController();

            SetRowReferences(this.HeaderRow, this);
            SetRowReferences(this.FooterRow, this);
            SetRowReferences(this.NewRow, this);

            this.internalScrollContentPresenter = null;
            this.internalScrollHost = null;

            // Tracking roots refer to containers of the old panel, so they are emptied before the
            // new host is assigned.
            this.rowTrackingRoot.Clear();
            this.recycledTracikingRoot.Clear();

            this.EnsureInternalScrollControls();
            this.UpdateScrollViewer();

            this.ItemsHost = this.GetTemplateChild("PART_GridViewVirtualizingPanel") as Panel;

            this.InitializeGroupCount();
            this.WireUpEvents();
            this.ChangeVisualState(false);

            // Width setups queued before the template existed run only now, after the parts are in
            // place; the queue is then emptied so each runs once.
            this.ExecuteScheduledColumnWidthInits();
            this.CreateChildTables();

            if (IsBusy)
            {
                GridVisualStates.GoToState(this, true, "Busy");
            }
            else
            {
                GridVisualStates.GoToState(this, true, "Idle");
            }

            // Data that arrived before the template was applied is bound now, and the flag is
            // reset so it binds only once.
            if (this.shouldBind)
            {
                this.Bind(this.NewDataSource);
                this.shouldBind = false;
            }

            this.AddHandler(GridViewGroupPanelCell.RequestGroupActionEvent, new EventHandler<RequestGroupActionEventArgs>(this.OnGroupPanelCellRequestGroupAction));
            this.AddHandler(SelectionKeyEvent, new RoutedEventHandler(this.SelectionKeyPressed));
            this.ControlLoaded = true;

            bool needsColumnWidthCalculation = false;

            foreach (var c in this.Columns)
            {
                if (c.DataControl == null)
                {
                    c.DataControl = this;
                }

                // Only user-defined star-width columns, and only when AlternationCount is above 1,
                // trigger a single width recalculation after the loop.
                if (this.AlternationCount > 1 && !c.IsAutoGenerated)
                {
                    if (c.Width.IsStar)
                    {
                        needsColumnWidthCalculation = true;
                    }
                }
            }

            if (needsColumnWidthCalculation)
            {
                this.InternalColumns.InvalidateColumnWidthsCalculation();
            }

            this.frozenColumnsPreview = this.GetPreviewIndicator();

            var controlPanelItemsControl = this.GetTemplateChild("PART_ControlPanelItemsControl") as ItemsControl;
            if (null != controlPanelItemsControl)
            {
                controlPanelItemsControl.DataContext = this;
                controlPanelItemsControl.ItemsSource = ControlPanelItems;
            }
        }

        private GridViewNewRow FindGridViewNewRow()
        {
            GridViewNewRow newRow = null;
            // The new row may live inside the scroll viewer's template; the control's own
            // PART_AddNewRow is only a fallback, and null is returned if neither exists.
            if (this.ItemsScrollViewer != null)
            {
                newRow = this.ItemsScrollViewer.NewRow;
            }

            if (newRow == null)
            {
                newRow = this.GetTemplateChild("PART_AddNewRow") as GridViewNewRow;
            }

            return newRow;
        }

        private Binding GetBindingForColumnDescriptor(BindingExpression be)
        {
            Binding newBinding = new Binding() { Source = this };
            newBinding.Converter = be.ParentBinding.Converter;
            newBinding.ConverterCulture = be.ParentBinding.ConverterCulture;
            newBinding.ConverterParameter = be.ParentBinding.ConverterParameter;
            newBinding.Path = be.ParentBinding.Path;
            newBinding.TargetNullValue = be.ParentBinding.TargetNullValue;
            newBinding.FallbackValue = be.ParentBinding.FallbackValue;
            newBinding.Mode = be.ParentBinding.Mode;
            newBinding.UpdateSourceTrigger = be.ParentBinding.UpdateSourceTrigger;
            newBinding.StringFormat = be.ParentBinding.StringFormat;
            newBinding.BindsDirectlyToSource = be.ParentBinding.BindsDirectlyToSource;
            newBinding.NotifyOnValidationError = be.ParentBinding.NotifyOnValidationError;
            newBinding.ValidatesOnDataErrors = be.ParentBinding.ValidatesOnDataErrors;
            newBinding.ValidatesOnExceptions = be.ParentBinding.ValidatesOnExceptions;
            return newBinding;
        }

        private void ExecuteScheduledColumnWidthInits()
        {
            // Actions run in the order they were queued.
            foreach (Action action in this.initColumnWidthActions)
            {
                action();
            }

            this.initColumnWidthActions.Clear();
        }


        #region Focusable controls

        /// <summary>
        /// Controls that Tab cycles through inside the current cell or its row details. Null when
        /// there is no container.
        /// </summary>
        internal List<System.Windows.Controls.Control> FocusableControls
        {
            get
            {
                if (this.focusableControls == null)
                {
                    // The list is built lazily from the current cell, or from the row details when
                    // focus is there. It stays cached until set to null.
                    UIElement container = this.CurrentCell;
                    if (this.FocusIsInRowDetail && this.CurrentCell != null)
                    {
                        GridViewRow row = this.CurrentCell.ParentRow as GridViewRow;
                        if (row != null)
                        {
                            container = row.DetailsPresenter;
                        }
                    }

                    this.focusableControls = CreateFocusableControlsList(container);
                }

                return this.focusableControls;
            }
            set
            {
                this.focusableControls = value;
            }
        }

        internal bool FocusIsInRowDetail
        {
            get
            {
                return this.focusIsInRowDetail;
            }
            set
            {
                this.focusIsInRowDetail = value;
                // Leaving the row details drops the cached list so it is rebuilt from the current
                // cell next time.
                if (!value)
                {
                    this.FocusableControls = null;
                }
            }
        }

        #endregion

        #region Navigation

        private NavigationCellInfo OnArrowKeyDown(GridViewCellInfo currentCell, FocusNavigationDirection navigationDirection, KeyEventArgs keyArgs)
        {
            if (currentCell != null && currentCell.IsValid)
            {
                UIElement focusedUIElement = Keyboard.FocusedElement as UIElement;
                ContentElement focusedContentElement = focusedUIElement == null ? Keyboard.FocusedElement as ContentElement : null;

                if (focusedUIElement != null || focusedContentElement != null)
                {
                    KeyboardNavigationMode keyboardNavigationMode = KeyboardNavigation.GetDirectionalNavigation(this);

                    if (keyboardNavigationMode == KeyboardNavigationMode.Once)
                    {
                        System.Windows.Input.FocusNavigationDirection systemDirection = ConvertFocusNavigationDirectionToSystemNavigationDirection(navigationDirection);
                        DependencyObject predictedElement = this.PredictFocus(systemDirection);
                        // In Once mode the arrow keys never move between cells. Focus moves only
                        // when the predicted element lies outside this grid; otherwise nothing
                        // happens.
                        if (predictedElement != null && !this.IsAncestorOf(predictedElement))
                        {
                            Keyboard.Focus(predictedElement as IInputElement);
                        }

                        return null;
                    }

                    int currentDisplayIndex = currentCell.Column.DisplayIndex;
                    object currentItem = currentCell.Item;
                    int currentRowIndex = this.Items.IndexOf(currentItem);
                    // If the cell's item is not in Items, the row index is taken from CurrentItem
                    // instead.
                    if (currentRowIndex == -1)
                    {
                        currentRowIndex = this.Items.IndexOf(this.CurrentItem);
                    }

                    int nextDisplayIndex = currentDisplayIndex;
                    int nextRowIndex = currentRowIndex;
                    // Ctrl+Enter is not treated as a jump to the edge.
                    bool controlModifier = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && keyArgs.Key != Key.Enter;

                    // In right-to-left layout Left and Right are swapped before any index math, so
                    // the handlers below always work in logical order.
                    navigationDirection = this.RevertNavigationDirection(navigationDirection);

                    if (!this.CalculateNextDisplayAndRowIndex(navigationDirection, controlModifier, keyboardNavigationMode, keyArgs, ref nextDisplayIndex, ref nextRowIndex))
                    {
                        return null;
                    }

                    GridViewColumn nextColumn = this.ColumnFromDisplayIndex(nextDisplayIndex);

                    if (controlModifier)
                    {
                        // A Ctrl jump along the row can land far off screen. Scroll it in now,
                        // while vertical moves scroll later in Move.
                        if (navigationDirection == FocusNavigationDirection.Left
                            || navigationDirection == FocusNavigationDirection.Right
                            || navigationDirection == FocusNavigationDirection.First
                            || navigationDirection == FocusNavigationDirection.Last)
                        {
                            this.ScrollCellIntoViewByIndex(nextRowIndex, nextColumn);
                        }
                    }

                    // Out-of-range rows give no target. For example, an empty Items with Ctrl+Down
                    // gives index 0 with Count 0.
                    if (nextRowIndex > -1 && nextRowIndex < this.Items.Count)
                    {
                        return new NavigationCellInfo { ItemIndex = nextRowIndex, Column = nextColumn };
                    }

                    return null;
                }
            }

            return null;
        }

        private FocusNavigationDirection RevertNavigationDirection(FocusNavigationDirection navigationDirection)
        {
            if (this.FlowDirection == FlowDirection.RightToLeft)
            {
                if (navigationDirection == FocusNavigationDirection.Left)
                {
                    navigationDirection = FocusNavigationDirection.Right;
                }
                else if (navigationDirection == FocusNavigationDirection.Right)
                {
                    navigationDirection = FocusNavigationDirection.Left;
                }
            }

            return navigationDirection;
        }

        /// <summary>
        /// Returns false when the handler consumed the key: focus moved out of the grid, the move
        /// was blocked in Contained mode, or the cell is already at the edge. The caller then
        /// reports no target.
        /// </summary>
        private bool CalculateNextDisplayAndRowIndex(FocusNavigationDirection navigationDirection, bool controlModifier, KeyboardNavigationMode keyboardNavigationMode, KeyEventArgs keyArgs, ref int nextDisplayIndex, ref int nextRowIndex)
        {
            switch (navigationDirection)
            {
                case FocusNavigationDirection.Left:
                    if (this.HandleLeftKey(controlModifier, ref nextDisplayIndex, keyboardNavigationMode))
                    {
                        return false;
                    }
                    break;
                case FocusNavigationDirection.First:
                    // Only the real Home key skips frozen columns. Ctrl+Left goes to the first
                    // visible column.
                    if (this.HandleLeftKey(true, ref nextDisplayIndex, keyboardNavigationMode, keyArgs != null ? keyArgs.Key == Key.Home : false))
                    {
                        return false;
                    }
                    break;
                case FocusNavigationDirection.Right:
                    if (this.HandleRightKey(controlModifier, ref nextDisplayIndex, keyboardNavigationMode))
                    {
                        return false;
                    }
                    break;
                case FocusNavigationDirection.Last:
                    if (this.HandleRightKey(true, ref nextDisplayIndex, keyboardNavigationMode))
                    {
                        return false;
                    }
                    break;
                case FocusNavigationDirection.Up:
                    if (this.HandleUpKey(ref nextRowIndex, controlModifier, keyboardNavigationMode))
                    {
                        return false;
                    }
                    break;
                case FocusNavigationDirection.Down:
                default:
                    if (this.HandleDownKey(ref nextRowIndex, controlModifier, keyboardNavigationMode))
                    {
                        return false;
                    }
                    break;
            }

            return true;
        }

        private static System.Windows.Input.FocusNavigationDirection ConvertFocusNavigationDirectionToSystemNavigationDirection(FocusNavigationDirection navigationDirection)
        {
            switch (navigationDirection)
            {
                case FocusNavigationDirection.Next:
                    return System.Windows.Input.FocusNavigationDirection.Next;
                case FocusNavigationDirection.Previous:
                    return System.Windows.Input.FocusNavigationDirection.Previous;
                case FocusNavigationDirection.First:
                case FocusNavigationDirection.Home:
                    return System.Windows.Input.FocusNavigationDirection.First;
                case FocusNavigationDirection.Last:
                case FocusNavigationDirection.End:
                    return System.Windows.Input.FocusNavigationDirection.Last;
                case FocusNavigationDirection.Left:
                    return System.Windows.Input.FocusNavigationDirection.Left;
                case FocusNavigationDirection.Right:
                    return System.Windows.Input.FocusNavigationDirection.Right;
                case FocusNavigationDirection.Up:
                case FocusNavigationDirection.Top:
                case FocusNavigationDirection.PageUp:
                    return System.Windows.Input.FocusNavigationDirection.Up;
                case FocusNavigationDirection.Down:
                case FocusNavigationDirection.Bottom:
                case FocusNavigationDirection.PageDown:
                    return System.Windows.Input.FocusNavigationDirection.Down;
                default:
                    // Unmapped directions fall back to Next.
                    return System.Windows.Input.FocusNavigationDirection.Next;
            }
        }

        private bool FocusWillStayInContainer(UIElement container, FocusNavigationDirection direction)
        {
            if (this.FocusableControls == null)
            {
                return false;
            }

            UIElement focusedElement = Keyboard.FocusedElement as UIElement;
            int focusedIndex = Telerik.Windows.Data.EnumerableExtensions.IndexOf(this.FocusableControls, focusedElement);
            bool isForward = direction == FocusNavigationDirection.Down || direction == FocusNavigationDirection.Right || direction == FocusNavigationDirection.Next;
            bool isOutsideContainer = false;

            if (focusedIndex == -1)
            {
                isOutsideContainer = true;
                // The focused element may be nested inside a listed control. Walk up the visual
                // tree to find the nearest listed ancestor, and stop at the container. Reaching
                // the root without meeting the container means focus is outside it.
                for (UIElement element = focusedElement; element != null; element = System.Windows.Media.VisualTreeHelper.GetParent(element) as UIElement)
                {
                    if (element.Equals(container))
                    {
                        isOutsideContainer = false;
                        break;
                    }

                    if (focusedIndex == -1)
                    {
                        focusedIndex = Telerik.Windows.Data.EnumerableExtensions.IndexOf(this.FocusableControls, element);
                    }
                }
            }

            if (isOutsideContainer)
            {
                if (isForward)
                {
                    System.Windows.Controls.Control containerControl = container as System.Windows.Controls.Control;
                    if (containerControl != null)
                    {
                        // The container is made a tab stop only long enough to take focus. Focus
                        // then sits inside the container before the next Tab, and the container
                        // does not become a permanent stop.
                        containerControl.IsTabStop = true;
                        containerControl.Focus();
                        containerControl.IsTabStop = false;
                    }
                }
            }

            if (isForward)
            {
                if (this.FocusableControls == null)
                {
                    return false;
                }

                // Forward stays inside while a control follows the focused one. Example: 3
                // controls, focused index 1, so 3 > 2 and focus stays. With index -1, any
                // non-empty list counts as staying.
                return this.FocusableControls.Count > focusedIndex + 1;
            }

            // Backward stays only if a control precedes the focused one; index 0 or -1 means
            // leaving.
            return focusedIndex - 1 >= 0;
        }

        private bool FocusWillStayInRowDetail(FocusNavigationDirection navigationDirection)
        {
            if (this.CurrentCell != null)
            {
                GridViewRow row = this.CurrentCell.ParentRow as GridViewRow;
                if (row != null && row.EffectiveDetailsVisibility == Visibility.Visible)
                {
                    if (this.FocusIsInRowDetail || CheckIsLeavingRow(row, this.CurrentCell.Column.DisplayIndex, navigationDirection))
                    {
                        if (!this.FocusIsInRowDetail)
                        {
                            // On entering the details, build the list from the details presenter
                            // now, because the cached list still describes the cell.
                            this.FocusableControls = CreateFocusableControlsList(row.DetailsPresenter);
                        }

                        if (this.FocusWillStayInContainer(row.DetailsPresenter, navigationDirection))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private static List<System.Windows.Controls.Control> CreateFocusableControlsList(UIElement container)
        {
            // Null here tells FocusWillStayInContainer that Tab cannot stay in a container.
            if (container == null)
            {
                return null;
            }

            List<System.Windows.Controls.Control> controls = GridViewCell.GetAllChildFocusableControls(container);
            return controls;
        }

        private static void MarkKeyEventAsHandled(KeyEventArgs args, bool handled)
        {
            if (args != null)
            {
                args.Handled = handled;
            }
        }

        private bool HandleInnerTabNavigation(FocusNavigationDirection navigationDirection, KeyEventArgs args)
        {
            if (navigationDirection == FocusNavigationDirection.Next || navigationDirection == FocusNavigationDirection.Previous)
            {
                if (!this.FocusIsInRowDetail && this.FocusWillStayInContainer(this.CurrentCell, navigationDirection))
                {
                    this.IsTabNavigation = true;
                    // Not handled, so the default Tab handling moves focus between controls inside
                    // the cell.
                    MarkKeyEventAsHandled(args, false);
                    this.ExecutePendingCommand(false);
                    return true;
                }

                if (this.FocusWillStayInRowDetail(navigationDirection))
                {
                    this.FocusIsInRowDetail = true;
                    this.IsTabNavigation = true;
                    MarkKeyEventAsHandled(args, false);
                    this.ExecutePendingCommand(false);
                    return true;
                }

                if (this.FocusIsInRowDetail)
                {
                    this.FocusIsInRowDetail = false;
                    // Only a backward move out of the details returns focus to the current cell. A
                    // forward move falls through to normal cell navigation.
                    if (navigationDirection == FocusNavigationDirection.Previous
                        || navigationDirection == FocusNavigationDirection.Left
                        || navigationDirection == FocusNavigationDirection.Up)
                    {
                        this.CurrentCell.SetFocus();
                        MarkKeyEventAsHandled(args, true);
                        this.ExecutePendingCommand(true);
                        return true;
                    }
                }
            }

            return false;
        }

        private void Move(FocusNavigationDirection navigationDirection, KeyEventArgs keyArgs)
        {
            GridViewDataControl parentGrid = this.ParentOfType<GridViewDataControl>();
            if (parentGrid != null)
            {
                // A nested grid suppresses the parent's KeyDown while it handles the key. The flag
                // is cleared only when focus really leaves through tab navigation.
                parentGrid.ShouldSkipKeyDownEvent = true;
            }

            if (this.HandleInnerTabNavigation(navigationDirection, keyArgs))
            {
                this.ExecutePendingCommand(false);
                return;
            }

            this.EnsureCurrentColumn();

            // Item1 is the target position and Item2 the resolved cell info, which may be null and
            // is built below. Item3 is true when the target is in the current row, so no vertical
            // scroll is needed.
            Tuple<NavigationCellInfo, GridViewCellInfo, bool> nextCellResult = this.FindNextCellByNavigationDirection(navigationDirection, keyArgs);
            NavigationCellInfo nextCell = null;
            GridViewCellInfo nextCellInfo = null;
            bool isInSameRow = false;

            if (nextCellResult != null)
            {
                nextCell = nextCellResult.Item1;
                nextCellInfo = nextCellResult.Item2;
                isInSameRow = nextCellResult.Item3;
            }

            if (nextCell != null)
            {
                GridViewRow currentRow = this.CurrentCell != null ? this.CurrentCell.ParentRow as GridViewRow : null;
                object nextItem = null;

                // An index outside Items can still mean the add item while a new row is being
                // added.
                if (nextCell.ItemIndex >= 0 && nextCell.ItemIndex < this.Items.Count)
                {
                    nextItem = this.Items[nextCell.ItemIndex];
                }
                else if (this.Items.IsAddingNew)
                {
                    nextItem = this.Items.CurrentAddItem;
                }

                if (nextCellInfo == null)
                {
                    nextCellInfo = new GridViewCellInfo(nextItem, nextCell.Column);
                }

                bool wasInEditMode = this.IsInEditMode;
                this.CurrentCellInfo = nextCellInfo;
                // Assigning CurrentCellInfo can leave the old value in place, so compare after the
                // assignment. Only when the new cell actually became current do we scroll and
                // focus; otherwise the current column is just brought back into view.
                bool isCurrentCellChanged = nextCellInfo.Equals(this.CurrentCellInfo);

                if (isCurrentCellChanged)
                {
                    if (isInSameRow)
                    {
                        this.ScrollColumnIntoView(nextCellInfo.Column);

                        if (this.Items.IsAddingNew && this.Items.CurrentAddItem == nextCellInfo.Item && this.IsNewRowVisible)
                        {
                            MakeNextCellFocusedAndCurrent(nextCell, this.NewRow);
                        }
                        else
                        {
                            MakeNextCellFocusedAndCurrent(nextCell, currentRow);
                        }

                        MarkKeyEventAsHandled(keyArgs, true);
                        this.ExecutePendingCommand(true);
                        return;
                    }

                    if (this.GroupDescriptors != null && this.GroupDescriptors.Count > 0)
                    {
                        // With grouping, scroll by item reference. In edit mode nextItem is used
                        // because it may be CurrentAddItem, which has no valid index.
                        this.ScrollIntoViewAsync(wasInEditMode ? nextItem : this.Items[nextCell.ItemIndex], nextCell.Column, this.NextCellFocusedAction(nextCell), this.ExecutePendingCommandAction());
                    }
                    else
                    {
                        // Without grouping, scroll by index. In edit mode the index is looked up
                        // again from nextItem, since nextCell.ItemIndex may lie outside Items for
                        // the add item.
                        this.ScrollIndexIntoViewAsync(wasInEditMode ? this.Items.IndexOf(nextItem) : nextCell.ItemIndex, nextCell.Column, this.NextCellFocusedAction(nextCell), this.ExecutePendingCommandAction());
                    }
                }
                else
                {
                    this.ScrollColumnIntoView(this.CurrentCellInfo.Column);
                    this.ExecutePendingCommand(false);
                }

                MarkKeyEventAsHandled(keyArgs, true);
                return;
            }

            // No target cell means the move would leave the grid. From the bottom new row this
            // commits and starts a new insert instead. A failed commit keeps focus in the grid by
            // marking the key handled.
            bool canLeaveGrid = this.HandleNewRowAtBottomCase();
            if (this.IsInEditMode)
            {
                if (canLeaveGrid)
                {
                    canLeaveGrid = this.CommitEdit();
                }
            }

            this.ExecutePendingCommand(false);
            // IsTabNavigation true hands the key to WPF focus traversal, so the handled flag is
            // its inverse.
            this.IsTabNavigation = canLeaveGrid;
            MarkKeyEventAsHandled(keyArgs, !canLeaveGrid);

            if (this.IsTabNavigation && parentGrid != null)
            {
                parentGrid.ShouldSkipKeyDownEvent = false;
            }

            if (this.IsTabNavigation)
            {
                this.MoveFocus(new TraversalRequest(navigationDirection == FocusNavigationDirection.Next
                    ? System.Windows.Input.FocusNavigationDirection.Next
                    : System.Windows.Input.FocusNavigationDirection.Previous));
            }
        }

        private bool HandleNewRowAtBottomCase()
        {
            bool canProceed = true;
            bool isNewRowAtBottom = this.CurrentCell != null && this.CurrentCell.ParentRow is GridViewNewRow && this.EffectiveNewRowPosition == GridViewNewRowPosition.Bottom;

            if (isNewRowAtBottom)
            {
                canProceed = this.CommitEdit();
                if (canProceed)
                {
                    this.ExecutePendingCommand(false);
                    // First() throws when no visible, editable bound column has StopInEditMode
                    // set. The new row needs at least one such column.
                    this.CurrentColumn = this.Columns
                        .OfType<GridViewBoundColumnBase>()
                        .Where(c => !c.IsReadOnly && GridViewTabStopExtensions.IsGridViewTabStopSet(c.TabStopMode, GridViewTabStop.StopInEditMode) && c.IsVisible)
                        .First();
                    // BeginInsert runs only after the commit succeeded and the current column was
                    // chosen, so the fresh new row opens on that column.
                    this.PendingCommands.Add(RadGridViewCommands.BeginInsert);
                    this.ExecutePendingCommand();
                }
            }

            return canProceed;
        }

        private void EnsureCurrentColumn()
        {
            if (this.CurrentColumn == null)
            {
                if (this.CurrentCellInfo != null && this.CurrentCellInfo.IsValid)
                {
                    this.CurrentColumn = this.CurrentCellInfo.Column;
                    return;
                }

                this.CurrentColumn = this.Columns.OfType<GridViewColumn>().FirstOrDefault();
            }
        }

        private Tuple<NavigationCellInfo, GridViewCellInfo, bool> FindNextCellByNavigationDirection(FocusNavigationDirection navigationDirection, KeyEventArgs keyArgs)
        {
            NavigationCellInfo nextCell = null;
            GridViewCellInfo nextCellInfo = null;
            bool isInSameRow = false;

            switch (navigationDirection)
            {
                case FocusNavigationDirection.Top:
                case FocusNavigationDirection.Bottom:
                case FocusNavigationDirection.PageDown:
                case FocusNavigationDirection.PageUp:
                    isInSameRow = false;
                    if (this.CurrentCellInfo != null && this.CurrentCellInfo.IsValid)
                    {
                        nextCell = this.OnPageUpOrDownKeyDown(this.CurrentCellInfo, navigationDirection);
                    }
                    break;

                case FocusNavigationDirection.Next:
                case FocusNavigationDirection.Previous:
                    if (this.CurrentCell != null)
                    {
                        isInSameRow = true;
                        GridViewCell nextGridCell = null;
                        Tuple<GridViewCell, bool> searchResult;

                        if (this.IsInEditMode)
                        {
                            searchResult = this.FindNextEditableCell(navigationDirection);
                            nextGridCell = searchResult.Item1;
                        }
                        else
                        {
                            searchResult = this.FindNextVisibleCell(navigationDirection);
                            nextGridCell = searchResult.Item1;
                        }

                        // Item2 set with no cell means the search ended without a target. Focus is
                        // pinned to the grid and no move happens.
                        if (nextGridCell == null && searchResult.Item2)
                        {
                            this.PreserveFocus();
                            return null;
                        }

                        nextCellInfo = nextGridCell != null ? new GridViewCellInfo(nextGridCell) : null;
                        // A Tab or Shift+Tab that wraps to another row counts as a row change, so
                        // vertical scrolling is used.
                        isInSameRow = nextCellInfo != null ? nextCellInfo.Item == this.CurrentCellInfo.Item : false;

                        if (nextCellInfo != null)
                        {
                            nextCell = new NavigationCellInfo { ItemIndex = this.Items.IndexOf(nextCellInfo.Item), Column = nextCellInfo.Column };
                        }
                    }
                    break;

                case FocusNavigationDirection.First:
                case FocusNavigationDirection.Last:
                case FocusNavigationDirection.Left:
                case FocusNavigationDirection.Right:
                case FocusNavigationDirection.Up:
                case FocusNavigationDirection.Down:
                    isInSameRow = true;
                    nextCell = this.OnArrowKeyDown(this.CurrentCellInfo, navigationDirection, keyArgs);
                    // Up and Down always change the row, even though they go through the same
                    // arrow path.
                    if (navigationDirection == FocusNavigationDirection.Down || navigationDirection == FocusNavigationDirection.Up)
                    {
                        isInSameRow = false;
                    }
                    break;

                case FocusNavigationDirection.Home:
                case FocusNavigationDirection.End:
                    if (this.CurrentCellInfo != null && this.CurrentCellInfo.IsValid && this.InternalColumns.Count > 0 && this.Items.Count > 0)
                    {
                        isInSameRow = false;
                        bool isHome = navigationDirection == FocusNavigationDirection.Home;
                        int rowIndex = isHome ? 0 : this.Items.Count - 1;

                        // Home on the first row, or End on the last, stays in the current row.
                        if (rowIndex == this.Items.IndexOf(this.CurrentCellInfo.Item))
                        {
                            isInSameRow = true;
                        }

                        // Home targets the first non-frozen visible column. Example: first visible
                        // index 0 with 2 frozen columns gives display index 2. End targets the
                        // last visible column.
                        GridViewColumn column = this.ColumnFromDisplayIndex(isHome
                            ? this.InternalColumns.FirstVisibleDisplayIndex + this.FrozenColumnCount
                            : this.InternalColumns.LastVisibleDisplayIndex);
                        nextCell = new NavigationCellInfo { ItemIndex = rowIndex, Column = column };
                    }
                    break;
            }

            return new Tuple<NavigationCellInfo, GridViewCellInfo, bool>(nextCell, nextCellInfo, isInSameRow);
        }

        private Action ExecutePendingCommandAction()
        {
            return () => this.ExecutePendingCommand(false);
        }

        /// <summary>
        /// Runs after the async scroll, when the target row container exists.
        /// </summary>
        private Action<FrameworkElement> NextCellFocusedAction(NavigationCellInfo nextCell)
        {
            return (FrameworkElement element) =>
            {
                MakeNextCellFocusedAndCurrent(nextCell, element as GridViewRow);
                this.ExecutePendingCommand(true);
            };
        }

        private static void MakeNextCellFocusedAndCurrent(NavigationCellInfo nextCell, GridViewRow row)
        {
            if (row == null)
            {
                return;
            }

            GridViewCell cell = null;
            if (row.Cells.Count > 0)
            {
                // Cells are matched by column, so a row whose cells are not yet realized does
                // nothing.
                cell = row.Cells.FirstOrDefault(c => c.Column == nextCell.Column) as GridViewCell;
            }

            if (cell != null)
            {
                cell.SetFocus();
                cell.IsCurrent = true;
            }
        }

        /// <summary>
        /// Scrolls the items by the mouse wheel delta.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (this.ItemsScrollViewer != null)
            {
                // The event is marked handled only if the scroll viewer actually scrolled, so an
                // unused wheel can bubble to outer scrollers.
                e.Handled = this.ItemsScrollViewer.HandleMouseWheel(e.Delta);
            }
        }

        internal void PreserveFocus()
        {
            // Focus() on the grid needs IsTabStop, so it is raised briefly and restored
            // afterwards. This runs only if focus is already inside the grid.
            if (this.IsKeyboardFocusWithin || this.ContainsFocus)
            {
                bool tabStopChanged = false;
                if (!this.IsTabStop)
                {
                    tabStopChanged = true;
                    this.IsTabStop = true;
                }

                this.Focus();

                if (tabStopChanged)
                {
                    this.IsTabStop = false;
                }
            }
        }

        internal bool GetIfNextMoveWillLeaveCurrentRow(FocusNavigationDirection navigationDirection)
        {
            bool willLeaveRow = false;

            switch (navigationDirection)
            {
                case FocusNavigationDirection.Next:
                case FocusNavigationDirection.Previous:
                    IList<GridViewColumn> columns = null;
                    // In edit mode only visible columns editable for this row count, matching
                    // FindNextEditableCell. Otherwise all visible columns count.
                    if (this.CurrentCell.IsInEditMode)
                    {
                        columns = this.Columns.Cast<GridViewColumn>()
                            .Where(c => c.CanEdit(this.CurrentCell.DataContext) && c.IsVisible)
                            .ToList();
                    }
                    else
                    {
                        columns = this.Columns.Cast<GridViewColumn>()
                            .Where(c => c.IsVisible)
                            .ToList();
                    }

                    // Leaving the row is decided by position in the filtered list. If the current
                    // column is not in that list, IndexOf is -1 and neither end matches.
                    willLeaveRow = navigationDirection == FocusNavigationDirection.Next
                        ? columns.IndexOf(this.CurrentCell.Column) == columns.Count - 1
                        : columns.IndexOf(this.CurrentCell.Column) == 0;
                    break;

                case FocusNavigationDirection.First:
                case FocusNavigationDirection.Last:
                case FocusNavigationDirection.Left:
                case FocusNavigationDirection.Right:
                    willLeaveRow = false;
                    break;

                case FocusNavigationDirection.Up:
                case FocusNavigationDirection.Down:
                    willLeaveRow = true;
                    break;
            }

            return willLeaveRow;
        }

        private bool HandleDownKey(ref int nextRowIndex, bool controlModifier, KeyboardNavigationMode keyboardNavigationMode)
        {
            if (controlModifier)
            {
                // Math.Max keeps the index at 0 for an empty Items; the range check in
                // OnArrowKeyDown then rejects it.
                nextRowIndex = Math.Max(0, this.Items.Count - 1);
            }
            else
            {
                nextRowIndex++;
                // Past the last row: Cycle wraps to 0, Contained swallows the key, and any other
                // mode moves focus out of the grid downward.
                if (nextRowIndex >= this.Items.Count)
                {
                    if (keyboardNavigationMode == KeyboardNavigationMode.Cycle)
                    {
                        nextRowIndex = 0;
                    }
                    else
                    {
                        if (keyboardNavigationMode == KeyboardNavigationMode.Contained)
                        {
                            return true;
                        }

                        this.MoveFocus(new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Down));
                        return true;
                    }
                }
            }

            return false;
        }

        private bool HandleUpKey(ref int nextRowIndex, bool controlModifier, KeyboardNavigationMode keyboardNavigationMode)
        {
            if (controlModifier)
            {
                nextRowIndex = 0;
            }
            else
            {
                nextRowIndex--;
                // Before the first row: Cycle wraps to the last row, Contained swallows, and other
                // modes move focus upward out of the grid.
                if (nextRowIndex < 0)
                {
                    if (keyboardNavigationMode == KeyboardNavigationMode.Cycle)
                    {
                        nextRowIndex = this.Items.Count - 1;
                    }
                    else
                    {
                        if (keyboardNavigationMode == KeyboardNavigationMode.Contained)
                        {
                            return true;
                        }

                        this.MoveFocus(new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Up));
                        return true;
                    }
                }
            }

            return false;
        }

        internal bool HandleRightKey(bool controlModifier, ref int nextDisplayIndex, KeyboardNavigationMode keyboardNavigationMode)
        {
            if (controlModifier)
            {
                // Clamped to 0 when there is no visible column (index -1). A Ctrl move already at
                // the edge returns true, so the key is consumed without a move.
                int lastVisibleDisplayIndex = Math.Max(0, this.InternalColumns.LastVisibleDisplayIndex);
                if (nextDisplayIndex == lastVisibleDisplayIndex)
                {
                    return true;
                }

                nextDisplayIndex = lastVisibleDisplayIndex;
            }
            else
            {
                nextDisplayIndex++;
                int columnCount = this.Columns.Count;
                // Hidden columns are skipped by display order. Reaching Count means no visible
                // column lies to the right.
                while (nextDisplayIndex < columnCount)
                {
                    GridViewColumn column = this.ColumnFromDisplayIndex(nextDisplayIndex);
                    if (column.IsVisible)
                    {
                        break;
                    }

                    nextDisplayIndex++;
                }

                if (nextDisplayIndex >= this.Columns.Count)
                {
                    if (keyboardNavigationMode == KeyboardNavigationMode.Cycle)
                    {
                        nextDisplayIndex = this.InternalColumns.FirstVisibleDisplayIndex;
                    }
                    else
                    {
                        if (keyboardNavigationMode == KeyboardNavigationMode.Contained)
                        {
                            return true;
                        }

                        this.MoveFocus(new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Right));
                        return true;
                    }
                }
            }

            return false;
        }

        internal bool HandleLeftKey(bool controlModifier, ref int nextDisplayIndex, KeyboardNavigationMode keyboardNavigationMode)
        {
            return this.HandleLeftKey(controlModifier, ref nextDisplayIndex, keyboardNavigationMode, false);
        }

        internal bool HandleLeftKey(bool controlModifier, ref int nextDisplayIndex, KeyboardNavigationMode keyboardNavigationMode, bool isHomeKeyPressed)
        {
            if (controlModifier)
            {
                // The frozen offset applies only to the real Home key.
                int frozenOffset = isHomeKeyPressed ? this.FrozenColumnCount : 0;
                int firstDisplayIndex = this.InternalColumns.FirstVisibleDisplayIndex + frozenOffset;
                if (nextDisplayIndex == firstDisplayIndex)
                {
                    return true;
                }

                nextDisplayIndex = firstDisplayIndex;
            }
            else
            {
                nextDisplayIndex--;
                // Hidden columns are skipped leftward. A result below 0 means no visible column
                // lies to the left.
                while (nextDisplayIndex >= 0)
                {
                    GridViewColumn column = this.ColumnFromDisplayIndex(nextDisplayIndex);
                    if (column.IsVisible)
                    {
                        break;
                    }

                    nextDisplayIndex--;
                }

                if (nextDisplayIndex < 0)
                {
                    if (keyboardNavigationMode == KeyboardNavigationMode.Cycle)
                    {
                        nextDisplayIndex = this.InternalColumns.LastVisibleDisplayIndex;
                    }
                    else
                    {
                        if (keyboardNavigationMode == KeyboardNavigationMode.Contained)
                        {
                            return true;
                        }

                        this.MoveFocus(new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Left));
                        return true;
                    }
                }
            }

            return false;
        }

        internal GridViewCellBase TryFindCell(object item, GridViewColumn column)
        {
            GridViewRow row = this.GetRowForItem(item, false);
            // Cells are fetched by position in InternalColumns, not by display index.
            int columnIndex = this.InternalColumns.IndexOf(column);
            if (row != null && columnIndex >= 0)
            {
                return row.TryGetCell(columnIndex);
            }

            return null;
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Commits the pending changes and begins new insert operation.
        /// </summary>
        /// <returns>True if new item is entered into edit mode. Otherwise false.</returns>
        public bool BeginInsert()
        {
            if (!this.CommitEdit())
            {
                return false;
            }

            if (!(this.CanUserInsertRows && this.NewRow != null))
            {
                return false;
            }

            if (!this.AutoGenerateColumns || this.Columns.Count != 0)
            {
                // there are columns but none of them is visible
                int visibleCount = this.Columns.OfType<GridViewColumn>().Where(c => c.IsVisible).Count();
                if (visibleCount == 0 && RowStyle == null && RowStyleSelector == null && RowDetailsStyle == null
                    && RowDetailsStyleSelector == null && RowDetailsTemplate == null && RowDetailsTemplateSelector == null)
                {
                    return false;
                }
            }


            if (insertNewItemIsInProgress)
            {
                return false;
            }

            // The flag stays true while ShowInsertRowIfNeeded has queued the scroll-and-edit work.
            // The queued callbacks reset it, so a second call before they run returns false.
            insertNewItemIsInProgress = this.ShowInsertRowIfNeeded();

            // Reports whether the items collection is adding new at this moment. When the insert
            // row is shown through the deferred scroll path, this can already be true even though
            // edit mode begins later.
            return this.Items.IsAddingNew;
        }

        #endregion

        #region //Focus and navigation logic

        private Tuple<GridViewCell, bool> FindNextVisibleCell(FocusNavigationDirection direction)
        {
            var nextCell = this.FindNextCell(this.CurrentCell, direction);
            // This skips cells whose columns are hidden or are not tab stops in view mode. The
            // loop ends on a null cell, or on a cell with no column, which is returned as it is.
            while (nextCell.Item1 != null && nextCell.Item1.Column != null && (!nextCell.Item1.Column.IsVisible || !nextCell.Item1.Column.TabStopMode.IsGridViewTabStopSet(GridViewTabStop.StopInViewMode)))
            {
                nextCell = this.FindNextCell(nextCell.Item1, direction);
            }
            return nextCell;
        }

        private Tuple<GridViewCell, bool> FindNextEditableCell(FocusNavigationDirection direction)
        {
            var nextCell = this.FindNextCell(this.CurrentCell, direction);
            // This skips cells that are not edit-mode tab stops or cannot be edited. Each skipped
            // column is scrolled into view first so the following cell's container is realized
            // before TryGetCell is asked for it.
            while (nextCell.Item1 != null && nextCell.Item1.Column != null && (!nextCell.Item1.Column.TabStopMode.IsGridViewTabStopSet(GridViewTabStop.StopInEditMode) || !IsCellEditable(nextCell.Item1)))
            {
                // Get the next visible cell if the column cannot be edited.
                this.ScrollColumnIntoView(nextCell.Item1.Column);
                nextCell = this.FindNextCell(nextCell.Item1, direction);
            }

            return nextCell;
        }

        private static bool IsCellEditable(GridViewCell cell)
        {
            return cell.IsEnabled
                && cell.Column != null
                && cell.Column.IsVisible
                && cell.Column.CanEdit(cell.DataContext);
        }

        private Tuple<GridViewCell, bool> FindNextCell(GridViewCell currentCell, FocusNavigationDirection focusNavigationDirection)
        {
            bool requiresScrolling = false;
            GridViewCell nextCell = null;
            if (currentCell == null)
            {
                return Tuple.Create(default(GridViewCell), requiresScrolling);
            }
            GridViewRowItem parentRow = currentCell.ParentRow;
            if (parentRow == null)
            {
                return Tuple.Create(default(GridViewCell), requiresScrolling);
            }

            int? currentCellIndex = null;
            if (currentCell.Column != null)
            {
                currentCellIndex = currentCell.Column.DisplayIndex;
            }

            if (currentCellIndex.HasValue)
            {
                if (CheckIsLeavingRow(parentRow, currentCellIndex.Value, focusNavigationDirection))
                {
                    var result = this.HandleDifferentRowCase(parentRow, focusNavigationDirection);
                    nextCell = result.Item1;
                    requiresScrolling = result.Item2;
                }
                else
                {
                    nextCell = this.HandleSameRowCase(parentRow, currentCellIndex.Value, focusNavigationDirection);
                }
            }

            // A disabled cell is skipped by recursing from it in the same direction. Each step
            // moves past the disabled cell, so the recursion ends at an enabled cell, at a row
            // boundary that yields null, or when a row is not realized.
            if (nextCell != null && nextCell.IsEnabled == false)
            {
                return this.FindNextCell(nextCell, focusNavigationDirection);
            }

            return Tuple.Create(nextCell, requiresScrolling);
        }

        private static bool CheckIsLeavingRow(GridViewRowItem parentRow, int currentCellIndex, FocusNavigationDirection focusNavigationDirection)
        {
            // If the row is not attached to a data control, navigation stays within the row.
            GridViewDataControl dataControl = parentRow.GridViewDataControl ?? parentRow.GridViewDataControl;
            if (dataControl == null)
            {
                return false;
            }

            bool shouldChangeRow = true;
            int indexStep = 0;

            if (focusNavigationDirection == FocusNavigationDirection.Next)
            {
                indexStep++;
            }
            else
            {
                indexStep--;
            }

            // The walk starts one column past the current one, so the current column never counts
            // as a reason to stay on the row.
            currentCellIndex += indexStep;

            // Columns are looked up by display index. If no visible column remains in the
            // direction of travel, the row is left.
            while (currentCellIndex >= 0 && currentCellIndex < dataControl.InternalColumns.Count)
            {
                var column = dataControl.InternalColumns.ColumnFromDisplayIndex(currentCellIndex);
                if (column != null && column.IsVisible)
                {
                    shouldChangeRow = false;
                    break;
                }

                currentCellIndex += indexStep;
            }

            return shouldChangeRow;
        }

        private Tuple<GridViewCell, bool> HandleDifferentRowCase(GridViewRowItem parentRow, FocusNavigationDirection focusNavigationDirection)
        {
            bool requiresScrolling = false;
            if (parentRow.Item != null)
            {
                var nextRowTuple = this.FindNextRow(parentRow, focusNavigationDirection);

                GridViewRowItem nextRow = nextRowTuple.Item1;

                requiresScrolling = nextRowTuple.Item2;
                if (nextRow != null)
                {
                    // Starting one step outside the column range (-1 going forward, Count going
                    // backward) makes FindNextVisibleCellIndex land on the first or last visible
                    // column of the new row.
                    int currentIndex = focusNavigationDirection == FocusNavigationDirection.Next ? -1 : this.InternalColumns.Count;
                    currentIndex = this.FindNextVisibleCellIndex(currentIndex, focusNavigationDirection);

                    this.ScrollColumnIntoView(this.InternalColumns.ColumnFromDisplayIndex(currentIndex));

                    var nextcell = nextRow.TryGetCell(currentIndex) as GridViewCell;

                    return Tuple.Create(nextcell, requiresScrolling);
                }
            }

            return Tuple.Create(null as GridViewCell, requiresScrolling);
        }

        private GridViewCell HandleSameRowCase(GridViewRowItem parentRow, int currentCellIndex, FocusNavigationDirection focusNavigationDirection)
        {
            if (parentRow.Cells.Count > 0)
            {
                int index = this.FindNextVisibleCellIndex(currentCellIndex, focusNavigationDirection);
                // Guards against the out-of-range index FindNextVisibleCellIndex returns when no
                // visible column lies in that direction.
                if (index < 0 || index > this.InternalColumns.Count - 1)
                {

                    return null;
                }

                this.ScrollColumnIntoView(this.InternalColumns.ColumnFromDisplayIndex(index));

                var nextCell = parentRow.TryGetCell(index) as GridViewCell;

                return nextCell;
            }

            return null;
        }

        private int FindNextVisibleCellIndex(int currentCellIndex, FocusNavigationDirection focusNavigationDirection)
        {
            int index = currentCellIndex;

            int indexStep = focusNavigationDirection == FocusNavigationDirection.Next ? 1 : -1;
            var internalColumnCollection = this.InternalColumns.OfType<GridViewColumn>();

            // Both bounds stop at -1 and Columns.Count, so a walk that finds no visible column
            // returns an index outside the column range; callers must range-check the result
            // before using it as a display index.
            while (index >= -1 && index <= this.Columns.Count)
            {
                index = index + indexStep;

                var column = internalColumnCollection.ElementAtOrDefault(index);

                if (column != null && this.IsColumnVisible(index))
                {
                    break;
                }
            }

            return index;
        }

        private bool IsColumnVisible(int displayIndex)
        {
            GridViewColumn column = this.InternalColumns.ColumnFromDisplayIndex(displayIndex);
            if (column == null)
            {
                return false;
            }

            return column.IsVisible;
        }

        private Tuple<GridViewRowItem, bool> FindNextRow(GridViewRowItem currentRow, FocusNavigationDirection focusNavigationDirection)
        {
            bool requiresScrolling = false;
            object nextItem = null;

            if (currentRow is GridViewNewRow)
            {
                if (this.EffectiveNewRowPosition == GridViewNewRowPosition.Bottom)
                {
                    return Tuple.Create(default(GridViewRowItem), requiresScrolling);
                }

                // When the new row sits at the top, the step away from it goes to the first data
                // item, or to the second one when the new row's own item is already first in
                // Items; with no such item there is nowhere to go.
                nextItem = this.Items.Count > 0 ? (currentRow.Item != this.Items[0]) ? this.Items[0] : this.Items.Count > 1 ? this.Items[1] : null : null;
            }
            else
            {
                var currentRowIndex = this.Items.IndexOf(currentRow.Item);
                int newRowIndex = -1;

                if (focusNavigationDirection != FocusNavigationDirection.Previous)
                {
                    newRowIndex = currentRowIndex + 1;
                }
                else
                {
                    newRowIndex = currentRowIndex - 1;
                }

                if (newRowIndex > -1 && newRowIndex < this.Items.Count)
                {
                    nextItem = this.Items[newRowIndex];
                }
            }

            if (nextItem == null)
            {
                return Tuple.Create(default(GridViewRowItem), requiresScrolling);
            }

            // A null row means the next item has no realized container because it is scrolled out
            // of view. The item is scrolled in asynchronously and Move is replayed from the
            // callback, so the returned cell is null and the flag tells the caller a move is still
            // pending.
            GridViewRowItem nextRow = this.GetRowForItem(nextItem);
            if (nextRow == null)
            {
                requiresScrolling = true;
                this.ScrollIntoViewAsync(nextItem, (FrameworkElement f) => this.Move(focusNavigationDirection, null));
            }

            return Tuple.Create(nextRow, requiresScrolling);
        }

        private void RefreshVisualizedRows()
        {
            this.ItemContainerGeneratorInternal.Refresh();
        }

        internal void RaiseCurrentCellChangedEvent(GridViewCell oldCell, GridViewCell newCell)
        {
            GridViewCurrentCellChangedEventArgs args = new GridViewCurrentCellChangedEventArgs(oldCell, newCell);
            args.RoutedEvent = GridViewDataControl.CurrentCellChangedEvent;
            this.RaiseEvent(args);
        }

        internal bool CanColumnGroup(string columnName)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                return false;
            }

            foreach (var column in this.Columns)
            {
                GridViewBoundColumnBase c = column as GridViewBoundColumnBase;
                if (c != null && c.GetDataMemberName() == columnName)
                {
                    return c.CanGroup();
                }
            }

            return false;
        }

        #endregion

        #region Columns

        /// <summary>
        /// This method changes the current position of a column in the ordered sequence of columns
        /// in the GridView control. This method is not reversible and has to be called manually, or
        /// using AllowColumnReordering built-in capability.
        /// </summary>
        /// <param name="oldIndex">The index of the moved column before the change</param>
        /// <param name="newIndex">The new index of the column</param>
        public void ReorderColumns(int oldIndex, int newIndex)
        {
            if (this.Columns.Count == 0)
            {
                return;
            }

            if (oldIndex != newIndex)
            {
                // If no column is found at oldIndex, the event is not raised, but rows are still
                // rearranged and the frozen count is still adjusted.
                GridViewColumn column = this.InternalColumns.ColumnFromDisplayIndex(oldIndex);

                if (column != null)
                {
                    column.DisplayIndex = newIndex;
                    GridViewColumnEventArgs args = new GridViewColumnEventArgs(column);
                    this.OnColumnReordered(args);
                }

                this.InvalidateInternalRowsArrange();
                // The frozen count is adjusted after the display index changes and uses the
                // indices as they were passed in.
                UpdateFrozenColumnsCount(oldIndex, newIndex);
            }
        }

        /// <summary>
        /// Occurs when the user initiates column reordering via the GridView UI.
        /// </summary>
        public event EventHandler<ColumnReorderingEventArgs> ColumnReordering
        {
            add
            {
                this.AddHandler(ColumnReorderingEvent, value);
            }
            remove
            {
                this.RemoveHandler(ColumnReorderingEvent, value);
            }
        }

        /// <summary>
        /// Occurs when a column has changed its position in the ordered sequence of
        /// columns as a result of the user reordering the column via the UI.
        /// </summary>
        public event EventHandler<GridViewColumnEventArgs> ColumnReordered;

        /// <summary>
        /// Raises the ColumnReordered event.
        /// </summary>
        protected internal virtual void OnColumnReordered(GridViewColumnEventArgs e)
        {
            if (ColumnReordered != null)
            {
                ColumnReordered(this, e);
            }
        }

        #endregion

        #region New item row

        internal bool ShowInsertRowIfNeeded()
        {
            if (this.Items.CollectionView == null)
            {
                // Items source is empty.
                return false;
            }

            if (this.IsReadOnly || this.NewRow == null)
            {
                return false;
            }

            var newItem = this.CreateNewItem();

            if (newItem != null)
            {
                if (!this.IsNewRowVisible)
                {
                    // With no visible new row, a fixed-size source or a failed add moves the new
                    // row to the top. Otherwise the added item is scrolled into view at Render
                    // priority and its row enters edit mode once realized; both the success and
                    // failure callbacks clear insertNewItemIsInProgress.
                    if (this.IsSourceCollectionFixedSize || !this.dataAddedSuccessfully)
                    {
                        this.NewRowPosition = GridViewNewRowPosition.Top;
                    }
                    else
                    {
                        Action<FrameworkElement> showInsertRowEditorAction = delegate(FrameworkElement element) { ((GridViewRow)element).BeginEdit(); this.insertNewItemIsInProgress = false; };
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action<object, GridViewColumn, Action<FrameworkElement>, Action>(ScrollIntoViewAsync), newItem, this.CurrentColumn, showInsertRowEditorAction, new Action(() => { this.insertNewItemIsInProgress = false; }));
                        return true;                        
                    }
                }

                // This re-checks visibility because setting NewRowPosition above may have made the
                // new row visible.
                if (this.IsNewRowVisible && this.NewRow != null)
                {
                    this.NewRow.Item = newItem;
                    this.NewRow.DataContext = newItem;
                    this.SubscribeForEvents(newItem, this.NewRow);

                    this.NewRow.BeginEdit();
                }               
            }

            return false;
        }

        internal object CreateNewItem()
        {
            var eventArgs = new GridViewAddingNewEventArgs(this);
            this.OnAddingNewDataItem(eventArgs);
            if (eventArgs.Cancel)
            {
                return null;
            }

            object createdNewItem = eventArgs.NewObject;

            // Notifications are suspended only when the visible new row hosts the item, presumably
            // so that adding it does not also produce a regular data row.
            if (this.IsNewRowVisible)
            {
                this.Items.SuspendNotifications();
            }

            if (createdNewItem == null)
            {
                createdNewItem = this.Items.AddNew();
                // AddNew with no argument reports success only by returning a non-null item; the
                // overload that takes an item reports success as a bool.
                this.dataAddedSuccessfully = createdNewItem != null;
            }
            else
            {
                this.dataAddedSuccessfully = this.Items.AddNew(createdNewItem);
            }

            // For a child table, each relation field of the new item is set from the parent row's
            // item, so the new child stays linked to its parent.
            if (createdNewItem != null && this.ParentRow != null
                  && this.TableDefinition.Relation is TableRelation)
            {
                TableRelation relation = (TableRelation)this.TableDefinition.Relation;
                foreach (FieldDescriptorNamePair fields in relation.FieldNames)
                {
                    this.SetForeignKey(createdNewItem, fields);
                }
            }

            return createdNewItem;
        }

        private void SetForeignKey(object data, FieldDescriptorNamePair fields)
        {
            object parentKeyValue = ObjectDataBinder.GetValue(ParentRow.Item, fields.ParentFieldDescriptorName);
            bool setValue = false;

            // Handle DataRowViews and DataRows the same because the PropertyDescriptor
            // cannot be used to set the value - column caption is used instead of name.
            var dataRow = data as System.Data.DataRow;
            // DataRow values are matched by DataColumn.ColumnName rather than through a
            // PropertyDescriptor. If no column matches, the code falls back to the descriptor
            // lookup below.
            if (dataRow != null)
            {
                foreach (System.Data.DataColumn col in dataRow.Table.Columns)
                {
                    if (col.ColumnName == fields.ChildFieldDescriptorName)
                    {
                        dataRow[col] = parentKeyValue;
                        setValue = true;
                        break;
                    }
                }
            }

            // For all other types - use PropertyDescriptors.
            if (!setValue)
            {
                foreach (var prop in TypeDescriptor.GetProperties(data))
                {
                    if (((PropertyDescriptor)prop).Name == fields.ChildFieldDescriptorName)
                    {
                        // This will work even for PropertyDescriptors which have a property with 
                        // differnt name, name not used.
                        ((PropertyDescriptor)prop).SetValue(data, parentKeyValue);
                        break;
                    }
                }
            }
        }

        #endregion

        private void UpdateFrozenColumnsCount(int oldIndex, int newIndex)
        {
            // Moving a column from the unfrozen part into the frozen part grows the frozen count
            // by one, and moving it out shrinks the count. For example, with FrozenColumnCount 2,
            // moving index 4 to 0 makes the count 3.
            if (newIndex < this.FrozenColumnCount && oldIndex >= this.FrozenColumnCount)
            {
                this.FrozenColumnCount += 1;
            }

            if (newIndex >= this.FrozenColumnCount && oldIndex < this.FrozenColumnCount)
            {
                this.FrozenColumnCount -= 1;
            }
        }

        private void RefreshInternalScrollHost()
        {
            if (this.InternalScrollHost != null)
            {
                // The scroll host is invalidated at ApplicationIdle so the work runs after pending
                // layout and input have been processed.
                this.Dispatcher.BeginInvoke(this.InternalScrollHost.InvalidateMeasure, DispatcherPriority.ApplicationIdle);
                this.Dispatcher.BeginInvoke(this.InternalScrollHost.InvalidateArrange, DispatcherPriority.ApplicationIdle);
                this.Dispatcher.BeginInvoke(this.InternalScrollHost.InvalidateScrollInfo, DispatcherPriority.ApplicationIdle);
            }
        }

        #region Hierarchy Expansion

        /// <summary>
        /// Expands the current hierarchy item.
        /// </summary>
        public void ExpandHierarchyItem(object hierarchyItem)
        {
            this.ToggleHierarchyItemExpandState(hierarchyItem, true, false);
        }

        /// <summary>
        /// Expands the current hierarchy item.
        /// </summary>
        /// <param name="preserveLocalSettings">True to set the <see cref="GridViewRow.IsExpandableProperty"/> and the <see cref="GridViewRow.IsExpandedProperty"/> attached properties. 
        /// False to use values generated from the local GridViewDataControl DetailsTemplate.</param>
        public void ExpandHierarchyItem(object hierarchyItem, bool preserveLocalSettings)
        {
            this.ToggleHierarchyItemExpandState(hierarchyItem, true, preserveLocalSettings);
        }

        /// <summary>
        /// Collapses the current hierarchy item.
        /// </summary>
        public void CollapseHierarchyItem(object hierarchyItem)
        {
            this.ToggleHierarchyItemExpandState(hierarchyItem, false, false);
        }

        /// <summary>
        /// Collapses the current hierarchy item.
        /// </summary>
        /// <param name="preserveLocalSettings">True to set the <see cref="GridViewRow.IsExpandableProperty"/> and the <see cref="GridViewRow.IsExpandedProperty"/> attached properties.
        /// False to use values generated from the local GridViewDataControl DetailsTemplate.</param>
        public void CollapseHierarchyItem(object hierarchyItem, bool preserveLocalSettings)
        {
            this.ToggleHierarchyItemExpandState(hierarchyItem, false, preserveLocalSettings);
        }

        /// <summary>
        /// Gets the expanded state of the specified item.
        /// </summary>
        /// <param name="item">The item which expanded state should be tested.</param>
        /// <returns></returns>
        public bool IsExpanded(object item)
        {
            var group = item as IGroup;
            if (group != null)
            {
                // Groups are checked through the IsExpanded overload that takes an IGroup.
                return IsExpanded(group);
            }

            object isExpanded = null;
            this.ItemStorage.TryGetValue(item, GridViewRow.IsExpandedProperty, out isExpanded);
            // An item with no stored IsExpanded value counts as collapsed.
            if (isExpanded == null)
            {
                return false;
            }

            return (bool)isExpanded;
        }

        internal virtual void ToggleHierarchyItemExpandState(object hierarchyItem, bool newState, bool preserveLocalSettings)
        {
            GridViewRow row = this.GetRowForItem(hierarchyItem);
    
            // The raise method's return value is used as a cancel flag: expansion is toggled only
            // when it returns false.
            if (!this.RaiseRowIsExpandedChanging(row))
            {
                this.ToggleHierarchyItemExpandStateCore(hierarchyItem, newState, preserveLocalSettings);
            }          
        }

        internal virtual void ToggleHierarchyItemExpandStateCore(object hierarchyItem, bool newState, bool preserveLocalSettings)
        {
            GridViewRow row = this.GetRowForItem(hierarchyItem);
            // With preserveLocalSettings, expandability comes from a RowStyle or RowStyleSelector
            // setter and falls back to true; otherwise it is forced to true. GetRowIsExpandable
            // never returns null, so the row's own IsExpandable is never used as a fallback here.
            bool? hierarchyItemIsExpandableObject = preserveLocalSettings ? this.GetRowIsExpandable(hierarchyItem) : true;

            bool? shouldSet;

            if (row != null)
            {
                hierarchyItemIsExpandableObject = hierarchyItemIsExpandableObject.HasValue ? hierarchyItemIsExpandableObject : row.IsExpandable;
                shouldSet = hierarchyItemIsExpandableObject;
                // The row's properties, and IsExpanded in ItemStorage below, are written only when
                // the item is expandable. IsExpandable itself is always stored, so row containers
                // realized later pick up the state.
                if (shouldSet.GetValueOrDefault() && shouldSet.HasValue)
                {
                    row.SetValue(GridViewRow.IsExpandableProperty, hierarchyItemIsExpandableObject);
                    row.SetValue(GridViewRow.IsExpandedProperty, newState);
                }
            }

            this.ItemStorage.SetValue(hierarchyItem, GridViewRow.IsExpandableProperty, hierarchyItemIsExpandableObject);

            bool? hierarchyItemIsExpandable = hierarchyItemIsExpandableObject;
            if (hierarchyItemIsExpandable.GetValueOrDefault() && hierarchyItemIsExpandable.HasValue)
            {
                this.ItemStorage.SetValue(hierarchyItem, GridViewRow.IsExpandedProperty, newState);
            }
        }

        private bool? GetRowIsExpandable(object item)
        {
            if (this.RowStyle != null)
            {
                bool? expandable = GetRowIsExpandableFromStyle(this.RowStyle, item);
                return expandable.HasValue ? expandable : true;
            }

            if (this.RowStyleSelector != null)
            {
                Style style = this.RowStyleSelector.SelectStyle(item, null);
                bool? expandable = GetRowIsExpandableFromStyle(style, item);

                return expandable.HasValue ? expandable : true;
            }

            return true;
        }

        private static bool? GetRowIsExpandableFromStyle(Style style, object item)
        {
            if (style != null)
            {
                // Only the first IsExpandable setter in the style is read. A Binding is evaluated
                // against the item, and a value that is not a bool gives null.
                Setter setter = style.Setters.OfType<Setter>().Where(x => x.Property == GridViewRow.IsExpandableProperty).FirstOrDefault();
            
                if (setter != null)
                {
                    Binding binding = setter.Value as Binding;
                    if (binding != null)
                    {
                        return BindingExpressionHelper.GetValue(item, binding) as bool?;
                    }

                    return setter.Value as bool?;
                }
            }

            return null;
        }

        /// <summary>
        /// Expands all hierarchy items.
        /// </summary>
        public void ExpandAllHierarchyItems()
        {
            this.ToggleHierarchyItemsExpandState(true, false);
        }

        /// <summary>
        /// Expands all hierarchy items.
        /// </summary>
        /// <param name="preserveLocalSettings">True to set the <see cref="GridViewRow.IsExpandableProperty"/> and the <see cref="GridViewRow.IsExpandedProperty"/> attached properties. 
        /// False to use values generated from the local GridViewDataControl DetailsTemplate.</param>
        public void ExpandAllHierarchyItems(bool preserveLocalSettings)
        {
            this.ToggleHierarchyItemsExpandState(true, preserveLocalSettings);
        }

        /// <summary>
        /// Collapses all hierarchy items.
        /// </summary>
        public void CollapseAllHierarchyItems()
        {
            this.ToggleHierarchyItemsExpandState(false, false);
        }

        /// <summary>
        /// Collapses all hierarchy items.
        /// </summary>
        /// <param name="preserveLocalSettings">True to set the <see cref="GridViewRow.IsExpandableProperty"/> and the <see cref="GridViewRow.IsExpandedProperty"/> attached properties. 
        /// False to use values generated from the local GridViewDataControl DetailsTemplate.</param>
        public void CollapseAllHierarchyItems(bool preserveLocalSettings)
        {
            this.ToggleHierarchyItemsExpandState(false, preserveLocalSettings);
        }

        internal virtual void ToggleHierarchyItemsExpandState(bool isExpanded, bool preserveLocalSettings)
        {
            // When grouping, the leaves of the groups are toggled, so every data item is reached.
            IEnumerable collection = this.IsGrouping ? this.Groups.Leaves() : this.Items;

            foreach (var childItem in collection)
            {
                this.ToggleHierarchyItemExpandState(childItem, isExpanded, preserveLocalSettings);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Overrides the OnMouseLeftButtonDown method to mark the event as handled for the hierarchical rows.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.FocusIfNeeded();
            // In a nested child grid the click is marked handled so that the parent grid does not
            // process it as well.
            if (this.ParentRow != null)
            {
                e.Handled = true;
            }
        }

        private void FocusIfNeeded()
        {
            if (!this.IsKeyboardFocusWithin)
            {
                this.Focus();
            }
        }

        private void OnAnyMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.SelectionDrag.End();
            if (this.ParentRow != null)
            {
                e.Handled = true;
            }
        }

        #endregion

        #region IScrollingServiceCore and IScrollingInfo members

        internal GridViewScrollViewer InternalScrollHost
        {
            get
            {
                this.EnsureInternalScrollControls();
                return this.internalScrollHost;
            }
        }

        /// <summary>
        /// Gets the internal <see cref="ScrollContentPresenter"/> used for scrolling the visual data.
        /// </summary>
        internal ScrollContentPresenter InternalScrollContentPresenter
        {
            get
            {
                this.EnsureInternalScrollControls();
                return this.internalScrollContentPresenter;
            }
        }

        internal void EnsureInternalScrollControls()
        {
            // The presenter and the scroll host are looked up lazily, from ItemsHost or, failing
            // that, from the first tracked row. A lookup through ItemsHost is accepted only when
            // the nearest enclosing GridViewDataControl is this one, so a nested grid never takes
            // its parent's scroll parts. The SizeChanged handler and the offset binding are
            // attached only once, when the field is first set.
            if (this.internalScrollContentPresenter == null)
            {
                if (this.ItemsHost != null)
                {
                    var contentPresenter = this.ItemsHost.ParentOfType<ScrollContentPresenter>();
                    if (contentPresenter != null && contentPresenter.ParentOfType<GridViewDataControl>() == this)
                    {
                        this.internalScrollContentPresenter = contentPresenter;
                    }
                }
                else if (this.rowTrackingRoot != null && this.rowTrackingRoot.Count > 0)
                {
                    GridViewRowItem row = this.rowTrackingRoot.First();
                    this.internalScrollContentPresenter = row.ParentOfType<ScrollContentPresenter>();
                }

                if (this.internalScrollContentPresenter != null)
                {
                    this.internalScrollContentPresenter.SizeChanged += this.OnInternalScrollContentPresenterSizeChanged;
                }
            }

            if (this.internalScrollHost == null)
            {
                if (this.ItemsHost != null)
                {
                    var scrollHost = this.ItemsHost.ParentOfType<GridViewScrollViewer>();
                    if (scrollHost != null && scrollHost.ParentOfType<GridViewDataControl>() == this)
                    {
                        this.internalScrollHost = scrollHost;
                    }
                }
                else if (this.rowTrackingRoot != null && this.rowTrackingRoot.Count > 0)
                {
                    GridViewRowItem row = this.rowTrackingRoot.First();
                    this.internalScrollHost = row.ParentOfType<GridViewScrollViewer>();
                }

                if (this.internalScrollHost != null)
                {
                    var binding = new Binding("ContentHorizontalOffset");
                    binding.Source = this.internalScrollHost;
                    this.SetBinding(GridViewDataControl.HorizontalScrollOffsetProperty, binding);
                }
            }
        }

        private object OnDelayedViewportWidthChanged(object args)
        {
            // Returns early if the pending change has already been handled.
            if (!this.viewportWidthChangeNotificationPending)
            {
                return null;
            }

            double difference = this.finalViewportWidth - this.originalViewportWidth;
            if (!DoubleUtil.AreClose(difference, 0))
            {
                this.NotifyPropertyChanged(this, "ViewportWidth", default(DependencyPropertyChangedEventArgs), UpdateTarget.ColumnCollection | UpdateTarget.ColumnHeadersPresenter | UpdateTarget.CellsPresenter);
                double ActualViewportWidth = this.finalViewportWidth;
                // Columns are sized against the viewport width minus the cells panel's horizontal
                // offset. For example, a final width of 750 with an offset of 30 leaves 720.
                ActualViewportWidth -= this.CellsPanelHorizontalOffset;
                this.InternalColumns.SetColumnWidthsOnAvailableSpaceChange(difference, ActualViewportWidth);
                if (this.VirtualizingPanel != null)
                {
                    this.VirtualizingPanel.InvalidateMeasure();
                }                
            }

            // The flag is cleared even when there was no net change, so the next size change
            // schedules a new pass.
            this.viewportWidthChangeNotificationPending = false;

            return null;
        }

        private static void OnNotifyHorizontalOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.ColumnCollection | UpdateTarget.ColumnHeadersPresenter | UpdateTarget.CellsPresenter);
        }

        internal double HorizontalScrollOffset
        {
            get
            {
                return (double)this.GetValue(GridViewDataControl.HorizontalScrollOffsetProperty);
            }
        }

        internal void OnViewportSizeChanged(Size oldSize, Size newSize)
        {
            // While column widths are still being calculated, the resize is ignored because that
            // pass will use the new size anyway.
            if (this.InternalColumns.ColumnWidthsCalculationPending)
            {
                // we will calculate all coulmns with all new sizes when the layout is updated
                return;
            }

            double difference = newSize.Width - oldSize.Width;

            if (!DoubleUtil.AreClose(difference, 0))
            {
                this.finalViewportWidth = newSize.Width;
                // Several size changes before the dispatcher runs are folded into one. The
                // original width is kept from the first change and the final width from the
                // latest. For example, 800 to 780 to 750 gives one adjustment with a difference of
                // -50.
                if (!this.viewportWidthChangeNotificationPending)
                {
                    this.originalViewportWidth = oldSize.Width;
                    this.Dispatcher.BeginInvoke(new DispatcherOperationCallback(this.OnDelayedViewportWidthChanged), DispatcherPriority.Loaded, this);
                    this.viewportWidthChangeNotificationPending = true;
                }
            }
        }

        #endregion

        #region Column Resize event

        public event EventHandler<ColumnWidthChangedEventArgs> ColumnWidthChanged
        {
            add
            {
                this.AddHandler(GridViewDataControl.ColumnWidthChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewDataControl.ColumnWidthChangedEvent, value);
            }
        }

        internal void RaiseColumnWidthChanged(GridViewColumn column, GridViewLength originalLength, GridViewLength currentLength)
        {
            ColumnWidthChangedEventArgs args = new ColumnWidthChangedEventArgs(GridViewDataControl.ColumnWidthChangedEvent, column, originalLength, currentLength);
            this.RaiseEvent(args);
        }

        #endregion

        #region Column Resizing

        public event EventHandler<ColumnWidthChangingEventArgs> ColumnWidthChanging
        {
            add
            {
                this.AddHandler(GridViewDataControl.ColumnWidthChangingEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewDataControl.ColumnWidthChangingEvent, value);
            }
        }

        #endregion


        internal bool RaiseColumnWidthChanging(GridViewColumn column, GridViewLength originalLength, double widthChange)
        {
            // The width change is converted to a GridViewLength for the event arguments. The
            // return value is the handlers' Cancel flag, so true tells the caller to discard the
            // resize.
            ColumnWidthChangingEventArgs args = new ColumnWidthChangingEventArgs(ColumnWidthChangingEvent, column, originalLength, (GridViewLength)widthChange);
            this.RaiseEvent(args);
            return args.Cancel;
        }

        void OnInternalScrollContentPresenterSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The viewport change is forwarded only when the content presenter does not scroll its
            // content itself, meaning pixel scrolling is in use.
            if (this.internalScrollContentPresenter != null && !this.internalScrollContentPresenter.CanContentScroll)
            {
                this.OnViewportSizeChanged(e.PreviousSize, e.NewSize);
            }

            // The header, new and footer rows clear their cached desired size and remeasure, so
            // they take the new width rather than keep the size measured for the old one.
            Size emptySize = new Size();
            if (this.HeaderRow != null)
            {
                this.HeaderRow.DesiredSizeInternal = emptySize;
                this.HeaderRow.InvalidateMeasure();
            }

            if (this.NewRow != null)
            {
                this.NewRow.DesiredSizeInternal = emptySize;
                this.NewRow.InvalidateMeasure();
            }

            if (this.FooterRow != null)
            {
                this.FooterRow.DesiredSizeInternal = emptySize;
                this.FooterRow.InvalidateMeasure();
            }
        }

        internal GridViewColumn GetPreviousVisibleColumnFromDisplayIndex(int displayIndex)
        {
            // Scans left from the position just before displayIndex and skips hidden columns. It
            // returns null when no visible column lies to the left, including when displayIndex is
            // 0.
            for (int i = displayIndex - 1; i >= 0; i--)
            {
                GridViewColumn column = this.ColumnFromDisplayIndex(i);
                if (column != null && column.IsVisible)
                {
                    return column;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the column placed at the specified display index.
        /// </summary>
        /// <param name="displayIndex">The display index.</param>
        /// <returns>
        /// The column placed at the specified display index.
        /// </returns>
        public GridViewColumn ColumnFromDisplayIndex(int displayIndex)
        {
            // Valid indexes run from 0 to Columns.Count - 1. Anything else throws instead of
            // returning null.
            if (displayIndex < 0 || displayIndex >= this.Columns.Count)
            {
                throw new ArgumentOutOfRangeException("displayIndex", "DataGrid_DisplayIndexOutOfRange");
            }

            return this.InternalColumns.ColumnFromDisplayIndex(displayIndex);
        }

        /// <summary>
        /// Occurs when a column's display index has changed.
        /// </summary>
        public event EventHandler<GridViewColumnEventArgs> ColumnDisplayIndexChanged;

        /// <summary>
        /// Raises the <see cref="E:ColumnDisplayIndexChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="GridViewColumnEventArgs"/> instance containing the event data.</param>
        protected internal virtual void OnColumnDisplayIndexChanged(GridViewColumnEventArgs e)
        {
            if (this.ColumnDisplayIndexChanged != null)
            {
                this.ColumnDisplayIndexChanged(this, e);
            }

            if (this.HeaderRow != null)
            {
                // Merged headers span adjacent columns, so they are rebuilt whenever the display
                // order changes.
                this.HeaderRow.RefreshMergedHeaders();
            }
        }

        /// <summary>
        /// Internal Implementation detail to expose display index list to internal assemblies.
        /// </summary>
        internal List<int> DisplayIndexMap
        {
            get
            {
                return this.InternalColumns.DisplayIndexes;
            }
        }

        /// <summary>
        /// Validates the new display index - internal for our use.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="displayIndex">The display index.</param>
        internal void ValidateDisplayIndex(GridViewColumn column, int displayIndex)
        {
            this.InternalColumns.CheckDisplayIndex(column, displayIndex);
        }

        /// <summary>
        /// Provides the column index from from display index.
        /// </summary>
        /// <param name="displayIndex">The display index.</param>
        /// <returns>
        /// Related column index.
        /// </returns>
        internal int ColumnIndexFromDisplayIndex(int displayIndex)
        {
            // Indexes outside the map give -1 rather than throwing, which lets callers test for a
            // missing column.
            if (displayIndex >= 0 && displayIndex < this.DisplayIndexMap.Count)
            {
                return this.DisplayIndexMap[displayIndex];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Gets the <see cref="GridViewHeaderCell"/> realized for the <see cref="GridViewColumn"/> placed at the specified visual position index.
        /// </summary>
        /// <param name="displayIndex">Visual position index of the requested column.</param>
        /// <returns>The <see cref="GridViewHeaderCell"/> realized with the specified visual position or null if it could not be found.</returns>
        internal GridViewHeaderCell HeaderCellFromDisplayIndex(int displayIndex)
        {
            int columnIndex = this.ColumnIndexFromDisplayIndex(displayIndex);

            if (columnIndex != -1 && this.HeaderRow != null && this.HeaderRow.CellsPresenter != null && this.HeaderRow.CellsPresenter.ItemContainerGenerator != null)
            {
                // The header container is looked up by the column's collection index, not by its
                // display index, because header cells are generated in collection order.
                return (GridViewHeaderCell)this.HeaderRow.CellsPresenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
            }

            return null;
        }

        /// <summary>
        /// Gets a collection of GridViewColumn objects that represents
        /// all the columns in a GridView.
        /// </summary>
        public GridViewColumnCollection Columns
        {
            get
            {
                return this.InternalColumns;
            }
        }

        /// <summary>
        /// Gets the column groups of the data control.
        /// </summary>
        public ObservableCollection<GridViewColumnGroup> ColumnGroups { get; private set; }

        internal GridViewColumnCollectionInternal InternalColumns { get; private set; }

        private static void OnNotifyColumnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.ColumnHeaders);
        }

        /// <summary>
        /// Gets or sets column's width. If set will override the width applied to the Columns.
        /// </summary>
        public GridViewLength ColumnWidth
        {
            get { return (GridViewLength)this.GetValue(ColumnWidthProperty); }
            set { this.SetValue(ColumnWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimum width applied per default to all columns. If set will override the minimum width of the scroll host.
        /// </summary>
        public double MinColumnWidth
        {
            get { return (double)this.GetValue(MinColumnWidthProperty); }
            set { this.SetValue(MinColumnWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum width applied per default to all columns. If set will override the maximum width of the scroll host.
        /// </summary>
        public double MaxColumnWidth
        {
            get { return (double)this.GetValue(MaxColumnWidthProperty); }
            set { this.SetValue(MaxColumnWidthProperty, value); }
        }

        private static void OnColumnSizeConstraintChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.Columns);
        }

        private static bool ValidateMinColumnWidth(object v)
        {
            var minWidth = (double)v;
            // Zero is allowed. Negative values, NaN and positive infinity are rejected.
            return !(minWidth < 0) && !DoubleUtil.IsNaN(minWidth) && !double.IsPositiveInfinity(minWidth);
        }

        private static bool ValidateMaxColumnWidth(object v)
        {
            var maxWidth = (double)v;
            // Unlike the minimum, positive infinity is allowed here, so the default can leave
            // columns without an upper bound.
            return !(maxWidth < 0) && !DoubleUtil.IsNaN(maxWidth);
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the collection can change the average width, so the cached value is
            // discarded before anything else runs.
            this.InternalColumns.InvalidateAverageColumnWidth();
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.UpdateGridViewDataControlReference(e.NewItems, false);
                    UpdateColumnSizeConstraints(e.NewItems);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    this.UpdateGridViewDataControlReference(e.OldItems, true);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    this.UpdateGridViewDataControlReference(e.OldItems, true);
                    this.UpdateGridViewDataControlReference(e.NewItems, false);
                    UpdateColumnSizeConstraints(e.NewItems);
                    break;
            }

            // The frozen count is coerced again only after display indexes exist. Adding or
            // removing columns can change the upper bound it is checked against, and coercing any
            // earlier would run without an index map.
            if (this.InternalColumns.DisplayIndexesCreated)
            {
                this.CoerceValue(FrozenColumnCountProperty);
            }

            // Layout is invalidated only when a visible column was added, removed or replaced, or
            // the collection was reset. Changes limited to hidden columns leave widths untouched.
            bool layoutUpdateRequired = HasVisibleColumns(e.OldItems);
            layoutUpdateRequired |= HasVisibleColumns(e.NewItems);
            layoutUpdateRequired |= e.Action == NotifyCollectionChangedAction.Reset;

            if (layoutUpdateRequired)
            {
                this.InternalColumns.InvalidateColumn(true);
            }

            // Rows are updated only after the columns have been invalidated, so header, new,
            // footer and data rows rebuild their cells against the current column state.
            this.UpdateColumnsOnRows(e);

            if (layoutUpdateRequired && IsMove(e))
            {
                this.InternalColumns.InvalidateColumnWidthsCalculation();
            }

            if (this.HeaderRow != null)
            {
                this.HeaderRow.RefreshMergedHeaders();
            }
        }

        private static bool IsMove(NotifyCollectionChangedEventArgs e)
        {
            return !(e.Action == NotifyCollectionChangedAction.Move);
        }

        internal void UpdateGridViewDataControlReference(IList list, bool clear)
        {
            for (int i = 0, count = list.Count; i < count; i++)
            {
                GridViewColumn column = (GridViewColumn)list[i];
                if (clear)
                {
                    // The reference is cleared only when this control is the owner, so removal
                    // never detaches a column that has already been moved to another grid. If the
                    // removed column is current, CurrentColumn is reset so it does not point at a
                    // column outside the grid.
                    if (column.DataControl == this)
                    {
                        if (column.Equals(this.CurrentColumn))
                        {
                            this.CurrentColumn = null;
                        }
                        column.DataControl = null;
                    }
                }
                else
                {
                    // A column can belong to one grid only. Adding it here first removes it from
                    // its previous owner's Columns, which raises that grid's own change handling.
                    if (column.DataControl != null && column.DataControl != this)
                    {
                        column.DataControl.Columns.Remove(column);
                    }

                    column.DataControl = this;
                }
            }
        }

        private static void UpdateColumnSizeConstraints(IList list)
        {
            for (int i = 0, count = list.Count; i < count; i++)
            {
                GridViewColumn column = (GridViewColumn)list[i];
                column.UpdateProperties();
            }
        }

        private static bool HasVisibleColumns(IList columns)
        {
            if (columns != null && columns.Count > 0)
            {
                foreach (GridViewColumn column in columns)
                {
                    if (column.IsVisible)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void UpdateColumnsOnRows(NotifyCollectionChangedEventArgs e)
        {
            // Update all settings on Rows and Cells
            if (this.HeaderRow != null)
            {
                this.HeaderRow.OnColumnsChanged(this.InternalColumns, e);
            }

            if (this.NewRow != null)
            {
                this.NewRow.OnColumnsChanged(this.InternalColumns, e);
            }

            if (this.FooterRow != null)
            {
                this.FooterRow.OnColumnsChanged(this.InternalColumns, e);
            }

            foreach (GridViewRowItem row in this.rowTrackingRoot)
            {
                row.OnColumnsChanged(this.InternalColumns, e);
            }
        }

        /// <summary>
        /// Gets or sets the value that indicates whether the cells and rows will be in Selected state while the GridViewDataControl is not focused.
        /// </summary>
        public bool EnableLostFocusSelectedState
        {
            get { return (bool)this.GetValue(EnableLostFocusSelectedStateProperty); }
            set { this.SetValue(EnableLostFocusSelectedStateProperty, value); }
        }

        private static void OnEnableLostFocusSelectedStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gridView = d as GridViewDataControl;
            if (gridView != null)
            {
                gridView.ChangeVisualStatesOffAllSelectedRows();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether row virtualization is enabled. 
        /// When <c>True</c> only the visible rows are created which dramatically increases performance.
        /// </summary>
        public bool EnableRowVirtualization
        {
            get { return (bool)this.GetValue(EnableRowVirtualizationProperty); }
            set { this.SetValue(EnableRowVirtualizationProperty, value); }
        }

        private static void OnEnableRowVirtualizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl owner = (GridViewDataControl)d;
            bool value = (bool)e.NewValue;

            //// Set the attached property to inherit the value that comes from grid
            GridViewVirtualizingPanel.SetIsVirtualizing(d, value);
            owner.CoerceValue(GridViewVirtualizingPanel.IsVirtualizingProperty);
            owner.InvalidateGroupRows(value);

            owner.InvalidateInternalParts(false);
        }

        private void InvalidateGroupRows(bool value)
        {
            if (this.IsGrouping && this.ItemsHost != null)
            {
                foreach (UIElement item in this.ItemsHost.Children)
                {
                    GridViewVirtualizingPanel.SetIsVirtualizing(item, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether column virtualization is enabled. 
        /// When <c>True</c> only the visible columns are created which dramatically increases performance.
        /// </summary>
        public bool EnableColumnVirtualization
        {
            get { return (bool)this.GetValue(EnableColumnVirtualizationProperty); }
            set { this.SetValue(EnableColumnVirtualizationProperty, value); }
        }

        private static void OnEnableColumnVirtualizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.CellsPresenter | UpdateTarget.ColumnCollection | UpdateTarget.ColumnHeadersPresenter);
        }

        /// <summary>
        /// Gets the effective horizontal offset of the columns measured
        /// from the left edge of the client area.
        /// </summary>
        public double CellsPanelHorizontalOffset
        {
            get { return (double)this.GetValue(CellsPanelHorizontalOffsetProperty); }
            private set { this.SetValue(CellsPanelHorizontalOffsetPropertyKey, value); }
        }

        /// <summary>
        /// Gets the value indicating whether the <see cref="CellsPanelHorizontalOffsetProperty"/> value generation is currently in progress.
        /// </summary>
        private bool CellsPanelHorizontalOffsetComputationPending
        {
            get;
            set;
        }

        internal void QueueInvalidateCellsPanelHorizontalOffset()
        {
            if (this.CellsPanelHorizontalOffsetComputationPending == false)
            {
                // Posting at Loaded priority lets the current layout pass finish, so the offset is
                // read from cells that have already been arranged. The flag is set right after
                // queuing; until the callback clears it, further calls queue nothing, so many
                // invalidations within one layout pass cost one recomputation.
                this.Dispatcher.BeginInvoke((DispatcherOperationCallback)this.InvalidateCellsPanelHorizontalOffset, DispatcherPriority.Loaded, new object[] { this });
                this.CellsPanelHorizontalOffsetComputationPending = true;
            }
        }

        private object InvalidateCellsPanelHorizontalOffset(object args)
        {
            // Returns without work if the flag was already cleared, so a queued callback never
            // recomputes an offset nobody asked for.
            if (this.CellsPanelHorizontalOffsetComputationPending == false)
            {
                return null;
            }

            IProvideGridViewColumn firstCellOrColumnHeader = this.GetAnyCellOrColumnHeader();

            if (firstCellOrColumnHeader != null)
            {
                // The offset comes from wherever the first header cell, or else the first data
                // cell, sits in its cells panel. Columns start there, and
                // GetViewportWidthForColumns subtracts it from the viewport width.
                this.CellsPanelHorizontalOffset = GridViewPropertyUpdater.GetParentCellsPanelHorizontalOffset(firstCellOrColumnHeader);

                if (this.HeaderRow != null && this.HeaderRow.CommonHeaderPresenter != null)
                {
                    this.HeaderRow.CommonHeaderPresenter.RealizeHeaders();
                }
            }

            // The flag is cleared even when no cell or header exists yet. Otherwise the next
            // QueueInvalidateCellsPanelHorizontalOffset would queue nothing and the offset would
            // never be computed once rows appear.
            this.CellsPanelHorizontalOffsetComputationPending = false;

            return null;
        }

        internal IProvideGridViewColumn GetAnyCellOrColumnHeader()
        {
            // Prefers the first header cell. Otherwise it uses the first cell of the first tracked
            // row, and returns null when neither is realized.
            if (this.HeaderRow != null && this.HeaderRow.Cells.Count > 0)
            {
                return this.HeaderRow.Cells.First();
            }

            if (this.rowTrackingRoot != null && this.rowTrackingRoot.Count > 0)
            {
                var row = this.rowTrackingRoot.First();
                if (row.Cells.Count > 0)
                {
                    return row.Cells.First();
                }
            }

            return null;
        }

        internal double GetViewportWidthForColumns()
        {
            if (this.InternalScrollHost == null)
            {
                return 0;
            }

            var width = 0.0;
            width = this.InternalScrollHost.ViewportWidth;

            // Width left for columns once the leading offset is taken out. For example, a 500
            // viewport with a 24 offset leaves 476. It returns 0 while there is no scroll host.
            return width - this.CellsPanelHorizontalOffset;
        }

        internal double InitialViewportWidth { get; private set; }

        /// <summary>
        /// Measures the child elements of the control in anticipation of arranging them during the arrange pass.
        /// </summary>
        /// <param name="availableSize">The available size that this element can give to child elements. Indicates an upper limit that child elements should not exceed.</param>
        /// <returns>
        /// The size that the control determines it needs during layout.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // A finite height means rows are virtualized inside a bounded viewport, so column
            // widths are recalculated on every measure to fit the rows that are currently
            // realized.
            if (this.EnableRowVirtualization && !double.IsInfinity(availableSize.Height))
            {
                this.InternalColumns.InvalidateColumnWidthsCalculation();
            }

            // When this control is hosted inside an outer GridViewDataControl, the measure data it
            // inherits is shifted right by the outer control's cells-panel offset, so nested rows
            // virtualize against the part of the viewport that holds columns. For example, with an
            // offset of 24 a viewport starting at 0 now starts at 24. When the outer control has
            // its own scroll host, the measure data is dropped.
            var measodeData = this.FindMeasureData();
            var radGrid = this.ParentOfType<GridViewDataControl>();
            if (measodeData != null && radGrid != null)
            {
                if (radGrid.InternalScrollHost == null)
                {
                    var bottom = new Point(measodeData.Viewport.Width - radGrid.CellsPanelHorizontalOffset, measodeData.Viewport.Bottom);
                    measodeData = new MeasureData(measodeData.AvailableSize, new Rect(new Point(measodeData.Viewport.Left + radGrid.CellsPanelHorizontalOffset, measodeData.Viewport.Top), bottom));
                }
                else
                {
                    measodeData = null;
                }
            }

            GridViewVirtualizingPanel.SetMeasureData(this, measodeData);
            // The measured width is kept as InitialViewportWidth before the base measure, so code
            // that runs during that measure reads this pass's value.
            this.InitialViewportWidth = availableSize.Width;
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Gets or sets the value indicating the count of columns that will be frozen on the left of the 
        /// grid view. Default value is zero.
        /// </summary>
        public int FrozenColumnCount
        {
            get { return (int)this.GetValue(FrozenColumnCountProperty); }
            set { this.SetValue(FrozenColumnCountProperty, value); }
        }

        private static void OnFrozenColumnCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.CellsPresenter | UpdateTarget.ColumnCollection | UpdateTarget.ColumnHeadersPresenter);
        }

        private static bool ValidateFrozenColumnCount(object value)
        {
            var v = (int)value;

            // Negative counts are rejected. Zero means no frozen columns.
            return v >= 0;
        }

        /// <summary>
        /// Gets the horizontal offset of the non frozen columns panel if available.
        /// </summary>
        public double NonFrozenColumnsViewportHorizontalOffset
        {
            get { return (double)this.GetValue(NonFrozenColumnsViewportHorizontalOffsetProperty); }
            internal set { this.SetValue(NonFrozenColumnsViewportHorizontalOffsetPropertyKey, value); }
        }

        internal double CellsPanelActualWidth
        {
            get
            {
                return (double)GetValue(CellsPanelActualWidthProperty);
            }
            set
            {
                this.SetValue(CellsPanelActualWidthProperty, value);
            }
        }

        private static void CellsPanelActualWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oldWidth = (double)e.OldValue;
            var newWidth = (double)e.NewValue;
            // Tiny floating-point differences are ignored, so the header presenter updates only on
            // a real change in width.
            if (!DoubleUtil.AreClose(oldWidth, newWidth))
            {
                ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.ColumnHeadersPresenter);
            }
        }

        internal Style CellStyle
        {
            get { return (Style)this.GetValue(CellStyleProperty); }
            set { this.SetValue(CellStyleProperty, value); }
        }

        internal Style ColumnHeaderStyle
        {
            get { return (Style)this.GetValue(ColumnHeaderStyleProperty); }
            set { this.SetValue(ColumnHeaderStyleProperty, value); }
        }

        internal Style RowHeaderStyle
        {
            get { return (Style)this.GetValue(RowHeaderStyleProperty); }
            set { this.SetValue(RowHeaderStyleProperty, value); }
        }

        internal DataTemplate RowHeaderTemplate
        {
            get { return (DataTemplate)this.GetValue(RowHeaderTemplateProperty); }
            set { this.SetValue(RowHeaderTemplateProperty, value); }
        }

        internal DataTemplateSelector RowHeaderTemplateSelector
        {
            get { return (DataTemplateSelector)this.GetValue(RowHeaderTemplateSelectorProperty); }
            set { this.SetValue(RowHeaderTemplateSelectorProperty, value); }
        }

        private static void OnNotifyColumnAndCellPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.Cells | UpdateTarget.Columns);
        }

        private static void OnNotifyColumnAndColumnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.Columns | UpdateTarget.ColumnHeaders);
        }

        private static void OnNotifyRowAndRowHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.RowHeaders | UpdateTarget.Rows);
        }

        internal void NotifyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            this.NotifyPropertyChanged(d, string.Empty, e, target);
        }

        internal void NotifyPropertyChanged(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            // The change goes only to the targets named in the flags: rows, including new, group
            // and footer rows, then the column collection, then the header row. One property
            // change can reach all three.
            if (GridViewPropertyUpdater.ShouldUpdateRowSubtree(target))
            {
                if (this.NewRow != null)
                {
                    this.NewRow.NotifyPropertyChanged(d, propertyName, e, target);
                }

                // Rows can sit in both the live and the recycled tracking sets. Union and Distinct
                // make each row receive a change exactly once, and recycled rows stay current for
                // when they are reused.
                foreach (GridViewRowItem row in this.rowTrackingRoot.Union(this.recycledTracikingRoot).Distinct())
                {
                    row.NotifyPropertyChanged(d, propertyName, e, target);
                }

                if (this.IsGrouping)
                {
                    this.NotifyChildGroupRows(d, propertyName, e, target);
                }

                if (this.FooterRow != null)
                {
                    this.FooterRow.NotifyPropertyChanged(d, propertyName, e, target);
                }
            }

            if (GridViewPropertyUpdater.ShouldUpdateColumnCollection(target) || GridViewPropertyUpdater.ShouldUpdateColumns(target))
            {
                this.InternalColumns.NotifyPropertyChanged(d, propertyName, e, target);
            }

            if (GridViewPropertyUpdater.ShouldUpdateColumnHeadersPresenter(target) || GridViewPropertyUpdater.ShouldUpdateColumnHeaders(target))
            {
                if (this.HeaderRow != null)
                {
                    this.HeaderRow.NotifyPropertyChanged(d, propertyName, e, target);
                }
            }
        }

        private void NotifyChildGroupRows(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            this.LayoutStrategy.NotifyChildGroupRows(d, propertyName, e, target);
        }

        private static void OnIsScrollingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void HasHierarchyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            GridViewDataControl owner = (GridViewDataControl)sender;
            owner.OnHasHierarchyChanged(args);
        }

        internal virtual void OnHasHierarchyChanged(DependencyPropertyChangedEventArgs args)
        {
            // Rows are notified first. The header, footer and new rows are not in the row tracking
            // set, so they get the HasHierarchy value directly and keep their layout in step with
            // the data rows.
            this.NotifyPropertyChanged(this, args, UpdateTarget.Rows);
            if (this.HeaderRow != null)
            {
                this.HeaderRow.HasHierarchy = this.HasHierarchy;
            }

            if (this.FooterRow != null)
            {
                this.FooterRow.HasHierarchy = this.HasHierarchy;
            }

            if (this.NewRow != null)
            {
                this.NewRow.HasHierarchy = this.HasHierarchy;
            }
        }

        /// <summary>        
        /// Gets whether the GridViewDataControl displays child <see cref="GridViewHierarchyLevel"/> collection.
        /// </summary> 
        public bool HasHierarchy
        {
            get { return (bool)this.GetValue(HasHierarchyProperty); }
            internal set { this.SetValue(HasHierarchyPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets whether the ScrollViewer of the control scrolls content.
        /// </summary>
        public bool IsScrolling
        {
            get { return (bool)this.GetValue(IsScrollingProperty); }
            set { this.SetValue(IsScrollingProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the control will refresh internal data after each scroll.
        /// </summary>
        public ScrollUpdateMode ScrollMode
        {
            get { return (ScrollUpdateMode)this.GetValue(ScrollModeProperty); }
            set { this.SetValue(ScrollModeProperty, value); }
        }

        /// <summary>
        /// Occurs when a bound data source raises the DataError event.
        /// </summary>
        public event EventHandler<DataErrorEventArgs> DataError
        {
            add
            {
                this.AddHandler(DataErrorEvent, value);
            }
            remove
            {
                this.RemoveHandler(DataErrorEvent, value);
            }
        }

        internal FrameworkElement FrozenColumnsPreview
        {
            get
            {
                // The preview part is looked up once and cached. It stays null if the template has
                // no part with that name, in which case the lookup runs again on the next access.
                if (this.frozenColumnsPreview == null)
                {
                    this.frozenColumnsPreview = this.GetPreviewIndicator();
                }

                return this.frozenColumnsPreview;
            }
        }

        private FrameworkElement GetPreviewIndicator()
        {
            return this.GetTemplateChild("PART_FrozenColumnsPreview") as FrameworkElement;
        }

        internal virtual GridViewScrollViewer ItemsScrollViewer { get; set; }

        /// <summary>
        /// Gets or sets the height that is used when the ScrollMode is set to Deferred.
        /// </summary>
        public double VisibleRowsHeight
        {
            get { return (double)this.GetValue(VisibleRowsHeightProperty); }
            set { this.SetValue(VisibleRowsHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background of the group panel.
        /// </summary>
        public Brush GroupPanelBackground
        {
            get { return (Brush)this.GetValue(GroupPanelBackgroundProperty); }
            set { this.SetValue(GroupPanelBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground of the group panel caption.
        /// </summary>
        public Brush GroupPanelForeground
        {
            get { return (Brush)this.GetValue(GroupPanelForegroundProperty); }
            set { this.SetValue(GroupPanelForegroundProperty, value); }
        }

        internal double VisibleColumnsWidth
        {
            get
            {
                // Sum of ActualWidth over the visible columns only. Hidden columns count as zero.
                return this.Columns.OfType<GridViewColumn>().Where(c => c.IsVisible).Sum(c => c.ActualWidth);
            }
        }

        internal DragDropController DragDropController
        {
            get
            {
                // The controller is created on first access, so grids that never drag do not build
                // one.
                this.EnsureDragDropController();
                return this.dragDropController;
            }
        }

        private void EnsureDragDropController()
        {
            if (this.dragDropController == null)
            {
                this.dragDropController = new DragDropController(this);
            }
        }

        internal GridViewHeaderRow HeaderRow { get; private set; }

        internal GridViewFooterRow FooterRow { get; private set; }

        internal GridViewNewRow NewRow { get; private set; }

        internal GridViewBoundColumnBase GetSortColumn(SortDescription sortDescription)
        {
            foreach (GridViewColumn column in this.Columns)
            {
                var boundColumn = column as GridViewBoundColumnBase;
                // Matching is by data member name. The first bound column with that name wins, and
                // null is returned when no column matches.
                if (boundColumn != null && boundColumn.GetDataMemberName() == sortDescription.PropertyName)
                {
                    return boundColumn;
                }
            }

            return null;
        }

        internal void PreviewColumnsReorderingRequested(object sender, CancelRoutedEventArgs e)
        {
            ColumnReorderingEventArgs args = (ColumnReorderingEventArgs)e;

            // The move goes from the column's current display index to the requested one. Nothing
            // happens when the grid has no columns or the index is unchanged. The frozen count is
            // adjusted afterwards so the frozen block keeps its columns across the move.
            int oldIndex = args.Column.DisplayIndex;
            int newIndex = args.NewDisplayIndex;

            if (this.Columns.Count == 0)
            {
                return;
            }

            if (oldIndex != newIndex)
            {
                GridViewColumn column = this.InternalColumns.ColumnFromDisplayIndex(oldIndex);
                if (column != null)
                {
                    column.DisplayIndex = newIndex;
                }

                this.InvalidateInternalRowsArrange();
                this.UpdateFrozenColumnsCount(oldIndex, newIndex);
            }

            // Handled is set even when nothing moved, so the request does not travel further up
            // the tree.
            e.Handled = true;
        }

        internal void ColumnsReorderingRequested(object sender, RadRoutedEventArgs e)
        {
            // The reordering event is raised first. Handlers can cancel it, and the columns are
            // reordered only when it is not cancelled. The routed event is marked handled either
            // way.
            ColumnReorderingEventArgs args = this.RaiseColumnReorderingEvent((ColumnReorderingEventArgs)e);

            if (!args.Cancel)
            {
                this.ReorderColumns(args.Column.DisplayIndex, args.NewDisplayIndex);
            }

            e.Handled = true;
        }


        /// <summary>
        /// Raises the ColumnReordering routed event.
        /// </summary>
        /// <param name="e">Event data for this event.</param>
        private ColumnReorderingEventArgs RaiseColumnReorderingEvent(ColumnReorderingEventArgs e)
        {
            // Builds a fresh args object instead of raising the caller's, so the routed event
            // always carries ColumnReorderingEvent. Callers must read the result from the returned
            // instance, not from the one passed in.
            var coreArgs = new ColumnReorderingEventArgs(e.Column, e.NewDisplayIndex)
                               {
                                   RoutedEvent = GridViewDataControl.ColumnReorderingEvent
                               };

            this.RaiseEvent(coreArgs);
            return coreArgs;
        }

        internal void HideAddNewRow()
        {
            if (this.NewRow != null)
            {
                this.NewRow.CancelEdit();
            }
        }

        internal void ScheduleHideAddNewRow()
        {
            // Deferred so that hiding the new row runs after the current input or layout work.
            // CancelEdit then runs on the UI thread later.
            this.Dispatcher.BeginInvoke(new Action(this.HideAddNewRow), DispatcherPriority.Normal);
        }

        private static void ClearRowReferences(GridViewRowItem row)
        {
            if (row != null)
            {
                row.GridViewDataControl = null;
            }
        }

        private static void SetRowReferences(GridViewRowItem row, GridViewDataControl dataControl)
        {
            if (row != null)
            {
                row.GridViewDataControl = dataControl;
            }
        }

        private void WireUpEvents()
        {
            this.AddHandler(GridViewHeaderCell.ColumnsReorderingEvent, new EventHandler<RadRoutedEventArgs>(this.ColumnsReorderingRequested));
            this.AddHandler(GridViewHeaderCell.PreviewColumnsReorderingEvent, new EventHandler<CancelRoutedEventArgs>(this.PreviewColumnsReorderingRequested));
        }

        internal GridViewGroupPanel GetGroupPanel()
        {
            // Template parts exist only after a template is applied.
            if (this.Template == null)
            {
                return null;
            }

            return this.GetTemplateChild("PART_GroupPanel") as GridViewGroupPanel;
        }

        /// <summary>
        /// Applies visual presentation changes based on the properties that are set.
        /// </summary>
        /// <param name="useTransitions">Indicates whether visual state changes should use transitions.</param>
        internal void ChangeVisualState(bool useTransitions)
        {

            if (this.ShowColumnHeaders)
            {
                GridVisualStates.GoToState(this, useTransitions, "ColumnHeadersVisible");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "ColumnHeadersCollapsed");
            }

            if (ShowColumnFooters)
            {
                GridVisualStates.GoToState(this, useTransitions, "ColumnFootersVisible");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "ColumnFootersCollapsed");
            }

            if (this.ShowGroupPanel)
            {
                GridVisualStates.GoToState(this, useTransitions, "GroupPanelVisible");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "GroupPanelCollapsed");
            }

            if (this.IsNewRowVisible)
            {
                GridVisualStates.GoToState(this, useTransitions, "InsertRowVisible");
            }
            else
            {
                GridVisualStates.GoToState(this, useTransitions, "InsertRowCollapsed");
            }
        }

        private static void OnShowColumnHeadersChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl grid = (GridViewDataControl)sender;

            grid.OnShowColumnHeadersChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        private static void OnShowColumnFootersChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl grid = (GridViewDataControl)sender;

            grid.OnShowColumnFootersChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Invoked when the <see cref="P:ShowColumnHeaders" /> property changed.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        /// <param name="newValue">The new property value.</param>
        protected virtual void OnShowColumnHeadersChanged(bool oldValue, bool newValue)
        {
            this.ChangeVisualState(true);

            if (this.HeaderRow != null && this.HeaderRow.CommonHeaderPresenter != null)
            {
                this.HeaderRow.CommonHeaderPresenter.RefreshCommonHeaders();
            }
        }

        /// <summary>
        /// Invoked when the <see cref="P:ShowColumnFooters" /> property changed.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        /// <param name="newValue">The new property value.</param>
        protected virtual void OnShowColumnFootersChanged(bool oldValue, bool newValue)
        {
            this.ChangeVisualState(true);
        }

        private static void OnShowGroupPanelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl grid = (GridViewDataControl)sender;

            grid.OnShowGroupPanelChanged((bool)e.OldValue, (bool)e.NewValue);
            // The group panel state also changes header-related properties, so listeners for those
            // are notified after the visual state updates.
            OnNotifyColumnHeaderPropertyChanged(sender, e);
            grid.OnPropertyChanged("ShowGroupPanel");

        }

        /// <summary>
        /// Invoked when the <see cref="P:ShowGroupPanel"/> property changed.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        /// <param name="newValue">The new property value.</param>
        protected virtual void OnShowGroupPanelChanged(bool oldValue, bool newValue)
        {
            this.ChangeVisualState(true);
        }

       
        private static void OnScrollModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var grid = sender as GridViewDataControl;
            if (grid != null)
            {
                grid.UpdateScrollViewer();
            }
        }

        private void UpdateScrollViewer()
        {
            if (this.ItemsScrollViewer != null)
            {
                // Deferred scrolling is enabled only for the Deferred mode. Any other mode turns
                // it off.
                this.ItemsScrollViewer.IsDeferredScrollingEnabled = this.ScrollMode == ScrollUpdateMode.Deferred;
            }
        }

        /// <summary>
        /// Provides methods to support creation of rows.
        /// </summary>
        /// <returns>A System.Windows.DependencyObject for a UI display item that represents a row.</returns>
        protected virtual DependencyObject CreateItem()
        {
            return new GridViewRow();
        }

        internal void ApplyRowStyle(GridViewRow row)
        {
            if (row == null)
            {
                return;
            }

            bool dummy;
            this.ApplyRowStyle(row, out dummy);
            row.ApplyHierarchyExpandButtonStyle();
        }

        internal void ApplyRowStyle(GridViewRow row, out bool isExpandablePropertyCleared)
        {
            isExpandablePropertyCleared = false;

            if (row == null)
            {
                return;
            }

            Style effectiveStyle = this.CalculateEffectiveStyle(row);

            if (effectiveStyle != null)
            {
                var isExpandableSetter = effectiveStyle.Setters         
                    .OfType<Setter>()
                    .Where(s => s.Property == GridViewRow.IsExpandableProperty)
                    .FirstOrDefault();

                if (isExpandableSetter != null)
                {
                    // A local binding on IsExpandable would take priority over the style setter,
                    // so it is cleared and the caller is told this happened.
                    row.ClearValue(GridViewRow.IsExpandableProperty);
                    isExpandablePropertyCleared = true;
                }

                row.Style = effectiveStyle;
            }
            else if(row.IsAlternating && this.AlternateRowBackground != null)
            {
                row.Background = this.AlternateRowBackground;
            }
        }

        private Style CalculateEffectiveStyle(GridViewRow row)
        {
            if (row.IsAlternating)
            {
                return CalculateEffectiveStyle(row, this.AlternateRowStyle, this.AlternateRowStyleSelector);
            }

            return CalculateEffectiveStyle(row, this.RowStyle, this.RowStyleSelector);
        }

        private static Style CalculateEffectiveStyle(GridViewRow row, Style style, StyleSelector styleSelector)
        {
            // An explicit style wins over the selector. The selector is asked only when no style
            // is set.
            if (style != null)
            {
                return style;
            }

            if (styleSelector != null)
            {
                return styleSelector.SelectStyle(row.DataContext, row);
            }

            return null;
        }

        private bool IsCurrentCellCreated()
        {
            return this.currentCellContainer != null;
        }

        /// <summary>
        /// This method resets <see cref="P:ContainerForItemOverride"/>, setting the <see cref="T:System.Windows.Controls.ContentPresenter"/> element to an empty <see cref="T:GridViewRow"/> and adding to the GridViewRow properties found in the element <see cref="P:ContainerForItemOverride"/> method argument.
        /// </summary>
        /// <param name="element">The container element used to display the specified item.</param>
        /// <param name="item">The specified item to display.</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var row = element as GridViewRow;
            if (row != null)
            {
                // Moves the row from the live set to the recycled set.
                // PrepareContainerForItemOverride relies on this pairing to spot reused
                // containers.
                this.rowTrackingRoot.Remove(row);
                this.recycledTracikingRoot.Add(row);

                // Per-item values are stored before ClearRow wipes the row, so they can be
                // restored when the item is shown again in any container.
                this.PersistItemPropeprties(item, row);
                row.ClearDetailsProvider();
                row.ClearHierarchy();
                this.ClearSubscriptions(item);
                this.ClearIctdSubscriptions(item);
                this.OnRowUnloaded(new RowUnloadedEventArgs(row, row.GridViewDataControl));
                row.ClearRow(this);

                row.ClearIsCurrentProperty(true);
                row.ClearIsSelectedProperty(true);

                // If the current cell lives in this container, it is dropped so it does not point
                // at a row that now belongs to a different item.
                if (this.IsCurrentCellCreated() && row.Equals(this.CurrentCell.ParentRow))
                {
                    this.CurrentCell = null;
                }
            }

        }

        private void ClearSubscriptions(object item)
        {
            if (item != null)
            {
                WeakEvent.WeakEventToken<PropertyChangedEventArgs> token = null;
                if (this.InpcSubscriptions.TryGetValue(item, out token))
                {
                    token.Unsubscribe();
                    this.InpcSubscriptions.Remove(item);
                }

                WeakEvent.WeakEventToken<DataErrorsChangedEventArgs> dataErrorToken = null;
                if (this.IndeiSubscriptions.TryGetValue(item, out dataErrorToken))
                {
                    dataErrorToken.Unsubscribe();
                    this.IndeiSubscriptions.Remove(item);
                    this.IndeiSubscriptions.Remove(item);
                }
            }
        }

        private void ClearIctdSubscriptions(object item)
        {
            if (item is DynamicClass)
            {
                return;
            }


            if (item != null && this.PropertyDescriptorValueChangedSubscriptions.ContainsKey(item))
            {
                var subscriptions = this.PropertyDescriptorValueChangedSubscriptions[item];

                foreach (IDisposable subscription in subscriptions)
                {
                    subscription.Dispose();
                }

                this.PropertyDescriptorValueChangedSubscriptions.Remove(item);
            }
        }

        private Dictionary<object, WeakEvent.WeakEventToken<PropertyChangedEventArgs>> InpcSubscriptions
        {
            get
            {
                if (this.inpcSubscriptions == null)
                {
                    this.inpcSubscriptions = new Dictionary<object, WeakEvent.WeakEventToken<PropertyChangedEventArgs>>(new IdentityEqualityComparer<object>());
                }

                return this.inpcSubscriptions;
            }
        }

        private Dictionary<object, List<PropertyChangedInfo>> ObjectsPropertiesChanged
        {
            get
            {
                if (this.objectsPropertiesChanged == null)
                {
                    this.objectsPropertiesChanged = new Dictionary<object, List<PropertyChangedInfo>>(new IdentityEqualityComparer<object>());
                }

                return this.objectsPropertiesChanged;
            }
        }

        void IWeakEventListener<PropertyChangedEventArgs>.ReceiveWeakEvent(object sender, PropertyChangedEventArgs args)
        {
            this.Dispatcher.BeginInvoke(
             new Action(() =>
             {
                 // This runs later on the dispatcher, so the sender may have been recycled or
                 // cleared. The dictionary compares keys by reference, so two items that are equal
                 // by value still get separate entries.
                 if (!this.ObjectsPropertiesChanged.Keys.Contains(sender))
                 {
                     this.ObjectsPropertiesChanged.Add(sender, new List<PropertyChangedInfo>());
                 }

                 this.ObjectsPropertiesChanged[sender].Add(new PropertyChangedInfo() { PropertyName = args.PropertyName, Handled = false });
                 // Only the first queued notice for an item refreshes the row. Later notices for
                 // the same item are appended but are not processed here while the list holds more
                 // than one entry.
                 if (this.ObjectsPropertiesChanged[sender].Count == 1)
                 {
                     var row = this.GetRowForItem(sender);
                     if (row != null)
                     {
                         row.ProcessDataItemPropertyChanged(this, sender, args.PropertyName);
                         // The handled mark is set only when a realized row was found. With no
                         // row, the entry stays unhandled in the list.
                         this.ObjectsPropertiesChanged[sender].FirstOrDefault().Handled = true;
                     }
                 }
             }));

        }

        private Dictionary<object, WeakEvent.WeakEventToken<DataErrorsChangedEventArgs>> IndeiSubscriptions
        {
            get
            {
                if (this.indeiSubscriptions == null)
                {
                    this.indeiSubscriptions = new Dictionary<object, WeakEvent.WeakEventToken<DataErrorsChangedEventArgs>>(new IdentityEqualityComparer<object>());
                }

                return this.indeiSubscriptions;
            }
        }

        void IWeakEventListener<DataErrorsChangedEventArgs>.ReceiveWeakEvent(object sender, DataErrorsChangedEventArgs args)
        {
            var row = this.GetRowForItem(sender);
            // Row and cell validation visuals update only in InViewMode. In other modes the event
            // is ignored, and rows not realized are skipped.
            if (row != null && this.ValidatesOnDataErrors.IsGridViewValidationModeSet(GridViewValidationMode.InViewMode))
            {
                GridViewCell cell;
                if (row.TryGetCellFromPropertyName(args.PropertyName, out cell))
                {
                    cell.UpdateIsValidState();
                }

                var notifyDataErrorInfo = sender as INotifyDataErrorInfo;

                if (notifyDataErrorInfo != null)
                {
                    row.IsRowValid = !notifyDataErrorInfo.HasErrors;
                    // An empty property name asks for the errors that belong to the whole object,
                    // not to one property. The result is copied into a list so that the row keeps
                    // a snapshot.
                    var entityErrors = notifyDataErrorInfo.GetErrors(string.Empty);
                    if (entityErrors != null)
                    {
                        List<object> errors = new List<object>();
                        errors.AddRange(entityErrors.Cast<object>());
                        row.DataErrors = errors;
                    }
                    else
                    {
                        // With no entity-level errors, every cell is re-checked so that cells
                        // which became valid drop their error state.
                        foreach (var rowCell in row.Cells.OfType<GridViewCell>())
                        {
                            rowCell.UpdateIsValidState();
                        }

                        row.DataErrors = null;
                    }
                }
                else
                {
                    // A sender that is not INotifyDataErrorInfo is treated as valid, and per-cell
                    // state is still refreshed.
                    row.IsRowValid = true;
                    foreach (var rowCell in row.Cells.OfType<GridViewCell>())
                    {
                        rowCell.UpdateIsValidState();
                    }

                    row.DataErrors = null;
                }
            }
        }

        private IDictionary<object, IEnumerable<IDisposable>> PropertyDescriptorValueChangedSubscriptions
        {
            get
            {
                if (this.propertyDescriptorValueChangedSubscriptions == null)
                {
                    this.propertyDescriptorValueChangedSubscriptions = new Dictionary<object, IEnumerable<IDisposable>>(new IdentityEqualityComparer<object>());
                }

                return this.propertyDescriptorValueChangedSubscriptions;
            }
        }

        private void PropertyDescriptorValueChanged(object sender, string propertyName)
        {
            // Deferred to the dispatcher because descriptor value changes can be raised from any
            // thread. The row is looked up again when the call runs.
            this.Dispatcher.BeginInvoke(
               new Action(() =>
               {
                   var row = this.GetRowForItem(sender);
                   if (row != null)
                   {
                       row.ProcessDataItemPropertyChanged(this, sender, propertyName);
                   }
               }));
        }

        /// <summary>
        /// Prepares a container for an item. This method restyles <see cref="GridViewRow"/> for Binding and adds all the necessary properties to the <see cref="GridViewRow"/> in GridView.
        /// </summary>
        /// <param name="element">The container element used to display the specified item.</param>
        /// <param name="item">The specified item to display.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            this.EnsureInternalScrollControls();
            StyleManager.SetThemeFromParent(element, this);

            var row = element as GridViewRow;
            if (row != null)
            {
                // A container that is not tracked yet is either coming back from recycling or
                // brand new. A new one, which the Remove call fails to find, empties the recycled
                // set.
                if (!this.rowTrackingRoot.Contains(row))
                {
                    this.rowTrackingRoot.Add(row);
                    if (!this.recycledTracikingRoot.Remove(row))
                    {
                        this.recycledTracikingRoot.Clear();
                    }
                }

                // Selection and current state are applied before PrepareRow, so the row starts out
                // in the state its item had.
                this.PersistIsSelectedProperty(row, item);
                this.PersistIsCurrentPropertry(row, item);

                row.PrepareRow(item, this);
                this.SubscribeForEvents(item, row);

                // Stored values are restored after PrepareRow so they override the defaults that
                // preparing the row sets.
                this.RestoreItemPropeprties(item, row);

                if (this.AlternationCount > 0)
                {
                    // The index comes from the item's position within its group, so alternation
                    // restarts for each group. For example, with AlternationCount 3, indices
                    // 0,1,2,3 map to 0,1,2,0. Only index 2 is flagged as alternating.
                    int groupIndex = this.Items.GroupIndexOf(((FrameworkElement)element).DataContext);
                    int alternationIndex = groupIndex % this.AlternationCount;
                    BaseItemsControl.SetAlternationIndex(element, alternationIndex);
                    row.IsAlternating = alternationIndex == this.AlternationCount - 1;
                }

                InitializeDisplayOfVisualCues(row);

                this.InitializeHierarchyProperties(row, item);
                // The style is applied after the hierarchy bindings. A style that sets
                // IsExpandable causes the local binding to be cleared, so the style's value takes
                // effect.
                this.ApplyRowStyle(row);

                row.UpdateDetailsProvider();

                row.UpdateGridLines();
                row.PropagateRowDetailsStyle();

                row.PopulateHierarchyContent();
                
            }
        }

        private void SubscribeForEvents(object item, GridViewRow gridViewRow)
        {
            if (item == null || gridViewRow == null)
            {
                return;
            }

            var inpcItem = item as INotifyPropertyChanged;
            if (inpcItem != null)
            {
                // One weak subscription is kept per item instance. Reused containers for the same
                // item do not subscribe twice.
                if (!this.InpcSubscriptions.ContainsKey(item))
                {
                    var token = WeakEvent.Subscribe<INotifyPropertyChanged, PropertyChangedEventArgs>("PropertyChanged", inpcItem, this);
                    this.InpcSubscriptions.Add(item, token);
                }
            }
            else
            {
                // Items without INotifyPropertyChanged are watched through the property
                // descriptors of the bound columns instead.
                this.AddIctdSubscriptions(item);
            }

            var dei = item as INotifyDataErrorInfo;
            if (dei != null && !this.IndeiSubscriptions.ContainsKey(item))
            {
                var token = WeakEvent.Subscribe<INotifyDataErrorInfo, DataErrorsChangedEventArgs>("ErrorsChanged", dei, this);
                this.IndeiSubscriptions.Add(item, token);

                // Initial validity is seeded only when the subscription is first made. Later
                // changes arrive through ErrorsChanged.
                if (this.ValidatesOnDataErrors.IsGridViewValidationModeSet(GridViewValidationMode.InViewMode))
                {
                    gridViewRow.IsRowValid = !dei.HasErrors;
                    gridViewRow.DataErrors = dei.GetErrors(string.Empty);
                }
            }
        }

        private void AddIctdSubscriptions(object item)
        {
            // DynamicClass items are skipped here and also in ClearIctdSubscriptions, which keeps
            // the add and clear steps symmetric.
            if (item is DynamicClass)
            {
                return;
            }

            if (item != null)
            {
                if (!this.PropertyDescriptorValueChangedSubscriptions.ContainsKey(item))
                {
                    // Only bound columns with resolved property info contribute. Distinct avoids
                    // subscribing twice when several columns share a descriptor.
                    var descriptors = this
                        .Columns
                        .OfType<GridViewBoundColumnBase>()
                        .Where(i => i.ItemPropertyInfo != null)
                        .Select(i => i.ItemPropertyInfo.Descriptor)
                        .OfType<PropertyDescriptor>()
                        .Distinct();

                    // ToArray makes the subscriptions happen right away rather than lazily.
                    // Otherwise nothing would be subscribed, and Dispose would later act on new
                    // enumerations.
                    var subscriptions = descriptors.Select(descriptor => PropertyDescriptorValueChangedWeakEvent.Subscribe(descriptor, item, (d, s) => this.PropertyDescriptorValueChanged(item, d.Name))).ToArray();
                    this.PropertyDescriptorValueChangedSubscriptions.Add(item, subscriptions);
                }
            }
        }

        internal virtual void InitializeHierarchyProperties(GridViewRowItem gridViewRow, object item)
        {
            var isExpandableBinding = new System.Windows.Data.Binding
                                          {
                                              Converter = new ChildTableDefinitionsConverter(),
                                              ConverterParameter = this.ChildTableDefinitions.Count > 0
                                          };

            gridViewRow.SetBinding(GridViewRow.IsExpandableProperty, isExpandableBinding);
            gridViewRow.HasHierarchy = this.ChildTableDefinitions.Count > 0;
        }

        private static void InitializeDisplayOfVisualCues(GridViewRow gridViewRow)
        {
            if (gridViewRow != null)
            {
                gridViewRow.UpdateDisplayOfVisualCues();
            }
        }

        internal void PrepareContainerForGroupItemOverrideInternal(DependencyObject element, object item)
        {
            this.PrepareContainerForGroupItemOverride(element, item);
        }

        internal void RaiseRowLoaded(GridViewRowItem row)
        {
            if (row != null && row.ShouldRaiseLoaded)
            {
                row.ShouldRaiseLoaded = false;
                // Non-column widths are measured only while the grid is visible. ShouldRaiseLoaded
                // is cleared first so the event fires once per preparation.
                if (this.Visibility == Visibility.Visible)
                {
                    row.SetNonColumnElementsWidth();
                }

                var args = new RowLoadedEventArgs(row, this);
                this.OnRowLoaded(args);
            }
        }

        internal void RaiseRowActivated(GridViewRowItem row, object source)
        {
            RowEventArgs e = new RowEventArgs(GridViewDataControl.RowActivatedEvent, source, row);
            this.RaiseEvent(e);
        }

        private void PersistItemPropeprties(object item, GridViewRow gridViewRow)
        {
            // Row handlers are suspended while values are stored or set, so the row does not react
            // to its own state being persisted.
            BeginRowPersistRestore(gridViewRow);

            this.ItemStorage.StoreValue(gridViewRow, GridViewRow.DetailsVisibilityProperty, item);
            this.ItemStorage.StoreValue(gridViewRow, GridViewRow.IsExpandableProperty, item);
            this.ItemStorage.StoreValue(gridViewRow, GridViewRow.IsExpandedProperty, item);
            // Errors are stored but not restored in RestoreItemPropeprties.
            this.ItemStorage.StoreValue(gridViewRow, GridViewRow.ErrorsProperty, item);

            // Height is stored only when it was set explicitly, so auto-sized rows do not carry a
            // fixed height over to another item.
            if (!double.IsNaN(gridViewRow.Height))
            {
                this.ItemStorage.StoreValue(gridViewRow, GridViewRow.HeightProperty, item);
            }

            EndRowPersistRestore(gridViewRow);
        }

        private void RestoreItemPropeprties(object item, GridViewRow gridViewRow)
        {
            BeginRowPersistRestore(gridViewRow);

            this.RestoreItemValue(gridViewRow, GridViewRow.DetailsVisibilityProperty, item);
            this.RestoreItemValue(gridViewRow, GridViewRow.IsExpandableProperty, item);
            this.RestoreItemValue(gridViewRow, GridViewRow.IsExpandedProperty, item);         
            this.RestoreItemValue(gridViewRow, GridViewRow.HeightProperty, item);            

            EndRowPersistRestore(gridViewRow);
        }

        private static void BeginRowPersistRestore(GridViewRow row)
        {
            row.SuspendHandlers();
        }

        private static void EndRowPersistRestore(GridViewRow row)
        {
            row.ResumeHandlers();
        }

        private void RestoreItemValue(DependencyObject container, DependencyProperty property, object item)
        {
            object value;

            if (this.ItemStorage.TryGetValue(item, property, out value))
            {
                container.SetValue(property, value);
            }
        }

        /// <summary>
        /// Provides an opportunity to select the container element to use for the specified item.
        /// </summary>
        /// <param name="item">Specify an item for which to retrieve a container. Passed from the GridView parent class so that the new container returned would be appropriate for displaying this item.</param>
        /// <returns>Returns a container appropriate for holding an element that represents our custom items.</returns>
        protected override DependencyObject GetContainerForItemOverride(object item)
        {
            if (item is IGroup)
            {
                return new GridViewGroupRow();
            }

            return new GridViewRow();
        }

        internal GridViewRow GetRowFromIndex(int index)
        {
            return this.ItemContainerGenerator.ContainerFromIndex(index) as GridViewRow;
        }

        internal void PrepareContainerForItemInternal(DependencyObject element, object item)
        {
            this.PrepareContainerForItemOverride(element, item);
        }

        internal void ClearContainerForGroupOverrideInternal(DependencyObject element, object item)
        {
            this.ClearContainerForGroupOverride(element, item);
        }

        internal void ClearContainerForItemInternal(DependencyObject element, object item)
        {
            this.ClearContainerForItemOverride(element, item);
        }

        internal DependencyObject GetContainerForItemInternal(object item)
        {
            return this.GetContainerForItemOverride(item);
        }

        internal ItemAttachedStorage ItemStorage { get; private set; }

        internal ItemDataCellPresenterHeightStorage ItemHeightsStorage { get; private set; }

        /// <summary>
        /// Handles changes to the <see cref="P:ItemsControl.AlternationCount" /> property.
        /// </summary>
        /// <param name="oldAlternationCount">The old value of the <see cref="P:ItemsControl.AlternationCount" /> property.</param>
        /// <param name="newAlternationCount">The new value of the <see cref="P:ItemsControl.AlternationCount" /> property.</param>
        protected override void OnAlternationCountChanged(int oldAlternationCount, int newAlternationCount)
        {
            this.ItemContainerGeneratorInternal.ChangeAlternationCount();
            this.RefreshVisualizedRows();
        }

        internal HashSet<GridViewRowItem> GetRowTrackingRoot()
        {
            HashSet<GridViewRowItem> result = this.rowTrackingRoot;
            return result;
        }

        internal int GetNumberOfTrackedRows()
        {
            return this.rowTrackingRoot.Count;
        }

        internal int GetNumberOfTrackedCells()
        {
            int rows = this.GetNumberOfTrackedRows();
            // This is an estimate: tracked rows times columns, regardless of how many cells are
            // realized. For example, 20 rows and 5 columns give 100.
            return rows * this.Columns.Count;
        }

        /// <summary>
        /// Fires when the mouse is moved.
        /// </summary>
        /// <param name="e">Describes the mouse event.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            try
            {
                // A move without the left button ends any drag left over, for example from a
                // release outside the control.
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    this.SelectionDrag.End();
                }

                var position = e.GetPosition(this);
                this.SelectionDrag.ProcessMouseMove(position);

                if (this.SelectionDrag.IsDragging)
                {
                    this.handleSelectionOnMouseUp = false;
                }
            }
            catch
            {
                this.SelectionDrag.End();
                this.handleSelectionOnMouseUp = false;
            }

            e.Handled = true;
        }

        ///<summary>
        /// Gets or sets the columns reorder mode. If setting to all mode - all columns can be used for drag. If setting to custom mode - only columns with <see cref="P:CanUserReorder"/> property set to true can be used for drag.
        ///</summary>
        public ColumnReorderOptions ReorderColumnsMode
        {
            get
            {
                return (ColumnReorderOptions)this.GetValue(GridViewDataControl.ReorderColumnsModeProperty);
            }
            set
            {
                this.SetValue(GridViewDataControl.ReorderColumnsModeProperty, value);
            }
        }

        internal DataErrorEventArgs RaiseDataErrorEvent(DataErrorEventArgs args)
        {
            this.RaiseEvent(args);
            // An unhandled data error is rethrown to the caller. Handlers must set Handled to
            // suppress it.
            if (!args.Handled)
            {
                throw args.Exception;
            }

            return args;
        }

        /// <summary>
        /// Responds to an <see cref="E:System.Windows.Controls.ItemsControl.ItemsChanged" /> event.
        /// </summary>
        /// <param name="e">Details about the event.</param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // Scroll-keeping state is read before the base reset runs, because that base work
            // changes what it would see.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.InitializeShouldKeepScrollState();
            }

            base.OnItemsChanged(e);

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // The current cell is cleared first so the edit commit or cancel does not target a
                // container that is being reset. If the commit fails, the edit is cancelled.
                this.CurrentCell = null;

                if (!this.CommitEdit())
                {
                    this.CancelEdit();
                }

                if (this.ItemsScrollViewer != null && !this.ShouldKeepScrollState)
                {
                    this.ItemsScrollViewer.ScrollToTop();
                    this.ItemsScrollViewer.InvalidateScrollInfo();
                }

                if (this.IsGrouping)
                {
                    this.ClearGroupRows();
                }

                if (this.VirtualizingPanel != null)
                {
                    this.VirtualizingPanel.ClearBringIntoViewContainer();

                    // When containers are destroyed, the recycled set is emptied too, so it holds
                    // no references to discarded rows.
                    if (this.ShouldDestroyContainersOnReset())
                    {
                        this.recycledTracikingRoot.Clear();
                        this.VirtualizingPanel.DestroyContainers();
                    }
                    else
                    {
                        this.VirtualizingPanel.ReuseContainers();
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                // Removed or replaced items lose their stored row state and column references, so
                // memory does not keep growing for items that are gone.
                foreach (object o in e.OldItems)
                {
                    this.ItemStorage.ClearItem(o);

                    foreach (GridViewBoundColumnBase column in this.Columns.OfType<GridViewBoundColumnBase>())
                    {
                        column.ClearOldItemReference(o);
                    }
                }
            }

            this.ClearBringIntoViewContainerOnCollectionChanged(e);
        }


        /// <summary>
        /// Gets or sets the grid lines visibility settings for the GridMain view. 
        /// </summary>
        public GridLinesVisibility GridLinesVisibility
        {
            get
            {
                return (GridLinesVisibility)this.GetValue(GridViewDataControl.GridLinesVisibilityProperty);
            }

            set
            {
                this.SetValue(GridViewDataControl.GridLinesVisibilityProperty, value);
            }
        }

        private static void OnGridLinesVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl owner = (GridViewDataControl)d;
            owner.NotifyPropertyChanged(owner, GridViewDataControl.GridLinesVisibilityPropertyName, e, UpdateTarget.Cells | UpdateTarget.Rows);
        }

        /// <summary>
        /// Gets or sets the line style for lines between columns.
        /// </summary>
        public Brush VerticalGridLinesBrush
        {
            get
            {
                return (Brush)GetValue(VerticalGridLinesBrushProperty);
            }
            set
            {
                this.SetValue(VerticalGridLinesBrushProperty, value);
            }
        }

        private static void OnVerticalGridLinesBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl owner = (GridViewDataControl)d;
            owner.NotifyPropertyChanged(owner, GridViewDataControl.VerticalGridLinesBrushPropertyName, e, UpdateTarget.Cells);
        }

        /// <summary>
        /// Gets or sets the line style for lines between rows.
        /// </summary>
        public Brush HorizontalGridLinesBrush
        {
            get
            {
                return (Brush)this.GetValue(GridViewDataControl.HorizontalGridLinesBrushProperty);
            }

            set
            {
                this.SetValue(GridViewDataControl.HorizontalGridLinesBrushProperty, value);
            }
        }

        private static void OnHorizontalGridLinesBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl owner = (GridViewDataControl)d;
            owner.NotifyPropertyChanged(owner, GridViewDataControl.HorizontalGridLinesBrushPropertyName, e, UpdateTarget.Rows);
        }

        bool IDataControl.IsInEditMode
        {
            get { return this.IsInEditMode; }
        }

        internal CultureInfo GetCultureInfo()
        {
            return this.cultureInfo;
        }

        private void InitializeCultureInfo()
        {
            if (this.IsLocalizationLanguageRespected)
            {
                // The culture follows the Language property only when Language was set locally on
                // this control or is non-null. Otherwise the previous cultureInfo stays unchanged.
                if (this.ReadLocalValue(GridViewDataControl.LanguageProperty) != DependencyProperty.UnsetValue || this.Language != null)
                {
                    cultureInfo = new CultureInfo(this.Language.IetfLanguageTag);
                }
            }
            else
            {
                // When the localization language is not respected, the current thread culture wins
                // and Language is overwritten to match it. Bindings that read Language then agree
                // with cultureInfo.
                cultureInfo = CultureInfo.CurrentCulture;
                this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name);
            }
        }

        private void UpdateCultureInfoIfNeeded()
        {
            // Compares culture names case-insensitively; only a real language change reinitializes
            // the culture and rebinds the columns. Skipped while cultureInfo is still null, so the
            // first initialization must come from elsewhere.
            if (cultureInfo != null && cultureInfo.Name.ToUpper(cultureInfo) != this.Language.IetfLanguageTag.ToUpper(cultureInfo))
            {
                InitializeCultureInfo();
                //Refresh the cells if their data has failed to convert based on the previous cultureInfo
                foreach (GridViewBoundColumnBase column in this.Columns.OfType<GridViewBoundColumnBase>())
                {
                    // Setting the binding to null and then back forces each bound column to
                    // rebuild its cell bindings, so values that failed to convert under the old
                    // culture are converted again.
                    var binding = column.DataMemberBinding;
                    column.DataMemberBinding = null;
                    column.DataMemberBinding = binding;
                }
            }
        }

        internal ICellLocator CellLocator { get; private set; }

        internal void SetCellLocator(ICellLocator cellLocator)
        {
            if (cellLocator == null)
            {
                // A null locator is rejected, so TryFindCell can call CellLocator once
                // SetCellLocator has been called.
                throw new ArgumentNullException("cellLocator");
            }

            this.CellLocator = cellLocator;
        }

        internal GridViewCell TryFindCell(GridViewCellInfo cellInfo)
        {
            return this.CellLocator.FindCell(cellInfo);
        }

        #region layoutStrategy

        private LayoutStrategyBase LayoutStrategy
        {
            [DebuggerStepThrough]
            get
            {
                if (this.layoutStrategy == null)
                {
                    // The strategy is created lazily from GroupRenderMode and cached.
                    // OnGroupRenderModeChanged clears the cache so the next access builds the
                    // strategy for the new mode. A mode other than Nested or Flat throws.
                    switch (this.GroupRenderMode)
                    {
                        case GroupRenderMode.Nested:
                            this.layoutStrategy = new NestedLayoutStrategy(this);
                            break;
                        case GroupRenderMode.Flat:
                            this.layoutStrategy = new FlatLayoutStrategy(this);
                            break;
                        default:
                            throw new InvalidOperationException();
                    }
                }

                return this.layoutStrategy;
            }
        }
        #endregion

        #region Customize Nested component

        internal bool IsNewRowVisibleFunc()
        {
            return this.IsNewRowVisible;
        }

        internal bool IsGroupExpanded(IGroup group)
        {
            return this.LayoutStrategy.IsGroupExpanded(group);
        }

        internal override object GetItemAssotiatedWithContainer(RadRowItem container)
        {
            if (container == null)
            {
                return null;
            }

            return container.Item;
        }

        internal void UpdateSelectionOnColumnsChanged(ColumnCollectionChangedAction action, int oldDisplayIndex, GridViewColumn oldColumn, int newDisplayIndex)
        {
            this.Selection.HandleColumnsChanged(action, oldDisplayIndex, oldColumn, newDisplayIndex);
        }

        internal virtual bool ShouldUseBinding()
        {
            // Binding is used only when RadControl.HasPermissions returns false.
            return !RadControl.HasPermissions();
        }

        internal virtual bool ShouldHandleCollectionChanged(NotifyCollectionChangedAction action)
        {
            return true;
        }

        #endregion

        /// <override>
        /// Called after the end of initialization. This means the end of initialization of both GridViewDataControl and RadGridView. 
        /// Hence, the columns are generated.
        /// </override>
        public override void EndInit()
        {
            base.EndInit();
            // Set before validation so that the new row position and group render mode are checked
            // only after the columns have been generated.
            isInitialized = true;
            this.ValidateNewRowPositionAndGroupRenderModeCombination();
        }

        #region Private clearing

        internal void RefreshVirtualizingPanelDispatch(NotifyGroupCollectionChangedEventArgs args)
        {
            // Runs synchronously on the UI thread. From any other thread the refresh is queued to
            // the dispatcher, because the panel may only be touched by its owning thread.
            if (this.Dispatcher.CheckAccess())
            {
                this.RefreshVirtualizingPanel();
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.RefreshVirtualizingPanel();
                    }));
            }
        }

        private void RefreshVirtualizingPanel()
        {
            if (this.VirtualizingPanel != null)
            {
                this.VirtualizingPanel.InvalidateIndexStorage();
                this.VirtualizingPanel.InvalidateMeasure();
            }
        }

        internal void RefreshVirtualizingPanelOnItemsChangedDispatch(NotifyCollectionChangedEventArgs args)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.RefreshVirtualizingPanel(args);
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.RefreshVirtualizingPanel(args);
                    }));
            }
        }

        private void RefreshVirtualizingPanel(NotifyCollectionChangedEventArgs args)
        {
            if (this.VirtualizingPanel != null)
            {
                // A Reset gives no item details, so the whole index storage is rebuilt. Other
                // actions only update it incrementally. Measure is invalidated in both cases.
                if (args.Action == NotifyCollectionChangedAction.Reset)
                {
                    this.VirtualizingPanel.InvalidateIndexStorage();
                }
                else
                {
                    this.VirtualizingPanel.UpdateIndexStorage();
                }

                this.VirtualizingPanel.InvalidateMeasure();
            }
        }

        private bool ShouldDestroyContainersOnReset()
        {
            return this.IsChangingGroupingState() || this.IsGrouping || AutoGenerateColumns || !this.ControlLoaded;
        }

        private bool IsChangingGroupingState()
        {
            if (this.GroupDescriptors.Count > 0)
            {
                return true;
            }
            if (this.IsGrouping)
            {
                return true;
            }
            return false;
        }

        internal virtual void InitializeShouldKeepScrollState()
        {
            if (this.VirtualizingPanel != null && this.VirtualizingPanel.IndexStorage != null && this.Items != null)
            {
                // Scroll state is kept only when the panel's index storage still has one entry per
                // item and no grouping is active. Any mismatch or grouping makes the saved offsets
                // meaningless.
                if (this.VirtualizingPanel.IndexStorage.Count != this.Items.Count || IsGrouping || this.Items.IsGrouped)
                {
                    this.ShouldKeepScrollState = false;
                }
                else
                {
                    this.ShouldKeepScrollState = true;
                }
            }
        }

        private void ClearBringIntoViewContainerOnCollectionChanged(NotifyCollectionChangedEventArgs changedArgs)
        {
            if (changedArgs == null || this.VirtualizingPanel == null)
            {
                return;
            }

            // After a remove or replace, the container waiting to be brought into view may belong
            // to an item that is gone, so it is cleared.
            if (changedArgs.Action == NotifyCollectionChangedAction.Remove || changedArgs.Action == NotifyCollectionChangedAction.Replace)
            {
                this.VirtualizingPanel.ClearBringIntoViewContainer();
            }
        }

        #endregion Private clearing

        #region RedGrid Collections BulkAction

        internal void RequestGrouping(IGroupDescriptor descriptor, int? insertionIndex, GroupingEventAction action)
        {
            // Runs under the time-consuming-operation cursor, because regrouping can rebuild every
            // row.
            CursorManager.PerformTimeConsumingOperation(this,
                () =>
                {
                    // Scrolls to the top and forces a layout pass before the grouping changes, so
                    // the virtualizing panel regenerates rows from a known position.
                    GridViewScrollViewer scroller = this.ItemsScrollViewer;

                    if (scroller != null)
                    {
                        scroller.ScrollToHome();
                        scroller.UpdateLayout();                        
                    }
                    
                    this.PerformGrouping(descriptor, insertionIndex, action);
                });
        }
        #endregion

        #region IDataControl Members
        public event EventHandler<EditorCreatedEventArgs> FieldFilterEditorCreated
        {
            add
            {
                this.iv += value;
            }
            remove
            {
                this.iv -= value;
            }
        }

        internal void OnFieldFilterEditorCreated(EditorCreatedEventArgs args)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the check and the call cannot cause a null call.
            EventHandler<EditorCreatedEventArgs> handler = this.iv;
            if (handler != null)
            {
                handler(this, args);
            }
        }
        #endregion IDataControl Members

        #region Filtering

        /// <summary>
        /// Gets or sets a value that determines whether the user is allowed to filter data by column values.
        /// </summary>
        public bool IsFilteringAllowed
        {
            get
            {
                return (bool)this.GetValue(GridViewDataControl.IsFilteringAllowedProperty);
            }
            set
            {
                this.SetValue(GridViewDataControl.IsFilteringAllowedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the filtering will be performed by values or by a rule.
        /// </summary>
        public FilteringMode FilteringMode
        {
            get
            {
                return (FilteringMode)this.GetValue(GridViewDataControl.FilteringModeProperty);
            }
            set
            {
                this.SetValue(GridViewDataControl.FilteringModeProperty, value);
            }
        }

        private static void OnFilteringModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnNotifyColumnHeaderPropertyChanged(d, e);
        }

        /// <summary>
        /// Occurs before the user filters rows in the grid.
        /// </summary>
        public event EventHandler<GridViewFilteringEventArgs> Filtering
        {
            add
            {
                this.AddHandler(FilteringEvent, value);
            }
            remove
            {
                this.RemoveHandler(FilteringEvent, value);
            }
        }

        /// <summary>
        /// Occurs after filters are applied.
        /// </summary>
        public event EventHandler<GridViewFilteredEventArgs> Filtered
        {
            add
            {
                this.AddHandler(FilteredEvent, value);
            }
            remove
            {
                this.RemoveHandler(FilteredEvent, value);
            }
        }

        internal virtual void OnFilteringInternal(GridViewFilteringEventArgs args)
        {
            // Filtering is cancelled if the pending edit cannot be committed, so filters never
            // apply over an uncommitted row.
            if (!this.CommitEdit())
            {
                args.Cancel = true;
                return;
            }

            this.RaiseEvent(args);
        }

        internal virtual void OnFilteredInternal(GridViewFilteredEventArgs e)
        {
            // Filtered is raised asynchronously, so handlers run after the filter pass has
            // finished.
            this.ExecuteAsyncAction(() => this.RaiseEvent(e));
        }
        #endregion Filtering

        public event EventHandler<FilterOperatorsLoadingEventArgs> FilterOperatorsLoading
        {
            add
            {
                this.iw += value;
            }
            remove
            {
                this.iw -= value;
            }
        }

        internal void OnFilterOperatorsLoadingInternal(FilterOperatorsLoadingEventArgs e)
        {
            this.OnFilterOperatorsLoading(e);
        }

        /// <summary>
        /// Called before the filter operators are loaded for a particular <see cref="GridViewColumn"/>.
        /// </summary>
        protected virtual void OnFilterOperatorsLoading(FilterOperatorsLoadingEventArgs e)
        {
            EventHandler<FilterOperatorsLoadingEventArgs> handler = this.iw;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Gets the filter descriptors of the CollectionView.
        /// </summary>
        public CompositeFilterDescriptorCollection FilterDescriptors
        {
            get
            {
                if (this.Items != null)
                {
                    return this.Items.FilterDescriptors;
                }
                return null;
            }
        }

        public event EventHandler<GridViewDistinctValuesLoadingEventArgs> DistinctValuesLoading
        {
            add
            {
                this.ix += value;
            }
            remove
            {
                this.ix -= value;
            }
        }

        internal void OnDistinctValuesLoading(GridViewDistinctValuesLoadingEventArgs args)
        {
            if (this.ix != null)
            {
                this.ix(this, args);
            }
        }

        internal IEnumerable GetDistinctValuesInternal(GridViewColumn column)
        {
            var args = new GridViewDistinctValuesLoadingEventArgs(column);
            this.OnDistinctValuesLoading(args);

            // A cancelled load returns an empty array rather than null, so callers can always
            // enumerate the result.
            if (args.Cancel)
            {
                return new object[0];
            }

            // Values supplied by a DistinctValuesLoading handler win. Otherwise the distinct
            // values are computed with the current filters applied.
            return args.ItemsSource ?? this.GetDistinctValues(column, true);
        }

        /// <summary>
        /// Gets the DistincValues for the <see cref="GridViewColumn"/>.
        /// </summary>
        /// <param name="filter">If set to true the current filtering will also be applied on the DistinctValues, otherwise false.</param>
        public IEnumerable GetDistinctValues(GridViewColumn column, bool filter)
        {
            return this.GetDistinctValues(column, filter, DefaultDistinctValueCount);
        }

        /// <summary>
        /// Gets the DistincValues for the <see cref="GridViewColumn"/>.
        /// </summary>
        /// <param name="filter">If set to true the current filtering will also be applied on the DistinctValues, otherwise false.</param>
        public IEnumerable GetDistinctValues(GridViewColumn column, bool filter, int? maximumValueCount)
        {
            IEnumerable sourceCollection = this.Items.SourceCollection;

            DataView dataView = sourceCollection as DataView;
            // An empty DataView short-circuits to no values before the query is built.
            if (dataView != null
                && dataView.Count == 0)
            {
                return Enumerable.Empty<object>();
            }

            // A null maximum counts as zero for this check, so null and any non-negative count
            // pass. Only negative counts throw.
            if (maximumValueCount.GetValueOrDefault(0) < 0)
            {
                throw new InvalidOperationException("Cannot get a negative number of distinct values.");
            }

            QueryableCollectionView collectionView = this.Items.CollectionView;
            if (collectionView == null)
            {
                return Enumerable.Empty<object>();
            }

            IQueryable queryableSourceCollection = collectionView.QueryableSourceCollection;

            // A source that exposes its own IQueryable is queried directly instead of through the
            // collection view's queryable wrapper.
            IQueryableSource queryableSource = sourceCollection as IQueryableSource;
            if (queryableSource != null)
            {
                queryableSourceCollection = queryableSource.Queryable;
            }

            return column.GetDistinctValuesCore(queryableSourceCollection, filter, maximumValueCount);
        }

        #region Grouping Region

        protected override void OnGroupRenderModeChanged()
        {
            base.OnGroupRenderModeChanged();
            this.ValidateNewRowPositionAndGroupRenderModeCombination();
            // Dropping the cached strategy makes the LayoutStrategy getter rebuild it for the new
            // GroupRenderMode on next use. The new row position is validated before the strategy
            // is dropped.
            this.layoutStrategy = null;
        }

        internal static void FixMemoryLeakOnDataTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Gets the <see cref="GridViewGroupPanel"/> that is associated with the current <see cref="GridViewDataControl"/> instance.
        /// </summary>
        internal GridViewGroupPanel GroupPanel
        {
            get
            {
                return this.groupPanel;
            }

            private set
            {
                if (value != this.groupPanel)
                {
                    var oldPanel = this.groupPanel;
                    this.groupPanel = value;
                    this.OnGroupPanelChanged(oldPanel, this.groupPanel);
                }
            }
        }

        private void OnGroupPanelCellRequestGroupAction(object sender, RequestGroupActionEventArgs e)
        {
            if (e.RequestType == GroupingActionRequestType.Sort)
            {
                this.PerformGroupSort(e.GroupDescriptor);
            }
            else if (e.RequestType == GroupingActionRequestType.Ungroup)
            {
                this.RequestGrouping(e.GroupDescriptor, null, GroupingEventAction.Remove);
            }
            // The request is marked handled even when its type is neither Sort nor Remove.
            e.Handled = true;
        }

        private void PerformGroupSort(IGroupDescriptor descriptor)
        {
            if (this.ShouldGroup(descriptor, GroupingEventAction.Sort, null))
            {
                // The sort direction cycles only when no Grouping handler cancels the action.
                // Grouped is raised only in that case.
                descriptor.CycleGroupSortDirection();
                this.RaiseGroupedEvent(descriptor, GroupingEventAction.Sort);
            }
        }

        private void PerformGrouping(IGroupDescriptor descriptor, int? insertionIndex, GroupingEventAction action)
        {
            // Grouping is abandoned if the current edit cannot be committed. In that case no
            // Grouping or Grouped event is raised.
            if (!this.CommitEdit())
            {
                return;
            }
                        
            if (this.Items.CollectionView == null)
            {
                return;
            }

            // For an existing descriptor, Remove removes it and any other action with an index
            // moves it. An existing descriptor with no index and no Remove only raises Grouped.
            // Each change can be cancelled through the Grouping event.
            if (GroupDescriptors.Contains(descriptor))
            {
                if (action == GroupingEventAction.Remove && this.ShouldGroup(descriptor, action, null))
                {
                    GroupDescriptors.Remove(descriptor);
                }
                else if (insertionIndex.HasValue && this.ShouldGroup(descriptor, action, insertionIndex.Value))
                {
                    this.MoveGroupDescriptor(descriptor, insertionIndex.Value);
                }
            }
            else
            {
                // A new descriptor goes at the given index, or at the end when there is none. An
                // index past the end is clamped to Count. For example, index 5 with 2 descriptors
                // inserts at 2.
                var index = insertionIndex != null ? insertionIndex.GetValueOrDefault(): GroupDescriptors.Count;
                if (index > GroupDescriptors.Count)
                {
                    index = GroupDescriptors.Count;
                }
                if (this.ShouldGroup(descriptor, GroupingEventAction.Place, index))
                {
                    GroupDescriptors.Insert(index, descriptor);
                }
            }

            var columnDescriptor = descriptor as ColumnGroupDescriptor;
            if (columnDescriptor != null && columnDescriptor.Column != null)
            {
                // Only placing and removing a column group are tracked. Sorting and moving a group
                // are not.
                if (action == GroupingEventAction.Place || action == GroupingEventAction.Remove)
                {
                    TraceMonitor.TrackAtomicFeature(this, action == GroupingEventAction.Place ? "Grouped" : "UnGrouped", string.Format("{0}", columnDescriptor.Column.EffectiveGroupMemberPath));
                }
            }

            // Grouped is raised even when the Grouping event cancelled the change.
            this.RaiseGroupedEvent(descriptor, action);
        }

        private void MoveGroupDescriptor(IGroupDescriptor groupDescriptor, int newIndex)
        {
            // An index equal to Count means "drop at the end". For a move this is the last valid
            // position, Count - 1. For example, a drop index of 3 with 3 descriptors moves the
            // descriptor to 2.
            if (newIndex == this.GroupDescriptors.Count)
            {
                newIndex--;
            }
            var currentIndex = this.GroupDescriptors.IndexOf(groupDescriptor);

            // Notifications are suspended around the move, so listeners see one change rather than
            // the intermediate states.
            this.GroupDescriptors.SuspendNotifications();
            this.GroupDescriptors.Move(currentIndex, newIndex);
            this.GroupDescriptors.ResumeNotifications();
        }

        private void RaiseGroupedEvent(IGroupDescriptor groupDescriptor, GroupingEventAction action)
        {
            var args = new GridViewGroupedEventArgs(groupDescriptor, action);
            args.RoutedEvent = GridViewDataControl.GroupedEvent;
            RaiseEvent(args);
        }

        private bool RaiseGroupingEvent(IGroupDescriptor groupDescriptor, GroupingEventAction action, int? index)
        {
            var args = new GridViewGroupingEventArgs(groupDescriptor, action, index);
            args.RoutedEvent = GridViewDataControl.GroupingEvent;
            RaiseEvent(args);
            // Returns false when a Grouping handler cancelled the action.
            return !args.Cancel;
        }

        private bool ShouldGroup(IGroupDescriptor groupDescriptor, GroupingEventAction action, int? index)
        {
            return this.RaiseGroupingEvent(groupDescriptor, action, index);
        }

        private void GroupDescriptors_ItemChanged(object sender, ItemChangedEventArgs<IGroupDescriptor> e)
        {
            // Column visibility is updated only when a descriptor's Column changes. The cast
            // assumes such descriptors are ColumnGroupDescriptor.
            if (e.PropertyName == "Column")
            {
                this.UpdateColumnVisibility((ColumnGroupDescriptor)e.Item);
            }
        }

        public event EventHandler<GridViewGroupingEventArgs> Grouping
        {
            add { this.AddHandler(GridViewDataControl.GroupingEvent, value); }
            remove { this.RemoveHandler(GridViewDataControl.GroupingEvent, value); }
        }

        public event EventHandler<GridViewGroupedEventArgs> Grouped
        {
            add { this.AddHandler(GridViewDataControl.GroupedEvent, value); }
            remove { this.RemoveHandler(GridViewDataControl.GroupedEvent, value); }
        }

        private Dictionary<GridViewColumn, bool> ColumnOriginalIsVisibleState
        {
            get
            {
                // Created on first use. It maps each column to its visibility before grouping
                // changed it.
                if (this.columnOriginalIsVisibleState == null)
                {
                    this.columnOriginalIsVisibleState = new Dictionary<GridViewColumn, bool>();
                }
                return this.columnOriginalIsVisibleState;
            }
        }

        /// <summary>
        /// Expands the group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <exception cref="System.ArgumentNullException"><c>group</c> is null.</exception>
        public void ExpandGroup(IGroup group)
        {
            this.LayoutStrategy.ExpandGroup(group);
        }

        /// <summary>
        /// Collapses the group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <exception cref="System.ArgumentNullException"><c>group</c> is null.</exception>
        public void CollapseGroup(IGroup group)
        {
            this.LayoutStrategy.CollapseGroup(group);
        }

        /// <summary>
        /// Expands all groups.
        /// </summary>
        public void ExpandAllGroups()
        {
            this.LayoutStrategy.ExpandAllGroups();
        }

        /// <summary>
        /// Collapses all groups.
        /// </summary>
        public void CollapseAllGroups()
        {
            this.LayoutStrategy.CollapseAllGroups();
        }

        /// <summary>
        /// Determines whether the specified group is expanded.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <returns>
        /// 	<c>true</c> if the specified group is expanded; otherwise, <c>false</c>.
        /// </returns>
        public bool IsExpanded(IGroup group)
        {
            return this.LayoutStrategy.IsGroupExpanded(group);
        }

        #region Flat Layout

        internal void StoreGroupExpandState(IGroup group, bool isExpanded)
        {
            this.LayoutStrategy.StoreGroupExpandState(group, isExpanded);
        }

        /// <summary>
        /// Called when NotifyCollectionChanged event is raised from the underlying collection.
        /// </summary>
        /// <param name="e">Contains information about the event.</param>
        internal void NotifyGroupsForCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            IList modifiedItems = null;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    modifiedItems = e.NewItems;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    modifiedItems = e.OldItems;
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // For Replace, both the old and the new items are passed on, so groups losing
                    // an item and groups gaining one are both refreshed. Move and Reset leave
                    // modifiedItems null and notify nothing.
                    var items = new List<object>();
                    if (e.OldItems != null)
                    {
                        items.AddRange(e.OldItems.Cast<object>());
                    }
                    if (e.NewItems != null)
                    {
                        items.AddRange(e.NewItems.Cast<object>());
                    }
                    modifiedItems = items;
                    break;
            }

            if (modifiedItems != null)
            {
                this.LayoutStrategy.NotifyGroupsForModifiedItems(modifiedItems);
            }
        }
        #endregion

        protected virtual void OnGroupPanelChanged(GridViewGroupPanel oldPanel, GridViewGroupPanel newPanel)
        {           
            if (newPanel != null)
            {
                // Drag-and-drop tracking is attached to the new panel only. The old panel is not
                // untracked here.
                this.DragDropController.TrackGroupPanel(newPanel);
            }

            if (oldPanel != null)
            {
                // The old panel is detached from GroupDescriptors. Its styles are cleared only
                // when this control supplied them, so styles set by others stay in place.
                oldPanel.ClearValue(ItemsControl.ItemsSourceProperty);

                if (this.GroupPanelStyle != null)
                {
                    oldPanel.ClearValue(FrameworkElement.StyleProperty);
                }

                if (this.GroupPanelItemStyle != null)
                {
                    oldPanel.ClearValue(ItemsControl.ItemContainerStyleProperty);
                }
            }

            if (newPanel != null)
            {
                // The panel's items are bound to GroupDescriptors, so the group panel always
                // mirrors the current grouping.
                var itemsSourceBinding = new Binding("GroupDescriptors") { Source = this };
                newPanel.SetBinding(ItemsControl.ItemsSourceProperty, itemsSourceBinding);

                if (this.GroupPanelStyle != null)
                {
                    newPanel.Style = this.GroupPanelStyle;
                }

                if (this.GroupPanelItemStyle != null)
                {
                    newPanel.ItemContainerStyle = this.GroupPanelItemStyle;
                }
            }
        }

        /// <summary>
        /// Clears the container in the event that it is a GroupContainer.
        /// </summary>
        /// <param name="element">The element that was used as a container.</param>
        /// <param name="item">The item that was presented with it.</param>
        protected override void ClearContainerForGroupOverride(DependencyObject element, object item)
        {
            this.LayoutStrategy.ClearContainerForGroup(element, item);
        }

        /// <summary>
        /// Readies the container in the event that it is a GroupContainer.
        /// </summary>
        /// <param name="element">The element that will be used as a container.</param>
        /// <param name="item">The item that is getting presented.</param>
        protected override void PrepareContainerForGroupItemOverride(DependencyObject element, object item)
        {
            // The internal scroll controls must exist before a group container is prepared,
            // because the layout strategy can use them.
            this.EnsureInternalScrollControls();
            // Group containers inherit the theme of the grid so that they render consistently with
            // the rows.
            StyleManager.SetThemeFromParent(element, this);
            this.LayoutStrategy.PrepareContainerForGroup(element, item);
        }

        #endregion Grouping Region


        #region GroupDescriptors
        /// <summary>
        /// Keeps the grid's aggregate functions on every group descriptor and hides or restores
        /// columns grouped by while ShowColumnWhenGrouped is false. Only Add, Replace and Remove
        /// touch column visibility; Move and Reset leave it unchanged, so a Reset never restores
        /// hidden columns here.
        /// </summary>
        void OnGroupDescriptorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                // OfType skips entries that are not GroupDescriptor, so a plain IGroupDescriptor
                // added here gets no aggregates.
                foreach (GroupDescriptor descriptor in e.NewItems.OfType<GroupDescriptor>())
                {
                    // Adds only functions the descriptor lacks, so adding the same descriptor
                    // again does not duplicate its aggregates. The Where is lazy and checks the
                    // collection while it grows; a function listed twice in AggregateFunctions is
                    // added at most once.
                    descriptor.AggregateFunctions.AddRange(this.AggregateFunctions.Where(ag => !descriptor.AggregateFunctions.Contains(ag)));
                }
            }

            //Manages the visibility of the group-by columns if ShowColumnWhenGrouped is false.
            IEnumerable<ColumnGroupDescriptor> oldList = null;
            IEnumerable<ColumnGroupDescriptor> newList = null;

            // Each list stays null for actions that do not carry it, and the null checks below
            // depend on that.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                newList = e.NewItems.OfType<ColumnGroupDescriptor>();
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // A replaced descriptor gets its column restored before the new descriptor's
                // column is hidden. If both name the same column, the column ends hidden and its
                // stored state is the restored value.
                oldList = e.OldItems.OfType<ColumnGroupDescriptor>();
                newList = e.NewItems.OfType<ColumnGroupDescriptor>();
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                oldList = e.OldItems.OfType<ColumnGroupDescriptor>();
            }

            if (oldList != null)
            {
                foreach (ColumnGroupDescriptor item in oldList)
                {
                    // A descriptor without a column has no stored state;
                    // RestoreOriginalVisibleState would index the map with a null key.
                    if (item.Column != null)
                    {
                        RestoreOriginalVisibleState(item);
                    }
                }
            }

            // Update new items
            if (newList != null)
            {
                foreach (ColumnGroupDescriptor item in newList)
                {
                    UpdateColumnVisibility(item);
                }
            }
        }

        /// <summary>
        /// Records the column's visibility before hiding it, so that removing the group can restore
        /// it. Columns that show when grouped are left alone and get no entry.
        /// </summary>
        private void UpdateColumnVisibility(ColumnGroupDescriptor item)
        {
            if (item.Column != null && !item.Column.ShowColumnWhenGrouped)
            {
                // Must run before IsVisible is set to false, or the stored state would always be
                // false.
                UpdateOriginalIsVisibleState(item);
                item.Column.IsVisible = false;
            }
        }

        /// <summary>
        /// Restores only columns that were hidden by grouping. A column with no stored entry keeps
        /// its current visibility. The entry is not removed, so the value stays until the column is
        /// hidden again.
        /// </summary>
        private void RestoreOriginalVisibleState(ColumnGroupDescriptor item)
        {
            bool originalIsVisible;
            if (this.ColumnOriginalIsVisibleState.TryGetValue(item.Column, out originalIsVisible))
            {
                item.Column.IsVisible = originalIsVisible;
            }
        }

        /// <summary>
        /// Overwrites any earlier entry. A column already hidden by one group descriptor and
        /// grouped again stores false, so removing the later descriptor leaves it hidden.
        /// </summary>
        internal void UpdateOriginalIsVisibleState(ColumnGroupDescriptor item)
        {
            if (this.ColumnOriginalIsVisibleState.ContainsKey(item.Column))
            {
                this.ColumnOriginalIsVisibleState[item.Column] = item.Column.IsVisible;
            }
            else
            {
                this.ColumnOriginalIsVisibleState.Add(item.Column, item.Column.IsVisible);
            }
        }
        #endregion

        #region RowDetails
        #region Properties

        /// <summary>
        /// Gets or sets the template selector for the details templates.
        /// </summary>
        public DataTemplateSelector RowDetailsTemplateSelector
        {
            get { return (DataTemplateSelector)this.GetValue(GridViewDataControl.RowDetailsTemplateSelectorProperty); }
            set { this.SetValue(GridViewDataControl.RowDetailsTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template of the details presenters.
        /// </summary> 
        public DataTemplate RowDetailsTemplate
        {
            get { return (DataTemplate)this.GetValue(GridViewDataControl.RowDetailsTemplateProperty); }
            set { this.SetValue(GridViewDataControl.RowDetailsTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the visibility mode of the details presenters.
        /// </summary>
        public GridViewRowDetailsVisibilityMode RowDetailsVisibilityMode
        {
            get { return (GridViewRowDetailsVisibilityMode)this.GetValue(GridViewDataControl.RowDetailsVisibilityModeProperty); }
            set { this.SetValue(GridViewDataControl.RowDetailsVisibilityModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the details presenters should stay frozen when scrolling (the details content will scroll only its inner parts). This property has no effect for SelectedRowDetailsVisibilityMode.
        /// </summary>
        public bool AreRowDetailsFrozen
        {
            get { return (bool)this.GetValue(GridViewDataControl.AreRowDetailsFrozenProperty); }
            set { this.SetValue(GridViewDataControl.AreRowDetailsFrozenProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style that is used when rendering the details presenters.
        /// </summary>
        public Style RowDetailsStyle
        {
            get { return (Style)this.GetValue(GridViewDataControl.RowDetailsStyleProperty); }
            set { this.SetValue(GridViewDataControl.RowDetailsStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets custom style-selection logic for a style that can be applied to each generated details presenter item.
        /// </summary>
        public StyleSelector RowDetailsStyleSelector
        {
            get { return (StyleSelector)this.GetValue(GridViewDataControl.RowDetailsStyleSelectorProperty); }
            set { this.SetValue(GridViewDataControl.RowDetailsStyleSelectorProperty, value); }
        }

        /// <summary>
        /// Gets the IDetailsProvider that is used to provide details for the container of the selected item.
        /// </summary>
        public IDetailsProvider RowDetailsProvider
        {
            get { return this.rowDetailsProvider; }
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when the RowDetails for a RadGridViewRow begins to load.
        /// </summary>
        public event EventHandler<GridViewRowDetailsEventArgs> LoadingRowDetails;

        /// <summary>
        /// Occurs when the RowDetails for a RadGridViewRow are about to unload.
        /// </summary>
        public event EventHandler<GridViewRowDetailsEventArgs> UnloadingRowDetails;

        /// <summary>
        /// Occurs when the visibility of the RowDetails for a RadGridViewRow is about to change.
        /// </summary>
        public event EventHandler<RowDetailsVisibilityChangingEventArgs> RowDetailsVisibilityChanging;

        /// <summary>
        /// Occurs when the visibility of the RowDetails for a RadGridViewRow has changed.
        /// </summary>
        public event EventHandler<GridViewRowDetailsEventArgs> RowDetailsVisibilityChanged;
        #endregion

        #region Trigger events
        /// <summary>
        /// The overloads without a row act on the row of SelectedItem, found through the layout
        /// strategy. That row is null when the selected item has no realized container.
        /// </summary>
        internal void OnLoadingRowDetails(FrameworkElement detailsElement)
        {
            this.OnLoadingRowDetails(this.SelectedRow, detailsElement);
        }

        internal void OnLoadingRowDetails(GridViewRow row, FrameworkElement detailsElement)
        {
            this.OnLoadingRowDetails(new GridViewRowDetailsEventArgs(row, detailsElement));
        }

        internal void OnUnloadingRowDetails(FrameworkElement detailsElement)
        {
            this.OnUnloadingRowDetails(this.SelectedRow, detailsElement);
        }

        internal void OnUnloadingRowDetails(GridViewRow row, FrameworkElement detailsElement)
        {
            this.OnUnloadingRowDetails(new GridViewRowDetailsEventArgs(row, detailsElement));
        }

        internal bool OnRowDetailsVisibilityChanging(Visibility? newVisibility)
        {
            return this.OnRowDetailsVisibilityChanging(this.SelectedRow, newVisibility);
        }

        /// <summary>
        /// Returns true when a handler cancelled the change. Callers must treat true as "do not
        /// change visibility".
        /// </summary>
        internal bool OnRowDetailsVisibilityChanging(GridViewRow row, Visibility? newVisibility)
        {
            RowDetailsVisibilityChangingEventArgs e = new RowDetailsVisibilityChangingEventArgs(row, newVisibility);
            this.OnRowDetailsVisibilityChanging(e);
            return e.Cancel;
        }

        internal void OnRowDetailsVisibilityChanged(FrameworkElement detailsElement)
        {
            this.OnRowDetailsVisibilityChanged(this.SelectedRow, detailsElement);
        }

        internal void OnRowDetailsVisibilityChanged(GridViewRow row, FrameworkElement detailsElement)
        {
            // The scroll host is refreshed after handlers run, so it measures the details panel at
            // its new visibility.
            this.OnRowDetailsVisibilityChanged(new GridViewRowDetailsEventArgs(row, detailsElement));
            this.RefreshInternalScrollHost();
        }
        #endregion

        /// <summary>
        /// Points the shared details provider at the new row while it is in edit mode, otherwise at
        /// the selected row. With neither, it clears data and template and collapses. The edit-mode
        /// new row takes priority even when a row is selected.
        /// </summary>
        internal void UpdateDetailsProvider()
        {
            if (this.NewRow != null && this.NewRow.IsInEditMode)
            {
                this.rowDetailsProvider.DataContext = this.NewRow.DataContext;
                this.rowDetailsProvider.Template = this.NewRow.EffectiveDetailsTemplate;
                this.rowDetailsProvider.Visibility = Visibility.Visible;
                return;
            }
            else if (this.SelectedRow != null)
            {
                this.rowDetailsProvider.DataContext = this.SelectedRow.DataContext;
                this.rowDetailsProvider.Template = this.SelectedRow.EffectiveDetailsTemplate;
                this.rowDetailsProvider.Visibility = Visibility.Visible;
                return;
            }
            this.rowDetailsProvider.DataContext = null;
            this.rowDetailsProvider.Template = null;
            this.rowDetailsProvider.Visibility = Visibility.Collapsed;
        }

        #region Event triggers

        /// <summary>
        /// Invoked before LoadingRowDetails event occurs.
        /// </summary>
        /// <param name="e">The <see cref="Telerik.Windows.Controls.GridViewRowDetailsEventArgs"/> instance containing the event data.</param>
        protected virtual void OnLoadingRowDetails(GridViewRowDetailsEventArgs e)
        {
            EventHandler<GridViewRowDetailsEventArgs> handler = this.LoadingRowDetails;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invoked before UnloadingRowDetails event occurs.
        /// </summary>
        /// <param name="e">The <see cref="Telerik.Windows.Controls.GridViewRowDetailsEventArgs"/> instance containing the event data.</param>
        protected virtual void OnUnloadingRowDetails(GridViewRowDetailsEventArgs e)
        {
            EventHandler<GridViewRowDetailsEventArgs> handler = this.UnloadingRowDetails;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invoked before RowDetailsVisibilityChanging event occurs.
        /// </summary>
        /// <param name="e">The <see cref="Telerik.Windows.Controls.RowDetailsVisibilityChangingEventArgs"/> instance containing the event data.</param>
        protected virtual void OnRowDetailsVisibilityChanging(RowDetailsVisibilityChangingEventArgs e)
        {
            EventHandler<RowDetailsVisibilityChangingEventArgs> handler = this.RowDetailsVisibilityChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invoked before RowDetailsVisibilityChanged event occurs.
        /// </summary>
        /// <param name="e">The <see cref="Telerik.Windows.Controls.GridViewRowDetailsEventArgs"/> instance containing the event data.</param>
        protected virtual void OnRowDetailsVisibilityChanged(GridViewRowDetailsEventArgs e)
        {
            EventHandler<GridViewRowDetailsEventArgs> handler = this.RowDetailsVisibilityChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion
        #region Property Changed methods
        /// <summary>
        /// Template changes are pushed to the rows, and the shared provider picks up the new
        /// effective template.
        /// </summary>
        private static void OnRowDetailsTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)d;
            FixMemoryLeakOnDataTemplateChanged(d, e);
            dataControl.NotifyPropertyChanged(dataControl, GridViewDataControl.RowDetailsTemplatePropertyName, e, UpdateTarget.Rows);
            dataControl.UpdateDetailsProvider();
        }

        /// <summary>
        /// Scrolls to the top before rows are refreshed, because a mode change alters row heights
        /// and an old offset could point past the end.
        /// </summary>
        private static void OnRowDetailsVisibilityModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)d;
            if (dataControl != null)
            {
                dataControl.ScrollToTop();
                dataControl.RefreshVisualizedRows();
            }
            dataControl.UpdateDetailsProvider();
        }

        /// <summary>
        /// The provider is refreshed as well, so the selected row's details follow the frozen
        /// setting.
        /// </summary>
        private static void OnAreRowDetailsFrozenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)d;
            dataControl.NotifyPropertyChanged(dataControl, GridViewDataControl.AreRowDetailsFrozenPropertyName, e, UpdateTarget.Rows);
            dataControl.UpdateDetailsProvider();
        }
        #endregion
        #endregion

        #region Scrolling

        /// <summary>
        /// Scrolls the item/collection most recently specified by ScrollIntoView("item") into view.
        /// </summary>
        public void ScrollIntoView(object dataItem)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new DispatcherOperationCallback(this.OnScrollIntoView), dataItem);
        }

        /// <summary>
        /// Scrolls into the view the item at the given index in your ItemsSource.
        /// </summary>
        public void ScrollIndexIntoView(int index)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new DispatcherOperationCallback(this.OnScrollIndexIntoView), index);
        }

        /// <summary>
        /// The queued argument is either an object[] { index, column } from the two-argument
        /// overload or a boxed int. A null index entry means only the column is scrolled.
        /// </summary>
        private object OnScrollIndexIntoView(object arg)
        {
            object[] item = arg as object[];

            if (item != null)
            {
                if (item[0] != null)
                {
                    this.ScrollCellIndexIntoView((int)item[0], (GridViewColumn)item[1]);
                }
                else
                {
                    this.ScrollColumnIntoView((GridViewColumn)item[1]);
                }
            }
            else
            {
                this.ScrollIndexIntoViewAsync((int)arg);
            }
            return null;
        }

        /// <summary>
        /// Scrolls the item and a specified column into view.
        /// </summary>
        public void ScrollIntoView(object dataItem, GridViewColumn column)
        {
            if (column == null)
            {
                this.ScrollIntoView(dataItem);
                return;
            }

            if (!column.IsVisible)
            {
                return;
            }

            // With containers already generated the scroll starts right away, otherwise it waits
            // for Loaded. The cell path is still asynchronous in both cases.
            if (this.ItemContainerGeneratorInternal != null && this.ItemContainerGeneratorInternal.ContainersAreGenerated)
            {
                // A null item scrolls only the column, through the first tracked row.
                if (dataItem == null)
                {
                    this.ScrollColumnIntoView(column);
                }
                else
                {
                    this.ScrollCellIntoView(dataItem, column);
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new DispatcherOperationCallback(this.OnScrollIntoView), new object[] { dataItem, column });
            }
        }

        /// <summary>
        /// Scrolls into view the item and a specified column at the given index in your ItemsSource.
        /// </summary>
        public void ScrollIndexIntoView(int index, GridViewColumn column)
        {
            if (column == null)
            {
                this.ScrollIndexIntoView(index);
                return;
            }

            if (!column.IsVisible)
            {
                return;
            }

            if (this.ItemContainerGeneratorInternal != null && this.ItemContainerGeneratorInternal.ContainersAreGenerated)
            {
                this.ScrollCellIndexIntoView(index, column);
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new DispatcherOperationCallback(this.OnScrollIndexIntoView), new object[] { index, column });
            }
        }

        /// <summary>
        /// Scrolls the specified item into view.
        /// </summary>
        /// <param name="dataItem">Data item to scroll into view.</param>
        /// <param name="scrollFinishedCallback">Callback invoked after finishing the scroll operation.</param>
        /// <param name="scrollFailedCallback">Callback executed when cannot guarantee scroll.</param>
        public void ScrollIntoViewAsync(object dataItem, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
        {
            // Queued at Render priority, so several calls run in order and the last one decides
            // where the view ends.
            Action scrollAction = () => this.ScrollRowIntoViewInternal(dataItem, scrollFinishedCallback, scrollFailedCallback);

            this.Dispatcher.BeginInvoke(scrollAction, DispatcherPriority.Render);
        }

        /// <summary>
        /// Scrolls into the view the item at the given index in the ItemsSource.
        /// </summary>
        /// <param name="index">Index of the item to be scrolled into view.</param>
        /// <param name="scrollFinishedCallback">Callback invoked after finishing the scroll operation.</param>
        /// <param name="scrollFailedCallback">Callback executed when cannot guarantee scroll.</param>
        public void ScrollIndexIntoViewAsync(int index, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
        {
            Action scrollAction = null;
            // While grouping, the flat index maps to Items[index], which is evaluated only when
            // the action runs and is then scrolled to by item. Without grouping it goes by index
            // through the layout strategy.
            if (this.IsGrouping)
            {
                scrollAction = () => this.ScrollIntoViewAsync(this.Items[index], scrollFinishedCallback, scrollFailedCallback);
            }
            else
            {
                scrollAction = () => this.ScrollRowIndexIntoViewInternal(index, scrollFinishedCallback, scrollFailedCallback);
            }

            this.Dispatcher.BeginInvoke(scrollAction, DispatcherPriority.Render);
        }

        /// <summary>
        /// Scrolls into the view the item at the given index in the ItemsSource.
        /// </summary>
        /// <param name="index">Index of the item to be scrolled into view.</param>
        /// <param name="scrollFinishedCallback">Callback invoked after finishing the scroll operation.</param>
        public void ScrollIndexIntoViewAsync(int index, Action<FrameworkElement> scrollFinishedCallback)
        {
            this.ScrollIndexIntoViewAsync(index, scrollFinishedCallback, null);
        }

        /// <summary>
        /// Scrolls the specified item into view.
        /// </summary>
        /// <param name="dataItem">Data item to scroll into view.</param>
        /// <param name="scrollFinishedCallback">Callback invoked after finishing the scroll operation.</param>
        public void ScrollIntoViewAsync(object dataItem, Action<FrameworkElement> scrollFinishedCallback)
        {
            this.ScrollIntoViewAsync(dataItem, scrollFinishedCallback, null);
        }

        /// <summary>
        /// Scrolls the specified item into and the specified column into view.
        /// </summary>
        /// <param name="dataItem">Data item to scroll into view.</param>
        /// <param name="column">Column to scroll into view.</param>
        /// <param name="scrollFinishedCallback">Callback invoked after finishing the scroll operation.</param>
        /// <param name="scrollFailedCallback">Callback executed when cannot guarantee scroll finish.</param>
        public void ScrollIntoViewAsync(object dataItem, GridViewColumn column, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
        {
            this.ScrollIntoViewAsync(dataItem, this.CallbackAction(column, scrollFinishedCallback), scrollFailedCallback);
        }

        /// <summary>
        /// Wraps the finished callback so the column is scrolled in after the row is in view and
        /// before the caller's callback runs. Either argument may be null.
        /// </summary>
        private Action<FrameworkElement> CallbackAction(
            GridViewColumn column,
            Action<FrameworkElement> scrollFinishedCallback)
        {
            return (FrameworkElement f) =>
                {
                    if (column != null)
                    {
                        this.ScrollColumnIntoView(column);
                    }

                    if (scrollFinishedCallback != null)
                    {
                        scrollFinishedCallback(f);
                    }
                };
        }

        /// <summary>
        /// Scrolls the item at given index and a specified column into view.
        /// </summary>
        /// <param name="index">Index of the item to be scrolled into view.</param>
        /// <param name="column">Column to scroll into view.</param>
        /// <param name="scrollFinishedCallback">Callback invoked after finishing the scroll operation.</param>
        /// <param name="scrollFailedCallback">Callback executed when cannot guarantee scroll finish.</param>
        public void ScrollIndexIntoViewAsync(int index, GridViewColumn column, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
        {
            this.ScrollIndexIntoViewAsync(index, this.CallbackAction(column, scrollFinishedCallback), scrollFailedCallback);
        }

        /// <summary>
        /// Scrolls the specified item into and the specified column into view.
        /// </summary>
        /// <param name="dataItem">Data item to scroll into view.</param>
        /// <param name="column">Column to scroll into view.</param>
        /// <param name="scrollFinishedCallback">Callback invoked after finishing the scroll operation.</param>
        public void ScrollIntoViewAsync(object dataItem, GridViewColumn column, Action<FrameworkElement> scrollFinishedCallback)
        {
            this.ScrollIntoViewAsync(dataItem, column, scrollFinishedCallback, null);
        }

        /// <summary>
        /// Same argument shape as OnScrollIndexIntoView, but with the item in slot 0 instead of the
        /// index.
        /// </summary>
        private object OnScrollIntoView(object arg)
        {
            object[] item = arg as object[];

            if (item != null)
            {
                if (item[0] != null)
                {
                    this.ScrollCellIntoView(item[0], (GridViewColumn)item[1]);
                }
                else
                {
                    this.ScrollColumnIntoView((GridViewColumn)item[1]);
                }
            }
            else
            {
                this.ScrollIntoViewAsync(arg);
            }
            return null;
        }

        /// <summary>
        /// Column scrolling needs a realized row to move. It uses the first tracked row, or a new
        /// row at the top when no rows are tracked. A column not in InternalColumns is ignored on
        /// the first path.
        /// </summary>
        internal void ScrollColumnIntoView(GridViewColumn column)
        {
            if (this.rowTrackingRoot != null && this.rowTrackingRoot.Count > 0)
            {
                GridViewRow row = this.rowTrackingRoot.First() as GridViewRow;
                if (row != null)
                {
                    int index = this.InternalColumns.IndexOf(column);
                    if (index > -1)
                    {
                        row.ScrollCellIntoView(index);
                    }
                }
            }
            else if (column != null && this.EffectiveNewRowPosition == GridViewNewRowPosition.Top && this.NewRow != null && this.NewRow != null)
            {
                // IndexOf returns -1 for a column that is not found, and that -1 is passed on to
                // the new row unchecked.
                int columnIndex = this.InternalColumns.IndexOf(column);
                this.NewRow.ScrollCellIntoView(columnIndex);
            }
        }

        /// <summary>
        /// Visibility is checked again because the queued path may run after the column was hidden.
        /// The cell is scrolled only when the container brought into view is a GridViewRow, not a
        /// group row.
        /// </summary>
        private void ScrollCellIndexIntoView(int index, GridViewColumn column)
        {
            if (!column.IsVisible)
            {
                return;
            }

            Action<FrameworkElement> callback = delegate(FrameworkElement broughtIntoViewElement)
            {
                GridViewRow row = broughtIntoViewElement as GridViewRow;

                if (row != null)
                {
                    int columnIndex = this.InternalColumns.IndexOf(column);
                    row.ScrollCellIntoView(columnIndex);
                }
            };

            this.ScrollIndexIntoViewAsync(index, callback);
        }

        private void ScrollCellIntoViewByIndex(int itemIndex, GridViewColumn column)
        {
            if (!column.IsVisible)
            {
                return;
            }

            Action<FrameworkElement> callback = broughtIntoViewElement =>
               {
                   GridViewRow row = broughtIntoViewElement as GridViewRow;

                   if (row != null)
                   {
                       int columnIndex = this.InternalColumns.IndexOf(column);
                       row.ScrollCellIntoView(columnIndex);
                   }
               };

            this.ScrollIndexIntoViewAsync(itemIndex, callback);
        }

        /// <summary>
        /// Same as the index form, but locates the row by data item.
        /// </summary>
        private void ScrollCellIntoView(object item, GridViewColumn column)
        {
            if (!column.IsVisible)
            {
                return;
            }

            Action<FrameworkElement> callback = broughtIntoViewElement =>
                {
                    GridViewRow row = broughtIntoViewElement as GridViewRow;

                    if (row != null)
                    {
                        int columnIndex = this.InternalColumns.IndexOf(column);
                        row.ScrollCellIntoView(columnIndex);
                    }
                };

            this.ScrollIntoViewAsync(item, callback);
        }
        #endregion

        #region Scrolling helpers

        private void ScrollIndexIntoViewAsync(int index)
        {
            this.ScrollIndexIntoViewAsync(index, null);
        }

        private void ScrollIntoViewAsync(object dataItem)
        {
            this.ScrollIntoViewAsync(dataItem, null);
        }

        private void ScrollRowIndexIntoViewInternal(int index, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
        {
            this.LayoutStrategy.ScrollRowIndexIntoView(index, scrollFinishedCallback, scrollFailedCallback);
        }

        /// <summary>
        /// While Items is loading no row is scrolled; only the failure callback runs, if one was
        /// given.
        /// </summary>
        private void ScrollRowIntoViewInternal(object dataItem, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
        {
            if (this.Items.IsLoading)
            {
                if (scrollFailedCallback != null)
                {
                    scrollFailedCallback();
                }
            }
            else
            {
                this.LayoutStrategy.ScrollRowIntoView(dataItem, scrollFinishedCallback, scrollFailedCallback);
            }
        }
        #endregion
        #region Selection
        #region Properties

        /// <summary>
        /// Gets the SelectionDrag instance of the current GridViewDataControl.
        /// </summary>
        internal SelectionDrag SelectionDrag { get; private set; }

        /// <summary>
        /// Gets the SelectionHandler instance using which selection relatively to Current selection can be done.
        /// </summary>
        internal CompositeSelectionHandler Selection { get; private set; }

        /// <summary>
        /// Gets the ISelectionDispatcher used by the GridViewDataControl to preserve the selection.
        /// Internal.
        /// </summary>
        internal ISelectionDispatcher SelectionDispatcher { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the container is performing drag selection.
        /// </summary>
        internal virtual bool IsPerformingDragSelection
        {
            get
            {
                return this.SelectionDrag.IsDragging;
            }
        }

        internal bool CanSelectMultipleItems
        {
            get
            {
                return this.SelectionMode != System.Windows.Controls.SelectionMode.Single;
            }
        }

        internal CellSelectionHandler CellSelection { get; set; }

        /// <summary>
        /// Finds the container of SelectedItem, so it is null when nothing is selected or the row
        /// is virtualized away.
        /// </summary>
        private GridViewRow SelectedRow
        {
            get
            {
                return this.FindContainerForDataItem(this.SelectedItem) as GridViewRow;
            }
        } 
        #endregion

        #region Methods
        internal RadRowItem FindContainerForDataItem(object item)
        {
            return this.LayoutStrategy.FindContainerForDataItem(item);
        }

        /// <summary>
        /// Selection is reset only when a previous source existed; the first binding keeps any
        /// selection already set.
        /// </summary>
        private bool ShouldResetSelectionOnSourceChanged(object oldSource)
        {
            return this.ItemSelection != null && oldSource != null;
        } 
        #endregion

        #region DragElementAction
        /// <summary>
        /// Gets or sets the action for the drag drop operation.
        /// </summary>
        public Selection.DragAction DragElementAction
        {
            get
            {
                return (Selection.DragAction)this.GetValue(DragElementActionProperty);
            }
            set
            {
                this.SetValue(DragElementActionProperty, value);
            }
        }
        #endregion

        #region SelectionMode

        /// <summary>
        /// Gets or sets the type of selection the gridview is using.
        /// </summary>
        public SelectionMode SelectionMode
        {
            get
            {
                return (SelectionMode)this.GetValue(GridViewDataControl.SelectionModeProperty);
            }
            set
            {
                this.SetValue(GridViewDataControl.SelectionModeProperty, value);
            }
        }

        /// <summary>
        /// Pushes the mode to item and cell selection. The selected-indices holder exists only in
        /// Extended mode with FullRow unit; any other mode drops it.
        /// </summary>
        static void OnSelectionModeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl gridView = dependencyObject as GridViewDataControl;
            var selectionMode = (SelectionMode)e.NewValue;

            if (gridView.ItemSelection != null)
            {
                gridView.ItemSelection.SelectionMode = selectionMode;
            }

            if (gridView.CellSelection != null)
            {
                gridView.CellSelection.SelectionMode = selectionMode;
            }

            if (gridView.ShouldInitializeSelectedIndexHolder())
            {
                gridView.InitializeSelectedIndexHolder();
            }
            else
            {
                gridView.ResetSelectedIndexHolder();
            }
        }

        private bool ShouldInitializeSelectedIndexHolder()
        {
            return this.SelectionMode == System.Windows.Controls.SelectionMode.Extended && this.SelectionUnit == GridViewSelectionUnit.FullRow;
        }

        private void InitializeSelectedIndexHolder()
        {
            this.SelectedIndicesHolder = new SelectedIndicesHolder(this);
        }

        private void ResetSelectedIndexHolder()
        {
            this.SelectedIndicesHolder = null;
        }
        #endregion //SelectionMode       

        private bool CanPerformSelectionOnItem(GridViewRowItem row)
        {
            return row != null && row.IsSelectable() && this.CanUserSelect;
        }

        private bool CanPerformSelectionOnCell(GridViewCell cell)
        {
            return cell != null && cell.ParentRow != null && this.CanUserSelect;
        }

        /// <summary>
        /// With a unit other than FullRow, item selection is always allowed here. With FullRow it
        /// requires a selectable parent row.
        /// </summary>
        private bool CanPerformItemSelectionOnCell(GridViewCell cell)
        {
            return this.SelectionUnit != GridViewSelectionUnit.FullRow ||
                (this.CanPerformSelectionOnCell(cell) && cell.ParentRow.IsSelectable());
        }

        /// <summary>
        /// Extends the drag selection to the current selection unit.
        /// </summary>
        internal void ExtendSelectionToCurrentUnit()
        {
            if (!this.GetCanPerformSelectionOnCurrentUnit())
            {
                return;
            }

            this.SelectionDispatcher.HandleSelectionForCellInput(this.CurrentCell, Telerik.Windows.Data.Selection.SelectionModificationOptions.ExtendOnly);
        }
        #endregion


        /// <summary>
        /// Occurs when a cell is being prepared for edit.
        /// </summary>
        public event EventHandler<GridViewPreparingCellForEditEventArgs> PreparingCellForEdit
        {
            // The add accessor retries Delegate.Combine until Interlocked.CompareExchange finds
            // the field unchanged, so a subscription made at the same moment on another thread is
            // never lost.
            add
            {
                EventHandler<GridViewPreparingCellForEditEventArgs> handler;
                EventHandler<GridViewPreparingCellForEditEventArgs> newHandler;
                do
                {
                    handler = this.je;
                    newHandler = (EventHandler<GridViewPreparingCellForEditEventArgs>)Delegate.Combine(handler, value);
                }
                while (handler != Interlocked.CompareExchange<EventHandler<GridViewPreparingCellForEditEventArgs>>(ref this.je, newHandler, handler));
            }

            // The remove accessor uses the same compare-and-swap loop; removing a handler that was
            // never added leaves the delegate unchanged.
            remove
            {
                EventHandler<GridViewPreparingCellForEditEventArgs> handler;
                EventHandler<GridViewPreparingCellForEditEventArgs> newHandler;
                do
                {
                    handler = this.je;
                    newHandler = (EventHandler<GridViewPreparingCellForEditEventArgs>)Delegate.Remove(handler, value);
                }
                while (handler != Interlocked.CompareExchange<EventHandler<GridViewPreparingCellForEditEventArgs>>(ref this.je, newHandler, handler));
            }
        }

        /// <summary>
        /// Occurs when a cell has been prepared for edit.
        /// </summary>
        public event EventHandler<GridViewPreparingCellForEditEventArgs> PreparedCellForEdit
        {
            // The same lock-free add pattern as PreparingCellForEdit, applied to the field behind
            // PreparedCellForEdit.
            add
            {
                EventHandler<GridViewPreparingCellForEditEventArgs> handler;
                EventHandler<GridViewPreparingCellForEditEventArgs> newHandler;
                do
                {
                    handler = this.jf;
                    newHandler = (EventHandler<GridViewPreparingCellForEditEventArgs>)Delegate.Combine(handler, value);
                }
                while (handler != Interlocked.CompareExchange<EventHandler<GridViewPreparingCellForEditEventArgs>>(ref this.jf, newHandler, handler));
            }

            remove
            {
                EventHandler<GridViewPreparingCellForEditEventArgs> handler;
                EventHandler<GridViewPreparingCellForEditEventArgs> newHandler;
                do
                {
                    handler = this.jf;
                    newHandler = (EventHandler<GridViewPreparingCellForEditEventArgs>)Delegate.Remove(handler, value);
                }
                while (handler != Interlocked.CompareExchange<EventHandler<GridViewPreparingCellForEditEventArgs>>(ref this.jf, newHandler, handler));
            }
        }

        /// <summary>
        /// Sets each bound column's SortingState from the descriptors in SortDescriptors, and skips
        /// columns with custom sorting, which manage their own state.
        /// </summary>
        private void UpdateDataColumnSortStatesOnRefresh()
        {
            var sortableColumns = this.Columns.OfType<GridViewBoundColumnBase>().Where(c => !c.IsCustomSortingEnabled);

            foreach (GridViewBoundColumnBase column in sortableColumns)
            {
                // A ColumnSortDescriptor that targets this column wins over a plain SortDescriptor
                // on the same data member, because it is concatenated first and FirstOrDefault
                // takes the first match.
                ISortDescriptor descriptor = (from sd in this.SortDescriptors.OfType<ColumnSortDescriptor>().Where(sd => sd.Column == column).Cast<ISortDescriptor>()
                                              .Concat(this.SortDescriptors.OfType<SortDescriptor>().Where(sd => sd.Member == column.GetDataMemberName()).Cast<ISortDescriptor>())
                                              select sd).FirstOrDefault();

                if (descriptor != null)
                {
                    column.SortingState = descriptor.SortDirection == ListSortDirection.Ascending ? SortingState.Ascending : SortingState.Descending;
                }
                else
                {
                    // A column with no matching descriptor is reset, so stale arrows do not
                    // survive a refresh.
                    column.SortingState = SortingState.None;
                }
            }
            this.UpdateColumnSortIndexes();
        }

        /// <summary>
        /// Clears the sort state of every column except the one being sorted, which keeps the
        /// single-column case showing one arrow.
        /// </summary>
        private void UpdateColumnSortStatesOnRefresh(GridViewSortingEventArgs sortingArgs)
        {
            IEnumerable<GridViewColumn> sortedColumns = this.Columns.OfType<GridViewColumn>().Where(c => c != sortingArgs.Column);

            foreach (var item in sortedColumns)
            {
                item.SortingState = SortingState.None;
            }
            this.UpdateColumnSortIndexes();
        }

        /// <summary>
        /// Order matters here: other columns are reset first, then the target column gets its new
        /// state, so the reset pass cannot overwrite the new state.
        /// </summary>
        private void UpdateColumnSortStatesOnSort(GridViewSortingEventArgs sortingArgs)
        {
            // A multi-column sort keeps the other columns' states; only a single-column sort that
            // was not cancelled clears them.
            if (!sortingArgs.Cancel && !sortingArgs.IsMultipleColumnSorting)
            {
                this.UpdateColumnSortStatesOnRefresh(sortingArgs);
                this.UpdateDataColumnSortStatesOnRefresh();
            }
            
            // Even a cancelled sort applies NewSortingState when a handler set a custom state
            // explicitly.
            if (!sortingArgs.Cancel || sortingArgs.IsCustomNewSortingStateSet)
            {
                sortingArgs.Column.SortingState = sortingArgs.NewSortingState;
            }

            this.UpdateColumnSortIndexes();
        }

        /// <summary>
        /// SortingIndex is the zero-based position of a column's ColumnSortDescriptor in
        /// SortDescriptors, shown only when more than one such descriptor exists. For example, with
        /// descriptors for B then A, B gets 0, A gets 1, and every other column gets -1.
        /// </summary>
        private void UpdateColumnSortIndexes()
        {
            List<ColumnSortDescriptor> sortDescriptorList = this.SortDescriptors.OfType<ColumnSortDescriptor>().ToList();

            // A single sorted column gets no index, since the position would carry no information.
            if (sortDescriptorList.Count() > 1 && this.ShowColumnSortIndexes)
            {
                foreach (var column in this.Columns)
                {
                    // SingleOrDefault throws if two descriptors point to the same column, so the
                    // code assumes at most one descriptor per column.
                    var descriptor = sortDescriptorList.SingleOrDefault(c => c.Column == column);
                    if (descriptor != null)
                    {
                        column.SortingIndex = sortDescriptorList.IndexOf(descriptor);
                    }
                    else
                    {
                        column.SortingIndex = -1;
                    }
                }
            }
            else
            {
                foreach (var column in this.Columns)
                {
                    column.SortingIndex = -1;
                }
            }
        }

        #region Cell edit and selection management
        /// <summary>
        /// Gets or sets a value indicating whether to show column sort indexes in the GridViewDataControl.
        /// </summary>   
        public bool ShowColumnSortIndexes
        {
            get
            {
                return this.showColumnSortIndexes;
            }
            // Indexes are recalculated only when the value actually changes.
            set
            {
                if (this.showColumnSortIndexes != value)
                {
                    this.showColumnSortIndexes = value;
                    this.UpdateColumnSortIndexes();
                }
            }
        }

        /// <summary>
        /// Gets the row that is in edit mode.
        /// </summary>
        public GridViewRow RowInEditMode
        {
            get
            {
                return this.rowInEditMode;
            }

            // Assigning a row also puts its item into edit through Items.EditItem, unless a new
            // item is being added, which is already in its own add transaction. Assigning null
            // does not end any edit.
            internal set
            {
                this.rowInEditMode = value;

                if (this.rowInEditMode != null)
                {
                    var item = this.rowInEditMode.Item;
                    if (!this.Items.IsAddingNew)
                    {
                        this.Items.EditItem(item);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when focus may move on. It returns false when the cell refuses to commit,
        /// or when validation fails and focus is sent back to the cell. A null cell or a grid not
        /// in edit mode counts as success.
        /// </summary>
        internal bool CommitCellEdit(GridViewCell currentCell, bool isLeavingRow)
        {
            bool canContinueEdit = true;
            if (currentCell == null)
            {
                return true;
            }

            if (!currentCell.CanCommitEdit())
            {
                return false;
            }

            if (!CalculateIsInEditMode(currentCell))
            {
                return true;
            }
            // Validation runs only once per edit; ValidationPassed skips it when it already
            // succeeded.
            if (!currentCell.ValidationPassed && currentCell.IsInEditMode)
            {
                canContinueEdit = PerformCellValidation(currentCell);
            }

            if (canContinueEdit)
            {
                // Resets the flag so the next edit of this cell validates again.
                currentCell.ValidationPassed = false;
                if (currentCell.IsInEditMode)
                {
                    PerformCellEditEnded(currentCell);
                }

                // This repeats the outer check, so the row is ended only on leaving the row and
                // only after a successful cell commit.
                if (canContinueEdit)
                {
                    if (isLeavingRow)
                    {
                        canContinueEdit = canContinueEdit && this.PerformRowEditEnded(currentCell);
                    }
                }

                // Clears the cached editor controls now that the edit is committed.
                this.FocusableControls = null;
            }
            else
            {
                ReturnFocusToInvalidCell(currentCell);

                // Marks the editor invalid only when the cell has no data errors of its own;
                // otherwise those errors already drive the error display.
                if (!currentCell.HasErrors())
                {
                    currentCell.EditorPresenter.IsContentValid = false;
                }
            }

            return canContinueEdit;
        }

        /// <summary>
        /// The owning grid's edit state takes precedence over the cell's own flag. The cell flag is
        /// used only when the cell has no parent grid.
        /// </summary>
        private static bool CalculateIsInEditMode(GridViewCell currentCell)
        {
            GridViewDataControl parentDataControl = currentCell.ParentDataControl;
            if (parentDataControl != null)
            {
                return parentDataControl.IsInEditMode;
            }
            return currentCell.IsInEditMode;
        }

        /// <summary>
        /// An invalid cell does not raise CellEditEnded. Instead its row is flagged as having
        /// invalid cells and focus returns to the cell.
        /// </summary>
        private static bool PerformCellEditEnded(GridViewCell currentCell)
        {
            bool isValid = currentCell.IsValid;
            if (isValid)
            {
                currentCell.RaiseCellEditEndedEvent(GridViewEditAction.Commit);
                currentCell.CellValueIsChanged = false;
            }
            else
            {
                SetIsContentValidToRow(currentCell.ParentRow as GridViewRow, false);
                ReturnFocusToInvalidCell(currentCell);
            }

            return isValid;
        }

        /// <summary>
        /// Validates the row and commits it when valid. When the commit fails and InEditMode
        /// validation is on, it re-enters edit on an editable cell so the user can correct the
        /// data.
        /// </summary>
        private bool PerformRowEditEnded(GridViewCell currentCell)
        {
            bool canContinueEdit = true;
            GridViewRow row = currentCell.ParentRow as GridViewRow;
            if (row != null)
            {
                // This must run before reading row.IsValid, which this validation updates.
                bool rowValidationPassed = this.PerformRowValidation(row);

                canContinueEdit = row.IsValid;
                if (canContinueEdit)
                {
                    row.SetOutOfEditMode();
                    canContinueEdit = CommitCurrentEdit(row);
                }

                if (!canContinueEdit)
                {
                    if (ValidatesOnDataErrors.IsGridViewValidationModeSet(GridViewValidationMode.InEditMode))
                    {
                        if (rowValidationPassed)
                        {
                            GridViewCell cellToBeginEdit = currentCell;
                            // If the current cell's column cannot edit this item, the first
                            // editable cell is chosen instead, falling back to the current cell.
                            if (!currentCell.Column.CanEdit(currentCell.DataContext) && row.Cells.Count > 0)
                            {
                                cellToBeginEdit = row.Cells.OfType<GridViewCell>().FirstOrDefault(c => c.Column.CanEdit(currentCell.DataContext)) ?? currentCell;
                            }

                            bool shouldBeginEdit = true;
                            // A target column that does not validate in edit mode cannot keep the
                            // row open, so the row is committed and leaving is allowed.
                            if (cellToBeginEdit.DataColumn != null && !cellToBeginEdit.DataColumn.GetEffectiveValidationMode().IsGridViewValidationModeSet(GridViewValidationMode.InEditMode))
                            {
                                shouldBeginEdit = false;

                                row.SetOutOfEditMode();
                                this.CommitCurrentEdit(row);


                                canContinueEdit = true;
                            }

                            if (shouldBeginEdit && !cellToBeginEdit.IsInEditMode)
                            {
                                cellToBeginEdit.SetFocus();
                                this.BeginEdit(cellToBeginEdit);
                            }
                        }
                    }
                    else
                    {
                        // Without InEditMode validation, the row is forced out of edit and
                        // committed, whatever the result.
                        row.SetOutOfEditMode();
                        this.CommitCurrentEdit(row);

                        canContinueEdit = true;
                    }
                }
            }

            return canContinueEdit;
        }

        internal static void SetIsContentValidToRow(GridViewRow parentRow, bool isValid)
        {
            if (parentRow != null)
            {
                parentRow.HasInvalidCells = !isValid;
            }
        }

        /// <summary>
        /// Focus is posted to the dispatcher so it is applied after the current focus change
        /// finishes; setting it synchronously would be overridden. Nothing is posted when the
        /// editor already has focus.
        /// </summary>
        internal static void ReturnFocusToInvalidCell(GridViewCell cell)
        {
            UIElement elementToFocus = cell.EditorPresenter.Content as UIElement;
            if (FocusManagerHelper.GetFocusedElement(cell) != elementToFocus)
            {
                cell.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (elementToFocus != default(UIElement))
                        {
                            elementToFocus.Focus();
                        }
                    }));
            }
        }

        internal bool IsTabNavigation { get; set; }

        internal static bool PerformCellValidation(GridViewCell cell)
        {
            if (!cell.IsInEditMode)
            {
                return true;
            }

            return ValidateCell(cell);
        }

        /// <summary>
        /// Runs CellValidating first, writes the editor value to the source only when the value is
        /// valid and changed or a CellEditTemplate is used, then merges data errors and raises
        /// CellValidated.
        /// </summary>
        private static bool ValidateCell(GridViewCell cell)
        {
            var validatingEventArgs = RaiseCellValidatingEvent(cell);
            bool contentIsValid = validatingEventArgs.IsValid;

            cell.EditorPresenter.IsContentValid = contentIsValid;
            cell.EditorPresenter.ErrorMessage = contentIsValid ? null : validatingEventArgs.ErrorMessage;
            cell.EditorPresenter.ChangeVisualState();

            cell.IsValid = contentIsValid;

            IList<string> errors = null;

            if (contentIsValid)
            {
                bool updateSource = false;

                // With a custom edit template the value is always pushed, because change detection
                // against OldValue does not apply there.
                if (cell.Column != null && cell.Column.CellEditTemplate != null)
                {
                    updateSource = true;
                }

                object newValue = GetNewValueFromCellEditor(cell);
                // The |= keeps the changed flag set across repeated validations within one edit.
                cell.CellValueIsChanged |= !object.Equals(cell.OldValue, newValue);
                if (!updateSource && cell.CellValueIsChanged)
                {
                    updateSource = true;
                }

                if (updateSource)
                {
                    errors = cell.UpdateSourceWithEditorValue();
                }
            }
            else
            {
                // A value rejected by CellValidating is never written to the source, and
                // CellValidated is not raised.
                return contentIsValid;
            }

            var validationResult = new GridViewCellValidationResult();

            if ((cell.DataColumn != null) && cell.DataColumn.GetEffectiveValidationMode().IsGridViewValidationModeSet(GridViewValidationMode.InEditMode))
            {
                // Data errors are read from the cell only when UpdateSourceWithEditorValue
                // returned none.
                if (errors == null)
                {
                    errors = new List<string>();
                    foreach (var item in cell.GetDataErrors())
                    {
                        errors.Add(item.ToString());
                    }
                }

                if ((errors != null) && errors.Count > 0)
                {
                    var messages = errors.Select(r => r).ToArray();
                    // Multiple errors are shown as one message, one per line; for example, two
                    // errors produce "a" and "b" on two lines.
                    var message = string.Join(Environment.NewLine, messages);
                    validationResult.ErrorMessage = message;
                    validationResult.PropertyName = cell.DataColumn.GetDataMemberName();

                    if (!cell.HasErrors())
                    {
                        cell.EditorPresenter.ErrorMessage = message;
                    }
                    contentIsValid = false;
                }
            }

            var validatedEventArgs = new GridViewCellValidatedEventArgs(CellValidatedEvent, validationResult, cell, cell.EditorPresenter.Content);
            if (cell.ParentDataControl != null)
            {
                cell.ParentDataControl.RaiseEvent(validatedEventArgs);
            }
            // A handler that marks CellValidated as handled takes over the tooltip and row error
            // state.
            if (!validatedEventArgs.Handled)
            {
                UpdateCellAndRowValidationStates(contentIsValid, cell, validationResult);
            }

            return contentIsValid;
        }

        private static void UpdateCellAndRowValidationStates(bool contentIsValid, GridViewCell cell, GridViewCellValidationResult validationResult)
        {
            if (contentIsValid)
            {
                cell.RestoreOriginalToolTip();
                cell.Errors = null;

                if (cell.ParentDataControl != null && cell.ParentDataControl.ValidatesOnDataErrors.IsGridViewValidationModeSet(GridViewValidationMode.InEditMode))
                {
                    GridViewRow row = cell.ParentRow as GridViewRow;
                    if (row != null)
                    {
                        // The row flag is recomputed from every cell, so a row stays invalid while
                        // any other cell is still invalid.
                        row.HasInvalidCells = row.Cells.OfType<GridViewCell>().Any(c => !c.IsValid);
                    }
                }
            }
            else
            {
                ToolTipService.SetToolTip(cell, validationResult.ErrorMessage);
            }
        }

        private static GridViewCellValidatingEventArgs RaiseCellValidatingEvent(GridViewCell cell)
        {
            var newValue = GetNewValueFromCellEditor(cell);

            var validatingArgs = new GridViewCellValidatingEventArgs(cell, cell.ParentRow, CellValidatingEvent, cell.Value, newValue);
            validatingArgs.EditingElement = cell.GetEditingElement();

            if (cell.ParentDataControl != null)
            {
                cell.ParentDataControl.RaiseEvent(validatingArgs);
            }

            // Focus is kept on a cell that a handler rejected.
            if (!validatingArgs.IsValid)
            {
                cell.SetFocus();
            }

            return validatingArgs;
        }

        /// <summary>
        /// Returns null outside edit mode. Otherwise it prefers the typed conversion and falls back
        /// to the raw editor value.
        /// </summary>
        private static object GetNewValueFromCellEditor(GridViewCell cell)
        {
            object newValue = null;
            if (cell.IsInEditMode)
            {
                if (!cell.TryConvertValueFromEditor(out newValue))
                {
                    newValue = cell.GetNewValueFromEditor();
                }
            }

            return newValue;
        }

        /// <summary>
        /// Gets a value indicating whether the passed cell belongs to a row other than the current cell's row.
        /// </summary>
        private bool LeavingRow(GridViewCellBase cell)
        {
            // With no current cell, any click counts as leaving the row, which forces a row
            // commit.
            if (cell == null || this.CurrentCell == null)
            {
                return true;
            }

            if (!GridViewRow.AreRowsTheSame(cell.ParentRow, this.CurrentCell.ParentRow))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The edit-start rules are checked in order: a CellClick trigger, then a click in the row
        /// already in edit, then a click on the current cell with the CurrentCellClick trigger.
        /// Otherwise the click only moves currency, and only when not editing.
        /// </summary>
        internal void OnCellMouseDown(GridViewCell cell, MouseButtonEventArgs args)
        {
            this.ContainsFocus = true;

            GridViewEditTriggers effectiveTriggers = cell.GetEffectiveEditTriggers();
            if (effectiveTriggers.IsGridViewEditTriggerSet(GridViewEditTriggers.CellClick))
            {
                this.BeginEdit(cell, args);
                SetArgsAsHandled(args);
                return;
            }

            if (this.CurrentCell != null && !this.LeavingRow(cell) && this.IsInEditMode)
            {
                this.BeginEdit(cell, args);
                SetArgsAsHandled(args);
                return;
            }

            bool shouldBeginEdit = cell.IsCurrent && effectiveTriggers.IsGridViewEditTriggerSet(GridViewEditTriggers.CurrentCellClick);
            if (shouldBeginEdit)
            {
                this.BeginEdit(cell, args);
                SetArgsAsHandled(args);
                return;
            }

            if (!this.IsInEditMode)
            {
                cell.IsCurrent = true;
            }
        }

        /// <summary>
        /// The same rules as OnCellMouseDown for touch input, which has no event args to mark
        /// handled.
        /// </summary>
        internal void OnTapDown(GridViewCell cell, Point position, int tapCount)
        {
            this.ContainsFocus = true;

            GridViewEditTriggers effectiveTriggers = cell.GetEffectiveEditTriggers();
            if (effectiveTriggers.IsGridViewEditTriggerSet(GridViewEditTriggers.CellClick))
            {
                this.BeginEdit(cell);
                return;
            }

            if (this.CurrentCell != null && !this.LeavingRow(cell) && this.IsInEditMode)
            {
                this.BeginEdit(cell);
                return;
            }

            bool shouldBeginEdit = cell.IsCurrent && effectiveTriggers.IsGridViewEditTriggerSet(GridViewEditTriggers.CurrentCellClick);
            if (shouldBeginEdit)
            {
                this.BeginEdit(cell);
                return;
            }

            if (!this.IsInEditMode)
            {
                cell.IsCurrent = true;
            }
        }

        private static void SetArgsAsHandled(MouseButtonEventArgs args)
        {
            if (args != null)
            {
                args.Handled = true;
            }
        }

        /// <summary>
        /// The current cell must commit before another cell becomes current, and the row is
        /// committed too when the target is in a different row. The result is cached in
        /// contentIsValid.
        /// </summary>
        internal bool CanCellBecomeCurrent(GridViewCell cell)
        {
            this.contentIsValid = this.CommitCellEdit(this.CurrentCell, this.LeavingRow(cell));
            return this.contentIsValid;
        }

        internal void OnCellEditModeChanged(GridViewCell cell, bool newIsInEditMode)
        {
            if (newIsInEditMode)
            {
                this.CurrentCellInfo = new GridViewCellInfo(cell);
                if (cell.DataColumn != null && cell.DataColumn.ItemPropertyInfo != null)
                {
                    // OldValue is read straight from the item property when possible, giving the
                    // baseline that ValidateCell compares against.
                    cell.OldValue = cell.DataColumn.ItemPropertyInfo.GetValue(cell.DataContext);
                }
                else
                {
                    cell.OldValue = cell.Value;
                }

                ((GridViewRow)cell.ParentRow).IsInEditMode = true;
            }

            cell.ChangeVisualState(false);
            cell.ToggleEditor();
        }

        internal bool ContainsFocus
        {
            get
            {
                return this.containsFocus;
            }
            set
            {
                if (this.containsFocus != value)
                {
                    this.containsFocus = value;
                    this.ChangeVisualStatesOffAllSelectedRows();
                }
            }
        }

        private void ChangeVisualStatesOffAllSelectedRows()
        {
            foreach (var row in this.ChildrenOfType<GridViewRow>().Where(r => r.IsSelected))
            {
                row.ChangeVisualState(false);
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            this.HandleLostFocus();

            base.OnLostFocus(e);
        }

        internal void HandleLostFocus()
        {
            this.HandleLostFocus(null);
        }

        /// <summary>
        /// Ends the pending edit only when the newly focused element is outside this grid. Parent
        /// grids then check the same element, so nested grids each decide for themselves.
        /// </summary>
        internal void HandleLostFocus(DependencyObject focusedDependencyObject)
        {
            if (this.ContainsFocus)
            {
                bool handleLostFocus = true;
                if (focusedDependencyObject == null)
                {
                    // do not use FocusManager.GetFocusedElement(), because it is more robust and it is used by
                    // many GridView functions that eventually leads to VisualTreeHelper.GetParent exceptions.
                    focusedDependencyObject = FocusManagerHelper.GetFocusedElement(this) as DependencyObject;
                }

                DependencyObject parent;

                // The walk follows the visual parent and falls back to the logical Parent, so
                // popups and detached elements are still traced back to the grid.
                for (var dependencyObject = focusedDependencyObject; dependencyObject != null; dependencyObject = parent)
                {
                    if (dependencyObject == this)
                    {
                        handleLostFocus = false;
                        break;
                    }

                    parent = null;
                    try
                    {
                        parent = VisualTreeHelper.GetParent(dependencyObject);
                    }
                    catch (InvalidOperationException)
                    {
                        // There was a focused element, but it is not in the visual tree. I.e. It was removed from the tree.
                    }

                    if (parent == null)
                    {
                        var fe = dependencyObject as FrameworkElement;
                        if (fe != null)
                        {
                            parent = fe.Parent;
                        }
                    }
                }

                if (handleLostFocus)
                {
                    this.PerformLostFocus();
                }

                var parents = this.GetParents().OfType<GridViewDataControl>().ToList();

                foreach (GridViewDataControl gridViewDataControl in parents)
                {
                    gridViewDataControl.HandleLostFocus(focusedDependencyObject);
                }
            }
        }

        private void PerformLostFocus()
        {
            if (this.HasPendingEdit && this.CurrentCell != null)
            {
                this.CurrentCell.HandlePendingEditOnLostFocus();
            }

            this.ContainsFocus = false;
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            if (!this.ContainsFocus)
            {
                this.ContainsFocus = true;
                
                // On first focus with no current cell, the first row's first enabled cell becomes
                // current. This is skipped while grouping, where row 0 may not be a data row.
                if (this.CurrentCell == null && !this.IsGrouping)
                {
                    this.MakeFirstCellCurrent();
                    if (!GridViewCell.FocusIsInElement(this))
                    {
                        this.Focus();
                    }
                }
            }

            base.OnGotFocus(e);
        }

        /// <summary>
        /// Ends the current edit according to the lost focus action.
        /// </summary>
        internal void PerformLostFocusAction()
        {
            this.ContainsFocus = false;
            this.EndEditAccordingToLostFocusAction();
        }

        private void EndEditAccordingToLostFocusAction()
        {
            switch (this.ActionOnLostFocus)
            {
                case ActionOnLostFocus.None:
                    break;
                case ActionOnLostFocus.CommitEdit:
                    this.CommitEdit();
                    break;
                case ActionOnLostFocus.CancelEdit:
                    this.CancelEdit(GridViewEditingUnit.Row);
                    break;
            }
        }

        private void MakeFirstCellCurrent()
        {
            if (this.Items.Count > 0)
            {
                GridViewRow row = this.GetRowFromIndex(0);
                if (row != null)
                {
                    row.MakeFirstEnabledCellCurrent();
                }
            }
        }

        /// <summary>
        /// Edit mode is set only if the cell actually became current; setting IsCurrent can be
        /// refused, for example when the previous cell fails validation.
        /// </summary>
        internal static void SwitchCellToEditMode(GridViewCell cell)
        {
            if (!cell.IsCurrent)
            {
                cell.IsCurrent = true;
            }

            if (cell.IsCurrent)
            {
                cell.IsInEditMode = true;
            }
        }

        internal static GridViewEditTriggers GetAllTriggers()
        {
            GridViewEditTriggers allTriggers =
                GridViewEditTriggers.None | GridViewEditTriggers.CellClick | GridViewEditTriggers.CurrentCellClick |
                GridViewEditTriggers.F2 | GridViewEditTriggers.TextInput;
            return allTriggers;
        }

        /// <summary>
        /// Prefers the current column when it can edit the current item; otherwise it returns the
        /// first visible editable column, or null.
        /// </summary>
        internal GridViewColumn GetFirstEditableColumn()
        {
            GridViewColumn firstEditableColumn = null;
            var currentColumn = this.CurrentColumn;
            var currentItem = (this.Items != null) ? this.Items.CurrentItem : this.CurrentItem;

            if (currentColumn != null && currentColumn.CanEdit(currentItem))
            {
                firstEditableColumn = currentColumn;
            }
            else
            {
                var columns = this.Columns.Cast<GridViewColumn>();
                if (columns.Count() > 0)
                {
                    firstEditableColumn = columns.Cast<GridViewColumn>().FirstOrDefault(c => c.CanEdit(currentItem) && c.IsVisible);
                }
            }
            
            return firstEditableColumn;
        }
        #endregion

        internal void RaisePreparedCellForEdit(GridViewPreparingCellForEditEventArgs preparingCellForEditEventArgs)
        {
            if (this.jf != null)
            {
                this.jf(this, preparingCellForEditEventArgs);
            }
        }

        /// <summary>
        /// The args are returned so the caller can see what handlers changed on them.
        /// </summary>
        internal GridViewPreparingCellForEditEventArgs RaisePreparingCellForEdit(FrameworkElement editingElement)
        {
            var e = new GridViewPreparingCellForEditEventArgs(this.CurrentColumn, this.RowInEditMode, editingElement, this.editingEventArgs);
            if (this.je != null)
            {
                this.je(this, e);
            }

            return e;
        }

        /// <summary>
        /// Begins cell editing.
        /// </summary>
        /// <returns>true if the switch to edit mode is successful.</returns>
        public bool BeginEdit()
        {
            var triggers = GridViewDataControl.GetAllTriggers();
            return this.BeginEdit(triggers);
        }

        /// <summary>
        /// Begins cell editing.
        /// </summary>
        /// <param name="editEventArgs">The routed event args that should be routed to the editor.</param>
        /// <returns>true if the switch to edit mode is successful.</returns>
        public bool BeginEdit(RoutedEventArgs editEventArgs)
        {
            if (this.CurrentCell != null)
            {
                return this.BeginEdit(this.CurrentCell, editEventArgs);
            }
            return false;
        }


        private bool BeginEdit(GridViewEditTriggers editTrigger)
        {
            object item = null;
            if (this.CurrentCellInfo != null)
            {
                item = this.CurrentCellInfo.Item;
            }
            else if (base.CurrentItem != null)
            {
                item = base.CurrentItem;
            }
            else if (base.SelectedItem != null)
            {
                item = base.SelectedItem;
            }

            // An item is found even for the None trigger, but editing is never started for it.
            if (editTrigger != GridViewEditTriggers.None)
            {
                this.BeginEdit(item);
                return this.IsInEditMode;
            }

            return false;
        }

        private void BeginEdit(object item)
        {
            if (item == null)
            {
                return;
            }

            GridViewColumn columnToEdit = this.GetFirstEditableColumn();
            // When a current cell exists its own edit state decides; otherwise the grid-wide flag
            // does, so a grid already editing elsewhere does not start a second edit.
            bool isInEdit = this.CurrentCell != null ? this.CurrentCell.IsInEditMode : this.IsInEditMode;
            if (!isInEdit && columnToEdit != null)
            {
                GridViewNewRow gridViewNewRow = this.RowInEditMode as GridViewNewRow;
                // A new row already in edit mode is edited directly; it is not reached by
                // scrolling to an item.
                if (gridViewNewRow != null && gridViewNewRow.IsInEditMode)
                {
                    gridViewNewRow.BeginEditByColumn(columnToEdit);
                    return;
                }

                Action<FrameworkElement> doActionOnContainer = delegate(FrameworkElement f)
                    {
                        GridViewRow row = f as GridViewRow;
                        if (row != null)
                        {
                            row.BeginEditByColumn(columnToEdit);
                        }
                    };

                // The edit starts only once the item's container exists after scrolling, so the
                // returned IsInEditMode of the caller may still be false at that point.
                this.ScrollIntoViewAsync(item, columnToEdit, doActionOnContainer);
            }
        }

        internal RoutedEventArgs EditingEventArgs
        {
            get
            {
                return this.editingEventArgs;
            }

            set
            {
                if (!Object.Equals(this.editingEventArgs, value))
                {
                    this.editingEventArgs = value;
                }
            }
        }

        internal bool BeginEdit(GridViewCell gridViewCell)
        {
            return this.BeginEdit(gridViewCell, null);
        }

        internal bool BeginEdit(GridViewCell gridViewCell, RoutedEventArgs editEventArgs)
        {
            if ((gridViewCell == null || gridViewCell.IsInEditMode) ||
                !gridViewCell.IsEnabled)
            {
                return false;
            }

            GridViewDataControl parent = gridViewCell.ParentDataControl;

            // Setting the current cell first is what makes the AreCellsTheSame check below pass;
            // if the assignment is redirected or refused, no edit starts and the method returns
            // false.
            this.CurrentCellInfo = new GridViewCellInfo(gridViewCell);

            if (gridViewCell != null && GridViewCell.AreCellsTheSame(gridViewCell, this.CurrentCellInfo))
            {
                KeyEventArgs keyEventArgs = editEventArgs as KeyEventArgs;
                // F2 starts editing only when the cell's effective edit triggers include F2; other
                // keys and a null event argument are not filtered here.
                if (keyEventArgs != null && keyEventArgs.Key == Key.F2 &&
                    !gridViewCell.GetEffectiveEditTriggers().IsGridViewEditTriggerSet(GridViewEditTriggers.F2))
                {
                    return false;
                }

                if (gridViewCell.Column != null && gridViewCell.Column.CanEdit(gridViewCell.DataContext))
                {
                    GridViewBeginningEditRoutedEventArgs args = new GridViewBeginningEditRoutedEventArgs(gridViewCell, gridViewCell.ParentRow, GridViewDataControl.BeginningEditEvent);
                    if (parent != null)
                    {
                        parent.RaiseEvent(args);
                    }

                    if (args.Cancel)
                    {
                        return false;
                    }

                    if (parent != null)
                    {
                        // fill in the initial values of the data item
                        if (gridViewCell.ParentRow != null)
                        {
                            GridViewRow parentGridViewRow = gridViewCell.ParentRow as GridViewRow;
                            if (parentGridViewRow != null)
                            {
                                // The snapshot is taken only for the first cell edited in a row;
                                // later cells in the same row reuse it, so a cancel restores the
                                // values from before the whole row edit began. It is cleared to
                                // null only after RowEditEnded is raised.
                                if (this.currentlyEditedRowOldValues == null)
                                {
                                    // Keys are property names, or the binding path when the column
                                    // has no ItemPropertyInfo; only the first column bound to a
                                    // given name contributes, so two columns on the same member
                                    // share one entry.
                                    this.currentlyEditedRowOldValues = GenerateValuesDictionary(gridViewCell.ParentRow.DataContext, parent.Columns);
                                }
                            }
                        }
                    }

                    this.editingEventArgs = editEventArgs;
                    SwitchCellToEditMode(gridViewCell);
                    // A cell that was invalid before entering edit mode is marked as changed, so
                    // its value is revalidated even if the user leaves it untouched; then the
                    // invalid flag is cleared for the duration of the edit.
                    if (!gridViewCell.IsValid)
                    {
                        gridViewCell.CellValueIsChanged = true;
                    }

                    gridViewCell.IsValid = true;
                }
                else
                {
                    //handling GridViewDataColumn Read-only Property 
                    gridViewCell.IsCurrent = true;
                    gridViewCell.SetFocus();
                }

                this.SuggestCommandRequery();
            }

            // Cleared on every path, including the early returns of the nested checks, so the
            // focusable control list is rebuilt for the new state.
            this.FocusableControls = null;

            return gridViewCell != null ? gridViewCell.IsInEditMode : false;
        }

        internal static Dictionary<string, object> GenerateValuesDictionary(object dataContext, IEnumerable<GridViewColumn> columns)
        {
            Dictionary<string, object> oldValuesDictionary = new Dictionary<string, object>();

            foreach (GridViewColumn gridViewClolumn in columns)
            {
                GridViewBoundColumnBase boundColumn = gridViewClolumn as GridViewBoundColumnBase;
                if (boundColumn != null)
                {
                    if (boundColumn.ItemPropertyInfo != null)
                    {
                        if (!oldValuesDictionary.ContainsKey(boundColumn.ItemPropertyInfo.Name))
                        {
                            oldValuesDictionary.Add(boundColumn.ItemPropertyInfo.Name, boundColumn.ItemPropertyInfo.GetValue(dataContext));
                        }
                    }
                    else
                    {
                        object propertyValue = boundColumn.GetValueForItem(dataContext);

                        //This will handle the case of ICustomTypeDescriptor
                        if (boundColumn.DataMemberBinding != null)
                        {
                            PropertyPath propertyPath = boundColumn.DataMemberBinding.Path;
                            if (propertyPath != null && !oldValuesDictionary.ContainsKey(propertyPath.Path))
                            {
                                oldValuesDictionary.Add(propertyPath.Path, propertyValue);
                            }
                        }
                    }
                }
            }

            return oldValuesDictionary;
        }

        /// <summary>
        /// Forces the row of the specified index to commit and end it's editing. The row must be owned by this data control.
        /// </summary>
        /// <param name="gridViewRow">The grid view row.</param>
        /// <returns>True if successful, False otherwise.</returns>
        public virtual bool CommitRowEdit(GridViewRow gridViewRow)
        {
            if (gridViewRow == null)
            {
                return false;
            }

            // With a current cell, only that cell is committed, whatever row was passed in.
            if (this.CurrentCell != null)
            {
                return this.CommitCellEdit(this.CurrentCell, true);
            }

            // A row with no cells has nothing to commit and counts as success; a row with cells
            // but none in edit mode returns false.
            if (gridViewRow.Cells.Count == 0)
            {
                return true;
            }

            foreach (GridViewCell cell in gridViewRow.Cells)
            {
                if (cell.IsInEditMode)
                {
                    return this.CommitCellEdit(cell, true);
                }
            }

            return false;
        }

        private bool CommitCurrentEdit(GridViewRow gridViewRow)
        {
            GridViewDataControl parent = gridViewRow.GridViewDataControl;
            try
            {
                object item = gridViewRow.Item;
                GridViewEditOperationType editOperationType = GridViewEditOperationType.Edit;

                // Both pending operations are committed: CommitNew when adding, then CommitEdit
                // when an edit is also open. Adding wins the operation type, and a new row forces
                // Insert regardless.
                if (this.Items.IsAddingNew)
                {
                    this.Items.CommitNew();
                    editOperationType = GridViewEditOperationType.Insert;
                }

                if (this.Items.IsEditingItem)
                {
                    this.Items.CommitEdit();
                }

                if (gridViewRow is GridViewNewRow)
                {
                    editOperationType = GridViewEditOperationType.Insert;
                    GridViewDataControl.RefreshNewRowContent(gridViewRow);
                }

                // Raised only after the collection view commit succeeds; if a commit throws, no
                // RowEditEnded is raised and the old values are kept.
                GridViewDataControl.RaiseRowEditEndedEventAndUpdateGridState(gridViewRow, item, GridViewEditAction.Commit, editOperationType, parent);

                foreach (GridViewBoundColumnBase column in this.Columns.OfType<GridViewBoundColumnBase>())
                {
                    column.ClearOldItemReference();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (parent != null)
                {
                    DataErrorEventArgs args = new DataErrorEventArgs(GridViewDataControl.DataErrorEvent, ex, gridViewRow);
                    args = parent.RaiseDataErrorEvent(args);

                    // Handlers of DataError decide the outcome: setting KeepRowInEditMode makes
                    // the commit report failure so the row stays in edit.
                    return !args.KeepRowInEditMode;
                }

                return false;
            }
        }

        private static void RefreshNewRowContent(GridViewRow gridViewRow)
        {
            // make the resulting row show the values of the new one
            GridViewDataControl parentGrid = gridViewRow.GridViewDataControl;
            if (parentGrid != null)
            {
                GridViewRow resultingGridViewRow = parentGrid.ItemContainerGenerator.ContainerFromItem(gridViewRow.DataContext) as GridViewRow;
                if (resultingGridViewRow != null)
                {
                    resultingGridViewRow.ForceDataItemUpdate();
                }
            }
        }

        private bool PerformRowValidation(GridViewRow gridViewRow)
        {
            GridViewRowValidatingEventArgs rowValidatingArgs = this.RaiseRowValidatingEvent(gridViewRow);

            gridViewRow.IsRowValid = rowValidatingArgs.IsValid;
            gridViewRow.DataErrors = null;
            System.Windows.Controls.ToolTipService.SetToolTip(gridViewRow, null);
            gridViewRow.HasInvalidCells = false;

            // A row rejected by RowValidating returns true, not false; the rejection is signalled
            // through IsRowValid, and the invalid state is shown unless a handler marked the event
            // handled.
            if (!gridViewRow.IsRowValid)
            {
                if (!rowValidatingArgs.Handled)
                {
                    GridViewDataControl.SetInvalidStateToRow(gridViewRow, rowValidatingArgs.ValidationResults, GridViewValidationMode.InEditMode);
                }

                return true;
            }

            // The first cell that fails validation in edit mode is reopened for editing, which
            // keeps the user in the row.
            GridViewBoundColumnBase columnToEdit = gridViewRow.GetFirstInvalidColumn(GridViewValidationMode.InEditMode);
            if (columnToEdit != null)
            {
                this.CurrentCellInfo = new GridViewCellInfo(gridViewRow.DataContext, columnToEdit);
                this.BeginEdit();
                gridViewRow.HasInvalidCells = true;
                return true;
            }

            GridViewRowValidatedEventArgs rowValidatedArgs = new GridViewRowValidatedEventArgs(GridViewDataControl.RowValidatedEvent, gridViewRow);
            rowValidatedArgs.ValidationResults.AddRange(rowValidatingArgs.ValidationResults);

            // Object-level IDataErrorInfo errors are checked only when the row is still valid and
            // the grid validates data errors in edit mode.
            if (gridViewRow.IsValid && gridViewRow.GridViewDataControl != null &&
                gridViewRow.GridViewDataControl.ValidatesOnDataErrors.IsGridViewValidationModeSet(GridViewValidationMode.InEditMode))
            {
                List<GridViewCellValidationResult> results = GridViewDataControl.PerformDataAnnotationValidationForItem(gridViewRow.DataContext).ToList();

                if (results != null)
                {
                    gridViewRow.DataErrors = results.Select(vr => vr.ErrorMessage);
                    gridViewRow.IsRowValid = results.Count == 0;

                    rowValidatedArgs.ValidationResults.AddRange(results);
                }
            }

            if (gridViewRow.GridViewDataControl != null)
            {
                gridViewRow.GridViewDataControl.RaiseEvent(rowValidatedArgs);
            }

            // Returning false here, unlike the rejection above, is the only result that reports a
            // validation failure to the caller; handlers of RowValidated can suppress it by
            // setting Handled.
            if (rowValidatedArgs.ValidationResults != null && rowValidatedArgs.ValidationResults.Count > 0 && !rowValidatedArgs.Handled)
            {
                GridViewDataControl.SetInvalidStateToRow(gridViewRow, rowValidatedArgs.ValidationResults, GridViewValidationMode.InEditMode);
                return false;
            }

            // A single result with no message yields an empty tooltip text, which clears the row
            // tooltip and its user errors.
            SetInvalidRowToolTip(gridViewRow, new List<GridViewCellValidationResult>() { new GridViewCellValidationResult() });
            return true;
        }

        private static void SetInvalidStateToRow(GridViewRow gridViewRow, IList<GridViewCellValidationResult> validationResults, GridViewValidationMode validationMode)
        {
            GridViewDataControl.SetInvalidRowToolTip(gridViewRow, validationResults);
            GridViewDataControl.FocusInvalidCellByValidationResult(gridViewRow, validationResults, validationMode);
        }

        private static void FocusInvalidCellByValidationResult(GridViewRow gridViewRow, IEnumerable<GridViewCellValidationResult> validationResults, GridViewValidationMode validationMode)
        {
            GridViewCell errorCell;
            foreach (GridViewCellValidationResult vr in validationResults)
            {
                // Results are tried in order; only the first cell whose column validates in this
                // mode gets focus.
                errorCell = gridViewRow.GetCellFromPropertyName(vr.PropertyName);

                if (errorCell != null && errorCell.DataColumn != null && errorCell.DataColumn.GetEffectiveValidationMode().IsGridViewValidationModeSet(validationMode))
                {
                    GridViewDataControl.FocusInvalidCell(errorCell, gridViewRow);
                    return;
                }
            }

            if (gridViewRow.GridViewDataControl != null && gridViewRow.GridViewDataControl.ValidatesOnDataErrors.IsGridViewValidationModeSet(validationMode))
            {
                errorCell = null;

                // With no property match, the current column's cell is preferred when it is
                // editable, otherwise the first editable data cell.
                if (gridViewRow.GridViewDataControl != null && gridViewRow.GridViewDataControl.CurrentColumn != null &&
                    gridViewRow.GridViewDataControl.CurrentColumn.CanEdit(gridViewRow.DataContext))
                {
                    errorCell = gridViewRow.Cells
                        .OfType<GridViewCell>()
                        .Where(c => c.Column == gridViewRow.GridViewDataControl.CurrentColumn)
                        .FirstOrDefault();
                }

                if (errorCell == null)
                {
                    errorCell = gridViewRow.Cells
                        .OfType<GridViewCell>()
                        .Where(c => c.DataColumn != null && c.DataColumn.CanEdit(gridViewRow.DataContext))
                        .FirstOrDefault();
                }

                if (errorCell != null)
                {
                    GridViewDataControl.FocusInvalidCell(errorCell, gridViewRow);
                }
            }
        }

        private static void FocusInvalidCell(GridViewCell errorCell, GridViewRow gridViewRow)
        {
            if (errorCell != null && gridViewRow != null)
            {
                // Queued at Render priority so the cell is edited after the pending layout, not
                // during validation.
                gridViewRow.Dispatcher.BeginInvoke((Action)errorCell.BeginEdit, DispatcherPriority.Render);

                gridViewRow.HasInvalidCells = true;
            }
        }

        internal static IEnumerable<GridViewCellValidationResult> PerformDataAnnotationValidationForItem(object dataItem)
        {
            object value = dataItem;
            string portion = string.Empty;
            // The loop body runs once: it starts with the empty name, asks IDataErrorInfo for the
            // object-level error, and the trailing break ends it, so property-level errors are
            // never queried here.
            while (!string.IsNullOrEmpty(portion) || portion == string.Empty)
            {
                IDataErrorInfo dataError = value as IDataErrorInfo;

                if (dataError != null)
                {
                    string errorsForCell = dataError[portion];
                    if (!string.IsNullOrEmpty(errorsForCell))
                    {
                        yield return new GridViewCellValidationResult() { ErrorMessage = errorsForCell };
                    }
                }

                // Without this break the loop would never end, because portion stays empty and the
                // condition stays true.
                break;
            }

            yield break;
        }

        internal static IEnumerable<string> GetAllDataErrorsForItem(object dataItem)
        {
            List<string> errors = new List<string>();

            IEnumerable<GridViewCellValidationResult> dataErrorValidationResults = GridViewDataControl.PerformDataAnnotationValidationForItem(dataItem);
            if (dataErrorValidationResults != null)
            {
                errors.AddRange(dataErrorValidationResults.Select(vr => vr.ErrorMessage));
            }

            errors.AddRange(GridViewBoundColumnBase.GetDataErrorValidationErrors(dataItem, string.Empty));

            return errors;
        }

        private static void SetInvalidRowToolTip(GridViewRow gridViewRow, IEnumerable<GridViewCellValidationResult> validationResults)
        {
            string toolTipErrorMessage = string.Join(Environment.NewLine, validationResults.Select(r => r.ErrorMessage).ToArray());
            if (!string.IsNullOrEmpty(toolTipErrorMessage))
            {
                System.Windows.Controls.ToolTipService.SetToolTip(gridViewRow, toolTipErrorMessage);
                gridViewRow.UserErrors = validationResults.Select(r => r.ErrorMessage);
                foreach (GridViewCellValidationResult vr in validationResults)
                {
                    if (!string.IsNullOrEmpty(vr.PropertyName))
                    {
                        // Matching is by substring, so a property name like "Name" also matches a
                        // column bound to "FirstName"; the first such cell gets the error.
                        Func<GridViewBoundColumnBase, string, bool> dataMemberNameContains = (c, pn) => c.GetDataMemberName().Contains(pn);
                        GridViewCell errorCell = gridViewRow.Cells
                            .OfType<GridViewCell>().Where(c => c.DataColumn != null)
                            .Where(c => dataMemberNameContains(c.DataColumn, vr.PropertyName)).FirstOrDefault();

                        if (errorCell != null)
                        {
                            errorCell.IsValid = false;
                            List<string> currentCellErrors = errorCell.Errors != null ? errorCell.Errors.OfType<string>().ToList() : new List<string>();
                            currentCellErrors.Add(vr.ErrorMessage);
                            // Errors already on the cell are kept, and a repeated message is added
                            // only once.
                            errorCell.Errors = currentCellErrors.Distinct();
                        }
                    }
                }
            }
            else
            {
                System.Windows.Controls.ToolTipService.SetToolTip(gridViewRow, null);
                gridViewRow.UserErrors = null;
            }
        }

        private GridViewRowValidatingEventArgs RaiseRowValidatingEvent(GridViewRow gridViewRow)
        {
            // Despite its name, this flag is true when an edited cell failed validation; the
            // RowValidating event is then not raised and the row is reported invalid.
            bool isEditedCellValueValid = false;
            foreach (GridViewCell cell in gridViewRow.Cells)
            {
                if (cell.IsInEditMode && !cell.ValidationPassed)
                {
                    if (!PerformCellValidation(cell))
                    {
                        cell.EditorPresenter.IsContentValid = false;
                        isEditedCellValueValid = true;
                    }
                    else
                    {
                        cell.EditorPresenter.IsContentValid = true;
                    }
                }
            }

            GridViewEditOperationType editOperationType = GridViewEditOperationType.Edit;

            if (this.Items.IsAddingNew)
            {
                editOperationType = GridViewEditOperationType.Insert;
            }

            // Handlers receive the snapshot taken when the row edit began, which may be null if no
            // cell of a GridViewRow was edited.
            var args = new GridViewRowValidatingEventArgs(gridViewRow, this.currentlyEditedRowOldValues, GridViewDataControl.RowValidatingEvent);
            args.EditOperationType = editOperationType;

            if (isEditedCellValueValid)
            {
                args.IsValid = false;
            }
            else
            {
                gridViewRow.RaiseRowRelatedEditingEvent(args);
            }

            return args;
        }

        internal static void RaiseRowEditEndedEventAndUpdateGridState(GridViewRow gridViewRow, object newDataItem, GridViewEditAction editAction, GridViewEditOperationType editOperationType, GridViewDataControl parentGrid)
        {
            if (parentGrid == null)
            {
                return;
            }

            var args = new GridViewRowEditEndedEventArgs(gridViewRow, newDataItem, GridViewDataControl.RowEditEndedEvent, parentGrid.currentlyEditedRowOldValues);
            args.EditAction = editAction;
            args.EditOperationType = editOperationType;

            // Errors set by RowEditEnded handlers decide the row's validity after a commit; an
            // empty list clears earlier user errors.
            args.UserDefinedErrors = gridViewRow.UserErrors != null ? gridViewRow.UserErrors.OfType<string>().ToList() : new List<string>();

            parentGrid.RaiseEvent(args);

            // Cleared after the event so handlers still see the old values, and before the next
            // edit takes a fresh snapshot.
            parentGrid.currentlyEditedRowOldValues = null;
            parentGrid.CalculateAggregates();
            gridViewRow.RowEditFinalize();

            if (editAction == GridViewEditAction.Commit)
            {
                // This compares for equality, so a mode that combines InEditMode with other flags
                // still runs this after-commit check.
                if (parentGrid.ValidatesOnDataErrors != GridViewValidationMode.InEditMode)
                {
                    var errors = GetAllDataErrorsForItem(gridViewRow.DataContext);
                    if (errors.Count() > 0)
                    {
                        gridViewRow.DataErrors = errors;
                        gridViewRow.IsRowValid = false;
                    }
                }

                if (args.UserDefinedErrors.Count > 0)
                {
                    gridViewRow.UserErrors = args.UserDefinedErrors;
                    gridViewRow.IsRowValid = false;
                }
                else
                {
                    gridViewRow.UserErrors = null;
                }

                // Validity is restored only when no errors of any kind remain on the row.
                if (gridViewRow.Errors.Count() == 0)
                {
                    gridViewRow.IsRowValid = true;
                }
            }

            parentGrid.SuggestCommandRequery();

            // The current cell is rebuilt only for edits; after an insert it is left as the insert
            // made it.
            if (args.EditOperationType == GridViewEditOperationType.Edit)
            {
                GridViewDataControl.UpdateCurrentCellInfoDependingOnTheAction(parentGrid, args);
            }
        }

        private static void UpdateCurrentCellInfoDependingOnTheAction(GridViewDataControl parentGrid, GridViewRowEditEndedEventArgs e)
        {
            if (e.EditAction == GridViewEditAction.Commit)
            {
                parentGrid.PendingCommands.Clear();
                parentGrid.CurrentCellInfo = new GridViewCellInfo(e.EditedItem, parentGrid.CurrentColumn);
            }
            else
            {
                parentGrid.CurrentCellInfo = new GridViewCellInfo(parentGrid.CurrentItem, parentGrid.CurrentColumn);
            }
        }

        /// <summary>
        /// Forces the current row to exit the <see cref="RowInEditMode"/> state.
        /// </summary>        
        /// <returns>Returns True in case of success otherwise False.</returns>
        public bool CommitEdit()
        {
            if (this.RowInEditMode == null)
            {
                return true;
            }

            if (this.CurrentCell == null)
            {
                return this.CommitRowEdit(this.RowInEditMode);
            }

            return this.CommitCellEdit(this.CurrentCell, true);
        }

        internal void CancelCellEdit(GridViewCell cell)
        {
            if (cell != null)
            {
                this.FocusableControls = null;

                if (cell.IsInEditMode)
                {
                    // CellEditEnded is raised before the old value is written back, so handlers
                    // still see the edited value.
                    cell.RaiseCellEditEndedEvent(GridViewEditAction.Cancel);

                    // Only the cancelled cell's column is restored; other cells edited in the same
                    // row keep their values until the row edit is cancelled.
                    GridViewDataControl.ReturnOldValuesToRow(
                        new List<GridViewColumn>() { cell.DataColumn },
                        this.currentlyEditedRowOldValues,
                        cell.DataContext);

                    cell.UpdateCellValue();

                    cell.IsInEditMode = false;

                    if (cell.DataColumn != null &&
                        cell.DataColumn.GetEffectiveValidationMode().IsGridViewValidationModeSet(GridViewValidationMode.InViewMode))
                    {
                        cell.IsValid = cell.GetDataErrors().Count() > 0 ? false : true;
                    }
                    else
                    {
                        cell.IsValid = true;
                    }

                    if (cell.IsValid)
                    {
                        cell.RestoreOriginalToolTip();
                    }
                }
                else
                {
                    // Cancelling a cell that is not in edit mode escalates to cancelling its whole
                    // row.
                    this.CancelRowEdit(cell.ParentRow as GridViewRow);
                }
            }
        }

        /// <summary>
        /// Cancels the editing on the current row.
        /// </summary>
        public void CancelEdit()
        {
            this.CancelEdit(GridViewEditingUnit.Row);
        }

        internal void CancelEdit(GridViewEditingUnit editingUnit)
        {
            // The cell is cancelled first so its value is restored before the row-level restore
            // and RowEditEnded.
            this.CancelCellEdit(this.CurrentCell);
            if (editingUnit == GridViewEditingUnit.Row)
            {
                this.CancelRowEdit(this.RowInEditMode);
            }
        }

        internal void CancelRowEdit(GridViewRow gridViewRow)
        {
            if (gridViewRow != null && gridViewRow.GridViewDataControl != null && gridViewRow.GridViewDataControl.IsInEditMode)
            {
                this.PerformCancelRowEdit(gridViewRow);
            }    
        }

        private void PerformCancelRowEdit(GridViewRow gridViewRow)
        {
            GridViewDataControl.ReturnOldValuesToRow(gridViewRow.GridViewDataControl.Columns, this.currentlyEditedRowOldValues, gridViewRow.DataContext);

            gridViewRow.SetOutOfEditMode();

            if (gridViewRow.IsValid)
            {
                System.Windows.Controls.ToolTipService.SetToolTip(gridViewRow, null);
            }

            GridViewDataControl.CancelEditInternal(gridViewRow, gridViewRow.GridViewDataControl.Items, gridViewRow.GridViewDataControl);
        }

        private static void CancelEditInternal(GridViewRow gridViewRow, IEditableCollectionView editableCollectionView, GridViewDataControl parentGrid)
        {
            GridViewEditOperationType editOperationType = GridViewEditOperationType.Edit;
            // An edit is cancelled before a pending add; an InvalidOperationException from the
            // view's cancel is ignored so the add can still be cancelled and the end event still
            // raised.
            if (editableCollectionView.IsEditingItem)
            {
                try
                {
                    editableCollectionView.CancelEdit();
                }
                catch (InvalidOperationException)
                {
                }
            }

            if (editableCollectionView.IsAddingNew)
            {
                editableCollectionView.CancelNew();
                editOperationType = GridViewEditOperationType.Insert;
            }

            GridViewDataControl.RaiseRowEditEndedEventAndUpdateGridState(gridViewRow, null, GridViewEditAction.Cancel, editOperationType, parentGrid);
        }

        private static void ReturnOldValuesToRow(IList<GridViewColumn> columns, Dictionary<string, object> oldValues, object dataItem)
        {
            // With no snapshot nothing is restored, for example when no cell of the row entered
            // edit mode.
            if (oldValues == null)
            {
                return;
            }

            // Any failure while restoring stops the remaining columns silently; values already
            // restored stay restored.
            try
            {
                foreach (GridViewColumn gridViewColumn in columns)
                {
                    GridViewBoundColumnBase boundColumn = gridViewColumn as GridViewBoundColumnBase;
                    if (boundColumn != null)
                    {
                        if (boundColumn.ItemPropertyInfo != null)
                        {
                            string propertyName = boundColumn.ItemPropertyInfo.Name;
                            if (oldValues.ContainsKey(propertyName))
                            {
                                // Values are written back only when they differ, which avoids
                                // change notifications for untouched properties.
                                if (!object.Equals(boundColumn.ItemPropertyInfo.GetValue(dataItem), oldValues[propertyName]))
                                {
                                    boundColumn.ItemPropertyInfo.SetValue(dataItem, oldValues[propertyName]);
                                }
                            }
                        }
                        else
                        {
                            //Handling ICustomTypeDescriptor
                            GridViewDataControl.HanldeICustomTypeDescriptorOldValues(oldValues, dataItem, boundColumn);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static void HanldeICustomTypeDescriptorOldValues(Dictionary<string, object> oldValues, object dataItem, GridViewBoundColumnBase dataColumn)
        {
            if (dataColumn.DataMemberBinding != null)
            {
                ICustomTypeDescriptor custom = dataItem as ICustomTypeDescriptor;
                if (custom != null)
                {
                    string propertyName = dataColumn.DataMemberBinding.Path.Path;

                    if (propertyName != null && oldValues.ContainsKey(propertyName))
                    {
                        // The property is found by its binding path with a case-insensitive
                        // lookup; a nested path usually matches no descriptor and is skipped.
                        PropertyDescriptor pd = custom.GetProperties().Find(propertyName, true);
                        if (pd != null && !object.Equals(pd.GetValue(dataItem), oldValues[propertyName]))
                        {
                            pd.SetValue(dataItem, oldValues[propertyName]);
                        }
                    }
                }
            }
        }

        internal bool IsSourceCollectionFixedSize
        {
            get
            {
                // With no item collection the source is treated as fixed size.
                return this.Items == null || this.Items.IsSourceCollectionFixedSize();
            }
        }


        #region Editing

        internal object AddNew()
        {
            if (this.Items != null && this.Items.CanAddNew)
            {
                return this.Items.AddNew();
            }

            return null;
        }

        /// <summary>
        /// Returns false only when Items rejects the new item with InvalidOperationException. Any
        /// other exception is passed on to the caller.
        /// </summary>
        internal bool AddNew(object newItem)
        {
            try
            {
                this.Items.AddNew(newItem);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        internal bool HasPendingEdit
        {
            get
            {
                return this.CurrentCell != null &&
                       this.CurrentCell.ParentDataControl != null &&
                       this.CurrentCell.ParentDataControl.IsInEditMode;
            }
        }

        #endregion Editing

        #region IDataControl members

        bool IDataControl.CanUserSelect
        {
            get
            {
                return this.CanUserSelect;
            }
        }

        #endregion IDataControl members

        #region ChildTableDefinitionsConverter class

        internal class ChildTableDefinitionsConverter : IValueConverter
        {
            #region IValueConverter Members

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The value being bound is ignored, and the result is always the converter
                // parameter. The parameter has to be a boolean, or the cast throws.
                var isChildTableDefinitionEnabled = (bool)parameter;
                return isChildTableDefinitionEnabled;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion IValueConverter Members
        }

        #endregion ChildTableDefinitionsConverter class

        #region LayoutStrategyBase class

        private abstract class LayoutStrategyBase
        {
            private int bringIntoViewAttempts;

            public LayoutStrategyBase(GridViewDataControl owner)
            {
                this.Owner = owner;
            }

            protected GridViewDataControl Owner { get; private set; }

            protected IContainerGeneratorInternal ItemContainerGeneratorInternal
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.ItemContainerGeneratorInternal;
                }
            }

            protected IEnumerable<IGroup> Groups
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.Groups;
                }
            }

            protected bool EnableRowVirtualization
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.EnableRowVirtualization;
                }
            }

            protected Style GroupRowStyle
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.GroupRowStyle;
                }
            }

            protected StyleSelector GroupRowStyleSelector
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.GroupRowStyleSelector;
                }
            }

            protected ItemAttachedStorage ItemStorage
            {
                [DebuggerStepThrough]
                get { return this.Owner.ItemStorage; }
            }

            protected GridViewVirtualizingPanel VirtualizingPanel
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.VirtualizingPanel;
                }
            }

            protected bool IsGrouping
            {
                [DebuggerStepThrough]
                get { return this.Owner.IsGrouping; }
            }

            protected bool AutoExpandGroups
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.AutoExpandGroups;
                }
            }

            protected DataItemCollection Items
            {
                [DebuggerStepThrough]
                get
                {
                    return this.Owner.Items;
                }
            }

            public int BringIntoViewAttempts
            {
                get
                {
                    return this.bringIntoViewAttempts;
                }
                set
                {
                    if (this.bringIntoViewAttempts != value)
                    {
                        this.bringIntoViewAttempts = value;
                    }
                }
            }

            [DebuggerStepThrough]
            protected void RestoreItemValue(DependencyObject container, DependencyProperty property, object item)
            {
                this.Owner.RestoreItemValue(container, property, item);
            }

            public abstract void NotifyGroupsForModifiedItems(IEnumerable modifiedItems);

            public abstract void PrepareContainerForGroup(DependencyObject element, object item);
            public abstract void ClearContainerForGroup(DependencyObject element, object item);

            public abstract void ExpandGroup(IGroup group);

            public abstract void CollapseGroup(IGroup group);

            public abstract void ExpandAllGroups();

            public abstract void CollapseAllGroups();

            public abstract void StoreGroupExpandState(IGroup group, bool isExpanded);

            public abstract void OnShowGroupFootersChange();

            public abstract void UpdateScrollIndicator(bool isScrolling, int itemIndex);

            public abstract GridViewRow GetRowForItem(object item, bool forceGroupExpand);

            public abstract bool IsGroupExpanded(IGroup group);

            public abstract void NotifyChildGroupRows(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target);

            public abstract void ScrollRowIndexIntoView(int index, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback);

            public abstract void ScrollRowIntoView(object dataItem, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback);

            public abstract RadRowItem FindContainerForDataItem(object item);
        }

        #endregion LayoutStrategyBase class

        #region FlatLayoutStrategy class

        private class FlatLayoutStrategy : LayoutStrategyBase
        {
            public FlatLayoutStrategy(GridViewDataControl owner)
                : base(owner)
            {
            }

            public override void NotifyGroupsForModifiedItems(IEnumerable modifiedItems)
            {
                throw new NotImplementedException();
            }

            public override void PrepareContainerForGroup(DependencyObject element, object item)
            {
                throw new NotImplementedException();
            }

            public override void ClearContainerForGroup(DependencyObject element, object item)
            {
                throw new NotImplementedException();
            }

            private FlatContainerGenerator FlatContainerGenerator
            {
                get
                {
                    return this.ItemContainerGeneratorInternal as FlatContainerGenerator;
                }
            }

            private void ToggleGroupsExpandState(IEnumerable<IGroup> groups, bool expand)
            {
                foreach (var group in groups)
                {
                    bool? isExpandedNullable = GetGroupExpandStateFromItemStorage(group);

                    // A group with no stored state is always written, even if its default would
                    // already match. This way every group it touches ends up with an explicit
                    // entry, and the panel is told about each change.
                    if (!isExpandedNullable.HasValue || isExpandedNullable.Value != expand)
                    {
                        this.StoreGroupExpandState(group, expand);
                        this.VirtualizingPanel.OnGroupExpandStateChanged(group, expand);
                    }
                }
            }

            public override void ExpandGroup(IGroup group)
            {
                // Every ancestor is expanded along with the group itself. If a parent stayed
                // collapsed, the group's header would have no row in the flat list.
                this.ToggleGroupsExpandState(group.ParentsAndSelf(), true);

                var qcvgGroup = group as QueryableCollectionViewGroup;
                var rebuilResult = true;
                if (qcvgGroup != null && this.VirtualizingPanel.IndexStorage != null)
                {
                    // The flat list finds a header by comparing it with a fresh GroupRowItem built
                    // for the same group, so this IndexOf depends on GroupRowItem's equality
                    // rather than on object identity.
                    int groupToExpandIndex =
                        this.FlatContainerGenerator.Rows.IndexOf(new GroupRowItem(qcvgGroup, GroupRowType.GroupHeader));
                    if (groupToExpandIndex > -1)
                    {
                        // The row count is calculated after the expand state is stored, so it
                        // counts the rows the group now shows, including its header.
                        int rowCount = qcvgGroup.GetRowCount(this.IsGroupExpanded, this.Owner.ShowGroupFooters,
                            this.FlatContainerGenerator.Rows.GroupToRowCountCache);

                        // The header row already exists in the index storage, so only rowCount - 1
                        // new entries are inserted after it, each at the owner's RowHeight. If the
                        // header cannot be found, or this is not a QueryableCollectionViewGroup,
                        // the whole storage is rebuilt instead.
                        this.VirtualizingPanel.IndexStorage.InsertRange(groupToExpandIndex, this.Owner.RowHeight, rowCount - 1);

                        rebuilResult = false;
                    }
                }

                if (rebuilResult)
                {
                    this.VirtualizingPanel.InvalidateIndexStorage();
                }

                this.VirtualizingPanel.InvalidateMeasure();
            }

            public override void CollapseGroup(IGroup group)
            {
                // Only the group itself is collapsed. Its parents keep their state, and its
                // subgroups keep their stored state for the next time it is expanded.
                // The rows are counted before the collapse is stored, while the group still shows
                // them, so that the rowCount - 1 entries of the rows it hides are removed.
                var qcvgGroup = group as QueryableCollectionViewGroup;
                int rowCount = qcvgGroup != null ? qcvgGroup.GetRowCount(this.IsGroupExpanded, this.Owner.ShowGroupFooters,
                    this.FlatContainerGenerator.Rows.GroupToRowCountCache) : 0;

                this.ToggleGroupsExpandState(new[] { group }, false);

                var rebuilResult = true;
                if (qcvgGroup != null)
                {
                    int groupToExpandIndex =
                        this.FlatContainerGenerator.Rows.IndexOf(new GroupRowItem(qcvgGroup, GroupRowType.GroupHeader));
                    if (groupToExpandIndex > -1)
                    {
                        if (this.VirtualizingPanel.IndexStorage != null)
                        {
                            this.VirtualizingPanel.IndexStorage.RemoveRange(groupToExpandIndex, rowCount - 1);
                        }

                        rebuilResult = false;
                    }
                }

                if (rebuilResult)
                {
                    this.VirtualizingPanel.InvalidateIndexStorage();
                }

                this.VirtualizingPanel.InvalidateMeasure();
            }

            public override void ExpandAllGroups()
            {
                if (this.Groups != null)
                {
                    this.ToggleGroupsExpandState(this.Groups.SelectRecursive(g => g.Subgroups), true);

                    if (this.VirtualizingPanel != null)
                    {
                        this.VirtualizingPanel.InvalidateIndexStorage();
                        this.VirtualizingPanel.InvalidateMeasure();
                    }
                }
            }

            public override void CollapseAllGroups()
            {
                if (this.Groups != null)
                {
                    this.ToggleGroupsExpandState(this.Groups.SelectRecursive(g => g.Subgroups), false);

                    if (this.VirtualizingPanel != null)
                    {
                        this.VirtualizingPanel.InvalidateIndexStorage();
                        this.VirtualizingPanel.InvalidateMeasure();
                    }
                }
            }

            public override void StoreGroupExpandState(IGroup group, bool isExpanded)
            {
                // Expand state is keyed by the group's hash code. Two groups with equal hash codes
                // share one state, and a group whose hash code changes loses its stored state.
                int hashCode = group.GetHashCode();
                this.ItemStorage.SetValue(hashCode, GroupHeaderRow.IsExpandedProperty, isExpanded);
            }

            public override void OnShowGroupFootersChange()
            {
                this.Owner.RecreateItemContainerGenerator();
            }

            public override void UpdateScrollIndicator(bool isScrolling, int itemIndex)
            {
                this.Owner.IsScrolling = isScrolling;

                if (this.Owner.ScrollIndicator != null && this.Items != null)
                {
                    if (!this.Items.IsGrouped)
                    {
                        // here we get the index relative to the GridView and not to the Items collection since the index might be below 0 when there is top row in ltacy pining mode 
                        itemIndex++;
                        if (itemIndex >= 0 && itemIndex < this.Items.Count)
                        {
                            // A VirtualQueryableCollectionView is read by enumeration instead of
                            // the indexer. When it yields too few items, ElementAtOrDefault gives
                            // null, and that null is passed on to the indicator.
                            object item = this.Owner.ItemsSource is VirtualQueryableCollectionView ?
                                this.Items.OfType<object>().ElementAtOrDefault(itemIndex) :
                                this.Items[itemIndex];

                            this.Owner.ScrollIndicator.UpdateDataItem(item);
                        }
                    }
                    else
                    {
                        var rows = ((FlatContainerGenerator)this.ItemContainerGeneratorInternal).Rows;
                        // Indexes outside the flat row count are ignored. The single row at this
                        // index is either a group header or footer, which shows its group, or a
                        // data row, which shows its item.
                        if (itemIndex < 0 || itemIndex > rows.CalculateRowCount() - 1)
                        {
                            return;
                        }

                        var items = rows.GetRowItemsAtRange(itemIndex, itemIndex);
                        GroupRowItem groupRowItem;
                        foreach (var item in items)
                        {
                            groupRowItem = item as GroupRowItem;
                            if (groupRowItem != null)
                            {
                                this.Owner.ScrollIndicator.UpdateGroupItem(groupRowItem.Group);
                            }
                            else
                            {
                                this.Owner.ScrollIndicator.UpdateDataItem(item);
                            }
                        }
                    }
                }
            }

            private bool? GetGroupExpandStateFromItemStorage(IGroup group)
            {
                int hashCode = group.GetHashCode();
                object isExpandedObject;
                if (this.ItemStorage.TryGetValue(hashCode, GroupHeaderRow.IsExpandedProperty, out isExpandedObject))
                {
                    return (bool)isExpandedObject;
                }
                return null;
            }

            /// <summary>
            /// A group with no stored state follows AutoExpandGroups, so changing that setting
            /// affects only groups that have not yet been toggled.
            /// </summary>
            public override bool IsGroupExpanded(IGroup group)
            {
                bool? isExpanded = GetGroupExpandStateFromItemStorage(group);

                if (isExpanded.HasValue)
                {
                    return isExpanded.Value;
                }
                else
                {
                    return this.AutoExpandGroups;
                }
            }

            public override GridViewRow GetRowForItem(object item, bool forceGroupExpand)
            {
                if (item == null)
                {
                    return null;
                }

                IContainerGenerator dataContainersOwner = this.Owner.ItemContainerGenerator;

                if (dataContainersOwner != null)
                {
                    return dataContainersOwner.ContainerFromItem(item) as GridViewRow;
                }

                return null;
            }

            public override void NotifyChildGroupRows(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
            {
                if (this.VirtualizingPanel != null)
                {
                    foreach (GroupHeaderRow groupHeaderRow in this.VirtualizingPanel.Children.OfType<GroupHeaderRow>())
                    {
                        groupHeaderRow.NotifyPropertyChanged(d, propertyName, e, target);
                    }

                    foreach (GridViewGroupFooterRow footerRow in this.VirtualizingPanel.Children.OfType<GridViewGroupFooterRow>())
                    {
                        footerRow.NotifyPropertyChanged(d, propertyName, e, target);
                    }
                }
            }

            public override void ScrollRowIndexIntoView(int index, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
            {
                // This method retries itself through the dispatcher at Render priority until the
                // row is in view, with at most 100 attempts. The counter is shared by the strategy
                // instance, so overlapping scroll requests use up the same limit.
                if (!IsRowInViewport(index, this.VirtualizingPanel) && this.BringIntoViewAttempts < 100)
                {
                    this.BringIntoViewAttempts++;
                    this.VirtualizingPanel.BringIndexIntoView(index);

                    this.VirtualizingPanel.InvalidateArrange();

                    this.Owner.Dispatcher.BeginInvoke(
                        new Action(() => this.ScrollRowIndexIntoView(index, scrollFinishedCallback, scrollFailedCallback)), DispatcherPriority.Render);
                }
                else
                {
                    // When the row is in view, the finished callback gets the row's container.
                    // Otherwise the failed callback runs. Either one is queued at Render priority,
                    // so it always runs after the current layout pass.
                    Action callback = IsRowInViewport(index, this.VirtualizingPanel)
                        ? (scrollFinishedCallback == null ? null : () => scrollFinishedCallback((FrameworkElement)this.ItemContainerGeneratorInternal.ContainerFromIndex(index)))
                        : scrollFailedCallback == null ? null : () => scrollFailedCallback();

                    if (callback != null)
                    {
                        this.Owner.Dispatcher.BeginInvoke(callback, DispatcherPriority.Render);
                    }
                    // The counter is reset when the method stops, whether it succeeded or failed,
                    // so the next request gets the full 100 attempts again.
                    this.BringIntoViewAttempts = 0;
                }
            }

            private static bool IsRowInViewport(int index, GridViewVirtualizingPanel panel)
            {
                // An index past the end of the index storage, or a missing panel or storage,
                // counts as not in view. This makes ScrollRowIndexIntoView keep retrying until its
                // attempt limit is reached.
                if (panel == null || panel.IndexStorage == null || index >= panel.IndexStorage.Count)
                {
                    return false;
                }

                var rowTop = panel.IndexStorage.OffsetFromIndex(index);
                var rowHeight = panel.IndexStorage.ValueForIndex(index);
                // OffsetFromIndex is taken as the bottom edge of the row, so the row height is
                // subtracted to get its top. Example: offset 120 and height 20 give a top of 100.
                rowTop -= rowHeight;

                // A row at least as tall as the viewport can never fit inside it, so it counts as
                // in view only when the scroll offset sits exactly on its top edge. Without this
                // check the method would return false forever and scrolling would always run out
                // its attempts.
                if (rowHeight >= panel.ViewportHeight)
                {
                    return panel.VerticalOffset == rowTop;
                }

                var isInViewport = false;
                // The row is in view only when its top is at or below the offset and its bottom is
                // at or above it. Example: offset 100 and viewport 200 accept a top of 100 to 280
                // for a 20 high row.
                if (panel.VerticalOffset <= rowTop &&
                    panel.VerticalOffset + panel.ViewportHeight >= rowTop &&
                    panel.VerticalOffset + panel.ViewportHeight >= rowTop + rowHeight)
                {
                    isInViewport = true;
                }

                return isInViewport;
            }

            public override void ScrollRowIntoView(object dataItem, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
            {
                int index = -1;
                // When grouping is active, the item's innermost group and all its parents must be
                // expanded before the item has a row index. If the item belongs to no group, the
                // failed callback runs right away, with no dispatcher.
                if (this.Owner.GroupDescriptors != null && this.Owner.GroupDescriptors.Count > 0)
                {
                    QueryableCollectionViewGroup group = null;
                    if (this.Items != null && this.Items.CollectionView != null && this.Items.CollectionView.RootQCVGGroup != null)
                    {
                        group = ((QueryableCollectionViewGroup)this.Items.CollectionView.RootQCVGGroup).FindLastLevelGroupByItem(dataItem);
                    }

                    if (group == null)
                    {
                        if (scrollFailedCallback != null)
                        {
                            scrollFailedCallback();
                        }

                        return;
                    }

                    List<IGroup> groupsToExpand = null;
                    IEnumerable<IGroup> parentsAndSelf = group.ParentsAndSelf();
                    if (parentsAndSelf != null)
                    {
                        groupsToExpand = parentsAndSelf.ToList();
                    }

                    var expandIsNeeded = false;
                    foreach (var groupToExpand in groupsToExpand)
                    {
                        if (!this.IsGroupExpanded(groupToExpand))
                        {
                            expandIsNeeded = true;
                            break;
                        }
                    }

                    // After expanding, the whole lookup is rerun at Render priority, and that rerun
                    // reports the outcome. If no expand is needed, the index is searched within the
                    // chain of groups. When no index is found, the failed callback is queued rather
                    // than called directly.
                    if (expandIsNeeded)
                    {
                        this.ExpandGroup(group);

                        // This recursion must be done with a dispatcher since the row index might not yet be available.
                        this.Owner.Dispatcher.BeginInvoke(new Action(() => this.ScrollRowIntoView(dataItem, scrollFinishedCallback, scrollFailedCallback)), DispatcherPriority.Render);
                        return;
                    }
                    else
                    {
                        if (this.FlatContainerGenerator != null)
                        {
                            index = this.FlatContainerGenerator.Rows.GetRowIndexFromItem(dataItem, groupsToExpand);
                        }
                    }
                }
                else
                {
                    // Without group descriptors the row index is simply the item's position in
                    // Items.
                    index = this.Items.IndexOf(dataItem);
                }

                if (index > -1)
                {
                    this.ScrollRowIndexIntoView(index, scrollFinishedCallback, scrollFailedCallback);
                }
                else if (scrollFailedCallback != null)
                {
                    this.Owner.Dispatcher.BeginInvoke(scrollFailedCallback, DispatcherPriority.Render);
                }
            }

            public override RadRowItem FindContainerForDataItem(object item)
            {
                if (item == null)
                {
                    return null;
                }

                return this.ItemContainerGeneratorInternal.ContainerFromItem(item) as RadRowItem;
            }
        }

        #endregion FlatLayoutStrategy class

        #region NestedLayoutStrategy class

        private partial class NestedLayoutStrategy : LayoutStrategyBase
        {
            public NestedLayoutStrategy(GridViewDataControl owner)
                : base(owner)
            {
            }

            public override void NotifyGroupsForModifiedItems(IEnumerable modifiedItems)
            {
                // The generator is refreshed first. After that, each changed item's innermost
                // group row gets its group's Items again as its ItemsSource, so it shows the
                // current contents.
                this.ItemContainerGeneratorInternal.Refresh();

                foreach (var item in modifiedItems)
                {
                    IGroup group = this.Groups.FindGroupByItem(item);

                    if (group != null)
                    {
                        var groupAndParents = group.ParentsAndSelf();
                        var groupRow = this.GetGroupRows(groupAndParents).LastOrDefault() as GridViewGroupRow;

                        if (groupRow != null)
                        {
                            groupRow.ItemsSource = group.Items;
                        }
                    }
                }
            }

            public override void PrepareContainerForGroup(DependencyObject element, object item)
            {
                var groupRow = element as GridViewGroupRow;

                if (groupRow != null)
                {
                    GridViewVirtualizingPanel.SetIsVirtualizing(groupRow, this.EnableRowVirtualization);

                    groupRow.ParentDataControl = this.Owner;

                    // GroupRowStyle takes precedence over the selector, and the selector is
                    // consulted only when no style is set.
                    if (this.GroupRowStyle != null)
                    {
                        groupRow.Style = this.GroupRowStyle;
                    }
                    else if (this.GroupRowStyleSelector != null)
                    {
                        groupRow.Style = this.GroupRowStyleSelector.SelectStyle(groupRow.DataContext, groupRow);
                    }

                    groupRow.PrepareItemContainer();
                    // Group rows are recycled, so the stored expand state is restored each time a
                    // row is prepared. It is looked up by GroupUniqueKey, which must match the
                    // hash code StoreGroupExpandState uses, or the state is lost.
                    this.RestoreGroupPropeprties(groupRow);
                }
            }

            private void RestoreGroupPropeprties(GridViewGroupRow groupRow)
            {
                int hashCode = groupRow.GroupUniqueKey;
                this.RestoreItemValue(groupRow, GridViewGroupRow.IsExpandedProperty, hashCode);
            }

            public override void ClearContainerForGroup(DependencyObject element, object item)
            {
                var groupRow = element as GridViewGroupRow;
                var itemAsGroup = item as IGroup;
                if (groupRow != null && itemAsGroup != null)
                {
                    groupRow.ClearValue(DataControl.ItemsSourceProperty);
                }
            }

            public override void ExpandGroup(IGroup group)
            {
                if (group == null)
                {
                    throw new ArgumentNullException("group");
                }

                // The state is stored for the whole chain first. The rows can only be found from
                // the outside in, because each group row's own generator holds its child rows.
                IEnumerable<IGroup> groups = group.ParentsAndSelf();
                foreach (var g in groups)
                {
                    this.StoreGroupExpandState(g, true);
                }

                foreach (var groupRow in this.GetGroupRows(groups))
                {
                    groupRow.IsExpanded = true;
                }
            }

            public override void CollapseGroup(IGroup group)
            {
                if (group == null)
                {
                    throw new ArgumentNullException("group");
                }

                this.StoreGroupExpandState(group, false);

                // GetGroupRows walks from the outermost group inward, so its last result is the
                // row for this group, if that row has been created.
                IGroupRow groupRow = this.GetGroupRows(group.ParentsAndSelf()).LastOrDefault();
                if (groupRow != null)
                {
                    groupRow.IsExpanded = false;
                }
            }

            public override void ExpandAllGroups()
            {
                this.ToggleGroupsExpandStateRecursive(true);

                // Only expanding rebuilds the index storage. Collapsing leaves it as it is.
                if (this.VirtualizingPanel != null)
                {
                    this.VirtualizingPanel.InvalidateIndexStorage();
                }
            }

            public override void CollapseAllGroups()
            {
                this.ToggleGroupsExpandStateRecursive(false);
            }

            public override void StoreGroupExpandState(IGroup group, bool isExpanded)
            {
                int hashCode = group.GetHashCode();
                this.ItemStorage.SetValue(hashCode, GridViewGroupRow.IsExpandedProperty, isExpanded);
            }

            public override void OnShowGroupFootersChange()
            {
                this.Owner.OnPropertyChanged("ShowGroupFooters");
            }

            public override void UpdateScrollIndicator(bool isScrolling, int itemIndex)
            {
                this.Owner.IsScrolling = isScrolling;

                if (this.Owner.ScrollIndicator != null && this.Items != null)
                {
                    if (!this.Items.IsGrouped)
                    {
                        // here we get the index relative to the GridView and not to the Items collection since the index might be below 0 when there is top row in ltacy pining mode 
                        itemIndex++;
                        if (itemIndex >= 0 && itemIndex < this.Items.Count)
                        {
                            object item = this.Owner.ItemsSource is VirtualQueryableCollectionView ?
                                this.Items.OfType<object>().ElementAtOrDefault(itemIndex) :
                                this.Items[itemIndex];

                            this.Owner.ScrollIndicator.UpdateDataItem(item);
                        }
                    }
                    else
                    {
                        // In the nested layout, a grouped index refers to a top-level group, not
                        // to a flat row.
                        if (this.Items.Groups != null && (itemIndex >= 0 && itemIndex < this.Items.Groups.Count))
                        {
                            this.Owner.ScrollIndicator.UpdateGroupItem(this.Items.Groups[itemIndex] as IGroup);
                        }
                    }
                }
            }

            private void ToggleGroupsExpandStateRecursive(bool isExpanded)
            {
                foreach (IGroup group in this.Groups.SelectRecursive(g => g.Subgroups))
                {
                    this.StoreGroupExpandState(group, isExpanded);
                }

                foreach (GridViewGroupRow groupRow in GetGroupRowsRecursive(this.Groups, this.ItemContainerGeneratorInternal))
                {
                    groupRow.IsExpanded = isExpanded;
                }
            }

            /// <summary>
            /// Stops going deeper at the first group whose row is missing. The rows of later groups
            /// are not searched in the wrong generator, because the generator is not advanced past
            /// that point.
            /// </summary>
            private IEnumerable<IGroupRow> GetGroupRows(IEnumerable<IGroup> groups)
            {
                IContainerGenerator generator = this.ItemContainerGeneratorInternal;
                foreach (var group in groups)
                {
                    if (generator != null)
                    {
                        var groupRow = generator.ContainerFromItem(group) as GridViewGroupRow;
                        if (groupRow != null)
                        {
                            yield return groupRow;
                            generator = groupRow.ItemContainerGenerator;
                        }
                    }
                }
            }

            /// <summary>
            /// Returns only rows that have been created, going depth first through each row's own
            /// generator. Groups without a row are skipped along with all their subgroups.
            /// </summary>
            private static IEnumerable<GridViewGroupRow> GetGroupRowsRecursive(IEnumerable<IGroup> groups, IContainerGenerator generator)
            {
                foreach (var group in groups)
                {
                    var groupRow = generator.ContainerFromItem(group) as GridViewGroupRow;
                    if (groupRow != null)
                    {
                        yield return groupRow;

                        if (groupRow.ItemContainerGenerator != null)
                        {
                            foreach (GridViewGroupRow subGroupRow in GetGroupRowsRecursive(group.Subgroups, groupRow.ItemContainerGenerator))
                            {
                                yield return subGroupRow;
                            }
                        }
                    }
                }
            }

            public override GridViewRow GetRowForItem(object item, bool forceGroupExpand)
            {
                IContainerGenerator dataContainersOwner = this.ItemContainerGeneratorInternal;

                // Goes down through the group rows to the generator that holds the item's row. If
                // a group row in the chain is missing, the search stops there and looks for the
                // item in the deepest generator it reached, which may not find it.
                if (this.IsGrouping && this.Items.CollectionView.IsGrouped)
                {
                    var qcvg = ((QueryableCollectionViewGroup)this.Items.CollectionView.RootQCVGGroup).FindLastLevelGroupByItem(item);
                    if (qcvg != null)
                    {
                        List<IGroup> groups = qcvg.ParentsAndSelf().ToList();

                        if (forceGroupExpand)
                        {
                            // Expanding changes only the stored state and the existing rows. Rows
                            // created later pick up that state when they are prepared.
                            this.ExpandGroup(groups.Last());
                        }

                        foreach (IGroup group in groups)
                        {
                            if (dataContainersOwner != null)
                            {
                                var groupRow = dataContainersOwner.ContainerFromItem(group) as GridViewGroupRow;
                                if (groupRow == null)
                                {
                                    break;
                                }

                                dataContainersOwner = groupRow.ItemContainerGenerator;
                            }
                        }
                    }
                }

                if (dataContainersOwner != null)
                {
                    return dataContainersOwner.ContainerFromItem(item) as GridViewRow;
                }

                return null;
            }

            public override bool IsGroupExpanded(IGroup group)
            {
                // Stored state is only used while grouping is active. Otherwise every group
                // reports AutoExpandGroups.
                if (this.IsGrouping)
                {
                    var hashCode = group.GetHashCode();
                    object isExpandedObject;
                    if (this.ItemStorage.TryGetValue(hashCode, GridViewGroupRow.IsExpandedProperty, out isExpandedObject))
                    {
                        return (bool)isExpandedObject;
                    }
                }

                return this.AutoExpandGroups;
            }

            public override void NotifyChildGroupRows(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
            {
                if (this.VirtualizingPanel != null)
                {
                    foreach (GridViewGroupRow groupRow in this.VirtualizingPanel.Children.OfType<GridViewGroupRow>())
                    {
                        groupRow.NotifyPropertyChanged(d, propertyName, e, target);
                    }
                }
            }

            public override RadRowItem FindContainerForDataItem(object item)
            {
                if (item == null)
                {
                    return null;
                }

                if (this.IsGrouping)
                {
                    return GetContainerFromItemRecursive(this.Owner, item);
                }
                else
                {
                    return this.ItemContainerGeneratorInternal.ContainerFromItem(item) as RadRowItem;
                }
            }
        }

        #endregion NestedLayoutStrategy class


        private partial class NestedLayoutStrategy : LayoutStrategyBase
        {
            /// <summary>
            /// Searches the realized containers of the items host depth first and returns the first
            /// GridViewRow whose Item equals the data item; group rows are searched recursively
            /// before the row test. Returns null when nothing realized matches.
            /// </summary>
            private static RadRowItem GetContainerFromItemRecursive(BaseItemsControl itemsControl, object dataItem)
            {
                RadRowItem overlayContainer = null;

                if (itemsControl != null && itemsControl.ItemsHost != null)
                {
                    foreach (var child in itemsControl.ItemsHost.Children)
                    {
                        GridViewGroupRow groupRow = child as GridViewGroupRow;
                        if (groupRow != null)
                        {
                            overlayContainer = GetContainerFromItemRecursive(groupRow, dataItem);
                        }

                        GridViewRow row = child as GridViewRow;
                        if (row != null && object.Equals(row.Item, dataItem))
                        {
                            overlayContainer = child as RadRowItem;
                        }

                        // A match found inside a nested group row ends the loop here, so the first
                        // match in visual order wins.
                        if (overlayContainer != null)
                        {
                            return overlayContainer;
                        }
                    }
                }

                return overlayContainer;
            }

            /// <summary>
            /// Scrolling by index runs as a chain of asynchronous steps, one per grouping level;
            /// each step waits for the panel's ElementBroughtIntoView before descending.
            /// </summary>
            public override void ScrollRowIndexIntoView(int index, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
            {
                // The queue holds one index per level, outermost group first; without grouping it
                // holds only the flat index.
                Queue<int> indexesQueue = this.GenerateIndexesQueue(index);

                this.ScrollIndexIntoViewRecursive(this.Owner, index, indexesQueue, scrollFinishedCallback, scrollFailedCallback);
            }

            /// <summary>
            /// Scrolling by item works like scrolling by index, but each level is located by
            /// IndexOf on the generator's items instead of a precomputed index.
            /// </summary>
            public override void ScrollRowIntoView(object dataItem, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
            {
                Stack<object> itemStack = this.GenerateScrollingStack(dataItem);

                this.ScrollIntoViewRecursive(this.Owner, dataItem, itemStack, scrollFinishedCallback, scrollFailedCallback);
            }

            /// <summary>
            /// Turns a flat index into per-level positions. For example, with top groups of 3 and 5
            /// items and index 4, the first level gets group 1 and the index becomes 1 inside that
            /// group. Each level subtracts the counts of the groups it skips, so the last enqueued
            /// value is local to the innermost group.
            /// </summary>
            private Queue<int> GenerateIndexesQueue(int index)
            {
                Queue<int> indexesQueue = new Queue<int>();

                if (this.IsGrouping)
                {
                    // in this case the items host is the GroupsContainer which is not VirtualizingStackPanel
                    // so we have to handle the scrolling ourselves

                    if (this.Items != null && this.Items.CollectionView != null)
                    {
                        QueryableCollectionViewGroupRoot root = this.Items.CollectionView.RootQCVGGroup;
                        if (root != null)
                        {
                            QueryableCollectionViewGroup parentGroup = root;
                            int groupIndex = 0;

                            while (parentGroup != null)
                            {
                                if (parentGroup.HasSubgroups)
                                {
                                    int count = 0;
                                    // Stops at the first subgroup whose running total would pass
                                    // the index; groupIndex then points at the subgroup that holds
                                    // it.
                                    foreach (QueryableCollectionViewGroup subGroup in parentGroup.Items)
                                    {
                                        if (count + subGroup.ItemCount > index)
                                        {
                                            break;
                                        }

                                        count += subGroup.ItemCount;
                                        groupIndex++;
                                    }

                                    // Rebases the index so that it counts from the start of the
                                    // chosen subgroup.
                                    index -= count;

                                    indexesQueue.Enqueue(groupIndex);
                                }
                                else
                                {
                                    indexesQueue.Enqueue(index);
                                }

                                // At a leaf group, Items holds data items, so the cast yields null
                                // and ends the walk. Items[groupIndex] assumes the index lies
                                // inside the group; an index past the last item is not checked
                                // here.
                                parentGroup = parentGroup.Items[groupIndex] as QueryableCollectionViewGroup;
                                groupIndex = 0;
                            }
                        }
                    }
                }
                else
                {
                    indexesQueue.Enqueue(index);
                }

                return indexesQueue;
            }

            /// <summary>
            /// An empty queue means the target element has been reached. Otherwise one index is
            /// dequeued, the panel is asked to bring it into view, and the handler resumes on the
            /// element that was realized.
            /// </summary>
            private void ScrollIndexIntoViewRecursive(FrameworkElement element, int originalIndex, Queue<int> indexesQueue, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
            {
                if (indexesQueue.Count == 0)
                {
                    // Up to 100 restarts from the original index are made while the element is
                    // still outside the viewport, since realization and layout may settle over
                    // several passes. The counter is shared state on the strategy and is reset
                    // once an outcome is reported.
                    if (this.VirtualizingPanel != null && !this.VirtualizingPanel.IsInViewport(element) && this.BringIntoViewAttempts < 100)
                    {
                        this.BringIntoViewAttempts++;
                        this.ScrollRowIndexIntoView(originalIndex, scrollFinishedCallback, scrollFailedCallback);
                        return;
                    }

                    Action action = null;
                    if (this.VirtualizingPanel != null && this.VirtualizingPanel.IsInViewport(element))
                    {
                        // Callbacks are posted at Render priority so that they run after the
                        // pending layout, not inside the current call.
                        action = scrollFinishedCallback == null ? null : new Action(() => scrollFinishedCallback(element));
                    }
                    else
                    {
                        action = scrollFailedCallback == null ? null : new Action(() => scrollFailedCallback());
                    }

                    // This runs on both success and failure, so a group row marked during the
                    // scroll never stays marked.
                    this.UnMarkScrolledGroupRows(element);

                    if (action != null)
                    {
                        this.Owner.Dispatcher.BeginInvoke(action, DispatcherPriority.Render, new object[0]);
                    }

                    this.BringIntoViewAttempts = 0;
                    return;
                }

                BaseItemsControl itemsControl = element as BaseItemsControl;
                if (itemsControl != null)
                {
                    var panel = itemsControl.ItemsHost as GridViewVirtualizingPanel;
                    if (panel != null)
                    {
                        var generator = panel.ItemContainerGenerator as GridViewItemContainerGenerator;
                        if (generator != null)
                        {
                            int index = indexesQueue.Dequeue();
                            // The bound check uses the top-level Items.Count even for indexes
                            // inside a nested group. An out-of-range index reports failure without
                            // touching the panel.
                            if (index < 0 || index >= this.Items.Count)
                            {
                                Action action = scrollFailedCallback == null ? null : new Action(() => scrollFailedCallback());

                                if (action != null)
                                {
                                    this.Owner.Dispatcher.BeginInvoke(action, DispatcherPriority.Render);
                                }

                                return;
                            }

                            EventHandler<BroughtIntoViewEventArgs> broughtIntoViewEventHandler = null;
                            // A single-use handler that removes itself first, so a later scroll's
                            // events cannot re-enter this chain.
                            broughtIntoViewEventHandler = new EventHandler<BroughtIntoViewEventArgs>((s, e) =>
                            {
                                panel.ElementBroughtIntoView -= broughtIntoViewEventHandler;

                                GridViewGroupRow groupRow = e.Element as GridViewGroupRow;
                                if (groupRow != null)
                                {
                                    // Expanding the group row is needed so that its child panel
                                    // realizes rows for the next level.
                                    groupRow.IsExpanded = true;
                                }

                                // The next level is posted at Render priority after
                                // InvalidateArrange, so the expanded group has been laid out
                                // before its panel is searched.
                                Action action = () => this.ScrollIndexIntoViewRecursive(e.Element, originalIndex, indexesQueue, scrollFinishedCallback, scrollFailedCallback);

                                this.Owner.Dispatcher.BeginInvoke(action, DispatcherPriority.Render);
                                panel.InvalidateArrange();
                            });

                            // The handler is subscribed before BringIndexIntoView in case the
                            // event fires synchronously during that call.
                            panel.ElementBroughtIntoView += broughtIntoViewEventHandler;
                            panel.BringIndexIntoView(index);
                            panel.InvalidateArrange();
                        }
                    }
                }
            }

            /// <summary>
            /// The group row gets marked when it was scrolled in viewport
            /// so next time its rows get virtualized we must unmark it
            /// otherwise its rows will not be shown if they are again scrolled into the viewport.
            /// </summary>
            private void UnMarkScrolledGroupRows(FrameworkElement element)
            {
                GridViewRow row = element as GridViewRow;

                if (row != null && this.IsGrouping)
                {
                    // Walks every enclosing group row outward, not only the nearest one, because a
                    // nested row can be marked at each level.
                    for (GridViewGroupRow parentGroupRow = row.ParentOfType<GridViewGroupRow>(); parentGroupRow != null; parentGroupRow = parentGroupRow.ParentOfType<GridViewGroupRow>())
                    {
                        MarkDecorator.SetMarked(parentGroupRow, false);
                    }
                }
            }

            /// <summary>
            /// This mirrors ScrollIndexIntoViewRecursive. Here the stack pops the outermost group
            /// first and the data item last.
            /// </summary>
            private void ScrollIntoViewRecursive(FrameworkElement element, object item, Stack<object> itemStack, Action<FrameworkElement> scrollFinishedCallback, Action scrollFailedCallback)
            {
                if (itemStack.Count == 0)
                {
                    if (this.VirtualizingPanel != null && !this.VirtualizingPanel.IsInViewport(element) && this.BringIntoViewAttempts < 100)
                    {
                        this.BringIntoViewAttempts++;
                        this.ScrollRowIntoView(item, scrollFinishedCallback, scrollFailedCallback);
                        return;
                    }

                    Action action = null;
                    if (this.VirtualizingPanel != null && this.VirtualizingPanel.IsInViewport(element))
                    {
                        action = scrollFinishedCallback == null ? null : new Action(() => scrollFinishedCallback(element));
                    }
                    else
                    {
                        action = scrollFailedCallback == null ? null : new Action(() => scrollFailedCallback());
                    }

                    this.UnMarkScrolledGroupRows(element);

                    if (action != null)
                    {
                        this.Owner.Dispatcher.BeginInvoke(action, DispatcherPriority.Render);
                    }

                    this.BringIntoViewAttempts = 0;
                    return;
                }

                BaseItemsControl itemsControl = element as BaseItemsControl;
                if (itemsControl != null)
                {
                    var panel = itemsControl.ItemsHost as GridViewVirtualizingPanel;
                    if (panel != null)
                    {
                        var generator = panel.ItemContainerGenerator as GridViewItemContainerGenerator;
                        if (generator != null)
                        {
                            object dataItem = itemStack.Pop();
                            // IndexOf is taken from this level's generator items, so a group or
                            // item missing at this level fails the whole scroll.
                            int index = generator.Items.IndexOf(dataItem);
                            if (index < 0)
                            {
                                Action action = scrollFailedCallback == null ? null : new Action(() => scrollFailedCallback());

                                if (action != null)
                                {
                                    this.Owner.Dispatcher.BeginInvoke(action, DispatcherPriority.Render);
                                }

                                return;
                            }

                            EventHandler<BroughtIntoViewEventArgs> broughtIntoViewEventHandler = null;
                            broughtIntoViewEventHandler = new EventHandler<BroughtIntoViewEventArgs>((s, e) =>
                            {
                                panel.ElementBroughtIntoView -= broughtIntoViewEventHandler;

                                GridViewGroupRow groupRow = e.Element as GridViewGroupRow;
                                if (groupRow != null)
                                {
                                    groupRow.IsExpanded = true;
                                }

                                Action action = () => this.ScrollIntoViewRecursive(e.Element, dataItem, itemStack, scrollFinishedCallback, scrollFailedCallback);

                                this.Owner.Dispatcher.BeginInvoke(action, DispatcherPriority.Render);
                                panel.InvalidateArrange();
                            });

                            panel.ElementBroughtIntoView += broughtIntoViewEventHandler;
                            panel.BringIndexIntoView(index);
                            panel.InvalidateArrange();
                        }
                    }
                }
            }

            /// <summary>
            /// The result has the outermost group on top and the data item at the bottom, so
            /// popping walks from the root down to the row.
            /// </summary>
            private Stack<object> GenerateScrollingStack(object dataItem)
            {
                Stack<object> itemStack = new Stack<object>();
                Stack<object> groupStack = new Stack<object>();

                if (this.IsGrouping)
                {
                    bool checkForGroup = false;
                    // in this case the items host is the GroupsContainer which is not VirtualizingStackPanel
                    // so we have to handle the scrolling ourselves
                    if (this.Items != null && this.Items.CollectionView != null)
                    {
                        QueryableCollectionViewGroupRoot root = this.Items.CollectionView.RootQCVGGroup;

                        if (root != null)
                        {
                            QueryableCollectionViewGroup qcvGroup = root;

                            foreach (GroupInfo groupInfo in root.GroupInfos)
                            {
                                // Each GroupInfo level applies its key function to the data item
                                // and looks for a matching child group under the group matched one
                                // level up. When a level has no match, the walk stays on the
                                // current group and that level is skipped.
                                object key = groupInfo.GroupKeyFunction(dataItem);
                                var groups = from g in qcvGroup.Items.OfType<QueryableCollectionViewGroup>()
                                             where object.Equals(g.Key, key)
                                             select g;

                                if (groups.Count() > 0)
                                {
                                    qcvGroup = groups.First();
                                    groupStack.Push(qcvGroup);
                                }
                            }

                            itemStack.Push(dataItem);

                            // Enumerating a Stack goes from the top down (innermost first), so
                            // pushing in that order leaves the outermost group on top of
                            // itemStack.
                            foreach (var stackItem in groupStack)
                            {
                                itemStack.Push(stackItem);
                            }
                        }
                        else
                        {
                            checkForGroup = true;
                        }
                    }
                    else
                    {
                        checkForGroup = true;
                    }

                    // This is the fallback when no root group is available: the parent chain comes
                    // from Groups.FindGroupByItem. If no group is found, only the item itself is
                    // scrolled.
                    if (checkForGroup)
                    {
                        itemStack.Push(dataItem);
                        if (this.IsGrouping)
                        {
                            var group = this.Groups.FindGroupByItem(dataItem);
                            if (group != null)
                            {
                                // Reversed so that the outermost parent is pushed last and is
                                // popped first.
                                var parentGroups = group.ParentsAndSelf().Reverse();
                                foreach (var stackItem in parentGroups)
                                {
                                    itemStack.Push(stackItem);
                                }
                            }
                        }
                    }
                }
                else
                {
                    itemStack.Push(dataItem);
                }

                return itemStack;
            }
        }
}
}
