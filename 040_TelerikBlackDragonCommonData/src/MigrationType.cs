namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// The kind of change a migration applies: create, update or delete.
    /// </summary>
    public enum MigrationType
    {
        Create,
        Update,
        Delete
    }
}
