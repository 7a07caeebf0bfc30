namespace Telerik.BlackDragon.Common.Projects
{
    /// <summary>
    /// The item types a project file gives its files; each name is the MSBuild item type.
    /// </summary>
    public enum BuildAction
    {
        None,
        Content,
        Compile,
        Resource,
        TypeScriptCompile
    }
}
