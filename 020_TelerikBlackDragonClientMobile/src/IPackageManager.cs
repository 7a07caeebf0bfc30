/*
 * Dialog that selects a package tab by identifier and returns that tab's view.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IPackageManager : IDialog
    {
        IPackagesTabView SelectTab(string identifier);
    }
}
