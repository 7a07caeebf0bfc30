// Stand-in for MadBee's Log: warnings go to the trace listeners.
using System;
using System.Diagnostics;

namespace Telerik.BlackDragon.Client.Mobile.MadBee
{
    public static class Log
    {
        public static void w(string tag, Exception exception)
        {
            Trace.TraceWarning("{0}: {1}", tag, exception);
        }
    }
}
