/*
 * Buffers traced values until a set number have arrived, then reduces them with the supplied
 * function. It raises Report with the result's text and starts a new batch. For example, with a
 * count of 3 and an averaging function, tracing 10, 20 and 30 reports 20.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Diagnostics
{
    public class AggregateTracingBehaviour<T> : ITracingBehavior<T>
    {
        private readonly List<T> aggregatedValues;

        private readonly int aggregatingValueCount;

        private readonly Func<IEnumerable<T>, T> aggregatingFuction;

        public AggregateTracingBehaviour(int aggregatingValueCount, Func<IEnumerable<T>, T> aggregatingFuction)
        {
            this.aggregatingValueCount = aggregatingValueCount;
            this.aggregatingFuction = aggregatingFuction;

            this.aggregatedValues = new List<T>();
        }
            
        public event EventHandler<TracingReportEventArgs> Report;

        public void Trace(T value)
        {
            this.aggregatedValues.Add(value);

            if (this.aggregatedValues.Count == this.aggregatingValueCount)
            {
                // The function gets the live buffer, which is cleared right after the report, so
                // it must compute its result eagerly.
                T aggregatedValue = this.aggregatingFuction(this.aggregatedValues);

                this.OnReport(new TracingReportEventArgs(aggregatedValue.ToString()));

                this.aggregatedValues.Clear();
            }
        }

        protected virtual void OnReport(TracingReportEventArgs args)
        {
            var handler = this.Report;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
