/*
 * Code-behind for the build wizard's Android page, exported under a page key. MEF sets its view
 * model through ViewModel, which stores it as the DataContext; the getter casts it back.
 */
using Telerik.BlackDragon.Client.Mobile.Android.ViewModels.Build;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    [BuildWizardPageExport("BuildWizardAndroidIonPage")]
    public partial class AndroidIonPage : WizardPage
    {
        public AndroidIonPage()
        {
            this.InitializeComponent();
        }

        [Import]
        public AndroidIonPageViewModel ViewModel
        {
            get { return (AndroidIonPageViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
