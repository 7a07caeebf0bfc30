namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// UpdateService state indicator.
    /// </summary>
    public enum UpdateCheckStatus
    {
        /// <summary>
        /// NotRun holds until the first check starts.
        /// </summary>
        NotRun
        ,InProgress, UpToDate, UpdatesAvailable
    }

}
