// Stand-in for MadBee's Log: errors and warnings go to the trace listeners.
using System;
using System.Diagnostics;

namespace Telerik.BlackDragon.Client.Mobile.MadBee
{
    public static class Log
    {
        public static void e(string tag, string message)
        {
            Trace.TraceError("{0}: {1}", tag, message);
        }

        public static void w(string tag, Exception exception)
        {
            Trace.TraceWarning("{0}: {1}", tag, exception);
        }
    }
}
