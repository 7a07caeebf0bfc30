namespace Telerik.BlackDragon.Common.Projects
{
    /// <summary>
    /// How a project keeps its properties.
    /// </summary>
    public enum ProjectFileType
    {
        Unknown,
        Json
    }
}
