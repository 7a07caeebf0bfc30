/*
 * A wizard page control that re-raises navigation requests coming from its data context as its own
 * NavigationRequested event. Whenever DataContext changes, the page detaches its weak listener
 * from the old context and attaches one to the new context, if each is an INavigationEventSource.
 * The manager then delivers those requests to ReceiveWeakEvent. OnNavigating hands incoming
 * navigation data to the data context when that context is an INavigationViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.UI.WeakEvents;

namespace Telerik.BlackDragon.Client.UI.Wizard
{
    /// <summary>
    /// Base class for implementation of a wizard page.
    /// </summary>
    public class WizardPage : UserControl, IWizardPage, INavigationEventSource, IWeakEventListener
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(WizardPage));

        public string Title
        {
            get
            {
                return (string)this.GetValue(TitleProperty);
            }

            set
            {
                this.SetValue(TitleProperty, value);
            }
        }

        public WizardPage()
        {
            // Hooked in the constructor so that every later DataContext change, including one set
            // from XAML or inherited from a parent, rewires the listener.
            this.DataContextChanged += this.OnDataContextChanged;
        }

        public event EventHandler<NavigationEventArgs> NavigationRequested;

        /// <summary>
        /// WizardViewModelBase.NavigateTo calls this on the target page before making it current; a
        /// data context that is not an INavigationViewModel ignores the data.
        /// </summary>
        public virtual void OnNavigating(object data)
        {
            INavigationViewModel navigationViewModel = this.DataContext as INavigationViewModel;
            if (navigationViewModel != null)
            {
                navigationViewModel.OnNavigating(data);
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Detaching from the old context first keeps the page from re-raising requests of a
            // view model it no longer shows.
            var oldEventSource = eventArgs.OldValue as INavigationEventSource;
            if (oldEventSource != null)
            {
                WeakEventManager<NavigationRequestedWeakEventManager, INavigationEventSource, NavigationEventArgs>.RemoveListener(oldEventSource, this);
            }

            var newEventSource = eventArgs.NewValue as INavigationEventSource;
            if (newEventSource != null)
            {
                WeakEventManager<NavigationRequestedWeakEventManager, INavigationEventSource, NavigationEventArgs>.AddListener(newEventSource, this);
            }
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs eventArgs)
        {
            if (managerType == typeof(NavigationRequestedWeakEventManager))
            {
                this.RaiseNavigationRequested((NavigationEventArgs)eventArgs);
                return true;
            }

            return false;
        }

        private void RaiseNavigationRequested(NavigationEventArgs eventArgs)
        {
            var handler = this.NavigationRequested;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }
    }
}
