using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    /// <summary>
    /// Service responsible to executed registered tasks on RefreshPluginsJS method execution
    /// </summary>
    public interface ISimulatorPluginsService
    {
        /// <summary>
        /// Executed all tasks and combine their results and apply then to the output view
        /// </summary>
        void RefreshPluginsJS();
    }
}
