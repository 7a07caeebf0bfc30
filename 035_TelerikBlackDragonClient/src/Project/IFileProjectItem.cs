namespace Telerik.BlackDragon.Client.Project
{
    /// <summary>
    /// A project item that stands for a file.
    /// </summary>
    public interface IFileProjectItem : IProjectItem
    {
    }
}
