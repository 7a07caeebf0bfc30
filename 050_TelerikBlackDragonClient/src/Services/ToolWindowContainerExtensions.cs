/*
 * Adds a parameterless FindToolWindow to IToolWindowContainer that forwards to the container's own
 * overload with 0 as its argument.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows;
using Telerik.BlackDragon.Client.Logging;

namespace Telerik.BlackDragon.Client.Services
{
    internal static class ToolWindowContainerExtensions
    {
        public static TToolWindow FindToolWindow<TToolWindow>(this IToolWindowContainer toolWindowContainer)
            where TToolWindow : ToolWindowPane
        {
            return toolWindowContainer.FindToolWindow<TToolWindow>(0);
        }
    }
}
