namespace Telerik.BlackDragon.Common.IO
{
    /// <summary>
    /// What a FileSystemReference points at; a virtual file has no place in the solution's folders.
    /// </summary>
    public enum FileSystemReferenceKind
    {
        File,
        Directory,
        VirtualFile
    }
}
