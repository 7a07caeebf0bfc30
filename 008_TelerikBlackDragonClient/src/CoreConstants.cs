/*
 * Holds the file name of the simulator process executable.
 */
namespace Telerik.BlackDragon.Client
{
    public static class CoreConstants
    {
        public const string SimulatorProcessFileName = "Welmelin.Simulator.exe";
    }
}
