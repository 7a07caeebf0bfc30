/*
 * Menu command, marked as requiring authentication, that opens the options dialog over the main
 * window; the dialog task is not awaited, so Execute returns at once.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Commands;
using Telerik.SelnoRex.Configuration.Views;

namespace Telerik.SelnoRex.Configuration.Commands
{
    [MenuCommand(257, RequiresAuthentication = true)]
    public class OptionsMenuCommand : MenuCommandBase
    {
        [Import]
        public IDialogService DialogService { get; set; }

        public override void Execute()
        {
            DialogService.ShowDialogAsync<OptionsDialog>("MainWindow");
        }
    }
}
