/*
 * Three publish wizard pages, one for downloads, one for Android builds and one for iOS builds.
 * Each is exported to the wizard under a key string given by PublishPageExport. MEF then imports
 * each page's view model into its ViewModel property, which stores it only as the page's
 * DataContext, so the XAML bindings see it. The download page class, PublishTamDownloadView, is
 * exported as PublishWizardTamDownloadPage.
 */
using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.Publish;
using Telerik.BlackDragon.Client.Mobile.Android.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Media.Animation;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
using Telerik.BlackDragon.Client.Mobile.Publish.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.Publish.Pages.Tam
{
    [PublishPageExport("PublishWizardTamDownloadPage")]
    public partial class PublishTamDownloadView : WizardPage
    {
        public PublishTamDownloadView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// MEF sets this import after the constructor has run InitializeComponent, and WPF bindings
        /// re-evaluate when DataContext changes. The getter returns whatever DataContext holds,
        /// cast to this type, or null before composition.
        /// </summary>
        [Import]
        public PublishTamDownloadViewModel ViewModel
        {
            get { return (PublishTamDownloadViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
    [PublishPageExport("PublishWizardAndroidTamBuildPage")]
    public partial class PublishWizardAndroidTamBuildPage : WizardPage
    {
        public PublishWizardAndroidTamBuildPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The view model is kept only in DataContext, following the same pattern as the download
        /// page.
        /// </summary>
        [Import]
        public PublishAndroidTamViewModel ViewModel
        {
            get { return (PublishAndroidTamViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
    [PublishPageExport("PublishWizardiOSTamBuildPage")]
    public partial class PublishWizardiOSTamBuildPage : WizardPage
    {
        public PublishWizardiOSTamBuildPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The view model is kept only in DataContext, following the same pattern as the other two
        /// pages.
        /// </summary>
        [Import]
        public PublishiOSTamViewModel ViewModel
        {
            get { return (PublishiOSTamViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
