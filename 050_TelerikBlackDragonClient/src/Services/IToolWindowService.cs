/*
 * Finds a tool window pane of a given ToolWindowPane subtype by integer id, or shows one.
 */
namespace Telerik.BlackDragon.Client.Services
{
    using Microsoft.VisualStudio.Shell;

    public interface IToolWindowService
    {
        TToolWindow FindToolWindow<TToolWindow>(int id)
            where TToolWindow : ToolWindowPane;

        TToolWindow ShowToolWindow<TToolWindow>(int id)
            where TToolWindow : ToolWindowPane;
    }
}
