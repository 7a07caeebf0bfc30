/*
 * Lets wizard pages ask their host to move between pages by raising NavigationRequested with a
 * target identifier, a direction and optional data. The same logic appears twice: one class serves
 * pages deriving from ItemSelectionViewModel<TItem>, the other serves pages deriving from
 * BusyViewModel. NavigateTo requests Forward and GoBackTo requests Backward. With no subscriber,
 * the request is silently dropped.
 */
using System;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    public abstract class WizardPageViewModelBase<TItem> : ItemSelectionViewModel<TItem>, INavigationEventSource
    {
        public event EventHandler<NavigationEventArgs> NavigationRequested;

        protected void NavigateTo(string identifier, object data = null)
        {
            this.RaiseNavigationRequested(identifier, NavigationDirection.Forward, data);
        }
        protected void GoBackTo(string identifier, object data = null)
        {
            this.RaiseNavigationRequested(identifier, NavigationDirection.Backward, data);
        }

        private void RaiseNavigationRequested(string identifier, NavigationDirection direction, object data)
        {
            // The handler is copied before the null check. A subscriber leaving between the check
            // and the call therefore cannot cause a null invocation.
            var localHandler = this.NavigationRequested;
            if (localHandler != null)
            {
                var eventArgs = new NavigationEventArgs(identifier, direction, data);

                localHandler(this, eventArgs);
            }
        }
    }

    public abstract class WizardPageViewModelBase : BusyViewModel, INavigationEventSource
    {
        public event EventHandler<NavigationEventArgs> NavigationRequested;

        protected void NavigateTo(string identifier, object data = null)
        {
            this.RaiseNavigationRequested(identifier, NavigationDirection.Forward, data);
        }

        protected void GoBackTo(string identifier, object data = null)
        {
            this.RaiseNavigationRequested(identifier, NavigationDirection.Backward, data);
        }

        private void RaiseNavigationRequested(string identifier, NavigationDirection direction, object data)
        {
            // Same snapshot-then-invoke pattern as the generic class above.
            var localHandler = this.NavigationRequested;
            if (localHandler != null)
            {
                var eventArgs = new NavigationEventArgs(identifier, direction, data);

                localHandler(this, eventArgs);
            }
        }
    }
}
