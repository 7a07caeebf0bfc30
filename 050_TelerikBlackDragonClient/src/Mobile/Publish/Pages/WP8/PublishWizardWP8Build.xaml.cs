/*
 * A wizard page exported under a key string whose WP8 view model is supplied by MEF and held as
 * the page's DataContext for its XAML bindings.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Publish;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Publish.Pages.WP8
{
    [PublishPageExport("PublishWizardWindowsStoreBuildPage")]
    public partial class PublishWizardWP8 : WizardPage
    {
        /// <summary>
        /// Exported as PublishWizardWindowsStoreBuildPage, although the class is named
        /// PublishWizardWP8.
        /// </summary>
        public PublishWizardWP8()
        {        
            this.InitializeComponent();
        }

        /// <summary>
        /// Composition assigns this after construction. The bindings then update against the new
        /// DataContext, and the getter returns null until then.
        /// </summary>
        [Import]
        public PublishWizardWP8ViewModel ViewModel
        {
            get { return (PublishWizardWP8ViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
