/*
 * Names the kinds of batch operation; file system modification is the only one.
 */
namespace Telerik.BlackDragon.Client
{
    public enum BatchOperationType
    {
        FileSystemModification
    }
}
