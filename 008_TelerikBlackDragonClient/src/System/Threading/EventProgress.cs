using System;

namespace System.Threading
{
    public class EventProgress<T> : IProgress<T>
    {
        private readonly SynchronizationContext synchronizationContext;

        public event EventHandler<EventArgs<T>> ProgressChanged;

        public EventProgress()
        {
            // Captures the context of the constructing thread, or the default context when there is none;
            // handlers later run there via Post, asynchronously and not on the reporting thread.
            this.synchronizationContext = SynchronizationContext.Current ?? new SynchronizationContext();
        }

        void IProgress<T>.Report(T value)
        {
            this.RaiseProgressChanged(value);
        }

        private void RaiseProgressChanged(T value)
        {
            var handler = this.ProgressChanged;
            if (handler != null)
            {
                // The value travels as the Post state and is cast back, so each report keeps its
                // own value.
                this.synchronizationContext.Post(state => handler(this, new EventArgs<T>((T)state)), value);
            }
        }
    }
}
