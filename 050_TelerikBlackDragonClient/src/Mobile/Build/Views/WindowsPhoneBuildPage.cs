/*
 * Wizard page for the Windows Phone build step, exported under a named build-wizard key and
 * created anew for each import. Its view model is kept in DataContext, and its one click handler
 * opens a download dialog bound to the view model's AETLink.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Views.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    [BuildWizardPageExport("BuildWizardWindowsPhonePage")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class WindowsPhoneBuildPage : WizardPage
    {
        /// <summary>
        /// The imported view model is stored as DataContext so bindings see it, and the getter
        /// casts, so any other DataContext type throws.
        /// </summary>
        [Import]
        public WindowsPhoneBuildPageViewModel ViewModel
        {
            get { return (WindowsPhoneBuildPageViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        public WindowsPhoneBuildPage()
        {
            this.InitializeComponent();
        }

        private void OnDownloadApplicationEnrollmentTokenClicked(object sender, RoutedEventArgs e)
        {
            new DownloadWindowsPhoneAETDialog { DataContext = this.ViewModel.AETLink }.ShowDialog();
        }
    }
}
