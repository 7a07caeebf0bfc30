/*
 * Declares a class whose single constant Name holds "DevicePlatform".
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    public class DeviceListingViewModelFactoryConst
    {
        public const string Name = "DevicePlatform";
    }
}
