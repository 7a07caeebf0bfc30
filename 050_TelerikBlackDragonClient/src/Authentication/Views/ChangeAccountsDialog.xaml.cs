using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Authentication.Views
{
    public partial class ChangeAccountsDialog : OkCancelDialog
    {
        /// <summary>
        /// The dialog's content comes from its XAML and the OkCancelDialog base class.
        /// </summary>
        public ChangeAccountsDialog()
        {
            this.InitializeComponent();
        }
    }
}
