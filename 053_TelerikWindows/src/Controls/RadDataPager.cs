using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.Data.DataPager;
using Telerik.Windows.Data;
using Telerik.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a control that provides navigation through a IPagedCollectionView instance.
    /// </summary>
    [TelerikToolboxCategoryAttribute("Data")]
    [StyleTypedProperty(Property = "NumericButtonStyle", StyleTargetType = typeof(ButtonBase))]
    public class RadDataPager : Control, IThemable
    {
        /// <summary>
        /// Index meaning no current page. It is the initial PageIndex value, the value restored
        /// whenever the source or collection view changes, and the only index allowed while
        /// PageSize is 0.
        /// </summary>
        private const int DefaultPageIndex = -1;

        private DataPagerViewModel viewModel;
        private bool areHandlersSuspended;
        private bool isChangingPage;

        #region Source

        /// <summary>
        /// Gets or sets an IEnumerable instance that holds all the data.
        /// </summary>
        public IEnumerable Source
        {
            get
            {
                return this.GetValue(SourceProperty) as IEnumerable;
            }
            set
            {
                this.SetValue(SourceProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="Source"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(IEnumerable), typeof(RadDataPager), new PropertyMetadata(OnSourcePropertyChanged));

        /// <summary>
        /// The data the view model pages over: the bound Source, or the unbound count-only source
        /// when Source is null.
        /// </summary>
        internal IEnumerable InternalSource
        {
            get
            {
                if (this.IsBound)
                {
                    return this.Source;
                }
                else
                {
                    return this.internalSource;
                }
            }
        }

        private void OnPageIndexChanged(int oldPageIndex, int newPageIndex)
        {
            PageIndexChangedEventArgs args = new PageIndexChangedEventArgs(oldPageIndex, newPageIndex);
            this.OnPageIndexChanged(args);
        }

        /// <summary>
        /// In bound mode the count comes from the source. Any value other than the view model's
        /// count throws. Writing back the same value, as UpdateItemCount does, is accepted. In
        /// unbound mode the value becomes the count of the internal unbound source.
        /// </summary>
        private void SetItemCount(int newItemCount)
        {
            if (this.IsBound)
            {
                if (newItemCount != this.ViewModel.ItemCount)
                {
                    throw new InvalidOperationException("Setting RadDataPager.ItemCount is allowed in Unbound Mode only.");
                }
            }
            else
            {
                this.internalSource.Count = newItemCount;
            }
        }

        /// <summary>
        /// Replacing Source detaches from and disposes the old view model, then resets PageIndex to
        /// -1 without a page move. UpdateControl then reads ViewModel, which builds a new one for
        /// the new source, and pushes its state back into the properties. During initialization
        /// this is deferred to EndInitInternal.
        /// </summary>
        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadDataPager self = (RadDataPager)d;

            if (self.IsInitializingData)
            {
                return;
            }

            if (self.viewModel != null)
            {
                // The handler is removed before Dispose, so nothing the disposal raises is
                // mirrored onto this control.
                self.viewModel.PropertyChanged -= self.OnViewModelPropertyChanged;
                self.viewModel.Dispose();
                self.viewModel = null;
            }

            self.SetValueNoCallback(PageIndexProperty, DefaultPageIndex);
            self.UpdateControl();
        }
        #endregion Source

        #region PagedSource

        private static readonly DependencyPropertyKey PagedSourcePropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
            "PagedSource", typeof(IPagedCollectionView), typeof(RadDataPager), new PropertyMetadata());

        /// <summary>
        /// Gets the view of the data. This view implements IPagedCollectionView, which allows paging.
        /// </summary>
        public IPagedCollectionView PagedSource
        {
            get
            {
                return (IPagedCollectionView)this.GetValue(PagedSourceProperty);
            }

            private set
            {
                this.SetValue(PagedSourcePropertyKey, value);
            }
        }

        /// <summary>
        /// Identifies the PagedSource dependency property.
        /// </summary>
        public static readonly DependencyProperty PagedSourceProperty = PagedSourcePropertyKey.DependencyProperty;

        #endregion PagedSource

        #region PageIndex

        /// <summary>
        /// Gets or sets the index of the current page. Before the PageIndex property is initialized or when the PageSize property equals 0, the PageIndex returns -1.
        /// </summary>
        [DefaultValue(DefaultPageIndex)]
        public int PageIndex
        {
            get
            {
                return (int)this.GetValue(PageIndexProperty);
            }
            set
            {
                this.SetValue(PageIndexProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="PageIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageIndexProperty =
            DependencyPropertyExtensions.Register("PageIndex", typeof(int), typeof(RadDataPager), new PropertyMetadata(DefaultPageIndex, OnPageIndexPropertyChanged), IsValidDataPagerIndex);

        private string cachedAutomationId;

        internal string CachedAutomationId
        {
            get { return this.cachedAutomationId; }
            set
            { 
                this.cachedAutomationId = value; 
            }
        }

        #region AutomationPeer

        /// <summary>
        /// When overridden in a derived class, returns class-specific System.Windows.Automation.Peers.AutomationPeer subclass 
        /// to use for the Telerik Windows automation infrastructure.
        /// </summary>  
        /// <returns>The class-specific subclass of System.Windows.Automation.Peers.AutomationPeer.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The automation id is captured when the peer is created, so later reads of
            // CachedAutomationId return this value.
            this.CachedAutomationId = AutomationProperties.GetAutomationId(this);

            return new RadDataPagerAutomationPeer(this);
        }
        #endregion

        /// <summary>
        /// Occurs when the PageIndex property of the RadDataPager is about to change.
        /// </summary>
        public event EventHandler<PageIndexChangingEventArgs> PageIndexChanging;

        /// <summary>
        /// Occurs after the PageIndex property of the RadDataPager has been changed and the current page has been moved.
        /// </summary>
        public event EventHandler<PageIndexChangedEventArgs> PageIndexChanged;

        /// <summary>
        /// Raises the <see cref="PageIndexChanging"/> event.
        /// </summary>
        /// <param name="args">The <see cref="PageIndexChangingEventArgs"/> instance containing the event data.</param>
        protected virtual void OnPageIndexChanging(PageIndexChangingEventArgs args)
        {
            EventHandler<PageIndexChangingEventArgs> handler = this.PageIndexChanging;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Raises the <see cref="PageIndexChanged"/> event.
        /// </summary>
        /// <param name="args">The <see cref="PageIndexChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnPageIndexChanged(PageIndexChangedEventArgs args)
        {
            EventHandler<PageIndexChangedEventArgs> handler = this.PageIndexChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Reacts to PageIndex being set from outside (code or a binding) by turning it into a real
        /// page move. It does nothing during BeginInit/EndInit and while SetValueNoCallback is
        /// writing. If the move is refused or cancelled, the old value is written back quietly, so
        /// the property keeps matching the page actually shown.
        /// </summary>
        private static void OnPageIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadDataPager self = (RadDataPager)d;

            if (self.IsInitializingData)
            {
                return;
            }

            if (self.areHandlersSuspended)
            {
                return;
            }

            int oldPageIndex = (int)e.OldValue;
            int newPageIndex = (int)e.NewValue;
            self.CheckPageIndexChange(oldPageIndex, newPageIndex);

            // When the view model already has this index, the change came from UpdatePageIndex
            // mirroring it back. Moving again would raise PageIndexChanging a second time.
            if (newPageIndex != self.ViewModel.PageIndex)
            {
                bool isMoved = self.MoveToPage(newPageIndex);
                if (!isMoved)
                {
                    self.SetValueNoCallback(PageIndexProperty, oldPageIndex);
                }
                else
                {
                    self.OnPageIndexChanged(oldPageIndex, newPageIndex);
                }
            }
        }

        /// <summary>
        /// Enforces the pairing between PageSize and PageIndex. With PageSize 0 only -1 is allowed.
        /// With a nonzero PageSize, -1 is refused. The old value is restored before throwing, so
        /// the property is not left holding the rejected index. Example: PageSize 10 and PageIndex
        /// set to -1 restores the previous index and throws.
        /// </summary>
        private void CheckPageIndexChange(int oldPageIndex, int newPageIndex)
        {
            if (this.PageSize == 0 && newPageIndex != DefaultPageIndex)
            {
                this.SetValueNoCallback(PageIndexProperty, oldPageIndex);
                throw new ArgumentOutOfRangeException("newPageIndex", "PageIndex can only be set to " + DefaultPageIndex.ToString() + " when the PageSize is 0.");
            }

            if (this.PageSize != 0 && newPageIndex == DefaultPageIndex)
            {
                this.SetValueNoCallback(PageIndexProperty, oldPageIndex);
                throw new ArgumentOutOfRangeException("newPageIndex", "PageIndex cannot be negative when PageSize is positive.");
            }
        }

        /// <summary>
        /// Validation callback for PageIndex. Any value below -1 fails it, and SetValue throws
        /// before the changed callback runs. Values of -1 and above are then checked against
        /// PageSize in CheckPageIndexChange.
        /// </summary>
        private static bool IsValidDataPagerIndex(object value)
        {
            return (int)value >= DefaultPageIndex;
        }

        #endregion PageIndex

        #region PageSize

        /// <summary>
        /// Gets or sets the number of items to be displayed on a single page.
        /// </summary>
        public int PageSize
        {
            get
            {
                return (int)this.GetValue(PageSizeProperty);
            }
            set
            {
                this.SetValue(PageSizeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="PageSize"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register("PageSize", typeof(int), typeof(RadDataPager), new PropertyMetadata(OnPageSizePropertyChanged));

        /// <summary>
        /// Page-size changes go to the view model, which recomputes pages and reports back through
        /// PropertyChanged. PageCount and PageIndex are then updated from there.
        /// </summary>
        private static void OnPageSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadDataPager self = (RadDataPager)d;

            if (self.IsInitializingData)
            {
                return;
            }

            var newPageSize = (int)e.NewValue;
            self.ViewModel.PageSize = newPageSize;
        }

        #endregion PageSize

        #region ItemCount

        /// <summary>
        /// Gets or sets the number of items in the Source collection.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">On setting ItemCount, if the Source property is already set.</exception>
        public int ItemCount
        {
            get
            {
                return (int)this.GetValue(ItemCountProperty);
            }
            set
            {
                this.SetValue(ItemCountProperty, value);
            }
        }

        /// <summary>
        /// Identifies the ItemCount dependency property.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">On setting ItemCount, if the Source property is already set.</exception>
        public static readonly DependencyProperty ItemCountProperty =
            DependencyProperty.Register("ItemCount", typeof(int), typeof(RadDataPager), new PropertyMetadata(OnItemCountPropertyChanged));

        /// <summary>
        /// Forwards only real changes. During initialization the count is applied once in
        /// EndInitInternal instead.
        /// </summary>
        private static void OnItemCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadDataPager self = (RadDataPager)d;

            if (self.IsInitializingData)
            {
                return;
            }

            int oldItemCount = (int)e.OldValue;
            int newItemCount = (int)e.NewValue;

            if (newItemCount != oldItemCount)
            {
                self.SetItemCount(newItemCount);
            }
        }

        #endregion ItemCount

        #region PageCount

        private static readonly DependencyPropertyKey PageCountPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
            "PageCount", typeof(int), typeof(RadDataPager), new PropertyMetadata());

        /// <summary>
        /// Gets a value indicating the total number of pages.
        /// </summary>
        public int PageCount
        {
            get
            {
                return (int)this.GetValue(PageCountProperty);
            }
            private set
            {
                this.SetValue(PageCountPropertyKey, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="PageCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageCountProperty = PageCountPropertyKey.DependencyProperty;

        #endregion PageCount

        #region CanMoveToFirstPage

        private static readonly DependencyPropertyKey CanMoveToFirstPagePropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
            "CanMoveToFirstPage", typeof(bool), typeof(RadDataPager), new PropertyMetadata());

        /// <summary>
        /// Gets a value indicating whether the user may navigate to the first page.
        /// </summary>
        public bool CanMoveToFirstPage
        {
            get
            {
                return (bool)this.GetValue(CanMoveToFirstPageProperty);
            }
            private set
            {
                this.SetValue(CanMoveToFirstPagePropertyKey, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="CanMoveToFirstPage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveToFirstPageProperty = CanMoveToFirstPagePropertyKey.DependencyProperty;

        #endregion CanMoveToFirstPage

        #region CanMoveToLastPage

        private static readonly DependencyPropertyKey CanMoveToLastPagePropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
            "CanMoveToLastPage", typeof(bool), typeof(RadDataPager), new PropertyMetadata());

        /// <summary>
        /// Gets a value indicating whether the user may navigate to the last page.
        /// </summary>
        public bool CanMoveToLastPage
        {
            get
            {
                return (bool)this.GetValue(CanMoveToLastPageProperty);
            }
            private set
            {
                this.SetValue(CanMoveToLastPagePropertyKey, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="CanMoveToLastPage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveToLastPageProperty = CanMoveToLastPagePropertyKey.DependencyProperty;

        #endregion CanMoveToLastPage

        #region CanMoveToNextPage

        private static readonly DependencyPropertyKey CanMoveToNextPagePropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
            "CanMoveToNextPage", typeof(bool), typeof(RadDataPager), new PropertyMetadata());

        /// <summary>
        /// Gets a value indicating whether the user may navigate to the next page.
        /// </summary>
        public bool CanMoveToNextPage
        {
            get
            {
                return (bool)this.GetValue(CanMoveToNextPageProperty);
            }
            private set
            {
                this.SetValue(CanMoveToNextPagePropertyKey, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="CanMoveToNextPage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveToNextPageProperty = CanMoveToNextPagePropertyKey.DependencyProperty;

        #endregion CanMoveToNextPage

        #region CanChangePage

        private static readonly DependencyPropertyKey CanChangePagePropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
            "CanChangePage", typeof(bool), typeof(RadDataPager), new PropertyMetadata());

        /// <summary>
        /// Gets a value indicating whether this RadDataPager can navigate to any page.
        /// </summary>
        public bool CanChangePage
        {
            get
            {
                return (bool)this.GetValue(CanChangePageProperty);
            }
            private set
            {
                this.SetValue(CanChangePagePropertyKey, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="CanChangePage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanChangePageProperty = CanChangePagePropertyKey.DependencyProperty;

        #endregion CanChangePage

        #region CanMoveToPreviousPage

        private static readonly DependencyPropertyKey CanMoveToPreviousPagePropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
            "CanMoveToPreviousPage", typeof(bool), typeof(RadDataPager), new PropertyMetadata());

        /// <summary>
        /// Gets a value indicating whether the user may navigate to the previous page.
        /// </summary>
        public bool CanMoveToPreviousPage
        {
            get
            {
                return (bool)this.GetValue(CanMoveToPreviousPageProperty);
            }
            private set
            {
                this.SetValue(CanMoveToPreviousPagePropertyKey, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="CanMoveToPreviousPage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveToPreviousPageProperty = CanMoveToPreviousPagePropertyKey.DependencyProperty;

        #endregion CanMoveToPreviousPage

        #region IsTotalItemCountFixed

        /// <summary>
        /// Gets or sets a value indicating whether the total number of items is fixed or not.
        /// </summary>
        public bool IsTotalItemCountFixed
        {
            get
            {
                return (bool)this.GetValue(IsTotalItemCountFixedProperty);
            }
            set
            {
                this.SetValue(IsTotalItemCountFixedProperty, value);
            }
        }

        /// <summary>
        /// Identifies the IsTotalItemCountFixed dependency property.
        /// </summary>
        public static readonly DependencyProperty IsTotalItemCountFixedProperty =
            DependencyProperty.Register("IsTotalItemCountFixed", typeof(bool), typeof(RadDataPager), new PropertyMetadata(OnIsTotalItemCountFixedPropertyChanged));

        /// <summary>
        /// Forwarded so the view model can recompute page count and the CanMove flags. Skipped
        /// during initialization, where the constructor arguments carry the value.
        /// </summary>
        private static void OnIsTotalItemCountFixedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadDataPager self = (RadDataPager)d;

            if (self.IsInitializingData)
            {
                return;
            }

            var newIsTotalItemCountFixed = (bool)e.NewValue;
            self.ViewModel.IsTotalItemCountFixed = newIsTotalItemCountFixed;
        }

        #endregion IsTotalItemCountFixed

        #region NumericButtonCount

        /// <summary>
        /// Gets or sets the count of shown numeric buttons.
        /// </summary>
        public int NumericButtonCount
        {
            get
            {
                return (int)this.GetValue(NumericButtonCountProperty);
            }
            set
            {
                this.SetValue(NumericButtonCountProperty, value);
            }
        }

        /// <summary>
        /// Identifies the NumericButtonCount dependency property.
        /// </summary>
        public static readonly DependencyProperty NumericButtonCountProperty =
            DependencyProperty.Register("NumericButtonCount", typeof(int), typeof(RadDataPager), new PropertyMetadata(5));

        #endregion NumericButtonCount

        #region DisplayMode

        /// <summary>
        /// Gets or sets a value that represents the mode in which the display information about the current page and items should be shown.
        /// </summary>
        public PagerDisplayModes DisplayMode
        {
            get
            {
                return (PagerDisplayModes)this.GetValue(DisplayModeProperty);
            }
            set
            {
                this.SetValue(DisplayModeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the DisplayMode dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register("DisplayMode", typeof(PagerDisplayModes), typeof(RadDataPager), new PropertyMetadata(PagerDisplayModes.FirstLastPreviousNext));

        #endregion DisplayMode

        #region AutoEllipsisMode

        /// <summary>
        /// Gets or sets a value that represents the mode in which the auto ellipsis will be shown.
        /// </summary>
        public AutoEllipsisModes AutoEllipsisMode
        {
            get
            {
                return (AutoEllipsisModes)this.GetValue(AutoEllipsisModeProperty);
            }
            set
            {
                this.SetValue(AutoEllipsisModeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the AutoEllipsisMode dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoEllipsisModeProperty =
            DependencyProperty.Register("AutoEllipsisMode", typeof(AutoEllipsisModes), typeof(RadDataPager), new PropertyMetadata(AutoEllipsisModes.Both));

        #endregion AutoEllipsisMode

        #region NumericButtonStyle

        /// <summary>
        /// Gets or sets the style that is applied to every numeric button.
        /// </summary>
        public Style NumericButtonStyle
        {
            get
            {
                return (Style)this.GetValue(NumericButtonStyleProperty);
            }
            set
            {
                this.SetValue(NumericButtonStyleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the NumericButtonStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty NumericButtonStyleProperty =
            DependencyProperty.Register("NumericButtonStyle", typeof(Style), typeof(RadDataPager), new PropertyMetadata(null));

        #endregion NumericButtonStyle

        #region ViewModel

        /// <summary>
        /// Created lazily from the current source, page size, fixed-count flag and page index, so
        /// settings applied before first use are carried into it. Any member that reads ViewModel
        /// can trigger creation and the PagedSource update. OnSourcePropertyChanged discards it so
        /// the next read rebuilds it for the new source.
        /// </summary>
        private DataPagerViewModel ViewModel
        {
            get
            {
                if (this.viewModel == null)
                {
                    this.viewModel = new DataPagerViewModel(this.InternalSource, this.PageSize, this.IsTotalItemCountFixed, this.PageIndex);
                    this.viewModel.PropertyChanged += this.OnViewModelPropertyChanged;
                    // PagedSource is taken from the new view model here, so it is only current
                    // once the view model exists.
                    this.UpdatePagedSource();
                }

                return this.viewModel;
            }
        }

        #endregion ViewModel

        #region Commands

        /// <summary>
        /// Class-level bindings apply to every RadDataPager, so the commands work from template
        /// buttons without per-instance setup.
        /// </summary>
        private static void RegisterCommand(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandBinding commandBinding = new CommandBinding(command, executed, canExecute);
            CommandManager.RegisterClassCommandBinding(typeof(RadDataPager), commandBinding);
        }

        private static void RegisterCommands()
        {
            RegisterCommand(RadDataPagerCommands.MoveToFirstPage, OnMoveToFirstPage, CanMoveToFirstPageExecute);
            RegisterCommand(RadDataPagerCommands.MoveToLastPage, OnMoveToLastPage, CanMoveToLastPageExecute);
            RegisterCommand(RadDataPagerCommands.MoveToNextPage, OnMoveToNextPage, CanMoveToNextPageExecute);
            RegisterCommand(RadDataPagerCommands.MoveToPage, OnMoveToPage, CanMoveToPageExecute);
            RegisterCommand(RadDataPagerCommands.MoveToPreviousPage, OnMoveToPreviousPage, CanMoveToPreviousPageExecute);
        }

        private static void OnMoveToFirstPage(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataPager self = sender as RadDataPager;
            if (self != null)
            {
                self.MoveToFirstPage();
            }
        }

        /// <summary>
        /// If the sender is not a RadDataPager, CanExecute is left at its default.
        /// </summary>
        private static void CanMoveToFirstPageExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadDataPager self = sender as RadDataPager;
            if (self != null)
            {
                e.CanExecute = self.CanMoveToFirstPage;
            }
        }

        private static void OnMoveToLastPage(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataPager self = sender as RadDataPager;
            if (self != null)
            {
                self.MoveToLastPage();
            }
        }

        /// <summary>
        /// CanExecute starts false, so a sender that is not a RadDataPager disables the command.
        /// </summary>
        private static void CanMoveToLastPageExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            RadDataPager self = sender as RadDataPager;
            if (self != null)
            {
                e.CanExecute = self.CanMoveToLastPage;
            }
        }

        private static void OnMoveToNextPage(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataPager self = sender as RadDataPager;
            if (self != null)
            {
                self.MoveToNextPage();
            }
        }

        private static void CanMoveToNextPageExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            RadDataPager self = sender as RadDataPager;
            if (self != null)
            {
                e.CanExecute = self.CanMoveToNextPage;
            }
        }

        /// <summary>
        /// The parameter must be a boxed int. Strings from XAML, for example, are rejected with an
        /// exception rather than converted.
        /// </summary>
        private static void OnMoveToPage(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataPager self = sender as RadDataPager;
            if (self != null)
            {
                if (!(e.Parameter is int))
                {
                    throw new ArgumentException("The parameter of the MoveToPage command should be an integer.");
                }

                self.MoveToPage((int)e.Parameter);
            }
        }

        private static void CanMoveToPageExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            RadDataPager self = sender as RadDataPager;
            if (self != null)
            {
                e.CanExecute = self.CanChangePage;
            }
        }

        private static void OnMoveToPreviousPage(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataPager self = sender as RadDataPager;
            if (self != null)
            {
                self.MoveToPreviousPage();
            }
        }

        private static void CanMoveToPreviousPageExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            RadDataPager self = sender as RadDataPager;
            if (self != null)
            {
                e.CanExecute = self.CanMoveToPreviousPage;
            }
        }
        #endregion Commands

        /// <summary>
        /// Holds the item count used when Source is null. It exists from construction, so ItemCount
        /// can be applied before any view model is made.
        /// </summary>
        private bool? initializingData = null;
        private UnboundPagerSource internalSource = new UnboundPagerSource();

        #region Construct

        /// <summary>
        /// The command bindings and the default style key are registered once per type, before any
        /// instance exists.
        /// </summary>
        static RadDataPager()
        {
            RegisterCommands();
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadDataPager), new FrameworkPropertyMetadata(typeof(RadDataPager)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadDataPager"/> class.
        /// </summary>
        public RadDataPager()
        {
            TelerikLicense.Verify(this);
        }

        /// <summary>
        /// Raises the Initialized event. This method is invoked whenever IsInitialized is set to true internally.
        /// </summary>
        /// <param name="e">The RoutedEventArgs that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(RadDataPager));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code 
        /// or internal processes (such as a rebuilding layout pass) call
        /// System.Windows.Controls.Control.ApplyTemplate(). 
        /// In simplest terms, this means the method is called just before a UI element 
        /// displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.UpdateReadonlyProperties();
        }

        #endregion Construct

        /// <summary>
        /// True only between BeginInit and EndInit. Null, before any BeginInit, counts as not
        /// initializing, so changes made in code are handled at once.
        /// </summary>
        private bool IsInitializingData
        {
            get
            {
                return this.initializingData.HasValue && this.initializingData.Value;
            }
        }

        /// <summary>
        /// Ensures that resources in the DataPager XAML are loaded lazily.
        /// </summary>
        public override void BeginInit()
        {
            base.BeginInit();
            this.BeginInitInternal();
        }

        /// <summary>
        /// Ensures that resources in the DataPager XAML are loaded lazily.
        /// </summary>
        public override void EndInit()
        {
            // The data state is applied before base.EndInit raises Initialized, so handlers of
            // that event see a synchronized pager.
            this.EndInitInternal();
            base.EndInit();
        }

        private void BeginInitInternal()
        {
            this.initializingData = true;
        }

        /// <summary>
        /// Runs after all XAML-set properties are assigned. The flag is cleared first so the writes
        /// below are not ignored. The unbound source gets ItemCount before UpdateControl builds the
        /// view model from it, so PageCount is computed from that count.
        /// </summary>
        private void EndInitInternal()
        {
            this.initializingData = false;
            this.internalSource.Count = this.ItemCount;
            this.UpdateControl();
        }

        /// <summary>
        /// Moves to the first page.
        /// </summary>
        /// <returns>Returns true if moved to the first page.</returns>
        public bool MoveToFirstPage()
        {
            return this.MoveToPage(0, this.ViewModel.MoveToFirstPage);
        }

        /// <summary>
        /// Moves to the last page.
        /// </summary>
        /// <returns>Returns true if moved to the last page.</returns>
        public bool MoveToLastPage()
        {
            // The target index is used only for the changing event and the same-page check. With
            // no pages it is -1, which equals the unset index and returns false.
            return this.MoveToPage(this.ViewModel.PageCount - 1, this.ViewModel.MoveToLastPage);
        }

        /// <summary>
        /// Moves to the next page.
        /// </summary>
        /// <returns>Returns true if moved to the next page.</returns>
        public bool MoveToNextPage()
        {
            // Example: on page 2 the event reports 2 to 3. The move itself is left to the view
            // model, which decides if page 3 exists.
            return this.MoveToPage(this.ViewModel.PageIndex + 1, this.ViewModel.MoveToNextPage);
        }

        /// <summary>
        /// Moves to the specified page.
        /// </summary>
        /// <param name="pageIndex">Represents the index of the page that should be displayed.</param>
        /// <returns>Returns true if page was successfully changed; otherwise – false.</returns>
        public bool MoveToPage(int pageIndex)
        {
            return this.MoveToPage(pageIndex, this.ViewModel.MoveToPage);
        }

        /// <summary>
        /// Moves to the previous page.
        /// </summary>
        /// <returns>Returns true if moved to the previous page.</returns>
        public bool MoveToPreviousPage()
        {
            return this.MoveToPage(this.ViewModel.PageIndex - 1, this.ViewModel.MoveToPreviousPage);
        }

        /// <summary>
        /// Adapts operations that take no index, like next or last, to the shared path. The index
        /// is still needed to raise PageIndexChanging with the intended target.
        /// </summary>
        private bool MoveToPage(int pageIndex, Func<bool> pageMoveOperation)
        {
            return MoveToPage(pageIndex, (int i) => pageMoveOperation());
        }

        /// <summary>
        /// Shared path for all navigation. The order is: skip when already on the target page,
        /// refuse nested changes, raise PageIndexChanging, honour Cancel, then run the view-model
        /// operation. The return value is true only when that operation reports a move. If the
        /// target equals the current index it returns false without raising any event.
        /// </summary>
        private bool MoveToPage(int pageIndex, Func<int, bool> pageMoveOperation)
        {
            if (pageIndex == this.ViewModel.PageIndex)
            {
                return false;
            }

            // A PageIndexChanging handler that asks for another page lands here, because
            // isChangingPage is still true while handlers run.
            if (this.isChangingPage)
            {
                throw new InvalidOperationException("Cannot change page during a page changing operation.");
            }

            this.isChangingPage = true;
            PageIndexChangingEventArgs args = new PageIndexChangingEventArgs(this.ViewModel.PageIndex, pageIndex);
            this.OnPageIndexChanging(args);
            // This is cleared before Cancel is checked, so a cancelled change does not leave the
            // pager locked. If a handler throws, the flag is not reset here.
            this.isChangingPage = false;

            if (args.Cancel)
            {
                return false;
            }

            // The view model may still refuse the move, for example for an index past the last
            // page. PageIndexChanged is raised later from UpdatePageIndex, or from
            // OnPageIndexPropertyChanged when PageIndex was set directly, and only if the page
            // actually changed.
            return pageMoveOperation(pageIndex);
        }

        /// <summary>
        /// Copies view-model changes onto the control's dependency properties. The first switch
        /// syncs values; the second refreshes the CanMove flags. Some names, such as PageIndex and
        /// ItemCount, go through both.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Count":
                case "ItemCount":
                    this.UpdateItemCount();
                    this.UpdatePageCount();
                    break;
                case "PageIndex":
                    this.UpdatePageIndex();
                    break;
                case "PageSize":
                    this.UpdatePageSize();
                    this.UpdatePageCount();
                    break;
                case "CollectionView":
                    // We are evaluating PagedSource property from viewModel.
                    // This property is not initialized until we get viewModel.PagedSource in RadDataPager.
                    // ViewModel is not initialized until the first call to the property.
                    // So we can not get the first initilization to this collection.
                    this.SetValueNoCallback(PageIndexProperty, DefaultPageIndex);
                    break;
                default:
                    break;
            }

            // Any change that can alter which moves are possible refreshes all CanMove flags at
            // once. The command states are then requeried inside UpdateReadonlyProperties.
            switch (e.PropertyName)
            {
                case "CanChangePage":
                case "PageIndex":
                case "IsTotalItemCountFixed":
                case "ItemCount":
                case "TotalItemCount":
                case "IsPageChanging":
                case "PageSize":
                    this.UpdateReadonlyProperties();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Pushes every view-model value into the control. Item count and page count come before
        /// page size and index so that the later steps and the CanMove flags read a consistent
        /// state.
        /// </summary>
        private void UpdateControl()
        {
            this.UpdateItemCount();
            this.UpdatePageCount();
            this.UpdatePageSize();
            this.UpdatePageIndex();
            this.UpdateReadonlyProperties();
        }

        /// <summary>
        /// Tells whether a binding on the property only flows from source to target. Writing a
        /// local value to such a target would replace the binding. With Default mode the answer
        /// comes from the property's BindsTwoWayByDefault metadata. When the metadata is not
        /// FrameworkPropertyMetadata, the binding is treated as one-way. It returns false when the
        /// property has no binding.
        /// </summary>
        private bool IsBoundOneWay(DependencyProperty dp)
        {
            BindingExpression expression = this.GetBindingExpression(dp);
            if ((expression != null))
            {
                Binding binding = expression.ParentBinding;
                if (binding != null)
                {
                    if (binding.Mode == BindingMode.OneWay)
                    {
                        return true;
                    }
                    if (binding.Mode == BindingMode.Default)
                    {
                        // The metadata is read from the owner type, not from the actual type of
                        // this instance.
                        FrameworkPropertyMetadata fwmd = dp.GetMetadata(dp.OwnerType) as FrameworkPropertyMetadata;
                        if (fwmd != null)
                        {
                            return (fwmd.BindsTwoWayByDefault == false);
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// In unbound mode with a one-way ItemCount binding, the bound value is the input. Pushing
        /// the view model's count back would break that binding, so the write is skipped.
        /// </summary>
        private void UpdateItemCount()
        {
            if (!this.IsBound && this.IsBoundOneWay(ItemCountProperty))
            {
                return;
            }

            this.ItemCount = this.ViewModel.ItemCount;
            // The command manager is asked to requery, so command-bound buttons reflect the new
            // count without waiting for input.
            CommandManager.InvalidateRequerySuggested();
        }

        private void UpdatePageCount()
        {
            this.PageCount = this.ViewModel.PageCount;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Same guard as UpdateItemCount, applied to a one-way PageSize binding in unbound mode.
        /// The equality check avoids a redundant SetValue, which would re-enter
        /// OnPageSizePropertyChanged.
        /// </summary>
        private void UpdatePageSize()
        {
            if (!this.IsBound && this.IsBoundOneWay(PageSizeProperty))
            {
                return;
            }

            if (this.PageSize != this.ViewModel.PageSize)
            {
                this.PageSize = this.ViewModel.PageSize;
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Mirrors the view model's index into PageIndex. The mirrored value reaches
        /// OnPageIndexPropertyChanged, which sees it equals the view model's index and does not
        /// move again. PageIndexChanged is raised only when the value really differs.
        /// </summary>
        private void UpdatePageIndex()
        {
            if (this.PageIndex != this.ViewModel.PageIndex)
            {
                int oldPageIndex = this.PageIndex;
                this.PageIndex = this.ViewModel.PageIndex;

                this.OnPageIndexChanged(oldPageIndex, this.PageIndex);
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void UpdateReadonlyProperties()
        {
            this.CanMoveToFirstPage = this.ViewModel.CanMoveToFirstPage;
            this.CanMoveToLastPage = this.ViewModel.CanMoveToLastPage;
            this.CanMoveToNextPage = this.ViewModel.CanMoveToNextPage;
            this.CanChangePage = this.ViewModel.CanChangePage;
            this.CanMoveToPreviousPage = this.ViewModel.CanMoveToPreviousPage;

            // The command CanExecute handlers read these properties, so a requery must follow each
            // refresh.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Bound mode means Source is non-null. This choice decides whether ItemCount may be
        /// written and whether PagedSource is exposed.
        /// </summary>
        private bool IsBound
        {
            get
            {
                return this.Source != null;
            }
        }

        /// <summary>
        /// PagedSource is only exposed in bound mode. In unbound mode there are no items to view,
        /// so it is null. It reads the field directly because it is called while the ViewModel
        /// getter is building the view model.
        /// </summary>
        private void UpdatePagedSource()
        {
            if (this.IsBound)
            {
                this.PagedSource = this.viewModel.PagedSource;
            }
            else
            {
                this.PagedSource = null;
            }
        }

        /// <summary>
        /// Writes a property while OnPageIndexPropertyChanged returns early, so a rollback or reset
        /// of PageIndex does not start a new page move. Only that handler reads
        /// areHandlersSuspended; the other property callbacks still run. The finally block clears
        /// the flag even if validation or SetValue throws, so later user changes are handled again.
        /// </summary>
        private void SetValueNoCallback(DependencyProperty property, object value)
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

        #region IThemable Members

        /// <summary>
        /// Resets the theme.
        /// </summary>
        public void ResetTheme()
        {
            StyleManager.SetDefaultStyleKey(this, typeof(RadDataPager));
        }

        #endregion
    }
}
