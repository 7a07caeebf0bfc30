/*
 * Exported service that hands out performance tracers, enabling them only when the trace
 * configuration has a listener with the expected name.
 */
using System.Diagnostics;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Diagnostics
{
    [Export(typeof(ITracingService))]
    public class TracingService : ITracingService
    {
        internal const string PerformanceTraceListenerName = "performanceTraceListener";

        private static bool IsPerformanceTracingEnabled
        {
            get
            {
                return Trace.Listeners[PerformanceTraceListenerName] != null;
            }
        }

        public IPerformanceTracer CreatePerformanceTracer()
        {
            // The check runs per call, so a tracer keeps the setting current at its creation.
            return new PerformanceTracer(IsPerformanceTracingEnabled);
        }
    }
}
