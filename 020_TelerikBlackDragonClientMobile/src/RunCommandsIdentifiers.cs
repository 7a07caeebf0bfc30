/*
 * Command identifier strings for running apps. Being constants, their values are copied into
 * calling code at compile time, so changing one needs callers rebuilt.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    public class RunCommandsIdentifiers
    {
        public const string BuildAndDeployCommand = "BuildAndDeploy";
        public const string ShowBuildDialogCommand = "ShowBuildDialog";
        public const string RunInSimulatorCommand = "RunInSimulator";
        public const string ShowRunInNativeEmulatorDialogCommand = "ShowRunInNativeEmulatorDialog";
    }
}
