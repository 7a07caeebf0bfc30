/*
 * Exposes read-only codesigning identity aliases through a
 * ProjectDevicePlatformIdentityAliasDictionary.
 */
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Common.Data
{
    public interface ICodesigningIdentitySettings
    {
        ProjectDevicePlatformIdentityAliasDictionary ProjectCodesigningIdentity { get; }
    }
}
