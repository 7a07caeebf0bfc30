/*
 * Reads IUpdateService.UpdateCheckStatus as yes-or-no questions, so callers need not compare
 * status values themselves.
 */
namespace Telerik.BlackDragon.Client.Services
{
    public static class UpdateServiceExtensions
    {
        /// <summary>
        /// Each helper compares against one status value, so at most one of these four is true at a
        /// time, and all are false for any other status.
        /// </summary>
        public static bool IsUpdateCheckNotRun(this IUpdateService updateService)
        {
            return updateService.UpdateCheckStatus == UpdateCheckStatus.NotRun;
        }

        public static bool IsUpdateCheckInProgress(this IUpdateService updateService)
        {
            return updateService.UpdateCheckStatus == UpdateCheckStatus.InProgress;
        }

        public static bool IsUpToDate(this IUpdateService updateService)
        {
            return updateService.UpdateCheckStatus == UpdateCheckStatus.UpToDate;
        }

        public static bool HasUpdates(this IUpdateService updateService)
        {
            return updateService.UpdateCheckStatus == UpdateCheckStatus.UpdatesAvailable;
        }
    }
}
