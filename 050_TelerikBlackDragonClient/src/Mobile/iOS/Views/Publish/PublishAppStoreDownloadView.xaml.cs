namespace Telerik.BlackDragon.Client.Mobile.iOS.Views.Publish
{
    using Telerik.BlackDragon.Client.Mobile.Publish.ViewModels;
    using System.ComponentModel.Composition;
    using System.Windows;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
    using Telerik.BlackDragon.Client.UI.Wizard;

    /// <summary>
    /// Interaction logic for PublishAppStoreDownloadView.xaml
    /// </summary>
    [PublishPageExport("PublishWizardAppStoreDownloadPage")]
    public partial class PublishAppStoreDownloadView : WizardPage
    {
        /// <summary>
        /// This page is exported to the publish wizard under the key in its attribute.
        /// </summary>
        public PublishAppStoreDownloadView()
        {
            this.InitializeComponent();
        }

        [Import]
        public PublishAppStoreDownloadViewModel ViewModel
        {
            get { return (PublishAppStoreDownloadViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// A PasswordBox does not bind its password, so the view hands it to the view model as a
        /// secure string; the watermark shows while the box is empty.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Password = this.Password.SecurePassword;
            this.waterMark.Visibility = this.Password.SecurePassword.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
