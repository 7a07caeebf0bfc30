/*
 * Traces timings, with Configure attaching a tracing behavior for double values under a name.
 */
namespace Telerik.BlackDragon.Client.Diagnostics
{
    public interface IPerformanceTracer
    {
        void TraceTime();
        void Configure(string name, ITracingBehavior<double> tracingBehavior);
    }
}
