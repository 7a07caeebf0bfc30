/*
 * Internal contract that finds a tool window pane by type and integer id, and initializes a pane;
 * both methods are generic over ToolWindowPane subtypes.
 */
namespace Telerik.BlackDragon.Client.Services
{
    using Microsoft.VisualStudio.Shell;

    internal interface IToolWindowContainer
    {
        TToolWindow FindToolWindow<TToolWindow>(int id)
            where TToolWindow : ToolWindowPane;

        void InitToolWindow<TToolWindow>(TToolWindow toolWindow)
            where TToolWindow : ToolWindowPane;
    }
}
