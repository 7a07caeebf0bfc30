namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// Workspace item with a read-only name and a settable framework string.
    /// </summary>
    public interface IWorkspaceItemData
    {
        string Name { get; }

        string Framework { get; set; }
    }
}
