/*
 * Wizard page for the LivePatch publish step, registered through LivePatchPageExport under
 * PublishWizardLivePatch. Its imported view model is stored as the DataContext, so XAML bindings
 * resolve against it.
 */
using Telerik.BlackDragon.Client.Mobile.LivePatch.ViewModels;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
 

namespace Telerik.BlackDragon.Client.Mobile.LivePatch
{
    /// <summary>
    /// Interaction logic for LivePatchPublishPage.xaml
    /// </summary>
    [LivePatchPageExport("PublishWizardLivePatch")]
    public partial class LivePatchPublishPage : WizardPage
    {
        public LivePatchPublishPage()
        {
            this.InitializeComponent();
        }

        [Import]
        public VsLivePatchPublishViewModel ViewModel
        {
            // The cast throws if the DataContext was set to another type. It returns null before
            // the import is set.
            get { return (VsLivePatchPublishViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
