/*
 * A wizard page exported under a constant identifier through the publish-page export attribute,
 * whose imported platform view model becomes the DataContext its XAML binds to.
 */
using Telerik.BlackDragon.Client.Mobile.Publish.ViewModels;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Publish
{
    [PublishPageExport(PublishWizardPlatformPage.Indentifier, true)]
    public partial class PublishWizardPlatformPage : WizardPage
    {
        /// <summary>
        /// The export attribute on the class reads this constant, so changing its value changes the
        /// identifier the page is exported with.
        /// </summary>
        public const string Indentifier = "PublishSelectTarget";

        public PublishWizardPlatformPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// MEF sets imported properties after the constructor runs, so bindings have no source
        /// until composition assigns this.
        /// </summary>
        [Import]
        public VsPublishPlatformViewModel ViewModel
        {
            get { return (VsPublishPlatformViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
