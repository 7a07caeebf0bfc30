/*
 * Measures the time between successive TraceTime calls and passes each interval, in milliseconds,
 * to the tracing behavior chosen in Configure. The behavior's reports are written to the
 * performance trace listener. When tracing is disabled at construction, Configure and TraceTime
 * return at once, so no behavior or listener is needed.
 */
using System;
using System.Diagnostics;

namespace Telerik.BlackDragon.Client.Diagnostics
{
    public class PerformanceTracer : IPerformanceTracer
    {
        private ITracingBehavior<double> behavior;
        private readonly bool isPerformanceTracingEnabled;
        private string name;
        private DateTime? previousTrace;

        public PerformanceTracer(bool isPerformanceTracingEnabled)
        {
            this.isPerformanceTracingEnabled = isPerformanceTracingEnabled;
        }

        public void Configure(string name, ITracingBehavior<double> tracingBehavior)
        {
            if (!this.isPerformanceTracingEnabled)
            {
                return;
            }

            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (tracingBehavior == null)
            {
                throw new ArgumentNullException("tracingBehavior");
            }

            this.name = name;
            this.behavior = tracingBehavior;
            this.behavior.Report += this.OnBehaviorReport;
        }

        public void TraceTime()
        {
            if (!this.isPerformanceTracingEnabled)
            {
                return;
            }

            if (this.behavior == null || this.name == null)
            {
                throw new InvalidOperationException("Tracer needs to be configured prior to using it.");
            }

            // The first call only records a start time; for example, calls at 0, 150 and 400 ms
            // trace 150 and then 250.
            if (!this.previousTrace.HasValue)
            {
                this.previousTrace = DateTime.Now;
                return;
            }

            DateTime currentTime = DateTime.Now;
            this.behavior.Trace((currentTime - this.previousTrace.Value).TotalMilliseconds);

            this.previousTrace = currentTime;
        }

        private void OnBehaviorReport(object sender, TracingReportEventArgs e)
        {
            // The listener is looked up by name on each report, and TracingService enables tracers
            // only when that listener exists.
            Trace.Listeners[TracingService.PerformanceTraceListenerName].Write(e.Message);
        }
    }
}
