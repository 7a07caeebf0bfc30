/*
 * Lets a region member report a KeepAlive flag.
 */
namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }
}
