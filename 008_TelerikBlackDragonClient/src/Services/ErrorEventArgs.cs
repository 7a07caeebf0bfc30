/*
 * Carries an exception and whether it is critical to error handlers; Handled is the only settable
 * member, so handlers can mark the error as dealt with.
 */
using System;

namespace Telerik.BlackDragon.Client.Services
{
    public class ErrorEventArgs : EventArgs
    {
        public Exception Exception { get; private set; }
        public bool IsCritical { get; private set; }

        public bool Handled { get; set; }

        public ErrorEventArgs(Exception exception, bool isCritical)
        {
            Exception = exception;
            IsCritical = isCritical;
        }
    }
}
