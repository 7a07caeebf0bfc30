/*
 * A password prompt exported as a new instance for each import. It exposes whatever is typed into
 * its box as a SecureString, with no emptiness or confirmation check.
 */
using System.ComponentModel.Composition;
using System.Security;
using Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.SelnoRex.CryptographicIdentityStore.CertificationManagement.Views
{
    /// <summary>
    /// Interaction logic for PasswordDialog.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPasswordDialog))]
    public partial class PasswordDialog : OkCancelDialog, IPasswordDialog
    {
        public SecureString SecurePassword
        {
            // The box is read on each access instead of being cached, so each read reflects its
            // current contents.
            get { return PasswordBox.SecurePassword; }
        }

        public PasswordDialog()
        {
            InitializeComponent();
        }
    }
}
