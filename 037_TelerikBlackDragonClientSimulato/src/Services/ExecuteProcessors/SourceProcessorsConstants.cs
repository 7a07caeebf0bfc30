/*
 * Identifier strings that source processors return from Identifier and that
 * LocalResourcesProcessor lists in ItemsAfter; both sides must use the same string for the names
 * to match.
 */
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors
{
    public static class SourceProcessorsConstants
    {
        public static string CordovaSourceProcessorIdentifier = "CordovaSourceProcessor";
        public static string CordovaPluginSourceProcessorIdentifier = "CordovaPluginSourceProcessor";
        public static string KendoStyleSourceProcessorIdentifier = "KendoStyleSourceProcessor";
        public static string LocalResourcesProcessorIdentifier = "LocalResourcesProcessorProcessor";
    }
}
