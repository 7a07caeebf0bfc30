/*
 * Exposes its regions and can create another region manager.
 */
namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        IRegionManager CreateRegionManager();
    }
}
