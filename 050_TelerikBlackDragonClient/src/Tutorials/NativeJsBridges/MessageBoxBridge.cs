/*
 * Shows message boxes on behalf of the tutorials page and reports the user's choice back as a
 * boolean.
 */
namespace Telerik.BlackDragon.Client.Tutorials.NativeJsBridges
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Core;
    using Telerik.BlackDragon.Client.Services;

    [Export]
    public class MessageBoxBridge
    {
        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        public bool ShowWarningMessage(string message, string caption)
        {
            var dialogResult = this.MessageDisplayService.ShowMessage(message, caption, MessageBoxButton.YesNo, NotificationImage.Question);
            // Gives true only for Yes. No, or closing the box any other way, gives false.
            return dialogResult.Result == MessageBoxResult.Yes;
        }

        public bool ShowErrorMessage(string message, string caption)
        {
            var dialogResult = this.MessageDisplayService.ShowErrorMessage(message, caption);
            // The error box uses the same mapping: only a Yes result counts as true.
            return dialogResult.Result == MessageBoxResult.Yes;
        }
    }
}
