using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.Collections
{
    /// <summary>
    /// An observable collection whose change notifications can be held back: while suspended no
    /// change is raised, and resuming raises a single Reset if anything changed meanwhile.
    /// </summary>
    public class SuspendableObservableCollection<T> : ObservableCollection<T>, ISuspendNotifications
    {
        private int suspendCount;
        private bool changedWhileSuspended;

        public bool NotificationsSuspended
        {
            get { return this.suspendCount > 0; }
        }

        public void SuspendNotifications()
        {
            this.suspendCount++;
        }

        /// <summary>
        /// Nested suspensions are counted; only the outermost resume raises the Reset.
        /// </summary>
        public void ResumeNotifications()
        {
            if (this.suspendCount == 0 || --this.suspendCount > 0 || !this.changedWhileSuspended)
            {
                return;
            }

            this.changedWhileSuspended = false;
            this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Raises a Reset without changing the items, so bound views read them again.
        /// </summary>
        public void Reset()
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (this.NotificationsSuspended)
            {
                this.changedWhileSuspended = true;
                return;
            }

            base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.NotificationsSuspended)
            {
                return;
            }

            base.OnPropertyChanged(e);
        }
    }
}
