/*
 * Declares creating a debug view model from a query string.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.ViewModels
{
    public interface ICloudCodeDebugViewModelFactory
    {
        ICloudCodeDebugViewModel Create(string queryString);
    }
}
