namespace Telerik.BlackDragon.Client.Project
{
    /// <summary>
    /// The properties a document type shows for one of its project items.
    /// </summary>
    public interface IItemProperties
    {
    }
}
