namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// The kind of change a migration applies: create, update or delete; for files also overwritten, added, a directory gone, or a node moved to a new path.
    /// </summary>
    public enum MigrationType
    {
        Create,
        Update,
        Delete,
        Overriden,
        Added,
        Directory,
        MovedFormNode
    }
}
