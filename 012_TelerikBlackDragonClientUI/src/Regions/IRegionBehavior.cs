/*
 * A behavior tied to an IRegion and activated through Attach.
 */
namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }
}
