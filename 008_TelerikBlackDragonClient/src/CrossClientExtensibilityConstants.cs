/*
 * Declares two public string constants that other code can reference instead of repeating the
 * literals.
 */
namespace Telerik.BlackDragon.Client
{
    public class CrossClientExtensibilityConstants
    {
        public const string NodeDebugSwitch = "NODE_DEBUG_SWITCH";
        public const string SaveDownloadedModuleAcrhives = "SAVE_DOWNLOADED_MODULE_ARCHIVES";   
    }
}
