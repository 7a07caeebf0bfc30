/*
 * Code-behind for an OK/Cancel dialog; MEF injects its view model, which is stored as the
 * DataContext. The NonShared policy gives every import a new dialog.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.ViewModels;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Authentication.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ChangeAccountsDialog : OkCancelDialog
    {
        public ChangeAccountsDialog()
        {
            this.InitializeComponent();
        }

        [Import]
        public ChangeAccountsViewModel ViewModel
        {
            // The direct cast throws if the DataContext was replaced by another type.
            get { return (ChangeAccountsViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
