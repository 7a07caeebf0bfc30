/*
 * How a file differs between its local and remote copies: modified, or present on one side only.
 */
namespace Telerik.BlackDragon.Client
{
    public enum DifferenceType
    {
        Modified,
        RemoteVersioOnly,
        LocalVersionOnly
    }
}
