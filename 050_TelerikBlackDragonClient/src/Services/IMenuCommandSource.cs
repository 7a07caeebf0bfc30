/*
 * Commands are addressed by integer id: a caller can run one, ask whether it can run and read its
 * caption. Events fire before a command runs (with cancellable arguments), after it runs and when
 * its can-execute state changes.
 */
namespace Telerik.BlackDragon.Client.Services
{
    using System;

    using Telerik.BlackDragon.Client.Commands;

    public interface IMenuCommandSource
    {
        event EventHandler<CancelMenuCommandEventArgs> CommandExecuting;
        event EventHandler<MenuCommandEventArgs> CommandExecuted;
        event EventHandler<MenuCommandEventArgs> CommandCanExecuteChanged;

        void ExecuteCommand(int commandId);
        bool GetCommandCanExecute(int commandId);
        string GetCommandCaption(int commandId);
    }
}
