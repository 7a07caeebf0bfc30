/*
 * Shortcut overloads for finding or showing a tool window by type alone; each forwards to the
 * IToolWindowService method of the same name with 0 as its argument.
 */
using Microsoft.VisualStudio.Shell;

namespace Telerik.BlackDragon.Client.Services
{
    public static class ToolWindowServiceExtensions
    {
        public static TToolWindow FindToolWindow<TToolWindow>(this IToolWindowService toolWindowService)
            where TToolWindow : ToolWindowPane
        {
            return toolWindowService.FindToolWindow<TToolWindow>(0);
        }

        public static TToolWindow ShowToolWindow<TToolWindow>(this IToolWindowService toolWindowService)
            where TToolWindow : ToolWindowPane
        {
            return toolWindowService.ShowToolWindow<TToolWindow>(0);
        }
    }
}
