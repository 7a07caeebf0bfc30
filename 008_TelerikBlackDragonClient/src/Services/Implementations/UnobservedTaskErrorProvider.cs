/*
 * Reports unobserved task exceptions to ErrorOccured subscribers as non-critical errors.
 */
using System;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Services.Implementations
{
    public class UnobservedTaskErrorProvider : ErrorProviderBase {
        public UnobservedTaskErrorProvider() {
            TaskScheduler.UnobservedTaskException += OnTaskException;
        }

        private void OnTaskException(object sender, UnobservedTaskExceptionEventArgs e) {
            var eventArgs = new ErrorEventArgs(e.Exception, isCritical: false);
            RaiseErrorOccured(eventArgs);

            // The exception is marked observed only when a subscriber set Handled. Otherwise it
            // keeps the runtime's default unobserved handling.
            if(eventArgs.Handled) {
                e.SetObserved();
            }
        }
    }
}
