namespace Telerik.BlackDragon.Client.UI.WeakEvents
{
    /// <summary>
    /// Listens to one event source at a time through a weak listener, so that the source does not
    /// keep the listening object alive.
    /// </summary>
    /// <typeparam name="TSource">The type of the event source.</typeparam>
    public abstract class WeakEventSourceBase<TSource>
        where TSource : class
    {
        private IDetachableWeakEventListener weakListener;

        /// <summary>
        /// Detaches from the previous source and, for a non-null source, listens to it.
        /// </summary>
        public void SetEventSource(TSource eventObject)
        {
            if (this.weakListener != null)
            {
                this.weakListener.Detach();
                this.weakListener = null;
            }

            if (eventObject != null)
            {
                this.weakListener = this.CreateWeakEventListener(eventObject);
            }
        }

        protected abstract IDetachableWeakEventListener CreateWeakEventListener(TSource eventObject);
    }
}
