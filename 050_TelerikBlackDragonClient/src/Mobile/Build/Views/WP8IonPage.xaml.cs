/*
 * Code-behind for the build wizard's WP8 page, exported under a page key. The imported view model
 * is kept only as the page's DataContext, which the getter casts back.
 */
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    [BuildWizardPageExport("BuildWizardWP8IonPage")]
    public partial class WP8IonPage : WizardPage
    {
        public WP8IonPage()
        {
            this.InitializeComponent();
        }

        [Import]
        public WP8IonPageViewModel ViewModel
        {
            get { return (WP8IonPageViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
