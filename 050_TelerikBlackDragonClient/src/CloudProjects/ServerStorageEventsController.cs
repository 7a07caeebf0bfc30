/*
 * Logs every failed cloud storage operation. When imports are satisfied, it subscribes to the
 * event source's OperationFailed event. Each failure is written through the logger with the
 * operation type, its source and the exception text.
 */
namespace Telerik.BlackDragon.Client.CloudProjects
{
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Client.IO;
    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Notifications;

    public class ServerStorageEventsController : IController, IPartImportsSatisfiedNotification
    {
        [Import]
        public IServerStorageEventSource ServerStorageEventSource { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public void OnImportsSatisfied()
        {
            // The subscription is made once and never removed.
            this.ServerStorageEventSource.OperationFailed += this.OnOperationFailed;
        }

        private void OnOperationFailed(object sender, RemoteOperationErrorEventArgs e)
        {
            // Exception.ToString includes the stack trace and any inner exceptions, so the log
            // entry spans several lines.
            this.Logger.LogException(
                string.Format(
                    "Cloud operation failed: {0} {1} - Exception: {2}",
                    e.Operation.Type,
                    e.Operation.Source,
                    e.Exception.ToString() ?? string.Empty));
        }
    }
}
