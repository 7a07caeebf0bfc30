namespace Telerik.BlackDragon.Client.UI.Services
{
    /// <summary>
    /// Provides instances of <see cref="IOpenFileDialog"/>.
    /// </summary>
    public interface IOpenFileDialogService
    {
        /// <summary>
        /// Returns a new instance of <see cref="IOpenFileDialog"/>.
        /// </summary>
        /// <returns>OpenFileDialog instance.</returns>
        IOpenFileDialog OpenFileDialog();
    }
}
