/*
 * Package tab view that exposes the view model driving its items.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IPackagesTabView
    {
        IPackagesTabViewModel ViewModel { get; }
    }
}
