/*
 * Turns a target object and a region name into an IRegion.
 */
namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }
}
