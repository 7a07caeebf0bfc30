namespace Telerik.BlackDragon.Client.Authentication.Views
{
    using System.Windows;
    using System.Windows.Controls;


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
    }
}
