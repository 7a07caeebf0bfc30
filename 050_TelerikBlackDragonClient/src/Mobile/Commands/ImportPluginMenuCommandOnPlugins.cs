/*
 * Declares another menu command, hidden while disabled, for the same project type, with the
 * inherited import behavior unchanged.
 */
namespace Telerik.BlackDragon.Client.Mobile.Commands
{
    using Client.CommandModel;
    using Client.Commands;
    using Client.Project;

    [MenuCommand(274, VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled)]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    class ImportPluginMenuCommandOnPlugins : ImportPluginMenuCommandBase
    {
    }
}
