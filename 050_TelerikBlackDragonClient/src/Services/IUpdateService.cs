/*
 * Runs an async check for updates and returns a boolean, exposes the check status, raises an event
 * when the check completes, and downloads a VSIX before prompting to install it.
 */
namespace Telerik.BlackDragon.Client.Services
{
    using System;
    using System.Threading.Tasks;

    public interface IUpdateService
    {
        event EventHandler CheckForUpdatesCompleted;

        UpdateCheckStatus UpdateCheckStatus
        {
            get;
        }

        Task DownloadVsixAndPromptToInstallAsync();

        Task<bool> CheckForUpdatesAsync();
    }
}
