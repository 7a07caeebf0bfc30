using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Publish
{
    /// <summary>
    /// The page the publish wizard goes to, in place of an AppManager item's build page, when the item's advanced
    /// configuration is enabled; it then goes on to that build page with the chosen publish settings.
    /// </summary>
    [PublishPageExport(WizardPagesConstants.PublishWizardAdvancedConfigurationPage)]
    public partial class PublishWizardAdvancedConfigurationPage : WizardPage
    {
        public PublishWizardAdvancedConfigurationPage()
        {
            this.InitializeComponent();
        }

        [Import]
        public PublishAdvancedConfigurationViewModel ViewModel
        {
            get { return (PublishAdvancedConfigurationViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
