/*
 * Checks that the general, capabilities and requirements view models of the Windows Phone 8 pages
 * each carry a warning naming that platform.
 */
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels;
using Telerik.BlackDragon.Common.Data.MobileService;
using Xunit;

namespace Telerik.BlackDragon.Tests.Mobile
{
    /// <summary>The Windows Phone 8 property page and its capabilities and requirements sections.</summary>
    public class WindowsPhonePropertyPageTests
    {
        [Fact]
        public void TheWindowsPhonePagesCarryTheWarningForAFrameworkWithoutThePlatform()
        {
            // The message must contain the platform's display name, not its enum name.
            var platform = DevicePlatform.WP8.GetDisplayName();

            Assert.Contains(platform, new WP8PropertyPageViewModel().WarningMessage);
            Assert.Contains(platform, new WP8CapabilitiesPropertyPageViewModel().WarningMessage);
            Assert.Contains(platform, new WP8RequirementsPropertyPageViewModel().WarningMessage);
        }
    }
}
