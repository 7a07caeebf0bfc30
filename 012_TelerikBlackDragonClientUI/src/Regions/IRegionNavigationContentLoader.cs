/*
 * Produces the content object a region shows for a navigation context.
 */
namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface IRegionNavigationContentLoader
    {
        object LoadContent(IRegion region, NavigationContext navigationContext);
    }
}
