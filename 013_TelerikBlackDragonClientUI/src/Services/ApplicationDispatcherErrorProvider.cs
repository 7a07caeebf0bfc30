/*
 * Routes exceptions left unhandled on the application's dispatcher into the base class's error
 * event. It subscribes in its constructor, so Application.Current must already exist.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Services.Implementations;

namespace Telerik.BlackDragon.Client.UI.Services
{
    public class ApplicationDispatcherErrorProvider : ErrorProviderBase
    {
        public ApplicationDispatcherErrorProvider()
        {
            Application.Current.DispatcherUnhandledException += this.OnApplicationException;
        }

        private void OnApplicationException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // While a debugger is attached nothing is raised and the exception stays unhandled.
            // Otherwise Handled copies whatever the error subscribers set.
            if (!Debugger.IsAttached)
            {
                var errorArgs = new ErrorEventArgs(e.Exception, false);
                this.RaiseErrorOccured(errorArgs);
                e.Handled = errorArgs.Handled;
            }
        }
    }
}
