/*
 * Supplies the composed simulator launcher as the only entry in the launcher list, yielded anew on
 * each enumeration.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.SelnoRex.DebugTarget;

namespace Telerik.BlackDragon.Client.Debugger
{
    [Export(typeof(IDebugLauncherProvider))]
    public class SimulatorDebugLauncherProvider : IDebugLauncherProvider
    {
        /// <summary>
        /// This class never raises it, as its launcher list does not change.
        /// </summary>
        public event System.EventHandler DebugLaunchersChanged;

        [Import]
        public SimulatorDebugLauncher SimulatorDebugLauncher { get; set; }

        public IEnumerable<IDebugLauncher> Launchers
        {
            get
            {
                yield return this.SimulatorDebugLauncher;
            }
        }
    }
}
