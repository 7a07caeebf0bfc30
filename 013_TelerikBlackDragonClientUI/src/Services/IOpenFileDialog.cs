namespace Telerik.BlackDragon.Client.UI.Services
{
    /// <summary>
    /// Encapsulates common dialog functionality used to select file(s) to open.
    /// </summary>
    public interface IOpenFileDialog
    {
        /// <summary>
        /// Gets or sets the value that indicates whether the dialog box allows multiple files to be selected.
        /// </summary>
        bool Multiselect { get; set; }

        /// <summary>
        /// Gets or sets the current file name filter string, which determines the choices
        /// that appear in the "Files of type" box in the dialog box.
        /// </summary>
        string Filter { get; set; }

        /// <summary>
        /// Gets the file paths for the selected files.
        /// </summary>
        string[] FileNames { get; }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <returns>Dialog result.</returns>
        bool? ShowDialog();
    }
}
