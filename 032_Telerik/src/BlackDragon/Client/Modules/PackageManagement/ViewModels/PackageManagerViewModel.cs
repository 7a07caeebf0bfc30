/*
 * Hosts the package tabs and debounces the shared search box. Each changed SearchText is pushed
 * into a subject, throttled by 300 ms, marshalled onto the imported SynchronizationContext and
 * applied as a filter to the selected tab's view. Switching tabs clears the outgoing tab's filter,
 * then reapplies the current text to the new tab and calls OnNavigating on its view model if that
 * model supports navigation. The subscription is built in OnImportsSatisfied because it needs the
 * imported context.
 */
using System;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.UI.Tabs;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PackageManagerViewModel : InteractionTabViewModelBase<IPackagesTabView>
    {
        private readonly TimeSpan searchTextDelay = TimeSpan.FromMilliseconds(300);
        private readonly Subject<string> searchTextChangedObservable = new Subject<string>();

        private IDisposable observableToken;
        private string searchText;

		[Import]
		public SynchronizationContext SynchronizationContext
		{
			get;
			set;
		}

        public string SearchText
        {
            get
            {
                return this.searchText;
            }
            set
            {
                if (this.searchText != value)
                {
                    this.searchText = value;
                    this.RaisePropertyChanged("SearchText");
                    // Every distinct value goes to the subject; Throttle passes on only the last
                    // one after 300 ms of quiet, so fast typing filters once.
                    this.searchTextChangedObservable.OnNext(value);
                }
            }
        }

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

			// Guards against a second subscription if imports are satisfied again.
			if (this.observableToken == null)
			{
				// Throttle emits on a timer thread, so ObserveOn moves the result back to the
				// context before the view is touched.
				this.observableToken = this.searchTextChangedObservable
				                           .Throttle(this.searchTextDelay)
				                           .ObserveOn(this.SynchronizationContext)
				                           .Subscribe(text => this.ApplyFilter(text));
			}
        }

        /// <summary>
        /// Runs while the old tab is still selected, so it is that tab's filter that is cleared.
        /// </summary>
        protected override void OnSelectedItemChanging(EventArgs eventArgs)
        {
            var tabView = this.GetSelectedTabView();

            if (tabView != null)
            {
                tabView.ClearItemsFilter();
            }
        }

        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            // Tab switches apply the text at once, without waiting for the throttle.
            this.ApplyFilter(this.SearchText);
            this.NotifyNavigating();
        }

        private void NotifyNavigating()
        {
            var tabView = this.GetSelectedTabView();
            if (tabView != null &&
                tabView.ViewModel is INavigationViewModel)
            {
                var navigationViewModel = tabView.ViewModel as INavigationViewModel;
                navigationViewModel.OnNavigating(null);
            }
        }

        private void ApplyFilter(string filter)
        {
            var tabView = this.GetSelectedTabView();

            if (tabView != null)
            {
                tabView.ApplyItemsFilter(filter);
            }
        }

        private IPackagesTabView GetSelectedTabView()
        {
            if (this.SelectedItem != null)
            {
                // Content that isn't an IPackagesTabView yields null, which every caller checks
                // and skips.
                return this.SelectedItem.Content as IPackagesTabView;
            }

            return null;
        }
    }
}
