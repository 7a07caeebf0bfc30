/*
 * Runs a process from start info with a timeout, forwards output and error lines to handlers, and
 * returns an integer.
 */
using System.Diagnostics;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    public interface IProcessService
    {
        int RunProcess(
            ProcessStartInfo processStartInfo,
            int timeOut,
            DataReceivedEventHandler handleDataReceived,
            DataReceivedEventHandler handleErrorReceived);
    }
}
