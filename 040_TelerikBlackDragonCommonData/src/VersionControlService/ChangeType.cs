/*
 * Lists kinds of change. None comes first, so default(ChangeType) is None.
 */
namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    public enum ChangeType
    {
        None,
        Added,
        Modified,
        Deleted,
        Renamed,
        Conflict
    }
}
