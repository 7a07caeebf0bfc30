using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Views;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views
{
    /// <summary>
    /// The General page's display name dialog; its data context is the clone of the application view model it edits.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IDisplayNameDialog))]
    public partial class DisplayNameDialog : OkCancelDialog, IDisplayNameDialog
    {
        public DisplayNameDialog()
        {
            this.InitializeComponent();
        }
    }
}
