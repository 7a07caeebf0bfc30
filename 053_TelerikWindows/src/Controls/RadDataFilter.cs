using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.Data.DataFilter;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
	/// <summary>
	/// Represents a RadDataFilter.
	/// </summary>
	[TelerikToolboxCategory("Data")]
	public class RadDataFilter : Control, IThemable 
	{
        /// <summary>
        /// Identifies the <see cref="RadDataFilter.AutoGenerateItemPropertyDefinitions"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty AutoGenerateItemPropertyDefinitionsProperty =
            DependencyProperty.Register("AutoGenerateItemPropertyDefinitions", typeof(bool), typeof(RadDataFilter),
                new PropertyMetadata(true, OnAutoGenerateItemPropertyDefinitionsPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="RadDataFilter.CanUserCreateCompositeFilters"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty CanUserCreateCompositeFiltersProperty =
            DependencyProperty.Register("CanUserCreateCompositeFilters", typeof(bool), typeof(RadDataFilter),
                new PropertyMetadata(true, OnCanUserCreateCompositeFiltersPropertyChanged));

        /// <summary>
        /// Read-only registration: outside code can read ViewModel, but only the private setter,
        /// used by RefreshViewModel, can assign it through this key.
        /// </summary>
        private static readonly DependencyPropertyKey ViewModelPropertyKey
            = DependencyPropertyExtensions.RegisterReadOnly("ViewModel", typeof(FilterViewModel),
                typeof(RadDataFilter), new PropertyMetadata(OnViewModelPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="RadDataFilter.ViewModel"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = ViewModelPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="RadDataFilter.EditorTemplateSelector"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty EditorTemplateSelectorProperty =
            DependencyProperty.Register("EditorTemplateSelector", typeof(DataTemplateSelector), typeof(RadDataFilter),
                new PropertyMetadata(null, OnEditorTemplateSelectorPropertyChanged));

        /// <summary>
        /// Automation id captured on each OnCreateAutomationPeer call and exposed through the
        /// internal CachedAutomationId property.
        /// </summary>
        private string cachedAutomationId;

        #region Source Properties

        /// <summary>
        /// Internal wrapper around Source, created once in the constructor and never reassigned, so
        /// FilterDescriptors and FilteredSource refer to the same instance for the control's whole
        /// lifetime.
        /// </summary>
        private readonly DataItemCollection items;

        /// <summary>
        /// Identifies the <see cref="RadDataFilter.Source"/> DependencyProperty. 
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(IEnumerable), typeof(RadDataFilter),
                new PropertyMetadata(OnSourcePropertyChanged));

        #endregion

		#region Fields

		/// <summary>
		/// Backing delegate fields for the three events with custom accessors; each is raised only
		/// through its protected On... method.
		/// </summary>
		private EventHandler<FilterOperatorsLoadingEventArgs> filterOperatorsLoading;

	    private EventHandler<EditorCreatedEventArgs> editorCreated;

        private EventHandler<DataFilterAutoGeneratingItemPropertyDefinitionEventArgs> autoGeneratingItemPropertyDefinition;

	    /// <summary>
	    /// Created lazily by the ItemPropertyDefinitions getter, which also attaches the change
	    /// handlers; the constructor's RefreshViewModel call touches the getter, so this is
	    /// non-null once construction finishes.
	    /// </summary>
	    private ItemPropertyDefinitionCollection itemPropertyDefinitions;

        /// <summary>
        /// Set only in EndInit; until then, edits to ItemPropertyDefinitions neither prune
        /// descriptors nor rebuild the view model.
        /// </summary>
        private bool initialized;

		#endregion
       
        #region Events

        /// <summary>
        /// Occurs when RadDataFilter's FilterOperators are being loaded.
        /// </summary>
        public event EventHandler<FilterOperatorsLoadingEventArgs> FilterOperatorsLoading
        {
            add
            {
                EventHandler<FilterOperatorsLoadingEventArgs> handler;
                EventHandler<FilterOperatorsLoadingEventArgs> currentHandler = this.filterOperatorsLoading;

                // Lock-free subscribe: combine against a snapshot and store the result only if the
                // field still holds that snapshot. CompareExchange returns the value it found, so
                // a mismatch means another thread changed the field, and the loop retries with
                // that newer value.
                do
                {
                    handler = currentHandler;
                    EventHandler<FilterOperatorsLoadingEventArgs> newValue = (EventHandler<FilterOperatorsLoadingEventArgs>)Delegate.Combine(handler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<FilterOperatorsLoadingEventArgs>>(ref this.filterOperatorsLoading, newValue, handler);
                }
                while (currentHandler != handler);
            }

            remove
            {
                EventHandler<FilterOperatorsLoadingEventArgs> handler;
                EventHandler<FilterOperatorsLoadingEventArgs> currentHandler = this.filterOperatorsLoading;

                // Same retry loop for removal; removing a handler that was never added yields an
                // unchanged delegate, so the exchange succeeds at once and the loop ends.
                do
                {
                    handler = currentHandler;
                    EventHandler<FilterOperatorsLoadingEventArgs> newValue = (EventHandler<FilterOperatorsLoadingEventArgs>)Delegate.Remove(handler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<FilterOperatorsLoadingEventArgs>>(ref this.filterOperatorsLoading, newValue, handler);
                }
                while (currentHandler != handler);
            }
        }

	    /// <summary>
	    /// Occurs when RadDataFilter's Editor is created.
	    /// </summary>
	    public event EventHandler<EditorCreatedEventArgs> EditorCreated
	    {
	        add
	        {
	            EventHandler<EditorCreatedEventArgs> handler;
	            EventHandler<EditorCreatedEventArgs> currentHandler = this.editorCreated;

	            // Same compare-exchange retry as the FilterOperatorsLoading accessors.
	            do
	            {
	                handler = currentHandler;
	                EventHandler<EditorCreatedEventArgs> newValue = (EventHandler<EditorCreatedEventArgs>)Delegate.Combine(handler, value);
	                currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<EditorCreatedEventArgs>>(ref this.editorCreated, newValue, handler);
	            }
	            while (currentHandler != handler);
	        }

	        remove
	        {
	            EventHandler<EditorCreatedEventArgs> handler;
	            EventHandler<EditorCreatedEventArgs> currentHandler = this.editorCreated;

	            // Retries until the removal is stored against an unchanged snapshot.
	            do
	            {
	                handler = currentHandler;
	                EventHandler<EditorCreatedEventArgs> newValue = (EventHandler<EditorCreatedEventArgs>)Delegate.Remove(handler, value);
	                currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<EditorCreatedEventArgs>>(ref this.editorCreated, newValue, handler);
	            }
	            while (currentHandler != handler);
	        }
	    }

	    /// <summary>
        /// Occurs when RadDataFilter's ItemPropertyDefinition is being auto-generated.
        /// </summary>
		public event EventHandler<DataFilterAutoGeneratingItemPropertyDefinitionEventArgs> AutoGeneratingItemPropertyDefinition
        {
            add
            {
                EventHandler<DataFilterAutoGeneratingItemPropertyDefinitionEventArgs> handler;
                EventHandler<DataFilterAutoGeneratingItemPropertyDefinitionEventArgs> currentHandler = this.autoGeneratingItemPropertyDefinition;

                // Same compare-exchange retry as the other two events.
                do
                {
                    handler = currentHandler;
                    EventHandler<DataFilterAutoGeneratingItemPropertyDefinitionEventArgs> newValue = (EventHandler<DataFilterAutoGeneratingItemPropertyDefinitionEventArgs>)Delegate.Combine(handler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DataFilterAutoGeneratingItemPropertyDefinitionEventArgs>>(ref this.autoGeneratingItemPropertyDefinition, newValue, handler);
                }
                while (currentHandler != handler);
            }

            remove
            {
                EventHandler<DataFilterAutoGeneratingItemPropertyDefinitionEventArgs> handler;
                EventHandler<DataFilterAutoGeneratingItemPropertyDefinitionEventArgs> currentHandler = this.autoGeneratingItemPropertyDefinition;

                // Retries until the removal is stored against an unchanged snapshot.
                do
                {
                    handler = currentHandler;
                    EventHandler<DataFilterAutoGeneratingItemPropertyDefinitionEventArgs> newValue = (EventHandler<DataFilterAutoGeneratingItemPropertyDefinitionEventArgs>)Delegate.Remove(handler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DataFilterAutoGeneratingItemPropertyDefinitionEventArgs>>(ref this.autoGeneratingItemPropertyDefinition, newValue, handler);
                }
                while (currentHandler != handler);
            }
        }

		#endregion
       
        #region Public Properties
        
		/// <summary>
		/// Gets or sets whether the RadDataFilter is providing the ItemPropertyDefinitions.
		/// </summary> 
		public bool AutoGenerateItemPropertyDefinitions
        {
            get
            {
                return (bool)GetValue(AutoGenerateItemPropertyDefinitionsProperty);
            }
            set
            {
                SetValue(AutoGenerateItemPropertyDefinitionsProperty, value);
            }
        }

        private static void OnAutoGenerateItemPropertyDefinitionsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadDataFilter)d).OnAutoGenerateItemPropertyDefinitionsPropertyChanged();
        }

        /// <summary>
        /// Gets or sets whether an end user may create composite filters.
        /// </summary>
        public bool CanUserCreateCompositeFilters
        {
            get
            {
                return (bool)GetValue(CanUserCreateCompositeFiltersProperty);
            }
            set
            {
                SetValue(CanUserCreateCompositeFiltersProperty, value);
            }
        }

        private static void OnCanUserCreateCompositeFiltersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadDataFilter)d).OnCanUserCreateCompositeFiltersPropertyChanged();
        }

        /// <summary>
        /// Gets the view model of the RadDataFilter.
        /// </summary>
	    public FilterViewModel ViewModel
	    {
	        get
	        {
                return (FilterViewModel)this.GetValue(ViewModelProperty);
	        }
	        private set
	        {
	            this.SetValue(ViewModelPropertyKey, value);
	        }
	    }

        /// <summary>
        /// Disposes the view model being replaced; on the first assignment the old value is null,
        /// and the as-cast skips it.
        /// </summary>
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IDisposable disposable = e.OldValue as IDisposable;

            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

	    /// <summary>
	    /// Gets or sets the editor template selector of the RadDataFilter.
	    /// </summary>
	    public DataTemplateSelector EditorTemplateSelector
	    {
	        get
	        {
	            return (DataTemplateSelector)GetValue(EditorTemplateSelectorProperty);
	        }
	        set
	        {
	            SetValue(EditorTemplateSelectorProperty, value);
	        }
	    }

	    private static void OnEditorTemplateSelectorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	    {
	        ((RadDataFilter)d).OnEditorTemplateSelectorPropertyChanged((DataTemplateSelector)e.NewValue);
	    }

	    /// <summary>
	    /// Gets the item property definitions of the RadDataFilter.
	    /// </summary>
	    public ItemPropertyDefinitionCollection ItemPropertyDefinitions
	    {
	        get
	        {
	            // The first access creates the collection and subscribes to it, so the handlers
	            // are attached once for the only collection this control ever holds.
	            if (this.itemPropertyDefinitions == null)
	            {
                    this.itemPropertyDefinitions = new ItemPropertyDefinitionCollection();
	                this.SubscribeToItemPropertyDefinitionsEvents();
	            }

	            return this.itemPropertyDefinitions;
	        }
	    }

        /// <summary>
        /// Reached from the lazy getter only after the field is set, so the getter calls here
        /// return the existing collection instead of recursing.
        /// </summary>
        private void SubscribeToItemPropertyDefinitionsEvents()
        {
            this.ItemPropertyDefinitions.CollectionChanged += this.OnItemPropertyDefinitionsCollectionChanged;
            this.ItemPropertyDefinitions.ItemChanged += this.OnItemPropertyDefinitionsItemChanged;
        }

        /// <summary>
        /// Checks the field directly, not the lazy getter, so calling this before any access does
        /// not create a collection just to detach from it.
        /// </summary>
        private void UnsubscribeFromItemPropertyDefinitionsEvents()
        {
            if (this.itemPropertyDefinitions != null)
            {
                this.itemPropertyDefinitions.CollectionChanged -= this.OnItemPropertyDefinitionsCollectionChanged;
                this.itemPropertyDefinitions.ItemChanged -= this.OnItemPropertyDefinitionsItemChanged;
            }
        }

        /// <summary>
        /// Both definition handlers do the same work: drop filter descriptors that no longer match
        /// any definition, then rebuild the view model so the UI reflects the new list.
        /// </summary>
        private void OnItemPropertyDefinitionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.initialized)
            {
                // ToList gives the recursive walk a fixed snapshot of the definitions.
                DeleteInvalidFilterDescriptors(this.FilterDescriptors, this.ItemPropertyDefinitions.ToList());
                this.RefreshViewModel();
            }
        }

        private void OnItemPropertyDefinitionsItemChanged(object sender, ItemChangedEventArgs<ItemPropertyDefinition> e)
        {
            if (this.initialized)
            {
                DeleteInvalidFilterDescriptors(this.FilterDescriptors, this.ItemPropertyDefinitions.ToList());
                this.RefreshViewModel();
            }
        }

        /// <summary>
        /// Walks from the last index down, so removing entry i never shifts the entries still to be
        /// visited. Example: descriptors [Name/string, Age/int] with only a Name/string definition
        /// left removes Age at i = 1, then keeps Name at i = 0.
        /// </summary>
        private static void DeleteInvalidFilterDescriptors(IList<IFilterDescriptor> filterDescriptors, List<ItemPropertyDefinition> itemPropertyDefinitions)
        {
            for (int i = filterDescriptors.Count - 1; i >= 0; i--)
            {
                FilterDescriptor fd = filterDescriptors[i] as FilterDescriptor;

                if (fd != null)
                {
                    // FirstOrDefault accepts several definitions that share the same name and type,
                    // so duplicate definitions keep the matching descriptor.
                    if (itemPropertyDefinitions.FirstOrDefault(ipd => ipd.PropertyName == fd.Member && ipd.PropertyType == fd.MemberType) == null)
                    {
                        filterDescriptors.Remove(fd);
                    }
                }
                else
                {
                    // Composite descriptors are never removed here; the walk only recurses into
                    // them and prunes their leaf descriptors, so a composite can remain with no
                    // children.
                    CompositeFilterDescriptor cfd = filterDescriptors[i] as CompositeFilterDescriptor;

                    if (cfd != null)
                    {
                        DeleteInvalidFilterDescriptors(cfd.FilterDescriptors, itemPropertyDefinitions);
                    }
                }
            }
        }
        #endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="RadDataFilter"/> class.
		/// </summary>
		public RadDataFilter()
		{
            TelerikLicense.Verify(this);
            this.items = new DataItemCollection();
            // The wrapper is configured before any source is set, so every later SetItemsSource
            // runs under this descriptor synchronization mode.
            this.items.DescriptorsSynchronizationMode = SynchronizationMode.OneWayToSource;
            this.items.PropertyChanged += this.OnItemsPropertyChanged;

            // Builds an initial view model over the empty descriptors and definitions, so
            // ViewModel is never null after construction, which ToString relies on.
            this.RefreshViewModel();
		}

        /// <summary>
        /// Reset the RadDataFilter's theme with the new theme effect.
        /// </summary>
        public void ResetTheme()
        {
            this.SetDefaultStyleKey();
        }
        
		/// <summary>
		/// Called when initialization of the current System.Windows.Controls.RadDataFilter element is complete.
		/// </summary> 
		public override void EndInit()
		{
			base.EndInit();
			// From here on, definition changes prune descriptors and rebuild the view model.
			this.initialized = true;
		}

		#endregion
        
        #region Events handlers
        
		/// <summary>
		/// Initializes static members of the <see cref="RadDataFilter"/> class.
		/// </summary>		
		static RadDataFilter()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadDataFilter), new FrameworkPropertyMetadata(typeof(RadDataFilter)));
            // Class handler: every RequestEditorEvent routed through any RadDataFilter reaches
            // OnEditorRequested with that filter as the sender.
            EventManager.RegisterClassHandler(typeof(RadDataFilter), FilterEditor.RequestEditorEvent, new RequestEditorEventHandler(OnEditorRequested));
        }
        
		/// <summary>
		/// Called before the <see cref="E:System.Windows.Controls.RadDataFilter.Initialized"/> event occurs.
		/// </summary>
		/// <param name="e">An <see cref="T:System.Windows.RoutedEventArgs"/> that contains event data.</param>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Applies the same StyleManager default style key that ResetTheme sets again later.
			StyleManager.SetDefaultStyleKey(this, typeof(RadDataFilter));
		}

		#endregion

