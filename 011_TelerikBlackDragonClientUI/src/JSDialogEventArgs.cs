/*
 * Event data for JavaScript alert, confirm and prompt dialogs. The message and default value are
 * fixed at construction, while handlers set Handled, ReturnValue and Result to answer.
 */
namespace Telerik.BlackDragon.Client.UI
{
    using Telerik.BlackDragon.Client.Services;

    public class JSDialogEventArgs : TasksToBeAwaitedEventArgs
    {
        public string DefaultValue { get; private set; }

        public string Message { get; private set; }

        public bool Handled { get; set; }

        public bool ReturnValue { get; set; }

        public string Result { get; set; }

        public JSDialogEventArgs(string message, string defaultValue)
        {
            this.Message = message;
            this.DefaultValue = defaultValue;
        }
    }
}
