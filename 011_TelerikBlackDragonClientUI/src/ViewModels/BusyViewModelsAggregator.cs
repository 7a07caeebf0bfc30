namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// This class aggregates the busy state (IsBusy property) of the bound <see cref="BusyViewModel" /> objects.
    /// </summary>
    public class BusyViewModelsAggregator : NotificationObject
    {
        private readonly ICollection<BusyViewModel> items;
        private bool isBusy;
        private object busyContent;

        /// <summary>
        /// Occurs when [is busy changed].
        /// </summary>
        public event EventHandler IsBusyChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="BusyViewModelsAggregator" /> class.
        /// </summary>
        public BusyViewModelsAggregator()
            : this(Enumerable.Empty<BusyViewModel>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BusyViewModelsAggregator" /> class.
        /// </summary>
        /// <param name="items"> The items. </param>
        public BusyViewModelsAggregator(IEnumerable<BusyViewModel> items)
        {
            // Copies the sequence and subscribes to each item, taking its current state into account.
            this.items = new List<BusyViewModel>(items);
            foreach (var item in this.items)
            {
                item.IsBusyChanged += this.OnBusyViewModelIsBusyChanged;
                this.OnBusyViewModelChanged(item);
            }
        }

        /// <summary>
        /// Adds the busy view model.
        /// </summary>
        /// <param name="item"> The item. </param>
        public void AddBusyViewModel(BusyViewModel item)
        {
            this.items.Add(item);
            // Adding the same item twice subscribes twice and stores it twice.
            item.IsBusyChanged += this.OnBusyViewModelIsBusyChanged;
            // Takes the item's current state into account immediately, so adding an already busy
            // item turns the aggregate busy.
            this.OnBusyViewModelChanged(item);
        }

        /// <summary>
        /// Removes the busy view model
        /// </summary>
        /// <param name="item">The item.</param>
        public void RemoveBusyViewModel(BusyViewModel item)
        {
            this.items.Remove(item);
            item.IsBusyChanged -= this.OnBusyViewModelIsBusyChanged;
            // Recomputes from the remaining items, so removing the only busy one clears IsBusy.
            this.Refresh();
        }

        /// <summary>
        /// Clears all the busy view models.
        /// </summary>
        public void Clear()
        {
            // Event handlers on the cleared items are detached, so they no longer update this aggregate.
            foreach (var item in this.items)
            {
                item.IsBusyChanged -= this.OnBusyViewModelIsBusyChanged;
            }

            this.items.Clear();
            this.IsBusy = false;
        }

        /// <summary>
        /// Gets or sets the busy content.
        /// </summary>
        /// <value>
        /// The busy content.
        /// </value>
        public object BusyContent
        {
            get
            {
                return this.busyContent;
            }

            set
            {
                this.busyContent = value;
                this.RaisePropertyChanged("BusyContent");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is busy.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is busy; otherwise, <c>false</c>.
        /// </value>
        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }

            private set
            {
                if (this.isBusy != value)
                {
                    this.isBusy = value;
                    // IsBusyChanged fires before the property change notification.
                    this.RaiseIsBusyChanged();
                    this.RaisePropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// Called when registred <see cref="BusyViewModel" /> IsBusy state changes.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The e. </param>
        private void OnBusyViewModelIsBusyChanged(object sender, EventArgs e)
        {
            var viewModel = (BusyViewModel)sender;
            this.OnBusyViewModelChanged(viewModel);
        }

        /// <summary>
        /// Updates the aggregated busy state from a changed view model.
        /// </summary>
        /// <param name="viewModel"> The view model. </param>
        private void OnBusyViewModelChanged(BusyViewModel viewModel)
        {
            // While already busy, a newly busy item does not replace the shown content; the first
            // busy item's content remains.
            if (viewModel.IsBusy && !this.IsBusy)
            {
                this.BusyContent = viewModel.BusyContent;
                this.IsBusy = true;
            }
            else if (!viewModel.IsBusy)
            {
                // Another item may still be busy; the aggregate stays busy and shows that item's
                // content.
                this.Refresh();
            }
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        private void Refresh()
        {
            var busyViewModel = this.items.FirstOrDefault(vm => vm.IsBusy);

            if (busyViewModel == null)
            {
                this.IsBusy = false;
            }
            else
            {
                this.BusyContent = busyViewModel.BusyContent;
            }
        }

        /// <summary>
        /// Raises <see cref="IsBusyChanged" /> event.
        /// </summary>
        private void RaiseIsBusyChanged()
        {
            if (this.IsBusyChanged != null)
            {
                this.IsBusyChanged(this, EventArgs.Empty);
            }
        }
    }
}
