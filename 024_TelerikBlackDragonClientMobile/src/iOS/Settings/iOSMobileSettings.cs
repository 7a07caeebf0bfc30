/*
 * Empty settings object exported through SettingExport; it declares no settings of its own.
 */
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Settings;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile.iOS.Settings
{
    [SettingExport]
    public class iOSMobileSettings : ISettingObject
    {
    }
}
