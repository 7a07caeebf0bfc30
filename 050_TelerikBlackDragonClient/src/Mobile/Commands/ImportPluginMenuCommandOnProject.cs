/*
 * Declares a third menu command, hidden while disabled, for the same project type; it reuses the
 * base class's import flow as is.
 */
namespace Telerik.BlackDragon.Client.Mobile.Commands
{
    using Client.CommandModel;
    using Client.Commands;
    using Client.Project;

    [MenuCommand(323, VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled)]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    class ImportPluginMenuCommandOnProject : ImportPluginMenuCommandBase
    {
    }
}
