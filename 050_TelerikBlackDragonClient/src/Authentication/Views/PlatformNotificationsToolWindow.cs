/*
 * A shell tool window whose content is a fresh PlatformNotificationsView, shown under a fixed
 * caption. The Guid attribute gives the window a fixed identity.
 */
namespace Telerik.BlackDragon.Client.Authentication.Views
{
    using System.Runtime.InteropServices;

    using Authentication.Views;

    using Microsoft.VisualStudio.Shell;

    [Guid("747cb729-b6a5-4e4f-bc2c-a2b92e3489f0")]
    public class PlatformNotificationsToolWindow : ToolWindowBase<PlatformNotificationsView>
    {
        public PlatformNotificationsToolWindow()
        {
            this.Caption = "Telerik Platform Notifications";
        }
    }
}
