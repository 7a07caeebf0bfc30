/*
 * Declares async start, stop, restart and show operations for debug sessions keyed by API key, a
 * synchronous active-session check, and a change event.
 */
using System;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Services
{
    public interface ICloudCodeDebugService
    {
        event EventHandler SessionsChanged;

        Task StartSessionAsync(string apiKey);

        Task StopSessionAsync(string apiKey);

        Task RestartSessionAsync(string apiKey);

        Task ShowActiveSessionAsync(string apiKey);

        bool HasActiveSession(string apiKey);
    }
}
