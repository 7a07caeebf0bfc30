using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Data.Expressions;
using Expression = System.Linq.Expressions.Expression;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a column to display the data from a source.
    /// </summary>
    public class GridViewColumn : FrameworkContentElement, IFilterableColumn, IFieldDescriptor, INotifyPropertyChanged
    {
        /// <summary>
        /// Identifies the <see cref="IsFilterable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFilterableProperty = DependencyProperty.Register(
            "IsFilterable",
            typeof(bool),
            typeof(GridViewColumn),
            new PropertyMetadata(true, OnNotifyColumnHeaderPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ShowDistinctFilters"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowDistinctFiltersProperty = DependencyProperty.Register(
            "ShowDistinctFilters",
            typeof(bool),
            typeof(GridViewColumn),
            new PropertyMetadata(true, OnShowDistinctFiltersPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ShowFieldFilters"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowFieldFiltersProperty = DependencyProperty.Register(
            "ShowFieldFilters",
            typeof(bool),
            typeof(GridViewColumn),
            new PropertyMetadata(true, OnShowFieldFiltersPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ShowFilterButton"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowFilterButtonProperty = DependencyProperty.Register(
            "ShowFilterButton",
            typeof(bool),
            typeof(GridViewColumn),
            new PropertyMetadata(true, OnShowFilterButtonPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="FilteringControlStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FilteringControlStyleProperty = DependencyProperty.Register(
            "FilteringControlStyle",
            typeof(Style),
            typeof(GridViewColumn),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IsFilteringDeferred"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFilteringDeferredProperty = DependencyProperty.Register(
            "IsFilteringDeferred",
            typeof(bool),
            typeof(GridViewColumn),
            new PropertyMetadata(false, OnIsFilteringDeferredPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="FilterMemberType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FilterMemberTypeProperty = DependencyProperty.Register(
            "FilterMemberType",
            typeof(Type),
            typeof(GridViewColumn),
            new PropertyMetadata(null, OnFilterMemberTypeChanged));

        /// <summary>
        /// Identifies the <see cref="OptimizeDistinctFilterQuery"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OptimizeDistinctFilterQueryProperty = DependencyProperty.Register(
            "OptimizeDistinctFilterQuery",
            typeof(bool),
            typeof(GridViewColumn),
            new PropertyMetadata(false, null));

        /// <summary>
        /// Finite ceiling that OnCoerceMaxWidth substitutes for an infinite MaxWidth on star-sized
        /// columns. With MaxWidth left at its default of positive infinity and Width set to a star
        /// value, MaxWidth reads back as 10000 rather than infinity. Any other MaxWidth, or any
        /// non-star width, is left as resolved. Toggling Width between star and non-star re-coerces
        /// MaxWidth in OnWidthPropertyChanged, so this cap appears and disappears with the width
        /// kind.
        /// </summary>
        private const double MaxStarWidth = 10000;

        /// <summary>
        /// Identifies the <see cref="Width"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyPropertyExtensions.Register(
            "Width",
            typeof(GridViewLength),
            typeof(GridViewColumn),
            new FrameworkPropertyMetadata(GridViewLength.Auto,
                OnWidthPropertyChanged, OnCoerceWidth));

        /// <summary>
        /// Identifies the dependency property key for the <see cref="ActualWidth"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey ActualWidthPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "ActualWidth",
            typeof(double),
            typeof(GridViewColumn),
            new FrameworkPropertyMetadata(0D,
                null,
                OnCoerceActualWidth));

        /// <summary>
        /// Identifies the <see cref="MinWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinWidthProperty = DependencyPropertyExtensions.Register(
            "MinWidth", 
            typeof(double),
            typeof(GridViewColumn),
            new FrameworkPropertyMetadata(20D,
                OnMinWidthPropertyChanged, OnCoerceMinWidth),
                CheckMinWidth);

        /// <summary>
        /// Identifies the <see cref="MaxWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxWidthProperty = DependencyPropertyExtensions.Register(
            "MaxWidth",
            typeof(double),
            typeof(GridViewColumn),
            new FrameworkPropertyMetadata(double.PositiveInfinity,
                OnMaxWidthPropertyChanged, OnCoerceMaxWidth),
            CheckMaxWidth);

        /// <summary>
        /// Identifies the <see cref="ActualWidth"/> dependency property.
        /// </summary>
        internal static readonly DependencyProperty ActualWidthProperty = ActualWidthPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="TabStopMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TabStopModeProperty = DependencyProperty.Register(
            "TabStopMode",
            typeof(GridViewTabStop),
            typeof(GridViewColumn), new PropertyMetadata(GridViewTabStop.Stop));

        /// <summary>
        /// Identifies the <see cref="FooterCellStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FooterCellStyleProperty = DependencyProperty.Register(
            "FooterCellStyle",
            typeof(Style),
            typeof(GridViewColumn),
            new PropertyMetadata(null, OnFooterCellStylePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="GroupFooterCellStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupFooterCellStyleProperty = DependencyProperty.Register(
            "GroupFooterCellStyle",
            typeof(Style),
            typeof(GridViewColumn),
            new PropertyMetadata(null, OnGroupFooterCellStylePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="HeaderCellStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderCellStyleProperty = DependencyPropertyExtensions.Register(
            "HeaderCellStyle",
            typeof(Style),
            typeof(GridViewColumn),
            new PropertyMetadata(null, OnHeaderCellStylePropertyChanged, OnCoerceHeaderStyle));

        /// <summary>
        /// Read-only key for IsFrozen. The value is not really free to set: while the column has an
        /// owner, OnCoerceIsFrozen replaces whatever is written with a comparison of DisplayIndex
        /// against the owner's FrozenColumnCount. The change callback only refreshes column
        /// headers. DisplayIndex changes re-coerce this property through NotifyPropertyChanged, so
        /// a frozen state follows the column as it moves.
        /// </summary>
        private static readonly DependencyPropertyKey IsFrozenPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "IsFrozen",
            typeof(bool),
            typeof(GridViewColumn),
            new PropertyMetadata(
                false,
                OnNotifyFrozenPropertyChanged,
                OnCoerceIsFrozen));

        /// <summary>
        /// Identifies the <see cref="EditTriggers"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditTriggersProperty = DependencyProperty.Register(
            "EditTriggers",
            typeof(GridViewEditTriggers),
            typeof(GridViewColumn), null);

        /// <summary>
        /// Identifies the <see cref="IsFrozen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFrozenProperty = IsFrozenPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="CellStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CellStyleProperty = DependencyPropertyExtensions.Register(
            "CellStyle",
            typeof(Style),
            typeof(GridViewColumn),
            new PropertyMetadata(null, OnCellStylePropertyChanged, OnCoerceCellStyle));

        /// <summary>
        /// Identifies the <see cref="CellTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CellTemplateSelectorProperty = DependencyProperty.Register(
            "CellTemplateSelector",
            typeof(DataTemplateSelector),
            typeof(GridViewColumn),
            new PropertyMetadata(null, OnTemplateSelectorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="CellEditTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CellEditTemplateSelectorProperty = DependencyProperty.Register(
            "CellEditTemplateSelector",
            typeof(DataTemplateSelector),
            typeof(GridViewColumn),
            new PropertyMetadata(null, OnTemplateSelectorPropertyChanged));

        /// <summary>
        /// Attached integer stamped on each element generated from a cell template, holding the
        /// hash code of the template it was loaded from. GenerateElementFromCellTemplate compares
        /// this stamp with the current template's hash code to decide whether the cell's existing
        /// content can be reused or must be loaded again. Elements that never received a stamp read
        /// the integer default of 0.
        /// </summary>
        internal static readonly DependencyProperty ElementHashCodeProperty = DependencyProperty.RegisterAttached("ElementHashCode", typeof(int), typeof(GridViewColumn), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="CellEditTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CellEditTemplateProperty = DependencyProperty.Register(
            "CellEditTemplate",
            typeof(DataTemplate),
            typeof(GridViewColumn),
            new PropertyMetadata(GridViewDataControl.FixMemoryLeakOnDataTemplateChanged));

        /// <summary>
        /// Identifies the <see cref="CellTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register(
            "CellTemplate",
            typeof(DataTemplate),
            typeof(GridViewColumn),
            new PropertyMetadata(GridViewDataControl.FixMemoryLeakOnDataTemplateChanged));

        /// <summary>
        /// Identifies the <see cref="ToolTipTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipTemplateProperty = DependencyProperty.Register(
            "ToolTipTemplate",
            typeof(DataTemplate),
            typeof(GridViewColumn),
            new PropertyMetadata(OnToolTipTemplateChanged));

        /// <summary>
        /// Identifies the <see cref="ToolTipTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipTemplateSelectorProperty = DependencyProperty.Register(
            "ToolTipTemplateSelector",
            typeof(DataTemplateSelector),
            typeof(GridViewColumn),
            new PropertyMetadata(null, OnTemplateSelectorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="GroupFooterTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupFooterTemplateSelectorProperty = DependencyProperty.Register(
            "GroupFooterTemplateSelector",
            typeof(DataTemplateSelector),
            typeof(GridViewColumn),
            new PropertyMetadata(null, OnTemplateSelectorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="GroupFooterTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupFooterTemplateProperty = DependencyProperty.Register(
            "GroupFooterTemplate",
            typeof(DataTemplate),
            typeof(GridViewColumn),
            new PropertyMetadata(GridViewDataControl.FixMemoryLeakOnDataTemplateChanged));

        /// <summary>
        /// Identifies the <see cref="GroupHeaderTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupHeaderTemplateSelectorProperty = DependencyProperty.Register(
            "GroupHeaderTemplateSelector",
            typeof(DataTemplateSelector),
            typeof(GridViewColumn),
            new PropertyMetadata(null, OnTemplateSelectorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="GroupHeaderTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupHeaderTemplateProperty = DependencyProperty.Register(
            "GroupHeaderTemplate",
            typeof(DataTemplate),
            typeof(GridViewColumn),
            new PropertyMetadata(GridViewDataControl.FixMemoryLeakOnDataTemplateChanged));

        /// <summary>
        /// Identifies the <see cref="SortingState"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SortingStateProperty = DependencyProperty.Register(
            "SortingState",
            typeof(SortingState),
            typeof(GridViewColumn),
            new PropertyMetadata(SortingState.None, OnSortingStatedChanged));

        /// <summary>
        /// Identifies the <see cref="IsSortable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSortableProperty = DependencyProperty.Register(
            "IsSortable",
            typeof(bool),
            typeof(GridViewColumn),
            new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="IsResizable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsResizableProperty = DependencyProperty.Register(
            "IsResizable",
            typeof(bool),
            typeof(GridViewColumn),
            new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="IsGroupable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsGroupableProperty = DependencyProperty.Register(
            "IsGroupable",
            typeof(bool),
            typeof(GridViewColumn),
            new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="IsReorderableProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReorderableProperty = DependencyProperty.Register(
            "IsReorderable",
            typeof(bool),
            typeof(GridViewColumn),
            new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="SortingStateChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent SortingStateChangedEvent =
            EventManager.RegisterRoutedEvent("SortingStateChanged", RoutingStrategy.Bubble, typeof(EventHandler<RadRoutedPropertyChangedEventArgs<SortingState>>), typeof(GridViewColumn));

        /// <summary>
        /// Identifies the <see cref="IsReadOnlyProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly",
            typeof(bool),
            typeof(GridViewColumn),
            new PropertyMetadata(false, OnNotifyCellPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="TextAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
            "TextAlignment",
            typeof(TextAlignment),
            typeof(GridViewColumn),
            new PropertyMetadata(TextAlignment.Left, OnTextAlignmentChanged));

        /// <summary>
        /// Identifies the <see cref="HeaderTextAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderTextAlignmentProperty = DependencyProperty.Register(
            "HeaderTextAlignment",
            typeof(TextAlignment),
            typeof(GridViewColumn),
            new PropertyMetadata(TextAlignment.Left, OnHeaderTextAlignmentChanged));

        /// <summary>
        /// Identifies the <see cref="TextWrapping"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register(
            "TextWrapping",
            typeof(TextWrapping),
            typeof(GridViewColumn),
            new PropertyMetadata(TextWrapping.NoWrap, OnTextWrappingChanged));

        /// <summary>
        /// Identifies the <see cref="FooterProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FooterProperty = DependencyProperty.Register(
            "Footer",
            typeof(object),
            typeof(GridViewColumn),
            new PropertyMetadata(FooterPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="HeaderProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header",
            typeof(object),
            typeof(GridViewColumn),
            new PropertyMetadata(HeaderPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="TextDecorations"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty = DependencyProperty.Register(
            "TextDecorations",
            typeof(TextDecorationCollection),
            typeof(GridViewColumn),
            new PropertyMetadata(OnTextDecorationsChanged));

        /// <summary>
        /// Identifies the <see cref="IsCustomSortingEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCustomSortingEnabledProperty = DependencyProperty.Register(
               "IsCustomSortingEnabled",
               typeof(bool),
               typeof(GridViewColumn),
               new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="CellStyleSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CellStyleSelectorProperty = DependencyProperty.Register(
            "CellStyleSelector",
            typeof(StyleSelector),
            typeof(GridViewColumn),
            new PropertyMetadata(null, OnTemplateSelectorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="GroupFooterCellStyleSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupFooterCellStyleSelectorProperty = DependencyProperty.Register(
            "GroupFooterCellStyleSelector",
            typeof(StyleSelector),
            typeof(GridViewColumn),
            new PropertyMetadata(null, OnTemplateSelectorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="FooterTextAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FooterTextAlignmentProperty = DependencyProperty.Register(
            "FooterTextAlignment",
            typeof(TextAlignment),
            typeof(GridViewColumn),
            new PropertyMetadata(TextAlignment.Left, OnFooterTextAlignmentChanged));

        /// <summary>
        /// Identifies the <see cref="TextTrimming"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.Register(
            "TextTrimming",
            typeof(TextTrimming),
            typeof(GridViewColumn),
            new PropertyMetadata(TextTrimming.None, OnTextTrimmingChanged));

        /// <summary>
        /// Shared transparent brush used as the default value of Background. Because it is a static
        /// field placed in property metadata, every column that has not set Background refers to
        /// this same brush instance.
        /// </summary>
        internal static readonly Brush DefaultBackgroundBrush = new SolidColorBrush(Colors.Transparent);

        /// <summary>
        /// Identifies the <see cref="BackgroundProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            "Background",
            typeof(Brush),
            typeof(GridViewColumn),
            new PropertyMetadata(DefaultBackgroundBrush, BackgroundChanged));

        /// <summary>
        /// Identifies the <see cref="IsVisible"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            "IsVisible",
            typeof(bool),
            typeof(GridViewColumn),
            new PropertyMetadata(true, IsVisibleChanged));

        /// <summary>
        /// Identifies the <see cref="DisplayIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayIndexProperty = DependencyPropertyExtensions.Register(
            "DisplayIndex",
            typeof(int),
            typeof(GridViewColumn),
            new FrameworkPropertyMetadata(-1, DisplayIndexChanged, OnCoerceDisplayIndex));

        /// <summary>
        /// Identifies the <see cref="ShowColumnWhenGrouped"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowColumnWhenGroupedProperty = DependencyProperty.Register("ShowColumnWhenGrouped", typeof(bool), typeof(GridViewColumn), new System.Windows.PropertyMetadata(true, new System.Windows.PropertyChangedCallback(GridViewColumn.OnShowColumnWhenGrouped)));

        /// <summary>
        /// Identifies the <see cref="SortingIndex"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey SortingIndexPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("SortingIndex", typeof(int), typeof(GridViewColumn), new PropertyMetadata(-1));

        /// <summary>
        /// Identifies the <see cref="SortingIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SortingIndexProperty = SortingIndexPropertyKey.DependencyProperty;

        /// <summary>
        /// Weak link to the owning grid, so a column kept elsewhere does not keep the grid alive.
        /// It starts with a null target, which makes DataControl return null until the setter runs.
        /// A collected owner also reads as null, and every method that touches the owner checks for
        /// that.
        /// </summary>
        private WeakReference dataControlReference = new WeakReference(null);
        /// <summary>
        /// Subscription to the owner's FilterDescriptors CollectionChanged event.
        /// AttachToOwnerFilterDescriptorsCollectionChanged disposes any previous listener before
        /// creating a new one, so at most one is held at a time. It feeds removals and resets into
        /// OnOwnerFilterDescriptorsCollectionChanged.
        /// </summary>
        private Listener<INotifyCollectionChanged, NotifyCollectionChangedEventArgs> ownerFilterDescriptorsCollectionChangedListener;

        /// <summary>
        /// Custom filtering control assigned by the user. When non-null it replaces the default
        /// control, makes CanFilter skip the filtering-type checks and stops
        /// DefaultFilteringControl from returning anything.
        /// </summary>
        private IFilteringControl filteringControl;
        /// <summary>
        /// Lazily built default filtering control. It is created once on the first
        /// DefaultFilteringControl read that passes CanFilter, and reused afterwards.
        /// </summary>
        private FilteringControl defaultFilteringControl;
        /// <summary>
        /// Lazily created descriptor for this column's filter. The getter subscribes to its
        /// PropertyChanged once when creating it. InvalidateColumnFilterDescriptor unsubscribes and
        /// nulls it, so the next read creates a fresh one.
        /// </summary>
        private IColumnFilterDescriptor columnFilterDescriptor;
        private string filterMemberPath;
        /// <summary>
        /// Filtering type discovered from the item property at EffectiveFilterMemberPath. An
        /// explicitly set FilterMemberType takes precedence over it in EffectiveFilteringType.
        /// </summary>
        private Type discoveredFilteringType;
        /// <summary>
        /// True while SetWidthInternal is writing Width. ShouldRedistributeWidth reads it to keep
        /// internal pixel or star writes from triggering another redistribution of column widths.
        /// </summary>
        private bool ignoreUpdate;
        /// <summary>
        /// Re-entrancy guard for OnWidthPropertyChanged. While set, nested Width changes only
        /// re-coerce ActualWidth; this covers changes caused by the handler's own SetWidthInternal
        /// call or by the redistribution it triggers.
        /// </summary>
        private bool processing;
        /// <summary>
        /// Backing store for AggregateFunctions. It is created, and its events subscribed, on first
        /// access.
        /// </summary>
        private AggregateFunctionCollection aggregateFunctions;
        /// <summary>
        /// Backing fields for plain CLR properties whose setters raise PropertyChanged only when
        /// the string actually changes.
        /// </summary>
        private string sortMemberPath;
        private string groupMemberPath;
        private string groupHeaderFormatString;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewColumn"/> class.
        /// </summary>
        public GridViewColumn()
        {
        }

        #region Filtering dependency properties and properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="GridViewColumn"/> can be filtered.
        /// </summary>
        public bool IsFilterable
        {
            get
            {
                return (bool)this.GetValue(IsFilterableProperty);
            }
            set
            {
                this.SetValue(IsFilterableProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether filters for distinct values from the items source will be created for this <see cref="GridViewColumn"/>.
        /// </summary>
        /// <remarks>
        /// Use <see cref="EffectiveFilteringType"/> to determine the actual type of the filters.
        /// </remarks>
        public bool ShowDistinctFilters
        {
            get
            {
                return (bool)this.GetValue(ShowDistinctFiltersProperty);
            }
            set
            {
                this.SetValue(ShowDistinctFiltersProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether filter editor will be created for this <see cref="GridViewColumn"/>.
        /// </summary>
        public bool ShowFieldFilters
        {
            get
            {
                return (bool)this.GetValue(ShowFieldFiltersProperty);
            }
            set
            {
                this.SetValue(ShowFieldFiltersProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether filtering button will be shown in the column's header for this <see cref="GridViewColumn"/>.
        /// </summary>
        public bool ShowFilterButton
        {
            get
            {
                return (bool)this.GetValue(ShowFilterButtonProperty);
            }
            set
            {
                this.SetValue(ShowFilterButtonProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Style"/> for the default filtering control of this <see cref="GridViewColumn"/>.
        /// </summary>
        /// <remarks>
        /// This property is ignored if <see cref="FilteringControl"/> is set.
        /// </remarks>
        public Style FilteringControlStyle
        {
            get
            {
                return (Style)this.GetValue(FilteringControlStyleProperty);
            }
            set
            {
                this.SetValue(FilteringControlStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the filtering control which will be displayed in the columns header for this <see cref="GridViewColumn"/>.
        /// </summary>
        /// <remarks>
        /// If this property is set, all filtering related properties on this <see cref="GridViewColumn"/> will be ignored.
        /// If the control uses <see cref="IColumnFilterDescriptor"/>, it is recommended that they share their Value property.
        /// </remarks>
        public IFilteringControl FilteringControl
        {
            get
            {
                return this.filteringControl;
            }
            set
            {
                // Reference comparison, so assigning the same control again raises nothing.
                // Headers are told to rebuild because EffectiveFilteringControl, CanFilter and
                // DefaultFilteringControl all depend on this value.
                if (this.filteringControl != value)
                {
                    this.filteringControl = value;
                    this.NotifyDataOwnerPropertyChanged("FilteringControl", UpdateTarget.ColumnHeaders);
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="IColumnFilterDescriptor"/> which is used to filter the items that are shown by this <see cref="GridViewColumn"/>.
        /// </summary>
        public IColumnFilterDescriptor ColumnFilterDescriptor
        {
            get
            {
                // Creation happens only on the first read. The descriptor comes from the virtual
                // CreateColumnFilterDescriptor, so a derived column can supply its own type. If
                // that factory returns null, nothing is stored or subscribed and every later read
                // calls the factory again.
                if (this.columnFilterDescriptor == null)
                {
                    this.columnFilterDescriptor = this.CreateColumnFilterDescriptor();
                    if (this.columnFilterDescriptor != null)
                    {
                        this.columnFilterDescriptor.PropertyChanged += new PropertyChangedEventHandler(this.OnColumnFilterDescriptorPropertyChanged);
                    }
                }
                return this.columnFilterDescriptor;
            }
        }

        /// <summary>
        /// Gets or sets whether filtering should be performed after pressing ENTER or LOST FOCUS.
        /// </summary>
        public bool IsFilteringDeferred
        {
            get
            {
                return (bool)this.GetValue(IsFilteringDeferredProperty);
            }
            set
            {
                this.SetValue(IsFilteringDeferredProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a property path used to get the property value for filtering purposes. This property path indicates the source of <see cref="EffectiveFilteringType"/>.
        /// </summary>
        public string FilterMemberPath
        {
            get
            {
                return this.filterMemberPath;
            }
            set
            {
                // Only a real change is processed. Type discovery and the descriptor refresh run
                // only with an owner, because GetItemPropertyInfo needs the owner's items to find
                // a property. The DataControl setter repeats this refresh when an owner arrives
                // later.
                if (value != this.filterMemberPath)
                {
                    this.filterMemberPath = value;
                    this.OnPropertyChanged("FilterMemberPath");
                    if (this.DataControl != null)
                    {
                        this.RefreshDataRelatedProperties();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets <see cref="System.Type"/> to use for filtering purposes. If this property is not set, the type of the value of the property with path <see cref="FilterMemberPath"/> will be used.
        /// </summary>
        public Type FilterMemberType
        {
            get
            {
                return (Type)this.GetValue(FilterMemberTypeProperty);
            }
            set
            {
                this.SetValue(FilterMemberTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to attempt copying DistinctFilters collection from another column with the same DistinctQueryKey property. In case of failure for performance or other reson, the filters will be obtained from the items source the next time the DistinctFilters collection is accessed.
        /// </summary>
        public bool OptimizeDistinctFilterQuery
        {
            get
            {
                return (bool)this.GetValue(OptimizeDistinctFilterQueryProperty);
            }
            set
            {
                this.SetValue(OptimizeDistinctFilterQueryProperty, value);
            }
        }
        #endregion

        #region Filtering Properties

        internal static Func<object, object> IdentityFunc
        {
            // Returns a delegate that hands each value back unchanged. This is the default
            // FilteringDisplayFunc, so distinct values display as their own ToString text unless a
            // derived column overrides it.
            get { return item => item; }
        }

        internal IFilteringControl EffectiveFilteringControl
        {
            // A user-assigned control wins. Otherwise the default control is used, which is null
            // when CanFilter is false, so callers must handle a null result.
            get { return this.FilteringControl ?? this.DefaultFilteringControl; }
        }

        internal virtual IEnumerable<FilterOperator> AvailableFilterOperators
        {
            get
            {
                // The operator list depends on the effective filtering type. A column without one
                // has no meaningful operators, so the getter throws instead of returning an empty
                // sequence.
                if (this.EffectiveFilteringType != null)
                {
                    return this.EffectiveFilteringType.ApplicableFilterOperators();
                }
                throw new InvalidOperationException("A column without EffectiveFilteringType cannot supply AvailableFilterOperators.");
            }
        }

        internal virtual string EffectiveFilterMemberPath
        {
            get
            {
                return this.FilterMemberPath;
            }
        }

        internal Type DiscoveredFilteringType
        {
            get
            {
                return this.discoveredFilteringType;
            }
            set
            {
                // Both the before and after effective types are compared because FilterMemberType
                // can mask the discovered type. For example, with FilterMemberType set to string,
                // a discovered type changing from int to DateTime raises only
                // DiscoveredFilteringType. Headers are notified only when EffectiveFilteringType
                // really changes.
                if (value != this.discoveredFilteringType)
                {
                    Type oldTargetType = this.EffectiveFilteringType;
                    this.discoveredFilteringType = value;
                    this.OnPropertyChanged("DiscoveredFilteringType");
                    Type newTargetType = this.EffectiveFilteringType;
                    if (newTargetType != oldTargetType)
                    {
                        this.OnPropertyChanged("EffectiveFilteringType");
                        this.NotifyDataOwnerPropertyChanged("EffectiveFilteringType", UpdateTarget.ColumnHeaders);
                    }
                }
            }
        }

        internal virtual Type EffectiveFilteringType
        {
            get
            {
                // An explicit FilterMemberType overrides discovery; only when it is null does the
                // discovered type apply, and both may be null.
                return this.FilterMemberType ?? this.DiscoveredFilteringType;
            }
        }

        /// <summary>
        /// Gets the function that converts a distinct value to the value displayed in the filtering control.
        /// </summary>
        protected virtual Func<object, object> FilteringDisplayFunc
        {
            get
            {
                return IdentityFunc;
            }
        }

        private IFilteringControl DefaultFilteringControl
        {
            get
            {
                // The default control is withheld when filtering is impossible or a custom control
                // is present. Once created, the same instance is returned, but the owner's theme
                // and any FilteringControlStyle are reapplied on every read. The style is only
                // assigned when non-null, so clearing FilteringControlStyle leaves the last
                // assigned style on the existing control.
                if (!this.CanFilter() || this.FilteringControl != null)
                {
                    return null;
                }
                if (this.defaultFilteringControl == null)
                {
                    this.defaultFilteringControl = new FilteringControl(this);
                }
                if (this.DataControl != null)
                {
                    StyleManager.SetThemeFromParent(this.defaultFilteringControl, this.DataControl);
                }
                if (this.FilteringControlStyle != null)
                {
                    this.defaultFilteringControl.Style = this.FilteringControlStyle;
                }
                return this.defaultFilteringControl;
            }
        }

        /// <summary>
        /// Gets the filter descriptors collection to which the column filter descriptor is added.
        /// </summary>
        protected virtual FilterDescriptorCollection TargetFilters
        {
            get
            {
                // Filters go to the owner's FilterDescriptors. Without an owner this is null, and
                // OnColumnFilterDescriptorPropertyChanged, ClearFilters and
                // UpdateFilteringControlIsActive all treat null as having nowhere to add or
                // remove.
                if (this.DataControl != null)
                {
                    return this.DataControl.FilterDescriptors;
                }
                return null;
            }
        }

        #endregion

        #region Filtering Methods

        /// <summary>
        /// Returns a value indicating whether this <see cref="GridViewColumn"/> can be filtered.
        /// </summary>
        /// <returns></returns>
        public virtual bool CanFilter()
        {
            // The checks run from cheapest to type-dependent. No owner, a grid that disallows
            // filtering or IsFilterable false each give false. A custom filtering control then
            // short-circuits to true without needing a filtering type. Otherwise the effective
            // type must exist and report that it can be filtered.
            if (this.DataControl == null)
            {
                return false;
            }
            if (this.DataControl.IsFilteringAllowed == false)
            {
                return false;
            }
            if (this.IsFilterable == false)
            {
                return false;
            }
            if (this.FilteringControl != null)
            {
                return true;
            }
            if (this.EffectiveFilteringType == null)
            {
                return false;
            }
            if (this.EffectiveFilteringType.CanFilter() == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the <see cref="FrameworkElement"/> which will be used as an editor for the values for this <see cref="GridViewColumn"/>.
        /// </summary>
        /// <returns></returns>
        public virtual FrameworkElement CreateFieldFilterEditor()
        {
            // The editor is chosen from the effective filtering type by FilterEditorFactory. A
            // column with no type throws, so callers are expected to check CanFilter first.
            if (this.EffectiveFilteringType != null)
            {
                return FilterEditorFactory.CreateEditor(this.EffectiveFilteringType);
            }
            throw new InvalidOperationException("This column cannot be filtered.");
        }

        /// <summary>
        /// Creates the <see cref="IColumnFilterDescriptor"/> used by this <see cref="GridViewColumn"/>.
        /// </summary>
        /// <returns></returns>
        public virtual IColumnFilterDescriptor CreateColumnFilterDescriptor()
        {
            // Default factory used once by the ColumnFilterDescriptor getter. The descriptor gets
            // this column, so it can read the column's member path and type.
            return new MemberColumnFilterDescriptor(this);
        }

        /// <summary>
        /// Clears this <see cref="GridViewColumn"/>'s filters by setting <see cref="ColumnFilterDescriptor"/>'s properties to their default values.
        /// </summary>
        public void ClearFilters()
        {
            ((IFilterableColumn)this).ClearFilters();
        }

        /// <summary>
        /// Returns the string that will be displayed in the distinct filters popup for a given distinct value. If you need to change this value (for example, to represent a code with its description), you can derive from GridViewColumn and override the <see cref="GridViewColumn.FilteringDisplayFunc"/> property.
        /// </summary>
        /// <param name="distinctValue"></param>
        /// <returns></returns>
        /// <remarks>
        /// This method is also used by the LINQ expression, which sorts the distinct values form the items source, so it must not throw.
        /// </remarks>
        public string GetFilteringDisplayString(object distinctValue)
        {
            // The display function may return null, which becomes an empty string; any other
            // result is converted with ToString. For example, a function returning the integer 5
            // yields "5". The remarks ask for this method not to throw because
            // SortDistinctValuesByFilteringDisplay calls it from inside an ordering expression.
            return (this.FilteringDisplayFunc.Invoke(distinctValue) ?? string.Empty).ToString();
        }

        internal IQueryable FilterDistinctValues(IQueryable source)
        {
            // Works on a copy so the owner's collection is not changed. This column's own
            // descriptor is removed from the copy, so the distinct list reflects every other
            // column's filters but not this one. With filters A (this column) and B applied, only
            // B restricts the values. An owner is required here.
            FilterDescriptorCollection appliedFilters = new FilterDescriptorCollection();
            appliedFilters.AddRange(this.DataControl.FilterDescriptors);
            if (appliedFilters.Contains(((IFilterableColumn)this).ColumnFilterDescriptor))
            {
                appliedFilters.Remove(((IFilterableColumn)this).ColumnFilterDescriptor);
            }
            // Where is skipped when no other filters remain, leaving the source untouched.
            if (appliedFilters.Count > 0)
            {
                source = source.Where(appliedFilters);
            }
            return source;
        }

        internal void OnColumnFilterDescriptorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps membership in the owner's filters in line with the descriptor's IsActive flag
            // after any descriptor property changes. The Contains checks stop duplicates on
            // repeated activation and failed removals on repeated deactivation. Without an owner
            // nothing is synchronized, and the filtering control's indicator is not updated
            // either.
            IFilterableColumn filterableColumn = this;
            if (filterableColumn.TargetFilters == null)
            {
                return;
            }

            if (this.ColumnFilterDescriptor.IsActive)
            {
                if (!filterableColumn.TargetFilters.Contains(this.ColumnFilterDescriptor))
                {
                    filterableColumn.TargetFilters.Add(this.ColumnFilterDescriptor);
                }
            }
            else
            {
                if (filterableColumn.TargetFilters.Contains(this.ColumnFilterDescriptor))
                {
                    filterableColumn.TargetFilters.Remove(this.ColumnFilterDescriptor);
                }
            }
            // Runs after the add or remove so the indicator reflects the collection's new
            // membership.
            UpdateFilteringControlIsActive();
        }

        internal void InvalidateColumnFilterDescriptor()
        {
            // A fresh delegate instance can be used for removal because delegates compare by
            // target and method. After this, the old descriptor no longer drives TargetFilters,
            // and the next ColumnFilterDescriptor read creates and subscribes a new one.
            if (this.columnFilterDescriptor != null)
            {
                this.columnFilterDescriptor.PropertyChanged -= new PropertyChangedEventHandler(this.OnColumnFilterDescriptorPropertyChanged);
                this.columnFilterDescriptor = null;
            }
        }

        internal virtual OperatorValueFilterDescriptorBase CreateSimpleFilterDescriptor(object value, FilterOperator filterOperator)
        {
            // Builds a single-condition descriptor on the effective filter member path and type
            // with the given operator and value. Derived columns can override this to target a
            // different member.
            return new FilterDescriptor(this.EffectiveFilterMemberPath, filterOperator, value, false, this.EffectiveFilteringType);
        }

        internal virtual IEnumerable GetDistinctValuesCore(IQueryable queryableSource, bool filter, int? maximumValueCount)
        {
            // Without a type or a member path there is nothing to project, so an empty sequence is
            // returned. The query is first run against the source's own provider. If building or
            // running it throws for any reason, the source is loaded into a list and the same
            // query is rerun in memory, so a provider that cannot translate SelectDistinct or
            // Ordered still yields values.
            if (this.EffectiveFilteringType == null || this.EffectiveFilterMemberPath == null)
            {
                return Enumerable.Empty<object>();
            }

            try
            {
                return this.GetDistinctValuesQuery(queryableSource, filter, maximumValueCount);
            }
            catch
            {
                IQueryable materializedSource = queryableSource.ToIList().AsQueryable();
                return this.GetDistinctValuesQuery(materializedSource, filter, maximumValueCount);
            }
        }

        internal virtual void DiscoverFilteringType()
        {
            // A null member path clears the discovered type. Otherwise the type comes from the
            // item property at that path and is null when no such property is found. The property
            // setter raises the change notifications.
            if (this.EffectiveFilterMemberPath != null)
            {
                ItemPropertyInfo filterItemProperty = this.GetItemPropertyInfo(this.EffectiveFilterMemberPath);
                this.DiscoveredFilteringType = (filterItemProperty != null) ? filterItemProperty.Type() : null;
            }
            else
            {
                this.DiscoveredFilteringType = null;
            }
        }

        /// <summary>
        /// Override this method in order to change sorting of the distinct filters. Note that this method can receive different types of queryables - such as lists, paged lists, sorted lists etc.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        protected virtual IQueryable SortDistinctValues(IQueryable source)
        {
            // Ordering is applied only when the effective type can be sorted; otherwise distinct
            // values keep the order the source produces. This method assumes
            // EffectiveFilteringType is non-null, which GetDistinctValuesCore checks before
            // building the query.
            if (this.EffectiveFilteringType.CanSort())
            {
                return source.Ordered();
            }
            return source; 
        }
        
        /// <summary>
        /// Sorts the distinct values in the filtering control display string. Use this method if the filtering control is not the default one.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>The sorted by display string source.</returns>
        protected virtual IQueryable SortDistinctValuesByFilteringDisplay(IQueryable source)
        {
            // The ordering key below calls GetFilteringDisplayString on this column instance,
            // which only in-memory evaluation can run. Any other provider is therefore rejected up
            // front with an ArgumentException naming the provider type.
            if (!source.Provider.IsLinqToObjectsProvider())
            {
                string message = string.Format("{0} query provider is not supported. Only Linq to Objects query provider is supported.", source.Provider.GetType().FullName);
                throw new ArgumentException(message, "source");
            }

            ParameterExpression parameter = Expression.Parameter(source.ElementType, "distinctValue");
            // The element type may be a value type, so the parameter is converted to object to
            // match GetFilteringDisplayString's parameter.
            UnaryExpression boxedParameter = Expression.Convert(parameter, typeof(object));

            ConstantExpression target = Expression.Constant(this, typeof(GridViewColumn));
            // The lookup uses the runtime type, but GetFilteringDisplayString is public and
            // non-virtual, so a derived column still resolves this base method. Its output varies
            // only through FilteringDisplayFunc.
            MethodInfo mi = this.GetType().GetMethod("GetFilteringDisplayString");
            MethodCallExpression getFilteringDisplayString = Expression.Call(target, mi, boxedParameter);
            LambdaExpression stringValueSelector = Expression.Lambda(getFilteringDisplayString, parameter);

            // The untyped lambda built here is distinctValue =>
            // column.GetFilteringDisplayString((object)distinctValue), so values sort by their
            // display text. For example, codes whose display strings are "Alpha" and "Beta" sort
            // in that order regardless of the codes themselves.
            return source.OrderBy(stringValueSelector);
        }

        #endregion

        #region DependencyProperties callbacks

        /// <summary>
        /// This and the next three callbacks mirror dependency property changes into the
        /// INotifyPropertyChanged event, so listeners bound through PropertyChanged see these
        /// filtering options change.
        /// </summary>
        private static void OnShowDistinctFiltersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            GridViewColumn gridViewColumn = d as GridViewColumn;
            gridViewColumn.OnPropertyChanged("ShowDistinctFilters");
        }

        private static void OnShowFieldFiltersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            GridViewColumn gridViewColumn = d as GridViewColumn;
            gridViewColumn.OnPropertyChanged("ShowFieldFilters");
        }

        private static void OnShowFilterButtonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            GridViewColumn gridViewColumn = d as GridViewColumn;
            gridViewColumn.OnPropertyChanged("ShowFilterButton");
        }

        private static void OnIsFilteringDeferredPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            GridViewColumn gridViewColumn = d as GridViewColumn;
            gridViewColumn.OnPropertyChanged("IsFilteringDeferred");
        }

        /// <summary>
        /// FilterMemberType feeds EffectiveFilteringType directly, so both names are raised and
        /// headers are told to rebuild on every change, even when the effective type ends up equal.
        /// With an owner, type discovery and descriptor refresh follow.
        /// </summary>
        private static void OnFilterMemberTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn column = (GridViewColumn)d;
            column.OnPropertyChanged("FilterMemberType");
            column.OnPropertyChanged("EffectiveFilteringType");
            column.NotifyDataOwnerPropertyChanged("EffectiveFilteringType", UpdateTarget.ColumnHeaders);
            if (column.DataControl != null)
            {
                column.RefreshDataRelatedProperties();
            }
        }

        #endregion

        #region Filtering Helpers

        /// <summary>
        /// Any previous listener is disposed first, so switching owners never leaves two
        /// subscriptions. Without an owner, the field stays null after the disposal.
        /// </summary>
        private void AttachToOwnerFilterDescriptorsCollectionChanged()
        {
            if (this.ownerFilterDescriptorsCollectionChangedListener != null)
            {
                this.ownerFilterDescriptorsCollectionChangedListener.Dispose();
                this.ownerFilterDescriptorsCollectionChangedListener = null;
            }
            if (this.DataControl != null)
            {
                this.ownerFilterDescriptorsCollectionChangedListener = new Listener<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>("CollectionChanged", this.DataControl.FilterDescriptors, this.OnOwnerFilterDescriptorsCollectionChanged);
            }
        }

        /// <summary>
        /// The descriptor is taken out of the owner's filters before Clear runs, so it is already
        /// outside TargetFilters when Clear changes its values. Reading ColumnFilterDescriptor here
        /// creates the descriptor if it did not exist yet.
        /// </summary>
        void IFilterableColumn.ClearFilters()
        {
            IFilterableColumn filterableColumn = this;

            if (filterableColumn.TargetFilters != null && filterableColumn.TargetFilters.Contains(this.ColumnFilterDescriptor))
            {
                filterableColumn.TargetFilters.Remove(this.ColumnFilterDescriptor);
            }
            
            this.ColumnFilterDescriptor.Clear();
        }

        /// <summary>
        /// Only a FilteringControl instance has its IsActive flag maintained here; other
        /// IFilteringControl implementations are left alone. The flag is true only when a
        /// descriptor exists, reports itself active and is present in the owner's filters. The
        /// trace call and the write happen only on an actual change, so repeated calls with the
        /// same state do nothing.
        /// </summary>
        private void UpdateFilteringControlIsActive()
        {
            if (this.EffectiveFilteringControl is FilteringControl)
            {
                IFilterableColumn filterableColumn = this;
                bool isActive = this.ColumnFilterDescriptor != null && this.ColumnFilterDescriptor.IsActive && filterableColumn.TargetFilters != null && filterableColumn.TargetFilters.Contains(this.ColumnFilterDescriptor);

                if (isActive != this.EffectiveFilteringControl.IsActive)
                {
                    TraceMonitor.TrackAtomicFeature(this.DataControl, isActive ? "Filtered" : "UnFiltered", string.Format("{0}", this.EffectiveFilterMemberPath));
                    this.EffectiveFilteringControl.IsActive = isActive;
                }
            }
        }

        /// <summary>
        /// Only Remove and Reset are handled. Those are the actions that can take this column's
        /// descriptor out of the owner's filters from outside the column. Additions of this
        /// descriptor come through OnColumnFilterDescriptorPropertyChanged, which already updates
        /// the indicator.
        /// </summary>
        private void OnOwnerFilterDescriptorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    this.UpdateFilteringControlIsActive();
                    break;
            }
        }

        #endregion

        #region IFilterableColumn Members

        /// <summary>
        /// The explicit IFilterableColumn members below forward to the column's own properties and
        /// virtual methods, so overriding the virtual members also changes what the interface
        /// exposes.
        /// </summary>
        IColumnFilterDescriptor IFilterableColumn.ColumnFilterDescriptor
        {
            get
            {
                return this.ColumnFilterDescriptor;
            }
        }

        Func<object, object> IFilterableColumn.FilteringDisplayFunc
        {
            get
            {
                return this.FilteringDisplayFunc;
            }
        }

        FilterDescriptorCollection IFilterableColumn.TargetFilters
        {
            get
            {
                return this.TargetFilters;
            }
        }

        bool IFilterableColumn.IsFilteringDeferred
        {
            get
            {
                return this.IsFilteringDeferred;
            }
        }

        IEnumerable<FilterOperator> IFilterableColumn.AvailableFilterOperators
        {
            get
            {
                return this.AvailableFilterOperators;
            }
        }

        Type IFilterableColumn.EffectiveFilteringType
        {
            get
            {
                return this.EffectiveFilteringType;
            }
        }

        OperatorValueFilterDescriptorBase IFilterableColumn.CreateSimpleFilterDescriptor(object value, FilterOperator filterOperator)
        {
            return this.CreateSimpleFilterDescriptor(value, filterOperator);
        }

        /// <summary>
        /// Distinct values are produced by the owner, which takes this column as input, so an owner
        /// must be assigned before this is called.
        /// </summary>
        IEnumerable IFilterableColumn.GetDistinctValues()
        {
            return this.DataControl.GetDistinctValuesInternal(this);
        }

        /// <summary>
        /// The steps run in a fixed order: filter by other columns' descriptors, project to
        /// distinct values of the member path, sort, then cap. Because Take comes after sorting,
        /// the cap keeps the first values in sorted order. For example, values c, a, d, b with a
        /// maximum of 3 yield a, b, c.
        /// </summary>
        private IQueryable GetDistinctValuesQuery(IQueryable source, bool filter, int? maximumValueCount)
        {
            IQueryable result = source;
            if (filter)
            {
                result = FilterDistinctValues(result);
            }
            result = result.SelectDistinct(this.EffectiveFilteringType, this.EffectiveFilterMemberPath);
            result = SortDistinctValues(result);
            if (maximumValueCount.HasValue)
            {
                result = result.Take(maximumValueCount.Value);
            }
            return result;
        }

        /// <summary>
        /// The owner raises the event through OnFilteringInternal. The same args object is
        /// returned, so the caller can read whatever handlers set on it.
        /// </summary>
        GridViewFilteringEventArgs IFilterableColumn.CallFiltering(System.Collections.Generic.IEnumerable<IFilterDescriptor> added, System.Collections.Generic.IEnumerable<IFilterDescriptor> removed)
        {
            GridViewFilteringEventArgs e = new GridViewFilteringEventArgs(added, removed, ((IFilterableColumn)this).ColumnFilterDescriptor);
            this.DataControl.OnFilteringInternal(e);
            return e;
        }

        GridViewFilteredEventArgs IFilterableColumn.CallFiltered(System.Collections.Generic.IEnumerable<IFilterDescriptor> added, System.Collections.Generic.IEnumerable<IFilterDescriptor> removed)
        {
            GridViewFilteredEventArgs args = new GridViewFilteredEventArgs(added, removed, ((IFilterableColumn)this).ColumnFilterDescriptor);
            this.DataControl.OnFilteredInternal(args);
            return args;
        }

        /// <summary>
        /// The operators come from AvailableFilterOperators, which throws for a column without an
        /// effective filtering type. Handlers of the owner's event receive them in the args, and
        /// the caller reads the result from the returned object.
        /// </summary>
        FilterOperatorsLoadingEventArgs IFilterableColumn.CallFilterOperatorsLoading()
        {
            IEnumerable<FilterOperator> operators = ((IFilterableColumn)this).AvailableFilterOperators;
            FilterOperatorsLoadingEventArgs e = new FilterOperatorsLoadingEventArgs(this, operators);
            this.DataControl.OnFilterOperatorsLoadingInternal(e);
            return e;
        }

        bool IFilterableColumn.OptimizeDistinctFilterQuery
        {
            get
            {
                return this.OptimizeDistinctFilterQuery;
            }
        }

        #endregion

        #region INotifyProperyChanged Members

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            // The handler is copied to a local before the null check, so a handler removed between
            // the check and the call cannot turn the call into a null invocation.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, args);
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Re-resolves the width and style properties, which can come from owner-level defaults.
        /// MinWidth and MaxWidth are refreshed before Width because OnCoerceWidth clamps against
        /// them. Width is skipped before initialization; OnInitialized refreshes it once the column
        /// is initialized.
        /// </summary>
        internal void UpdateProperties()
        {
            GridViewPropertyUpdater.UpdateProperty(this, GridViewColumn.MinWidthProperty);
            GridViewPropertyUpdater.UpdateProperty(this, GridViewColumn.MaxWidthProperty);
            if (this.IsInitialized)
            {
                GridViewPropertyUpdater.UpdateProperty(this, GridViewColumn.WidthProperty);
            }
            GridViewPropertyUpdater.UpdateProperty(this, GridViewColumn.CellStyleProperty);
            GridViewPropertyUpdater.UpdateProperty(this, GridViewColumn.IsReadOnlyProperty);
        }

        /// <summary>
        /// Cell-affecting properties notify the owner's cells. The Columns flag also makes
        /// NotifyPropertyChanged re-coerce this column's own dependent properties.
        /// </summary>
        internal static void OnNotifyCellPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewColumn)d).NotifyPropertyChanged(d, e, UpdateTarget.Cells | UpdateTarget.Columns);
        }

        /// <summary>
        /// Header-affecting properties notify the owner's headers, with the Columns flag handled
        /// locally as above.
        /// </summary>
        internal static void OnNotifyColumnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewColumn)d).NotifyPropertyChanged(d, e, UpdateTarget.Columns | UpdateTarget.ColumnHeaders);
        }

        /// <summary>
        /// The Columns flag is consumed here and never forwarded. A change to an owner-level
        /// default or to the matching column property re-resolves that column property. A
        /// DisplayIndex change re-coerces IsFrozen, and Width, MinWidth or MaxWidth changes
        /// re-coerce ActualWidth. For example, when the owner's MinColumnWidth changes and the
        /// owner passes Columns, MinWidth is re-evaluated here.
        /// </summary>
        internal void NotifyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            if (GridViewPropertyUpdater.ShouldUpdateColumns(target))
            {
                target &= ~UpdateTarget.Columns;

                if (e.Property == GridViewDataControl.MaxColumnWidthProperty || e.Property == GridViewColumn.MaxWidthProperty)
                {
                    GridViewPropertyUpdater.UpdateProperty(this, GridViewColumn.MaxWidthProperty);
                }
                else if (e.Property == GridViewDataControl.MinColumnWidthProperty || e.Property == GridViewColumn.MinWidthProperty)
                {
                    GridViewPropertyUpdater.UpdateProperty(this, GridViewColumn.MinWidthProperty);
                }
                else if (e.Property == GridViewDataControl.ColumnWidthProperty || e.Property == GridViewColumn.WidthProperty)
                {
                    GridViewPropertyUpdater.UpdateProperty(this, GridViewColumn.WidthProperty);
                }
                else if (e.Property == GridViewDataControl.ColumnHeaderStyleProperty || e.Property == GridViewColumn.HeaderCellStyleProperty)
                {
                    GridViewPropertyUpdater.UpdateProperty(this, GridViewColumn.HeaderCellStyleProperty);
                }
                else if (e.Property == GridViewDataControl.CellStyleProperty || e.Property == GridViewColumn.CellStyleProperty)
                {
                    GridViewPropertyUpdater.UpdateProperty(this, GridViewColumn.CellStyleProperty);
                }
                else if (e.Property == GridViewColumn.DisplayIndexProperty)
                {
                    this.CoerceValue(GridViewColumn.IsFrozenProperty);
                }

                if (e.Property == GridViewColumn.WidthProperty ||
                    e.Property == GridViewColumn.MinWidthProperty ||
                    e.Property == GridViewColumn.MaxWidthProperty)
                {
                    this.CoerceValue(GridViewColumn.ActualWidthProperty);
                }
            }

            // Whatever flags remain go to the owner. A call that carried only Columns, such as the
            // ones from OnMinWidthPropertyChanged and OnMaxWidthPropertyChanged, leaves None and
            // sends nothing.
            if (target != UpdateTarget.None)
            {
                GridViewDataControl dataControl = ((GridViewColumn)d).DataControl;
                if (dataControl != null)
                {
                    dataControl.NotifyPropertyChanged(d, e, target);
                }
            }
        }

        /// <summary>
        /// Name-based variant for changes that have no dependency property event. The owner
        /// receives default event args and must rely on the name and target flags.
        /// </summary>
        internal void NotifyDataOwnerPropertyChanged(string propertyName, UpdateTarget target)
        {
            GridViewDataControl dataControl = this.DataControl;

            if (dataControl != null)
            {
                dataControl.NotifyPropertyChanged(this, propertyName, default(DependencyPropertyChangedEventArgs), target);
            }
        }

        #region Properties

        /// <summary>
        ///  Gets or sets desired width of the column. This property can be changed in run-time.
        /// </summary>
        public GridViewLength Width
        {
            get
            {
                return (GridViewLength)this.GetValue(GridViewColumn.WidthProperty);
            }
            set
            {
                // Every Width write, including those from SetWidthInternal, also tells the owner's
                // column collection about an ActualWidth change after the dependency property
                // callbacks have run.
                this.SetValue(GridViewColumn.WidthProperty, value);
                this.NotifyDataOwnerPropertyChanged("ActualWidth", UpdateTarget.ColumnCollection);
            }
        }

        /// <summary>
        ///  Gets or sets the minimal width that a GridViewColumn can have. Property can be changed in run-time.
        /// </summary>
        public double MinWidth
        {
            get
            {
                return (double)this.GetValue(GridViewColumn.MinWidthProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.MinWidthProperty, value);
            }
        }

        /// <summary>
        ///  Gets or sets the maximal width that a GridViewColumn can have. Property can be changed in run-time.
        /// </summary>
        public double MaxWidth
        {
            get
            {
                return (double)this.GetValue(GridViewColumn.MaxWidthProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.MaxWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets the actual width of the column. Use Width property for setting purposes.
        /// </summary>
        public double ActualWidth
        {
            get
            {
                return (double)this.GetValue(GridViewColumn.ActualWidthProperty);
            }
            private set
            {
                // The value passes through OnCoerceActualWidth, so an absolute width's display
                // value or the MinWidth and MaxWidth bounds can replace what was assigned. The
                // owner's column collection is then notified.
                this.SetValue(GridViewColumn.ActualWidthPropertyKey, value);
                this.NotifyDataOwnerPropertyChanged("Width", UpdateTarget.ColumnCollection);
            }
        }

        /// <summary>
        /// <para>Sets the Width in internal operations without notifying the owner.</para>
        /// <para>Does not affect public Width setting operations.</para>
        /// </summary>
        internal void SetWidthInternal(GridViewLength width)
        {
            // The previous flag is saved and restored in a finally block rather than simply reset.
            // Nested internal writes, such as the one OnWidthPropertyChanged makes while an outer
            // SetWidthInternal is running, then keep the outer flag set, and an exception still
            // restores it.
            bool oldIgnoreUpdate = this.ignoreUpdate;
            this.ignoreUpdate = true;

            try
            {
                this.Width = width;
            }
            finally
            {
                this.ignoreUpdate = oldIgnoreUpdate;
            }
        }

        /// <summary>
        /// Gets the constraint width a column needs to be measured with.
        /// </summary>
        /// <returns>Returns the constraint width of the column.</returns>
        internal double GetConstraintWidth(bool isHeader)
        {
            // A computed display width is used first. Otherwise absolute and star widths, and
            // auto-sized widths measured on the side that does not drive them, use the current
            // ActualWidth, falling back to MinWidth when that is NaN. For example, a SizeToCells
            // column measured as a header with ActualWidth 80 is constrained to 80. Every other
            // case returns infinity so the content is measured at its natural size.
            GridViewLength width = this.Width;

            if (!DoubleUtil.IsNaN(width.DisplayValue))
            {
                return width.DisplayValue;
            }
            else if (width.IsAbsolute || width.IsStar ||
                ((width.IsSizeToCells && isHeader) || (width.IsSizeToHeader && isHeader == false)))
            {
                if (!double.IsNaN(this.ActualWidth))
                {
                    return this.ActualWidth;
                }
                else
                {
                    return this.MinWidth;
                }
            }
            else
            {
                return double.PositiveInfinity;
            }
        }

        /// <summary>
        /// Called with a measured pixel width. Only measurements that drive the width kind count:
        /// Auto takes both cells and headers, SizeToCells only cells and SizeToHeader only headers.
        /// The measured value is clamped to MinWidth and MaxWidth before becoming an actual width.
        /// </summary>
        internal void UpdateDesiredWidthOnAutoColumns(bool isHeader, double pixelWidth)
        {
            GridViewLength width = this.Width;
            double minWidth = this.MinWidth;
            double maxWidth = this.MaxWidth;
            double actualWidth = GridViewPropertyUpdater.CoerceToMinMax(pixelWidth, minWidth, maxWidth);

            if (width.IsAuto || (width.IsSizeToCells && !isHeader) || (width.IsSizeToHeader && isHeader))
            {
                // The desired width only grows here. With a desired width of 50 and a measurement
                // of 70 it becomes 70, while a measurement of 40 leaves it at 50. The first
                // measurement, when no display width exists yet, sets both desired and display;
                // later ones go through AdjustWidth. Width is read back because coercion may have
                // altered it.
                if (DoubleUtil.IsNaN(width.DesiredValue) || DoubleUtil.LessThan(width.DesiredValue, pixelWidth))
                {
                    if (DoubleUtil.IsNaN(width.DisplayValue))
                    {
                        this.SetWidthInternal(new GridViewLength(width.Value, width.UnitType, pixelWidth, actualWidth));
                    }
                    else
                    {
                        this.AdjustWidth(width, minWidth, maxWidth, pixelWidth);
                    }
                    width = this.Width;
                }

                // Without a display width, ActualWidth only grows toward the clamped measurement.
                // With one, ActualWidth is moved to match it whenever the two differ beyond
                // rounding tolerance.
                if (DoubleUtil.IsNaN(width.DisplayValue))
                {
                    if (this.ActualWidth < actualWidth)
                    {
                        this.ActualWidth = actualWidth;
                    }
                }
                else if (!DoubleUtil.AreClose(this.ActualWidth, width.DisplayValue))
                {
                    this.ActualWidth = width.DisplayValue;
                }
            }
            else if (isHeader)
            {
                // A header pass over a non-driving width kind rewrites the current Width through
                // SetWidthInternal, which runs the Width coercion and change handling again
                // without counting as a public change.
                this.SetWidthInternal(width);
            }
        }

        /// <summary>
        /// Records the new measurement as the desired width while keeping the current display
        /// width. If the previous desired width, clamped to the bounds, equalled the display width
        /// and the write changed ActualWidth, the column collection redistributes by the
        /// difference. For example, desired 60, display 60 and a measurement of 90 pass a delta of
        /// 30.
        /// </summary>
        private void AdjustWidth(GridViewLength width, double minWidth, double maxWidth, double pixelWidth)
        {
            var oldActualWidth = this.ActualWidth;

            var oldCoercedDesiredWidth =
                GridViewPropertyUpdater.CoerceToMinMax(width.DesiredValue, minWidth, maxWidth);
            this.SetWidthInternal(new GridViewLength(width.Value, width.UnitType, pixelWidth, width.DisplayValue));

            if (DoubleUtil.AreClose(oldCoercedDesiredWidth, width.DisplayValue) &&
                !DoubleUtil.AreClose(oldActualWidth, this.ActualWidth))
            {
                DataControl.InternalColumns.RecalculateColumnWidthsOnColumnResize(
                    this, pixelWidth - width.DisplayValue, true);
            }
        }

        /// <summary>
        /// Only writes when the display width, desired width or star factor differs beyond rounding
        /// tolerance, so repeated layout passes with the same numbers cause no property churn.
        /// ActualWidth is set to the display width directly after the length is stored.
        /// </summary>
        internal void UpdateWidthOnStarColumn(double displayWidth, double desiredWidth, double starValue)
        {
            GridViewLength currentWidth = this.Width;

            // if there is an actual change - apply it.
            if (!(DoubleUtil.AreClose(displayWidth, currentWidth.DisplayValue)
                && DoubleUtil.AreClose(desiredWidth, currentWidth.DesiredValue)
                && DoubleUtil.AreClose(currentWidth.Value, starValue)))
            {
                this.SetWidthInternal(
                    new GridViewLength(starValue, currentWidth.UnitType, desiredWidth, displayWidth));
                this.ActualWidth = displayWidth;
            }
        }

        /// <summary>
        /// The new value is read back from the object rather than the event args, so the handler
        /// works with the effective, coerced width. A change in display width invalidates the
        /// column collection's cached average width before any guard check, so the cache is cleared
        /// even for nested calls.
        /// </summary>
        private static void OnWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn column = (GridViewColumn)d;
            GridViewLength oldValue = (GridViewLength)e.OldValue;
            GridViewLength newValue = (GridViewLength)d.GetValue(e.Property);
            GridViewDataControl dataControl = column.DataControl;

            if (dataControl != null &&
                !DoubleUtil.AreClose(oldValue.DisplayValue, newValue.DisplayValue))
            {
                // invalidates measurement cache
                dataControl.InternalColumns.InvalidateAverageColumnWidth();
            }

            // A nested call only brings ActualWidth in line with the new width and returns. The
            // star count, the owner notification and the redistribution below all run once, in the
            // outermost call.
            if (column.processing)
            {
                column.CoerceValue(ActualWidthProperty);
                return;
            }
            else
            {
                column.processing = true;
            }

            // Switching into or out of star sizing re-coerces MaxWidth, which applies or removes
            // the MaxStarWidth cap.
            if (oldValue.IsStar != newValue.IsStar)
            {
                column.CoerceValue(MaxWidthProperty);
            }
            try
            {
                // The visible star column count tracks only visible columns and changes only when
                // the star kind flips. Hidden columns are left out of the count.
                if (dataControl != null && column.IsVisible)
                {
                    if (newValue.IsStar && !oldValue.IsStar)
                    {
                        dataControl.InternalColumns.VisibleStarColumnCount++;
                    }
                    else if (!newValue.IsStar && oldValue.IsStar)
                    {
                        dataControl.InternalColumns.VisibleStarColumnCount--;
                    }
                }

                UpdateTarget target = UpdateTarget.Cells
                  | UpdateTarget.CellsPresenter
                  | UpdateTarget.Columns
                  | UpdateTarget.ColumnCollection
                  | UpdateTarget.ColumnHeaders
                  | UpdateTarget.ColumnHeadersPresenter;

                column.NotifyPropertyChanged(d, e, target);

                if (dataControl != null &&
                    ShouldRedistributeWidth(column) &&
                    column.IsVisible)
                {
                    // For auto-sized kinds, the display width is set to the desired width clamped
                    // to the bounds. For example, a desired width of 300 with MaxWidth 250
                    // displays at 250. The collection then redistributes using the previous width
                    // from the event args.
                    if (!newValue.IsStar && !newValue.IsAbsolute)
                    {
                        GridViewLength newColumnWidth = column.Width;
                        double coerced = GridViewPropertyUpdater.CoerceToMinMax(
                            newColumnWidth.DesiredValue,
                            column.MinWidth,
                            column.MaxWidth);

                        column.SetWidthInternal(new GridViewLength(
                            newColumnWidth.Value,
                            newColumnWidth.UnitType,
                            newColumnWidth.DesiredValue,
                            coerced));
                    }

                    dataControl.InternalColumns.SetColumnWidthsOnWidthChangeOfColumn(column, (GridViewLength)e.OldValue);
                }
            }
            finally
            {
                // Reset in finally so an exception from redistribution cannot leave the guard set
                // and silence later width changes.
                column.processing = false;
            }
        }

        /// <summary>
        /// Auto, SizeToCells and SizeToHeader widths always redistribute. Pixel and star widths
        /// redistribute only for public writes and are skipped during SetWidthInternal, whose
        /// callers already hold the widths they want.
        /// </summary>
        private static bool ShouldRedistributeWidth(GridViewColumn columnBeingResized)
        {
            return ((columnBeingResized.Width.IsAuto)
                || (columnBeingResized.Width.IsSizeToCells)
                || (columnBeingResized.Width.IsSizeToHeader))
                || (columnBeingResized.ignoreUpdate == false);
        }

        /// <summary>
        /// Notifying with Columns alone re-resolves MinWidth and re-coerces ActualWidth on this
        /// column without forwarding anything to the owner. Visible owned columns then have the
        /// collection update widths using the previous minimum.
        /// </summary>
        private static void OnMinWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn column = (GridViewColumn)d;
            var dataControl = column.DataControl;

            UpdateTarget target = UpdateTarget.Columns;
            column.NotifyPropertyChanged(d, e, target);

            if (dataControl != null && column.IsVisible)
            {
                dataControl.InternalColumns.UpdateColumnWidthsAfterMinWidthChange(
                    column, (double)e.OldValue);
            }
        }

        /// <summary>
        /// Same pattern as the MinWidth handler: local re-resolution and ActualWidth coercion, then
        /// collection redistribution for visible owned columns using the previous maximum.
        /// </summary>
        private static void OnMaxWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn column = (GridViewColumn)d;
            var dataControl = column.DataControl;

            UpdateTarget target = UpdateTarget.Columns;
            column.NotifyPropertyChanged(d, e, target);

            if (dataControl != null && column.IsVisible)
            {
                dataControl.InternalColumns.SetColumnWidthsOnMaxWidthChangeOfColumn(
                    column, (double)e.OldValue);
            }
        }

        /// <summary>
        /// Fills in a NaN desired or display value from the width kind. A pixel width uses its own
        /// value, so Pixel 120 with no display value gives 120. Auto, SizeToCells and SizeToHeader
        /// start at 0. Star widths, and any value that is already a number, come back unchanged.
        /// </summary>
        private static double CoerceDesiredOrDisplayWidthValue(double widthValue, double memberValue, GridViewLengthUnitType type)
        {
            if (DoubleUtil.IsNaN(memberValue))
            {
                if (type == GridViewLengthUnitType.Pixel)
                {
                    memberValue = widthValue;
                }
                else if (type == GridViewLengthUnitType.Auto ||
                    type == GridViewLengthUnitType.SizeToCells ||
                    type == GridViewLengthUnitType.SizeToHeader)
                {
                    memberValue = 0;
                }
            }

            return memberValue;
        }

        /// <summary>
        /// The base value is first passed with the owner's ColumnWidth through
        /// GridViewPropertyUpdater. The display value is then filled and clamped to MinWidth and
        /// MaxWidth. For example, Pixel 500 with MaxWidth 300 becomes a length with value 500,
        /// desired 500 and display 300. A NaN display, as for a star width with none set, or an
        /// unchanged display returns the resolved width as is.
        /// </summary>
        private static object OnCoerceWidth(DependencyObject d, object baseValue)
        {
            var column = d as GridViewColumn;
            GridViewLength width = (GridViewLength)GridViewPropertyUpdater.GetCoercedUpdatePropertyValue(column, baseValue, GridViewColumn.WidthProperty, column.DataControl, GridViewDataControl.ColumnWidthProperty);

            double desired = CoerceDesiredOrDisplayWidthValue(width.Value, width.DesiredValue, width.UnitType);
            double display = CoerceDesiredOrDisplayWidthValue(width.Value, width.DisplayValue, width.UnitType);

            display = DoubleUtil.IsNaN(display) ? display : GridViewPropertyUpdater.CoerceToMinMax(display, column.MinWidth, column.MaxWidth);

            if (DoubleUtil.IsNaN(display) || DoubleUtil.AreClose(display, width.DisplayValue))
            {
                return width;
            }
            else
            {
                return new GridViewLength(width.Value, width.UnitType, desired, display);
            }
        }

        /// <summary>
        /// MinWidth is resolved through GridViewPropertyUpdater together with the owner's
        /// MinColumnWidth.
        /// </summary>
        private static object OnCoerceMinWidth(DependencyObject d, object baseValue)
        {
            var column = d as GridViewColumn;
            return GridViewPropertyUpdater.GetCoercedUpdatePropertyValue(column, baseValue, GridViewColumn.MinWidthProperty, column.DataControl, GridViewDataControl.MinColumnWidthProperty);
        }

        /// <summary>
        /// MaxWidth is resolved through GridViewPropertyUpdater together with the owner's
        /// MaxColumnWidth. Infinity is then capped for star-sized columns.
        /// </summary>
        private static object OnCoerceMaxWidth(DependencyObject d, object baseValue)
        {
            var column = d as GridViewColumn;
            var result = (double)GridViewPropertyUpdater.GetCoercedUpdatePropertyValue(column, baseValue, GridViewColumn.MaxWidthProperty, column.DataControl, GridViewDataControl.MaxColumnWidthProperty);

            if (double.IsPositiveInfinity(result))
            {
                if (column.Width.IsStar)
                {
                    return GridViewColumn.MaxStarWidth;
                }
            }

            return result;
        }

        /// <summary>
        /// Validation for MinWidth: negative, NaN and positive infinity are rejected, and WPF
        /// throws ArgumentException on such a write. The default of 20 passes.
        /// </summary>
        private static bool CheckMinWidth(object v)
        {
            double val = (double)v;
            return !(val < 0) && !DoubleUtil.IsNaN(val) && !double.IsPositiveInfinity(val);
        }

        /// <summary>
        /// Validation for MaxWidth: negative and NaN are rejected, but positive infinity is allowed
        /// since it is the default.
        /// </summary>
        private static bool CheckMaxWidth(object v)
        {
            double val = (double)v;
            return !(val < 0) && !DoubleUtil.IsNaN(val);
        }

        /// <summary>
        /// Absolute widths ignore the assigned value and use their display width. The result is
        /// then clamped, with MinWidth checked first. MinWidth 20, MaxWidth 200 and a value of 250
        /// give 200. If MinWidth exceeds MaxWidth, as 300 against 200, a value of 250 gives 300.
        /// </summary>
        private static object OnCoerceActualWidth(DependencyObject d, object baseValue)
        {
            GridViewColumn column = (GridViewColumn)d;
            double value = (double)baseValue;
            double minWidth = column.MinWidth;
            double maxWidth = column.MaxWidth;

            GridViewLength columnWidth = column.Width;
            if (columnWidth.IsAbsolute)
            {
                value = columnWidth.DisplayValue;
            }

            if (value < minWidth)
            {
                value = minWidth;
            }
            else if (value > maxWidth)
            {
                value = maxWidth;
            }

            return value;
        }

        /// <summary>
        /// Gets or sets whether this column should be auto generated.
        /// </summary>
        public bool IsAutoGenerated { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates whether to include a column when tab key is pressed
        /// </summary>
        public GridViewTabStop TabStopMode
        {
            get
            {
                return (GridViewTabStop)this.GetValue(GridViewColumn.TabStopModeProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.TabStopModeProperty, value);
            }
        }

        /// <summary>
        /// This and the next two callbacks pass the change to GridViewDataControl's template-change
        /// handler and then notify cells or headers.
        /// </summary>
        internal static void OnFooterCellStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl.FixMemoryLeakOnDataTemplateChanged(d, e);
            OnNotifyCellPropertyChanged(d, e);
        }

        internal static void OnGroupFooterCellStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl.FixMemoryLeakOnDataTemplateChanged(d, e);
            OnNotifyCellPropertyChanged(d, e);
        }

        internal static void OnHeaderCellStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl.FixMemoryLeakOnDataTemplateChanged(d, e);
            OnNotifyColumnHeaderPropertyChanged(d, e);
        }

        /// <summary>
        /// HeaderCellStyle is resolved through GridViewPropertyUpdater together with the owner's
        /// ColumnHeaderStyle.
        /// </summary>
        private static object OnCoerceHeaderStyle(DependencyObject d, object baseValue)
        {
            GridViewColumn column = d as GridViewColumn;
            return GridViewPropertyUpdater.GetCoercedUpdatePropertyValue(column, baseValue, GridViewColumn.HeaderCellStyleProperty, column.DataControl, GridViewDataControl.ColumnHeaderStyleProperty);
        }

        /// <summary>
        /// Gets or sets the trigger information for the row in edit mode. Using this property overrides the EditTriggers property of the owner DataControl.
        /// </summary>
        public GridViewEditTriggers EditTriggers
        {
            get
            {
                return (GridViewEditTriggers)this.GetValue(GridViewColumn.EditTriggersProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.EditTriggersProperty, value);
            }
        }

        /// <summary>
        /// Only a local value on the column counts as an override. Even a local value equal to the
        /// default wins, and a value applied by a style is ignored because ReadLocalValue does not
        /// see it. Otherwise the owner's EditTriggers applies, or Default when there is no owner.
        /// </summary>
        internal GridViewEditTriggers GetEffectiveEditTriggers()
        {
            if (this.ReadLocalValue(GridViewColumn.EditTriggersProperty) != DependencyProperty.UnsetValue)
            {
                return this.EditTriggers;
            }
            else if (this.DataControl == null)
            {
                return GridViewEditTriggers.Default;
            }
            else
            {
                return this.DataControl.EditTriggers;
            }
        }

        private static void OnNotifyFrozenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as GridViewColumn).NotifyPropertyChanged(d, e, UpdateTarget.ColumnHeaders);
        }

        /// <summary>
        /// With an owner, the requested value is discarded: the column is frozen exactly when its
        /// DisplayIndex is below FrozenColumnCount. For example, with FrozenColumnCount 2, display
        /// indexes 0 and 1 are frozen and 2 is not. Without an owner the requested value stands.
        /// </summary>
        private static object OnCoerceIsFrozen(DependencyObject d, object baseValue)
        {
            var column = (GridViewColumn)d;
            var dataControl = column.DataControl;

            if (dataControl != null)
            {
                if (column.DisplayIndex < dataControl.FrozenColumnCount)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return baseValue;
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the style for the cell.
        /// </summary>
        public Style CellStyle
        {
            get
            {
                return (Style)this.GetValue(GridViewColumn.CellStyleProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.CellStyleProperty, value);
            }
        }

        /// <summary>
        /// Cell style changes pass through the template-change handler and then notify cells and
        /// the column itself.
        /// </summary>
        internal static void OnCellStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl.FixMemoryLeakOnDataTemplateChanged(d, e);
            OnNotifyCellPropertyChanged(d, e);
        }

        /// <summary>
        /// CellStyle is resolved through GridViewPropertyUpdater together with the owner's
        /// CellStyle.
        /// </summary>
        private static object OnCoerceCellStyle(DependencyObject d, object baseValue)
        {
            GridViewColumn column = d as GridViewColumn;
            return GridViewPropertyUpdater.GetCoercedUpdatePropertyValue(column, baseValue, GridViewColumn.CellStyleProperty, column.DataControl, GridViewDataControl.CellStyleProperty);
        }

        /// <summary>
        /// Gets or sets the DataTemplateSelector to use for discrete cell display.
        /// </summary>
        public DataTemplateSelector CellTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(GridViewColumn.CellTemplateSelectorProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.CellTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the DataTemplateSelector to use to obtain a cell edit template.
        /// </summary>
        public DataTemplateSelector CellEditTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(GridViewColumn.CellEditTemplateSelectorProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.CellEditTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Empty hook for derived columns to update an existing cell element when one of its
        /// dependency properties changes.
        /// </summary>
        protected internal virtual void RefreshCellElement(FrameworkElement element, DependencyProperty dependencyProperty)
        {
        }

        /// <summary>
        /// This methods instructs the owning GridViewDataControl to refresh content in this column.
        /// </summary>
        protected virtual void Refresh()
        {
            // Tells the owner that this column's cell content changed, refreshing only cells.
            // Without an owner it does nothing.
            if (this.DataControl != null)
            {
                this.DataControl.NotifyPropertyChanged(this, "Content", new DependencyPropertyChangedEventArgs(), UpdateTarget.Cells);
            }
        }

        /// <summary>
        /// Shared by every template and style selector property. Any selector change makes the
        /// owner's container generator refresh, so existing rows are rebuilt with the new selector.
        /// Nothing happens before the owner has a generator.
        /// </summary>
        private static void OnTemplateSelectorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var column = d as GridViewColumn;
            if (column != null && column.DataControl != null && column.DataControl.ItemContainerGenerator != null)
            {
                column.DataControl.ItemContainerGeneratorInternal.Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the template to use for discrete cell editing mode.
        /// </summary>
        public DataTemplate CellEditTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(GridViewColumn.CellEditTemplateProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.CellEditTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the template to use for discrete cell display.
        /// </summary>
        public DataTemplate CellTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(GridViewColumn.CellTemplateProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.CellTemplateProperty, value);
            }
        }

        /// <summary>
        /// Returns a FrameworkElement for a given cell. The GridViewColumn will not work properly if this method does not produce the correct element.
        /// </summary>
        public virtual FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            // CellTemplate wins over CellTemplateSelector, and the selector is asked only when no
            // template is set. When the selector returns null, the cell's content is cleared so a
            // previously generated element is not left behind, and null is returned.
            var cellTemplate = this.CellTemplate;
            if (cellTemplate == null && this.CellTemplateSelector != null)
            {
                cellTemplate = this.CellTemplateSelector.SelectTemplate(dataItem, cell);
                if (cellTemplate == null)
                {
                    cell.ClearValue(GridViewCell.ContentProperty);
                }
            }

            FrameworkElement element;
            if (cellTemplate != null)
            {
                if (this.GenerateElementFromCellTemplate(cell, cellTemplate, out element))
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Reuses the cell's existing element when its stamped hash code matches the template's,
        /// avoiding another LoadContent on every refresh. Empty content or a mismatched stamp loads
        /// a new element, which may be null if the template root is not a FrameworkElement. Content
        /// that is not a FrameworkElement yields false with a null element.
        /// </summary>
        internal bool GenerateElementFromCellTemplate(GridViewCell cell,
            DataTemplate template, out FrameworkElement element)
        {
            element = null;

            if (cell.Content == null)
            {
                // generate element
                FrameworkElement frameworkElement = GenerateElementWithHashCode(template);
                SetCurrentLanguage(frameworkElement, this.DataControl);
                element = frameworkElement;
                return true;
            }

            var cachedElement = cell.Content as FrameworkElement;
            if (cachedElement != null)
            {
                // object.Equals compares the boxed integers by value, so an element from the
                // current template passes and its content is kept.
                if (!object.Equals(GetElementHashCode(cachedElement), template.GetHashCode()))
                {
                    FrameworkElement frameworkElement = GenerateElementWithHashCode(template);
                    SetCurrentLanguage(frameworkElement, this.DataControl);
                    element = frameworkElement;
                    return true;
                }

                SetCurrentLanguage(cachedElement, this.DataControl);
                element = cachedElement;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads a new instance from the template and stamps it with the template's hash code, so
        /// later calls can recognise it. A root that is not a FrameworkElement is returned as null
        /// and not stamped.
        /// </summary>
        private static FrameworkElement GenerateElementWithHashCode(DataTemplate template)
        {
            var frameworkElement = template.LoadContent() as FrameworkElement;
            if (frameworkElement != null)
            {
                SetElementHashCode(frameworkElement, template.GetHashCode());
            }

            return frameworkElement;
        }

        /// <summary>
        /// Copies the owner's Language only when the element has no local Language, so a language
        /// set on the element itself is kept. Nothing happens without an owner or an element.
        /// </summary>
        private static void SetCurrentLanguage(FrameworkElement frameworkElement, FrameworkElement parentElement)
        {
            if (parentElement != null &&
                frameworkElement != null &&
                frameworkElement.ReadLocalValue(FrameworkElement.LanguageProperty) == DependencyProperty.UnsetValue)
            {
                frameworkElement.Language = parentElement.Language;
            }
        }

        internal static void SetElementHashCode(DependencyObject dependencyObject, int elementHashCode)
        {
            dependencyObject.SetValue(GridViewColumn.ElementHashCodeProperty, elementHashCode);
        }

        internal static int GetElementHashCode(DependencyObject dependencyObject)
        {
            return (int)dependencyObject.GetValue(GridViewColumn.ElementHashCodeProperty);
        }

        /// <summary>
        /// Walks up from the sender to the nearest GridViewDataControl. The exact name "LostFocus"
        /// triggers the owner's lost-focus handling; any other name marks the owner as containing
        /// focus. Senders that are not UIElements, or have no grid ancestor, are ignored.
        /// </summary>
        internal static void HandleFocusEvents(object sender, string routedEventName)
        {
            var uiElement = sender as UIElement;
            if (uiElement != null)
            {
                var dataControl = uiElement.ParentOfType<GridViewDataControl>();
                if (dataControl != null)
                {
                    if (routedEventName == "LostFocus")
                    {
                        dataControl.HandleLostFocus();
                    }
                    else
                    {
                        dataControl.ContainsFocus = true;
                    }
                }
            }
        }

        /// <summary>
        /// CreateCellEditElement is the method that creates the controls used to modify the data for this column.
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="dataItem"></param>
        /// <returns></returns>
        public virtual FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            // Mirrors CreateCellElement without the element cache: a template or selector result
            // is loaded fresh on every call, and a null selector result simply returns null.
            var cellEditTemplate = this.CellEditTemplate;
            if (cellEditTemplate == null && this.CellEditTemplateSelector != null)
            {
                cellEditTemplate = this.CellEditTemplateSelector.SelectTemplate(dataItem, cell);
            }

            if (cellEditTemplate != null)
            {
                return cellEditTemplate.LoadContent() as FrameworkElement;
            }

            return null;
        }

        /// <summary>
        /// Copies certain property values (not including auto-generated ones) from one GridViewColumn to another.
        /// </summary>
        /// <param name="source">The source GridViewColumn.</param>
        public virtual void CopyPropertiesFrom(GridViewColumn source)
        {
            // Copies through the public setters, so every change callback and coercion runs. A
            // copied Width is clamped by this column's own MinWidth and MaxWidth, which are not
            // copied. CellEditTemplate, GroupHeaderTemplate, DisplayIndex, Footer,
            // FooterTextAlignment, TextTrimming, FilterMemberPath, FilterMemberType,
            // IsReorderable, TabStopMode, EditTriggers and AggregateFunctions are left as they
            // were.
            this.GroupFooterTemplate = source.GroupFooterTemplate;
            this.ToolTipTemplate = source.ToolTipTemplate;
            this.CellTemplate = source.CellTemplate;
            this.IsFilterable = source.IsFilterable;
            this.ShowDistinctFilters = source.ShowDistinctFilters;
            this.ShowFieldFilters = source.ShowFieldFilters;
            this.IsFilteringDeferred = source.IsFilteringDeferred;
            this.ShowFilterButton = source.ShowFilterButton;
            this.TextDecorations = source.TextDecorations;
            this.Width = source.Width;
            this.SortingState = source.SortingState;
            this.SortingIndex = source.SortingIndex;
            this.IsSortable = source.IsSortable;
            this.IsGroupable = source.IsGroupable;
            this.CellStyle = source.CellStyle;
            this.HeaderCellStyle = source.HeaderCellStyle;
            this.TextAlignment = source.TextAlignment;
            this.HeaderTextAlignment = source.HeaderTextAlignment;
            this.TextWrapping = source.TextWrapping;
            this.IsCustomSortingEnabled = source.IsCustomSortingEnabled;
            this.Background = source.Background;
            this.IsVisible = source.IsVisible;
            this.UniqueName = source.UniqueName;
            this.Header = source.Header;
            this.IsReadOnly = source.IsReadOnly;
            this.IsResizable = source.IsResizable;
            this.FooterCellStyle = source.FooterCellStyle;
            this.GroupFooterCellStyle = source.GroupFooterCellStyle;
            this.CellTemplateSelector = source.CellTemplateSelector;
            this.CellEditTemplateSelector = source.CellEditTemplateSelector;
            this.GroupFooterTemplateSelector = source.GroupFooterTemplateSelector;
            this.GroupHeaderTemplateSelector = source.GroupHeaderTemplateSelector;
            this.ToolTipTemplateSelector = source.ToolTipTemplateSelector;
            this.CellStyleSelector = source.CellStyleSelector;
            this.GroupFooterCellStyleSelector = source.GroupFooterCellStyleSelector;
            this.GroupMemberPath = source.GroupMemberPath;
            this.SortMemberPath = source.SortMemberPath;
            this.GroupHeaderFormatString = source.GroupHeaderFormatString;
        }

        #region Dependency Properties

        /// <summary>
        /// Beyond the shared template handling and cell notification, the tooltip template also
        /// raises PropertyChanged, for listeners that watch the column object directly.
        /// </summary>
        private static void OnToolTipTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var column = d as GridViewColumn;

            GridViewDataControl.FixMemoryLeakOnDataTemplateChanged(d, e);
            OnNotifyCellPropertyChanged(d, e);
            column.OnPropertyChanged("ToolTipTemplate");
        }

        /// <summary>
        /// Gets or sets tooltip template for given cell.
        /// </summary>
        public DataTemplate ToolTipTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(GridViewColumn.ToolTipTemplateProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.ToolTipTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets DataTemplateSelector to use for tooltip templates.
        /// </summary>
        public DataTemplateSelector ToolTipTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(GridViewColumn.ToolTipTemplateSelectorProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.ToolTipTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the DataTemplateSelector to use to obtain a group footer template.
        /// </summary>
        public DataTemplateSelector GroupFooterTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(GridViewColumn.GroupFooterTemplateSelectorProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.GroupFooterTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the template to apply to the column's GroupFooter.
        /// </summary>
        public DataTemplate GroupFooterTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(GridViewColumn.GroupFooterTemplateProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.GroupFooterTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the DataTemplateSelector to use to obtain a group header template.
        /// </summary>
        public DataTemplateSelector GroupHeaderTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(GridViewColumn.GroupHeaderTemplateSelectorProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.GroupHeaderTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the template to apply to the column's groups header.
        /// </summary>
        /// <value>The group header template.</value>
        public DataTemplate GroupHeaderTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(GridViewColumn.GroupHeaderTemplateProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.GroupHeaderTemplateProperty, value);
            }
        }
        #endregion

        #region AggregateFunctions
        /// <summary>
        /// Gets the column level <see cref="AggregateFunction"/>s.
        /// </summary>
        public AggregateFunctionCollection AggregateFunctions
        {
            // Created on first access with both handlers attached once. Reading this property from
            // GetAggregateResults also creates the collection.
            get
            {
                if (this.aggregateFunctions == null)
                {
                    this.aggregateFunctions = new AggregateFunctionCollection();
                    this.aggregateFunctions.CollectionChanged += this.AggregateFunctions_CollectionChanged;
                    this.aggregateFunctions.ItemChanged += this.AggregateFunctions_ItemChanged;
                }

                return this.aggregateFunctions;
            }
        }

        /// <summary>
        /// Gets the <see cref="AggregateResult"/> collection of the given group which correspond to the AggregateFunctions of current instance.
        /// </summary>
        public IEnumerable<AggregateResult> GetAggregateResults(QueryableCollectionViewGroup group)
        {
            // Results are matched to this column's functions by FunctionName only and follow the
            // column's function order. For example, functions Sum and Count against group results
            // Count and Sum yield Sum then Count. A group with none of the names yields an empty
            // list.
            List<AggregateResult> aggregateResults = new List<AggregateResult>();

            foreach (AggregateFunction cellAggregate in this.AggregateFunctions)
            {
                foreach (AggregateResult result in group.AggregateResults)
                {
                    if (cellAggregate.FunctionName == result.FunctionName)
                    {
                        aggregateResults.Add(result);
                    }
                }
            }

            return aggregateResults;
        }

        /// <summary>
        /// Keeps every GroupDescriptor of the owner in line with this collection. Add, Remove and
        /// Replace work out which functions to add or remove; Move changes nothing. Without an
        /// owner no lists are computed and only the virtual hook runs.
        /// </summary>
        private void AggregateFunctions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IEnumerable<AggregateFunction> removedItems = null;
            IEnumerable<AggregateFunction> addedItems = null;

            if (this.DataControl != null)
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    addedItems = e.NewItems.OfType<AggregateFunction>();
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    removedItems = e.OldItems.OfType<AggregateFunction>();
                }
                else if (e.Action == NotifyCollectionChangedAction.Replace)
                {
                    removedItems = e.OldItems.OfType<AggregateFunction>();
                    addedItems = e.NewItems.OfType<AggregateFunction>();
                }
                else if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    // A reset clears each group descriptor's functions and refills them with the
                    // functions behind the owner's current AggregateResults, not from this
                    // column's collection.
                    foreach (var groupDesc in this.DataControl.GroupDescriptors.OfType<GroupDescriptor>())
                    {
                        groupDesc.AggregateFunctions.Clear();
                        List<AggregateFunction> sourceColumnAggregates = new List<AggregateFunction>();
                        foreach (AggregateResult result in this.DataControl.AggregateResults)
                        {
                            sourceColumnAggregates.Add(result.Function);
                        }

                        groupDesc.AggregateFunctions.AddRange(sourceColumnAggregates);
                    }
                }
            }

            if (removedItems != null)
            {
                foreach (var groupDescriptor in this.DataControl.GroupDescriptors.OfType<GroupDescriptor>())
                {
                    // Only functions the descriptor actually holds are removed, and only functions
                    // it lacks are added below, so repeated or overlapping changes do not
                    // duplicate entries.
                    groupDescriptor.AggregateFunctions.RemoveItems(removedItems.Where((aggregate) => groupDescriptor.AggregateFunctions.Contains(aggregate)));
                }
            }

            if (addedItems != null)
            {
                foreach (var groupDescriptor in this.DataControl.GroupDescriptors.OfType<GroupDescriptor>())
                {
                    groupDescriptor.AggregateFunctions.AddRange(addedItems.Where((aggregate) => !groupDescriptor.AggregateFunctions.Contains(aggregate)));
                }
            }

            // The virtual hook runs last, after the group descriptors have been updated.
            this.OnAggregateFunctionsCollectionChanged(e);
        }

        /// <summary>
        /// The virtual hook runs first. The property name then carries the item's position: a
        /// change to Caption on the item at index 1 is raised as "AggregateFunctions[1].Caption".
        /// </summary>
        private void AggregateFunctions_ItemChanged(object sender, ItemChangedEventArgs<AggregateFunction> e)
        {
            this.OnAggregateFunctionsItemChanged(e);

            int index = this.aggregateFunctions.IndexOf(e.Item);
            string propertyName = string.Format("AggregateFunctions[{0}].{1}", index, e.PropertyName);
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Called when the collection of <see cref="GridViewColumn"/> aggregate functions has changed.
        /// </summary>
        protected virtual void OnAggregateFunctionsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Called when an item in the <see cref="GridViewColumn"/> aggregate functions collection has changed.
        /// </summary>
        protected virtual void OnAggregateFunctionsItemChanged(ItemChangedEventArgs<AggregateFunction> e)
        {
        }
        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets a value indicating whether the column is reorderable via drag and drop.
        /// </summary>
        public bool IsReorderable
        {
            get
            {
                return (bool)this.GetValue(IsReorderableProperty);
            }
            set
            {
                this.SetValue(IsReorderableProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the column is frozen.
        /// </summary>
        public bool IsFrozen
        {
            get
            {
                return (bool)this.GetValue(IsFrozenProperty);
            }

            // Writes go through the read-only key but still pass OnCoerceIsFrozen, so with an
            // owner the stored value is always the DisplayIndex comparison.
            internal set
            {
                this.SetValue(IsFrozenPropertyKey, value);
            }
        }

        /// <summary>
        /// Raises PropertyChanged for the column's own listeners, then notifies cells.
        /// </summary>
        private static void OnTextDecorationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewColumn)d).OnPropertyChanged("TextDecorations");
            GridViewColumn.OnNotifyCellPropertyChanged(d, e);
        }

        /// <summary>
        /// Gets or sets TextDecorations  for the title of the column.
        /// </summary>
        public TextDecorationCollection TextDecorations
        {
            get
            {
                return (TextDecorationCollection)this.GetValue(GridViewColumn.TextDecorationsProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.TextDecorationsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the sorting state for this column.
        /// </summary>
        public SortingState SortingState
        {
            get
            {
                return (SortingState)this.GetValue(GridViewColumn.SortingStateProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.SortingStateProperty, value);
            }
        }

        /// <summary>
        /// Occurs when the sorting state of the column is changed.
        /// </summary>
        public event EventHandler<RadRoutedPropertyChangedEventArgs<SortingState>> SortingStateChanged
        {
            add
            {
                this.AddHandler(GridViewColumn.SortingStateChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewColumn.SortingStateChangedEvent, value);
            }
        }

        /// <summary>
        /// Gets or sets wheter this column is groupable via the <see cref="ColumnGroupsControl"/>.
        /// </summary>
        public bool IsGroupable
        {
            get
            {
                return (bool)this.GetValue(GridViewColumn.IsGroupableProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.IsGroupableProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the cell style selector used to obtain the cell style.
        /// </summary>
        public StyleSelector CellStyleSelector
        {
            get
            {
                return (StyleSelector)this.GetValue(CellStyleSelectorProperty);
            }
            set
            {
                this.SetValue(CellStyleSelectorProperty, value);
            }
        }

        /// <summary>
        /// True when any of the four cell appearance properties is set; a style selector or
        /// template selector alone is enough.
        /// </summary>
        internal bool HasCustomStyle
        {
            get
            {
                return this.CellStyle != null ||
                    this.CellStyleSelector != null ||
                    this.CellTemplate != null ||
                    this.CellTemplateSelector != null;
            }
        }

        /// <summary>
        /// Gets or sets whether this column is resizable via the <see cref="GridViewHeaderCell"/> Thumb
        /// </summary>
        public bool IsResizable
        {
            get
            {
                return (bool)this.GetValue(GridViewColumn.IsResizableProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.IsResizableProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the column can be sorted.
        /// </summary>
        public bool IsSortable
        {
            get
            {
                return (bool)this.GetValue(GridViewColumn.IsSortableProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.IsSortableProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style for the header in this column.
        /// </summary>
        public Style HeaderCellStyle
        {
            get
            {
                return (Style)this.GetValue(GridViewColumn.HeaderCellStyleProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.HeaderCellStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style for the footer cells contained in the current <see cref="GridViewColumn"/>.
        /// </summary>
        public Style FooterCellStyle
        {
            get
            {
                return this.GetValue(GridViewColumn.FooterCellStyleProperty) as Style;
            }
            set
            {
                this.SetValue(GridViewColumn.FooterCellStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style for the group footer cells contained in the current <see cref="GridViewColumn"/>.
        /// </summary>
        public Style GroupFooterCellStyle
        {
            get
            {
                return this.GetValue(GridViewColumn.GroupFooterCellStyleProperty) as Style;
            }
            set
            {
                this.SetValue(GridViewColumn.GroupFooterCellStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the StyleSelector to use for GroupFooterCell styling.
        /// </summary>
        public StyleSelector GroupFooterCellStyleSelector
        {
            get
            {
                return (StyleSelector)this.GetValue(GroupFooterCellStyleSelectorProperty);
            }
            set
            {
                this.SetValue(GroupFooterCellStyleSelectorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="TextAlignment"/> for the display text.
        /// </summary>
        public TextAlignment TextAlignment
        {
            get
            {
                return (TextAlignment)this.GetValue(GridViewColumn.TextAlignmentProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.TextAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="TextAlignment"/> for the text in the header.
        /// </summary>
        public TextAlignment HeaderTextAlignment
        {
            get
            {
                return (TextAlignment)this.GetValue(GridViewColumn.HeaderTextAlignmentProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.HeaderTextAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="TextAlignment"/> for the text in the footer.
        /// </summary>
        public TextAlignment FooterTextAlignment
        {
            get
            {
                return (TextAlignment)this.GetValue(GridViewColumn.FooterTextAlignmentProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.FooterTextAlignmentProperty, value);
            }
        }

        /// <summary>
        ///  Gets or sets the TextWrapping to use when displaying values in this column.
        /// </summary>
        public TextWrapping TextWrapping
        {
            get
            {
                return (TextWrapping)this.GetValue(GridViewColumn.TextWrappingProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.TextWrappingProperty, value);
            }
        }

        private static void OnTextTrimmingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn column = (GridViewColumn)d;
            column.OnPropertyChanged("TextTrimming");
            OnNotifyCellPropertyChanged(d, e);
        }

        /// <summary>
        /// Gets or sets the text trimming used when displaying values in this column.
        /// </summary>
        public TextTrimming TextTrimming
        {
            get
            {
                return (TextTrimming)this.GetValue(GridViewColumn.TextTrimmingProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.TextTrimmingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to disable native Sort and invoke Sorting and Sorted events. The default is False.
        /// </summary>
        public bool IsCustomSortingEnabled
        {
            get
            {
                return (bool)this.GetValue(GridViewColumn.IsCustomSortingEnabledProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.IsCustomSortingEnabledProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// The routed event is raised with the old and new states before headers are notified.
        /// </summary>
        private static void OnSortingStatedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var column = (GridViewColumn)sender;
            column.RaiseSortingStateChangedEvent((SortingState)e.OldValue, (SortingState)e.NewValue);
            GridViewColumn.OnNotifyColumnHeaderPropertyChanged(column, e);
        }

        /// <summary>
        /// SortingStateChangedEvent is registered with bubbling routing, so handlers on elements
        /// above the column also receive it.
        /// </summary>
        private void RaiseSortingStateChangedEvent(SortingState oldValue, SortingState newValue)
        {
            var eventArgs = new RadRoutedPropertyChangedEventArgs<SortingState>(oldValue, newValue);
            eventArgs.RoutedEvent = GridViewColumn.SortingStateChangedEvent;
            this.RaiseEvent(eventArgs);
        }

        /// <summary>
        /// Footer changes raise PropertyChanged and then notify cells and the column.
        /// </summary>
        private static void FooterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as GridViewColumn).OnPropertyChanged("Footer");
            OnNotifyCellPropertyChanged(d, e);
        }

        /// <summary>
        /// Header changes raise PropertyChanged and then notify headers and the column.
        /// </summary>
        private static void HeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn column = d as GridViewColumn;
            column.OnPropertyChanged("Header");
            GridViewColumn.OnNotifyColumnHeaderPropertyChanged(d, e);
        }

        /// <summary>
        /// Gets the GridViewColumn that a FieldDescriptor corresponds to, null if this cannot be done.
        /// </summary>
        public static GridViewColumn GetGridViewColumn(IFieldDescriptor fieldDescriptor)
        {
            // A plain type test: any field descriptor that is not a GridViewColumn gives null.
            return fieldDescriptor as GridViewColumn;
        }

        /// <summary>
        /// Gets or sets the background brush for this column's GridViewDataCells.
        /// </summary>
        public Brush Background
        {
            get
            {
                return (Brush)this.GetValue(GridViewColumn.BackgroundProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.BackgroundProperty, value);
            }
        }

        /// <summary>
        /// <see cref="GridViewColumn"/> initialization reaction.
        /// </summary>
        /// <param name="e">The e.</param>
        protected override void OnInitialized(EventArgs e)
        {
            // After initialization the default style key is resolved against the owner's theme,
            // and Width is resolved once, since UpdateProperties skips Width until this point.
            base.OnInitialized(e);
            this.ResetDefaultStyleKey();
            GridViewPropertyUpdater.UpdateProperty(this, GridViewColumn.WidthProperty);
        }

        /// <summary>
        /// Uses the owner's theme when there is an owner and none otherwise; the key also depends
        /// on the runtime column type, so derived columns get their own default style.
        /// </summary>
        internal void ResetDefaultStyleKey()
        {
            this.DefaultStyleKey = ThemeResourceKey.GetDefaultStyleKey(
                this.DataControl != null ? StyleManager.GetTheme(this.DataControl) : null,
                this.GetType());
        }

        /// <summary>
        /// Gets or sets a value indicating whether the column is visible. 
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return (bool)this.GetValue(GridViewColumn.IsVisibleProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.IsVisibleProperty, value);
            }
        }

        /// <summary>
        /// Visibility affects the row presenters, the column collection and the header presenter.
        /// The virtual OnIsVisibleChanged runs after the notification, so derived columns react
        /// after the grid has been told.
        /// </summary>
        private static void IsVisibleChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn column = target as GridViewColumn;
            column.NotifyPropertyChanged(target, e, UpdateTarget.CellsPresenter | UpdateTarget.ColumnCollection | UpdateTarget.ColumnHeadersPresenter);
            if (column != null)
            {
                column.OnIsVisibleChanged();
            }
        }

        /// <summary>
        /// Base behaviour only raises PropertyChanged; derived columns can extend it.
        /// </summary>
        internal virtual void OnIsVisibleChanged()
        {
            this.OnPropertyChanged("IsVisible");
        }

        private static void BackgroundChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn gridViewColumn = target as GridViewColumn;
            gridViewColumn.NotifyPropertyChanged(target, e, UpdateTarget.Cells);
        }

        #region IFieldDescriptor Members

        /// <summary>
        /// Gets or sets the unique name of this column.
        /// </summary>
        public virtual string UniqueName
        {
            // Plain auto-property: changes raise no notification.
            get;
            set;
        }

        /// <summary>
        ///  Gets the property path used for the sorting and filtering operations.
        /// </summary>
        /// <returns>String property path.</returns>
        public virtual string SortMemberPath
        {
            // Only real changes raise PropertyChanged. Unlike FilterMemberPath, nothing else is
            // refreshed.
            get
            {
                return this.sortMemberPath;
            }
            set
            {
                if (value != this.sortMemberPath)
                {
                    this.sortMemberPath = value;
                    this.OnPropertyChanged("SortMemberPath");
                }
            }
        }

        /// <summary>
        /// This and EffectiveSortMemberType feed CreateSortKeyExpression. The base member type is
        /// object; derived columns can return a more specific path or type.
        /// </summary>
        internal virtual string EffectiveSortMemberPath
        {
            get
            {
                return this.SortMemberPath;
            }
        }

        internal virtual Type EffectiveSortMemberType
        {
            get
            {
                return typeof(object);
            }
        }

        /// <summary>
        /// Gets or sets the property path used for the groping operations.
        /// </summary>
        /// <returns>The member path of the column. It is used for grouping operation</returns>
        public virtual string GroupMemberPath
        {
            get
            {
                return this.groupMemberPath;
            }
            set
            {
                if (value != this.groupMemberPath)
                {
                    this.groupMemberPath = value;
                    this.OnPropertyChanged("GroupMemberPath");
                }
            }
        }

        /// <summary>
        /// This and EffectiveGroupMemberType feed CreateGroupKeyExpression, with object as the base
        /// member type.
        /// </summary>
        internal virtual string EffectiveGroupMemberPath
        {
            get
            {
                return this.GroupMemberPath;
            }
        }

        internal virtual Type EffectiveGroupMemberType
        {
            get
            {
                return typeof(object);
            }
        }

        #endregion

        /// <summary>
        /// The footer text block content.
        /// </summary>
        public object Footer
        {
            get { return this.GetValue(GridViewColumn.FooterProperty); }
            set { this.SetValue(GridViewColumn.FooterProperty, value); }
        }

        /// <summary>
        /// The header content.
        /// </summary>
        public virtual object Header
        {
            get { return this.GetValue(GridViewColumn.HeaderProperty); }
            set { this.SetValue(GridViewColumn.HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether this column allows cells to be edited.
        /// </summary>
        public virtual bool IsReadOnly
        {
            get
            {
                return (bool)this.GetValue(GridViewColumn.IsReadOnlyProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.IsReadOnlyProperty, value);
            }
        }

        /// <summary>
        /// Creates a new ContentControl control designed to be used as the header for this GridViewColumn.
        /// </summary>
        /// <returns></returns>
        public virtual ContentControl CreateField()
        {
            // The base column supplies no header field; derived columns may override.
            return null;
        }

        /// <summary>
        /// Gets the GridViewDataControl that contains this GridViewColumn.
        /// </summary>
        public GridViewDataControl DataControl
        {
            // Null when no owner was assigned, when null was assigned, or when the owner has been
            // collected.
            get
            {
                if (this.dataControlReference != null && this.dataControlReference.IsAlive)
                {
                    return this.dataControlReference.Target as GridViewDataControl;
                }
                return null;
            }
            internal set
            {
                GridViewDataControl oldDataControl = null;
                if (this.dataControlReference != null && this.dataControlReference.IsAlive)
                {
                    oldDataControl = this.dataControlReference.Target as GridViewDataControl;
                }

                // Assigning the current owner again does nothing, so registration and data refresh
                // run once per actual change.
                if (oldDataControl == value)
                {
                    return;
                }

                this.dataControlReference = new WeakReference(value);
                // Read back from the new reference; the assigned value is still held by the
                // parameter, so this is the same object or null.
                GridViewDataControl newDataControl = this.dataControlReference.Target as GridViewDataControl;

                // Owner bookkeeping runs before PropertyChanged, so listeners see a column already
                // registered with its new owner.
                this.OnOwnerChanged(oldDataControl, newDataControl);

                this.OnPropertyChanged(new PropertyChangedEventArgs("DataControl"));
                if (newDataControl != null && !this.IsAutoGenerated)
                {
                    this.RefreshDataRelatedProperties();
                }
            }
        }

        /// <summary>
        /// This method is called when the cell is preparing for edit.
        /// </summary>
        /// <param name="editingElement">The editing element.</param>
        /// <param name="editingEventArgs">The editing event args.</param>
        /// <returns>
        /// The cell value.
        /// </returns>
        protected internal virtual object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            // The base column only prepares a text box, if there is one, and reports no cell
            // value.
            HandleTextBoxCase(editingElement, editingEventArgs);
            return null;
        }

        /// <summary>
        /// Looks for a TextBox in the editing element itself, or else its first TextBox descendant.
        /// Typed input replaces the text and puts the caret after it, so typing "7" gives Text "7"
        /// with the caret at 1. A mouse click puts the caret at the click point when possible;
        /// every other case selects all. Returns whether a text box was found and focused.
        /// </summary>
        internal static bool HandleTextBoxCase(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            TextBox textBox = editingElement as TextBox;

            if (textBox == null)
            {
                textBox = editingElement.ChildrenOfType<TextBox>().FirstOrDefault();
            }

            if (textBox != null)
            {
                if (editingEventArgs is TextCompositionEventArgs)
                {
                    textBox.Text = (editingEventArgs as TextCompositionEventArgs).Text;
                    textBox.Select((editingEventArgs as TextCompositionEventArgs).Text.Length, 0);
                }
                else
                {
                    if (!(editingEventArgs is MouseButtonEventArgs) || !PlaceCaretOnTextBox(textBox, Mouse.GetPosition(textBox)))
                    {
                        textBox.SelectAll();
                    }
                }

                GridViewBoundColumnBase.SetFocusToElement(textBox);
                return true;
            }
            return false;
        }

        /// <summary>
        /// GetCharacterIndexFromPoint with snapToText false returns -1 for a point not over a
        /// character, which sends the caller to select-all instead.
        /// </summary>
        private static bool PlaceCaretOnTextBox(TextBox textBox, Point position)
        {
            int characterIndex = textBox.GetCharacterIndexFromPoint(position, false);
            if (characterIndex >= 0)
            {
                textBox.Select(characterIndex, 0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A read-only owner makes every column read-only, whatever the column's own IsReadOnly.
        /// </summary>
        internal bool IsColumnReadOnly()
        {
            if (this.DataControl != null && this.DataControl.IsReadOnly)
            {
                return true;
            }

            return this.IsReadOnly;
        }

        /// <summary>
        /// Gets a value indicating whether this GridViewColumn can be edited for a given data object.
        /// </summary>
        /// <returns>
        /// True if this GridViewColumn may be edited, false otherwise.
        /// </returns>
        public virtual bool CanEdit(object item)
        {
            // The base column is editable only with an edit template or edit template selector;
            // derived columns can override this.
            if (this.IsColumnReadOnly())
            {
                return false;
            }

            if (this.CellEditTemplate != null || this.CellEditTemplateSelector != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sorting is considered available if this column is sortable via UI (i.e. ...IsSortable == true), the owner supports sorting (i.e. ...Items.CanSort == true) and the column has a valid way to obtain its values - either via SortMemberPath or via custom Sorting event handling (i.e. ...IsCustomSortingEnabled == true).
        /// </summary>
        /// <returns></returns>
        public virtual bool CanSort()
        {
            // Custom sorting returns true before any other check, even when IsSortable is false or
            // the owner's items cannot sort. Otherwise an owner that cannot sort blocks sorting,
            // and the column needs IsSortable plus a non-empty sort member path. A column with no
            // owner passes the owner check.
            if (this.IsCustomSortingEnabled)
            {
                return true;
            }

            if (this.DataControl != null
                && this.DataControl.Items.CanSort == false)
            {
                return false;
            }

            return this.IsSortable && string.IsNullOrEmpty(this.EffectiveSortMemberPath) == false;
        }

        /// <summary>
        /// Grouping is considered available if <see cref="GridViewColumn.IsGroupable"/> is true and the <see cref="GridViewColumn.EffectiveGroupMemberPath"/> is not null or empty string.
        /// </summary>
        /// <returns></returns>
        public virtual bool CanGroup()
        {
            // Needs IsGroupable and a non-empty effective group member path; no owner check is
            // made.
            return this.IsGroupable && string.IsNullOrEmpty(this.EffectiveGroupMemberPath) == false;
        }

        /// <summary>
        /// Called when the <see cref="DataControl"/> is changed.
        /// </summary>
        /// <param name="oldOwner">The old owner.</param>
        /// <param name="newOwner">The new owner.</param>
        internal virtual void OnOwnerChanged(GridViewDataControl oldOwner, GridViewDataControl newOwner)
        {
            // The old owner forgets the column before the new one registers it. The filter
            // listener is reattached only when there is a new owner.
            if (oldOwner != null)
            {
                oldOwner.ColumnRemoved(this);
            }

            if (newOwner != null)
            {
                newOwner.ColumnAdded(this);
            }

            if (newOwner != null)
            {
                this.AttachToOwnerFilterDescriptorsCollectionChanged();
            }
        }

        /// <summary>
        /// True only when the property's base value comes from its metadata default; a coerced
        /// value still reports its underlying base source.
        /// </summary>
        internal static bool HasDefaultValue(DependencyProperty property, GridViewColumn column)
        {
            return DependencyPropertyHelper.GetValueSource(column, property).BaseValueSource == BaseValueSource.Default;
        }

        private static void OnHeaderTextAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn column = (GridViewColumn)d;
            column.OnPropertyChanged("HeaderTextAlignment");
            GridViewColumn.OnNotifyColumnHeaderPropertyChanged(d, e);
        }

        private static void OnFooterTextAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn column = (GridViewColumn)d;
            column.OnPropertyChanged("FooterTextAlignment");
            GridViewColumn.OnNotifyCellPropertyChanged(d, e);
        }

        private static void OnTextAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn column = (GridViewColumn)d;
            column.OnPropertyChanged("TextAlignment");
            GridViewColumn.OnNotifyCellPropertyChanged(d, e);
        }

        private static void OnTextWrappingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn column = (GridViewColumn)d;
            column.OnPropertyChanged("TextWrapping");
            GridViewColumn.OnNotifyCellPropertyChanged(d, e);
        }

        /// <summary>
        /// Gets or sets the display index of the column.
        /// </summary>
        public int DisplayIndex
        {
            get
            {
                return (int)this.GetValue(GridViewColumn.DisplayIndexProperty);
            }
            set
            {
                this.SetValue(GridViewColumn.DisplayIndexProperty, value);
            }
        }

        /// <summary>
        /// The column collection is asked to check the requested index, but the value itself is
        /// returned unchanged.
        /// </summary>
        private static object OnCoerceDisplayIndex(DependencyObject d, object baseValue)
        {
            GridViewColumn column = (GridViewColumn)d;
            if (column.DataControl != null && column.DataControl.InternalColumns != null)
            {
                column.DataControl.InternalColumns.CheckDisplayIndex(column, (int)baseValue);
            }

            return baseValue;
        }

        private static void DisplayIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewColumn)d).NotifyPropertyChanged(d, e, GetDisplayIndexUpdateTarget());
        }

        /// <summary>
        /// Display index changes touch every part of the grid layout; the Columns flag also makes
        /// NotifyPropertyChanged re-coerce IsFrozen.
        /// </summary>
        private static UpdateTarget GetDisplayIndexUpdateTarget()
        {
            return UpdateTarget.Cells |
                UpdateTarget.CellsPresenter |
                UpdateTarget.Columns |
                UpdateTarget.ColumnCollection |
                UpdateTarget.ColumnHeaders |
                UpdateTarget.ColumnHeadersPresenter;
        }

        /// <summary>
        /// Gets the content that should be copied for the cell.
        /// </summary>
        /// <returns>The value that should be copied for this item in the Clipboard.</returns>
        public virtual object OnCopyingCellClipboardContent(object item)
        {
            return null;
        }

        /// <summary>
        /// Passes the value in to the cell.
        /// </summary>
        public virtual void OnPastingCellClipboardContent(object item, object value)
        {
        }

        internal virtual Expression CreateSortKeyExpression(ParameterExpression parameterExpression, ExpressionBuilderOptions options)
        {
            MemberAccessExpressionBuilderBase builder = CreateBuilder(parameterExpression, this.EffectiveSortMemberType, this.EffectiveSortMemberPath, options);
            return builder.CreateMemberAccessExpression();
        }

        internal virtual Expression CreateGroupKeyExpression(ParameterExpression parameterExpression, ExpressionBuilderOptions options)
        {
            MemberAccessExpressionBuilderBase builder = CreateBuilder(parameterExpression, this.EffectiveGroupMemberType, this.EffectiveGroupMemberPath, options);
            return builder.CreateMemberAccessExpression();
        }

        /// <summary>
        /// Builds a member accessor for the item parameter's type, using the given member type and
        /// path. The caller's options are copied into it, so the sort and group key expressions
        /// share the same settings.
        /// </summary>
        private static MemberAccessExpressionBuilderBase CreateBuilder(ParameterExpression expression, Type memberType, string memberName, ExpressionBuilderOptions options)
        {
            MemberAccessExpressionBuilderBase memberAccessBuilder = ExpressionBuilderFactory.MemberAccess(expression.Type, memberType, memberName);
            memberAccessBuilder.ParameterExpression = expression;
            memberAccessBuilder.Options.CopyFrom(options);

            return memberAccessBuilder;
        }

        /// <summary>
        /// Gets or sets the formatting to use for displayed groups.
        /// </summary>
        public string GroupHeaderFormatString
        {
            get
            {
                return this.groupHeaderFormatString;
            }
            set
            {
                if (this.groupHeaderFormatString != value)
                {
                    this.groupHeaderFormatString = value;
                    this.OnPropertyChanged("GroupHeaderFormatString");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the column group the column belongs to.
        /// </summary>
        public string ColumnGroupName { get; set; }

        /// <summary>
        /// An empty or null GroupHeaderFormatString falls back to "{0}", which shows the group key
        /// as is; "Region: {0}" with key North gives "Region: North".
        /// </summary>
        internal virtual string EffectiveGroupHeaderFormatString
        {
            get
            {
                if (!string.IsNullOrEmpty(this.GroupHeaderFormatString))
                {
                    return this.GroupHeaderFormatString;
                }

                return "{0}";
            }
        }

        /// <summary>
        /// The base header is the group's key; derived columns may present it differently.
        /// </summary>
        internal virtual object GetGroupHeader(IGroup group)
        {
            return group.Key;
        }

        /// <summary>
        /// This method is invoked when a property on the object bound to a DataContext corresponding to a CellsPresenter occupied by this GridViewColumn is changed.
        /// </summary>
        /// <param name="affectedCell"></param>
        /// <param name="propertyName"></param>
        internal virtual void OnDataItemPropertyChanged(GridViewCellBase affectedCell, string propertyName)
        {
        }

        /// <summary>
        /// Rediscovers the filtering type first, since the rest depends on it. Boolean and nullable
        /// boolean types turn ShowFieldFilters off; nothing here turns it back on. Reading
        /// ColumnFilterDescriptor creates it if needed, so the null check only skips the refresh
        /// when the factory returns null.
        /// </summary>
        internal virtual void RefreshDataRelatedProperties()
        {
            this.DiscoverFilteringType();

            if (this.EffectiveFilteringType == typeof(bool) || this.EffectiveFilteringType == typeof(bool?))
            {
                this.ShowFieldFilters = false;
            }

            if (this.ColumnFilterDescriptor != null)
            {
                this.ColumnFilterDescriptor.Refresh();
            }
        }

        /// <summary>
        /// The owner's item properties are searched first, by name ignoring case, so "customerName"
        /// matches a property CustomerName. Otherwise the item type is inspected directly, except
        /// when it is unknown, object or dynamic, or the path is not a valid property path.
        /// </summary>
        internal ItemPropertyInfo GetItemPropertyInfo(string propertyName)
        {
            ItemPropertyInfo info = null;

            info = this.GetItemPropertyInfoFromDataControl(propertyName);

            if (info == null && this.ItemType != null && this.ItemType != typeof(object) && !this.ItemType.IsDynamic())
            {
                Type type = this.ItemType;
                if (type != null && propertyName.IsPropertyPathValid())
                {
                    info = ItemPropertyInfoHelper.GetItemProperty(propertyName, type);
                }
            }

            return info;
        }

        /// <summary>
        /// Gets the type of the items in the data control's ItemsSource.
        /// </summary>
        /// <returns></returns>
        public virtual Type ItemType
        {
            // The element type of the owner's items; null without an owner.
            get
            {
                if (this.DataControl != null)
                {
                    return this.DataControl.Items.ElementType;
                }
                return null;
            }
        }

        private ItemPropertyInfo GetItemPropertyInfoFromDataControl(string propertyName)
        {
            ReadOnlyCollection<ItemPropertyInfo> info;
            if (this.DataControl != null)
            {
                info = this.DataControl.Items.ItemProperties;
                if (info != null)
                {
                    // Takes the first property whose name matches ignoring case. The path is
                    // compared as a whole name, so a nested path matches only a property whose
                    // name equals it.
                    return info.FirstOrDefault(i => string.Equals(i.Name, propertyName, StringComparison.OrdinalIgnoreCase));
                }
            }

            return null;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the column stays visible when the data is grouped by it.
        /// </summary>
        public bool ShowColumnWhenGrouped
        {
            get
            {
                return (bool)this.GetValue(ShowColumnWhenGroupedProperty);
            }
            set
            {
                this.SetValue(ShowColumnWhenGroupedProperty, value);
            }
        }

        /// <summary>
        /// Acts only while the owner's items are grouped by a ColumnGroupDescriptor for this
        /// column. Hiding records the column's original visibility through the owner before
        /// IsVisible is set to false. Showing sets IsVisible to true directly.
        /// </summary>
        private static void OnShowColumnWhenGrouped(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            GridViewColumn column = obj as GridViewColumn;
            if (column != null && column.DataControl != null && column.DataControl.Items != null && column.DataControl.Items.IsGrouped)
            {
                if (column.DataControl.Items.GroupDescriptors != null)
                {
                    ColumnGroupDescriptor columnGroup = column.DataControl.Items.GroupDescriptors.OfType<ColumnGroupDescriptor>().Where(c => c.Column == column).FirstOrDefault();
                    if (columnGroup != null)
                    {
                        if (column.DataControl != null && !(bool)args.NewValue)
                        {
                            column.DataControl.UpdateOriginalIsVisibleState(columnGroup);
                        }
                        column.IsVisible = (bool)args.NewValue;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the index of the column in sorting procedure.
        /// </summary>
        public int SortingIndex
        {
            // Defaults to -1 and can only be written internally through its read-only key.
            get 
            {
                return (int)this.GetValue(SortingIndexProperty);
            }
            internal set
            {
                this.SetValue(SortingIndexPropertyKey, value);
            }
        }

        /// <summary>
        /// Input on the column starts an edit on the owner with the event args; without an owner it
        /// is ignored.
        /// </summary>
        internal virtual void OnInput(RoutedEventArgs args)
        {
            if (this.DataControl != null)
            {
                this.DataControl.BeginEdit(args);
            }
        }
    }
}
