/*
 * A file change with its current path, a prior path and the change type.
 */
namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    public class ChangeItemData
    {
        public string FilePath { get; set; }

        public string LastPath { get; set; }

        public ChangeType ChangeType { get; set; }
    }
}
