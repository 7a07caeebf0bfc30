/*
 * A badge control exported as IPlatformNotifications and created anew for each import. It binds to
 * the imported notifications view model. Its toggle handler finds the notifications tool window
 * through the tool-window service. It hides the window when the window is on screen and shows it
 * otherwise.
 */
namespace Telerik.BlackDragon.Client.Authentication.Views
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;

    using Telerik.BlackDragon.Client.Modules.AuthenticationModule.ViewModels;
    using Telerik.BlackDragon.Client.Services;

    [Export(typeof(IPlatformNotifications))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PlatformNotificationsBadgeView : UserControl, IPlatformNotifications
    {
        public PlatformNotificationsBadgeView()
        {
            this.InitializeComponent();
        }

        [Import]
        public IToolWindowService ToolWindowService { get; set; }

        [Import]
        public PlatformNotificationsViewModel ViewModel
        {
            get { return this.DataContext as PlatformNotificationsViewModel; }
            set { this.DataContext = value; }
        }

        private void OnToggleToolWindow(object sender, RoutedEventArgs eventArgs)
        {
            var notificationsToolWindow = this.ToolWindowService.FindToolWindow<PlatformNotificationsToolWindow>();

            // IsOnScreen asks the shell window frame and throws if that frame call reports
            // failure.
            if (notificationsToolWindow.IsOnScreen)
            {
                notificationsToolWindow.Hide();
            }
            else
            {
                notificationsToolWindow.Show();
            }
        }
    }
}
