/*
 * Registers the grid control's dependency properties, attached properties, read-only property keys
 * and routed events, with their default values and the change, coercion and validation methods WPF
 * calls for them. Each registration returns an identifier that is assigned to a static member of
 * the partial class. Instance code then reads and writes values and raises events through those
 * identifiers. Many properties share one change callback, so a handler such as
 * AppearancePropertyChanged runs when any property wired to it changes. After the registrations,
 * the constructor overrides the keyboard navigation and default style metadata for the type, which
 * lets Tab move out past the grid's first and last cells. It then calls RegisterCommands.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.GridView.Commands;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents a data control that presents the data in grid like fashion. This class allows you to move outside of its borders when Tabbing is applied on last and first cells.
    /// </summary>
    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, Telerik.Windows.Controls.IScrollingInfo, IDataControl, Telerik.Windows.Data.IWeakEventListener<System.ComponentModel.PropertyChangedEventArgs>, Telerik.Windows.Data.IWeakEventListener<System.ComponentModel.DataErrorsChangedEventArgs>
    {
        /// <summary>
        /// The runtime runs this constructor once, before the first instance is created or any
        /// static member is used. Constants and static field initializers of the class, such as
        /// DefaultRowHeight and the property name fields, already hold their values by then. WPF
        /// throws if the same name is registered twice for the same owner type, so each name may
        /// appear only once across all registrations of this class.
        /// </summary>
        static GridViewDataControl()
        {
            // ClipboardCopyMode and ClipboardPasteMode both default to Cells and share
            // OnClipboardModesChanged. That one callback runs whenever either mode changes and can
            // tell them apart only through the Property carried in its event arguments.
            ClipboardCopyModeProperty = DependencyProperty.Register("ClipboardCopyMode", typeof(GridViewClipboardCopyMode), typeof(GridViewDataControl), new PropertyMetadata(GridViewClipboardCopyMode.Cells, OnClipboardModesChanged));
            ClipboardPasteModeProperty = DependencyProperty.Register("ClipboardPasteMode", typeof(GridViewClipboardPasteMode), typeof(GridViewDataControl), new PropertyMetadata(GridViewClipboardPasteMode.Cells, OnClipboardModesChanged));

            // The four grid-level clipboard events bubble from the grid up through its ancestors.
            // Copying and Pasting carry GridViewClipboardEventArgs, while Copied and Pasted carry
            // only RadRoutedEventArgs.
            CopyingEvent = EventManager.RegisterRoutedEvent("Copying", RoutingStrategy.Bubble, typeof(EventHandler<GridViewClipboardEventArgs>), typeof(GridViewDataControl));
            CopiedEvent = EventManager.RegisterRoutedEvent("Copied", RoutingStrategy.Bubble, typeof(EventHandler<RadRoutedEventArgs>), typeof(GridViewDataControl));
            PastingEvent = EventManager.RegisterRoutedEvent("Pasting", RoutingStrategy.Bubble, typeof(EventHandler<GridViewClipboardEventArgs>), typeof(GridViewDataControl));
            PastedEvent = EventManager.RegisterRoutedEvent("Pasted", RoutingStrategy.Bubble, typeof(EventHandler<RadRoutedEventArgs>), typeof(GridViewDataControl));

            // The per-cell clipboard events also bubble, but they carry
            // GridViewCellClipboardEventArgs, a different argument type from the grid-level
            // Copying and Pasting events.
            CopyingCellClipboardContentEvent = EventManager.RegisterRoutedEvent("CopyingCellClipboardContent", RoutingStrategy.Bubble, typeof(EventHandler<GridViewCellClipboardEventArgs>), typeof(GridViewDataControl));
            PastingCellClipboardContentEvent = EventManager.RegisterRoutedEvent("PastingCellClipboardContent", RoutingStrategy.Bubble, typeof(EventHandler<GridViewCellClipboardEventArgs>), typeof(GridViewDataControl));

            // Metadata built from only a callback leaves the default at the type's default, here
            // null, so no group header template is set until one is assigned;
            // HierarchyChildTemplate further down uses the same callback.
            GroupHeaderTemplateProperty = DependencyProperty.Register("GroupHeaderTemplate", typeof(DataTemplate), typeof(GridViewDataControl), new PropertyMetadata(new PropertyChangedCallback(GridViewDataControl.FixMemoryLeakOnDataTemplateChanged)));
            // The default is read from DefaultRowHeight at registration and stored in the
            // metadata, so it is fixed once this line runs and every grid without its own
            // RowHeight starts from that number.
            RowHeightProperty = DependencyProperty.Register("RowHeight", typeof(double), typeof(GridViewDataControl), new PropertyMetadata(DefaultRowHeight, AppearancePropertyChanged));
            RowIndicatorVisibilityProperty = DependencyProperty.Register("RowIndicatorVisibility", typeof(Visibility), typeof(GridViewDataControl), new PropertyMetadata(Visibility.Visible));
            FrozenColumnsSplitterVisibilityProperty = DependencyProperty.Register("FrozenColumnsSplitterVisibility", typeof(Visibility), typeof(GridViewDataControl), new PropertyMetadata(Visibility.Visible));
            // ShowInsertRow defaults to false and NewRowPosition to None, and each has its own
            // change callback.
            ShowInsertRowProperty = DependencyProperty.Register("ShowInsertRow", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false, OnShowInsertRowChanged));
            NewRowPositionProperty = DependencyProperty.Register("NewRowPosition", typeof(GridViewNewRowPosition), typeof(GridViewDataControl), new PropertyMetadata(GridViewNewRowPosition.None, OnNewRowPositionChanged));

            // Deleting and Deleted bubble like the clipboard events, each with its own argument
            // type.
            DeletingEvent = EventManager.RegisterRoutedEvent("Deleting", RoutingStrategy.Bubble, typeof(EventHandler<GridViewDeletingEventArgs>), typeof(GridViewDataControl));
            DeletedEvent = EventManager.RegisterRoutedEvent("Deleted", RoutingStrategy.Bubble, typeof(EventHandler<GridViewDeletedEventArgs>), typeof(GridViewDataControl));
            CanUserResizeRowsProperty = DependencyProperty.Register("CanUserResizeRows", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false, AppearancePropertyChanged));
            // CurrentColumn goes through DependencyPropertyExtensions rather than
            // DependencyProperty directly, and its metadata carries a coerce callback besides the
            // change callback. WPF passes each proposed value through a coerce callback before the
            // change callback sees the result.
            CurrentColumnProperty = DependencyPropertyExtensions.Register("CurrentColumn", typeof(GridViewColumn), typeof(GridViewDataControl), new PropertyMetadata(null, new PropertyChangedCallback(GridViewDataControl.CurrentColumnChanged), new CoerceValueCallback(GridViewDataControl.CurrentColumnCoerce)));
            ValidatesOnDataErrorsProperty = DependencyProperty.Register("ValidatesOnDataErrors", typeof(GridViewValidationMode), typeof(GridViewDataControl), new PropertyMetadata(GridViewValidationMode.Default));
            // CellUnloaded and CellLoaded use the Direct strategy, so only handlers attached to
            // the raising element receive them; unlike the bubbling clipboard and delete events,
            // they do not travel up the tree.
            CellUnloadedEvent = EventManager.RegisterRoutedEvent("CellUnloaded", RoutingStrategy.Direct, typeof(EventHandler<CellEventArgs>), typeof(GridViewDataControl));
            CellLoadedEvent = EventManager.RegisterRoutedEvent("CellLoaded", RoutingStrategy.Direct, typeof(EventHandler<CellEventArgs>), typeof(GridViewDataControl));
            // newItemPlaceholder gets a fresh object that equals no other object, so a comparison
            // against it can match only this one instance.
            newItemPlaceholder = new object();

            AutoGenerateColumnsProperty = DependencyProperty.Register("AutoGenerateColumns", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true, OnAutoGenerateColumnsChanged));
            ActionOnLostFocusProperty = DependencyProperty.Register("ActionOnLostFocus", typeof(ActionOnLostFocus), typeof(GridViewDataControl), new PropertyMetadata(ActionOnLostFocus.None));
            // IsReadOnly takes its default from BooleanBoxes instead of a bool literal, as does
            // CanUserDeleteRows below; the other bool properties pass literals, which the compiler
            // boxes.
            IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(BooleanBoxes.FalseBox, OnIsReadOnlyChanged));
            CanUserFreezeColumnsProperty = DependencyProperty.Register("CanUserFreezeColumns", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true, OnCanUserFreezeColumnsPropertyChanged));
            EditTriggersProperty = DependencyProperty.Register("EditTriggers", typeof(GridViewEditTriggers), typeof(GridViewDataControl), new PropertyMetadata(GridViewEditTriggers.Default));
            // GroupCount starts at 0. WPF calls OnGroupCountChanged only when the effective value
            // actually changes, so setting the same count again does not invoke it.
            GroupCountProperty = DependencyProperty.Register("GroupCount", typeof(int), typeof(GridViewDataControl), new PropertyMetadata(0, OnGroupCountChanged));
            CanUserSortColumnsProperty = DependencyProperty.Register("CanUserSortColumns", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));
            // ParentRow is attached, so it can be stored on any DependencyObject, not only on the
            // grid. It defaults to null and has no callback, so setting it triggers no reaction
            // from this registration.
            ParentRowProperty = DependencyProperty.RegisterAttached("ParentRow", typeof(GridViewRow), typeof(GridViewDataControl), new PropertyMetadata(null));
            ShowGroupFootersProperty = DependencyProperty.Register("ShowGroupFooters", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false, OnShowGroupFootersPropertyChanged));
            CanUserReorderColumnsProperty = DependencyProperty.Register("CanUserReorderColumns", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true, CanUserReorderColumnsChanged));
            CanUserInsertRowsProperty = DependencyProperty.Register("CanUserInsertRows", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));
            CanUserSortGroupsProperty = DependencyProperty.Register("CanUserSortGroups", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));
            // DataLoadMode defaults to Synchronous, and DataLoadModePropertyChanged runs on each
            // change.
            DataLoadModeProperty = DependencyProperty.Register("DataLoadMode", typeof(DataLoadMode), typeof(GridViewDataControl), new PropertyMetadata(DataLoadMode.Synchronous, DataLoadModePropertyChanged));

            // LanguagePropertyRelay is also an attached property, typed as XmlLanguage, with
            // OnLanguagePropertyRelayChanged reacting to each change;
            // IsLocalizationLanguageRespected on the next line defaults to true.
            LanguagePropertyRelayProperty = DependencyProperty.RegisterAttached("LanguagePropertyRelay", typeof(System.Windows.Markup.XmlLanguage), typeof(GridViewDataControl), new PropertyMetadata(null, OnLanguagePropertyRelayChanged));
            IsLocalizationLanguageRespectedProperty = DependencyProperty.Register("IsLocalizationLanguageRespected", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true, OnIsLocalizationLanguageRespectedChanged));

            HierarchyChildTemplateProperty = DependencyProperty.Register("HierarchyChildTemplate", typeof(DataTemplate), typeof(GridViewDataControl), new PropertyMetadata(new PropertyChangedCallback(GridViewDataControl.FixMemoryLeakOnDataTemplateChanged)));
            // The header and footer row styles have dedicated callbacks, while GroupFooterRowStyle
            // and its selector share AppearancePropertyChanged with the other appearance settings.
            HeaderRowStyleProperty = DependencyProperty.Register("HeaderRowStyle", typeof(Style), typeof(GridViewDataControl), new PropertyMetadata(null, OnHeaderRowStyleChanged));
            FooterRowStyleProperty = DependencyProperty.Register("FooterRowStyle", typeof(Style), typeof(GridViewDataControl), new PropertyMetadata(null, OnFooterRowStyleChanged));
            GroupFooterRowStyleProperty = DependencyProperty.Register("GroupFooterRowStyle", typeof(Style), typeof(GridViewDataControl), new PropertyMetadata(null, AppearancePropertyChanged));
            GroupFooterRowStyleSelectorProperty = DependencyProperty.Register("GroupFooterRowStyleSelector", typeof(StyleSelector), typeof(GridViewDataControl), new PropertyMetadata(null, AppearancePropertyChanged));
            // RowStyle, NewRowStyle, AlternateRowStyle and GroupPanelStyle each have their own
            // callback, whereas the selector-typed properties around them all go through
            // AppearancePropertyChanged.
            RowStyleProperty = DependencyProperty.Register("RowStyle", typeof(Style), typeof(GridViewDataControl), new PropertyMetadata(null, OnRowStylePropertyPropertyChanged));
            RowStyleSelectorProperty = DependencyProperty.Register("RowStyleSelector", typeof(StyleSelector), typeof(GridViewDataControl), new PropertyMetadata(null, AppearancePropertyChanged));
            AlternateRowStyleSelectorProperty = DependencyProperty.Register("AlternateRowStyleSelector", typeof(StyleSelector), typeof(GridViewDataControl), new PropertyMetadata(null, AppearancePropertyChanged));
            NewRowStyleProperty = DependencyProperty.Register("NewRowStyle", typeof(Style), typeof(GridViewDataControl), new PropertyMetadata(null, OnNewRowStylePropertyChanged));
            GroupPanelStyleProperty = DependencyProperty.Register("GroupPanelStyle", typeof(Style), typeof(GridViewDataControl), new PropertyMetadata(null, OnGroupPanelStyleChanged));
            HierarchyExpandButtonStyleProperty = DependencyProperty.Register("HierarchyExpandButtonStyle", typeof(Style), typeof(GridViewDataControl), new PropertyMetadata(null, AppearancePropertyChanged));
            HierarchyExpandButtonStyleSelectorProperty = DependencyProperty.Register("HierarchyExpandButtonStyleSelector", typeof(StyleSelector), typeof(GridViewDataControl), new PropertyMetadata(null, AppearancePropertyChanged));

            GroupPanelItemStyleProperty = DependencyProperty.Register("GroupPanelItemStyle", typeof(Style), typeof(GridViewDataControl), new PropertyMetadata(null, OnGroupPanelItemStyleChanged));
            // ScrollPositionIndicatorTemplate and AlternateRowBackground register no callback, so
            // a change reaches the visuals only through whatever reads or binds to them.
            ScrollPositionIndicatorTemplateProperty = DependencyProperty.Register("ScrollPositionIndicatorTemplate", typeof(DataTemplate), typeof(GridViewDataControl), new PropertyMetadata(null));
            AlternateRowStyleProperty = DependencyProperty.Register("AlternateRowStyle", typeof(Style), typeof(GridViewDataControl), new PropertyMetadata(null, OnAlternateRowStylePropertyPropertyChanged));
            AlternateRowBackgroundProperty = DependencyProperty.Register("AlternateRowBackground", typeof(Brush), typeof(GridViewDataControl), new PropertyMetadata(null));
            GroupRowStyleProperty = DependencyProperty.Register("GroupRowStyle", typeof(Style), typeof(GridViewDataControl), new PropertyMetadata(null, AppearancePropertyChanged));
            GroupRowStyleSelectorProperty = DependencyProperty.Register("GroupRowStyleSelector", typeof(StyleSelector), typeof(GridViewDataControl), new PropertyMetadata(null, AppearancePropertyChanged));

            // The editing, validation and activation events are Direct, so a handler must be
            // attached to the element that raises them.
            BeginningEditEvent = EventManager.RegisterRoutedEvent("BeginningEdit", RoutingStrategy.Direct, typeof(EventHandler<GridViewBeginningEditRoutedEventArgs>), typeof(GridViewDataControl));
            CurrentCellChangedEvent = EventManager.RegisterRoutedEvent("CurrentCellChanged", RoutingStrategy.Direct, typeof(EventHandler<GridViewCurrentCellChangedEventArgs>), typeof(GridViewDataControl));
            RowValidatedEvent = EventManager.RegisterRoutedEvent("RowValidated", RoutingStrategy.Direct, typeof(EventHandler<GridViewRowValidatedEventArgs>), typeof(GridViewDataControl));
            CellValidatedEvent = EventManager.RegisterRoutedEvent("CellValidated", RoutingStrategy.Direct, typeof(EventHandler<GridViewCellValidatedEventArgs>), typeof(GridViewDataControl));
            CellValidatingEvent = EventManager.RegisterRoutedEvent("CellValidating", RoutingStrategy.Direct, typeof(EventHandler<GridViewCellValidatingEventArgs>), typeof(GridViewDataControl));
            RowValidatingEvent = EventManager.RegisterRoutedEvent("RowValidating", RoutingStrategy.Direct, typeof(EventHandler<GridViewRowValidatingEventArgs>), typeof(GridViewDataControl));
            CellEditEndedEvent = EventManager.RegisterRoutedEvent("CellEditEnded", RoutingStrategy.Direct, typeof(EventHandler<GridViewCellEditEndedEventArgs>), typeof(GridViewDataControl));
            RowEditEndedEvent = EventManager.RegisterRoutedEvent("RowEditEnded", RoutingStrategy.Direct, typeof(EventHandler<GridViewRowEditEndedEventArgs>), typeof(GridViewDataControl));
            RowActivatedEvent = EventManager.RegisterRoutedEvent("RowActivated", RoutingStrategy.Direct, typeof(EventHandler<RowEventArgs>), typeof(GridViewDataControl));
            // The expand and collapse events bubble. The Changing variants use RowCancelEventArgs
            // and GroupRowCancelEventArgs, while the Changed variants use plain RowEventArgs and
            // GroupRowEventArgs.
            RowIsExpandedChangedEvent = EventManager.RegisterRoutedEvent("RowIsExpandedChanged", RoutingStrategy.Bubble, typeof(EventHandler<RowEventArgs>), typeof(GridViewDataControl));
            RowIsExpandedChangingEvent = EventManager.RegisterRoutedEvent("RowIsExpandedChanging", RoutingStrategy.Bubble, typeof(EventHandler<RowCancelEventArgs>), typeof(GridViewDataControl));
            GroupRowIsExpandedChangedEvent = EventManager.RegisterRoutedEvent("GroupRowIsExpandedChanged", RoutingStrategy.Bubble, typeof(EventHandler<GroupRowEventArgs>), typeof(GridViewDataControl));
            GroupRowIsExpandedChangingEvent = EventManager.RegisterRoutedEvent("GroupRowIsExpandedChanging", RoutingStrategy.Bubble, typeof(EventHandler<GroupRowCancelEventArgs>), typeof(GridViewDataControl));

            // IsBusy defaults to false. The explicitly constructed PropertyChangedCallback behaves
            // the same as passing the method group directly.
            IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false, new PropertyChangedCallback(GridViewDataControl.IsBusyChanged)));
            HierarchyChildTemplateSelectorProperty = DependencyProperty.Register("HierarchyChildTemplateSelector", typeof(DataTemplateSelector), typeof(GridViewDataControl), new PropertyMetadata(null, AppearancePropertyChanged));
            AutoExpandGroupsProperty = DependencyProperty.Register("AutoExpandGroups", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false, OnAutoExpandGroupsChanged));
            // CanUserDeleteRows defaults to the true box and has its own callback;
            // ColumnBackground on the next line has none and defaults to null.
            CanUserDeleteRowsProperty = DependencyProperty.Register("CanUserDeleteRows", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(BooleanBoxes.TrueBox, OnCanUserDeleteRowsChanged));
            ColumnBackgroundProperty = DependencyProperty.Register("ColumnBackground", typeof(Brush), typeof(GridViewDataControl), new PropertyMetadata(null));
			
            // ColumnReordering bubbles, unlike the Direct column width events below.
            ColumnReorderingEvent = EventManager.RegisterRoutedEvent("ColumnReordering", RoutingStrategy.Bubble, typeof(EventHandler<ColumnReorderingEventArgs>), typeof(GridViewDataControl));
            // HorizontalScrollOffset and the read-only CellsPanelHorizontalOffset share
            // OnNotifyHorizontalOffsetPropertyChanged, so that callback runs when either offset
            // changes.
            HorizontalScrollOffsetProperty = DependencyProperty.Register("HorizontalScrollOffset", typeof(double), typeof(GridViewDataControl), new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(GridViewDataControl.OnNotifyHorizontalOffsetPropertyChanged)));

            ColumnWidthChangedEvent = EventManager.RegisterRoutedEvent("ColumnWidthChanged", RoutingStrategy.Direct, typeof(EventHandler<ColumnWidthChangedEventArgs>), typeof(GridViewDataControl));
            ColumnWidthChangingEvent = EventManager.RegisterRoutedEvent("ColumnWidthChanging", RoutingStrategy.Direct, typeof(EventHandler<ColumnWidthChangingEventArgs>), typeof(GridViewDataControl));
            // CanUserResizeColumns shares OnNotifyColumnHeaderPropertyChanged with
            // IsFilteringAllowed. FrameworkPropertyMetadata is given only a default and a
            // callback, with no FrameworkPropertyMetadataOptions flags, so no framework option
            // such as value inheritance or layout invalidation is switched on.
            CanUserResizeColumnsProperty = DependencyProperty.Register("CanUserResizeColumns", typeof(bool), typeof(GridViewDataControl), new FrameworkPropertyMetadata(true, OnNotifyColumnHeaderPropertyChanged));
            // ColumnWidth defaults to GridViewLength.SizeToHeader and has no callback.
            ColumnWidthProperty = DependencyProperty.Register("ColumnWidth", typeof(GridViewLength), typeof(GridViewDataControl), new FrameworkPropertyMetadata(GridViewLength.SizeToHeader));
            // MinColumnWidth defaults to 20.0 and MaxColumnWidth to positive infinity, so the
            // default pair has no finite maximum. Both share OnColumnSizeConstraintChanged, and
            // each passes its own validation method as the last argument of
            // DependencyPropertyExtensions.Register.
            MinColumnWidthProperty = DependencyPropertyExtensions.Register("MinColumnWidth", typeof(double), typeof(GridViewDataControl), new FrameworkPropertyMetadata(20.0, OnColumnSizeConstraintChanged), ValidateMinColumnWidth);
            MaxColumnWidthProperty = DependencyPropertyExtensions.Register("MaxColumnWidth", typeof(double), typeof(GridViewDataControl), new FrameworkPropertyMetadata(double.PositiveInfinity, OnColumnSizeConstraintChanged), ValidateMaxColumnWidth);
            // The lost-focus selected state and both virtualization switches default to true, and
            // each has its own callback.
            EnableLostFocusSelectedStateProperty = DependencyProperty.Register("EnableLostFocusSelectedState", typeof(bool), typeof(GridViewDataControl), new FrameworkPropertyMetadata(true, OnEnableLostFocusSelectedStateChanged));
            EnableRowVirtualizationProperty = DependencyProperty.Register("EnableRowVirtualization", typeof(bool), typeof(GridViewDataControl), new FrameworkPropertyMetadata(true, OnEnableRowVirtualizationChanged));
            EnableColumnVirtualizationProperty = DependencyProperty.Register("EnableColumnVirtualization", typeof(bool), typeof(GridViewDataControl), new FrameworkPropertyMetadata(true, OnEnableColumnVirtualizationChanged));
			// RegisterReadOnly returns a key rather than a public identifier, and only code
			// holding the key can set the value. The public CellsPanelHorizontalOffsetProperty has
			// to be read from the key after this registration, so the next statement must follow
			// this one.
			CellsPanelHorizontalOffsetPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("CellsPanelHorizontalOffset", typeof(double), typeof(GridViewDataControl), new FrameworkPropertyMetadata(0.0,new PropertyChangedCallback(GridViewDataControl.OnNotifyHorizontalOffsetPropertyChanged)));
            CellsPanelHorizontalOffsetProperty = CellsPanelHorizontalOffsetPropertyKey.DependencyProperty;
            // FrozenColumnCount defaults to 0, and ValidateFrozenColumnCount is passed as its
            // validation method.
            FrozenColumnCountProperty = DependencyPropertyExtensions.Register("FrozenColumnCount", typeof(int), typeof(GridViewDataControl), new FrameworkPropertyMetadata(0, OnFrozenColumnCountPropertyChanged), ValidateFrozenColumnCount);
            // NonFrozenColumnsViewportHorizontalOffset is read-only like
            // CellsPanelHorizontalOffset but has no change callback; its public identifier is
            // likewise taken from the key.
            NonFrozenColumnsViewportHorizontalOffsetPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("NonFrozenColumnsViewportHorizontalOffset", typeof(double), typeof(GridViewDataControl), new FrameworkPropertyMetadata(0.0));
            NonFrozenColumnsViewportHorizontalOffsetProperty = NonFrozenColumnsViewportHorizontalOffsetPropertyKey.DependencyProperty;
            // Unlike the two offsets above, CellsPanelActualWidth is registered as writable, so
            // any code can set it. CellsPanelActualWidthChanged runs on each change.
            CellsPanelActualWidthProperty = DependencyProperty.Register("CellsPanelActualWidth", typeof(double), typeof(GridViewDataControl), new FrameworkPropertyMetadata(0.0, CellsPanelActualWidthChanged));
            // CellStyle and ColumnHeaderStyle use separate callbacks. The three row header
            // settings that follow share one callback, so a change to the style, template or
            // selector all runs through the same code.
            CellStyleProperty = DependencyProperty.Register("CellStyle", typeof(Style), typeof(GridViewDataControl), new FrameworkPropertyMetadata(null, OnNotifyColumnAndCellPropertyChanged));
            ColumnHeaderStyleProperty = DependencyProperty.Register("ColumnHeaderStyle", typeof(Style), typeof(GridViewDataControl), new FrameworkPropertyMetadata(null, OnNotifyColumnAndColumnHeaderPropertyChanged));
            RowHeaderStyleProperty = DependencyProperty.Register("RowHeaderStyle", typeof(Style), typeof(GridViewDataControl), new FrameworkPropertyMetadata(null, OnNotifyRowAndRowHeaderPropertyChanged));
            RowHeaderTemplateProperty = DependencyProperty.Register("RowHeaderTemplate", typeof(DataTemplate), typeof(GridViewDataControl), new FrameworkPropertyMetadata(null, OnNotifyRowAndRowHeaderPropertyChanged));
            RowHeaderTemplateSelectorProperty = DependencyProperty.Register("RowHeaderTemplateSelector", typeof(DataTemplateSelector), typeof(GridViewDataControl), new FrameworkPropertyMetadata(null, OnNotifyRowAndRowHeaderPropertyChanged));
            // Column headers are shown and column footers hidden by default, and each switch has
            // its own callback.
            ShowColumnHeadersProperty = DependencyProperty.Register("ShowColumnHeaders", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true, OnShowColumnHeadersChanged));
            ShowColumnFootersProperty = DependencyProperty.Register("ShowColumnFooters", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false, OnShowColumnFootersChanged));

            // ScrollMode defaults to RealTime, and OnScrollModeChanged runs on each change.
            ScrollModeProperty = DependencyProperty.Register("ScrollMode", typeof(ScrollUpdateMode), typeof(GridViewDataControl), new PropertyMetadata(ScrollUpdateMode.RealTime, OnScrollModeChanged));

            // IsScrolling is registered as writable with a change callback and defaults to false.
            IsScrollingProperty = DependencyProperty.Register("IsScrolling", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false, OnIsScrollingPropertyChanged));

            // ShowGroupPanel defaults to true; VisibleRowsHeightProperty on the next line has no
            // callback and defaults to 0.0.
            ShowGroupPanelProperty = DependencyProperty.Register("ShowGroupPanel", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true, OnShowGroupPanelChanged));
            VisibleRowsHeightProperty = DependencyProperty.Register("VisibleRowsHeigth", typeof(double), typeof(GridViewDataControl), new PropertyMetadata(0.0));
            // Both group panel brushes default to the same
            // Telerik.Windows.Media.Brushes.Transparent object. WPF shares a registered default
            // among every instance that has no value of its own.
            GroupPanelBackgroundProperty = DependencyProperty.Register("GroupPanelBackground", typeof(Brush), typeof(GridViewDataControl), new PropertyMetadata(Telerik.Windows.Media.Brushes.Transparent));
            GroupPanelForegroundProperty = DependencyProperty.Register("GroupPanelForeground", typeof(Brush), typeof(GridViewDataControl), new PropertyMetadata(Telerik.Windows.Media.Brushes.Transparent));


            // DataError and SelectionKey bubble. SelectionKey is typed as the plain
            // RoutedEventHandler, so its handlers receive base RoutedEventArgs.
            DataErrorEvent = EventManager.RegisterRoutedEvent("DataError", RoutingStrategy.Bubble, typeof(EventHandler<DataErrorEventArgs>), typeof(GridViewDataControl));
            SelectionKeyEvent = EventManager.RegisterRoutedEvent("SelectionKey", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GridViewDataControl));

            // The method group HasHierarchyChanged binds to the PropertyMetadata overload that
            // takes a change callback, so the default is false, the default of bool. HasHierarchy
            // is read-only, and its public identifier comes from the key on the next line.
            HasHierarchyPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("HasHierarchy", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(HasHierarchyChanged));
            HasHierarchyProperty = HasHierarchyPropertyKey.DependencyProperty;
            // ReorderColumnsMode defaults to ColumnReorderOptions.None and has no callback.
            ReorderColumnsModeProperty = DependencyProperty.Register("ReorderColumnsMode", typeof(ColumnReorderOptions), typeof(GridViewDataControl), new PropertyMetadata(ColumnReorderOptions.None));
            // These three registrations take their names from name fields rather than literals, so
            // the registered names are whatever those fields hold. Grid lines default to Both, and
            // both line brushes default to the shared transparent brush.
            GridLinesVisibilityProperty = DependencyProperty.Register(GridViewDataControl.GridLinesVisibilityPropertyName, typeof(GridLinesVisibility), typeof(GridViewDataControl), new PropertyMetadata(GridLinesVisibility.Both, OnGridLinesVisibilityPropertyChanged));
            VerticalGridLinesBrushProperty = DependencyProperty.Register(VerticalGridLinesBrushPropertyName, typeof(Brush), typeof(GridViewDataControl), new PropertyMetadata(Telerik.Windows.Media.Brushes.Transparent, OnVerticalGridLinesBrushPropertyChanged));
            HorizontalGridLinesBrushProperty = DependencyProperty.Register(HorizontalGridLinesBrushPropertyName, typeof(Brush), typeof(GridViewDataControl), new PropertyMetadata(Telerik.Windows.Media.Brushes.Transparent, OnHorizontalGridLinesBrushPropertyChanged));

            // IsFilteringAllowed defaults to true and FilteringMode to Popup, and each change runs
            // its callback.
            IsFilteringAllowedProperty = DependencyProperty.Register("IsFilteringAllowed", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true, OnNotifyColumnHeaderPropertyChanged));
            FilteringModeProperty = DependencyProperty.Register("FilteringMode", typeof(FilteringMode), typeof(GridViewDataControl), new PropertyMetadata(FilteringMode.Popup, OnFilteringModePropertyChanged));
			
            // The filtering and grouping events are Direct, like the editing events.
            FilteringEvent = EventManager.RegisterRoutedEvent("Filtering", RoutingStrategy.Direct, typeof(EventHandler<GridViewFilteringEventArgs>), typeof(GridViewDataControl));
            FilteredEvent = EventManager.RegisterRoutedEvent("Filtered", RoutingStrategy.Direct, typeof(EventHandler<GridViewFilteredEventArgs>), typeof(GridViewDataControl));
            GroupingEvent = EventManager.RegisterRoutedEvent("Grouping", RoutingStrategy.Direct, typeof(EventHandler<GridViewGroupingEventArgs>), typeof(GridViewDataControl));
            GroupedEvent = EventManager.RegisterRoutedEvent("Grouped", RoutingStrategy.Direct, typeof(EventHandler<GridViewGroupedEventArgs>), typeof(GridViewDataControl));

            // Metadata built from a callback alone leaves RowDetailsTemplate and RowDetailsStyle
            // null, AreRowDetailsFrozen false, and RowDetailsVisibilityMode at the zero value of
            // its enum. The two selector properties pass null explicitly.
            RowDetailsTemplateSelectorProperty = DependencyProperty.Register("RowDetailsTemplateSelector", typeof(DataTemplateSelector), typeof(GridViewDataControl), new PropertyMetadata(null, GridViewDataControl.AppearancePropertyChanged));
            RowDetailsTemplateProperty = DependencyProperty.Register(GridViewDataControl.RowDetailsTemplatePropertyName, typeof(DataTemplate), typeof(GridViewDataControl), new PropertyMetadata(new PropertyChangedCallback(GridViewDataControl.OnRowDetailsTemplatePropertyChanged)));
            RowDetailsVisibilityModeProperty = DependencyProperty.Register(GridViewDataControl.RowDetailsVisibilityModePropertyName, typeof(GridViewRowDetailsVisibilityMode), typeof(GridViewDataControl), new PropertyMetadata(new PropertyChangedCallback(GridViewDataControl.OnRowDetailsVisibilityModePropertyChanged)));
            AreRowDetailsFrozenProperty = DependencyProperty.Register(GridViewDataControl.AreRowDetailsFrozenPropertyName, typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(new PropertyChangedCallback(GridViewDataControl.OnAreRowDetailsFrozenPropertyChanged)));
            RowDetailsStyleProperty = DependencyProperty.Register(GridViewDataControl.RowDetailsStylePropertyName, typeof(Style), typeof(GridViewDataControl), new PropertyMetadata(new PropertyChangedCallback(GridViewDataControl.AppearancePropertyChanged)));
            RowDetailsStyleSelectorProperty = DependencyProperty.Register(GridViewDataControl.RowDetailsStyleSelectorPropertyName, typeof(StyleSelector), typeof(GridViewDataControl), new PropertyMetadata(null, GridViewDataControl.AppearancePropertyChanged));

            //Selection
            DragElementActionProperty = DependencyProperty.Register("EnableSelectOnDrag",
                typeof(Telerik.Windows.Controls.GridView.Selection.DragAction),
                typeof(GridViewDataControl),
                new PropertyMetadata(Telerik.Windows.Controls.GridView.Selection.DragAction.Select));

            // SelectionMode defaults to Single, and OnSelectionModeChanged runs whenever the mode
            // is switched at run time.
            SelectionModeProperty =
                DependencyProperty.Register("SelectionMode",
                                             typeof(SelectionMode),
                                             typeof(GridViewDataControl),
                                             new PropertyMetadata(SelectionMode.Single, OnSelectionModeChanged));

            // SelectionUnit defaults to FullRow and takes its registered name from a name field;
            // OnSelectionUnitChanged runs on each change.
            SelectionUnitProperty =
                DependencyProperty.Register(GridViewDataControl.SelectionUnitPropertyName,
                                             typeof(GridViewSelectionUnit),
                                             typeof(GridViewDataControl),
                                             new FrameworkPropertyMetadata(GridViewSelectionUnit.FullRow, OnSelectionUnitChanged));


            // Sorted and Sorting are Direct, so handlers must be attached to the raising element.
            SortedEvent = EventManager.RegisterRoutedEvent("Sorted", RoutingStrategy.Direct, typeof(EventHandler<GridViewSortedEventArgs>), typeof(GridViewDataControl));
            SortingEvent = EventManager.RegisterRoutedEvent("Sorting", RoutingStrategy.Direct, typeof(EventHandler<GridViewSortingEventArgs>), typeof(GridViewDataControl));

            // TabNavigation Continue lets Tab move through the grid's focusable children and then
            // out to the next element in either direction, which is what lets tabbing leave past
            // the first and last cells. OverrideMetadata may be called only once per property for
            // a given type, so a second override for GridViewDataControl would throw.
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(GridViewDataControl), new FrameworkPropertyMetadata(KeyboardNavigationMode.Continue));
            // DirectionalNavigation Contained keeps arrow-key focus movement inside the grid; it
            // stops at the edges without wrapping and without leaving the control.
            KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(GridViewDataControl), new FrameworkPropertyMetadata(KeyboardNavigationMode.Contained));
            // ControlTabNavigation Once makes the grid a single stop for Ctrl+Tab, after which
            // focus moves on to the next element.
            KeyboardNavigation.ControlTabNavigationProperty.OverrideMetadata(typeof(GridViewDataControl), new FrameworkPropertyMetadata(KeyboardNavigationMode.Once));
            // Overriding DefaultStyleKey makes WPF look up the theme style keyed by this type. A
            // derived type that does not override it as well keeps using this key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewDataControl), new FrameworkPropertyMetadata(typeof(GridViewDataControl)));
            // RegisterCommands runs once as the last step of this constructor, after every
            // property and event above has been registered.
            GridViewDataControl.RegisterCommands();
        }
    }
}
