namespace Telerik.BlackDragon.Client.Authentication.Views
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;

    using Telerik.BlackDragon.Client.Modules.AuthenticationModule.ViewModels;

    public partial class PlatformNotificationsView : UserControl
    {
        /// <summary>
        /// Hosted as the content of PlatformNotificationsToolWindow, which creates it through its
        /// parameterless constructor.
        /// </summary>
        public PlatformNotificationsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Set when the tool window satisfies the imports of its content.
        /// </summary>
        [Import]
        public PlatformNotificationsViewModel ViewModel
        {
            get { return this.DataContext as PlatformNotificationsViewModel; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// The view model reloads the list on a new summary only while the notification center is
        /// shown.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.IsNotificationCenterVisible = (bool)eventArgs.NewValue;
            }
        }
    }
}
