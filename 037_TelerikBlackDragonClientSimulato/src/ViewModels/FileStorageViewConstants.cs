/*
 * Holds tooltip text shared by the folder-selection controls.
 */
namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    public static class FileStorageViewConstants
    {
        public static string SelectFolderToolTipMessage = "Select folder from the file system";
    }
}
