/*
 * String identifiers named for the main window, a top-most window and no window.
 */
namespace Telerik.BlackDragon.Client
{
    public static class DialogIdentifiers
    {
        public const string MainWindow = "MainWindow";

        public const string TopMost = "TopMost";

        public const string None = "None";
    }
}
