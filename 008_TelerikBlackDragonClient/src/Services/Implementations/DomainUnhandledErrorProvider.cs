/*
 * Reports every unhandled exception in the current application domain to ErrorOccured subscribers,
 * marked as critical.
 */
using System;

namespace Telerik.BlackDragon.Client.Services.Implementations
{
    public class DomainUnhandledErrorProvider : ErrorProviderBase {
        public DomainUnhandledErrorProvider() {
            AppDomain.CurrentDomain.UnhandledException += OnDomainException;
        }

        private void OnDomainException(object sender, UnhandledExceptionEventArgs e) {
            // ExceptionObject is typed as object, so when it is not an Exception the cast passes
            // null.
            var eventArgs = new ErrorEventArgs(e.ExceptionObject as Exception, isCritical: true);
            RaiseErrorOccured(eventArgs);
        }
    }
}
