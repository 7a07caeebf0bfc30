namespace Telerik.BlackDragon.Client.UI.Services
{
    /// <summary>
    /// Manages the service for showing currently runnin interactive tasks
    /// </summary>
    public interface IProgressDialogService
    {
        /// <summary>
        /// Starts the dialog.
        /// </summary>
        /// <param name="descriptor">The task to represent.</param>
        void ShowDialog(IInteractiveTaskDescriptor descriptor);
    }
}
