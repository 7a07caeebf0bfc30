/*
 * Declares a menu command, hidden while disabled, for one project type; all import behavior comes
 * unchanged from ImportPluginMenuCommandBase.
 */
namespace Telerik.BlackDragon.Client.Mobile.Commands
{
    using Client.CommandModel;
    using Client.Commands;
    using Client.Project;

    [MenuCommand(273, VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled)]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    class ImportPluginMenuCommand : ImportPluginMenuCommandBase
    {
    }
}
