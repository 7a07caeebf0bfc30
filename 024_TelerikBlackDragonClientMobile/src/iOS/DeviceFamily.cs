/*
 * Values start at 1, so the default value 0 names no family.
 */
namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    public enum DeviceFamily
    {
        IPhoneAndIPod = 1,
        IPad = 2,
    }
}
