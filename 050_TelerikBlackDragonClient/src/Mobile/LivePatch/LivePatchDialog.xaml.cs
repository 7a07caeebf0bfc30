using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.LivePatch;
using Telerik.BlackDragon.Client.Mobile.LivePatch.ViewModels;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Mobile.LivePatch
{
    /// <summary>
    /// Interaction logic for LivePatchDialog.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class LivePatchDialog : Dialog
    {
        /// <summary>
        /// Shell for the LiveSync dialog; its behaviour lives in the markup and the view model it
        /// binds to.
        /// </summary>
        public LivePatchDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The wizard whose current page the dialog shows.
        /// </summary>
        [Import]
        public LivePatchWizardViewModel ViewModel
        {
            get { return (LivePatchWizardViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
