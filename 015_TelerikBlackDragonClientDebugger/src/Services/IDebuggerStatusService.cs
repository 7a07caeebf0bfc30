/*
 * Contract for querying idle state and switching debugging availability.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.Services
{
    public interface IDebuggerStatusService
    {
        bool IsNotBuildingAndNotDebugging();
        void EnableDebugging();
        void DisableDebugging();
    }
}
