/*
 * String keys that name the status bar panes for output, errors, find results and mobile.
 */
namespace Telerik.BlackDragon.Client.UI.Panes
{
    public static class StatusBarPaneIdentifiers
    {
        public const string Output = "OutputPane";

        public const string Errors = "ErrorsPane";

        public const string FindResults = "FindResultsPane";        

        public const string Mobile = "MobilePane";
    }
}
