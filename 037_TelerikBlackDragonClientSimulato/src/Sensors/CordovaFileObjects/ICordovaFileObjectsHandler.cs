using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    /// <summary>
    /// A handler of the file plugin's objects; its public methods marked with CordovaMethod answer the
    /// plugin's calls. Every implementation is exported through this contract.
    /// </summary>
    [InheritedExport]
    public interface ICordovaFileObjectsHandler
    {
    }
}
