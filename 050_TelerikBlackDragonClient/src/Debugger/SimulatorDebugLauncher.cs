/*
 * Exposes the simulator as a debug launch target that reports itself as the default, with a device
 * taken from composition imports. Its command id and label are set once imports are satisfied, and
 * launching just executes a menu command through the located command service rather than starting
 * a debug session.
 */
using Microsoft.VisualStudioTools.Project;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Identifiers;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.SelnoRex.DebugTarget;

namespace Telerik.BlackDragon.Client.Debugger
{
    [Export]
    public class SimulatorDebugLauncher : DebugLauncher, IPartImportsSatisfiedNotification
    {
        private const int ShowSimulatorsToolWindowCommandId = 265;

        [Import]
        internal ISimulatorDevice SimulatorDevice { get; set; }

        public override bool IsDefault
        {
            get { return true; }
        }

        public IDevice Debuggable
        {
            get { return this.SimulatorDevice; }
        }

        public void OnImportsSatisfied()
        {
            this.CommandId = WelmelinMenuIdentifiers.SimulatorLauncher;
            this.Label = "Simulator";
        }

        /// <summary>
        /// isDebug is ignored, so debug and run launches do the same thing.
        /// </summary>
        public override void Launch(bool isDebug)
        {
            var commandService = ServiceLocator.Current.GetService<MenuCommandService>();

            commandService.ExecuteCommand(ShowSimulatorsToolWindowCommandId);
        }
    }
}
