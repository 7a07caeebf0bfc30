namespace Telerik.BlackDragon.Client.Services {
    /// <summary>
    /// Represents the event arguments of the <see cref="IApplicationService.Exited"/> event.
    /// </summary>
    public class ApplicationExitedEventArgs : TasksToBeAwaitedEventArgs {

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationExitedEventArgs"/> class.
        /// </summary>
        public ApplicationExitedEventArgs() {
        }
    }
}
