/*
 * Backs the Android certification management view. It exposes a command that opens the self-signed
 * identity creation dialog. Once MEF has supplied its imports, it hands the Android identity list
 * view model to AdaptBusy from the base class. The dialog is resolved by interface through the
 * imported dialog service only when the command runs.
 */
using System.ComponentModel.Composition;
using System.Security;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.CertificationManagement;
using Telerik.BlackDragon.Client.UI.Commands;

namespace Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AndroidCertificationManagementViewModel: CertificationManagementViewModelBase, IPartImportsSatisfiedNotification
    {
        readonly DelegateCommand createSelfSignedIdentityCommand;
        public ICommand CreateSelfSignedIdentityCommand
        {
            get
            {
                return this.createSelfSignedIdentityCommand;
            }
        }

        [Import]
        public IDialogService DialogService { get; set; }

        [Import]
        public AndroidCryptographicIdentityViewModel CryptographicIdentityViewModel { get; set; }

        public AndroidCertificationManagementViewModel()
        {
            // The command is built in the constructor because its field is readonly; it reads
            // DialogService only when executed, after imports are set.
            this.createSelfSignedIdentityCommand = new DelegateCommand(this.ShowSelfSignedIdentityCreationDialog);
        }

        public void OnImportsSatisfied()
        {
            // This runs after the imports are set, so CryptographicIdentityViewModel is available
            // here but not in the constructor.
            this.AdaptBusy(this.CryptographicIdentityViewModel);
        }

        void ShowSelfSignedIdentityCreationDialog()
        {
            this.DialogService.ShowDialog<ISelfSignedIdentityCreationDialog>();
        }
    }
}
