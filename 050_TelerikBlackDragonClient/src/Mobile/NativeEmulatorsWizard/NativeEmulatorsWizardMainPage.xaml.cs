/*
 * Page of the NativeEmulatorsWizardPage wizard, registered under its Identifier constant with the
 * flag set to true, and created anew for each import. Its imported view model is kept as the
 * DataContext that the XAML binds to.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Views;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.NativeEmulatorsWizard;

namespace Telerik.BlackDragon.Client.Mobile.NativeEmulatorsWizard
{
    /// <summary>
    /// Interaction logic for NativeEmulatorsWizardMainPage.xaml
    /// </summary>
    [WizardPageExport("NativeEmulatorsWizardPage", Identifier, true)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NativeEmulatorsWizardMainPage : WizardPage
    {
        /// <summary>
        /// The export attribute reads this constant, so renaming it changes the page's registered
        /// identifier.
        /// </summary>
        public const string Identifier = "NativeEmulatorsWizardMainPage";

        public NativeEmulatorsWizardMainPage()
        {
            this.InitializeComponent();
        }

        [Import]
        public NativeEmulatorsWizardMainPageViewModel ViewModel
        {
            // The cast throws if the DataContext holds another type, and it returns null before
            // the import is set.
            get { return (NativeEmulatorsWizardMainPageViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
