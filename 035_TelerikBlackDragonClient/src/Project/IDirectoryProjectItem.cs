namespace Telerik.BlackDragon.Client.Project
{
    /// <summary>
    /// A project item that stands for a folder.
    /// </summary>
    public interface IDirectoryProjectItem : IProjectItem
    {
    }
}
