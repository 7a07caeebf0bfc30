/*
 * Supplies the build wizard page exported under the BuildWizardAndroidBuildPage key. MEF injects
 * its view model into DataContext, and the getter casts it back, throwing if DataContext holds
 * another type.
 */
using Telerik.BlackDragon.Client.Mobile.Android.ViewModels.BuildWizard;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    [BuildWizardPageExport("BuildWizardAndroidBuildPage")]
    public partial class AndroidBuildPage : WizardPage
    {
        public AndroidBuildPage()
        {
            InitializeComponent();
        }

        [Import]
        public AndroidBuildPageViewModel ViewModel
        {
            get { return (AndroidBuildPageViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
