namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    using System;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;

    /// <summary>
    /// Base class for view mdodels that can indicate whether they are busy with some task.
    /// </summary>
    public abstract class DelayBusyViewModel : BusyViewModel, IDisposable
    {
        /// <summary>
        /// Only a state that stays unchanged for one second is applied; each new state restarts the
        /// wait, so a short busy period may never show.
        /// </summary>
        private static readonly TimeSpan throttleDueTime = TimeSpan.FromSeconds(1);
        private readonly Subject<BusyState> busySubject;
        private readonly IDisposable busySubscription;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelayBusyViewModel" /> class.
        /// </summary>
        protected DelayBusyViewModel()
        {
            this.busySubject = new Subject<BusyState>();
            this.busySubscription = this.busySubject
                                        .Throttle(throttleDueTime)
                                        .Subscribe(busyState =>
                                              busyState.ApplyState(this));
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public virtual void Dispose()
        {
            // A state still pending in the throttle is dropped and never applied.
            this.busySubscription.Dispose();
        }

        /// <summary>
        /// Sets the busy state.
        /// </summary>
        /// <param name="isBusy"> if set to <c> true </c> [is busy]. </param>
        /// <param name="busyContent"> Content of the busy. </param>
        protected override void SetBusyState(bool isBusy, object busyContent)
        {
            var busyState = new BusyState(isBusy, busyContent);
            // The state is queued, not applied; IsBusy keeps its old value until the throttle
            // period passes.
            this.busySubject.OnNext(busyState);
        }

        private class BusyState
        {
            private readonly bool isBusy;
            private readonly object busyContent;

            public BusyState(bool isBusy, object busyContent)
            {
                this.isBusy = isBusy;
                this.busyContent = busyContent;
            }

            public void ApplyState(BusyViewModel viewModel)
            {
                // Assigns the base properties directly, bypassing SetBusyState and so avoiding
                // re-entering the throttle.
                viewModel.IsBusy = this.isBusy;
                viewModel.BusyContent = this.busyContent;
            }
        }
    }
}
