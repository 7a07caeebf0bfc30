namespace Telerik.Windows.Controls.Data.DataFilter
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows.Input;
    using Telerik.Windows.Data;

    /// <summary>
    /// ViewModel class that represents an atomic unit from IFilterDescriptors. i.e. it can either be an IFitlerDescriptor or an ICompositeFilterDescriptor.
    /// </summary>
    public class FilterViewModel : ViewModelBase, IWeakEventListener<NotifyCollectionChangedEventArgs>
    {
        private AddFilterCommand addFilter;
        private RemoveFilterCommand removeFilter;
        private ToCompositeFilterCommand toCompositeFilter;

        private readonly bool canUserCreateCompositeFilters;
        private readonly Action<FilterOperatorsLoadingEventArgs> filterOperatorsLoadingCallback;
        private WeakEvent.WeakEventToken<NotifyCollectionChangedEventArgs> collectionChangedToken;
        private CompositeFilterViewModel parent;
        private CompositeFilterViewModel compositeFilter;
        private SimpleFilterViewModel simpleFilter;
        private IEnumerable<ItemPropertyDefinition> itemPropertyDefinitions;

        /// <summary>
        /// Gets the command used to add a FilterViewModel.
        /// </summary>
        /// <value>The command used to add a FilterViewModel.</value>
        public ICommand AddFilter
        {
            get
            {
                return this.addFilter ?? (this.addFilter = new AddFilterCommand(this));
            }
        }

        /// <summary>
        /// Gets the command used to remove a FilterViewModel.
        /// </summary>
        /// <value>The command used to remove a FilterViewModel.</value>
        public ICommand RemoveFilter
        {
            get
            {
                return this.removeFilter ?? (this.removeFilter = new RemoveFilterCommand(this));
            }
        }

        /// <summary>
        /// Gets the command used to create a CompositeFilter from the current FilterViewModel.
        /// </summary>
        /// <value>The command used to create a CompositeFilter from the current FilterViewModel.</value>
        public ICommand ToCompositeFilter
        {
            get
            {
                return this.toCompositeFilter ?? (this.toCompositeFilter = new ToCompositeFilterCommand(this));
            }
        }

        internal virtual void OnToCompositeCommand()
        {
            // Both children get a null descriptor, so each builds its own fresh simple and
            // composite descriptors and shares only the definitions, the flag and the callback.
            FilterViewModel simpleFilter1 = new FilterViewModel(null, this.ItemPropertyDefinitions, this.CanUserCreateCompositeFilters, this.FilterOperatorsLoadingCallback);
            FilterViewModel simpleFilter2 = new FilterViewModel(null, this.ItemPropertyDefinitions, this.CanUserCreateCompositeFilters, this.FilterOperatorsLoadingCallback);

            // Copy the SF property values of the current FilterViewModel
            simpleFilter1.SimpleFilter.SelectedMember = this.SimpleFilter.SelectedMember;
            // Member is copied before operator, since the operator list offered can depend on the
            // selected member.
            simpleFilter1.SimpleFilter.Operator = this.SimpleFilter.Operator;
            simpleFilter1.SimpleFilter.IsCaseSensitive = this.SimpleFilter.IsCaseSensitive;
            // Only the first copy gets the value; the second keeps the unset value from
            // PrepareSimpleFilter, so the user fills it in.
            simpleFilter1.SimpleFilter.Value = this.SimpleFilter.Value;

            // Adding the first child makes IsComposite true, and the collection-changed
            // subscription then raises IsComposite.
            this.CompositeFilter.Filters.Add(simpleFilter1);

            // Copy the member, operator and case sensitivity, but leave the value unset
            simpleFilter2.SimpleFilter.SelectedMember = this.SimpleFilter.SelectedMember;
            simpleFilter2.SimpleFilter.Operator = this.SimpleFilter.Operator;
            simpleFilter2.SimpleFilter.IsCaseSensitive = this.SimpleFilter.IsCaseSensitive;

            this.CompositeFilter.Filters.Add(simpleFilter2);
        }

        internal virtual void OnAddCommand()
        {
            // The new child starts as an empty simple filter with its value unset.
            this.CompositeFilter.Filters.Add(new FilterViewModel(null, this.ItemPropertyDefinitions, this.CanUserCreateCompositeFilters, this.FilterOperatorsLoadingCallback));
        }

        internal virtual void OnRemoveCommand()
        {
            // Removing is a no-op for a root filter or one already detached, so a repeated remove
            // does not throw.
            if (this.Parent != null && this.Parent.Filters != null && this.Parent.Filters.Contains(this))
            {
                this.Parent.Filters.Remove(this);
            }
        }
        
        /// <summary>
        /// Gets a flag, indicating whether or not the current is a Composite filter (i.e. ICompositeFilterDescriptor).
        /// </summary>
        /// <value>A Boolean indicating whether or not the current FilterViewModel is a CompositeFilterViewModel which has a CompositeFilter.</value>
        public virtual bool IsComposite
        {
            get
            {
                // Being composite depends only on the child count, so removing the last child
                // turns this back into a simple filter and Descriptor switches to the simple one.
                return this.CompositeFilter != null &&
                       this.CompositeFilter.Descriptor != null &&
                       this.CompositeFilter.Descriptor.FilterDescriptors != null &&
                       this.CompositeFilter.Descriptor.FilterDescriptors.Count > 0;
            }
        }

        /// <summary>
        /// Gets the view model for <see cref="CompositeFilterDescriptor" /> if the current filter descriptor is composite.
        /// </summary>
        /// <value>The CompositeFilterViewModel for the current FilterViewModel.</value>
        public CompositeFilterViewModel CompositeFilter
        {
            get
            {
                return this.compositeFilter;
            }
        }

        /// <summary>
        /// Gets the view model for <see cref="FilterDescriptor" /> if the current filter descriptor is simple.
        /// </summary>
        /// <value>The SimpleFilterViewModel of the current FilterViewModel.</value>
        public SimpleFilterViewModel SimpleFilter
        {
            get
            {
                return this.simpleFilter;
            }
        }

        /// <summary>
        /// Gets the parent filter.
        /// </summary>
        /// <value>The Parent CompositeFilter of the current FilterViewModel.</value>
        public CompositeFilterViewModel Parent
        {
            get
            {
                return this.parent;
            }

            // Raises change notification only when the reference actually changes, so reassigning
            // the same parent is silent.
            internal set
            {
                if (this.parent != value)
                {
                    this.parent = value;
                    this.OnPropertyChanged("Parent");
                }
            }
        }

        internal IEnumerable<ItemPropertyDefinition> ItemPropertyDefinitions
        {
            get
            {
                return this.itemPropertyDefinitions;
            }
        }

        /// <summary>
        /// Gets an information whether a user can create nested (composite) filters.
        /// </summary>
        /// <value>A Boolean indicating whether a user can create nested (composite) filters.</value>
        public bool CanUserCreateCompositeFilters
        {
            get
            {
                return this.canUserCreateCompositeFilters;
            }
        }

        /// <summary>
        /// Gets the actual <see cref="IFilterDescriptor" />.
        /// </summary>
        /// <value>The IFilterDescriptor for the current FilterViewModel.</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public IFilterDescriptor Descriptor
        {
            get
            {
                // The null checks here matter only after Dispose, when both view models have been
                // cleared.
                if (this.IsComposite)
                {
                    if (this.CompositeFilter != null)
                    {
                        return this.CompositeFilter.Descriptor;
                    }
                }
                else
                {
                    if (this.SimpleFilter != null)
                    {
                        return this.SimpleFilter.Descriptor;
                    }
                }

                return null;
            }
        }
        
        private Action<FilterOperatorsLoadingEventArgs> FilterOperatorsLoadingCallback
        {
            get
            {
                return this.filterOperatorsLoadingCallback;
            }
        }

        internal FilterViewModel(IFilterDescriptor filterDescriptor, IEnumerable<ItemPropertyDefinition> itemPropertyDefinitions, bool canUserCreateCompositeFilters, Action<FilterOperatorsLoadingEventArgs> filterOperatorsLoadingCallback)
        {
            // Only the definitions are required; a null callback is passed on as is.
            if (itemPropertyDefinitions == null)
            {
                throw new ArgumentNullException("itemPropertyDefinitions");
            }

            this.itemPropertyDefinitions = itemPropertyDefinitions;
            this.canUserCreateCompositeFilters = canUserCreateCompositeFilters;
            this.filterOperatorsLoadingCallback = filterOperatorsLoadingCallback;

            // Prepare is virtual and runs from the constructor, so an override sees a derived
            // instance whose own fields are not yet initialised.
            this.Prepare(filterDescriptor);
        }

        internal virtual void Prepare(IFilterDescriptor filterDescriptor)
        {
            // The composite part must be built first: SubscribeToEvents inside it reads
            // CompositeFilter.Filters.
            this.PrepareCompositeFilter(filterDescriptor);
            this.PrepareSimpleFilter(filterDescriptor);
        }

        /// <summary>
        /// Prepares the composite FilterViewModel - create a new one if the provided IFilter is not an ICompositeFilterDescriptor and subscribes to to a collection change event.
        /// </summary>
        internal void PrepareCompositeFilter(IFilterDescriptor filterDescriptor)
        {
            ICompositeFilterDescriptor compositeFilterDescriptor = filterDescriptor as ICompositeFilterDescriptor;
            if (compositeFilterDescriptor == null)
            {
                // A non-composite or null input still gets an empty composite, so CompositeFilter
                // is never null before Dispose and IsComposite starts false.
                compositeFilterDescriptor = new CompositeFilterDescriptor();
            }

            this.compositeFilter = new CompositeFilterViewModel(this, compositeFilterDescriptor, this.ItemPropertyDefinitions, this.CanUserCreateCompositeFilters, this.FilterOperatorsLoadingCallback);

            this.SubscribeToEvents();
        }

        /// <summary>
        /// Prepares the simple FilterViewModel - create a new one if the provided IFilter is not a FilterDescriptor.
        /// </summary>
        internal void PrepareSimpleFilter(IFilterDescriptor filterDescriptor)
        {
            FilterDescriptor simpleFilterDescriptor = filterDescriptor as FilterDescriptor;
            if (simpleFilterDescriptor == null)
            {
                simpleFilterDescriptor = new FilterDescriptor();
                // A fresh descriptor is marked unset rather than null, so null stays available as
                // a real filter value.
                simpleFilterDescriptor.Value = OperatorValueFilterDescriptorBase.UnsetValue;
            }

            simpleFilter = new SimpleFilterViewModel(simpleFilterDescriptor, this.ItemPropertyDefinitions, this.FilterOperatorsLoadingCallback);
        }

        void IWeakEventListener<NotifyCollectionChangedEventArgs>.ReceiveWeakEvent(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Any add, remove or reset in the children collection may flip IsComposite, so it is
            // re-raised without checking the change kind.
            this.OnPropertyChanged("IsComposite");
        }

        private void SubscribeToEvents()
        {
            // A weak subscription keeps the children collection from holding this view model alive
            // if Dispose is never called.
            this.collectionChangedToken = WeakEvent.Subscribe<ObservableCollection<FilterViewModel>, NotifyCollectionChangedEventArgs>(
                "CollectionChanged",
                this.CompositeFilter.Filters,
                this);
        }

        private void UnsubscribeFromEvents()
        {
            if (this.collectionChangedToken != null)
            {
                this.collectionChangedToken.Unsubscribe();
                // Clearing the token makes a second Dispose skip the unsubscribe.
                this.collectionChangedToken = null;
            }
        }

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.IsComposite ? "Composite" : "Simple");
            sb.Append(", ");
            sb.Append("CompositeFilter: " + this.CompositeFilter);
            sb.Append(", ");
            sb.Append("SimpleFilter: " + this.SimpleFilter);

            return sb.ToString();
        }

        /// <summary>
        /// When implemented in a derived class, this method is responsible for handling disposing.
        /// </summary>
        /// <param name="disposing">A Boolean which determines whether or not disposing has been initiated by code or by the garbage collector.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing before disposing the composite stops collection changes during
                // teardown from raising IsComposite on a half-cleared object.
                this.UnsubscribeFromEvents();

                if (this.SimpleFilter != null)
                {
                    this.SimpleFilter.Dispose();
                    this.simpleFilter = null;
                }

                if (this.CompositeFilter != null)
                {
                    this.CompositeFilter.Dispose();
                    this.compositeFilter = null;
                }

                this.parent = null;
                this.itemPropertyDefinitions = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the Automation ID for the filter.
        /// </summary>
        /// <returns>The automation ID of the filter.</returns>
        internal String GetAutomationID()
        {
            // The id is the root marker followed by each ancestor's index; for example the second
            // child of the first root child gives "R01".
            var builder = new StringBuilder();

            if (this.Parent != null)
            {
                if (this.Parent.ParentViewModel != null)
                {
                    builder.Append(this.Parent.ParentViewModel.GetAutomationID());
                }
                else
                {
                    builder.Append("R");
                }

                // IndexOf returns -1 when this is not in the parent's collection, which then
                // appears in the id.
                builder.Append(this.Parent.Filters.IndexOf(this));
                return builder.ToString();
            }
            else
            {
                return "R";
            }
        }

        /// <summary>
        /// Represents the ICommand that creates a new filter based on the parent's ItemPropertyDefinitions collection.
        /// </summary>
        private class AddFilterCommand : ICommand
        {
            private EventHandler canExcecuteChanged;
            private FilterViewModel viewModel;

            public AddFilterCommand(FilterViewModel viewModel)
            {
                this.viewModel = viewModel;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            event EventHandler ICommand.CanExecuteChanged
            {
                add
                {
                    this.canExcecuteChanged += value;
                }

                remove
                {
                    this.canExcecuteChanged -= value;
                }
            }

            public void Execute(object parameter)
            {
                this.viewModel.OnAddCommand();
            }
        }

        private class RemoveFilterCommand : ICommand
        {
            private EventHandler canExcecuteChanged;
            private FilterViewModel viewModel;

            public RemoveFilterCommand(FilterViewModel viewModel)
            {
                this.viewModel = viewModel;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            event EventHandler ICommand.CanExecuteChanged
            {
                add
                {
                    this.canExcecuteChanged += value;
                }

                remove
                {
                    this.canExcecuteChanged -= value;
                }
            }

            public void Execute(object parameter)
            {
                this.viewModel.OnRemoveCommand();
            }
        }

        /// <summary>
        /// Represents the ICommand that encapsulates the current (Simple) filter with an outer Composit filter to the view model.
        /// </summary>
        private class ToCompositeFilterCommand : ICommand
        {
            private EventHandler canExcecuteChanged;
            private FilterViewModel viewModel;

            public ToCompositeFilterCommand(FilterViewModel viewModel)
            {
                this.viewModel = viewModel;
            }

            public bool CanExecute(object parameter)
            {
                // Read only when asked; the flag is readonly, so CanExecuteChanged has no reason
                // to be raised.
                return this.viewModel.canUserCreateCompositeFilters;
            }

            event EventHandler ICommand.CanExecuteChanged
            {
                add
                {
                    this.canExcecuteChanged += value;
                }

                remove
                {
                    this.canExcecuteChanged -= value;
                }
            }

            public void Execute(object parameter)
            {
                this.viewModel.OnToCompositeCommand();
            }
        }
    }
}
