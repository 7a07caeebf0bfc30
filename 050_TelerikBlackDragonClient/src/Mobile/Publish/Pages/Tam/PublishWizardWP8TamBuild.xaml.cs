using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Publish;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Publish.Pages.Tam
{
    [PublishPageExport("PublishWizardWP8TamBuildPage")]
    public partial class PublishWizardWP8TamBuild : WizardPage
    {
        /// <summary>
        /// The page has no logic of its own. The attribute exports it under its key string.
        /// </summary>
        public PublishWizardWP8TamBuild()
        {        
            this.InitializeComponent();
        }

        [Import]
        public PublishWP8TamViewModel ViewModel
        {
            get { return (PublishWP8TamViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
