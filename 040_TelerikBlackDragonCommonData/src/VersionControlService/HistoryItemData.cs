namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    /// <summary>
    /// A commit together with the change it made to one file.
    /// </summary>
    public class HistoryItemData : ChangeSetData
    {
        public ChangeType ChangeType { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// LastPath is the path before the change, as for a rename.
        /// </summary>
        public string LastPath { get; set; }
    }
}
