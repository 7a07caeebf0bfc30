/*
 * Shows a dialog whose view model creates a self-signed cryptographic identity, and exposes the
 * outcome as a task. OK starts the view model's asynchronous creation and, once that task ends,
 * passes it to a one-shot completion source and closes the dialog. Cancel cancels the source and
 * closes. The completion source belongs to a single dialog instance, since NonShared creation
 * makes a new dialog for each import.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using System.Windows;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.CertificationManagement;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Client.UI;
using Telerik.Windows.Controls;

namespace Telerik.SelnoRex.CryptographicIdentityStore.CertificationManagement.Views
{
    [Export(typeof (ISelfSignedIdentityCreationDialog))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SelfSignedIdentityCreationDialog : Dialog, ISelfSignedIdentityCreationDialog
    {
        [Import]
        public SelfSignedIdentityCreationViewModel ViewModel
        {
            // DataContext holds the imported view model, so XAML bindings and this property share
            // it; the getter yields null if DataContext holds another type.
            get { return DataContext as SelfSignedIdentityCreationViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// One completion source per dialog: its Task can finish only once.
        /// </summary>
        private readonly TaskCompletionSource<ICryptographicIdentity> identityCreationCompletionSource =
            new TaskCompletionSource<ICryptographicIdentity>();

        public SelfSignedIdentityCreationDialog()
        {
            InitializeComponent();
        }

        internal Task<ICryptographicIdentity> IdentityCreationTask
        {
            get { return identityCreationCompletionSource.Task; }
        }

        public void OnOk(object sender, RoutedEventArgs e)
        {
            // The continuation runs only after creation ends, and the dialog stays open until
            // then.
            ViewModel.CreateIdentityAsync()
                .ContinueOnSynchronizationContextWith(
                    t =>
                    {
                        identityCreationCompletionSource.TrySetFromTask(t);
                        Close();
                    });
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // SetCanceled requires a task that has not yet completed and throws otherwise.
            identityCreationCompletionSource.SetCanceled();
            Close();
        }
    }
}