#region Public Methods

	    internal string CachedAutomationId
        {
            get
            {
                return this.cachedAutomationId;
            }
            set
            {
                this.cachedAutomationId = value;
            }
        }

		/// <summary>
		/// Called in response to a call to <see cref="M:System.Windows.UIElement.OnCreateAutomationPeer"/>. This method returns an automation peer implementation specific to RadDataFilter, which enables support for UI automation. 
		/// </summary>
		/// <returns>An instance of RadDataFilterAutomationPeer.</returns>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
            // Captures the current automation id each time a peer is created, before the peer is
            // constructed.
            this.CachedAutomationId = AutomationProperties.GetAutomationId(this);
		    return new RadDataFilterAutomationPeer(this);
		}

        /// <summary>
        /// Raises the <see cref="FilterOperatorsLoading"/> event.
        /// </summary>
        protected virtual void OnFilterOperatorsLoading(FilterOperatorsLoadingEventArgs e)
        {
            // Copies the delegate to a local, so an unsubscribe on another thread between the null
            // check and the call cannot leave a null to invoke.
            EventHandler<FilterOperatorsLoadingEventArgs> handler = this.filterOperatorsLoading;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="EditorCreated"/> event.
        /// </summary>
        protected virtual void OnEditorCreated(EditorCreatedEventArgs e)
        {
            EventHandler<EditorCreatedEventArgs> handler = this.editorCreated;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="AutoGeneratingItemPropertyDefinition"/> event. 
        /// </summary>
        protected virtual void OnAutoGeneratingItemPropertyDefinition(DataFilterAutoGeneratingItemPropertyDefinitionEventArgs e)
        {
            EventHandler<DataFilterAutoGeneratingItemPropertyDefinitionEventArgs> handler = this.autoGeneratingItemPropertyDefinition;

            if (handler != null)
            {
                handler(this, e);
            }
        }

#endregion

		#region Methods
       
        /// <summary>
        /// Each call disposes the current view model and builds a new root from the current
        /// descriptors, definitions and composite flag. EditorTemplateSelector is not passed in; a
        /// change to it only triggers this rebuild.
        /// </summary>
        private void RefreshViewModel()
        {
            IDisposable disposableViewModel = this.ViewModel;

            if (disposableViewModel != null)
            {
                disposableViewModel.Dispose();
            }

            // OnFilterOperatorsLoading is handed over as a callback, so operator loading inside
            // the view model raises this control's FilterOperatorsLoading event.
            this.ViewModel = new RootFilterViewModel(this.FilterDescriptors, this.ItemPropertyDefinitions, this.CanUserCreateCompositeFilters, this.OnFilterOperatorsLoading);
        }

        /// <summary>
        /// Definitions are refreshed first, so the rebuilt view model sees the updated list.
        /// </summary>
        private void OnAutoGenerateItemPropertyDefinitionsPropertyChanged()
        {
            this.RefreshAutoGeneratedItemPropertyDefinitions();
            this.RefreshViewModel();
        }

        /// <summary>
        /// Removes only entries flagged IsAutoGenerated; definitions added by the user stay.
        /// </summary>
        private void ClearAutoGeneratedItemPropertyDefinitions()
        {
            List<ItemPropertyDefinition> autoGeneratedItemPropertyDefinitions
                = (from ipd in this.ItemPropertyDefinitions where ipd.IsAutoGenerated select ipd).ToList();

            // With nothing to remove, the handlers stay attached and no work is done.
            if (autoGeneratedItemPropertyDefinitions.Count > 0)
            {
                // Detaching the handlers keeps each removal from pruning descriptors and
                // rebuilding the view model; callers rebuild once after the batch.
                this.UnsubscribeFromItemPropertyDefinitionsEvents();

                CollectionExtensions.RemoveItems(this.ItemPropertyDefinitions, autoGeneratedItemPropertyDefinitions);

                this.SubscribeToItemPropertyDefinitionsEvents();
            }
        }

        private void AddAutoGeneratedItemPropertyDefinitions()
        {
            // With no source, ItemProperties is null and no definitions are generated.
            if (this.items.ItemProperties != null)
            {
                ICollection<ItemPropertyDefinition> autoGeneratedItemPropertyDefinitions = this.items.ItemProperties.ToOrderedAutoGenerateFilterItemPropertyDefinitions();

                if (autoGeneratedItemPropertyDefinitions.Count > 0)
                {
                    DataFilterAutoGeneratingItemPropertyDefinitionEventArgs eventArgs;
                    // Handlers are detached for the whole batch, so adding N definitions causes no
                    // per-item refreshes; the caller rebuilds the view model once.
                    this.UnsubscribeFromItemPropertyDefinitionsEvents();

                    foreach (ItemPropertyDefinition aipd in autoGeneratedItemPropertyDefinitions)
                    {
                        eventArgs = new DataFilterAutoGeneratingItemPropertyDefinitionEventArgs(aipd);
                        this.OnAutoGeneratingItemPropertyDefinition(eventArgs);

                        // Cancel skips only this definition; the loop goes on to the next one.
                        if (!eventArgs.Cancel)
                        {
                            this.ItemPropertyDefinitions.Add(aipd);
                        }
                    }

                    this.SubscribeToItemPropertyDefinitionsEvents();
                }
            }
        }

        /// <summary>
        /// The composite flag is read only when a view model is built, so a rebuild is enough to
        /// apply it.
        /// </summary>
        private void OnCanUserCreateCompositeFiltersPropertyChanged()
        {
            this.RefreshViewModel();
        }

        private void RefreshAutoGeneratedItemPropertyDefinitions()
        {
            this.ClearAutoGeneratedItemPropertyDefinitions();

            if (this.AutoGenerateItemPropertyDefinitions)
            {
                this.AddAutoGeneratedItemPropertyDefinitions();
            }
        }

        /// <summary>
        /// The selector is read when each editor is requested; the rebuild makes existing editors
        /// get requested again.
        /// </summary>
        private void OnEditorTemplateSelectorPropertyChanged(DataTemplateSelector newEditorTemplateSelector)
        {
            this.RefreshViewModel();
        }

        /// <summary>
        /// Requests whose sender is not a RadDataFilter are ignored and keep routing.
        /// </summary>
        private static void OnEditorRequested(object sender, RequestEditorEventArgs e)
        {
            RadDataFilter radDataFilter = sender as RadDataFilter;

            if (radDataFilter != null)
            {
                radDataFilter.OnEditorRequested(e);
            }
        }

        /// <summary>
        /// The template selector is tried first. If no selector is set, it returns no template, or
        /// the template's root is not a FrameworkElement, the factory builds the editor.
        /// </summary>
        private void OnEditorRequested(RequestEditorEventArgs e)
        {
            FrameworkElement editor = null;

            if (this.EditorTemplateSelector != null)
            {
                // OriginalSource, the element that raised the request, is passed as the selector's
                // container.
                DataTemplate editorTemplate = this.EditorTemplateSelector.SelectTemplate(e.ItemPropertyDefinition, (DependencyObject)e.OriginalSource);

                if (editorTemplate != null)
                {
                    editor = editorTemplate.LoadContent() as FrameworkElement;
                }
            }

            if (editor == null)
            {
                editor = FilterEditorFactory.CreateEditor(e.ItemPropertyDefinition);
                // Only editors built by the factory are themed here; templated editors keep
                // whatever their template gives them.
                this.SetTheme(editor);
            }

            // EditorCreated fires before the editor is handed back, so handlers can adjust it
            // first. Marking the request handled stops it from routing further.
            this.OnEditorCreated(new EditorCreatedEventArgs(editor, e.ItemPropertyDefinition));
            e.Editor = editor;
            e.Handled = true;
        }

        private void SetTheme(FrameworkElement editor)
        {
            // The editor first inherits the theme from this filter.
            StyleManager.SetThemeFromParent(editor, this);

            // If the editor still has no theme and is a core framework element, it falls back to
            // the application theme, or else to the standard theme stored under the default theme
            // name.
            if (StyleManager.GetTheme(editor) == null && FilterEditorFactory.IsCoreFrameworkElement(editor))
            {
                Theme theme = StyleManager.ApplicationTheme ?? ThemeManager.StandardThemes[ThemeManager.DefaultThemeName];
                StyleManager.SetTheme(editor, theme);
            }
        }

        private void SetDefaultStyleKey()
        {
            StyleManager.SetDefaultStyleKey(this, typeof(RadDataFilter));
        }
		#endregion

        #region ToString

	    /// <summary>
	    /// Returns a string that represents the current object.
	    /// </summary>
	    public override string ToString()
	    {
	        // Delegates to the view model, which the constructor always sets.
	        return this.ViewModel.ToString();
	    }
	    
        #endregion

        #region Source

        /// <summary>
        /// Gets or sets the source used to generate the content of the <see cref="RadDataFilter"/>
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

        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadDataFilter)d).SetSource((IEnumerable)e.NewValue);
        }

        private void SetSource(IEnumerable newSource)
        {
            if (newSource != null)
            {
                // The items handler is detached during the swap, so an ItemProperties notification
                // raised by SetItemsSource does not trigger a refresh here; the explicit refresh
                // at the end covers it.
                this.items.PropertyChanged -= this.OnItemsPropertyChanged;
                this.items.SetItemsSource(newSource);
                this.items.PropertyChanged += this.OnItemsPropertyChanged;

                IQueryableCollectionView newQueryableSource = newSource as IQueryableCollectionView;

                if (newQueryableSource != null)
                {
                    // Descriptors are synchronized only when the new source is an
                    // IQueryableCollectionView and this control already holds descriptors. A view
                    // assigned to a control with no descriptors leaves both collections as they
                    // are.
                    if (this.FilterDescriptors.Count > 0)
                    {
                        CollectionHelper.Equalize(this.FilterDescriptors, newQueryableSource.FilterDescriptors);
                    }
                }
            }
            else
            {
                this.items.ClearItemsSource();
            }

            // The definitions are refreshed before the view model is built, so the new root sees
            // the new source's properties.
            this.RefreshAutoGeneratedItemPropertyDefinitions();
            this.RefreshViewModel();
        }

        /// <summary>
        /// Gets the collection of composite filter descriptors that the data source is composed of.
        /// </summary>
        public CompositeFilterDescriptorCollection FilterDescriptors
        {
            // Returns the wrapper's own descriptor collection, which is the collection the view
            // model is built on.
            get
            {
                return this.items.FilterDescriptors;
            }
        }

        /// <summary>
        /// Returns the filtered data source.
        /// </summary>
        public IEnumerable FilteredSource
        {
            get
            {
                // The wrapper itself is the filtered result, not the original Source.
                return this.items;
            }
        }

        private void OnItemsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ItemProperties" && this.NeedsToRefreshItemPropertyDefinitions())
            {
                this.RefreshAutoGeneratedItemPropertyDefinitions();
                this.RefreshViewModel();
            }
        }

        private bool NeedsToRefreshItemPropertyDefinitions()
        {
            List<System.ComponentModel.ItemPropertyInfo> autoGeneratedItemPropertyDefinitionItemPropertyInfos
                = (from ipd in this.ItemPropertyDefinitions where ipd.IsAutoGenerated select ipd.ItemPropertyInfo).ToList();

            List<System.ComponentModel.ItemPropertyInfo> itemPropertyInfos
                = this.items.ItemProperties != null ? this.items.ItemProperties.ToList() : new List<System.ComponentModel.ItemPropertyInfo>();

            if (autoGeneratedItemPropertyDefinitionItemPropertyInfos.Count != itemPropertyInfos.Count)
                return true;

            for (int i = 0; i < itemPropertyInfos.Count; i++)
            {
                if (autoGeneratedItemPropertyDefinitionItemPropertyInfos[i] != itemPropertyInfos[i])
                    return true;
            }

            return false;
        }

        #endregion
    }
}
