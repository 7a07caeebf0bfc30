/*
 * Stores values in first-in, first-out order, so Get must be called in the same order as Add.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Documents
{
    public class ViewState : IViewState
    {
        private readonly Queue<object> stateQueue;

        public ViewState()
        {
            this.stateQueue = new Queue<object>();
        }

        public void Add(object value)
        {
            this.stateQueue.Enqueue(value);
        }

        public TValue Get<TValue>()
        {
            // An empty queue throws; a value of another type is still consumed and yields default.
            var state = this.stateQueue.Dequeue();
            if (state is TValue)
            {
                return (TValue)state;
            }

            return default(TValue);
        }
    }
}
