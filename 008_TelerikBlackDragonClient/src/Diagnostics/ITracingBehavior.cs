/*
 * Consumes traced values of type T and publishes results through the Report event.
 */
using System;

namespace Telerik.BlackDragon.Client.Diagnostics
{
    public interface ITracingBehavior<T>
    {
        void Trace(T value);

        event EventHandler<TracingReportEventArgs> Report;
    }
}
