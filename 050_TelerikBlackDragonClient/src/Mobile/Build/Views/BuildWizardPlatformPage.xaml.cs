/*
 * Supplies the build wizard page exported as BuildWizardPlatformPage, with a new instance created
 * for each import. The injected view model is stored as DataContext, which the page's XAML
 * bindings read.
 */
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    /// <summary>
    /// Interaction logic for BuildWizardPlatformPage.xaml
    /// </summary>
    [BuildWizardPageExport("BuildWizardPlatformPage", true)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BuildWizardPlatformPage : WizardPage
    {
        /// <summary>
        /// Holds the same string as the export attribute's key, so the two must be changed
        /// together.
        /// </summary>
        public const string Indentifier = "BuildWizardPlatformPage";
        public BuildWizardPlatformPage()
        {
            InitializeComponent();
        }

        [Import]
        public BuildWizardPlatformViewModel ViewModel
        {
            get { return (BuildWizardPlatformViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
