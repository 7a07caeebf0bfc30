/*
 * Carries the text of one tracing report, set once when the arguments are created.
 */
using System;

namespace Telerik.BlackDragon.Client.Diagnostics
{
    public class TracingReportEventArgs : EventArgs
    {
        public TracingReportEventArgs(string message)
        {
            this.Message = message;
        }

        public string Message { get; private set; }
    }
}
