/*
 * Tracks a busy flag and an optional busy content object for binding, raising PropertyChanged for
 * both and IsBusyChanged for the flag. The ExecuteBusyAction overloads wrap synchronous or
 * task-returning work so the indication is set before the work and cleared after it. The variants
 * that take content route through SetBusyState, which sets and resets flag and content together.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    public abstract class BusyViewModel : ViewModelBase
    {
        private bool isBusy;
        private object busyContent;

        public event EventHandler IsBusyChanged;

        public bool IsBusy
        {
            get { return this.isBusy; }
            set
            {
                // Notifications fire only on an actual change, so assigning the current value
                // raises nothing.
                if (this.isBusy != value)
                {
                    this.isBusy = value;
                    this.RaisePropertyChanged("IsBusy");
                    this.OnIsBusyChanged();
                }
            }
        }

        public object BusyContent
        {
            get { return this.busyContent; }
            set
            {
                // The comparison is by reference on object, so two equal boxed values still count
                // as a change.
                if (this.busyContent != value)
                {
                    this.busyContent = value;
                    this.RaisePropertyChanged("BusyContent");
                }
            }
        }

        protected void ExecuteBusyAction(Action action)
        {
            try
            {
                this.IsBusy = true;
                action();
            }
            finally
            {
                // Runs even when action throws, so a failing action does not leave the flag set.
                this.IsBusy = false;
            }
        }

        protected void ExecuteBusyAction(Action action, object busyContent)
        {
            try
            {
                this.SetBusyIndication(busyContent);
                action();
            }
            finally
            {
                this.ClearBusyIndication();
            }
        }

        protected async Task ExecuteBusyActionAsync(Func<Task> action)
        {
            // The set and clear steps go to TaskHelpers.ExecuteTryFinallyOperation as its two
            // callbacks around the awaited work.
            await TaskHelpers.ExecuteTryFinallyOperation(action, () => this.IsBusy = true, () => this.IsBusy = false);
        }

        protected async Task<T> ExecuteBusyActionAsync<T>(Func<Task<T>> action)
        {
            return await TaskHelpers.ExecuteTryFinallyOperation(action, () => this.IsBusy = true, () => this.IsBusy = false);
        }

        protected async Task ExecuteBusyActionAsync(Func<Task> action, object busyContent)
        {
            await TaskHelpers.ExecuteTryFinallyOperation(action, () => this.SetBusyIndication(busyContent), () => this.ClearBusyIndication());
        }

        protected async Task<T> ExecuteBusyActionAsync<T>(Func<Task<T>> func, object busyContent)
        {
            return await TaskHelpers.ExecuteTryFinallyOperation(func, () => this.SetBusyIndication(busyContent), () => this.ClearBusyIndication());
        }

        protected void SetBusyIndication(object busyContent = null)
        {
            this.SetBusyState(true, busyContent);
        }

        protected void ClearBusyIndication()
        {
            // Content returns to null together with the flag.
            this.SetBusyState(false, null);
        }

        protected virtual void SetBusyState(bool isBusy, object busyContent)
        {
            // IsBusy is assigned first, so IsBusyChanged handlers still see the previous content.
            this.IsBusy = isBusy;
            this.BusyContent = busyContent;
        }

        protected virtual void OnIsBusyChanged()
        {
            this.RaiseIsBusyChangedEvent();
        }

        private void RaiseIsBusyChangedEvent()
        {
            // The local copy keeps the null check and the call on the same delegate if a handler
            // unsubscribes in between.
            var handler = this.IsBusyChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
