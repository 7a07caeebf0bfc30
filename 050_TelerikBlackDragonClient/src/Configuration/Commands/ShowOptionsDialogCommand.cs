/*
 * Command registered as "ShowOptionsDialog" that opens OptionsDialog asynchronously, passing
 * "MainWindow" as the last argument. In the callback it navigates the dialog to the string
 * parameter the command was executed with.
 */
using System.ComponentModel.Composition;
using Telerik.SelnoRex.Configuration.Views;
using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.Configuration.Commands
{
    [CommandExport("ShowOptionsDialog")]
    public class ShowOptionsDialogCommand : CommandBase<string>
    {
        [Import]
        public IDialogService DialogService { get; set; }

        protected override void ExecuteCore(string parameter)
        {
            this.DialogService.ShowDialogAsync<OptionsDialog>((dialog) =>
            {
                dialog.NavigateTo(parameter);
            }, "MainWindow");
        }
    }
}
