/*
 * A factory that creates performance tracers.
 */
namespace Telerik.BlackDragon.Client.Diagnostics
{
    public interface ITracingService
    {
        IPerformanceTracer CreatePerformanceTracer();
    }
}
