/*
 * Menu command that opens the sample project dialog. The command is gated by the "GetSample"
 * feature id and is hidden, not greyed, when disabled.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Properties;
using Telerik.BlackDragon.Client.VersionControl.Views;

namespace Telerik.BlackDragon.Client.VersionControl
{
    [MenuCommand(325, VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled)]
    [Feature(FeatureId = "GetSample")]
    public class ShowSamplesDialogCommand : MenuCommandBase
    {
        [Import]
        public IDialogService DialogService { get; set; }

        public override string GetCaption()
        {
            return Resources.ShowSamplesDialogCommand;
        }

        public override void Execute()
        {
            // The dialog task is not awaited, so Execute returns as soon as the dialog is
            // requested.
            this.DialogService.ShowDialogAsync<CloneSampleProjectView>("MainWindow");
        }
    }
}
