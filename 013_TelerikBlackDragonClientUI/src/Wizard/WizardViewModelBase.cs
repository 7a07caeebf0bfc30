/*
 * Runs a wizard over pages supplied by composition as lazy imports with metadata, keeping a
 * current page, a default page and a stack of pages that were left behind. When a collection
 * change adds a page marked IsDefault and no page is current yet, that page becomes both the
 * default and the current page. Navigation comes from the three commands or from
 * NavigationRequested events of the current page, which this view model follows through the weak
 * event manager and re-subscribes to whenever the current page changes. Forward requests go to
 * NavigateTo and Backward requests go to GoBackTo.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.WeakEvents;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Collections;

namespace Telerik.BlackDragon.Client.UI.Wizard
{
    public abstract class WizardViewModelBase : ViewModelBase, IWeakEventListener, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Lookups by identifier scan this collection and take the first match, so of two pages
        /// with the same identifier only the earlier one is reachable.
        /// </summary>
        private readonly RecomposableCollection<Lazy<IWizardPage, IWizardPageMetadata>> pageCollection;
        private readonly DelegateCommand<string> navigateToCommand;
        private readonly DelegateCommand goToDefaultPageCommand;
        private readonly DelegateCommand<string> goBackToPageCommand;
        /// <summary>
        /// Pages navigated away from, newest on top; the default page is never pushed, so returning
        /// to it is handled separately.
        /// </summary>
        private readonly ObservableStack<Lazy<IWizardPage, IWizardPageMetadata>> backStack;
        private Lazy<IWizardPage, IWizardPageMetadata> currentPage;
        private Lazy<IWizardPage, IWizardPageMetadata> defaultPage;

        public ICommand NavigateToCommand
        {
            get
            {
                return this.navigateToCommand;
            }
        }

        public ICommand GoToDefaultPageCommand
        {
            get
            {
                return this.goToDefaultPageCommand;
            }
        }

        public ICommand GoBackToPageCommand
        {
            get
            {
                return this.goBackToPageCommand;
            }
        }

        public INotifyCollectionChanged BackStack
        {
            get
            {
                return this.backStack;
            }
        }

        public Lazy<IWizardPage, IWizardPageMetadata> CurrentLazyPage
        {
            get
            {
                return this.currentPage;
            }

            // Compares by reference, so assigning the same import again raises nothing. The
            // listener is removed while currentPage still holds the old page and is added only
            // after it holds the new one.
            set
            {
                if (this.currentPage != value)
                {
                    this.OnCurrentPageChanging();
                    this.currentPage = value;
                    this.OnCurrentPageChanged();

                    this.RaisePropertyChanged("CurrentLazyPage");
                    this.RaisePropertyChanged(() => this.CurrentPage);
                }
            }
        }

        public IWizardPage CurrentPage
        {
            get
            {
                return this.CurrentLazyPage != null ? this.CurrentLazyPage.Value : null;
            }
        }

        public bool CanGoToDefaultPage
        {
            get
            {
                return this.CurrentLazyPage != this.defaultPage;
            }
        }

        protected ICollection<Lazy<IWizardPage, IWizardPageMetadata>> PageCollection
        {
            get
            {
                return this.pageCollection;
            }
        }

        public WizardViewModelBase()
        {
            var comparer = new ImportComparer<IWizardPage, IWizardPageMetadata>();
            this.pageCollection = new RecomposableCollection<Lazy<IWizardPage, IWizardPageMetadata>>(comparer);
            this.pageCollection.CollectionChanged += this.OnPageCollectionChanged;

            this.backStack = new ObservableStack<Lazy<IWizardPage, IWizardPageMetadata>>();
            this.navigateToCommand = new DelegateCommand<string>(this.NavigateTo);
            // The can-execute check reads CanGoToDefaultPage, and OnCurrentPageChanged raises
            // CanExecuteChanged so command sources re-query it.
            this.goToDefaultPageCommand = new DelegateCommand(this.GoToDefaultPage, () => { return this.CanGoToDefaultPage; });
            this.goBackToPageCommand = new DelegateCommand<string>(this.GoBackTo);
        }

        public virtual void OnImportsSatisfied()
        {
            this.pageCollection.OnImportsSatisfied();
        }

        public void NavigateTo(string pageIdentifier)
        {
            this.NavigateTo(pageIdentifier, null);
        }

        /// <summary>
        /// When setDefault is false, this reads the metadata of both the current page and the
        /// default page, so both must already be set. An unknown identifier changes nothing.
        /// Example with default A: A to B pushes nothing, B to C pushes B, and C to D pushes C,
        /// leaving B and C on the stack with C on top.
        /// </summary>
        public void NavigateTo(string pageIdentifier, object data, bool setDefault = false)
        {
            var page = this.GetPageByIdentifier(pageIdentifier);

            if (page != null)
            {
                // With setDefault, the target becomes the new default and the page being left is
                // not pushed.
                if (setDefault)
                {
                    this.defaultPage = page;
                }
                else
                {
                    Lazy<IWizardPage, IWizardPageMetadata> currentPage = this.CurrentLazyPage;
                    if (currentPage.Metadata.Identifier != this.defaultPage.Metadata.Identifier)
                    {
                        this.backStack.Push(currentPage);
                    }
                }

                // The target page receives the data before it becomes current and before the
                // property-change notifications go out.
                page.Value.OnNavigating(data);
                this.CurrentLazyPage = page;
            }
        }

        /// <summary>
        /// Pops pages until the match is found and makes it current, without calling its
        /// OnNavigating. Continuing the example with B and C on the stack: GoBackTo("B") pops C,
        /// then pops B and shows it, leaving the stack empty. If the page exists but is not on the
        /// stack, the whole stack is emptied and the default page is shown.
        /// </summary>
        public void GoBackTo(string pageIdentifier)
        {
            var page = this.GetPageByIdentifier(pageIdentifier);
            if (page == null)
            {
                return;
            }

            while (this.backStack.Any())
            {
                var nextPage = this.backStack.Pop();
                if (nextPage.Metadata.Identifier == page.Metadata.Identifier)
                {
                    this.CurrentLazyPage = nextPage;
                    return;
                }
            }

            this.CurrentLazyPage = this.defaultPage;
        }

        private void OnCurrentPageChanging()
        {
            if (this.currentPage != null)
            {
                WeakEventManager<NavigationRequestedWeakEventManager, INavigationEventSource, NavigationEventArgs>.RemoveListener(this.currentPage.Value, this);
            }
        }

        private void OnCurrentPageChanged()
        {
            this.goToDefaultPageCommand.RaiseCanExecuteChanged();
            this.RaisePropertyChanged(() => this.CanGoToDefaultPage);

            WeakEventManager<NavigationRequestedWeakEventManager, INavigationEventSource, NavigationEventArgs>.AddListener(this.currentPage.Value, this);
        }

        /// <summary>
        /// Switches to the default page first and then empties the back stack, so later backward
        /// navigation starts from nothing.
        /// </summary>
        private void GoToDefaultPage()
        {
            this.CurrentLazyPage = this.defaultPage;
            this.backStack.Clear();
        }

        /// <summary>
        /// Checks only the first added item of each change; removals and resets carry no new items
        /// and return early.
        /// </summary>
        private void OnPageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null || e.NewItems.Count == 0)
            {
                return;
            }

            var newPage = (Lazy<IWizardPage, IWizardPageMetadata>)e.NewItems[0];
            if (newPage.Metadata.IsDefault)
            {
                this.SetDefaultPageAndCurrentPage(newPage);
            }
        }

        /// <summary>
        /// Does nothing once a page is current, so a default page imported later replaces neither
        /// the default nor the page on screen.
        /// </summary>
        private void SetDefaultPageAndCurrentPage(Lazy<IWizardPage, IWizardPageMetadata> defaultPage)
        {
            if (this.CurrentLazyPage == null && defaultPage != null)
            {
                this.defaultPage = defaultPage;
                this.CurrentLazyPage = this.defaultPage;
            }
        }

        /// <summary>
        /// String equality here is ordinal and case-sensitive; returns null when no page matches.
        /// </summary>
        private Lazy<IWizardPage, IWizardPageMetadata> GetPageByIdentifier(string identifier)
        {
            return this.PageCollection.FirstOrDefault(p => p.Metadata.Identifier == identifier);
        }

        private void OnNavigationRequested(object sender, NavigationEventArgs e)
        {
            switch (e.Direction)
            {
                // Any direction other than Forward or Backward is ignored.
                case NavigationDirection.Forward:
                    this.NavigateTo(e.Identifier, e.Data, e.SetDefault);
                    break;
                case NavigationDirection.Backward:
                    this.GoBackTo(e.Identifier);
                    break;
            }
        }

        /// <summary>
        /// Only the current page is ever subscribed, so requests arrive from it alone; returning
        /// false for other manager types reports the event as unhandled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(NavigationRequestedWeakEventManager))
            {
                this.OnNavigationRequested(sender, (NavigationEventArgs)e);
                return true;
            }

            return false;
        }
    }
}
