using Telerik.BlackDragon.Client.Mobile.LivePatch.ViewModels;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Mobile.LivePatch
{
    /// <summary>
    /// Interaction logic for LivePatchDialog.xaml
    /// </summary>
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
    }
}
