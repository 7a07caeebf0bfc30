namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Subscribers may both veto the exit through Cancel and register tasks the exit should wait
    /// for.
    /// </summary>
    public class ApplicationExitingEventArgs : TasksToBeAwaitedEventArgs
    {
        /// <summary>
        /// Gets or sets a value that indicates whether the event should be canceled.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
